/*
 * Tests how codelist files become DataTables. CiselnikImporterBase.GetImporter picks the importer
 * from the file and checks that the file exists; it returns a CsvImporter for .csv and an
 * ExcelImporter for .xls and .xlsx, and Import then reads the rows under the definition's column
 * names. Rows that CsvHelper rejects as malformed still come through the importer. The helpers
 * below are also tested directly: CsvHelper, GetFieldIfExists on CsvReader, and LegacyCsvParser
 * with its typing, merging and column checks. Each CSV file is written under a new GUID name in
 * the temp folder, so tests never share a file.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using Galtenex.Common.Codelists;
using Galtenex.Common.Utility;
using LumenWorks.Framework.IO.Csv;
using Xunit;

namespace Galtenex.Tests
{
    public class CodelistImportTests
    {
        /// <summary>
        /// Writes the text as single bytes, so each test chooses the exact bytes that the importer
        /// must decode.
        /// </summary>
        private static string WriteFile(string text)
        {
            // Latin1 writes U+00F9 U+00F2 as the bytes 0xF9 0xF2, which are "ůň" in windows-1250
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".csv");
            File.WriteAllBytes(path, Encoding.Latin1.GetBytes(text));
            return path;
        }

        /// <summary>
        /// Gives the column names in table order, so that tests can check both the names and their
        /// order.
        /// </summary>
        private static string[] ColumnNames(DataTable table) => table.Columns.Cast<DataColumn>().Select(x => x.ColumnName).ToArray();

        /// <summary>
        /// Encoding.GetBytes writes no byte order mark, so the stream holds only the CSV text.
        /// </summary>
        private static MemoryStream Utf8(string text) => new MemoryStream(Encoding.UTF8.GetBytes(text));

        [Fact]
        public void CsvCodelistIsImportedByItsDefinition()
        {
            // The file's header reads kod;nazev and line breaks are CRLF.
            var importer = CiselnikImporterBase.GetImporter(new TestDefinice(), WriteFile("kod;nazev\r\nA01;K\u00f9\u00f2\r\nB02;Pes\r\n"));

            var data = Assert.IsType<CsvImporter>(importer).Import().ParsedData;

            // The file header is lower case and has no diacritics, so these names come from the
            // definition and not from the file.
            Assert.Equal(new[] { "Kod", "Název" }, ColumnNames(data));
            // The header line is not counted: three lines give two rows.
            Assert.Equal(2, data.Rows.Count);
            Assert.Equal(new object[] { "A01", "Kůň" }, data.Rows[0].ItemArray);
        }

        [Theory]
        [InlineData("B02,\"Pes\" maly", "Pes maly")]
        [InlineData("B02,Pes \"a,b\" c", "Pes a,b c")]
        public void MalformedCsvIsReadByLegacyParser(string row, string nazev)
        {
            // With no header row and a comma as separator, the first line is a data row.
            var definice = new TestDefinice { MaHlavicku = false, Oddelovac = "," };

            // Line breaks here are LF only. The second row is the one with odd quoting.
            var data = CiselnikImporterBase.GetImporter(definice, WriteFile("A01,K\u00f9\u00f2\n" + row + "\n")).Import().ParsedData;

            // The well-formed first row must come through unchanged in the same import.
            Assert.Equal(new object[] { "A01", "Kůň" }, data.Rows[0].ItemArray);
            // Quotes are dropped and text outside them is kept. `"Pes" maly` gives Pes maly. In
            // `Pes "a,b" c` the quoted comma does not split the field, giving Pes a,b c.
            Assert.Equal(new object[] { "B02", nazev }, data.Rows[1].ItemArray);
        }

        [Fact]
        public void CsvImportReportsMissingFileAndColumnMismatch()
        {
            // A missing path fails at GetImporter, before Import is called.
            Assert.Throws<FileNotFoundException>(() => CiselnikImporterBase.GetImporter(new TestDefinice(), "/neexistuje/ciselnik.csv"));

            var importer = CiselnikImporterBase.GetImporter(new TestDefinice(), WriteFile("kod;nazev;navic\nA01;Pes;1\n"));

            // Assert.Throws wants exactly Exception. The count check happens in Import and not in
            // GetImporter.
            var ex = Assert.Throws<Exception>(() => importer.Import());
            // The message gives the definition's count first (2) and then the file's (3).
            Assert.Equal("Nesoulad v počtu sloupců (2 dle definice, 3 v souboru)", ex.Message);
        }

        [Theory]
        [InlineData("ciselnik.xls")]
        [InlineData("ciselnik.xlsx")]
        public void ExcelCodelistIsImportedFromFirstSheetWithoutHeader(string file)
        {
            // Reads the sample workbooks from the Data folder beside the test assembly.
            var importer = CiselnikImporterBase.GetImporter(new TestDefinice(), Path.Combine(AppContext.BaseDirectory, "Data", file));

            var data = Assert.IsType<ExcelImporter>(importer).Import().ParsedData;

            // Both workbook formats must give the same two rows that the CSV test gives.
            Assert.Equal(2, data.Rows.Count);
            Assert.Equal(new object[] { "A01", "Kůň" }, data.Rows[0].ItemArray);
        }

        [Fact]
        public void CsvHelperReadsStreamsAndBytes()
        {
            var withHeader = CsvHelper.CreateDataTableFromCSV(Utf8("kod;nazev\nA01;Pes\n"));
            Assert.Equal(new[] { "kod", "nazev" }, ColumnNames(withHeader));
            Assert.Equal(new object[] { "A01", "Pes" }, withHeader.Rows[0].ItemArray);

            // With no header, columns are named Column0, Column1 and so on, counting from zero.
            var withoutHeader = CsvHelper.CreateDataTableFromCSV(Encoding.UTF8.GetBytes("A01,Pes\n"), ',', null, false);
            Assert.Equal(new[] { "Column0", "Column1" }, ColumnNames(withoutHeader));
            Assert.Equal(new object[] { "A01", "Pes" }, withoutHeader.Rows[0].ItemArray);

            // Given names replace the names in the file's header row.
            var named = CsvHelper.CreateDataTableFromCSV(Encoding.UTF8.GetBytes("kod;nazev\nA01;Pes\n"), ';', Encoding.UTF8, true, new[] { "Kod", "Název" });
            Assert.Equal(new[] { "Kod", "Název" }, ColumnNames(named));

            // CsvHelper does not recover from bad quoting. The MalformedCsvException from
            // CsvReader reaches the caller, while the importer reads the same kind of row.
            Assert.Throws<MalformedCsvException>(() => CsvHelper.CreateDataTableFromCSV(Encoding.UTF8.GetBytes("A01;\"Pes\" maly\n"), ';', null, false, new[] { "Kod", "Název" }));
        }

        [Fact]
        public void GetFieldIfExistsGivesNullForEmptyNullAndMissingFields()
        {
            // One record with three fields: "A01", a single space, and the text NULL.
            using (var reader = new CsvReader(new StringReader("A01; ;NULL\n"), false, ';'))
            {
                // Fields can be read only once a record has been read.
                reader.ReadNextRecord();

                Assert.Equal("A01", reader.GetFieldIfExists(0));
                // A field that holds only whitespace counts as empty.
                Assert.Null(reader.GetFieldIfExists(1));
                // The literal text NULL also gives null.
                Assert.Null(reader.GetFieldIfExists(2));
                // Index 3 is past the three fields, and the result is null rather than an
                // exception.
                Assert.Null(reader.GetFieldIfExists(3));
            }
        }

        [Fact]
        public void LegacyCsvParserTypesMergesAndChecksColumns()
        {
            // Column types set how fields are converted: string, decimal and DateTime.
            var table = new DataTable();
            table.Columns.Add("Nazev");
            table.Columns.Add("Cena", typeof(decimal));
            table.Columns.Add("Datum", typeof(DateTime));
            // With false here, the first line is read as data, as Rows[0] shows.
            var parser = new LegacyCsvParser(';', Encoding.UTF8, false);

            // Worked inputs: a quoted field keeps its semicolon. "1 234,50" uses a space to group
            // digits and a comma for decimals. Dates come as six digits (010226) and as seven
            // digits (1022026), and both mean 1 Feb 2026.
            parser.Import(Utf8("\"Pes; hnědý\";1 234,50;010226\nKočka;;1022026\n"), table);

            Assert.Equal(new object[] { "Pes; hnědý", 1234.50m, new DateTime(2026, 2, 1) }, table.Rows[0].ItemArray);
            // An empty field in a typed column gives DBNull, not an empty string.
            Assert.Equal(new object[] { "Kočka", DBNull.Value, new DateTime(2026, 2, 1) }, table.Rows[1].ItemArray);
            // A date that cannot be parsed fails the import with IOException.
            Assert.Throws<IOException>(() => parser.Import(Utf8("Pes;1;zitra\n"), table));
            // Four fields for three columns also give IOException, unless MergeLastColumn is set.
            Assert.Throws<IOException>(() => parser.Import(Utf8("Pes;1;010226;navic\n"), table));

            var merged = new DataTable();
            merged.Columns.Add("Kod");
            merged.Columns.Add("Text");
            // With MergeLastColumn, extra fields are joined into the last column with the
            // separator put back: "Pes" and "hnědý" become "Pes;hnědý".
            new LegacyCsvParser(';', Encoding.UTF8, false) { MergeLastColumn = true }.Import(Utf8("A01;Pes;hnědý\n"), merged);
            Assert.Equal(new object[] { "A01", "Pes;hnědý" }, merged.Rows[0].ItemArray);
        }
    }
}
