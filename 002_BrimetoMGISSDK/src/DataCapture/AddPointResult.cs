namespace Brimeto.MGISSDK.DataCapture
{
    /// <summary>
    /// The outcome of adding the current GNSS position to a geometry.
    /// </summary>
    public enum AddPointResult
    {
        /// <summary>
        /// The position was added.
        /// </summary>
        Success,

        /// <summary>
        /// No position is being received.
        /// </summary>
        NoPosition,

        /// <summary>
        /// The position is less accurate than the required accuracy.
        /// </summary>
        FailedAccuracyTest
    }
}
