using System;
using System.Collections.Generic;

namespace GNSSServerProxy.ActiveGNSS
{
    /// <summary>
    /// Interface representing IGNSSServer events
    /// </summary>
    public interface IGNSSServerEvents
    {
        // Public events that can be subscribed to by client
        event IGNSSServerEvents_OnVersionInfoEventHandler OnVersionInfo;
    }

    // Event Handlers
    /// <summary>
    /// IGNSSServerEvents_OnVersionInfoEventHandler over viewed as a delegate
    /// </summary>
    public delegate void IGNSSServerEvents_OnVersionInfoEventHandler(List<String> versions);
}
