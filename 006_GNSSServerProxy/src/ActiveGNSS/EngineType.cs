using System;

namespace GNSSServerProxy.ActiveGNSS
{
    /// <summary>
    /// Type representing engine type enum
    /// </summary>
    public enum EngineType
    {
        /// <summary>
        /// None is 0 and is the default; the others follow in declared order.
        /// </summary>
        EngineType_None, 
        EngineType_RTK, 
        EngineType_RTX, 
        EngineType_SBAS, 
        EngineType_OmniSTAR
    }
}
