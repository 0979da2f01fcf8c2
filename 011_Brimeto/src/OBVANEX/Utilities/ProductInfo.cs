/*
 * Fixed product naming, folder and license strings; each property returns the same literal on
 * every read, so a value changed here changes for every caller.
 */
namespace Brimeto.OBVANEX.Utilities
{
    public static class ProductInfo
    {
        public static string FullName => "Brimeto® Field Inspector Mobile";
        public static string ShortName => "Field Inspector";
        public static string Version => "1.1";
        public static string OfficeFolderName => "Field Inspector 1.1";
        public static string FieldFolderName => "Field Inspector";
        public static string LicenseName => "Brimeto Field Inspector";
        public static string LicenseVersion => "2.20.00";
        public static string RangefinderFolderName => "Rangefinder";
    }
}
