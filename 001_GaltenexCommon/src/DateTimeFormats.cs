/*
 * Formats and parses dates and times in fixed layouts: Czech-style display strings, SQL literals,
 * file-name dates, compact timestamps and HL7 values. Each DateTimeOffset overload first turns the
 * instant into Czech wall-clock time with CommonTimeZoneHelper and then delegates to its DateTime
 * twin, so output depends on the instant, not on the offset it carries. Display methods format
 * with the current culture, while the SQL, file-name, timestamp and HL7 methods and all parsers
 * use the invariant culture. The day-name variants are built by joining the simpler methods, so
 * changing one pattern changes them too.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Galtenex.Common
{
    public static class DateTimeFormats
    {
        #region DateTime standardni
        /// <summary>
        /// Display patterns: single-digit day, month and hour get no leading zero, e.g. seven
        /// minutes past nine in the morning prints as '9:07'. In these patterns ':' is the
        /// culture's time separator, not a literal.
        /// </summary>
        public const string DayAndMonthFormat = @"d. M.";
        public const string DateFormat = @"d. M. yyyy";
        public const string DateTimeFormat = @"d. M. yyyy, H:mm";
        public const string DateTimeWithSecondsFormat = @"d. M. yyyy, H:mm:ss";
        public const string DateTimeWithMillisecondsFormat = @"d. M. yyyy, H:mm:ss.fff";
        public const string TimeFormat = @"H:mm";
        public const string TimeWithSecondsFormat = @"H:mm:ss";
        public const string TimeWithMillisecondsFormat = @"H:mm:ss.fff";
        public const string UnknownTime = @"?:??";
        /// <summary>
        /// TimeSpan patterns need backslash-escaped separators, and 'h' is only the Hours
        /// component, so a span of 1 day, 2 hours and 5 minutes prints as '2:05'.
        /// </summary>
        public const string TimeSpanFormat = @"h\:mm";
        public const string TimeSpanFormatWithSeconds = @"h\:mm\:ss";
        public const string TimeSpanWithMillisecondsFormat = @"h\:mm\:ss\.fff";

        public static string ToGaltenexDayAndMonthString(this DateTime dateTime)
        {
            return dateTime.ToString(DayAndMonthFormat);
        }

        /// <summary>
        /// Converts to Czech wall-clock time first, so an instant late in the evening UTC can land
        /// on the next Czech day.
        /// </summary>
        public static string ToGaltenexDayAndMonthString(this DateTimeOffset dateTimeOffset)
        {
            var dateTime = CommonTimeZoneHelper.ConvertDatetimeOffsetToCzechDateTime(dateTimeOffset);
            return dateTime.ToGaltenexDayAndMonthString();
        }

        /// <summary>
        /// Day name, one space, then day and month; the name comes from the current culture.
        /// </summary>
        public static string ToGaltenexDayAndMonthWithAbbreviatedDayNameString(this DateTime dateTime)
        {
            return dateTime.ToGaltenexAbbreviatedDayNameString() + " " + dateTime.ToGaltenexDayAndMonthString();
        }

        /// <summary>
        /// Converts before choosing the day name, so the name matches the Czech calendar day rather
        /// than the day in the value's own offset.
        /// </summary>
        public static string ToGaltenexDayAndMonthWithAbbreviatedDayNameString(this DateTimeOffset dateTimeOffset)
        {
            var dateTime = CommonTimeZoneHelper.ConvertDatetimeOffsetToCzechDateTime(dateTimeOffset);
            return dateTime.ToGaltenexDayAndMonthWithAbbreviatedDayNameString();
        }

        public static string ToGaltenexDayAndMonthWithFullDayNameString(this DateTime dateTime)
        {
            return dateTime.ToGaltenexFullDayNameString() + " " + dateTime.ToGaltenexDayAndMonthString();
        }

        public static string ToGaltenexDayAndMonthWithFullDayNameString(this DateTimeOffset dateTimeOffset)
        {
            var dateTime = CommonTimeZoneHelper.ConvertDatetimeOffsetToCzechDateTime(dateTimeOffset);
            return dateTime.ToGaltenexDayAndMonthWithFullDayNameString();
        }

        /// <summary>
        /// Plain date only; the time part is ignored, not rounded.
        /// </summary>
        public static string ToGaltenexDateString(this DateTime dateTime)
        {
            return dateTime.ToString(DateFormat);
        }

        public static string ToGaltenexDateString(this DateTimeOffset dateTimeOffset)
        {
            var dateTime = CommonTimeZoneHelper.ConvertDatetimeOffsetToCzechDateTime(dateTimeOffset);
            return dateTime.ToGaltenexDateString();
        }

        /// <summary>
        /// Strict parse of DateFormat under the invariant culture: the space after each dot is
        /// required, a mismatch throws FormatException, and the result has Kind Unspecified.
        /// </summary>
        public static DateTime FromGaltenexDateString(string str)
        {
            return DateTime.ParseExact(str, DateFormat, CultureInfo.InvariantCulture, DateTimeStyles.None);
        }

        public static string ToGaltenexDateWithAbbreviatedDayNameString(this DateTime dateTime)
        {
            return dateTime.ToGaltenexAbbreviatedDayNameString() + " " + dateTime.ToGaltenexDateString();
        }

        public static string ToGaltenexDateWithAbbreviatedDayNameString(this DateTimeOffset dateTimeOffset)
        {
            var dateTime = CommonTimeZoneHelper.ConvertDatetimeOffsetToCzechDateTime(dateTimeOffset);
            return dateTime.ToGaltenexDateWithAbbreviatedDayNameString();
        }

        public static string ToGaltenexDateWithFullDayNameString(this DateTime dateTime)
        {
            return dateTime.ToGaltenexFullDayNameString() + " " + dateTime.ToGaltenexDateString();
        }

        public static string ToGaltenexDateWithFullDayNameString(this DateTimeOffset dateTimeOffset)
        {
            var dateTime = CommonTimeZoneHelper.ConvertDatetimeOffsetToCzechDateTime(dateTimeOffset);
            return dateTime.ToGaltenexDateWithFullDayNameString();
        }

        /// <summary>
        /// Shows minutes without seconds; seconds and fractions are cut off, not rounded, so
        /// 9:07:59 prints as '9:07'.
        /// </summary>
        public static string ToGaltenexDateTimeString(this DateTime dateTime)
        {
            return dateTime.ToString(DateTimeFormat);
        }

        public static string ToGaltenexDateTimeString(this DateTimeOffset dateTimeOffset)
        {
            var dateTime = CommonTimeZoneHelper.ConvertDatetimeOffsetToCzechDateTime(dateTimeOffset);
            return dateTime.ToGaltenexDateTimeString();
        }

        /// <summary>
        /// Reads ToGaltenexDateTimeString output only when the culture that wrote it uses ':' as
        /// time separator, because the invariant culture reads ':' literally.
        /// </summary>
        public static DateTime FromGaltenexDateTimeString(string str)
        {
            return DateTime.ParseExact(str, DateTimeFormat, CultureInfo.InvariantCulture, DateTimeStyles.None);
        }

        /// <summary>
        /// Same layout as DateTimeFormat with the abbreviated day name and a space in front.
        /// </summary>
        public static string ToGaltenexDateTimeWithAbbreviatedDayNameString(this DateTime dateTime)
        {
            return dateTime.ToGaltenexAbbreviatedDayNameString() + " " + dateTime.ToGaltenexDateString() + ", " + dateTime.ToGaltenexTimeString();
        }

        public static string ToGaltenexDateTimeWithAbbreviatedDayNameString(this DateTimeOffset dateTimeOffset)
        {
            var dateTime = CommonTimeZoneHelper.ConvertDatetimeOffsetToCzechDateTime(dateTimeOffset);
            return dateTime.ToGaltenexDateTimeWithAbbreviatedDayNameString();
        }

        public static string ToGaltenexDateTimeWithFullDayNameString(this DateTime dateTime)
        {
            return dateTime.ToGaltenexFullDayNameString() + " " + dateTime.ToGaltenexDateString() + ", " + dateTime.ToGaltenexTimeString();
        }

        public static string ToGaltenexDateTimeWithFullDayNameString(this DateTimeOffset dateTimeOffset)
        {
            var dateTime = CommonTimeZoneHelper.ConvertDatetimeOffsetToCzechDateTime(dateTimeOffset);
            return dateTime.ToGaltenexDateTimeWithFullDayNameString();
        }

        /// <summary>
        /// Adds ':ss'; the hour still has no leading zero.
        /// </summary>
        public static string ToGaltenexDateTimeWithSecondsString(this DateTime dateTime)
        {
            return dateTime.ToString(DateTimeWithSecondsFormat);
        }

        public static string ToGaltenexDateTimeWithSecondsString(this DateTimeOffset dateTimeOffset)
        {
            var dateTime = CommonTimeZoneHelper.ConvertDatetimeOffsetToCzechDateTime(dateTimeOffset);
            return dateTime.ToGaltenexDateTimeWithSecondsString();
        }

        public static DateTime FromGaltenexDateTimeWithSecondsString(string str)
        {
            return DateTime.ParseExact(str, DateTimeWithSecondsFormat, CultureInfo.InvariantCulture, DateTimeStyles.None);
        }

        public static string ToGaltenexDateTimeWithMillisecondsString(this DateTime dateTime)
        {
            return dateTime.ToString(DateTimeWithMillisecondsFormat);
        }

        public static string ToGaltenexDateTimeWithMillisecondsString(this DateTimeOffset dateTimeOffset)
        {
            var dateTime = CommonTimeZoneHelper.ConvertDatetimeOffsetToCzechDateTime(dateTimeOffset);
            return dateTime.ToGaltenexDateTimeWithMillisecondsString();
        }

        /// <summary>
        /// Exactly three fraction digits are required after the seconds.
        /// </summary>
        public static DateTime FromGaltenexDateTimeWithMillisecondsString(string str)
        {
            return DateTime.ParseExact(str, DateTimeWithMillisecondsFormat, CultureInfo.InvariantCulture, DateTimeStyles.None);
        }

        /// <summary>
        /// Time only; values from different days with the same clock time print alike.
        /// </summary>
        public static string ToGaltenexTimeString(this DateTime dateTime)
        {
            return dateTime.ToString(TimeFormat);
        }

        public static string ToGaltenexTimeString(this DateTimeOffset dateTimeOffset)
        {
            var dateTime = CommonTimeZoneHelper.ConvertDatetimeOffsetToCzechDateTime(dateTimeOffset);
            return dateTime.ToGaltenexTimeString();
        }

        public static string ToGaltenexTimeWithSecondsString(this DateTime dateTime)
        {
            return dateTime.ToString(TimeWithSecondsFormat);
        }

        public static string ToGaltenexTimeWithSecondsString(this DateTimeOffset dateTimeOffset)
        {
            var dateTime = CommonTimeZoneHelper.ConvertDatetimeOffsetToCzechDateTime(dateTimeOffset);
            return dateTime.ToGaltenexTimeWithSecondsString();
        }


        /// <summary>
        /// 'fff' writes exactly three digits and cuts off finer ticks.
        /// </summary>
        public static string ToGaltenexTimeWithMillisecondsString(this DateTime dateTime)
        {
            return dateTime.ToString(TimeWithMillisecondsFormat);
        }

        public static string ToGaltenexTimeWithMillisecondsString(this DateTimeOffset dateTimeOffset)
        {
            var dateTime = CommonTimeZoneHelper.ConvertDatetimeOffsetToCzechDateTime(dateTimeOffset);
            return dateTime.ToGaltenexTimeWithMillisecondsString();
        }

        /// <summary>
        /// The name is taken from CurrentCulture, so its language follows the calling thread's
        /// culture, and then passed through CommonTextHelper.ToNameCase.
        /// </summary>
        public static string ToGaltenexFullDayNameString(this DateTime dateTime)
        {
            var ret = CultureInfo.CurrentCulture.DateTimeFormat.GetDayName(dateTime.DayOfWeek);
            return CommonTextHelper.ToNameCase(ret);
        }

        public static string ToGaltenexFullDayNameString(this DateTimeOffset dateTimeOffset)
        {
            var dateTime = CommonTimeZoneHelper.ConvertDatetimeOffsetToCzechDateTime(dateTimeOffset);
            return dateTime.ToGaltenexFullDayNameString();
        }

        /// <summary>
        /// Same as the full name but using the culture's abbreviated form.
        /// </summary>
        public static string ToGaltenexAbbreviatedDayNameString(this DateTime dateTime)
        {
            var ret = CultureInfo.CurrentCulture.DateTimeFormat.GetAbbreviatedDayName(dateTime.DayOfWeek);
            return CommonTextHelper.ToNameCase(ret);
        }

        public static string ToGaltenexAbbreviatedDayNameString(this DateTimeOffset dateTimeOffset)
        {
            var dateTime = CommonTimeZoneHelper.ConvertDatetimeOffsetToCzechDateTime(dateTimeOffset);
            return dateTime.ToGaltenexAbbreviatedDayNameString();
        }
        #endregion

        #region DateTime SQL
        /// <summary>
        /// SQL patterns use 24-hour, zero-padded fields and the invariant culture, so the output
        /// has a fixed width and sorts in time order as text.
        /// </summary>
        public const string SqlDateFormat = @"yyyy-MM-dd";
        public const string SqlDateTimeFormat = @"yyyy-MM-dd HH:mm";
        public const string SqlDateTimeWithSecondsFormat = @"yyyy-MM-dd HH:mm:ss";
        public const string SqlDateTimeWithMillisecondsFormat = @"yyyy-MM-dd HH:mm:ss.fff";
        /// <summary>
        /// Appends the UTC offset after a space via 'zzz', e.g. '+01:00'.
        /// </summary>
        public const string SqlDateTimeOffsetFormat = SqlDateTimeWithMillisecondsFormat + " zzz";


        public static string ToSqlDateString(this DateTime dateTime)
        {
            return dateTime.ToString(SqlDateFormat, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Writes Czech wall-clock time and drops the offset, unlike ToSqlDateTimeOffsetString.
        /// </summary>
        public static string ToSqlDateString(this DateTimeOffset dateTimeOffset)
        {
            var dateTime = CommonTimeZoneHelper.ConvertDatetimeOffsetToCzechDateTime(dateTimeOffset);
            return dateTime.ToSqlDateString();
        }

        public static string ToSqlDateTimeString(this DateTime dateTime)
        {
            return dateTime.ToString(SqlDateTimeFormat, CultureInfo.InvariantCulture);
        }

        public static string ToSqlDateTimeString(this DateTimeOffset dateTimeOffset)
        {
            var dateTime = CommonTimeZoneHelper.ConvertDatetimeOffsetToCzechDateTime(dateTimeOffset);
            return dateTime.ToSqlDateTimeString();
        }

        public static string ToSqlDateTimeWithSecondsString(this DateTime dateTime)
        {
            return dateTime.ToString(SqlDateTimeWithSecondsFormat, CultureInfo.InvariantCulture);
        }

        public static string ToSqlDateTimeWithSecondsString(this DateTimeOffset dateTimeOffset)
        {
            var dateTime = CommonTimeZoneHelper.ConvertDatetimeOffsetToCzechDateTime(dateTimeOffset);
            return dateTime.ToSqlDateTimeWithSecondsString();
        }

        public static string ToSqlDateTimeWithMillisecondsString(this DateTime dateTime)
        {
            return dateTime.ToString(SqlDateTimeWithMillisecondsFormat, CultureInfo.InvariantCulture);
        }

        public static string ToSqlDateTimeWithMillisecondsString(this DateTimeOffset dateTimeOffset)
        {
            var dateTime = CommonTimeZoneHelper.ConvertDatetimeOffsetToCzechDateTime(dateTimeOffset);
            return dateTime.ToSqlDateTimeWithMillisecondsString();
        }

        /// <summary>
        /// Keeps the value's own offset instead of converting to Czech time, so two equal instants
        /// can print differently.
        /// </summary>
        public static string ToSqlDateTimeOffsetString(this DateTimeOffset dateTimeOffset)
        {
            return dateTimeOffset.ToString(SqlDateTimeOffsetFormat, CultureInfo.InvariantCulture);
        }
        #endregion

        #region FileNameDateTime
        /// <summary>
        /// Same shape as SqlDateFormat: only digits and hyphens, with no time separators.
        /// </summary>
        public const string FilenameDateFormat = @"yyyy-MM-dd";

        /// <summary>
        /// Date only; the time and Kind are ignored.
        /// </summary>
        public static string ToFilenameDateString(this DateTime dateTime)
        {
            return dateTime.ToString(FilenameDateFormat, CultureInfo.InvariantCulture);
        }

        public static string ToFilenameDateString(this DateTimeOffset dateTimeOffset)
        {
            var dateTime = CommonTimeZoneHelper.ConvertDatetimeOffsetToCzechDateTime(dateTimeOffset);
            return dateTime.ToFilenameDateString();
        }
        #endregion

        #region TimeStamp
        /// <summary>
        /// Seventeen digits with millisecond precision and a fixed width, so timestamps sort in
        /// time order as text; ticks below a millisecond are dropped.
        /// </summary>
        public const string TimeStampFormat = @"yyyyMMddHHmmssfff";

        public static string ToTimestampString(this DateTime dateTime)
        {
            return dateTime.ToString(TimeStampFormat, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Converts to Czech time first; the result carries no offset, so reading it back as an
        /// instant requires knowing it is Czech time.
        /// </summary>
        public static string ToTimestampString(this DateTimeOffset dateTimeOffset)
        {
            var dateTime = CommonTimeZoneHelper.ConvertDatetimeOffsetToCzechDateTime(dateTimeOffset);
            return dateTime.ToTimestampString();
        }

        #endregion

        /// <summary>
        /// HL7 patterns are plain runs of digits in 24-hour form.
        /// </summary>
        public const string HL7DateFormat = "yyyyMMdd";
        public const string HL7DateTimeFormat = "yyyyMMddHHmm";
        public const string HL7DateTimeWithSecondsFormat = "yyyyMMddHHmmss";

        /// <summary>
        /// Takes a nullable date and returns an empty string for null instead of throwing.
        /// </summary>
        public static string ToHL7DateString(this DateTime? dateTime)
        {
            if (dateTime.HasValue)
            {
                return dateTime.Value.ToString(HL7DateFormat, CultureInfo.InvariantCulture);
            }

            return string.Empty;
        }

        /// <summary>
        /// Formats the DateTime as given, with no zone conversion; only the DateTimeOffset
        /// overloads below convert to Czech time.
        /// </summary>
        public static string ToHL7DateTimeString(this DateTime dateTime)
        {
            return dateTime.ToString(HL7DateTimeFormat, CultureInfo.InvariantCulture);
        }

        public static string ToHL7DateTimeWithSecondsString(this DateTime dateTime)
        {
            return dateTime.ToString(HL7DateTimeWithSecondsFormat, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Converts to Czech wall time, then formats without any offset marker.
        /// </summary>
        public static string ToHL7DateTimeString(this DateTimeOffset dateTimeOffset)
        {
            return CommonTimeZoneHelper.ConvertDatetimeOffsetToCzechDateTime(dateTimeOffset).ToString(HL7DateTimeFormat, CultureInfo.InvariantCulture);
        }

        public static string ToHL7DateTimeWithSecondsString(this DateTimeOffset dateTimeOffset)
        {
            return CommonTimeZoneHelper.ConvertDatetimeOffsetToCzechDateTime(dateTimeOffset).ToString(HL7DateTimeWithSecondsFormat, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Inverse of ToTimestampString: all seventeen digits are required, and the result has Kind
        /// Unspecified, so the zone of the source value is lost.
        /// </summary>
        public static DateTime FromTimestampString(string str)
        {
            return DateTime.ParseExact(str, TimeStampFormat, CultureInfo.InvariantCulture, DateTimeStyles.None);
        }

        /// <summary>
        /// Lazy iterator, so nothing is formatted until the sequence is enumerated. It yields the
        /// date in four layouts, padded and unpadded, with and without a space after each dot, in a
        /// fixed order that ends with DateFormat.
        /// </summary>
        public static IEnumerable<string> GenerateFormats(DateTime date)
        {
            /* dd.MM.yyyy */
            yield return date.ToString("dd.MM.yyyy");

            /* d.M.yyyy */
            yield return date.ToString("d.M.yyyy");

            /* dd. MM. yyyy */
            yield return date.ToString("dd. MM. yyyy");

            /* d. M. yyyy */
            yield return date.ToString(DateFormat);
        }

        /// <summary>
        /// Uses the same ', ' separator as DateTimeFormat, so joining ToGaltenexDateString and
        /// ToGaltenexTimeString gives the same text as ToGaltenexDateTimeString.
        /// </summary>
        public static string JoinDateAndTime(string date, string time)
        {
            return date + ", " + time;
        }

        /// <summary>
        /// Non-throwing parse: null, empty or whitespace input, and any text that does not match
        /// format under the invariant culture, give null.
        /// </summary>
        public static DateTime? TryParseDateTime(string value, string format)
        {
            if (string.IsNullOrWhiteSpace(value))
            {
                return null;
            }

            // With DateTimeStyles.None, leading or trailing spaces make the parse fail.
            if (DateTime.TryParseExact(value, format, CultureInfo.InvariantCulture, DateTimeStyles.None, out var result))
            {
                return result;
            }

            return null;
        }
    }

}
