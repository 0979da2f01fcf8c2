using System.Runtime.CompilerServices;

namespace Sp80ProxyDriver
{
    /// <summary>
    /// These are constants, so their values are copied into each place that uses them at build
    /// time. A change here only reaches code that is rebuilt, and the assembly attributes hold
    /// their own separate copies of these values.
    /// </summary>
    internal static class BuildInfo
    {
        /// <summary>
        /// Dll manufacturer name.
        /// </summary>
        internal const string Company = "Brimeto Inc.";
        /// <summary>
        /// Dll product name.
        /// </summary>
        internal const string ProductName = "Brimeto Precision SDK";
        /// <summary>
        /// Dll copyright.
        /// </summary>
        internal const string Copyright = "Copyright (c) 2020, Brimeto Inc.";
        /// <summary>
        /// Dll product version.
        /// </summary>
        internal const string ProductVersion = "2020.3.28.21417";
        /// <summary>
        /// Dll file version.
        /// </summary>
        internal const string FileVersion = "2020.3.28.21417";
    } // end of class
}
