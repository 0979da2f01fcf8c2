/*
 * Builds a receiver proxy, hangs three console printers on its device-status, position and
 * constellation events, and keeps the connection open for the chosen time before closing it. The
 * printers are attached before Connect and the main thread only sleeps meanwhile, so every line
 * printed during the wait comes from the event handlers. Numbers use the invariant culture, so
 * decimals print with a dot on any machine.
 */
using System;
using System.Globalization;
using System.Threading;
using GNSSServerProxy;
using GNSSServerProxy.ActiveGNSS;

namespace GnssClient
{
    /// <summary>
    /// Connects to the GNSS server on this machine, prints the positions and satellites the
    /// receiver reports for a few seconds (first argument, default 5), disconnects and asks the
    /// server to end.
    /// </summary>
    class Program
    {
        static void Main(string[] args)
        {
            // A non-numeric argument makes int.Parse throw before any connection is made, and "12"
            // gives a wait of 12000 ms.
            int seconds = args.Length > 0 ? int.Parse(args[0], CultureInfo.InvariantCulture) : 5;

            using (GNSSReceiver receiver = new GNSSReceiver())
            {
                receiver.OnDeviceStatus += (connection, device) => Console.WriteLine("status     {0}, {1}", connection, device);
                receiver.OnPosition += (position) => Console.WriteLine(string.Format(CultureInfo.InvariantCulture,
                    "position   {0:F7} {1:F7} {2:F1} m, {3} satellites in use, {4}",
                    position.Position.Latitude, position.Position.Longitude, position.Position.Altitude,
                    position.InUseSVCount, position.Position.IsValid ? "valid" : "no fix"));
                receiver.OnConstellation += (constellation) =>
                {
                    Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "satellites {0} used, PDOP {1:F1} HDOP {2:F1} VDOP {3:F1}",
                        constellation.SatellitesUsed, constellation.DOPInfo.PDOP, constellation.DOPInfo.HDOP, constellation.DOPInfo.VDOP));
                    // Only the first entry of each satellite's SNR array is printed, and {0,-18}
                    // pads the system name to 18 characters so the columns line up.
                    foreach (SVDetails sv in constellation.SatelliteDetails)
                        Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "           {0,-18} {1,3} elevation {2,2:F0} azimuth {3,3:F0} SNR {4,2:F0}{5}",
                            sv.System, sv.SatelliteNumber, sv.Elevation, sv.Azimuth, sv.SNRs.GetValue(0), sv.IsUsed ? " used" : ""));
                };

                receiver.Connect();
                Thread.Sleep(seconds * 1000);
                receiver.Disconnect();

                // The connection is gone when the server went away meanwhile.
                if (receiver.Connection != null)
                    receiver.Connection.Send(PacketFrame.ToTerminatePacket(new Guid(PacketFrame.TERMINATE_SERVER_GUID)));
            }
        }
    }
}
