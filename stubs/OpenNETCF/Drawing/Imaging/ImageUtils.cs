// Stand-in for OpenNETCF.Drawing.Imaging.ImageUtils: turns an imaging bitmap into a System.Drawing one.
using System.Drawing;

namespace OpenNETCF.Drawing.Imaging
{
    public static class ImageUtils
    {
        public static Bitmap IBitmapImageToBitmap(IBitmapImage bitmap)
        {
            return new Bitmap(((GdiImage)bitmap).Image);
        }
    }
}
