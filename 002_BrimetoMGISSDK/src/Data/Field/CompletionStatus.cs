namespace Brimeto.MGISSDK.Data.Field
{
    /// <summary>
    /// Whether a job's entities are on the device, still to be downloaded, or being downloaded.
    /// </summary>
    public enum CompletionStatus
    {
        Downloaded,
        Download,
        Downloading
    }
}
