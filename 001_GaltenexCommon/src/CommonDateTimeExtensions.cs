/*
 * Extension helpers that compare, test and trim DateTime values, taking "now" and "today" from
 * DateTimeSource, which reports Czech wall-clock time, and mapping a DateTimeOffset onto the Czech
 * calendar day before comparing.
 */
using System;

namespace Galtenex.Common
{
    public static class CommonDateTimeExtensions
    {
        public static DateTime MaxOfThisAndNow(this DateTime date)
        {
            var now = DateTimeSource.Now;
            return (date > now) ? date : now;
        }

        public static DateTime MinOfThisAndNow(this DateTime date)
        {
            var now = DateTimeSource.Now;
            return (date < now) ? date : now;
        }

        /// <summary>
        /// True when any part after midnight is set, down to a single tick, so 00:00:00.001 counts
        /// as having a time.
        /// </summary>
        public static bool HasTime(this DateTime date)
        {
            return date.Date != date;
        }

        public static DateTime TruncateSeconds(this DateTime date)
        {
            return new DateTime(date.Year, date.Month, date.Day, date.Hour, date.Minute, 0, date.Kind);
        }

        public static DateTime TruncateMilliseconds(this DateTime date)
        {
            return new DateTime(date.Year, date.Month, date.Day, date.Hour, date.Minute, date.Second, date.Kind);
        }

        /// <summary>
        /// Keeps the date and Kind but drops sub-second ticks; an hour outside 0–23 or a minute or
        /// second outside 0–59 throws ArgumentOutOfRangeException.
        /// </summary>
        public static DateTime AlterTime(this DateTime date, int hour, int minute = 0, int second = 0)
        {
            return new DateTime(date.Year, date.Month, date.Day, hour, minute, second, date.Kind);
        }

        public static bool IsToday(this DateTime date)
        {
            return date.Date == DateTimeSource.Today;
        }

        public static bool IsToday(this DateTimeOffset date)
        {
            return CommonTimeZoneHelper.ConvertDatetimeOffsetToCzechDateTime(date).Date == DateTimeSource.Today;
        }
    }
}
