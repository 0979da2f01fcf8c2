// Stand-in for Mono.Android's Android.Hardware.SensorStatus: the Java sensor accuracy constants.
namespace Android.Hardware
{
    public enum SensorStatus
    {
        NoContact = -1,
        Unreliable = 0,
        AccuracyLow = 1,
        AccuracyMedium = 2,
        AccuracyHigh = 3,
    }
}
