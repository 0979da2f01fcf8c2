using System;

namespace Sp80ProxyDriver
{
    // This class gives the SDK Core DLL a way to find the assembly that contains this driver.
    internal class ProxyDriverInformation : Brimeto.Ssi.IDriverInformation
    {
        // Programmatically define the driver's unique identifier.
        // THIS MUST BE UNIQUE WHEN COMPARED TO OTHER DRIVERS IN ALL V4 & V5 SDKS.
        // THE GUID CAN NOT CHANGE ONCE A DRIVER RELEASED TO CUSTOMERS. A DIFFERENT GUID MUST BE
        // CREATED FOR ANY VERSION THAT DOESN'T WORK WITH A PRIOR RELEASED VERSION.
        public Guid UniqueId { get { return new Guid("41628196-9740-423F-9643-2A5902D4A5AD"); } }
        /// <summary>
        /// The display name and the values below are fixed strings; only the unique identifier
        /// above is used to tell drivers apart.
        /// </summary>
        public string DisplayName { get { return "Brimeto SP80 Proxy Driver"; } }
        /// <summary>
        /// This version string is kept by hand in step with the assembly version attributes and the
        /// build information constants.
        /// </summary>
        public string Version { get { return "2020.3.28.21417"; } }
        public string Copyright { get { return "Copyright (c) 2020, Brimeto Inc."; } }
        /// <summary>
        /// The licence key name is returned as is, with no check made here.
        /// </summary>
        public string LicenseName { get { return "GarviRoGNSS"; } }
    }
}
