using System;

namespace Brimeto.MGISSDK.Utilities
{
    /// <summary>
    /// Identifies the handheld the program runs on.
    /// </summary>
    public static class DeviceIdentification
    {
        /// <summary>
        /// The model name of the data logger, from the BRIMETO_DATALOGGER environment variable;
        /// empty on a machine that is not a data logger.
        /// </summary>
        public static string GetDataloggerType()
        {
            return Environment.GetEnvironmentVariable("BRIMETO_DATALOGGER") ?? string.Empty;
        }

        public static bool IsJunoSeriesS(string dataloggerType)
        {
            return dataloggerType == "Juno Series S";
        }

        public static bool IsJunoSeries3(string dataloggerType)
        {
            return dataloggerType == "Juno Series 3";
        }
    }
}
