/*
 * Lists RTX exemption kinds: None as 0, then E1 to E3 as 1 to 3.
 */
namespace GNSSServerProxy.ActiveGNSS
{
    public enum RTXExemptionType
    {
        RTXExemptionType_None,
        RTXExemptionType_E1,
        RTXExemptionType_E2,
        RTXExemptionType_E3,

    }
}
