namespace Brimeto.Hardware
{
    //------------------------------------------------------------------------------
    public enum LaserPointerMode
    {
        /// <summary>
        /// turns laser OFF
        /// </summary>
        Off = 0,

        /// <summary>
        /// turns laser ON
        /// </summary>
        Solid = 1,

        /// <summary>
        /// flashes laser
        /// </summary>
        Flash = 2
    }
}
