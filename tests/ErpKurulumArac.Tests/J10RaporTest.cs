/*
 * Exports the seeded "Stok Listesi" report from the default database to a file through the export
 * panel. The test then switches to the J10 database and imports the same file through the import
 * menu. Finally it counts the rows in the target to check that the import added a copy rather than
 * overwriting the existing report.
 */
using System.IO;
using System.Windows.Forms;
using Xunit;

namespace ErpKurulumArac.Tests
{
    public class J10RaporTest
    {
        [Fact]
        public void Rapor_ERP12denExportEdilir_BaskaVeritabaninaYeniIdIleImportEdilir()
        {
            using (NMain m = Ortam.Ac())
            {
                string dosya = Path.Combine(Ortam.VeriKlasoru, "j10.erpRapor");
                Ortam.Menu(m, "mnuRaporExport");
                ComboBox cmb = (ComboBox)Ortam.Bul(m.splitMain.Panel2, "cmbRaporList");
                cmb.SelectedIndex = cmb.FindStringExact("Stok Listesi");
                Assert.Equal("Stok kartları ve son alış fiyatları", Ortam.Bul(m.splitMain.Panel2, "lbBilgi").Text);
                using (var c = new Ortam.Cevaplayici(Ortam.Dosya(dosya), Ortam.Tamam))
                {
                    ((Button)Ortam.Bul(m.splitMain.Panel2, "btExport")).PerformClick();
                    // Index 1 is used because the responder's first answer, at index 0, went to
                    // the file dialog.
                    Assert.Contains("Rapor Dosyası Oluştu", c.Gorulen[1]);
                }

                DatabaseInfo hedef = Ortam.Sec(m, "J10");
                using (var c = new Ortam.Cevaplayici(Ortam.Dosya(dosya), Ortam.Tamam))
                {
                    Ortam.Menu(m, "mnuRaporImport");
                    Assert.Contains("Rapor Eklendi", c.Gorulen[1]);
                }
                // Seed'deki rapor (ID 50) yerinde kalır; dosyadaki kopyası sıradan yeni ID ile eklenir.
                Assert.Equal(2, DataLayer.SQLInt64("SELECT COUNT(*) FROM RAPOR_LISTE WHERE RAPOR_ADI=N'Stok Listesi' AND RAPOR LIKE '%FROM STOK%'", -1, hedef));
                // An ID of 1000 or more singles out the imported copy from the seed row.
                Assert.Equal(1, DataLayer.SQLInt64("SELECT COUNT(*) FROM RAPOR_LISTE WHERE RAPOR_ADI=N'Stok Listesi' AND ID>=1000", -1, hedef));
            }
        }
    }
}
