// Stand-in for Mono.Android's Android.Graphics.Canvas over System.Drawing: draws into a bitmap.
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;

namespace Android.Graphics
{
    public sealed class Canvas : IDisposable
    {
        private readonly System.Drawing.Graphics _graphics;

        public Canvas(Bitmap bitmap)
        {
            _graphics = System.Drawing.Graphics.FromImage(bitmap.Image);
        }

        /// <summary>
        /// Draws the source rectangle of the bitmap scaled into the destination rectangle; a paint
        /// with FilterBitmap smooths the scaling.
        /// </summary>
        public void DrawBitmap(Bitmap bitmap, Rect src, Rect dst, Paint paint)
        {
            bool filter = paint != null && (paint.Flags & PaintFlags.FilterBitmap) != 0;
            _graphics.InterpolationMode = filter ? InterpolationMode.HighQualityBicubic : InterpolationMode.NearestNeighbor;
            _graphics.PixelOffsetMode = PixelOffsetMode.Half;
            using (var attributes = new ImageAttributes())
            {
                // Keeps the edges from blending with transparency when scaled.
                attributes.SetWrapMode(WrapMode.TileFlipXY);
                _graphics.DrawImage(bitmap.Image, new Rectangle(dst.Left, dst.Top, dst.Width(), dst.Height()), src.Left, src.Top, src.Width(), src.Height(), GraphicsUnit.Pixel, attributes);
            }
        }

        public void Dispose()
        {
            _graphics.Dispose();
        }
    }
}
