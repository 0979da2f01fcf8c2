// Stand-in for Mono.Android's Android.Util.DisplayMetrics: a desktop screen at Android's baseline
// density (160 dpi, density 1).
namespace Android.Util
{
    public class DisplayMetrics
    {
        public float Density { get; set; } = 1f;
    }
}
