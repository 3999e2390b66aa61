/*
 * Declares an action record: settable RecordName, Poradi and DataAkce, plus three read-only SQL
 * action flags.
 */
using System;

namespace Galtenex.Common.Codelists
{
    public interface IDefiniceAkceCiselniku
    {
        String RecordName { get; set; }
        short Poradi { get; set; }
        String DataAkce { get; set; }

        Boolean IsSqlAction { get; }
        Boolean IsAfterImportSqlAction { get; }
        Boolean IsAfterDataCommitSqlAction { get; }
    }
}
