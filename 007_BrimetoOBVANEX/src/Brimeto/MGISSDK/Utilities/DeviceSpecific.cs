using System;
using Microsoft.Win32;
using System.IO;

namespace Brimeto.MGISSDK.Utilities
{
    /// <summary>
    /// 
    /// This class contains commonly used device-specific methods
    /// 
    /// </summary>
    public static class DeviceSpecific
    {
        /// <summary>
        /// Gets the folder the camera app normally saves photos to
        /// </summary>
        /// <returns></returns>
        public static string GetCameraAppDirectory()
        {
            // A 256-character buffer that SHGetSpecialFolderPath writes the path into.
            System.Text.StringBuilder path = new System.Text.StringBuilder(256);
            SHGetSpecialFolderPath(IntPtr.Zero, path, 39, false);
            // An empty buffer after the call is treated as failure. The fallback writes into the
            // same builder, and the root "\\" is the last resort, so the result is never empty.
            if (string.IsNullOrEmpty(path.ToString()))
            {
                // Then the call above failed, so fall back to My Documents
                SHGetSpecialFolderPath(IntPtr.Zero, path, 5, false);
                // similarly if we didn't get the path above, then fall back to the root folder
                if (string.IsNullOrEmpty(path.ToString()))
                {
                    path.Append("\\");
                }
            }
            string finalPath = path.ToString();

            string dataloggerType = DeviceIdentification.GetDataloggerType();

            // Juno S and Juno 3 devices read the camera storage setting from their own registry
            // key. Other devices use the standard Pictures camera key.
            if (DeviceIdentification.IsJunoSeriesS(dataloggerType) || DeviceIdentification.IsJunoSeries3(dataloggerType))
            {
                // We need to ask Brogent camera app what change user made in camera settings from present location
                object cameraLocation = Registry.GetValue("HKEY_LOCAL_MACHINE\\Software\\Brogent\\Camera\\GTK\\AP", "StorageLocation", null);
                if (cameraLocation != null)
                {
                    // Only the value 1 switches to the SD card path, and only if that folder
                    // exists. Otherwise the folder path found above is kept.
                    if ((int)cameraLocation == 1)
                    {
                        const string SDCardPath = "\\SD-MMC card\\DCIM\\My Pictures";
                        if (Directory.Exists(SDCardPath))
                        {
                            finalPath = SDCardPath;
                        }
                    }
                }
            }
            else
            {
                string directory = Registry.GetValue(@"HKEY_CURRENT_USER\Software\Microsoft\Pictures\Camera\USER", "DefaultDir", null) as string;
                // The registry directory is used only when it is present and exists on the device,
                // so a stale setting falls back to the folder path found above.
                if (string.IsNullOrEmpty(directory) == false && Directory.Exists(directory))
                {
                    finalPath = directory;
                }
            }

            return finalPath;
        }


        [System.Runtime.InteropServices.DllImport("Coredll.dll", EntryPoint = "SHGetSpecialFolderPath")]
        public static extern int SHGetSpecialFolderPath(IntPtr hwndOwner, System.Text.StringBuilder lpszPath, int nFolder, bool fCreate);
    }
}
