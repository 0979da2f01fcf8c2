namespace Brimeto.MGISSDK.Data.Common
{
    /// <summary>
    /// The settings a field system configuration holds.
    /// </summary>
    public class FieldSystemConfigurationSettings
    {
        public FieldSystemConfigurationSettings()
        {
            RealtimeConfiguration = new RealtimeConfiguration();
        }

        public RealtimeConfiguration RealtimeConfiguration { get; set; }
    }
}
