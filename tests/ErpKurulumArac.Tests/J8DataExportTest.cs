/*
 * Runs the data export menu on J8EXPORT with a temporary working directory and records every
 * status bar text. It then checks that J8EXPORT.data holds exactly the non-empty user tables with
 * matching row counts, and that the schema read back keeps column types.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using Xunit;

namespace ErpKurulumArac.Tests
{
    public class J8DataExportTest
    {
        [Fact]
        public void DataExport_DoluTablolariSemasiylaKatalogDataDosyasinaYazar()
        {
            string klasor = Path.Combine(Path.GetTempPath(), "j8-" + Path.GetRandomFileName()), eski = Environment.CurrentDirectory;
            Directory.CreateDirectory(klasor);
            List<string> durum = new List<string>();
            using (NMain m = Ortam.Ac("J8EXPORT"))
            {
                // Each status text is captured as it changes, because only the final text remains
                // on the label.
                m.tsDurum.TextChanged += (s, e) => durum.Add(m.tsDurum.Text);
                // Dosya çalışma klasörüne yazılır.
                Environment.CurrentDirectory = klasor;
                try { Ortam.Menu(m, "mnuDataExport"); }
                finally { Environment.CurrentDirectory = eski; }
            }
            DatabaseInfo db = Ortam.Db("J8EXPORT");
            DataTable tablolar = new DataTable();
            DataLayer.TabloDoldur(ref tablolar, "SELECT name FROM sys.tables WHERE type='U'", db);
            // Counts the rows of every user table and keeps the tables with at least one row.
            // These are exactly the tables the export file is expected to contain.
            Dictionary<string, long> dolu = tablolar.Rows.Cast<DataRow>().Select(r => (string)r[0])
                .ToDictionary(t => t, t => DataLayer.SQLInt64("SELECT COUNT(*) FROM [" + t + "]", -1, db)).Where(x => x.Value > 0).ToDictionary(x => x.Key, x => x.Value);
            Assert.Contains("STOK", dolu.Keys);
            // A progress text starting with N / N : where N is the table count shows that the loop
            // reached the last table.
            Assert.Contains(durum, d => d.StartsWith(tablolar.Rows.Count + " / " + tablolar.Rows.Count + " : "));
            Assert.Equal("Export Tamamlandı (" + klasor + "\\J8EXPORT.data)", durum.Last());

            DataSet ds = new DataSet();
            // ReadSchema applies the inline schema, so column types survive the round trip, as
            // checked for the decimal SON_ALIS_FIYAT column.
            ds.ReadXml(Path.Combine(klasor, "J8EXPORT.data"), XmlReadMode.ReadSchema);
            Assert.Equal(dolu.OrderBy(x => x.Key), ds.Tables.Cast<DataTable>().ToDictionary(t => t.TableName, t => (long)t.Rows.Count).OrderBy(x => x.Key));
            Assert.Equal(typeof(decimal), ds.Tables["STOK"].Columns["SON_ALIS_FIYAT"].DataType);
        }
    }
}
