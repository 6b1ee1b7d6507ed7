/*
 * Drives the franchisee setup window from the main menu. The branch database's price card is
 * deleted first; then the window picks the head office and branch databases, connects, selects the
 * franchisee account and creates the branch records. The window is handled inside the Cevaplayici
 * callback. That callback stores whether the create button was enabled, and the notes text, in
 * locals that are asserted after the menu call returns.
 */
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace ErpKurulumArac.Tests
{
    public class J20FranchiseeTest
    {
        [Fact]
        public void MerkezdekiFranchiseeCarisindenSubeVeritabaniKurulur()
        {
            using (NMain m = Ortam.Ac())
            {
                // Card 15002 is deleted from the branch below, so the later read proves the setup
                // creates it rather than finding it left over.
                DatabaseInfo sube = Ortam.Db("ERP12");
                // Franchisee'nin fiyat kartı şubede henüz yok.
                Assert.True(DataLayer.SQLCalistir("DELETE FROM STOK_FIYAT_AD WHERE ID=15002", sube));
                string notlar = null;
                bool olusturAcik = true;
                using (new Ortam.Cevaplayici(f =>
                {
                    // Picks the DatabaseInfo whose Text equals db. First throws if the combo has
                    // no such entry.
                    void Sec(string kutu, string db)
                    {
                        ComboBox cb = (ComboBox)Ortam.Bul(f, kutu);
                        cb.SelectedItem = cb.Items.Cast<DatabaseInfo>().First(d => d.Text == db);
                    }
                    // button1 is pressed first so cmbCariSec is filled before the account is
                    // matched by its exact text and confirmed with btSec.
                    void Baglan()
                    {
                        ((Button)Ortam.Bul(f, "button1")).PerformClick();
                        ComboBox cari = (ComboBox)Ortam.Bul(f, "cmbCariSec");
                        cari.SelectedIndex = cari.FindStringExact("Kars Franchise Gıda Ltd.");
                        ((Button)Ortam.Bul(f, "btSec")).PerformClick();
                    }
                    Sec("cmbDbMerkez", "ERP12_MERKEZ");
                    Sec("cmbDbSube", "ERP12");
                    Baglan();
                    // Kart seçildikten sonra şube değişirse çift yeniden denetlenmeden oluşturulamaz.
                    Sec("cmbDbSube", "ERP12_MERKEZ");
                    // Read right after the branch combo is switched to the head office catalog.
                    // The test expects false here.
                    olusturAcik = ((Button)Ortam.Bul(f, "btOlustur")).Enabled;
                    // Switching back and connecting again is what lets btOlustur run below.
                    Sec("cmbDbSube", "ERP12");
                    Baglan();
                    ((Button)Ortam.Bul(f, "btOlustur")).PerformClick();
                    notlar = Ortam.Bul(f, "txNotlar").Text;
                    f.Close();
                }))
                    Ortam.Menu(m, "mnuFranchisee");
                Assert.False(olusturAcik);
                Assert.Contains("Şubeye Merkez Cari Kart Oluştu", notlar);
                // The branch must now hold card 15002. The firm constants must carry the
                // franchisee's name, address, tax number and franchise ID, with 15002 as the
                // default price card.
                Assert.Equal("FRANCHISEE PERAKENDE", DataLayer.SQLString("SELECT AD FROM STOK_FIYAT_AD WHERE ID=15002", "", sube));
                Assert.Equal("Kars Franchise Gıda Ltd.|Faikbey Cad. No:12 Kars|5550001112|FR-KARS-01|15002", DataLayer.SQLString(
                    "SELECT AD + '|' + ADRES + '|' + VERGI_NUMARASI + '|' + FRANCHISE_ID + '|' + CAST(STOK_FIYAT_AD_VARSAYILAN AS NVARCHAR(20)) FROM FIRMASABITLERI", "", sube));
                // Counts locations that do not use 15002. ISNULL treats a missing card as 0, and
                // -1 is only the fallback passed in, so the expected 0 means every location was
                // switched.
                Assert.Equal(0, DataLayer.SQLInt32("SELECT COUNT(*) FROM LOKASYON WHERE ISNULL(STOK_FIYAT_AD, 0)<>15002", -1, sube));
                // The head office account FCM-1 must exist in the branch with its
                // FRANCHISEE_MERKEZ flag set to 1.
                Assert.Equal("Örnek Ticaret A.Ş.|1", DataLayer.SQLString("SELECT AD + '|' + CAST(FRANCHISEE_MERKEZ AS NVARCHAR(1)) FROM CARI WHERE KOD='FCM-1'", "", sube));
            }
        }
    }
}
