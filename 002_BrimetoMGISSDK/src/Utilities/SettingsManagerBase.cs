/*
 * Gives settings subclasses typed getters and setters over one store. Strings and bools go to the
 * store as they are, while doubles and enums go through their text form. Every setter saves first
 * and then raises SettingsChanged with its key, and every getter falls back to the Defaults table
 * when the store has no value.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Brimeto.MGISSDK.Utilities
{
    /// <summary>
    /// Typed settings over an ISettingsStore. A setting not yet stored reads as its entry in
    /// Defaults; doubles and enums are stored as invariant text.
    /// </summary>
    public abstract class SettingsManagerBase
    {
        private readonly ISettingsStore _store;

        protected SettingsManagerBase(ISettingsStore store)
        {
            _store = store;
            Defaults = new Dictionary<string, object>();
        }

        /// <summary>
        /// The default value of each setting, by key.
        /// </summary>
        public IDictionary<string, object> Defaults { get; private set; }

        /// <summary>
        /// Raised after a setting is written.
        /// </summary>
        public event SettingsChangedEventHandler SettingsChanged;

        protected string GetStringValue(string key)
        {
            // The store's fallback is the default in text form, so a double default of 0.5 is
            // handed over as "0.5" even under a culture that uses a comma.
            return _store.Load(key, DefaultText(key));
        }

        protected void SetStringValue(string key, string value)
        {
            _store.Save(key, value);
            OnSettingsChanged(key);
        }

        protected bool GetBoolValue(string key)
        {
            object value;
            // The fallback is true only when Defaults holds a bool true for the key. A missing key
            // or an entry of another type gives false.
            return _store.Load(key, Defaults.TryGetValue(key, out value) && value is bool && (bool)value);
        }

        protected void SetBoolValue(string key, bool value)
        {
            _store.Save(key, value);
            OnSettingsChanged(key);
        }

        protected double GetDoubleValue(string key)
        {
            string text = GetStringValue(key);
            double value;
            // Text that does not parse, including the empty text used when no default exists,
            // gives 0.0 rather than throwing.
            return double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out value) ? value : 0.0;
        }

        protected void SetDoubleValue(string key, double value)
        {
            // The "R" round-trip format makes parsing return exactly the stored double. For
            // example, 0.1 is written as "0.1" and reads back as 0.1.
            SetStringValue(key, value.ToString("R", CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Reads an enum setting; text that names no member of enumType gives the default.
        /// </summary>
        protected object GetEnumValue(string key, Type enumType)
        {
            string text = GetStringValue(key);
            try
            {
                // Enum.Parse is case-sensitive and also accepts numeric text such as "2", even for
                // a value the enum does not define. Empty or unmatched text throws and falls to
                // the catch.
                return Enum.Parse(enumType, text);
            }
            catch (Exception)
            {
                object value;
                // The default is used only when its runtime type is exactly enumType. Otherwise
                // the result is the enum's zero value, which need not be a named member.
                return Defaults.TryGetValue(key, out value) && value != null && value.GetType() == enumType
                    ? value : Enum.ToObject(enumType, 0);
            }
        }

        protected void SetEnumValue(string key, Enum value)
        {
            // ToString gives the member name, a comma-separated list for combined flags, or a
            // number for an undefined value, and Enum.Parse reads back each of these forms.
            SetStringValue(key, value.ToString());
        }

        protected virtual void OnSettingsChanged(params string[] keys)
        {
            // Copying the delegate first keeps a handler removed on another thread between the
            // null test and the call from leaving a null to invoke.
            SettingsChangedEventHandler handler = SettingsChanged;
            if (handler != null)
                handler(this, new SettingsChangedEventArgs(keys));
        }

        private string DefaultText(string key)
        {
            object value;
            if (!Defaults.TryGetValue(key, out value) || value == null)
                return string.Empty;
            // IFormattable values are formatted with the invariant culture, so a double default
            // matches what GetDoubleValue parses; other values use plain ToString.
            return value is IFormattable ? ((IFormattable)value).ToString(null, CultureInfo.InvariantCulture) : value.ToString();
        }
    }
}
