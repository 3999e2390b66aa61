using System;
using System.Data;
using System.Linq;
using ExcelDataReader;


namespace Galtenex.Common.Codelists
{
    /// <summary>
    /// Prečte data z Excel tabulky a namapuje data do DataTable. 
    /// </summary>
    public class ExcelImporter : CiselnikImporterBase
    {
        public ExcelImporter(IDefiniceCiselniku definice, string sourceFilePath)
            : base(definice, sourceFilePath)
        {
        }

        public override CiselnikImporterResult Import()
        {
            var result = new CiselnikImporterResult();
            result.ParsedData = ExcelToDataTable(); // Prevod Excel souboru na DataTable

            return result;
        }


        #region Private methods

        /// <summary>
        /// Načte Excel soubor jako DataSet a vrátí první tabulku z DataSetu. Pokud defnice číselníku nastavuje že obsahuje hlavičku, pak hlavičku odebere.
        /// </summary>
        private DataTable ExcelToDataTable()
        {
            // Připojit Excel soubor
            using (var stream = System.IO.File.OpenRead(SourceFilePath))
            {
                // Upper-casing the extension lets ".xls" and ".XLS" take the same branch.
                var extension = System.IO.Path.GetExtension(SourceFilePath).ToUpper();

                // Načte Excel do DataSetu
                IExcelDataReader excelReader;
                if (extension == ".XLS")
                {
                    excelReader = ExcelReaderFactory.CreateBinaryReader(stream); // XLS
                }
                else if (extension == ".XLSX")
                {
                    excelReader = ExcelReaderFactory.CreateOpenXmlReader(stream); // XLSX
                }
                else
                {
                    // Any other extension, or none, throws before reading, and the outer using
                    // still closes the stream.
                    throw new NotSupportedException(Localization.TranslateMessage("Nepodporovaný formát {0}", extension));
                }

                DataSet dataSet;
                // The reader is disposed once the whole workbook has been loaded into the DataSet.
                using (excelReader)
                {
                    dataSet = excelReader.AsDataSet();
                }

                // Pro další práci vezmu první list v Excelu
                var dataTable = dataSet.Tables[0];
                // Without the row-count check, a sheet with no rows would throw when the
                // definition says it has a header; removing the first row is how the header gets
                // dropped from the sheet.
                if (Definice.MaHlavicku && dataTable.Rows.Count > 0)
                {
                    dataTable.Rows.RemoveAt(0);
                }

                return dataTable;
            }
        }

        #endregion // Private methods
    }
}
