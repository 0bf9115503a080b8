using System.Data;
using ExcelDataReader;
using Stimulsoft.Report.Dictionary;
using Weldemex.Dashboard.Repository;

namespace Weldemex.Dashboard.Common
{
    /// <summary>
    /// Połączenie Stimulsoft z arkuszem zapisanym w ELLATRO BI (lista: DataSource/GetSpreadsheets).
    /// Każda karta arkusza to tabela, pierwszy wiersz karty to nazwy kolumn.
    /// </summary>
    public class SpreadsheetDatabase : StiDatabase
    {
        /// <summary>
        /// A static constructor runs once, before the first instance is created, so the provider is
        /// already registered when RegData opens a reader.
        /// </summary>
        static SpreadsheetDatabase()
        {
            // ExcelDataReader korzysta ze stron kodowych Windows
            System.Text.Encoding.RegisterProvider(System.Text.CodePagesEncodingProvider.Instance);
        }

        public SpreadsheetDatabase()
        {
            Name = "Arkusze ELLATRO BI";
        }

        /// <summary>
        /// Id arkusza w widoku SpreadsheetFiles.
        /// </summary>
        public int SpreadsheetId { get; set; }

        public override void RegData(StiDictionary dictionary, bool loadData)
        {
            // The repository comes from a fresh scope that is disposed when RegData returns.
            using var scope = Program.CreateScope();
            var file = scope.ServiceProvider.GetRequiredService<IDashboardRepository>().GetSpreadsheetFile(SpreadsheetId);
            if (file == null)
            {
                // With no file, nothing is registered and the dictionary keeps whatever it held
                // under Name.
                return;
            }
            var data = new DataSet(Name);
            using var reader = ExcelReaderFactory.CreateReader(new MemoryStream(file));
            do
            {
                var table = data.Tables.Add(reader.Name);
                if (!reader.Read())
                {
                    // continue jumps to the NextResult condition, so an empty sheet stays as a
                    // table with no columns.
                    continue;
                }
                for (var i = 0; i < reader.FieldCount; i++)
                {
                    var name = reader.GetValue(i)?.ToString() ?? $"Kolumna{i + 1}";
                    var uniqueName = name;
                    // A repeated header gets a numeric suffix, e.g. "Data", "Data", "Data" become
                    // "Data", "Data_2", "Data_3"; an empty header skips this loop.
                    for (var n = 2; uniqueName.Length > 0 && table.Columns.Contains(uniqueName); n++)
                    {
                        uniqueName = $"{name}_{n}";
                    }
                    table.Columns.Add(uniqueName);
                }
                while (reader.Read())
                {
                    // Each row takes exactly as many values as the header produced columns.
                    table.Rows.Add(Enumerable.Range(0, table.Columns.Count).Select(reader.GetValue).ToArray());
                }
            } while (reader.NextResult());
            // Replaces any data already stored under the same Name.
            dictionary.DataStore[Name] = data;
        }
    }
}
