using System;
using System.Drawing;
using System.IO;

namespace Brimeto.MGISSDK.Utilities
{
    /// <summary>
    /// An image with an alpha channel (a PNG), drawn blended onto what is beneath it.
    /// </summary>
    public class AlphaImage : IDisposable
    {
        private readonly Bitmap _bitmap;

        private AlphaImage(Bitmap bitmap)
        {
            _bitmap = bitmap;
        }

        /// <summary>
        /// Decodes an image from a stream; the stream may be closed afterwards.
        /// </summary>
        public static AlphaImage CreateFromStream(Stream stream)
        {
            using (Image image = Image.FromStream(stream))
                return new AlphaImage(new Bitmap(image));
        }

        public int Width { get { return _bitmap.Width; } }
        public int Height { get { return _bitmap.Height; } }
        public Size Size { get { return _bitmap.Size; } }

        /// <summary>
        /// Draws the image scaled into the destination rectangle.
        /// </summary>
        public void Draw(Graphics graphics, Rectangle destination)
        {
            graphics.DrawImage(_bitmap, destination);
        }

        public void Dispose()
        {
            _bitmap.Dispose();
        }
    }
}
