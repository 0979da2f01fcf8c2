// Stand-in for the receiver SDK's Bluetooth device management (GalneNix CoralReef.Connections.Bluetooth):
// the paired receivers are the devices listed in the file named by BLUETOOTH_DEVICES.
using System;
using System.Collections.Generic;
using System.IO;
using Brimeto.BRANELOR.GalneNix.CoralReef.DeviceCatalog;
using Brimeto.BRANELOR.GalneNix.CoralReef.Transports;

namespace Brimeto.BRANELOR.GalneNix.CoralReef.DeviceCatalog
{
    public class DeviceEventArgs : EventArgs
    {
        public DeviceEventArgs(ISupportedDevice device)
        {
            Device = device;
        }

        public ISupportedDevice Device { get; private set; }
    }
}

namespace Brimeto.BRANELOR.GalneNix.CoralReef.Connections.Bluetooth
{
    public interface IDiscovery
    {
        event ProtectedEventHandler<DeviceEventArgs> DeviceDiscovered;
        event ProtectedEventHandler<EventArgs> DiscoveryComplete;
        void StartDiscovery();
    }

    /// <summary>
    /// The devices of the file named by the BLUETOOTH_DEVICES environment variable, one a line:
    /// <c>identifier;name;source</c>, the source a <c>tcp://127.0.0.1:port</c> socket or a
    /// <c>file:</c> NMEA log (a relative path is taken from the file's folder); '#' starts a
    /// comment. Without the file there is no Bluetooth adapter. A device's model is the one the
    /// metadata holds for it.
    /// </summary>
    public class BluetoothManagement : IDiscovery, IDeviceCatalog
    {
        public const string DevicesVariable = "BLUETOOTH_DEVICES";

        private readonly IDeviceMetadata _metadata;

        public BluetoothManagement(IDeviceMetadata metadata)
        {
            _metadata = metadata;
        }

        public event ProtectedEventHandler<DeviceEventArgs> DeviceDiscovered;
        public event ProtectedEventHandler<EventArgs> DiscoveryComplete;

        /// <summary>
        /// Finds each listed device in turn, then completes.
        /// </summary>
        public void StartDiscovery()
        {
            foreach (var device in ReadDevices())
            {
                DeviceDiscovered.Publish(new DeviceEventArgs(device));
            }

            DiscoveryComplete.Publish(EventArgs.Empty);
        }

        /// <summary>
        /// The listed device with the identifier, or null.
        /// </summary>
        public ISupportedDevice Create(string identifier)
        {
            foreach (var device in ReadDevices())
            {
                if (device.Identifier == identifier)
                {
                    return device;
                }
            }

            return null;
        }

        IEnumerable<ISupportedDevice> ReadDevices()
        {
            var file = Environment.GetEnvironmentVariable(DevicesVariable);
            if (string.IsNullOrEmpty(file) || !File.Exists(file))
            {
                throw new AdapterNotAvailableException("No Bluetooth adapter: " + DevicesVariable + " names no device file");
            }

            var folder = Path.GetDirectoryName(Path.GetFullPath(file));
            var devices = new List<ISupportedDevice>();
            foreach (var line in File.ReadAllLines(file))
            {
                var fields = line.Split('#')[0].Split(';');
                if (fields.Length < 3)
                {
                    continue;
                }

                var device = new NmeaStreamDevice(fields[0].Trim(), fields[1].Trim(), Source(fields[2].Trim(), folder));
                string model;
                if (_metadata.TryGetValue(device.Identifier, out model))
                {
                    device.Model = model;
                }

                devices.Add(device);
            }

            return devices;
        }

        static Uri Source(string text, string folder)
        {
            Uri uri;
            if (Uri.TryCreate(text, UriKind.Absolute, out uri) && (uri.Scheme == "tcp" || (uri.IsFile && Path.IsPathRooted(uri.LocalPath) && text.StartsWith("file:///", StringComparison.Ordinal))))
            {
                return uri;
            }

            var path = text.StartsWith("file:", StringComparison.Ordinal) ? text.Substring("file:".Length) : text;
            return new Uri(Path.GetFullPath(Path.Combine(folder, path)));
        }
    }
}
