/*
 * Reads delimited text line by line from a stream into rows of a typed DataTable. Import can skip
 * a header line. It splits each line with ParseLine, checks the cell count against ColumnsCount or
 * the table's column count, and converts each cell with ParseString according to the target
 * column's DataType. ParseCell strips quote characters and turns empty cells into null, which
 * ParseString then stores as DBNull. The properties are read on every line, so set them before
 * calling Import.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

namespace Galtenex.Common.Codelists
{
    public class LegacyCsvParser
    {
        public char Separator { get; set; }
        public Encoding Encoding { get; set; }
        public bool HasHeader { get; set; }
        public int? ColumnsCount { get; set; }

        /// <summary>
        /// Jsou uvnitř uvozovek ignorovány oddělovače?
        /// </summary>
        public bool QuotesSpecialHandling { get; set; }
        public bool MergeLastColumn { get; set; }

        public LegacyCsvParser(char separator = ';', Encoding encoding = null, bool hasHeader = true, int? columnsCount = null)
        {
            ColumnsCount = columnsCount;
            Encoding = encoding;
            HasHeader = hasHeader;
            Separator = separator;
            QuotesSpecialHandling = true;
            MergeLastColumn = false;
        }

        /// <summary>Parse input stream into a table. Table must have scheme and columns must contain data type.</summary>
        /// <param name="data">Input stream. Stream will be parsed using Encoding</param>
        /// <param name="table">Output table.</param>
        /// <param name="columns">Specifies, which columns will be parsed. Rest of columns will have NULL value (this should be passed only when data don't have same column count or if data don't have headers)</param>
        public void Import(Stream data, DataTable table, IEnumerable<int> columns = null)
        {
            // Disposing the reader also closes the stream passed in by the caller.
            using (var reader = new StreamReader(data, Encoding))
            {
                if (HasHeader) reader.ReadLine(); // skip first line - typically header

                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    // A last line made only of the \x1A character ends the loop instead of failing
                    // the column count check.
                    if (reader.EndOfStream && line == "\x1A") break;
                    var splitted = ParseLine(line);
                    int outCnt = ColumnsCount ?? table.Columns.Count;
                    // Surplus cells are joined back into the last expected cell. For example, with
                    // outCnt 3, the cells a, b, c, d become a, b and "c;d".
                    if (MergeLastColumn && outCnt < splitted.Count)
                    {
                        if (splitted.IsReadOnly) splitted = new List<string>(splitted);
                        splitted[outCnt - 1] = string.Join(Separator.ToString(), splitted.Skip(outCnt - 1));
                        for (int i = splitted.Count - 1; i >= outCnt; i--) splitted.RemoveAt(i);
                    }

                    // A row with the wrong cell count throws an IOException that contains the
                    // line. Rows added before it stay in the table.
                    if (outCnt != splitted.Count)
                        throw new IOException(string.Format("Nesprávný počet sloupců ve vstupním souboru (Řádek „{0}“)", line));
                    // Only the last entry of columns is checked against the cell count. An
                    // earlier, larger index would fail later at the list indexer.
                    if (columns != null && columns.Any() && columns.Last() >= splitted.Count)
                        throw new IOException(string.Format("Pozice explicitně importovaného sloupce ({0}) je větší než počet buněk v řádku ({1}) - Řádek „{2}“", columns.Last() + 1, splitted.Count, line));

                    DataRow row = table.NewRow();
                    if (columns == null)
                        for (int i = 0; i < outCnt; i++) row[i] = ParseString(table.Columns[i], splitted[i]);
                    else
                    {
                        // Table column i receives cell columns[i]. For example, columns {0, 3}
                        // puts cell 0 into table column 0 and cell 3 into table column 1, and the
                        // remaining table columns keep their defaults.
                        int i = 0; foreach (int pos in columns) { row[i] = ParseString(table.Columns[i], splitted[pos]); i++; }
                    }
                    table.Rows.Add(row);
                }
            }
        }

        /// <summary>
        /// Splits on Separator only outside double quotes, and each quote toggles that state. With
        /// ';', the line a;"b;c";d gives a, b;c and d. The plain Split branch keeps quotes and
        /// returns empty strings instead of null.
        /// </summary>
        IList<string> ParseLine(string line)
        {
            if (QuotesSpecialHandling)
            {
                var res = new List<string>();
                int i = 0, last = 0; bool betweenQuotes = false;
                foreach (char ch in line)
                {
                    if (ch == '"') betweenQuotes = !betweenQuotes;
                    else if (ch == Separator) { if (!betweenQuotes) { res.Add(ParseCell(line.Substring(last, i - last))); last = i + 1; } }
                    i++;
                }
                // A trailing separator adds a final null cell, so "a;" gives a and null. An empty
                // line gives zero cells.
                if (last < i) res.Add(ParseCell(line.Substring(last, i - last)));
                else if (last == i && i > 0 && line[i - 1] == Separator) res.Add(null);
                return res;
            }
            else return line.Split(Separator);
        }
        string ParseCell(string field)
        {
            string t = field.Replace("\"", "");
            if (t == string.Empty) return null;
            return t;
        }

        /// <summary>
        /// Only decimal and DateTime columns are converted here. Any other column gets the raw
        /// string, and DataRow assignment converts it to the column type.
        /// </summary>
        object ParseString(DataColumn col, string val)
        {
            if (val == null || val == string.Empty) return DBNull.Value;
            // Spaces are removed and a comma becomes the decimal point, so "1 234,5" parses as
            // 1234.5 under the invariant culture.
            if (col.DataType == typeof(decimal))
                return Convert.ToDecimal(val.Replace(" ", "").Replace(",", "."), CultureInfo.InvariantCulture.NumberFormat);
            if (col.DataType == typeof(DateTime))
            {
                DateTime res;
                // A 7-character value gets a leading zero, so a one-digit day still fits ddMMyyyy
                // in the third attempt.
                string format = val.Length == 7 ? "0" + val : val;
                // The attempts run in order: current-culture TryParse, then ddMMyy, then ddMMyyyy
                // on the padded value. The first success wins.
                if (DateTime.TryParse(val, out res) || DateTime.TryParseExact(val, "ddMMyy", null, DateTimeStyles.None, out res) || DateTime.TryParseExact(format, "ddMMyyyy", null, DateTimeStyles.None, out res)) return res;
                else throw new IOException(string.Format("Chyba při importu data ({0}) do sloupce {1}", val, col.ColumnName));
            }
            return val;
        }
    }
}
