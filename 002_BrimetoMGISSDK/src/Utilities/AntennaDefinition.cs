using System;

namespace Brimeto.MGISSDK.Utilities {
    /// <summary>
    /// Data structure that defines an Antenna used by a GNSS Receiver.
    /// </summary>
    public struct AntennaDefinition
    {
            /// <summary>
            /// Display name for antenna.
            /// </summary>
            public string DisplayName;

            /// <summary>
            /// Official antenna type name.
            /// </summary>
            public string Name;

            /// <summary>
            /// Official abbreviation for antenna type.
            /// </summary>
            public string CharCode;

            /// <summary>
            /// Array of defined measurement methods for the antenna type.
            /// </summary>
            public MeasurementMethod[] MeasurementMethods;

            /// <summary>
            /// Describes if antenna type is internal to the receiver
            /// </summary>
            public bool Internal;
    }
}
