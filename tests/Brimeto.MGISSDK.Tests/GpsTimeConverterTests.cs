using System;
using Brimeto.MGISSDK.Utilities;
using Xunit;

namespace Brimeto.MGISSDK.Tests
{
    public class GpsTimeConverterTests
    {
        // GPS week 1694 starts on Sunday 24 June 2012 (GPS time); 1 July 2012 00:00 UTC had a
        // leap second before it, raising GPS - UTC from 15 to 16 s.
        private const double Week1694 = 1694 * 604800.0;

        private static double GpsTime(int week, double milliseconds)
        {
            return week * 604800.0 + milliseconds / 1000;
        }

        [Fact]
        public void WeekAndMillisecondsConvertToUtcAcrossTheLeapSecond()
        {
            // Seven days after the week start is 1 July 00:00:00 on the GPS scale.
            double gpsMidnight = GpsTime(1694, 7 * 86400000.0);

            Assert.Equal(new DateTime(2012, 6, 30, 23, 59, 59, DateTimeKind.Utc), GpsTimeConverter.ToUtc(gpsMidnight + 14));
            Assert.Equal(new DateTime(2012, 7, 1, 0, 0, 0, DateTimeKind.Utc), GpsTimeConverter.ToUtc(gpsMidnight + 16));
            Assert.Equal(new DateTime(2012, 6, 30, 23, 59, 45, DateTimeKind.Utc), GpsTimeConverter.ToUtc(gpsMidnight));
        }

        [Fact]
        public void UtcConvertsToGpsTimeOnBothSidesOfTheLeapSecond()
        {
            // The inverse of the first two cases above.
            Assert.Equal(Week1694 + 7 * 86400 + 14, GpsTimeConverter.FromUtc(new DateTime(2012, 6, 30, 23, 59, 59)));
            Assert.Equal(Week1694 + 7 * 86400 + 16, GpsTimeConverter.FromUtc(new DateTime(2012, 7, 1, 0, 0, 0)));
            // The leap seconds of 2015 and 2017 make it 18 s since.
            DateTime today = new DateTime(2026, 12, 16);
            Assert.Equal((today - new DateTime(1980, 1, 6)).TotalSeconds + 18, GpsTimeConverter.FromUtc(today));
        }
    }
}
