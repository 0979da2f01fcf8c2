/*
 * Starts at 1, so the default value 0 matches no named reason.
 */
namespace GNSSServerProxy.ActiveGNSS
{
    public enum SettingsChangeReason
    {
        SettingsChangeReason_CapabilityErrors = 1,
        SettingsChangeReason_ValidationErrors = 2

    }
}
