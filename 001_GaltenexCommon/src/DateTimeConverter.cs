/*
 * Turns a loosely typed value into a nullable DateTime. Null, DBNull, blank or whitespace strings
 * and any unlisted type give null.
 */
using System;

namespace Galtenex.Common
{
    public static class DateTimeConverter
    {
        public static DateTime? ConvertToCzechDateTime(object value)
        {
            if (value != null && value != DBNull.Value)
            {
                if (value is DateTime)
                {
                    // A DateTime passes through unchanged, whatever its Kind.
                    return (DateTime)value;
                }
                else if (value is DateTimeOffset)
                {
                    return CommonTimeZoneHelper.ConvertDatetimeOffsetToCzechDateTime((DateTimeOffset)value);
                }
                else if (value is string)
                {
                    var str = (string)value;
                    if (!string.IsNullOrWhiteSpace(str))
                    {
                        // Parsing uses the current culture and throws FormatException for text it
                        // cannot read.
                        return DateTime.Parse(str);
                    }
                }
            }

            return null;
        }
    }
}
