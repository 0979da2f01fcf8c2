// Stand-in for OpenNETCF.Drawing.Imaging.InterpolationHint: scaling quality.
namespace OpenNETCF.Drawing.Imaging
{
    public enum InterpolationHint
    {
        InterpolationHintDefault
    }
}
