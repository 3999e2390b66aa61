/*
 * Settable in-memory implementations of the codelist interfaces for tests: one diagnosis codelist
 * definition with two columns, plus a column, a revision and an action. The definition's filtered
 * column views read the live Sloupce list. A test that changes a column's Import or Export flag,
 * or adds a column, therefore changes what import and export see. Table and view names are fixed
 * strings and do not follow RecordCode or RecordName.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Galtenex.Common.Codelists;

namespace Galtenex.Tests
{
    // The codelist definitions are handed in by the library's caller: these stand for them.
    public class TestDefinice : IDefiniceCiselniku
    {
        public bool Aktivni { get; set; } = true;
        public string RecordCode { get; set; } = "DG";
        public string RecordName { get; set; } = "Diagnózy";
        public string Kodovani { get; set; } = "windows-1250";
        public string Oddelovac { get; set; } = ";";
        public bool MaHlavicku { get; set; } = true;
        public string FormatDatumu { get; set; }
        public bool PovolitUzivatelskeCiselniky { get; set; }
        public bool PortalPovolitStahovani { get; set; }
        public string PortalTypCiselniku { get; set; }
        public bool PortalStahnoutHistorickeRevize { get; set; }

        /// <summary>
        /// Kod has a fixed length of 10 and cannot be null. Název has HasDelka set with no Delka
        /// value, and AllowsNullDelka allows that. Both columns keep the Import and Export defaults
        /// of true.
        /// </summary>
        public List<TestSloupec> Sloupce { get; } = new List<TestSloupec>
        {
            new TestSloupec { RecordName = "Kod", Poradi = 1, TypToString = "VARCHAR", Delka = 10, HasDelka = true, PovolitNull = false },
            new TestSloupec { RecordName = "Název", Poradi = 2, TypToString = "NVARCHAR", HasDelka = true, AllowsNullDelka = true },
        };

        public IEnumerable<IDefiniceSloupceCiselniku> VsechnySloupce => Sloupce;
        /// <summary>
        /// With both defaults true, both filters return both columns. Setting Import to false on
        /// Název leaves only Kod for import.
        /// </summary>
        public IEnumerable<IDefiniceSloupceCiselniku> SloupceProImport => Sloupce.Where(x => x.Import);
        public IEnumerable<IDefiniceSloupceCiselniku> SloupceProExport => Sloupce.Where(x => x.Export);
        /// <summary>
        /// This is always empty, so TestAkce instances are never reached through this definition.
        /// </summary>
        public IEnumerable<IDefiniceAkceCiselniku> VsechnyAkce => Enumerable.Empty<IDefiniceAkceCiselniku>();

        public string SharedDataStorageTableNameWithoutSchema => "Diagnozy";
        /// <summary>
        /// The schema-qualified name is written out apart from the name without schema, so changing
        /// one does not change the other.
        /// </summary>
        public string SharedDataStorageTableName => "CisMan.Diagnozy";
        public string ImportDataStorageTableNameWithoutIdentification => "DiagnozyImport";
        /// <summary>
        /// This is a prefix test: DiagnozyImport_3 passes, and Diagnozy does not.
        /// </summary>
        public bool IsValidImportName(string importName) => importName.StartsWith(ImportDataStorageTableNameWithoutIdentification);
        public string UserDataStorageTableName => "CisMan.DiagnozyUzivatelske";
        public string SharedDataExportViewName => "CisMan.ExportDiagnozy";
        public string UserDataExportViewName => "CisMan.ExportDiagnozyUzivatelske";
        public string RecordCodeColumnName => "Kod";
    }

    public class TestSloupec : IDefiniceSloupceCiselniku
    {
        public string RecordName { get; set; }
        public bool Aktivni { get; set; } = true;
        public bool Export { get; set; } = true;
        public bool Import { get; set; } = true;
        public short Poradi { get; set; }
        /// <summary>
        /// This is derived from the name matching the definition's RecordCodeColumnName, so
        /// renaming the Kod column clears it.
        /// </summary>
        public bool IsRecordCodeColumn => RecordName == "Kod";
        public short? Delka { get; set; }
        public short? Presnost { get; set; }
        public bool PovolitNull { get; set; } = true;
        public bool HasDelka { get; set; }
        /// <summary>
        /// Unlike HasDelka, which is set on its own, this follows whether Presnost has a value.
        /// </summary>
        public bool HasPresnost => Presnost.HasValue;
        public bool AllowsNullDelka { get; set; }
        public string TypToString { get; set; }
    }

    public class TestRevize : IRevizeCiselniku
    {
        public int Id { get; set; }
        public DateTime? PlatnostOd { get; set; }
        public DateTime? PlatnostDo { get; set; }
        public string Poznamka { get; set; }
        public DateTimeOffset NahranoDatumCas { get; set; }
        public string NahranoOsoba { get; set; }
        public string SouborNazev { get; set; }
        public string SouborMd5 { get; set; }
        public bool Stornovana { get; set; }
        public int? PortalId { get; set; }
        public int DefiniceCiselnikuId { get; set; }
    }

    public class TestAkce : IDefiniceAkceCiselniku
    {
        public string RecordName { get; set; }
        public short Poradi { get; set; }
        public string DataAkce { get; set; }
        public bool IsSqlAction { get; set; }
        public bool IsAfterImportSqlAction { get; set; }
        public bool IsAfterDataCommitSqlAction { get; set; }
    }
}
