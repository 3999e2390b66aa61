/*
 * Reads a named column from the current row of a SqlDataReader, turning database NULL into either
 * default(T) or a null nullable value.
 */
using System.Data.SqlClient;

namespace Galtenex.Common.Data
{
    public static class CommonDataHelper
    {
        static public T GetReaderValue<T>(SqlDataReader reader, string columnName)
        {
            int columnOrdinal = reader.GetOrdinal(columnName);
            if (reader.IsDBNull(columnOrdinal))
            {
                // For value types a NULL comes back as zero or false, which callers can't tell
                // apart from a stored value; GetReaderNullableValue keeps that difference.
                return default(T);
            }
            return reader.GetFieldValue<T>(columnOrdinal);
        }

        static public T? GetReaderNullableValue<T>(SqlDataReader reader, string columnName) where T : struct
        {
            int columnOrdinal = reader.GetOrdinal(columnName);
            if (reader.IsDBNull(columnOrdinal))
            {
                return null;
            }
            return reader.GetFieldValue<T>(columnOrdinal);
        }
    }
}
