/*
 * Drives the price copy screen. It creates a new price list, with Ortam.Gir supplying KAMPANYA as
 * the name, and fills it with zero prices for one stock group. It then overwrites those prices
 * from list 1, and finally checks that choosing the new-list entry again without a name is
 * rejected. Every message shown is collected in Gorulen.
 */
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace ErpKurulumArac.Tests
{
    public class J25FiyatKopyalaTest
    {
        static decimal Deger(string sql)
        {
            // Reads a decimal from J25 with -1 as fallback. It is also used for COUNT(*) results.
            return DataLayer.SQLDecimal(sql, -1, Ortam.Db("J25"));
        }

        [Fact]
        public void FiyatListesi_InputBoxIleOlusturulurDoldurulurVeKopyalanir()
        {
            using (NMain m = Ortam.Ac("J25"))
            using (var c = new Ortam.Cevaplayici(Ortam.Gir("KAMPANYA")))
            {
                Ortam.Menu(m, "mnuFiyatKopyala");
                ComboBox hedef = (ComboBox)Ortam.Bul(m, "cmbHedefFiyat");
                // "Yeni Fiyat Oluştur" seçilince ad Microsoft.VisualBasic InputBox ile sorulur.
                hedef.SelectedValue = 900000000000000000L;
                // The new list is found by its name. It must also be registered exactly once in
                // SEQUNCES.
                long yeni = DataLayer.SQLInt64("SELECT ID FROM STOK_FIYAT_AD WHERE AD='KAMPANYA'", -1, Ortam.Db("J25"));
                Assert.True(yeni > 0);
                Assert.Equal(1, DataLayer.SQLInt32("SELECT COUNT(*) FROM SEQUNCES WHERE TABLO='STOK_FIYAT_AD' AND ID=" + yeni, -1, Ortam.Db("J25")));

                // Boş liste: GIDA grubundaki stokların varsayılan birimleri 0 fiyatla eklenir.
                hedef.SelectedValue = yeni;
                ((ComboBox)Ortam.Bul(m, "cmbStokGrup")).SelectedValue = 20L;
                // Group 20 is GIDA here. Starting with an empty target inserts one zero-priced row
                // per stock's default unit, two in this group.
                Button bt = (Button)Ortam.Bul(m, "btnBaslat");
                bt.PerformClick();
                Assert.Equal(2, Deger("SELECT COUNT(*) FROM STOK_STOK_BIRIM_FIYAT WHERE FIYAT=0 AND STOK_FIYAT_AD=" + yeni));

                // Kopyala, dolu fiyatların da üzerine yazarak: PERAKENDE fiyatları gelir.
                ((ComboBox)Ortam.Bul(m, "cmbKaynakFiyat")).SelectedValue = 1L;
                ((RadioButton)Ortam.Bul(m, "rbFiyatKopyala")).Checked = true;
                ((CheckBox)Ortam.Bul(m, "chkSadeceBosFiyat")).Checked = false;
                bt.PerformClick();
                // With chkSadeceBosFiyat cleared, the zero prices are replaced by list 1's 25.50
                // and 9.75.
                Assert.Equal(25.5m, Deger("SELECT FIYAT FROM STOK_STOK_BIRIM_FIYAT WHERE STOK_STOK_BIRIM=501 AND STOK_FIYAT_AD=" + yeni));
                Assert.Equal(9.75m, Deger("SELECT FIYAT FROM STOK_STOK_BIRIM_FIYAT WHERE STOK_STOK_BIRIM=502 AND STOK_FIYAT_AD=" + yeni));
                // The count staying at 2 shows that the copy updated the existing rows and added
                // none.
                Assert.Equal(2, Deger("SELECT COUNT(*) FROM STOK_STOK_BIRIM_FIYAT WHERE STOK_FIYAT_AD=" + yeni));
                // One completion message for each of the two runs.
                Assert.Equal(2, c.Gorulen.FindAll(t => t.Contains("İşlem Tamamlandı")).Count);

                // "Yeni Fiyat Oluştur"un adı boş bırakılırsa hedef seçilmemiş sayılır.
                hedef.SelectedValue = 900000000000000000L;
                // This time no name is given for the new list, so the click only shows the
                // warning.
                bt.PerformClick();
                Assert.Contains("Hedef Fiyat Seçmelisiniz", c.Gorulen.Last());
                // No price rows may have been written with list ID 0.
                Assert.Equal(0, Deger("SELECT COUNT(*) FROM STOK_STOK_BIRIM_FIYAT WHERE STOK_FIYAT_AD=0"));
            }
        }
    }
}
