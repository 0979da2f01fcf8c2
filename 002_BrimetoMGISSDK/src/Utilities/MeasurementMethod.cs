namespace Brimeto.MGISSDK.Utilities
{
    /// <summary>
    /// Data structure that defines a Measurement Method for various types of antennas used by a GNSS Receiver.
    /// </summary>
    public struct MeasurementMethod
    {
            /// <summary>
            /// Name of method.
            /// </summary>
            public string Name;

            /// <summary>
            /// Radial offset for the method.
            /// </summary>
            public double Radial;

            /// <summary>
            /// Vertical offset for the method. This includes the antennas height.
            /// </summary>
            public double Vertical;

            /// <summary>
            /// Tape adjustment for the method.
            /// </summary>
            public double Tape;
    }
}
