namespace Brimeto.MGISSDK.Data.Common
{
    /// <summary>
    /// The state of the server's job that builds a map cache; the names match the server's.
    /// </summary>
    public enum MapCacheJobStatus
    {
        Error,
        InProgress,
        Complete
    }
}
