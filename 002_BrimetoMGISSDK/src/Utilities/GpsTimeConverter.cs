using System;

namespace Brimeto.MGISSDK.Utilities
{
    /// <summary>
    /// Static class for converting between GPS Time
    /// and DateTime (including accounting for leap seconds)
    /// </summary>
    /// <remarks>
    /// GPS Time is the same data type used in GR_View
    /// </remarks>
    public static class GpsTimeConverter
    {
        #region Internal Fields

        /// <summary>
        /// This is the GPS time epoch. GPS time counts seconds from here with no leap-second jumps,
        /// so leap corrections apply only when converting to or from UTC.
        /// </summary>
        static private DateTime _midnight6Jan1980 = new DateTime(1980, 1, 6);
        /// <summary>
        /// Each entry is the cumulative GPS-minus-UTC offset in seconds starting from that UTC
        /// date. A leap second announced later must be appended here, or conversions after it will
        /// be off by one second per missing entry. The lookups take the largest applicable offset,
        /// so entry order does not matter.
        /// </summary>
        static private LeapSecondCorrection[] _leapSecondCorrections = new LeapSecondCorrection[]
            {        
                new LeapSecondCorrection(6, 1, 1980, 0),
                new LeapSecondCorrection(1, 7, 1981, 1),
                new LeapSecondCorrection(1, 7, 1982, 2),    
                new LeapSecondCorrection(1, 7, 1983, 3),    
                new LeapSecondCorrection(1, 7, 1985, 4),    
                new LeapSecondCorrection(1, 1, 1988, 5),    
                new LeapSecondCorrection(1, 1, 1990, 6),    
                new LeapSecondCorrection(1, 1, 1991, 7),    
                new LeapSecondCorrection(1, 7, 1992, 8),    
                new LeapSecondCorrection(1, 7, 1993, 9),    
                new LeapSecondCorrection(1, 7, 1994, 10),    
                new LeapSecondCorrection(1, 1, 1996, 11),    
                new LeapSecondCorrection(1, 7, 1997, 12),    
                new LeapSecondCorrection(1, 1, 1999, 13),    
                new LeapSecondCorrection(1, 1, 2006, 14),    
                new LeapSecondCorrection(1, 1, 2009, 15),    
                new LeapSecondCorrection(1, 7, 2012, 16),    
                new LeapSecondCorrection(1, 7, 2015, 17),
                new LeapSecondCorrection(1, 1, 2017, 18),
            };

        private class LeapSecondCorrection
        {
            public DateTime _utcDateTime;
            public int _correction;

            public LeapSecondCorrection(int day, int month, int year, int correction)
            {
                _utcDateTime = new DateTime(year, month, day);
                _correction = correction;
            }
        }
        #endregion Internal Fields

        #region ToUtc
        /// <summary>
        /// Converts a GRTime (GPS time in seconds) to UTC DateTime
        /// </summary>
        /// <param name="gpsTime">Time to convert</param>
        /// <returns>time in DateTime format relative to UTC</returns>
        static public DateTime ToUtc(double gpsTime)
        {
            // The table is by UTC date, so the offset found for the GPS-scale date gives a first
            // UTC estimate, and the offset is then looked up again by that estimate; within the
            // offset's few seconds after a leap date the old offset still applies.
            DateTime gpsDateTime = _midnight6Jan1980.AddSeconds(gpsTime);
            // GPS runs ahead of UTC, so the offset is subtracted. For example, the offset is 16 s
            // for dates from 1 July 2012 on, so GPS 12:00:16 becomes UTC 12:00:00.
            DateTime utcDateTime = gpsDateTime.AddSeconds(-UtcCorrection(gpsDateTime.AddSeconds(-UtcCorrection(gpsDateTime))));
            // Only the Kind is set; the value is not shifted. ToLocalTime on the result then
            // treats it as UTC.
            return DateTime.SpecifyKind(utcDateTime, DateTimeKind.Utc);
        }
        #endregion ToUtc

        #region FromUtc
        /// <summary>
        /// Converts a UTC DateTime to GRTime (GPS time in seconds)
        /// </summary>
        /// <param name="utcDateTime">Time to convert</param>
        /// <returns>time in GR Time format</returns>
        static public double FromUtc(DateTime utcDateTime)
        {
            // The offset is chosen from the given date and added, the reverse of ToUtc. The
            // DateTime Kind is ignored, so a local-time argument is treated as if it were UTC.
            return utcDateTime.AddSeconds(UtcCorrection(utcDateTime)).Subtract(_midnight6Jan1980).TotalSeconds;
        }
        #endregion FromUtc

        #region AsLocalTime
        /// <summary>
        /// Converts a GRTime (GPS time in seconds) to local time
        /// </summary>
        /// <param name="gpsTime">Time to convert</param>
        /// <returns>Local time</returns>
        static public DateTime AsLocalTime(double gpsTime)
        {
            return ToUtc(gpsTime).ToLocalTime();
        }
        #endregion

        #region AsDateTime
        /// <summary>
        /// Converts a GRTime (GPS time in seconds) to a DateTime without leap second or UTC offset correction
        /// </summary>
        /// <param name="gpsTime">Time to convert</param>
        /// <returns>The uncorrected DateTime</returns>
        static public DateTime AsDateTime(double gpsTime)
        {
            // No leap seconds or time zone are applied here. The result is ahead of UTC by the
            // table offset, and its Kind is Unspecified.
            return _midnight6Jan1980.AddSeconds(gpsTime);
        }
        #endregion AsDateTime

        #region AsString
        /// <summary>
        /// Formats a GRTime (GPS time in seconds) into a string 
        /// </summary>
        /// <param name="gpsTime">Time to convert.  Passing a null value will result in Punctuation.UnknownSymbol "?" being returned.</param>
        /// <remarks>
        /// Format string using local time (No UTC component)
        /// </remarks>
        static public string AsString(double? gpsTime)
        {
            return AsString(gpsTime, "G");  // "G" is the "General" format
        }
        #endregion AsString

        #region AsString
        /// <summary>
        /// Formats a GRTime (GPS time in seconds) into a string (using local time, no UTC).
        /// </summary>
        /// <param name="gpsTime">Time to convert.  Passing a null value will result in Punctuation.UnknownSymbol "?" being returned.</param>
        /// <param name="format">Formatting string for DateTime.ToString to use</param>
        /// <returns></returns>
        static public string AsString(double? gpsTime, string format)
        {
            if (!gpsTime.HasValue) { return Punctuation.UnknownSymbol; }

            // Because AsDateTime is used, this string is on the raw GPS scale. It shows neither
            // the UTC time nor the local time.
            DateTime gpsDateTime = AsDateTime((double)gpsTime);
            return gpsDateTime.ToString(format);
        }
        #endregion AsString

        #region AsLocalTimeString
        /// <summary>
        /// Formats a GRTime (GPS time in seconds) into a local time string (accounting for UTC offset)
        /// </summary>
        /// <param name="gpsTime">Time to convert.  Passing a null value will result in Punctuation.UnknownSymbol "?" being returned.</param>
        /// <returns></returns>
        static public string AsLocalTimeString(double? gpsTime)
        {
            return AsLocalTimeString(gpsTime, "G"); // "G" is the "General" format
        }
        #endregion AsLocalTimeString

        #region AsLocalTimeString
        /// <summary>
        /// Formats the GRTime (GPS time in seconds) into a string (Local time accounting for UTC offsets).
        /// </summary>
        /// <param name="gpsTime">Time to convert.  Passing a null value will result in Punctuation.UnknownSymbol "?" being returned.</param>
        /// <param name="format">The formatting string to use in DateTime.ToString</param>
        /// <returns></returns>
        static public string AsLocalTimeString(double? gpsTime, string format)
        {
            if (gpsTime.HasValue)
            {
                DateTime localTime = ToUtc((double)gpsTime).ToLocalTime();
                return localTime.ToString(format);
            }
            else
            {
                return Punctuation.UnknownSymbol;
            }
        }
        #endregion AsLocalTimeString

        #region UtcCorrection
        /// <summary>
        /// Finds the UTC leap second correction applicable for the specific date.
        /// </summary>
        /// <param name="utcDateTime">Date for which to find the UTC correction</param>
        /// <returns>Number of leap seconds (to apply to GPS) to get Universal Coordinate Time</returns>
        static private int UtcCorrection(DateTime utcDateTime)
        {
            int correction = 0;
            // A date exactly equal to a table date counts as already corrected, so the comparison
            // is inclusive. Dates before 6 Jan 1980 get 0.
            foreach (LeapSecondCorrection leapSecond in _leapSecondCorrections)
            {
                if (leapSecond._utcDateTime <= utcDateTime)
                {
                    if (correction < leapSecond._correction)
                    {
                        correction = leapSecond._correction;
                    }
                }
            }
            return correction;
        }
        #endregion UtcCorrection

        #region UtcCorrection
        /// <summary>
        /// Finds the UTC leap second correction applicable for the specific GPS time.
        /// </summary>
        /// <param name="gpsTime">GPS Time for which to find the UTC correction</param>
        /// <returns>Number of leap seconds (to apply to GPS) to get Universal Coordinate Time</returns>
        static private int UtcCorrection(double gpsTime)
        {
            int correction = 0;
            foreach (LeapSecondCorrection leapSecond in _leapSecondCorrections)
            {
                // This overload is not called within this class. It calls ToUtc once per table
                // entry.
                if (leapSecond._utcDateTime <= ToUtc(gpsTime).AddSeconds(-leapSecond._correction))
                {
                    if (correction < leapSecond._correction)
                    {
                        correction = leapSecond._correction;
                    }
                }
            }
            return correction;
        }
        #endregion UtcCorrection

    }
}
