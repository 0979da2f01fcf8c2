using System;

namespace Brimeto.MGISSDK.Utilities
{
    /// <summary>
    /// Compares dotted version numbers part by part as numbers ("2.10" is greater than "2.4"); a
    /// missing part counts as 0.
    /// </summary>
    public static class VersionNumberComparer
    {
        public static int Compare(string version1, string version2)
        {
            string[] a = version1.Split('.'), b = version2.Split('.');
            for (int i = 0; i < Math.Max(a.Length, b.Length); i++)
            {
                int x = i < a.Length ? int.Parse(a[i]) : 0;
                int y = i < b.Length ? int.Parse(b[i]) : 0;
                if (x != y)
                    return x.CompareTo(y);
            }
            return 0;
        }

        public static bool IsVersionLessThan(string version, string other)
        {
            return Compare(version, other) < 0;
        }

        public static bool IsVersionGreaterThanOrEqualTo(string version, string other)
        {
            return Compare(version, other) >= 0;
        }
    }
}
