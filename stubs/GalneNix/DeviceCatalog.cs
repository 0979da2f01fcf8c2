// Stand-in for the receiver SDK's device catalog contracts (GalneNix CoralReef.DeviceCatalog).
using System;
using System.IO;

namespace Brimeto.BRANELOR.GalneNix.CoralReef.DeviceCatalog
{
    public interface ISupportedDevice
    {
        string Identifier { get; }
        string Name { get; }
        string Model { get; set; }

        /// <summary>
        /// Opens the byte stream to the device.
        /// </summary>
        Stream Create();
    }

    public interface IDeviceCatalog
    {
        ISupportedDevice Create(string identifier);
    }

    public interface IDeviceMetadata
    {
        bool TryGetValue(string identifier, out string model);
        bool TrySetValue(string identifier, string model);
        bool TryGetDeviceNameValue(string identifier, out string name);
        bool TrySetDeviceNameValue(string identifier, string name);
    }

    public class AdapterNotAvailableException : Exception
    {
        public AdapterNotAvailableException(string message)
            : base(message)
        {
        }
    }
}
