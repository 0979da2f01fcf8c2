/*
 * Logger contract: a logging switch, debug and error text, fatal exceptions, and disposal.
 */
using System;
using GNSSServerProxy.ActiveGNSS;

namespace GNSSServerProxy
{
    public interface ILogger : IDisposable
    {
        bool EnableLogging { get; set; }

        void LogDebug(string msg);

        void LogError(string msg);

        void LogFatal(Exception ex);
    }
}
