namespace Brimeto.MGISSDK.Data.Common
{
    /// <summary>
    /// What the position of a correction source's base is given in.
    /// </summary>
    public enum RtcSourceBaseType
    {
        Wgs84,
        Site,
        Custom
    }
}
