using Brimeto.MGISSDK;


namespace Brimeto.MGISSDK.Utilities {
    /// <summary>
    /// Supported unit systems.
    /// </summary>
    public enum UnitSystem
    {
            /// <summary>
            /// Metric unit system. 
            /// </summary>
            Metric,

            /// <summary>
            /// US unit system.
            /// </summary>
            US,

            English = US,

            Imperial = US,

            UsFoot = US
    }
}
