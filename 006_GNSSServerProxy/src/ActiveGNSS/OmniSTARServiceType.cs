/*
 * Service selection numbered 0 to 7 in declaration order; Auto is 0, so an unset field reads as
 * Auto.
 */
using System;

namespace GNSSServerProxy.ActiveGNSS
{
    /// <summary>
    /// Type representing OmniSTAR service type enum
    /// </summary>
    public enum OmniSTARServiceType
    {
        OmniSTARServiceType_Auto,
        OmniSTARServiceType_VBS,
        OmniSTARServiceType_XP,
        OmniSTARServiceType_HP,
        OmniSTARServiceType_HPXP,
        OmniSTARServiceType_G2,
        OmniSTARServiceType_HPG2,
        OmniSTARServiceType_RTX
    }
}
