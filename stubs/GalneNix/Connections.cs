// Stand-in for the receiver SDK's connection types (GalneNix CoralReef.Connections).
using System;
using System.IO;

namespace Brimeto.BRANELOR.GalneNix.CoralReef.Connections
{
    public interface IConnection : IDisposable
    {
    }

    /// <summary>
    /// A connection over a byte stream to the receiver; disposing it disposes the stream.
    /// </summary>
    public class StreamConnection : IConnection
    {
        public StreamConnection(Stream stream)
        {
            if (stream == null)
            {
                throw new ArgumentNullException("stream");
            }

            Stream = stream;
        }

        public Stream Stream { get; private set; }

        public void Dispose()
        {
            Stream.Dispose();
        }
    }
}
