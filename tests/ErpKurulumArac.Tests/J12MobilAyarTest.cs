/*
 * Exports the mobile settings of the default database to an XML file, then imports them into the
 * J12 database, where every value has first been set to 'eski'. The import asks for confirmation
 * before writing. A second import then uses a hand-written DataTable file whose second row has a
 * 150-character AD. This checks that a failing row leaves the target as it was.
 */
using System.Data;
using System.IO;
using System.Windows.Forms;
using Xunit;

namespace ErpKurulumArac.Tests
{
    public class J12MobilAyarTest
    {
        [Fact]
        public void MobilAyarlar_ERP12denExportEdilir_BaskaVeritabanindakilerinYerineImportEdilir()
        {
            using (NMain m = Ortam.Ac())
            {
                string dosya = Path.Combine(Ortam.VeriKlasoru, "j12.Xml");
                Ortam.Menu(m, "mnuMobilSetExport");
                ((ComboBox)Ortam.Bul(m.splitMain.Panel2, "cmbMobilAyarList")).SelectedIndex = 0;
                // This responder holds only the file answer, so the export is expected to show no
                // further dialog.
                using (new Ortam.Cevaplayici(Ortam.Dosya(dosya)))
                    ((Button)Ortam.Bul(m.splitMain.Panel2, "btExport")).PerformClick();

                DatabaseInfo hedef = Ortam.Sec(m, "J12");
                // Setting every DEGER to 'eski' makes any row the import did not touch easy to
                // spot.
                DataLayer.SQLCalistir("UPDATE AS_MOBIL_AYARLAR SET DEGER='eski'", hedef);
                using (var c = new Ortam.Cevaplayici(Ortam.Dosya(dosya), Ortam.Tamam, Ortam.Tamam))
                {
                    Ortam.Menu(m, "mnuMobilSetImport");
                    Assert.Contains("AS_MOBIL_AYARLAR Ayarları import edilsin mi?", c.Gorulen[1]);
                    Assert.Contains("Dosya Import Edildi", c.Gorulen[2]);
                }
                // 1 ve 2 dosyadakiyle değişir; dışarıda bırakılan 9 hedefte olduğu gibi kalır.
                Assert.Equal("1", DataLayer.SQLString("SELECT DEGER FROM AS_MOBIL_AYARLAR WHERE ID=1", "", hedef));
                Assert.Equal("0", DataLayer.SQLString("SELECT DEGER FROM AS_MOBIL_AYARLAR WHERE ID=2", "", hedef));
                Assert.Equal("eski", DataLayer.SQLString("SELECT DEGER FROM AS_MOBIL_AYARLAR WHERE ID=9", "", hedef));

                // Hedefin AD sütununa sığmayan bir satır eklenemez: silinen ayarlar da geri gelir.
                DataTable uzun = new DataTable("AS_MOBIL_AYARLAR");
                uzun.Columns.Add("ID", typeof(long));
                uzun.Columns.Add("AD", typeof(string));
                uzun.Columns.Add("DEGER", typeof(string));
                uzun.Rows.Add(1L, "MOBIL_SATIS", "yeni");
                // The 150 X characters are meant to exceed the target's AD column.
                uzun.Rows.Add(9L, new string('X', 150), "yeni");
                uzun.WriteXml(dosya, XmlWriteMode.WriteSchema);
                using (new Ortam.Cevaplayici(Ortam.Dosya(dosya), Ortam.Tamam, Ortam.Tamam))
                    Ortam.Menu(m, "mnuMobilSetImport");
                // Neither row of the failed file is applied: ID 1 keeps the "1" from the first
                // import instead of "yeni", and ID 9 stays "eski", giving "1|eski".
                Assert.Equal("1|eski", DataLayer.SQLString("SELECT (SELECT DEGER FROM AS_MOBIL_AYARLAR WHERE ID=1) + '|' + (SELECT DEGER FROM AS_MOBIL_AYARLAR WHERE ID=9)", "", hedef));
            }
        }
    }
}
