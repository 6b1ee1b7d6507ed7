using System.IO;
using System.Windows.Forms;
using Xunit;

namespace ErpKurulumArac.Tests
{
    public class J4YeniDataTest
    {
        /// <summary>NYeniData'da adı yazıp Oluştur'a basar; pencere açık kalırsa kapatır.</summary>
        static System.Action<Form> Olustur(string ad, string[] durum)
        {
            // durum is a one-element array so the dialog callback can hand the status text back to
            // the test.
            return f =>
            {
                Ortam.Bul(f, "txtDataAd").Text = ad;
                ((Button)Ortam.Bul(f, "btnYeniData")).PerformClick();
                durum[0] = Ortam.Bul(f, "lbDurum").Text;
                // The form may already have closed after the click, so Close is called only while
                // it is still visible.
                if (f.Visible)
                    f.Close();
            };
        }

        [Fact]
        public void YeniData_ModelDosyalardanVeritabaniEklerVeListeler()
        {
            // Model dosya: tohumdan kurulmuş bir katalog ve işaret satırı; stand-in SQLite mdf'yi kopyalar.
            Ortam.Hazirla();
            // Marker row 29 is put in the model so a database created from it can be recognised
            // later.
            DataLayer.SQLCalistir("INSERT INTO STOK_GRUP (ID, AD) VALUES (29, N'MODEL')", Ortam.Db("J4MODEL"));
            string bos = Path.Combine(Ortam.Klasor, "data", "bos"), ad = "YENI" + Ortam.Port;
            Directory.CreateDirectory(bos);
            File.Copy(Path.Combine(Ortam.VeriKlasoru, "J4MODEL.db"), Path.Combine(bos, "ERP12.mdf"), true);
            // An empty log file is placed next to the model data file.
            File.WriteAllText(Path.Combine(bos, "ERP12_0.ldf"), "");
            string[] durum = new string[1];
            using (NMain m = Ortam.Ac())
            {
                m.lstDatabase.SelectedIndex = 1;
                // A blank name is refused: the list keeps 2 entries and the active database does
                // not change.
                using (new Ortam.Cevaplayici(Olustur(" ", durum)))
                    Ortam.Menu(m, "mnuYeniData");
                Assert.Equal("Yeni Veritabanı Adı Giriniz\r\n", durum[0]);
                Assert.Equal(2, m.lstDatabase.Items.Count);
                Assert.Same(m.lstDatabase.SelectedItem, DataLayer.AktifDB);

                // The name is typed in lower case, yet the new entry's Text and DataCatalog hold
                // the upper-case name.
                using (new Ortam.Cevaplayici(Olustur(ad.ToLower(), durum)))
                    Ortam.Menu(m, "mnuYeniData");
                Assert.EndsWith(ad + " Veritabanı Eklendi...!", durum[0]);
                DatabaseInfo yeni = (DatabaseInfo)m.lstDatabase.SelectedItem;
                Assert.Equal(new[] { ad, ad, "127.0.0.1," + Ortam.Port }, new[] { yeni.Text, yeni.DataCatalog, yeni.Host });
                Assert.Same(yeni, DataLayer.AktifDB);
                Assert.Equal("MODEL", DataLayer.SQLString("SELECT AD FROM STOK_GRUP WHERE ID=29", null, yeni));

                // Sunucuda zaten olan bir adla eklenemez; kopyalanan model dosyaları silinir, ad yeniden denenebilir.
                string olan = Path.Combine(Ortam.Klasor, "Data", "J4MODEL");
                // The folder is removed first, so the assert below proves that the failed attempt
                // deleted its own copy.
                if (Directory.Exists(olan))
                    Directory.Delete(olan, true);
                using (new Ortam.Cevaplayici(Olustur("J4MODEL", durum)))
                    Ortam.Menu(m, "mnuYeniData");
                Assert.Contains("Veritabanı Eklenemedi", durum[0]);
                Assert.False(File.Exists(Path.Combine(olan, "ERP12.mdf")));
            }
            // Removes the folders created by the successful and the failed attempts.
            Directory.Delete(Path.Combine(Ortam.Klasor, "Data", ad), true);
            Directory.Delete(Path.Combine(Ortam.Klasor, "Data", "J4MODEL"), true);
        }
    }
}
