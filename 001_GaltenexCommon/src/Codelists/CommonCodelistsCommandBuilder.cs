/*
 * Builds SQL Server command texts and SqlCommand objects for codelist tables: creating the shared
 * storage table and its indexes, creating and dropping import tables, running SQL actions on an
 * import table, checking stored intervals, merging an import into storage, and refreshing export
 * views. Table layouts come from the definition's columns ordered by Poradi, with each name passed
 * through MakeSimpleSafe and double-quoted, while the PlatnostOd and PlatnostDo interval columns
 * come from CodelistsConstants. Several statements are chained into one command through
 * AppendCommandText. The merge command ends by appending the view refresh from
 * AddDataExportViewUpdate. Every command is returned without a connection, so the caller attaches
 * one and executes it.
 */
using Galtenex.Common.Codelists.CodelistDeployment;
using Galtenex.Common.Utility;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;

namespace Galtenex.Common.Codelists
{
    /// <summary>
    /// Stateless; every member is static and only composes text or commands, touching no database
    /// itself.
    /// </summary>
    public static class CommonCodelistsCommandBuilder
    {
        /// <summary>
        /// Builds a check of the shared storage table made of two queries joined by UNION ALL, each
        /// with its own TOP limit, so up to twice invalidRecordCodesCount rows come back. The first
        /// query finds rows whose PlatnostOd is later than their PlatnostDo. The second finds codes
        /// with more than one row valid on a checked day. Example: with both bounds given as days A
        /// and B, the days A-1, A, B and B+1 are checked, and a code with two rows covering A is
        /// reported once for A.
        /// </summary>
        public static SqlCommand CreateDataMergeValidationCommand(IDefiniceCiselniku definition, DateTime? platnostOd, DateTime? platnostDo, string recordCodeOutputColumnName, string errorMessageOutputColumnName, int invalidRecordCodesCount = 5)
        {
            // Each bound is checked together with the day just outside it, so rows meeting or
            // crossing the interval edges are caught.
            List<DateTime> checkedDates = new List<DateTime>();

            if (platnostOd.HasValue)
            {
                checkedDates.Add(platnostOd.Value);
                checkedDates.Add(platnostOd.Value.AddDays(-1));
            }

            if (platnostDo.HasValue)
            {
                checkedDates.Add(platnostDo.Value);
                checkedDates.Add(platnostDo.Value.AddDays(+1));
            }

            // With neither bound there is nothing to check, so the caller gets null rather than a
            // command and must handle it.
            if (!checkedDates.Any()) return null;

            string sloupecKod = definition.RecordCodeColumnName;

            // The dates are written into the text as literals through ToSqlDateString and become
            // the derived table dates(CheckedDate), one row per checked day. A NULL bound on a
            // stored row counts as open-ended on that side.
            string commandText = $@"SELECT TOP ({invalidRecordCodesCount}) ""{sloupecKod}"" AS {recordCodeOutputColumnName}, CONCAT('Chybny interval platnosti: ', {CodelistsConstants.CNPlatnostOd}, ' - ', {CodelistsConstants.CNPlatnostDo}) AS {errorMessageOutputColumnName}
                                            FROM {definition.SharedDataStorageTableName}
                                            WHERE {CodelistsConstants.CNPlatnostOd} > {CodelistsConstants.CNPlatnostDo}

                                            UNION ALL

                                            SELECT DISTINCT TOP ({invalidRecordCodesCount}) data.""{sloupecKod}"" AS {recordCodeOutputColumnName}, CONCAT('V den ', dates.CheckedDate, ' je pro tento kod vice platnych zaznamu') AS {errorMessageOutputColumnName}
                                            FROM (VALUES {string.Join(",", checkedDates.Select(x => "('" + DateTimeFormats.ToSqlDateString(x) + "')"))}) AS dates(CheckedDate)
                                            JOIN {definition.SharedDataStorageTableName} data ON (data.{CodelistsConstants.CNPlatnostOd} IS NULL OR data.{CodelistsConstants.CNPlatnostOd} <= dates.CheckedDate)
                                                                                           AND (data.{CodelistsConstants.CNPlatnostDo} IS NULL OR data.{CodelistsConstants.CNPlatnostDo} >= dates.CheckedDate)
                                            GROUP BY data.""{sloupecKod}"", dates.CheckedDate
                                            HAVING COUNT(*) > 1";

            // The command carries no parameters, because every value is already inside its text.
            var command = new SqlCommand(commandText);
            return command;
        }

        /// <summary>
        /// Same query as the overload above, but the two bounds are taken from the revision's
        /// PlatnostOd and PlatnostDo.
        /// </summary>
        public static SqlCommand CreateDataMergeValidationCommand(IDefiniceCiselniku definition, IRevizeCiselniku revision, string recordCodeOutputColumnName, string errorMessageOutputColumnName, int invalidRecordCodesCount = 5)
        {
            List<DateTime> checkedDates = new List<DateTime>();

            if (revision.PlatnostOd.HasValue)
            {
                checkedDates.Add(revision.PlatnostOd.Value);
                checkedDates.Add(revision.PlatnostOd.Value.AddDays(-1));
            }

            if (revision.PlatnostDo.HasValue)
            {
                checkedDates.Add(revision.PlatnostDo.Value);
                checkedDates.Add(revision.PlatnostDo.Value.AddDays(+1));
            }

            if (!checkedDates.Any()) return null;

            string sloupecKod = definition.RecordCodeColumnName;

            string commandText = $@"SELECT TOP ({invalidRecordCodesCount}) ""{sloupecKod}"" AS {recordCodeOutputColumnName}, CONCAT('Chybny interval platnosti: ', {CodelistsConstants.CNPlatnostOd}, ' - ', {CodelistsConstants.CNPlatnostDo}) AS {errorMessageOutputColumnName}
                                            FROM {definition.SharedDataStorageTableName}
                                            WHERE {CodelistsConstants.CNPlatnostOd} > {CodelistsConstants.CNPlatnostDo}

                                            UNION ALL

                                            SELECT DISTINCT TOP ({invalidRecordCodesCount}) data.""{sloupecKod}"" AS {recordCodeOutputColumnName}, CONCAT('V den ', dates.CheckedDate, ' je pro tento kod vice platnych zaznamu') AS {errorMessageOutputColumnName}
                                            FROM (VALUES {string.Join(",", checkedDates.Select(x => "('" + DateTimeFormats.ToSqlDateString(x) + "')"))}) AS dates(CheckedDate)
                                            JOIN {definition.SharedDataStorageTableName} data ON (data.{CodelistsConstants.CNPlatnostOd} IS NULL OR data.{CodelistsConstants.CNPlatnostOd} <= dates.CheckedDate)
                                                                                           AND (data.{CodelistsConstants.CNPlatnostDo} IS NULL OR data.{CodelistsConstants.CNPlatnostDo} >= dates.CheckedDate)
                                            GROUP BY data.""{sloupecKod}"", dates.CheckedDate
                                            HAVING COUNT(*) > 1";

            var command = new SqlCommand(commandText);
            return command;
        }

        /// <summary>
        /// The table and its indexes are created only when OBJECT_ID finds no user table of that
        /// name, so repeated calls leave an existing table alone. The appended SELECT COUNT(*) then
        /// returns the table's row count whether or not the table was just created.
        /// </summary>
        public static SqlCommand CreateDataStorageInitializeAndGetCountTableCommand(IDefiniceCiselniku definition)
        {
            // The storage table gets nullability on every column, and the two interval column
            // declarations are added after the definition's own columns.
            string initializeTableSql = CreateCreateTableCommandText(definition, definition.SharedDataStorageTableName, true, CodelistsConstants.CNPlatnostOdSqlDeclaration, CodelistsConstants.CNPlatnostDoSqlDeclaration);

            var command = new SqlCommand($@"IF OBJECT_ID('{definition.SharedDataStorageTableName}', 'U') IS NULL
                                            BEGIN
                                                {initializeTableSql}
                                                {CreateExecCreateDataStorageTableIndexesCommandText(definition, definition.SharedDataStorageTableName)}
                                            END");
            command.AppendCommandText($"SELECT COUNT(*) FROM {definition.SharedDataStorageTableName}");
            return command;
        }

        /// <summary>
        /// Import tables get no NULL/NOT NULL clauses and no interval columns. A name beginning
        /// with '#' stays a temporary table, and any other name is placed in the codelist schema.
        /// </summary>
        public static SqlCommand CreateCreateImportDataTableCommand(IDefiniceCiselniku definition, string importName)
        {
            string fullTableName = GetFullImportTableName(importName);
            string command = CreateCreateTableCommandText(definition, fullTableName, false);
            return new SqlCommand(command);
        }

        /// <summary>
        /// Every column of VsechnySloupce is included, not only the active ones, in Poradi order.
        /// The extra definitions are appended verbatim after them and all parts are joined by a
        /// comma and a newline. Example: a column A of type nvarchar with Delka 10 that forbids
        /// NULL yields "A" nvarchar(10) NOT NULL.
        /// </summary>
        public static string CreateCreateTableCommandText(IDefiniceCiselniku definition, string fullTableName, bool includeNullability, params string[] additionalColumnsDefinitions)
        {
            List<string> columnsSqlDefinitions = new List<string>();

            foreach (var column in definition.VsechnySloupce.OrderBy(x => x.Poradi))
            {
                columnsSqlDefinitions.Add($"\"{column.RecordName.MakeSimpleSafe(CodelistsConstants.AllowedCharsInColumnName)}\" {BuildSqlType(column, includeNullability)}");
            }

            columnsSqlDefinitions.AddRange(additionalColumnsDefinitions);

            var columnDefinitionsText = string.Join("," + Environment.NewLine, columnsSqlDefinitions.ToArray());
            var command = $"CREATE TABLE {fullTableName} ({columnDefinitionsText})";
            return command;
        }

        /// <summary>
        /// Names are de-duplicated and each is checked by IsValidImportName before its text is
        /// added, so one invalid name throws and no command is returned. Each DROP is guarded by
        /// OBJECT_ID, so tables that do not exist are skipped.
        /// </summary>
        public static SqlCommand CreateDropImportDataCommand(IDefiniceCiselniku definition, params string[] importNames)
        {
            SqlCommand command = new SqlCommand();

            foreach (var importName in importNames.Distinct())
            {
                if (!definition.IsValidImportName(importName))
                {
                    throw new InvalidOperationException($"Invalid import name: {importName}");
                }

                // Unlike GetFullImportTableName, this always prefixes the schema.
                var fullImportTableName = $"{CodelistsConstants.Schema}.{importName}";
                command.AppendCommandText($@"IF OBJECT_ID('{fullImportTableName}', 'U') IS NOT NULL
                                             BEGIN
                                                 DROP TABLE {fullImportTableName}
                                             END");
            }

            return command;
        }

        /// <summary>
        /// Wraps the script from GetActionScript without a connection or parameters.
        /// </summary>
        public static SqlCommand GetActionCommand(IDefiniceAkceCiselniku action, string importName)
        {
            string script = GetActionScript(action, importName);
            var command = new SqlCommand(script);
            return command;
        }

        /// <summary>
        /// Every "&lt;table_name&gt;" placeholder in DataAkce is replaced with the full import
        /// table name, and a null DataAkce gives null. Example: "DELETE FROM &lt;table_name&gt;"
        /// with import imp1 becomes "DELETE FROM " followed by the schema and ".imp1". An action
        /// that is not SQL throws NotSupportedException.
        /// </summary>
        public static string GetActionScript(IDefiniceAkceCiselniku action, string importName)
        {
            if (!action.IsSqlAction) throw new NotSupportedException($"Action {action.RecordName} is not a SQL action");
            var fullImportTableName = GetFullImportTableName(importName);
            return action.DataAkce?.Replace("<table_name>", fullImportTableName);
        }

        /// <summary>
        /// A name starting with '#' is a SQL Server temporary table, so it is left unprefixed.
        /// Example: "#tmp" stays "#tmp", while "imp1" gains the schema and a dot.
        /// </summary>
        public static string GetFullImportTableName(string importName)
        {
            return importName.StartsWith("#") ? importName : CodelistsConstants.Schema + "." + importName;
        }

        /// <summary>
        /// Example: decimal with Delka 18 and Presnost 2 gives "decimal(18, 2)". A type that allows
        /// a missing length and has none gives "(MAX)". A null TypToString contributes an empty
        /// type name.
        /// </summary>
        public static string BuildSqlType(IDefiniceSloupceCiselniku column, bool includeNullability = true)
        {
            string result = column.TypToString ?? "";
            if (column.HasDelka)
            {
                if (column.HasPresnost)
                {
                    result += $"({column.Delka}, {column.Presnost})";
                }
                else
                {
                    if (column.AllowsNullDelka && !column.Delka.HasValue)
                    {
                        result += "(MAX)";
                    }
                    else
                    {
                        result += $"({column.Delka})";
                    }
                }
            }
            if (includeNullability)
            {
                result += column.PovolitNull ? " NULL" : " NOT NULL";
            }
            return result;
        }

        /// <summary>
        /// The whole text runs through dynamic EXEC('...'), so every single quote inside it must be
        /// doubled. The literals here are written with '' for that reason, and the record code
        /// index text gets its quotes doubled by Replace. The extra index on the reference and
        /// active columns is added only when the table name exactly equals
        /// UserDataStorageTableName.
        /// </summary>
        public static string CreateExecCreateDataStorageTableIndexesCommandText(IDefiniceCiselniku definition, string fullTableName)
        {
            var additionalIndexesCommandText = string.Empty;

            if (fullTableName == definition.UserDataStorageTableName)
            {
                additionalIndexesCommandText = $@"IF INDEXPROPERTY(OBJECT_ID(''{fullTableName}'', ''U''), ''idxUzivatelskyCiselnikRefAktivni'', ''IndexID'') IS NULL
                                                BEGIN
                                                    CREATE NONCLUSTERED INDEX idxUzivatelskyCiselnikRefAktivni ON {fullTableName} ({CodelistsConstants.CNUserDataUzivatelskyCiselnikRef}, {CodelistsConstants.CNUserDataAktivni})
                                                END";
            }

            return $@"EXEC('IF INDEXPROPERTY(OBJECT_ID(''{fullTableName}'', ''U''), ''idxPlatnost'', ''IndexID'') IS NULL
                            BEGIN
                                CREATE NONCLUSTERED INDEX idxPlatnost ON {fullTableName} ({CodelistsConstants.CNPlatnostOd}, {CodelistsConstants.CNPlatnostDo})
                            END
                            {additionalIndexesCommandText}
                            {CreateCreateRecordCodeIndexCommandText(definition, fullTableName).Replace("'", "''")}')";
        }

        /// <summary>
        /// The index is named "idx" plus the record code column name and is created only when
        /// INDEXPROPERTY finds no such index. The text uses plain single quotes, so a caller
        /// embedding it in EXEC must double them.
        /// </summary>
        public static string CreateCreateRecordCodeIndexCommandText(IDefiniceCiselniku definition, string fullTableName)
        {
            var recordCodeColumnName = definition.RecordCodeColumnName;
            return $@"IF INDEXPROPERTY(OBJECT_ID('{fullTableName}', 'U'), 'idx{recordCodeColumnName}', 'IndexID') IS NULL
                      BEGIN
                          CREATE NONCLUSTERED INDEX idx{recordCodeColumnName} ON {fullTableName} (""{recordCodeColumnName}"")
                      END";
        }

        /// <summary>
        /// Merges an import table into shared storage for a revision interval from F to T. A stored
        /// row is "changed" when it is valid on F and its code is absent from the import or some
        /// column differs. Example: a stored row covers D0 to D3 with D3 after T, and the import
        /// alters it. Step one copies the row as T+1 to D3, step two shortens the original to D0 to
        /// F-1, and step three inserts the import row as F to T.
        /// </summary>
        public static SqlCommand CreateImportAndStorageDataMergeCommand(IDefiniceCiselniku definition, IRevizeCiselniku revision, string importName)
        {
            string fullImportTableName = $"{CodelistsConstants.Schema}.{importName}";
            // Only active columns take part in the merge, while the tables themselves hold every
            // column.
            IEnumerable<IDefiniceSloupceCiselniku> columns = definition.VsechnySloupce.Where(x => x.Aktivni).OrderBy(x => x.Poradi);
            string sloupceSeznam = string.Join(", ", columns.Select(x => $"\"{x.RecordName.MakeSimpleSafe(CodelistsConstants.AllowedCharsInColumnName)}\""));

            string recordCodeColumnName = definition.RecordCodeColumnName;
            // A NULL source code means the LEFT JOIN found no import row for the stored code. Each
            // non-code column counts as different when exactly one side is NULL or both differ,
            // because <> alone is never true when either side is NULL.
            string targetSourceColumnContentIsChanged = $"((target.{CodelistsConstants.CNPlatnostOd} IS NULL OR target.{CodelistsConstants.CNPlatnostOd} <= @RevisionDateFrom) AND (target.{CodelistsConstants.CNPlatnostDo} IS NULL OR target.{CodelistsConstants.CNPlatnostDo} >= @RevisionDateFrom))" +
                                                                $"\r\n                                                                        AND (source.\"{recordCodeColumnName}\" IS NULL{string.Concat(columns.Where(x => x.RecordName != definition.RecordCodeColumnName).Select(x => $" OR (source.\"{x.RecordName.MakeSimpleSafe(CodelistsConstants.AllowedCharsInColumnName)}\" IS NULL AND target.\"{x.RecordName.MakeSimpleSafe(CodelistsConstants.AllowedCharsInColumnName)}\" IS NOT NULL) OR (source.\"{x.RecordName.MakeSimpleSafe(CodelistsConstants.AllowedCharsInColumnName)}\" IS NOT NULL AND target.\"{x.RecordName.MakeSimpleSafe(CodelistsConstants.AllowedCharsInColumnName)}\" IS NULL) OR source.\"{x.RecordName.MakeSimpleSafe(CodelistsConstants.AllowedCharsInColumnName)}\" <> target.\"{x.RecordName.MakeSimpleSafe(CodelistsConstants.AllowedCharsInColumnName)}\""))}" + ")";

            var command = new SqlCommand();

            // Only with an end date is there a part of an old row to keep after the revision. A
            // stored row with a NULL end fails the "> @RevisionDateTo" test and gets no copy.
            if (revision.PlatnostDo.HasValue)
            {
                // This copy must run before the UPDATE below, which overwrites PlatnostDo and
                // would lose the original end needed for the tail row.
                command.AppendCommandText(

                $@"INSERT INTO {definition.SharedDataStorageTableName} ({CodelistsConstants.CNPlatnostOd}, {CodelistsConstants.CNPlatnostDo}, {sloupceSeznam})
                                             SELECT @OvercontinuedRecordDateFrom AS {CodelistsConstants.CNPlatnostOd}, target.{CodelistsConstants.CNPlatnostDo} AS {CodelistsConstants.CNPlatnostDo}, {string.Join(", ", columns.Select(x => $"target.\"{x.RecordName.MakeSimpleSafe(CodelistsConstants.AllowedCharsInColumnName)}\""))}
                                             FROM {definition.SharedDataStorageTableName} target
                                             LEFT JOIN {fullImportTableName} source ON ((target.{CodelistsConstants.CNPlatnostOd} IS NULL OR target.{CodelistsConstants.CNPlatnostOd} <= @RevisionDateFrom) AND (target.{CodelistsConstants.CNPlatnostDo} IS NULL OR target.{CodelistsConstants.CNPlatnostDo} >= @RevisionDateFrom))
                                                                                    AND target.{recordCodeColumnName} = source.{recordCodeColumnName}
                                             WHERE target.{CodelistsConstants.CNPlatnostDo} > @RevisionDateTo AND ({targetSourceColumnContentIsChanged})");



                command.Parameters.AddWithValue("@OvercontinuedRecordDateFrom", revision.PlatnostDo.Value.AddDays(1));
            }

            // Rows copied by the statement above start at T+1 and so are not valid on F, which
            // leaves them out of this update.
            command.AppendCommandText(
                $@"UPDATE target
                                         SET target.{CodelistsConstants.CNPlatnostDo} = @DiscontinuedRecordDateTo
                                         FROM {definition.SharedDataStorageTableName} target
                                         LEFT JOIN {fullImportTableName} source ON target.{recordCodeColumnName} = source.{recordCodeColumnName}
                                         WHERE ({targetSourceColumnContentIsChanged})");

            // After the update, changed rows no longer cover F, so their codes are inserted again
            // with the new content. Unchanged codes still have a covering row and are skipped, and
            // codes new to storage are always inserted.
            command.AppendCommandText(
                $@"INSERT INTO {definition.SharedDataStorageTableName} ({CodelistsConstants.CNPlatnostOd}, {CodelistsConstants.CNPlatnostDo}, {sloupceSeznam})
                                         SELECT @RevisionDateFrom AS {CodelistsConstants.CNPlatnostOd}, @RevisionDateTo AS {CodelistsConstants.CNPlatnostDo}, {string.Join(", ", columns.Select(x => $"source.\"{x.RecordName.MakeSimpleSafe(CodelistsConstants.AllowedCharsInColumnName)}\""))}
                                         FROM {fullImportTableName} source
                                         WHERE NOT EXISTS (SELECT target.* FROM {definition.SharedDataStorageTableName} target WHERE target.{recordCodeColumnName} = source.{recordCodeColumnName}
                                                                                                                                AND (target.{CodelistsConstants.CNPlatnostOd} IS NULL OR target.{CodelistsConstants.CNPlatnostOd} <= @RevisionDateFrom)
                                                                                                                                AND (target.{CodelistsConstants.CNPlatnostDo} IS NULL OR target.{CodelistsConstants.CNPlatnostDo} >= @RevisionDateFrom))"
            );

            // The parameters are shared by every statement in the text. Without a start date they
            // are NULL, so comparisons against them are unknown and only NULL bounds on stored
            // rows pass the coverage tests.
            command.Parameters.AddWithValue("@RevisionDateFrom", revision.PlatnostOd.HasValue ? (object)revision.PlatnostOd.Value : DBNull.Value);
            command.Parameters.AddWithValue("@RevisionDateTo", revision.PlatnostDo.HasValue ? (object)revision.PlatnostDo.Value : DBNull.Value);
            command.Parameters.AddWithValue("@DiscontinuedRecordDateTo", revision.PlatnostOd.HasValue ? (object)revision.PlatnostOd.Value.AddDays(-1) : DBNull.Value);

            // The view refresh is appended to the same command after the data statements.
            AddDataExportViewUpdate(definition, command);
            return command;
        }

        /// <summary>
        /// The record code column is put first, and the stable OrderBy keeps the remaining export
        /// columns in their original order. Union appends the interval columns and drops duplicate
        /// names. The user view is refreshed only when user codelists are allowed for the
        /// definition.
        /// </summary>
        public static void AddDataExportViewUpdate(IDefiniceCiselniku definition, SqlCommand command)
        {
            var columnNames = definition.SloupceProExport
                .OrderBy(x => x.IsRecordCodeColumn ? 0 : 1)
                .Select(x => x.RecordName.MakeSimpleSafe(CodelistsConstants.AllowedCharsInColumnName))
                .Union(CommonEnumerableHelper.Values(new[] { CodelistsConstants.CNPlatnostOd, CodelistsConstants.CNPlatnostDo }));

            if (columnNames.Any())
            {
                string commandSql = GetSharedDataExportViewUpdateCommandText(columnNames, definition.SharedDataExportViewName, definition.SharedDataStorageTableName);
                command.AppendCommandText(commandSql);

                if (definition.PovolitUzivatelskeCiselniky)
                {
                    commandSql = GetUserDataExportViewUpdateCommandText(columnNames, definition.UserDataExportViewName, definition.UserDataStorageTableName);
                    command.AppendCommandText(commandSql);
                }
            }
        }

        /// <summary>
        /// CREATE VIEW must be the only statement in its batch, so it runs through EXEC, which lets
        /// it sit inside the IF. When the storage table does not exist, the view is left as it is.
        /// </summary>
        private static string GetSharedDataExportViewUpdateCommandText(IEnumerable<string> columns, string fullViewName, string fullTableName)
        {
            return $@"IF OBJECT_ID('{fullTableName}', 'U') IS NOT NULL
                      BEGIN
                          EXEC('CREATE OR ALTER VIEW {fullViewName} AS
                          SELECT {string.Join(", ", columns.Select(column => $"\"{column}\""))}
                          FROM {fullTableName}')
                      END";
        }

        /// <summary>
        /// Only rows whose own active flag and whose owning UzivatelskyCiselnik record are both
        /// active appear. Each row gains that record's Deployment and SpolecnostId.
        /// </summary>
        private static string GetUserDataExportViewUpdateCommandText(IEnumerable<string> columns, string fullViewName, string fullTableName)
        {
            return $@"IF OBJECT_ID('{fullTableName}', 'U') IS NOT NULL
                      BEGIN
                          EXEC('CREATE OR ALTER VIEW {fullViewName} AS
                          SELECT {string.Join(", ", columns.Select(column => $"data.\"{column}\""))},
                                 uzivatelskyCiselnik.Deployment AS Deployment,
                                 uzivatelskyCiselnik.SpolecnostId AS SpolecnostId
                          FROM {fullTableName} data
                          JOIN CisMan.UzivatelskyCiselnik uzivatelskyCiselnik
                               ON data.{CodelistsConstants.CNUserDataUzivatelskyCiselnikRef} = uzivatelskyCiselnik.ID
                          WHERE data.{CodelistsConstants.CNUserDataAktivni} = 1
                                AND uzivatelskyCiselnik.Aktivni = 1')
                      END";
        }
    }
}
