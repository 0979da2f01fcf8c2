// Stand-in for OpenNETCF.Drawing.Imaging.StreamOnFile: a read stream over a file for the imaging factory.
using System;
using System.IO;

namespace OpenNETCF.Drawing.Imaging
{
    public class StreamOnFile : IDisposable
    {
        public StreamOnFile(string fileName)
        {
            Stream = File.OpenRead(fileName);
        }

        internal Stream Stream { get; private set; }

        public void Dispose()
        {
            Stream.Dispose();
        }
    }
}
