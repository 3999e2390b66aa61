/*
 * Parses a delimited file for a codelist definition into a DataTable. The whole file is read as
 * bytes and passed to CsvHelper.CreateDataTableFromCSV with the definition's delimiter, encoding,
 * header flag and import column names.
 */
using System.Data;
using System.IO.Compression;
using System.IO;
using System.Linq;
using System.Text;
using LumenWorks.Framework.IO.Csv;
using Galtenex.Common.Codelists.CodelistDeployment;

namespace Galtenex.Common.Codelists
{
    public class CsvImporter : CiselnikImporterBase
    {
        private Encoding Kodovani { get; set; }

        public CsvImporter(IDefiniceCiselniku definice, string sourceFilePath) : base(definice, sourceFilePath)
        {
            // The encoding name is resolved once here, and an unknown name makes the constructor
            // throw.
            Kodovani = Encoding.GetEncoding(definice.Kodovani);
        }

        public override CiselnikImporterResult Import()
        {
            var result = new CiselnikImporterResult();
            var textCsv = File.ReadAllBytes(SourceFilePath);

            // char.Parse accepts only a single-character Oddelovac, and any other length throws
            // before parsing starts.
            result.ParsedData = Galtenex.Common.Utility.CsvHelper.CreateDataTableFromCSV(
                    textCsv,
                    char.Parse(Definice.Oddelovac),
                    Kodovani,
                    Definice.MaHlavicku,
                    Definice.SloupceProImport.Select(x => x.RecordName).ToArray(),
                    true
                );

            return result;
        }
    }
}
