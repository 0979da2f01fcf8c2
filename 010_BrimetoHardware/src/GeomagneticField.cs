using System;
using System.IO;
using System.Runtime.InteropServices;
using Microsoft.Win32;

namespace Brimeto.Hardware
{
    public class GeomagneticField
    {
        #region P/Invoke
        /// <summary>
        /// Field order and count must match the native structure, because the native call fills it
        /// in place through ref: sixteen doubles, 128 bytes.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct WMMtype_GeoMagneticElements // Geomagnetic Elements A structure that contains the Geomagnetic Vector and the derivatives
        {
            public double Decl; // 1. Angle between the magnetic field vector and true north, positive east 
            public double Incl; //2. Angle between the magnetic field vector and the horizontal plane, positive down 
            public double F;    //3. Magnetic Field Strength 
            public double H;    //4. Horizontal Magnetic Field Strength 
            public double X;    //5. Northern component of the magnetic field vector 
            public double Y;    //6. Eastern component of the magnetic field vector 
            public double Z;    //7. Downward component of the magnetic field vector 
            public double GV;   //8. The Grid Variation 
            public double Decldot;  //9. Yearly Rate of change in declination 
            public double Incldot;  //10. Yearly Rate of change in inclination 
            public double Fdot; //11. Yearly rate of change in Magnetic field strength 
            public double Hdot; //12. Yearly rate of change in horizontal field strength 
            public double Xdot; //13. Yearly rate of change in the northern component 
            public double Ydot; //14. Yearly rate of change in the eastern component 
            public double Zdot; //15. Yearly rate of change in the downward component 
            public double GVdot;    //16. Yearly rate of chnage in grid variation
        };

        [DllImport("wmm.dll")]
        private static extern void WMM_CalculateGeoMagNative(ref WMMtype_GeoMagneticElements magEls, double lat, double lon, double hae, int year, int month, int day);
        #endregion

        private WMMtype_GeoMagneticElements m_GeoMagEls;

        public GeomagneticField()
        {
            RegistryKey key = Registry.LocalMachine.OpenSubKey("System\\Receiver");
            if (key != null)
            {
                byte[] bytes = (byte[])key.GetValue("LKP");
                // 36 bytes is 4 for gpsWeek plus four 8-byte doubles. Any other length, or a
                // missing value, leaves every field zero, so all getters return 0.
                if (bytes != null && bytes.Length == 36)
                {
                    BinaryReader br = new BinaryReader(new MemoryStream(bytes));
                    uint gpsWeek = br.ReadUInt32();
                    double secondsOfWeek = br.ReadDouble();
                    // The native call takes degrees, so latitude and longitude are converted here;
                    // hae is passed unconverted.
                    double lat = br.ReadDouble() * 180 / Math.PI;   // From registry in radians
                    double lon = br.ReadDouble() * 180 / Math.PI;   // From registry in radians
                    double hae = br.ReadDouble();

                    DateTime gpsEpoch = new DateTime(1980, 1, 6);
                    // gpsWeek is scaled by 604800, the seconds in one week, and secondsOfWeek adds
                    // seconds. For gpsWeek 2 and secondsOfWeek 10 that is 1,209,610 seconds after
                    // the GPS epoch.
                    gpsEpoch = gpsEpoch.AddSeconds(gpsWeek * 604800.0 + secondsOfWeek);

                    WMM_CalculateGeoMagNative(ref m_GeoMagEls, lat, lon, hae, gpsEpoch.Year, gpsEpoch.Month, gpsEpoch.Day);
                }
                key.Close();
            }
        }

        public GeomagneticField(float gdLatitudeDeg, float gdLongitudeDeg, float altitudeMeters, long timeMillis)
        {
            DateTime time = new DateTime(1970, 1, 1);
            time = time.AddMilliseconds(timeMillis);
            // Only the calendar day reaches the model, so any time within one day gives the same
            // field. For example, 86,400,000 ms lands one day past the epoch.
            WMM_CalculateGeoMagNative(ref m_GeoMagEls, gdLatitudeDeg, gdLongitudeDeg, altitudeMeters, time.Year, time.Month, time.Day);
        }

        public float Declination
        {
            // Getters narrow the native doubles to float.
            get { return (float)m_GeoMagEls.Decl; }
        }

        public float FieldStrength
        {
            get { return (float)m_GeoMagEls.F; }
        }

        public float HorizontalStrength
        {
            get { return (float)m_GeoMagEls.H; }
        }

        public float Inclination
        {
            get { return (float)m_GeoMagEls.Incl; }
        }

        public float GetX()
        {
            return (float)m_GeoMagEls.X;
        }

        public float GetY()
        {
            return (float)m_GeoMagEls.Y;
        }

        public float GetZ()
        {
            return (float)m_GeoMagEls.Z;
        }

    }
}
