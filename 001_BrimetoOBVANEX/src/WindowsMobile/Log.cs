using Brimeto.MGISSDK.Utilities;

namespace Brimeto.BRANELOR.Utilities
{
    /// <summary>
    /// The logger IconHdrElement names: the SDK's shared logger.
    /// </summary>
    internal static class Log
    {
        public static ILog Instance
        {
            get { return Brimeto.MGISSDK.Utilities.Log.Instance; }
        }
    }
}
