// Stand-in for OpenNETCF.Drawing.Imaging.ImagingFactory: decodes and scales images with System.Drawing.
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;

namespace OpenNETCF.Drawing.Imaging
{
    public interface ImagingFactory
    {
        uint CreateImageFromFile(string filename, out IImage image);
        uint CreateImageFromStream(StreamOnFile stream, out IImage image);
        uint CreateBitmapFromImage(IImage image, uint width, uint height, PixelFormat pixelFormat, InterpolationHint hints, out IBitmapImage bitmap);
    }

    public class ImagingFactoryClass : ImagingFactory
    {
        public uint CreateImageFromFile(string filename, out IImage image)
        {
            image = new GdiImage(LoadCopy(System.IO.File.ReadAllBytes(filename)));
            return 0;
        }

        public uint CreateImageFromStream(StreamOnFile stream, out IImage image)
        {
            var buffer = new System.IO.MemoryStream();
            stream.Stream.CopyTo(buffer);
            image = new GdiImage(LoadCopy(buffer.ToArray()));
            return 0;
        }

        /// <summary>
        /// Ignores hints and always scales with high-quality bicubic interpolation, whereas the
        /// Windows CE imaging factory picks its scaling method from the hint it is given.
        /// </summary>
        public uint CreateBitmapFromImage(IImage image, uint width, uint height, PixelFormat pixelFormat, InterpolationHint hints, out IBitmapImage bitmap)
        {
            var scaled = new Bitmap((int)width, (int)height, pixelFormat);
            using (Graphics g = Graphics.FromImage(scaled))
            {
                g.InterpolationMode = InterpolationMode.HighQualityBicubic;
                g.DrawImage(((GdiImage)image).Image, 0, 0, (int)width, (int)height);
            }
            bitmap = new GdiImage(scaled);
            return 0;
        }

        // The decoded copy no longer depends on the bytes it was read from.
        private static Image LoadCopy(byte[] data)
        {
            using (var ms = new System.IO.MemoryStream(data))
            using (var decoded = Image.FromStream(ms))
                return new Bitmap(decoded);
        }
    }

    internal class GdiImage : IBitmapImage
    {
        public GdiImage(Image image) { Image = image; }
        public Image Image { get; private set; }

        public uint GetImageInfo(out ImageInfo info)
        {
            info = new ImageInfo { Width = (uint)Image.Width, Height = (uint)Image.Height, PixelFormat = Image.PixelFormat };
            return 0;
        }
    }
}
