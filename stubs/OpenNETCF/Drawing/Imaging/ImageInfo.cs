// Stand-in for OpenNETCF.Drawing.Imaging.ImageInfo: size and pixel format of an image.
using System.Drawing.Imaging;

namespace OpenNETCF.Drawing.Imaging
{
    public struct ImageInfo
    {
        public uint Width;
        public uint Height;
        public PixelFormat PixelFormat;
    }
}
