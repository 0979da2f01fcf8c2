/*
 * Sets test-mode debug detail from None (0) through Minimal (1) to Full (2).
 */
namespace GNSSServerProxy.ActiveGNSS
{
    public enum TestModeDebugLevel
    {
        TestModeDebugLevel_None,
        TestModeDebugLevel_Minimal,
        TestModeDebugLevel_Full,

    }
}
