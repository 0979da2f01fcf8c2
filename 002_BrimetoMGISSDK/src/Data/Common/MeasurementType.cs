namespace Brimeto.MGISSDK.Data.Common
{
    /// <summary>
    /// What a measured numeric attribute holds.
    /// </summary>
    public enum MeasurementType
    {
        Distance,
        Angle
    }
}
