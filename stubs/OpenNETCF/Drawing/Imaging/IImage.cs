// Stand-in for OpenNETCF.Drawing.Imaging.IImage: a decoded image.
namespace OpenNETCF.Drawing.Imaging
{
    public interface IImage
    {
        uint GetImageInfo(out ImageInfo info);
    }
}
