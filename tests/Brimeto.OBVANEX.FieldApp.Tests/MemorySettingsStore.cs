/*
 * Keeps the host's settings in a dictionary by name. Each Load returns the stored value cast to
 * the requested type, or the default when the name was never saved.
 */
using System.Collections.Generic;
using Brimeto.MGISSDK.Utilities;

namespace Brimeto.OBVANEX.FieldApp.Tests
{
    /// <summary>
    /// The host's settings store, kept in memory.
    /// </summary>
    class MemorySettingsStore : ISettingsStore
    {
        private readonly Dictionary<string, object> _values = new Dictionary<string, object>();

        public void SetDefaults(object[] keys, object[] values) { }
        public void Save(string name, int value) { _values[name] = value; }
        public void Save(string name, string value) { _values[name] = value; }
        public void Save(string name, bool value) { _values[name] = value; }
        /// <summary>
        /// A name saved as one type and loaded as another throws InvalidCastException on unboxing.
        /// SetDefaults stores nothing.
        /// </summary>
        public int Load(string name, int defaultValue) { return _values.ContainsKey(name) ? (int)_values[name] : defaultValue; }
        public string Load(string name, string defaultValue) { return _values.ContainsKey(name) ? (string)_values[name] : defaultValue; }
        public bool Load(string name, bool defaultValue) { return _values.ContainsKey(name) ? (bool)_values[name] : defaultValue; }
    }
}
