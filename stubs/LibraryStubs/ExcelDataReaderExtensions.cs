// Stand-in for ExcelDataReader.DataSet (its AsDataSet extension), which NuGet does not serve here.
// Reads over the served ExcelDataReader: one DataTable per sheet, holding every row that the reader reads.
using System;
using System.Data;

namespace ExcelDataReader
{
    public static class ExcelDataReaderExtensions
    {
        public static DataSet AsDataSet(this IExcelDataReader reader)
        {
            var dataSet = new DataSet();
            do
            {
                var table = dataSet.Tables.Add(reader.Name);
                for (int i = 0; i < reader.FieldCount; i++)
                {
                    table.Columns.Add();
                }

                while (reader.Read())
                {
                    var row = table.NewRow();
                    for (int i = 0; i < reader.FieldCount; i++)
                    {
                        row[i] = reader.GetValue(i) ?? DBNull.Value;
                    }
                    table.Rows.Add(row);
                }
            }
            while (reader.NextResult());

            return dataSet;
        }
    }
}
