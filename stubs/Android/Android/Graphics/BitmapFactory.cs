// Stand-in for Mono.Android's Android.Graphics.BitmapFactory over System.Drawing: decodes image files.
using System;
using System.Drawing;
using System.IO;

namespace Android.Graphics
{
    public static class BitmapFactory
    {
        public class Options
        {
            /// <summary>
            /// Only the size is read into OutWidth and OutHeight; no bitmap is returned.
            /// </summary>
            public bool InJustDecodeBounds { get; set; }

            public bool InPreferQualityOverSpeed { get; set; }

            /// <summary>
            /// Decodes every n-th pixel in each direction, n rounded down to a power of two.
            /// </summary>
            public int InSampleSize { get; set; }

            public int OutWidth { get; set; }
            public int OutHeight { get; set; }
        }

        /// <summary>
        /// The decoded file, or null when it can't be decoded (or only its bounds were asked for).
        /// </summary>
        public static Bitmap DecodeFile(string pathName, Options opts)
        {
            try
            {
                using (var stream = File.OpenRead(pathName))
                using (var image = Image.FromStream(stream, false, !opts.InJustDecodeBounds))
                {
                    int sample = 1;
                    while (sample * 2 <= opts.InSampleSize)
                    {
                        sample *= 2;
                    }

                    opts.OutWidth = opts.InJustDecodeBounds ? image.Width : Math.Max(1, image.Width / sample);
                    opts.OutHeight = opts.InJustDecodeBounds ? image.Height : Math.Max(1, image.Height / sample);
                    if (opts.InJustDecodeBounds)
                    {
                        return null;
                    }

                    var decoded = new System.Drawing.Bitmap(opts.OutWidth, opts.OutHeight, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
                    using (var graphics = System.Drawing.Graphics.FromImage(decoded))
                    {
                        graphics.InterpolationMode = opts.InPreferQualityOverSpeed ? System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic : System.Drawing.Drawing2D.InterpolationMode.Bilinear;
                        graphics.DrawImage(image, new Rectangle(0, 0, opts.OutWidth, opts.OutHeight));
                    }

                    return new Bitmap(decoded);
                }
            }
            catch (Exception e) when (e is IOException || e is ArgumentException || e is OutOfMemoryException || e is UnauthorizedAccessException)
            {
                opts.OutWidth = -1;
                opts.OutHeight = -1;
                return null;
            }
        }
    }
}
