/*
 * Reads the binary "AggSns" value under System\Receiver\Cal in the local-machine registry and
 * converts its bytes into an SSensorParameters structure. The static constructor loads it once
 * into data, while Parameters reloads it from the registry on every read.
 */
using Microsoft.Win32;
using System;
using System.Runtime.InteropServices;

namespace Brimeto.Hardware
{  
    /// <summary>
    /// Sensor Parameters read from system registry.
    /// </summary>
    public static class SensorParameters
    {
        static SSensorParameters data;

        static SensorParameters()
        {
            data = LoadSensorParameters();
        }

        /// <summary>
        /// Loads sensor parameters from the system registry.
        /// </summary>
        /// <returns> A <see cref="SSensorParameters"/> structure.</returns>
        private static SSensorParameters LoadSensorParameters()
        {
            // If the key or the value is missing, this default structure is returned unchanged.
            SSensorParameters parameters = new SSensorParameters();
            RegistryKey key = Registry.LocalMachine.OpenSubKey(@"System\Receiver\Cal");
            if (key !=null)
            {
                // The buffer is the structure's full size, so a shorter registry value leaves the
                // trailing fields zero. A longer one makes Array.Copy throw.
                byte[] structBytes = new byte[Marshal.SizeOf(data)];
                byte[] registryBytes = (byte[])key.GetValue("AggSns");
                if (registryBytes != null)
                {
                    Array.Copy(registryBytes, structBytes, registryBytes.Length);

                    // Pinning stops the garbage collector from moving the array while
                    // PtrToStructure reads from its address.
                    GCHandle pinnedBytes = GCHandle.Alloc(structBytes, GCHandleType.Pinned);
                    parameters = (SSensorParameters)Marshal.PtrToStructure(pinnedBytes.AddrOfPinnedObject(), typeof(SSensorParameters));
                    pinnedBytes.Free();
                }
                key.Close();                
            }
            return parameters;
        }

        /// <summary>accesses the sensor parameters structure.</summary>
        /// <value>accesses the sensor parameters structure.</value>
        public static SSensorParameters Parameters
        {
            get
            {
                // Each read reopens the registry rather than returning the copy cached in data.
                return LoadSensorParameters();
            }
        }
    }
}
