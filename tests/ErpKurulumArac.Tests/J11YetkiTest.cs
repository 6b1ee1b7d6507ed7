/*
 * Exports the "Kasa" permission group with its permissions to a file, then imports that file into
 * the J11 database. It first checks that Export does nothing without a real group selected. No
 * responder is active for those clicks, so any dialog they raised would block the test. In the
 * target, the imported group and its permission rows are located through their new IDs.
 */
using System.IO;
using System.Windows.Forms;
using Xunit;

namespace ErpKurulumArac.Tests
{
    public class J11YetkiTest
    {
        [Fact]
        public void YetkiGrubu_YetkileriyleExportEdilir_BaskaVeritabaninaYeniGrupOlarakImportEdilir()
        {
            using (NMain m = Ortam.Ac())
            {
                string dosya = Path.Combine(Ortam.VeriKlasoru, "j11.erpYetki");
                Ortam.Menu(m, "mnuYetkiExport");
                ComboBox cmb = (ComboBox)Ortam.Bul(m.splitMain.Panel2, "cmbYetkiGrupList");
                // Grup seçilmeden ya da baştaki boş satır seçiliyken Export bir şey yapmaz.
                ((Button)Ortam.Bul(m.splitMain.Panel2, "btExport")).PerformClick();
                cmb.SelectedIndex = cmb.FindStringExact("Kasa");
                // After a real group has been chosen, index 0 selects the empty top row, so the
                // click that follows covers that case too.
                cmb.SelectedIndex = 0;
                ((Button)Ortam.Bul(m.splitMain.Panel2, "btExport")).PerformClick();
                cmb.SelectedIndex = cmb.FindStringExact("Kasa");
                using (var c = new Ortam.Cevaplayici(Ortam.Dosya(dosya), Ortam.Tamam))
                {
                    ((Button)Ortam.Bul(m.splitMain.Panel2, "btExport")).PerformClick();
                    Assert.Contains("Yetki Dosyası Oluştu", c.Gorulen[1]);
                }

                DatabaseInfo hedef = Ortam.Sec(m, "J11");
                using (var c = new Ortam.Cevaplayici(Ortam.Dosya(dosya), Ortam.Tamam))
                {
                    Ortam.Menu(m, "mnuYetkiImport");
                    Assert.Contains("Yetki Grubu Oluşturuldu", c.Gorulen[1]);
                }
                // Grup yeni ID'sini adına ekleyerek gelir; yetkileri de yeni ID'lerle bu gruba bağlanır.
                long id = DataLayer.SQLInt64("SELECT ID FROM YETKI_GRUP WHERE AD LIKE N'Kasa - %'", -1, hedef);
                Assert.Equal("Kasa - " + id, DataLayer.SQLString("SELECT AD FROM YETKI_GRUP WHERE ID=" + id, "", hedef));
                // Both POS_SATIS and POS_IADE must arrive, and both must carry new IDs of 1000 or
                // more.
                Assert.Equal(2, DataLayer.SQLInt64("SELECT COUNT(*) FROM YETKILER WHERE YETKI_GRUP=" + id + " AND ID>=1000 AND YETKI IN ('POS_SATIS','POS_IADE')", -1, hedef));
            }
        }
    }
}
