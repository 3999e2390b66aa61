/*
 * Converts between UTC, DateTimeOffset and Czech wall-clock DateTime values through one shared
 * TimeZoneInfo, looked up once by its system id.
 */
using System;

namespace Galtenex.Common
{
    public class CommonTimeZoneHelper
    {
        public static readonly TimeZoneInfo CzechTimeZone = TimeZoneInfo.FindSystemTimeZoneById("Central Europe Standard Time");

        public static DateTime ConvertDatetimeOffsetToCzechDateTime(DateTimeOffset datetimeOffset)
        {
            var dateTimeUtc = datetimeOffset.UtcDateTime;
            var czechDateTime = TimeZoneInfo.ConvertTimeFromUtc(dateTimeUtc, CzechTimeZone);
            return czechDateTime;
        }

        public static DateTimeOffset ConvertCzechDatetimeToDateTimeOffset(DateTime czechDateTime)
        {
            // For a wall time that occurs twice when clocks go back, GetUtcOffset treats it as
            // standard time, so the later of the two instants is picked.
            return new DateTimeOffset(czechDateTime, CzechTimeZone.GetUtcOffset(czechDateTime));
        }

        public static DateTime ConvertUtcDateTimeToCzech(DateTime utc)
        {
            return TimeZoneInfo.ConvertTimeFromUtc(utc, CzechTimeZone);
        }

        public static DateTime ConvertDateTimeWithSpecifiedTimeZoneToCzech(DateTime sourceDateTime, TimeZoneInfo sourceTimeZone)
        {
            // Kind is reset to Unspecified because ConvertTime rejects a Utc or Local value whose
            // Kind does not match the source zone.
            return TimeZoneInfo.ConvertTime(DateTime.SpecifyKind(sourceDateTime, DateTimeKind.Unspecified), sourceTimeZone, CzechTimeZone);
        }
    }
}
