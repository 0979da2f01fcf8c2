// Stand-in for a GNSS receiver ("puck"): a device whose stream is an NMEA file or a loopback TCP socket.
using System;
using System.IO;
using System.Net.Sockets;
using Brimeto.BRANELOR.GalneNix.CoralReef.DeviceCatalog;

namespace Brimeto.BRANELOR.GalneNix.CoralReef.Transports
{
    /// <summary>
    /// Reads the receiver's output from <c>file:///path</c> or <c>tcp://host:port</c>.
    /// </summary>
    public class NmeaStreamDevice : ISupportedDevice
    {
        private readonly Uri _source;

        public NmeaStreamDevice(string identifier, string name, Uri source)
        {
            Identifier = identifier;
            Name = name;
            _source = source;
        }

        public string Identifier { get; private set; }

        public string Name { get; private set; }

        public string Model { get; set; }

        public Stream Create()
        {
            if (_source.Scheme == "tcp")
            {
                var client = new TcpClient();
                client.Connect(_source.Host, _source.Port);
                return client.GetStream();
            }

            return new FileStream(_source.LocalPath, FileMode.Open, FileAccess.Read, FileShare.Read);
        }

        public override string ToString()
        {
            return string.Format("{0} ({1})", Name, Identifier);
        }
    }
}
