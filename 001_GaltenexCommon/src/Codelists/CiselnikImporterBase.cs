/*
 * Picks and builds a codelist importer for a source file. GetImporter checks that the file exists,
 * chooses CSV or Excel by the file extension, and returns the matching subclass. Calling Import on
 * that subclass fills a CiselnikImporterResult with the parsed DataTable and any error messages.
 * The base class keeps the codelist definition and its own list of the import columns.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Data;
using System.Web;
using Galtenex.Common.Codelists.CodelistDeployment;

namespace Galtenex.Common.Codelists
{
    public abstract class CiselnikImporterBase
    {
        public string SourceFilePath { get; private set; }
        public IDefiniceCiselniku Definice { get; private set; }
        public List<IDefiniceSloupceCiselniku> DefiniceSloupcu { get; set; }

        protected int ColumnsCount
        {
            // Counts the current DefiniceSloupcu list, which starts as a new list built from the
            // definition's import columns but can be replaced through its public setter.
            get { return DefiniceSloupcu.Count(); }
        }

        public CiselnikImporterBase(IDefiniceCiselniku definice, string sourceFilePath)
        {
            // Registers code-page encodings so that Encoding.GetEncoding can resolve legacy code
            // pages that .NET Core does not provide by default.
            System.Text.Encoding.RegisterProvider(System.Text.CodePagesEncodingProvider.Instance);
            // Runs before any property is set, so a missing file throws FileNotFoundException and
            // no importer is built.
            CheckFilePath(sourceFilePath);

            Definice = definice;
            // ToList builds a new list, so adding or removing columns here leaves the definition's
            // SloupceProImport sequence unchanged.
            DefiniceSloupcu = definice.SloupceProImport.ToList();
            SourceFilePath = sourceFilePath;
        }

        public static CiselnikImporterBase GetImporter(IDefiniceCiselniku definiceCiselniku, string filePath)
        {
            CheckFilePath(filePath);
            CiselnikImporterBase result;

            TypZdrojeCiselniku typZdroje = UrciTypZdroje(filePath);
            byte[] zdrojovaData = System.IO.File.ReadAllBytes(filePath);

            switch (typZdroje)
            {
                case TypZdrojeCiselniku.Csv:
                    result = new CsvImporter(definiceCiselniku, filePath);
                    break;
                case TypZdrojeCiselniku.Xls:
                    result = new ExcelImporter(definiceCiselniku, filePath);
                    break;
                default:
                    throw new NotSupportedException(Localization.TranslateMessage("Nepodporovaný typ zdroje dat ({0})", typZdroje));
            }

            return result;
        }

        public abstract CiselnikImporterResult Import();

        private static TypZdrojeCiselniku UrciTypZdroje(string filePath)
        {
            TypZdrojeCiselniku typZdroje = TypZdrojeCiselniku.Csv;
            string extension = Path.GetExtension(filePath);
            // Matches "xls" anywhere in the lowercased extension, so both ".xls" and ".XLSX"
            // choose Excel; any other extension, or none, falls back to CSV.
            if (extension.ToLower().Contains("xls")) typZdroje = TypZdrojeCiselniku.Xls;
            return typZdroje;
        }

        private static void CheckFilePath(string filePath)
        {
            if (!File.Exists(filePath)) throw new FileNotFoundException(Localization.TranslateMessage("Nenalezen soubor {0}", filePath));
        }
    }

    [Serializable]
    public class CiselnikImporterResult
    {
        public DataTable ParsedData { get; set; }

        public bool HasErrors
        {
            // True as soon as any message has been added to Errors.
            get { return Errors.Any(); }
        }

        public string ErrorMessage
        {
            // Puts each message on its own line; with no errors the result is an empty string.
            get { return string.Join(Environment.NewLine, Errors.ToArray()); }
        }

        public List<string> Errors { get; } = new List<string>();
    }
}
