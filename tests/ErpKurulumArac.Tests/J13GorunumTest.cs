/*
 * Works through the views panel on two databases, J13A as the source and J13B as the target. First
 * the Yönetici user's views are copied to the checked Kasiyer Ayşe inside the source database.
 * Then file mode writes them to an XML file. Finally, in the target, the import menu loads that
 * file and rebuilds the panel, and the views are taken in for the checked user.
 */
using System.IO;
using System.Windows.Forms;
using Xunit;

namespace ErpKurulumArac.Tests
{
    public class J13GorunumTest
    {
        [Fact]
        public void Gorunumler_KullaniciyaKopyalanir_DosyayaYazilir_BaskaVeritabanindaSecilenKullaniciyaAlinir()
        {
            using (NMain m = Ortam.Ac("J13A"))
            {
                string dosya = Path.Combine(Ortam.VeriKlasoru, "j13.xml");
                DatabaseInfo kaynak = Ortam.Db("J13A");
                Ortam.Menu(m, "mnuGorunumExport");
                ComboBox cmb = (ComboBox)Ortam.Bul(m.splitMain.Panel2, "cmbKullanici");
                CheckedListBox chk = (CheckedListBox)Ortam.Bul(m.splitMain.Panel2, "chkUser");
                Button bt = (Button)Ortam.Bul(m.splitMain.Panel2, "btExport");
                cmb.SelectedIndex = cmb.FindStringExact("Yönetici");
                chk.SetItemChecked(chk.FindStringExact("Kasiyer Ayşe"), true);
                using (var c = new Ortam.Cevaplayici(Ortam.Tamam))
                {
                    bt.PerformClick();
                    Assert.Contains("Görünümler Kopyalandı", c.Gorulen[0]);
                }
                // The test counts the copy under KULLANICI=11, which is the checked user; two rows
                // are expected.
                Assert.Equal(2, DataLayer.SQLInt64("SELECT COUNT(*) FROM GORUNUMLER WHERE KULLANICI=11", -1, kaynak));

                ((RadioButton)Ortam.Bul(m.splitMain.Panel2, "radioFile")).Checked = true;
                // In file mode the user list is disabled, since the output goes to a file rather
                // than to other users.
                Assert.False(chk.Enabled);
                using (var c = new Ortam.Cevaplayici(Ortam.Dosya(dosya), Ortam.Tamam))
                {
                    bt.PerformClick();
                    Assert.Contains("görünümler kaydedildi", c.Gorulen[1]);
                }

                DatabaseInfo hedef = Ortam.Sec(m, "J13B");
                using (new Ortam.Cevaplayici(Ortam.Dosya(dosya)))
                    Ortam.Menu(m, "mnuGorunumImport");
                // The import rebuilds the panel, so the list box has to be looked up again; the
                // earlier reference no longer points to the live control.
                chk = (CheckedListBox)Ortam.Bul(m.splitMain.Panel2, "chkUser");
                chk.SetItemChecked(chk.FindStringExact("Kasiyer Ayşe"), true);
                using (var c = new Ortam.Cevaplayici(Ortam.Tamam))
                {
                    ((Button)Ortam.Bul(m.splitMain.Panel2, "btExport")).PerformClick();
                    Assert.Contains("Görünümler İçeri Alındı", c.Gorulen[0]);
                }
                // The exact view XML must arrive for grdCari with a new ID of 1000 or more.
                Assert.Equal(1, DataLayer.SQLInt64("SELECT COUNT(*) FROM GORUNUMLER WHERE KULLANICI=11 AND GRID='grdCari' AND GORUNUM=N'<Gorunum Kolon=''KOD''/>' AND ID>=1000", -1, hedef));
                // User 11 ends up with two views in the target.
                Assert.Equal(2, DataLayer.SQLInt64("SELECT COUNT(*) FROM GORUNUMLER WHERE KULLANICI=11", -1, hedef));
            }
        }
    }
}
