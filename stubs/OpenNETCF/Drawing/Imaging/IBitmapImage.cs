// Stand-in for OpenNETCF.Drawing.Imaging.IBitmapImage: a decoded bitmap.
namespace OpenNETCF.Drawing.Imaging
{
    public interface IBitmapImage : IImage
    {
    }
}
