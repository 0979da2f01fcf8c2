namespace Brimeto.Hardware
{
    //------------------------------------------------------------------------------
    public enum SensorDelay
    {
        /// <summary>
        /// This constant defines the maximum sensor sampling rate of 10ms.
        /// </summary>
        Fastest = 0,

        /// <summary>
        /// This constant defines a sensor sampling rate of 20ms.
        /// </summary>
        Game,

        /// <summary>
        /// This constant defines a sensor sampling rate of 50ms.
        /// </summary>
        Ui,

        /// <summary>
        /// This constant defines a sensor sampling rate of 100ms.
        /// </summary>
        Normal
    }
}
