using System;

namespace GNSSServerProxy.ActiveGNSS
{
    /// <summary>
    /// Type representing OmniSTAR user access type enum
    /// </summary>
    public enum OmniSTARUserAccessType
    {
        /// <summary>
        /// Unavailable is 0, so an unset value reads as unavailable.
        /// </summary>
        OmniSTARUserAccessType_Unavailable,
        OmniSTARUserAccessType_UserEnabled,
        OmniSTARUserAccessType_UserDisabled
    }
}
