/*
 * Turns CSV bytes or a stream into a DataTable of string columns using the LumenWorks CsvReader.
 * Column names come from the caller, from the file header, or are generated. The byte-array
 * overload copies the data into a MemoryStream and parses it. If the CSV is malformed, that
 * overload can retry with a legacy parser, but only when recovery is requested and column names
 * are given. GetFieldIfExists reads a field by index as an extension on CsvReader, treating a
 * missing field or the text "null" as null.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using Galtenex.Common.Utility;
using LumenWorks.Framework.IO.Csv;

namespace Galtenex.Common.Utility
{
    public static class CsvHelper
    {
        /// <param name="stream">CSV data stream</param>
        /// <param name="delimiter">CSV delimiter</param>
        /// <param name="encoding">CSV encoding</param>
        /// <param name="hasHeader">CSV has header ?</param>
        /// <param name="columns">Columns names</param>
        /// <remarks>
        /// The first line of the CSV must contain string with a column name separated with delimeter
        /// </remarks>
        public static DataTable CreateDataTableFromCSV(Stream stream, char delimiter = ';', Encoding encoding = null, bool hasHeader = true, string[] columns = null)
        {
            // An empty table is created here and filled in place, so columns and rows are added by
            // FillDataTable.
            var dataTable = new DataTable();
            FillDataTableInternal(stream, delimiter, encoding, hasHeader, dataTable, columns);
            return dataTable;
        }

        /// <summary>
        /// Only reached from the recovery path, which runs only when columns is non-null, so the
        /// column list can be added directly.
        /// </summary>
        private static DataTable CreateDataTableFromCsvUsingLegacyParser(MemoryStream stream, char delimiter, Encoding encoding, bool hasHeader, string[] columns)
        {
            DataTable dataTable = new DataTable();
            columns.ForEach(column => dataTable.Columns.Add(column));

            var parser = new Codelists.LegacyCsvParser(delimiter, encoding, hasHeader, columns?.Length);
            parser.Import(stream, dataTable, null);

            return dataTable;
        }

        private static void FillDataTableInternal(Stream stream, char delimiter, Encoding encoding, bool hasHeader, DataTable dataTable, string[] columns = null)
        {
            using (var sr = CreateStreamReader(stream, encoding))
            {
                using (var csvReader = new CsvReader(sr, hasHeader, delimiter))
                {
                    // The field count check happens before any row is read. For example, 3
                    // supplied names against a file with 4 fields throws the localized mismatch
                    // message.
                    if (columns != null && csvReader.FieldCount != columns.Length)
                    {
                        throw new Exception(Localization.TranslateMessage(
                            "Nesoulad v počtu sloupců ({0} dle definice, {1} v souboru)", columns.Length,
                            csvReader.FieldCount));
                    }

                    // When columns were supplied, their count now equals FieldCount, so the row
                    // loop below indexes within both.
                    FillDataTable(dataTable, csvReader, columns);
                }
            }
        }

        private static StreamReader CreateStreamReader(Stream stream, Encoding encoding)
        {
            if (encoding != null)
            {
                return new StreamReader(stream, encoding);
            }
            return new StreamReader(stream);
        }

        private static void FillDataTable(DataTable table, CsvReader csvReader, string[] columns = null)
        {
            var columnLength = csvReader.FieldCount; // do not use  csvReader.Columns.Count => it is zero (information probably accessible only in old data reader)
            if (columns == null)
            {
                if (csvReader.HasHeaders)
                {
                    columns = csvReader.GetFieldHeaders();
                }
                else
                {
                    var headers = new List<string>();
                    for (int i = 0; i < columnLength; i++)
                    {
                        // Without a header, names are generated from the field index. For example,
                        // 3 fields give Column0, Column1 and Column2.
                        headers.Add(string.Format("Column{0}", i));
                    }

                    columns = headers.ToArray();
                }
            }

            foreach (var column in columns)
            {
                table.Columns.Add(column);
            }

            while (csvReader.ReadNextRecord())
            {
                DataRow dataRow = table.NewRow();
                for (int i = 0; i < columnLength; i++)
                {
                    // Values are copied by position, so column order in the table follows field
                    // order in the file.
                    dataRow[i] = csvReader[i];
                }
                table.Rows.Add(dataRow);
            }
        }

        public static DataTable CreateDataTableFromCSV(byte[] data, char delimiter = ';', Encoding encoding = null, bool hasHeader = true, string[] columns = null, bool tryToRecoverFromParsingErrors = false)
        {
            DataTable dataTable;
            try
            {
                // The stream overload disposes its reader, so each parse attempt needs its own
                // stream.
                using (MemoryStream sm = GetStream(data))
                {
                    dataTable = CreateDataTableFromCSV(sm, delimiter, encoding, hasHeader, columns);
                }
            }
            catch (MalformedCsvException ex)
            {
                // Recovery needs explicit column names because the legacy parser is given the
                // column count and builds columns from them.
                if (tryToRecoverFromParsingErrors && columns != null)
                {
                    // The first stream has already been read and disposed, so a fresh stream is
                    // rebuilt from the same bytes.
                    using (MemoryStream sm = GetStream(data))
                    {
                        try
                        {
                            dataTable = CreateDataTableFromCsvUsingLegacyParser(sm, delimiter, encoding, hasHeader, columns);
                        }
                        catch
                        {
                            // If the fallback also fails, the caller sees the original CSV parsing
                            // error rather than the legacy parser's error.
                            throw ex;
                        }
                    }
                }
                else
                {
                    throw;
                }
            }

            return dataTable;
        }

        private static MemoryStream GetStream(byte[] data)
        {
            MemoryStream sm = new MemoryStream();
            sm.Write(data, 0, data.Length);
            // Rewinding is required after writing, otherwise the reader would start at the end and
            // see no data.
            sm.Position = 0;
            return sm;
        }

        public static string GetFieldIfExists(this CsvReader reader, int number)
        {
            // This guards the index. For example, with FieldCount 3, number 3 returns null instead
            // of throwing.
            if (reader.FieldCount > number)
            {
                var str = reader[number]?.ConvertWhiteSpaceOrEmptyToNull();
                // A field whose text is "null", in any letter case, is treated the same as a
                // missing value.
                if (str?.ToLower() != "null")
                {
                    return str;
                }
            }

            return null;
        }
    }
}
