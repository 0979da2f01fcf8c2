/*
 * Caches a model string and a device name string per device identifier, each cache guarded by its
 * own lock. Model lookups fall back to the last connected puck stored in SettingsManager, so that
 * device's model is known even before this cache records it. Names are read from the settings'
 * KnownDeviceCache and written back to it on every set, so they persist.
 */
using System.Collections.Generic;
using Brimeto.BRANELOR.GalneNix.CoralReef;
using Brimeto.BRANELOR.GalneNix.CoralReef.DeviceCatalog;

namespace Brimeto.BRANELOR.PuckApp.Core.Common
{
    public class DeviceMetadata : IDeviceMetadata
    {
        private object _lock;
        private object _nameLock;
        private readonly Dictionary<string, string> _cache;
        private Dictionary<string, string> _deviceNameCache;
        private readonly SettingsManager _settings;

        public DeviceMetadata(SettingsManager settings)
        {
            _cache = new Dictionary<string, string>();
            _lock = new object();
            _nameLock = new object();
            _settings = settings;
            _deviceNameCache = settings.KnownDeviceCache;
        }

        public bool TryGetValue(string identifier, out string model)
        {
            lock (_lock)
            {
                if (_cache.TryGetValue(identifier, out model))
                {
                    return true;
                }
            }

            // Checked outside the lock: for the remembered last puck, the stored model is returned
            // even though the cache has no entry.
            if (_settings.LastConnectedPuck == identifier)
            {
                model = _settings.LastConnectedPuckModel;
                return true;
            }

            return false;
        }

        public bool TrySetValue(string identifier, string model)
        {
            lock (_lock)
            {
                _cache[identifier] = model;
                return true;
            }
        }

        public bool TryGetDeviceNameValue(string identifier, out string name)
        {
            lock (_nameLock)
            {
                if (_deviceNameCache.TryGetValue(identifier, out name))
                {
                    return true;
                }
            }

            return false;
        }

        public bool TrySetDeviceNameValue(string identifier, string name)
        {
            // A colon within the first three characters strips every colon from the name, e.g.
            // "A:B Rover" becomes "AB Rover"; names shorter than three characters are left as they
            // are.
            if (name != null && name.Length >= 3 && name.Substring(0, 3).Contains(":"))
            {
                name = name.Replace(":", "");
            }

            // Names equal to the identifier, or empty after stripping, are rejected and not
            // cached.
            if (identifier == name || string.IsNullOrEmpty(name))
            {
                return false;
            }

            lock (_nameLock)
            {
                _deviceNameCache[identifier] = name;
                _settings.KnownDeviceCache = _deviceNameCache;
                return true;
            }
        }
    }
}
