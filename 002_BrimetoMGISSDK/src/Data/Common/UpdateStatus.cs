namespace Brimeto.MGISSDK.Data.Common
{
    /// <summary>
    /// Whether an entity that came from the server is as it came, was changed on the device, or is
    /// a copy.
    /// </summary>
    public enum UpdateStatus
    {
        Original,
        Updated,
        Cloned
    }
}
