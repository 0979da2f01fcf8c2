// Stand-in for Mono.Android's Android.Content.Res.Resources: the application's resources, here only its display metrics.
using Android.Util;

namespace Android.Content.Res
{
    public class Resources
    {
        public DisplayMetrics DisplayMetrics { get; } = new DisplayMetrics();
    }
}
