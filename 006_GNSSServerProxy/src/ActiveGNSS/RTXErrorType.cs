/*
 * Gives RTX error kinds; None is 0, so an unset value reads as None.
 */
namespace GNSSServerProxy.ActiveGNSS
{
    public enum RTXErrorType
    {
        RTXErrorType_None,
        RTXErrorType_MarineArea,

    }
}
