/*
 * Declares the settings of a codelist definition: identity, reading options, portal options, and
 * column and action collections. Its read-only members expose storage table names, view names and
 * the record code column name, and IsValidImportName checks an import name. No logic lives here,
 * so implementers decide how those names are built and checked.
 */
using System;
using System.Collections.Generic;

namespace Galtenex.Common.Codelists
{
    public interface IDefiniceCiselniku
    {
        Boolean Aktivni { get; set; }
        String RecordCode { get; set; }
        String RecordName { get; set; }
        String Kodovani { get; set; }
        String Oddelovac { get; set; }

        Boolean MaHlavicku { get; set; }
        String FormatDatumu { get; set; }

        Boolean PovolitUzivatelskeCiselniky { get; set; }

        Boolean PortalPovolitStahovani { get; set; }
        String PortalTypCiselniku { get; set; }
        Boolean PortalStahnoutHistorickeRevize { get; set; }

        /// <summary>
        /// These are three separate read-only sequences, so implementers decide how the import and
        /// export subsets relate to VsechnySloupce.
        /// </summary>
        IEnumerable<IDefiniceSloupceCiselniku> VsechnySloupce { get; }
        IEnumerable<IDefiniceSloupceCiselniku> SloupceProImport { get; }
        IEnumerable<IDefiniceSloupceCiselniku> SloupceProExport { get; }
        IEnumerable<IDefiniceAkceCiselniku> VsechnyAkce { get; }

        string SharedDataStorageTableNameWithoutSchema { get; }
        string SharedDataStorageTableName { get; }

        string ImportDataStorageTableNameWithoutIdentification { get; }
        Boolean IsValidImportName(String importName);
        string UserDataStorageTableName { get; }

        string SharedDataExportViewName { get; }
        string UserDataExportViewName { get; }

        String RecordCodeColumnName { get; }
    }
}
