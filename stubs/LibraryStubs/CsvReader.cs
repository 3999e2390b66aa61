// Stand-in for the LumenWorks CSV reader (LumenWorks.Framework.IO.Csv), which NuGet does not serve here.
// Only the members that Galtenex.Common calls; the parsing is handed on to Sylvan.Data.Csv. Empty lines are skipped,
// and a record that is badly quoted or has another number of fields than the first gives MalformedCsvException.
using System;
using System.IO;
using System.Linq;
using Sylvan.Data.Csv;

namespace LumenWorks.Framework.IO.Csv
{
    public class CsvReader : IDisposable
    {
        private readonly CsvDataReader reader;
        private bool? firstRecord;

        public CsvReader(TextReader reader, bool hasHeaders, char delimiter)
        {
            HasHeaders = hasHeaders;
            this.reader = Parse(() => CsvDataReader.Create(reader, new CsvDataReaderOptions { HasHeaders = hasHeaders, Delimiter = delimiter }));
            firstRecord = ReadRecord();
        }

        public bool HasHeaders { get; }

        public int FieldCount => reader.FieldCount;

        public string this[int field] => reader.GetString(field);

        public string[] GetFieldHeaders()
        {
            return Enumerable.Range(0, FieldCount).Select(reader.GetName).ToArray();
        }

        public bool ReadNextRecord()
        {
            bool read = firstRecord ?? ReadRecord();
            firstRecord = null;
            return read;
        }

        // The first record is read at once, so that a malformed one is reported before FieldCount is used.
        private bool ReadRecord()
        {
            bool read;
            do
            {
                read = Parse(reader.Read);
            }
            while (read && reader.RowFieldCount == 1 && reader.GetString(0) == string.Empty);
            if (read && reader.RowFieldCount != FieldCount)
            {
                throw new MalformedCsvException($"Record {reader.RowNumber} has {reader.RowFieldCount} fields, {FieldCount} expected");
            }
            return read;
        }

        public void Dispose()
        {
            reader.Dispose();
        }

        private static T Parse<T>(Func<T> parse)
        {
            try
            {
                return parse();
            }
            catch (CsvFormatException ex)
            {
                throw new MalformedCsvException(ex.Message, ex);
            }
        }
    }

    public class MalformedCsvException : Exception
    {
        public MalformedCsvException(string message, Exception innerException = null) : base(message, innerException)
        {
        }
    }
}
