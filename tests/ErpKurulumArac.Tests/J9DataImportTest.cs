/*
 * Builds an import file from the J9IMPORT database's own STOK and CARI tables, with changes. STOK
 * gets one edited and one removed row, CARI gets a duplicate ID, and an extra table has no target.
 * The import menu is run, then the test checks which tables were written and what reached
 * Aktar.HATA. A second import without CARI is called directly and must report success.
 */
using System.Data;
using System.IO;
using Xunit;

namespace ErpKurulumArac.Tests
{
    public class J9DataImportTest
    {
        [Fact]
        public void DataImport_TablolariYuklerHataliTablolariHataDosyasinaYazar()
        {
            string klasor = Path.Combine(Path.GetTempPath(), "j9-" + Path.GetRandomFileName()), dosya = Path.Combine(klasor, "Aktar.data");
            Directory.CreateDirectory(klasor);
            // Hazirla starts the server if needed, because Db is used here before any Ortam.Ac
            // call.
            Ortam.Hazirla();
            DatabaseInfo db = Ortam.Db("J9IMPORT");
            DataSet ds = new DataSet();
            foreach (string t in new[] { "STOK", "CARI" })
            {
                DataTable tb = new DataTable(t);
                DataLayer.TabloDoldur(ref tb, "SELECT * FROM " + t + " ORDER BY ID", db);
                ds.Tables.Add(tb);
            }
            ds.Tables["STOK"].Rows[0]["AD"] = "Süt 2 L";
            // RemoveAt(3) needs at least four rows. The count of 3 checked after import shows the
            // target table ends up holding only the file's rows.
            ds.Tables["STOK"].Rows.RemoveAt(3);
            // Aynı ID iki kez: CARI kaydedilemez. Hedefte olmayan tablo atlanır.
            ds.Tables["CARI"].ImportRow(ds.Tables["CARI"].Rows[0]);
            ds.Tables.Add("YOK_TABLO").Columns.Add("ID", typeof(long));
            ds.Tables["YOK_TABLO"].Rows.Add(1L);
            // WriteSchema stores column types alongside the rows, so the import can read the
            // tables back with their original types.
            ds.WriteXml(dosya, XmlWriteMode.WriteSchema);

            using (NMain m = Ortam.Ac("J9IMPORT"))
            {
                // Ardından Notepad açılamazsa (Mono) NMain hatayı gösterir: Tamam.
                using (new Ortam.Cevaplayici(Ortam.Dosya(dosya), Ortam.Tamam))
                    Ortam.Menu(m, "mnuDataImport");
                // The final status names the third of three tables, YOK_TABLO.
                Assert.Equal("3 / 3 YOK_TABLO 1", m.tsDurum.Text);
            }
            Assert.Equal(3, DataLayer.SQLInt64("SELECT COUNT(*) FROM STOK", -1, db));
            Assert.Equal("Süt 2 L", DataLayer.SQLString("SELECT AD FROM STOK WHERE ID=101", null, db));
            Assert.Equal(0, DataLayer.SQLInt64("SELECT COUNT(*) FROM sys.tables WHERE name='YOK_TABLO'", -1, db));
            // The error file sits beside the data file with its extension changed to HATA. Only
            // the CARI failure is written there.
            string hata = File.ReadAllText(Path.Combine(klasor, "Aktar.HATA"));
            Assert.StartsWith("Tablo : CARI,  Hata : ", hata);
            Assert.DoesNotContain("STOK", hata);

            // Tüm tabloları kaydedilen bir import başarılı döner.
            ds.Tables.Remove("CARI");
            ds.WriteXml(dosya, XmlWriteMode.WriteSchema);
            System.Windows.Forms.ToolStripStatusLabel durum = new System.Windows.Forms.ToolStripStatusLabel();
            using (new Ortam.Cevaplayici(Ortam.Dosya(dosya)))
                Assert.True(new DataTranfer(db).DataBaseImport(ref durum).Result);
        }
    }
}
