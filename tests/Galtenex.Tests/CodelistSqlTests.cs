/*
 * Checks the SQL that CommonCodelistsCommandBuilder builds for codelists: the storage table and
 * its indexes, import tables, column type strings, dropping import tables, the revision merge with
 * its date parameters and export views, merge validation queries, and SQL actions run on an import
 * table. Most checks look for fragments, or for fragments in a set order, rather than whole
 * scripts. The builder breaks lines with Environment.NewLine, so the expected text uses the same
 * value.
 */
using System;
using System.Data.SqlClient;
using System.Linq;
using Galtenex.Common.Codelists;
using Xunit;

namespace Galtenex.Tests
{
    public class CodelistSqlTests
    {
        /// <summary>
        /// Expected texts join lines with the same newline the builder uses, so they match on every
        /// platform.
        /// </summary>
        private static readonly string NL = Environment.NewLine;
        /// <summary>
        /// A revision covering the 2026 calendar year. Its bounds, and the days just outside them,
        /// are the values checked below.
        /// </summary>
        private static readonly TestRevize Revize = new TestRevize { PlatnostOd = new DateTime(2026, 1, 1), PlatnostDo = new DateTime(2026, 12, 31) };

        [Fact]
        public void StorageAndImportTablesAreCreatedWithSafeColumnNames()
        {
            var definice = new TestDefinice();

            // One command both sets up the storage and returns its row count.
            string storage = CommonCodelistsCommandBuilder.CreateDataStorageInitializeAndGetCountTableCommand(definice).CommandText;

            // Column names are double-quoted, and the schema CisMan and table Diagnozy come from
            // TestDefinice. Code columns are NOT NULL, other columns NULL, and the DATE columns
            // PlatnostOd and PlatnostDo are added after the definition's columns.
            Assert.Contains($"CREATE TABLE CisMan.Diagnozy (\"Kod\" VARCHAR(10) NOT NULL,{NL}\"Nazev\" NVARCHAR(MAX) NULL,{NL}PlatnostOd DATE NULL,{NL}PlatnostDo DATE NULL)", storage);
            Assert.Contains("CREATE NONCLUSTERED INDEX idxPlatnost ON CisMan.Diagnozy (PlatnostOd, PlatnostDo)", storage);
            Assert.Contains("CREATE NONCLUSTERED INDEX idxKod ON CisMan.Diagnozy (\"Kod\")", storage);
            // The user-codelist index is not put on the main storage table.
            Assert.DoesNotContain("idxUzivatelskyCiselnikRefAktivni", storage);
            // The count follows the END that closes the setup block, so it is the script's last
            // statement.
            Assert.EndsWith($"END{NL}SELECT COUNT(*) FROM CisMan.Diagnozy", storage);
            // That index is built by a separate call, for the user storage table.
            Assert.Contains("CREATE NONCLUSTERED INDEX idxUzivatelskyCiselnikRefAktivni ON CisMan.DiagnozyUzivatelske (UzivatelskyCiselnikRef, Aktivni)",
                CommonCodelistsCommandBuilder.CreateExecCreateDataStorageTableIndexesCommandText(definice, definice.UserDataStorageTableName));

            // Import tables have no nullability and no validity columns.
            Assert.Equal($"CREATE TABLE CisMan.DiagnozyImport1 (\"Kod\" VARCHAR(10),{NL}\"Nazev\" NVARCHAR(MAX))",
                CommonCodelistsCommandBuilder.CreateCreateImportDataTableCommand(definice, "DiagnozyImport1").CommandText);
            // A temp-table name starting with # gets no schema prefix.
            Assert.Equal("#import", CommonCodelistsCommandBuilder.GetFullImportTableName("#import"));
        }

        [Fact]
        public void SqlTypeCarriesPrecisionAndOptionalNullability()
        {
            // With HasDelka, length and precision go in parentheses as "10, 2". Nullability
            // defaults to NULL.
            Assert.Equal("DECIMAL(10, 2) NULL", CommonCodelistsCommandBuilder.BuildSqlType(new TestSloupec { TypToString = "DECIMAL", HasDelka = true, Delka = 10, Presnost = 2 }));
            // Passing false leaves nullability out of the type.
            Assert.Equal("DATE", CommonCodelistsCommandBuilder.BuildSqlType(new TestSloupec { TypToString = "DATE" }, false));
        }

        [Fact]
        public void ImportTablesAreDroppedOnceAndOnlyByValidName()
        {
            var definice = new TestDefinice();

            // The first name is given twice, but only one DROP TABLE is built for it. Splitting on
            // the phrase gives one part more than it occurs.
            string drop = CommonCodelistsCommandBuilder.CreateDropImportDataCommand(definice, "DiagnozyImport1", "DiagnozyImport2", "DiagnozyImport1").CommandText;

            Assert.Equal(2, drop.Split("DROP TABLE").Length - 1);
            // Each drop is guarded by an OBJECT_ID check on the schema-qualified name, and the
            // second block starts after the first block's END.
            Assert.Contains($"END{NL}IF OBJECT_ID('CisMan.DiagnozyImport2', 'U') IS NOT NULL", drop);
            // A name that is not one of this definition's import tables is refused, with no SQL
            // built.
            Assert.Throws<InvalidOperationException>(() => CommonCodelistsCommandBuilder.CreateDropImportDataCommand(definice, "Pacienti"));
        }

        [Fact]
        public void RevisionMergeMovesValidityAndUpdatesExportViews()
        {
            // Enabling user codelists adds the user export view to the merge script.
            var command = CommonCodelistsCommandBuilder.CreateImportAndStorageDataMergeCommand(new TestDefinice { PovolitUzivatelskeCiselniky = true }, Revize, "DiagnozyImport1");

            var parameters = command.Parameters.Cast<SqlParameter>().ToDictionary(x => x.ParameterName, x => x.Value);
            // The day after the revision end: 2026-12-31 plus one day.
            Assert.Equal(new DateTime(2027, 1, 1), parameters["@OvercontinuedRecordDateFrom"]);
            Assert.Equal(new DateTime(2026, 1, 1), parameters["@RevisionDateFrom"]);
            Assert.Equal(new DateTime(2026, 12, 31), parameters["@RevisionDateTo"]);
            // The day before the revision start: 2026-01-01 minus one day.
            Assert.Equal(new DateTime(2025, 12, 31), parameters["@DiscontinuedRecordDateTo"]);
            string text = command.CommandText;
            // Each fragment's position in the script. The statements must appear in this order:
            // copy rows that run past the end with the new start date, update, insert, then the
            // two export views.
            int[] order = new[]
            {
                "SELECT @OvercontinuedRecordDateFrom AS PlatnostOd, target.PlatnostDo AS PlatnostDo, target.\"Kod\", target.\"Nazev\"",
                $"{NL}UPDATE target",
                $"{NL}INSERT INTO CisMan.Diagnozy (PlatnostOd, PlatnostDo, \"Kod\", \"Nazev\"){NL}",
                "CREATE OR ALTER VIEW CisMan.ExportDiagnozy AS",
                "SELECT \"Kod\", \"Nazev\", \"PlatnostOd\", \"PlatnostDo\"",
                "CREATE OR ALTER VIEW CisMan.ExportDiagnozyUzivatelske AS",
                "SELECT data.\"Kod\", data.\"Nazev\", data.\"PlatnostOd\", data.\"PlatnostDo\"",
            }.Select(x => text.IndexOf(x)).ToArray();
            // Every fragment must be present.
            Assert.DoesNotContain(-1, order);
            // Positions must already be in ascending order, so the script keeps the listed order.
            Assert.Equal(order.OrderBy(x => x), order);

            // An open revision, with no end date and no user codelists.
            var open = CommonCodelistsCommandBuilder.CreateImportAndStorageDataMergeCommand(new TestDefinice(), new TestRevize { PlatnostOd = new DateTime(2026, 1, 1) }, "DiagnozyImport1");
            Assert.DoesNotContain("@OvercontinuedRecordDateFrom", open.CommandText);
            Assert.DoesNotContain("ExportDiagnozyUzivatelske", open.CommandText);
            // A missing end date is passed as DBNull and not left out.
            Assert.Equal(DBNull.Value, open.Parameters["@RevisionDateTo"].Value);
        }

        [Fact]
        public void MergeValidationChecksTheDaysAroundRevisionBounds()
        {
            var definice = new TestDefinice();

            // With no bounds, no validation command is built, and null is returned.
            Assert.Null(CommonCodelistsCommandBuilder.CreateDataMergeValidationCommand(definice, null, null, "Kod", "Chyba"));
            // A revision with neither date also gives null.
            Assert.Null(CommonCodelistsCommandBuilder.CreateDataMergeValidationCommand(definice, new TestRevize(), "Kod", "Chyba"));

            // The last argument limits the result to TOP (3).
            string byRevision = CommonCodelistsCommandBuilder.CreateDataMergeValidationCommand(definice, Revize, "Kod", "Chyba", 3).CommandText;
            // Dates are written as yyyy-MM-dd literals in this order: start, day before start,
            // end, day after end.
            Assert.Contains("FROM (VALUES ('2026-01-01'),('2025-12-31'),('2026-12-31'),('2027-01-01')) AS dates(CheckedDate)", byRevision);
            Assert.Contains("SELECT DISTINCT TOP (3) data.\"Kod\" AS Kod", byRevision);
            // With only an end date, just the end and the day after are checked.
            Assert.Contains("FROM (VALUES ('2026-12-31'),('2027-01-01'))",
                CommonCodelistsCommandBuilder.CreateDataMergeValidationCommand(definice, null, new DateTime(2026, 12, 31), "Kod", "Chyba").CommandText);
        }

        [Fact]
        public void SqlActionRunsOnTheImportTable()
        {
            // <table_name> in the action text is replaced by the import table.
            var akce = new TestAkce { RecordName = "Vycisteni", IsSqlAction = true, DataAkce = "DELETE FROM <table_name> WHERE \"Kod\" IS NULL" };

            // A plain import table name gets the CisMan schema.
            Assert.Equal("DELETE FROM CisMan.DiagnozyImport1 WHERE \"Kod\" IS NULL", CommonCodelistsCommandBuilder.GetActionCommand(akce, "DiagnozyImport1").CommandText);
            // A temp table name is put in as given.
            Assert.Equal("DELETE FROM #import WHERE \"Kod\" IS NULL", CommonCodelistsCommandBuilder.GetActionScript(akce, "#import"));
            akce.IsSqlAction = false;
            // Only SQL actions can be turned into a script.
            Assert.Throws<NotSupportedException>(() => CommonCodelistsCommandBuilder.GetActionScript(akce, "DiagnozyImport1"));
        }
    }
}
