// Stand-in for the receiver SDK's typed settings (GalneNix CoralReef.SettingsManager).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Brimeto.BRANELOR.GalneNix.CoralReef.SettingsManager
{
    /// <summary>
    /// Keeps settings as strings; a key never written reads as its default, or null.
    /// </summary>
    public interface ISettingsStore
    {
        void SetDefaults(Dictionary<string, object> defaults);
        string GetValue(string key);
        void SetValue(string key, string value);
    }

    public abstract class SettingsManagerBase
    {
        private readonly ISettingsStore _store;

        protected SettingsManagerBase(ISettingsStore store)
        {
            _store = store;
            Defaults = new Dictionary<string, object>();
        }

        protected Dictionary<string, object> Defaults { get; private set; }

        protected string GetStringValue(string key)
        {
            return _store.GetValue(key);
        }

        protected void SetStringValue(string key, string value)
        {
            _store.SetValue(key, value);
        }

        protected bool GetBoolValue(string key)
        {
            bool value;
            return bool.TryParse(GetStringValue(key), out value) && value;
        }

        protected void SetBoolValue(string key, bool value)
        {
            SetStringValue(key, value.ToString(CultureInfo.InvariantCulture));
        }

        protected int GetIntValue(string key)
        {
            int value;
            return int.TryParse(GetStringValue(key), NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : 0;
        }

        protected void SetIntValue(string key, int value)
        {
            SetStringValue(key, value.ToString(CultureInfo.InvariantCulture));
        }

        protected object GetEnumValue(string key, Type enumType)
        {
            var text = GetStringValue(key);
            return string.IsNullOrEmpty(text) ? Activator.CreateInstance(enumType) : Enum.Parse(enumType, text);
        }

        protected void SetEnumValue(string key, object value)
        {
            SetStringValue(key, value == null ? null : value.ToString());
        }

        protected DateTime? GetDateTimeValue(string key)
        {
            var text = GetStringValue(key);
            if (string.IsNullOrEmpty(text))
            {
                return null;
            }

            return DateTime.Parse(text, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
        }

        protected void SetDateTimeValue(string key, DateTime? value)
        {
            SetStringValue(key, value.HasValue ? value.Value.ToString("o", CultureInfo.InvariantCulture) : null);
        }

        /// <summary>
        /// Entries are stored one per line.
        /// </summary>
        protected List<string> GetStringArray(string key)
        {
            var text = GetStringValue(key);
            return string.IsNullOrEmpty(text) ? new List<string>() : text.Split('\n').ToList();
        }

        protected void SetStringArray(string key, List<string> values)
        {
            SetStringValue(key, string.Join("\n", values.ToArray()));
        }
    }
}
