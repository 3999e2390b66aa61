/*
 * Tests Czech date and time handling: writing and parsing the app's text formats, SQL, timestamp
 * and HL7 strings, tolerant conversion of loose values, converting to Czech time across winter and
 * summer time, and clock helpers based on Czech time. One test sets CurrentCulture to cs-CZ for
 * its thread, because day names come from the culture.
 */
using System;
using System.Globalization;
using Galtenex.Common;
using Xunit;

namespace Galtenex.Tests
{
    public class DateTimeTests
    {
        /// <summary>
        /// It carries 42 ms so that the millisecond formats and truncation can be checked.
        /// </summary>
        private static readonly DateTime Time = new DateTime(2026, 3, 5, 14, 7, 9, 42);

        [Fact]
        public void DayNamesAreWrittenInNameCase()
        {
            // Day names come from the current culture, so Czech must be set.
            CultureInfo.CurrentCulture = new CultureInfo("cs-CZ");
            var friday = new DateTime(2026, 12, 11, 8, 5, 0);

            // The culture gives lower-case day names, and the first letter is capitalised. Day and
            // month have no leading zeros and are separated by a dot and a space.
            Assert.Equal("Pátek 11. 12. 2026", friday.ToGaltenexDateWithFullDayNameString());
            // Abbreviated day name, then the time with the hour unpadded and the minutes padded.
            Assert.Equal("Pá 11. 12. 2026, 8:05", friday.ToGaltenexDateTimeWithAbbreviatedDayNameString());
        }

        [Fact]
        public void FormatsAreWrittenAndParsed()
        {
            Assert.Equal("5. 3. 2026, 14:07:09", Time.ToGaltenexDateTimeWithSecondsString());
            // Parsing a time without seconds gives zero seconds.
            Assert.Equal(new DateTime(2026, 3, 5, 14, 7, 0), DateTimeFormats.FromGaltenexDateTimeString("5. 3. 2026, 14:07"));
            // Milliseconds follow a dot after the seconds.
            Assert.Equal(Time, DateTimeFormats.FromGaltenexDateTimeWithMillisecondsString("5. 3. 2026, 14:07:09.042"));
            Assert.Equal("2026-03-05 14:07:09.042", Time.ToSqlDateTimeWithMillisecondsString());
            // The offset is written as +01:00.
            Assert.Equal("2026-03-05 14:07:09.042 +01:00", new DateTimeOffset(Time, TimeSpan.FromHours(1)).ToSqlDateTimeOffsetString());
            // The timestamp round trip keeps the milliseconds.
            Assert.Equal(Time, DateTimeFormats.FromTimestampString(Time.ToTimestampString()));
            Assert.Equal("2026-03-05", Time.ToFilenameDateString());
            Assert.Equal("20260305140709", Time.ToHL7DateTimeWithSecondsString());
            Assert.Equal("20260305", ((DateTime?)Time).ToHL7DateString());
            // A null date gives an empty string.
            Assert.Equal(string.Empty, ((DateTime?)null).ToHL7DateString());
            // Four variants, in order: padded, unpadded, padded with spaces, unpadded with spaces.
            Assert.Equal(new[] { "05.03.2026", "5.3.2026", "05. 03. 2026", "5. 3. 2026" }, DateTimeFormats.GenerateFormats(Time));
            // Date and time are joined with ", ".
            Assert.Equal("5. 3. 2026, 14:07", DateTimeFormats.JoinDateAndTime(Time.ToGaltenexDateString(), Time.ToGaltenexTimeString()));
        }

        [Fact]
        public void InvalidOrEmptyValuesGiveNoDate()
        {
            Assert.Equal(Time.Date, DateTimeFormats.TryParseDateTime("5. 3. 2026", DateTimeFormats.DateFormat));
            Assert.Null(DateTimeFormats.TryParseDateTime(" ", DateTimeFormats.DateFormat));
            // An impossible date such as 31 February gives null rather than an exception.
            Assert.Null(DateTimeFormats.TryParseDateTime("31. 2. 2026", DateTimeFormats.DateFormat));

            // DBNull and whitespace both give null.
            Assert.Null(DateTimeConverter.ConvertToCzechDateTime(DBNull.Value));
            Assert.Null(DateTimeConverter.ConvertToCzechDateTime(" "));
            Assert.Equal(Time, DateTimeConverter.ConvertToCzechDateTime(Time));
            Assert.Equal(new DateTime(2026, 3, 5), DateTimeConverter.ConvertToCzechDateTime("2026-03-05"));
            // 14:00 UTC in winter is 15:00 Czech time.
            Assert.Equal(new DateTime(2026, 3, 5, 15, 0, 0), DateTimeConverter.ConvertToCzechDateTime(new DateTimeOffset(2026, 3, 5, 14, 0, 0, TimeSpan.Zero)));

            Assert.True(DateValidator.IsValidDate(new DateTime(1800, 1, 1)));
            Assert.False(DateValidator.IsValidDate(new DateTime(1799, 12, 31)));
            Assert.False(DateValidator.IsValidYear(3001));
        }

        [Fact]
        public void CzechTimeFollowsWinterAndSummerTime()
        {
            // In January Czech time is UTC+1: 10:00 becomes 11:00.
            Assert.Equal(new DateTime(2026, 1, 15, 11, 0, 0), CommonTimeZoneHelper.ConvertUtcDateTimeToCzech(new DateTime(2026, 1, 15, 10, 0, 0, DateTimeKind.Utc)));
            // In July it is UTC+2: 10:00 UTC is written as 12:00.
            Assert.Equal("1. 7. 2026, 12:00", new DateTimeOffset(2026, 7, 1, 10, 0, 0, TimeSpan.Zero).ToGaltenexDateTimeString());
            // The HL7 form without seconds is yyyyMMddHHmm.
            Assert.Equal("202607011200", new DateTimeOffset(2026, 7, 1, 10, 0, 0, TimeSpan.Zero).ToHL7DateTimeString());
            Assert.Equal(new DateTimeOffset(2026, 1, 15, 11, 0, 0, TimeSpan.FromHours(1)), CommonTimeZoneHelper.ConvertCzechDatetimeToDateTimeOffset(new DateTime(2026, 1, 15, 11, 0, 0)));
            // The offset is chosen from the date: +1 in January, +2 in July.
            Assert.Equal(new DateTimeOffset(2026, 7, 1, 12, 0, 0, TimeSpan.FromHours(2)), CommonTimeZoneHelper.ConvertCzechDatetimeToDateTimeOffset(new DateTime(2026, 7, 1, 12, 0, 0)));
            // 5:00 in New York in January (UTC−5) is 10:00 UTC, which is 11:00 Czech time.
            Assert.Equal(new DateTime(2026, 1, 15, 11, 0, 0), CommonTimeZoneHelper.ConvertDateTimeWithSpecifiedTimeZoneToCzech(new DateTime(2026, 1, 15, 5, 0, 0), TimeZoneInfo.FindSystemTimeZoneById("America/New_York")));
        }

        [Fact]
        public void ClockGivesCzechNowAndToday()
        {
            // Today is the Czech date, not the machine's local date.
            Assert.Equal(CommonTimeZoneHelper.ConvertUtcDateTimeToCzech(DateTime.UtcNow).Date, DateTimeSource.Today);
            Assert.Equal(DateTimeSource.Today.AddDays(-1), DateTimeSource.Yesterday);
            Assert.True(DateTimeSource.Now.IsToday());
            Assert.True(DateTimeOffset.UtcNow.IsToday());
            Assert.False(DateTimeSource.Yesterday.IsToday());

            // For a past time, the minimum is the time itself and the maximum is now.
            Assert.Equal(Time, Time.MinOfThisAndNow());
            Assert.True(Time.MaxOfThisAndNow() > Time);
            Assert.True(Time.HasTime());
            Assert.False(Time.Date.HasTime());
            Assert.Equal(new DateTime(2026, 3, 5, 14, 7, 0), Time.TruncateSeconds());
            Assert.Equal(new DateTime(2026, 3, 5, 14, 7, 9), Time.TruncateMilliseconds());
            // Sets hour and minute and clears seconds and milliseconds.
            Assert.Equal(new DateTime(2026, 3, 5, 8, 30, 0), Time.AlterTime(8, 30));
        }
    }
}
