// Stand-in for Mono.Android's Android.Graphics.Bitmap over System.Drawing: an image in memory,
// cut, transformed and compressed to JPEG or PNG.
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;

namespace Android.Graphics
{
    public sealed class Bitmap
    {
        public enum Config
        {
            Argb8888
        }

        public enum CompressFormat
        {
            Jpeg,
            Png
        }

        internal Bitmap(System.Drawing.Bitmap image)
        {
            Image = image;
        }

        internal System.Drawing.Bitmap Image { get; private set; }

        public int Width
        {
            get { return Image.Width; }
        }

        public int Height
        {
            get { return Image.Height; }
        }

        public static Bitmap CreateBitmap(int width, int height, Config config)
        {
            return new Bitmap(new System.Drawing.Bitmap(width, height, PixelFormat.Format32bppArgb));
        }

        /// <summary>
        /// The part of the source at (x, y) of the given size, transformed by the matrix; the result
        /// is as large as the transformed part's bounds.
        /// </summary>
        public static Bitmap CreateBitmap(Bitmap source, int x, int y, int width, int height, Matrix m, bool filter)
        {
            var transform = m != null ? m.Transform.Clone() : new System.Drawing.Drawing2D.Matrix();
            var corners = new[] { new PointF(0, 0), new PointF(width, 0), new PointF(0, height), new PointF(width, height) };
            transform.TransformPoints(corners);
            float left = corners.Min(p => p.X), top = corners.Min(p => p.Y);
            var result = new System.Drawing.Bitmap((int)Math.Round(corners.Max(p => p.X) - left), (int)Math.Round(corners.Max(p => p.Y) - top), PixelFormat.Format32bppArgb);
            using (var graphics = System.Drawing.Graphics.FromImage(result))
            {
                graphics.InterpolationMode = filter ? InterpolationMode.HighQualityBicubic : InterpolationMode.NearestNeighbor;
                graphics.TranslateTransform(-left, -top);
                graphics.MultiplyTransform(transform);
                graphics.DrawImage(source.Image, new Rectangle(0, 0, width, height), new Rectangle(x, y, width, height), GraphicsUnit.Pixel);
            }

            return new Bitmap(result);
        }

        /// <summary>
        /// Writes the image to the stream; quality (0 to 100) applies to JPEG.
        /// </summary>
        public bool Compress(CompressFormat format, int quality, Stream stream)
        {
            if (format == CompressFormat.Png)
            {
                Image.Save(stream, ImageFormat.Png);
                return true;
            }

            var encoder = ImageCodecInfo.GetImageEncoders().First(codec => codec.FormatID == ImageFormat.Jpeg.Guid);
            using (var parameters = new EncoderParameters(1))
            {
                parameters.Param[0] = new EncoderParameter(Encoder.Quality, (long)quality);
                Image.Save(stream, encoder, parameters);
            }

            return true;
        }

        /// <summary>
        /// Frees the pixels; the bitmap can't be used afterwards.
        /// </summary>
        public void Recycle()
        {
            if (Image != null)
            {
                Image.Dispose();
                Image = null;
            }
        }
    }
}
