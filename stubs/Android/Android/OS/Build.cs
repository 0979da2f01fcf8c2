// Stand-in for Mono.Android's Android.OS.Build: the device's build properties, taken from the
// machine this runs on (DMI names, machine id, kernel version) as a desktop would give them.
using System;
using System.IO;
using System.Runtime.InteropServices;

namespace Android.OS
{
    public static class Build
    {
        /// <summary>
        /// What Android reports for a property it does not know.
        /// </summary>
        public const string Unknown = "unknown";

        public static string Board { get; } = Read("/sys/class/dmi/id/board_name");
        public static string Bootloader { get; } = Read("/sys/class/dmi/id/bios_version");
        public static string Brand { get; } = Read("/sys/class/dmi/id/sys_vendor");
        /// <summary>
        /// Copies Brand; Android reads manufacturer and brand from separate properties.
        /// </summary>
        public static string Manufacturer { get; } = Brand;
        public static string Model { get; } = Read("/sys/class/dmi/id/product_name");
        public static string Product { get; } = Model;
        public static string Device { get; } = Environment.MachineName;
        public static string Hardware { get; } = RuntimeInformation.OSArchitecture.ToString().ToLowerInvariant();
        public static string CpuAbi { get; } = Abi(RuntimeInformation.OSArchitecture);
        public static string CpuAbi2 { get; } = "";
        public static string Display { get; } = RuntimeInformation.OSDescription;
        public static string Id { get; } = Environment.OSVersion.Version.ToString();
        public static string Host { get; } = Environment.MachineName;
        public static string User { get; } = Environment.UserName;
        public static string Serial { get; } = Read("/etc/machine-id");
        /// <summary>
        /// Fixed here, unlike Android, which reads the build type from a system property.
        /// </summary>
        public static string Type { get; } = "user";
        public static string Tags { get; } = "release-keys";
        public static string Fingerprint { get; } = string.Format("{0}/{1}/{2}:{3}/{4}/{5}:{6}/{7}", Brand, Product, Device, VERSION.Release, Id, VERSION.Incremental, Type, Tags);

        public static class VERSION
        {
            public static string Codename { get; } = "REL";
            public static string Release { get; } = Environment.OSVersion.Version.ToString();
            public static string Incremental { get; } = Environment.OSVersion.VersionString;
        }

        static string Read(string file)
        {
            try
            {
                var value = File.ReadAllText(file).Trim();
                return value.Length > 0 ? value : Unknown;
            }
            catch (Exception)
            {
                return Unknown;
            }
        }

        static string Abi(Architecture architecture)
        {
            switch (architecture)
            {
                case Architecture.X64: return "x86_64";
                case Architecture.X86: return "x86";
                case Architecture.Arm64: return "arm64-v8a";
                // Any other architecture, even a non-ARM one, is reported as armeabi-v7a.
                default: return "armeabi-v7a";
            }
        }
    }
}
