/*
 * Shared date format string: two-digit day, abbreviated month name and four-digit year, joined by
 * colons.
 */
namespace Brimeto.OBVANEX.Elements
{
    public static class DateTimeStandard
    {
        public const string PenmapStandardDateFormatValue = "dd:MMM:yyyy";
    }
}
