/*
 * Names the accuracy levels 0 to 3, from unreliable up to high accuracy.
 */
namespace Brimeto.Hardware
{
    //------------------------------------------------------------------------------
    public enum SensorStatus
    {
        Unreliable = 0,
        AccuracyLow = 1,
        AccuracyMedium = 2,
        AccuracyHigh = 3
    }
}
