/*
 * Keeps two in-memory lookups keyed by device identifier: a model cache and a cache of device
 * display names. Each lookup has its own lock object, so model reads and writes never wait on name
 * updates. Name writes are normalized and filtered before they are stored.
 */
using System;
using Brimeto.BRANELOR.GalneNix.CoralReef.DeviceCatalog;
using System.Collections.Generic;
using Brimeto.BRANELOR.GalneNix.CoralReef.Services.Devices.Metadata;

namespace Brimeto.OBVANEX.FieldApp.Common
{
    public class DeviceMetadata : IDeviceMetadata
    {
        /// <summary>
        /// Maps device identifier to display name, guarded by _nameLock.
        /// </summary>
        private Dictionary<string, string> _deviceNameCache;    
        private object _lock = new object();
        private object _nameLock = new object();
        
        //This is just the builtin metadata cache
        private Dictionary<string, string> _cache = new Dictionary<string, string>();

        public DeviceMetadata(SettingsManager settings)
        {
            _deviceNameCache = new Dictionary<string, string>();
        }

        public bool TryGetValue(string identifier, out string model)
        {
            lock(_lock)
            {
                if (_cache.TryGetValue(identifier, out model))
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }

        public bool TrySetValue(string identifier, string model)
        {
            lock (_lock)
            {
                // Overwrites any earlier model for the same identifier, so the method always
                // reports success.
                _cache[identifier] = model;
                return true;
            }
        }

        //Find the alias for the device
        public bool TryGetDeviceNameValue(string identifier, out string name)
        {
            lock (_nameLock)
            {
                if (_deviceNameCache.TryGetValue(identifier, out name))
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }

        public bool TrySetDeviceNameValue(string identifier, string name)
        {
            // Colons are stripped only when one appears in the first three characters, and then
            // every colon is removed: "12:34:56" becomes "123456", while "ABCD:E" keeps its colon.
            if(!string.IsNullOrEmpty(name) && name.Substring(0, Math.Min(3, name.Length)).Contains(":"))
            {
                name = name.Replace(":", "");
            }

            // The comparison uses the stripped name, so a name equal to the identifier after colon
            // removal is rejected and the cache stays unchanged.
            if ((identifier == name) || string.IsNullOrEmpty(name))
            {
                // ignore name updates that don't change the name or are empty 
                return false;
            }
            else
            {
                lock (_nameLock)
                {

                    _deviceNameCache[identifier] = name;

                    return true;
                }
            }
        }        
    }
}
