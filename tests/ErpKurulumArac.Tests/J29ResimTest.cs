/*
 * Exercises the image panel end to end on the J29 database. Images are imported from a barcode
 * folder and a stock code folder, then listed, searched, shown, rotated, deleted, exported by
 * barcode and stepped back with Önceki. Temporary folders under the system temp path hold the
 * source files. The panel's grid and picture box are fetched once and reused, and each button
 * press runs inside its own Cevaplayici so that folder pickers and confirmations are answered.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace ErpKurulumArac.Tests
{
    public class J29ResimTest
    {
        [Fact]
        public void ResimlerBarkodVeStokKodundanAlinirListelenirBulunurDondurulurSilinirVeBarkodlaVerilir()
        {
            using (NMain m = Ortam.Ac("J29"))
            {
                DatabaseInfo db = Ortam.Db("J29");
                // Stock 2901 has a default unit with barcode 2900000000011, which matches the JPEG
                // file name. Stock 2902 has no barcode and is matched by its code J29-2.
                Assert.True(DataLayer.SQLCalistir(@"INSERT INTO STOK (ID, KOD, AD) VALUES (2901, 'J29-1', N'Resimli 1'), (2902, 'J29-2', N'Resimli 2')
INSERT INTO STOK_STOK_BIRIM (ID, STOK, VARSAYILAN) VALUES (2911, 2901, 1)
INSERT INTO STOK_BARKOD (ID, STOK_STOK_BIRIM, BARKOD) VALUES (2921, 2911, '2900000000011')", db));
                // The folder name includes the environment's port.
                string kok = Path.Combine(Path.GetTempPath(), "j29-" + Ortam.Port), barkod = Path.Combine(kok, "barkod"), stokKod = Path.Combine(kok, "stokkod"), disari = Path.Combine(kok, "disari");
                foreach (string k in new[] { barkod, stokKod, disari })
                    Directory.CreateDirectory(k);
                // Sizes 40 × 20 and 30 × 20 make each stock's image recognisable by its dimensions
                // in the later asserts.
                using (Bitmap b = new Bitmap(40, 20))
                    b.Save(Path.Combine(barkod, "2900000000011.jpg"), ImageFormat.Jpeg);
                using (Bitmap b = new Bitmap(30, 20))
                    b.Save(Path.Combine(stokKod, "J29-2.png"), ImageFormat.Png);

                Ortam.Menu(m, "mnuResimler");
                Control panel = m.splitMain.Panel2;
                DataGridView grid = (DataGridView)Ortam.Bul(panel, "gridResim");
                PictureBox resim = (PictureBox)Ortam.Bul(panel, "pBox");
                // Wraps one button click in a Cevaplayici built from the given dialog steps. The
                // Cevaplayici is disposed as soon as the click returns.
                void Tikla(string ad, params Action<Form>[] adimlar)
                {
                    using (new Ortam.Cevaplayici(adimlar))
                        ((Button)Ortam.Bul(panel, ad)).PerformClick();
                }
                // Resme tıklamak görüntüyü kapatır.
                void Kapat() => typeof(Control).GetMethod("OnMouseClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(resim, new object[] { new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0) });
                // Klasör seçilir, "1 nolu resimler silinecek" onayı Evet'le geçer; aktarılan dosyalar Aktarilan'a taşınır.
                Tikla("btnBarkodtanResimAl", Ortam.KlasorSec(barkod));
                Tikla("btnStokKodtanResimAl", Ortam.KlasorSec(stokKod));
                // Both source files must have been moved into an Aktarilan subfolder of their own
                // folder.
                Assert.True(File.Exists(Path.Combine(barkod, "Aktarilan", "2900000000011.jpg")) && File.Exists(Path.Combine(stokKod, "Aktarilan", "J29-2.png")));
                Tikla("btnListele");
                // IDs are sorted before the comparison, so grid order does not matter.
                Assert.Equal(new long[] { 2901, 2902 }, grid.Rows.Cast<DataGridViewRow>().Select(r => (long)r.Cells["ID"].Value).OrderBy(x => x));

                Ortam.Bul(panel, "txBul").Text = "2902";
                Tikla("btnBul");
                // Searching for the text 2902 must leave exactly that row selected.
                Assert.Equal(new long[] { 2902 }, grid.SelectedRows.Cast<DataGridViewRow>().Select(r => (long)r.Cells["ID"].Value));
                // Bulunan satır geçerli satırdır: Resim Göster onun resmini açar.
                Tikla("btnResimGoster");
                // 30 × 20 is the stock code image, so it belongs to 2902.
                Assert.Equal(new Size(30, 20), resim.Image.Size);
                Kapat();
                Tikla("btnResimSil");
                // Deleting 2902's image also removes its row, leaving 2901.
                Assert.Equal(new long[] { 2901 }, grid.Rows.Cast<DataGridViewRow>().Select(r => (long)r.Cells["ID"].Value));

                grid.CurrentCell = grid.Rows[0].Cells[0];
                Tikla("btnResimGoster");
                Assert.True(resim.Visible);
                Assert.Equal(new Size(40, 20), resim.Image.Size);
                resim.Refresh();
                Tikla("btnResimDondur");
                // Rotation swaps width and height, turning 40 × 20 into 20 × 40. The rotated image
                // is also written back to the RESIM table, checked by decoding the stored bytes.
                Assert.Equal(new Size(20, 40), resim.Image.Size);
                using (MemoryStream ms = new MemoryStream((byte[])DataLayer.GetDict(db, "SELECT RESIM FROM RESIM WHERE ID=2901")["RESIM"]))
                using (Image kayitli = Image.FromStream(ms))
                    Assert.Equal(new Size(20, 40), kayitli.Size);

                // Dosya adı seçilen klasörde barkod + uzantıdır.
                Tikla("btnBarkodtanResimVer", Ortam.KlasorSec(disari));
                // The exported file carries the rotated size.
                using (Image verilen = new Bitmap(Path.Combine(disari, "2900000000011.jpg")))
                    Assert.Equal(new Size(20, 40), verilen.Size);
                // With one image exported, the progress bar's maximum is 1.
                Assert.Equal(1, m.tsProgress.Maximum);

                // Önceki'yle geri gelinen resmin satırı tek seçili satırdır: Sil yalnız onu siler.
                Kapat();
                // Moving J29-2.png back out of Aktarilan lets it be imported again, so the list
                // holds two rows again.
                File.Move(Path.Combine(stokKod, "Aktarilan", "J29-2.png"), Path.Combine(stokKod, "J29-2.png"));
                Tikla("btnStokKodtanResimAl", Ortam.KlasorSec(stokKod));
                Tikla("btnListele");
                long[] sira = grid.Rows.Cast<DataGridViewRow>().Select(r => (long)r.Cells["ID"].Value).ToArray();
                // The second row is shown, and Önceki steps to the other image. Deleting then
                // removes that row, leaving only sira[1].
                grid.CurrentCell = grid.Rows[1].Cells["ID"];
                Tikla("btnResimGoster");
                Tikla("btnResimOnceki");
                Kapat();
                Tikla("btnResimSil");
                Assert.Equal(new[] { sira[1] }, grid.Rows.Cast<DataGridViewRow>().Select(r => (long)r.Cells["ID"].Value));
                Directory.Delete(kok, true);
            }
        }
    }
}
