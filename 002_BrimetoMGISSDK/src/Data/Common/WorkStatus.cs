namespace Brimeto.MGISSDK.Data.Common
{
    /// <summary>
    /// Where an entity stands in the field work: created (New), being edited (InProgress, Edited),
    /// stored on the device (Stored), a child form (Child, Changed once stored), or done.
    /// </summary>
    public enum WorkStatus
    {
        WorkStatusNone,
        New,
        InProgress,
        Edited,
        Stored,
        Child,
        Changed,
        WorkStatusCompleted
    }
}
