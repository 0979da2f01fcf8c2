namespace Brimeto.Hardware
{
    /// <summary>
    /// Internal defines
    /// </summary>
    internal class DEFINES
    {
        /// <summary>
        /// Upper limit on how many sensors the library handles.
        /// </summary>
        public const int MAX_NUM_SENSORS = 32;
    }

}
