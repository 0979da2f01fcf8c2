namespace Brimeto.MGISSDK.Utilities
{
    /// <summary>
    /// Where the field system's settings are kept.
    /// </summary>
    public static class FieldSystemSettings
    {
        public static string FieldSystemSettingsFolder { get; set; }
    }
}
