/*
 * Checks that the hardware library reads and writes receiver settings kept as machine registry
 * values: a camera calibration blob, the laser pointer mode, and a last known position used to
 * compute the geomagnetic field. Each test writes its values or keys, calls into the library, and
 * removes them again in a finally block through RemoveValue. RemoveValue also deletes any parent
 * keys left empty. The laser pointer test holds a named native event from libcoredll.so, so it can
 * see whether the library signals that event.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using Brimeto.Hardware;
using Microsoft.Win32;
using Xunit;

namespace Brimeto.Hardware.Tests
{
    // The receiver keys live in the machine registry (Mono keeps it under /etc/mono/registry);
    // each test removes the values it wrote and the keys it left empty.
    public class ReceiverRegistryTests
    {
        /// <summary>
        /// The laser test creates the named event with manual reset 0 and initial state 0. It
        /// therefore starts unsignalled and resets itself as soon as a wait on it succeeds.
        /// </summary>
        [DllImport("libcoredll.so")]
        private static extern IntPtr CreateEvent(IntPtr attributes, int manualReset, int initialState, string name);

        /// <summary>
        /// Returns 0 when the handle is signalled within the timeout; any other result means the
        /// wait ran out or failed.
        /// </summary>
        [DllImport("libcoredll.so")]
        private static extern uint WaitForSingleObject(IntPtr handle, uint milliseconds);

        [DllImport("libcoredll.so")]
        private static extern int CloseHandle(IntPtr handle);

        /// <summary>
        /// Deletes the value if the key exists; a missing key opens as null and is skipped. It then
        /// walks up from the key through its ancestors, deleting each key that has neither subkeys
        /// nor values and stopping at the first one that still has content. For System\Receiver\Cal
        /// the keys tried are System\Receiver\Cal, System\Receiver and System. Once no backslash is
        /// left, Math.Max turns the -1 index into 0, and the empty path ends the loop. A key that
        /// is already gone is passed over without stopping the walk.
        /// </summary>
        private static void RemoveValue(string path, string name)
        {
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(path, true))
                key?.DeleteValue(name, false);
            for (; path.Length > 0; path = path.Substring(0, Math.Max(0, path.LastIndexOf('\\'))))
            {
                using (RegistryKey key = Registry.LocalMachine.OpenSubKey(path))
                {
                    if (key == null)
                        continue;
                    if (key.SubKeyCount > 0 || key.ValueCount > 0)
                        return;
                }
                // The read-only handle above is disposed before the key is deleted; false keeps a
                // key that is already gone from throwing.
                Registry.LocalMachine.DeleteSubKey(path, false);
            }
        }

        [Fact]
        public void CameraParametersDecodeTheCalibrationBlob()
        {
            // Layout of SCameraParameters: version, 5+5+5+5+4+4 floats, 2 shorts, 2+2 floats.
            MemoryStream blob = new MemoryStream();
            BinaryWriter w = new BinaryWriter(blob);
            w.Write(7);
            // Writes 28 floats with value i + 0.5, so float index n holds n + 0.5 and each
            // assertion below shows which position a field was read from.
            for (int i = 0; i < 28; i++)
                w.Write(i + 0.5f);
            w.Write((short)4000);
            w.Write((short)3000);
            for (int i = 0; i < 4; i++)
                w.Write(30 + i + 0.25f);
            // The blob is stored before CameraParameters is first read in this test.
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(@"System\Receiver\Cal"))
                key.SetValue("Cam", blob.ToArray(), RegistryValueKind.Binary);
            try
            {
                Assert.Equal(7, CameraParameters.Parameters.version);
                Assert.Equal(0.5f, CameraParameters.LensDistortion.K1);
                // 9.5 is float 9, the last of the second group of five.
                Assert.Equal(9.5f, CameraParameters.LensDistortionUncertainty.C2);
                // 14.5 is float 14, the last of the third group of five.
                Assert.Equal(14.5f, CameraParameters.Intrinsics.Yc);
                // 23.5 is float 23, the last of the first group of four (floats 20 to 23); 27.5
                // closes the second group of four.
                Assert.Equal(23.5f, CameraParameters.CameraToBoardAlignment.Qz);
                Assert.Equal(27.5f, CameraParameters.CameraToBoardAlignmentUncertainty.Qz);
                Assert.Equal(4000, CameraParameters.ImageResolution.Columns);
                Assert.Equal(3000, CameraParameters.ImageResolution.Rows);
                // The trailing floats run from 30.25 to 33.25, so the horizontal field of view is
                // the first of them and the vertical uncertainty the last.
                Assert.Equal(30.25f, CameraParameters.FieldOfView.Horizontal);
                Assert.Equal(33.25f, CameraParameters.FieldOfViewUncertainty.Vertical);
            }
            finally
            {
                RemoveValue(@"System\Receiver\Cal", "Cam");
            }
        }

        [Fact]
        public void SetLaserPointerStoresTheModeAndSignalsTheLaserHost()
        {
            // The laser host's end of the event: held open so the signal waits here.
            IntPtr hostEvent = CreateEvent(IntPtr.Zero, 0, 0, "LASERHOST:SetPointer");
            // Makes sure System\Receiver exists before SetLaserPointer writes to it; the handle is
            // closed at once.
            Registry.LocalMachine.CreateSubKey(@"System\Receiver").Close();
            try
            {
                Assert.True(SensorManager.SetLaserPointer(LaserPointerMode.Flash));

                using (RegistryKey key = Registry.LocalMachine.OpenSubKey(@"System\Receiver"))
                    Assert.Equal(2, Convert.ToInt32(key.GetValue("LaserPtrType")));
                // A result of 0 within one second shows the library signalled the named event;
                // because the event auto-resets, the successful wait also clears it.
                Assert.Equal(0u, WaitForSingleObject(hostEvent, 1000));
            }
            finally
            {
                CloseHandle(hostEvent);
                // RemoveValue also deletes System\Receiver, and then System, if the test leaves
                // them empty.
                RemoveValue(@"System\Receiver", "LaserPtrType");
            }
        }

        [Fact]
        public void FieldAtTheLastKnownPositionMatchesTheFieldAtThatPositionAndDay()
        {
            const double lat = 45.5, lon = -122.25, hae = 150;
            const uint week = 2200;
            // Two hours into the fourth day of the GPS week: 3 * 86400 + 7200 = 266400 seconds.
            const double secondsInWeek = 3 * 86400 + 7200;
            MemoryStream blob = new MemoryStream();
            BinaryWriter w = new BinaryWriter(blob);
            // LKP layout as written here: uint week, double seconds of week, latitude and
            // longitude in radians, then height as a double.
            w.Write(week);
            w.Write(secondsInWeek);
            w.Write(lat * Math.PI / 180);
            w.Write(lon * Math.PI / 180);
            w.Write(hae);
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(@"System\Receiver"))
                key.SetValue("LKP", blob.ToArray(), RegistryValueKind.Binary);
            try
            {
                // Built with no arguments, so its position and time can only come from the LKP
                // value just stored.
                GeomagneticField fromLkp = new GeomagneticField();

                // The same instant counted from the GPS epoch: 2200 * 604800 + 266400 = 1330826400
                // seconds, then turned into milliseconds since 1970 for the explicit constructor.
                DateTime gpsTime = new DateTime(1980, 1, 6).AddSeconds(week * 604800.0 + secondsInWeek);
                long millis = (long)(gpsTime - new DateTime(1970, 1, 1)).TotalMilliseconds;
                GeomagneticField expected = new GeomagneticField((float)lat, (float)lon, (float)hae, millis);

                // Guards against both fields being zero, which would let every comparison below
                // pass.
                Assert.NotEqual(0f, expected.FieldStrength);
                // Strengths are compared to 2 decimal places and angles to 4.
                Assert.Equal(expected.FieldStrength, fromLkp.FieldStrength, 2);
                Assert.Equal(expected.HorizontalStrength, fromLkp.HorizontalStrength, 2);
                Assert.Equal(expected.Declination, fromLkp.Declination, 4);
                Assert.Equal(expected.Inclination, fromLkp.Inclination, 4);
                Assert.Equal(expected.GetX(), fromLkp.GetX(), 2);
                Assert.Equal(expected.GetY(), fromLkp.GetY(), 2);
                Assert.Equal(expected.GetZ(), fromLkp.GetZ(), 2);
            }
            finally
            {
                RemoveValue(@"System\Receiver", "LKP");
            }
        }
    }
}
