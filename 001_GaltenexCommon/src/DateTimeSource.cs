/*
 * Supplies the current date and time as Czech wall-clock values. The static constructor decides
 * once whether the machine clock can be read directly or UTC must be converted, and Now, Today and
 * Yesterday call the chosen delegate on every access.
 */
using System;

namespace Galtenex.Common
{
    public static class DateTimeSource
    {
        private static readonly Func<DateTime> nowValueFactory;
        private static readonly Func<DateTime> todayValueFactory;

        public static DateTime Now => nowValueFactory();
        public static DateTime Today => todayValueFactory();
        public static DateTime Yesterday => Today.AddDays(-1);

        /// <summary>
        /// These two use the machine's local zone, not the Czech one.
        /// </summary>
        public static DateTimeOffset OffsetNow => DateTimeOffset.Now;
        public static DateTimeOffset OffsetToday => DateTimeOffset.Now.Date;

        static DateTimeSource()
        {
            var localTimeZone = TimeZoneInfo.Local;

            if (localTimeZone == CommonTimeZoneHelper.CzechTimeZone)
            {
                nowValueFactory = () => DateTime.Now;
                todayValueFactory = () => DateTime.Today;
            }
            else
            {
                nowValueFactory = () => CommonTimeZoneHelper.ConvertUtcDateTimeToCzech(DateTime.UtcNow);
                todayValueFactory = () => CommonTimeZoneHelper.ConvertUtcDateTimeToCzech(DateTime.UtcNow).Date;
            }
        }
    }
}
