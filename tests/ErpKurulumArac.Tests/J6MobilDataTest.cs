/*
 * Builds a small SQLite file holding a STOK table, then drives the mobile data window. Opening the
 * file lists its objects and column details. A bad query shows SQLite's error, and a good one
 * fills the grid. The query is saved under a name. Select-all plus copy puts tab-separated rows on
 * the clipboard, and Excel export writes Sayfa1. A second window then reads the saved query back
 * from mobilSorgu.Json.
 */
using System.Data;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using OfficeOpenXml;
using Xunit;

namespace ErpKurulumArac.Tests
{
    public class J6MobilDataTest
    {
        /// <summary>
        /// Clicks the named button and pumps pending messages, so the handler's UI updates are
        /// visible to the next assertion.
        /// </summary>
        static void Tikla(Form f, string ad)
        {
            ((Button)Ortam.Bul(f, ad)).PerformClick();
            Application.DoEvents();
        }

        [Fact]
        public void MobilData_SqliteDosyasiniAcarSorgularKaydederVeExceleAktarir()
        {
            string klasor = Path.Combine(Path.GetTempPath(), "j6-" + Path.GetRandomFileName());
            Directory.CreateDirectory(klasor);
            string db = Path.Combine(klasor, "mobil.db"), xlsx = Path.Combine(klasor, "stok.xlsx");
            using (SQLiteConnection cn = new SQLiteConnection("URI=file:" + db + ";Version=3;"))
            {
                cn.Open();
                new SQLiteCommand("CREATE TABLE STOK (ID INTEGER, KOD TEXT, AD TEXT); INSERT INTO STOK VALUES (1,'S1','Şeker'),(2,'S2','Çay')", cn).ExecuteNonQuery();
            }
            // Removing the saved-query file makes the second window's list contain only the query
            // saved in this test.
            File.Delete(Path.Combine(Ortam.Klasor, "mobilSorgu.Json"));
            using (NMain m = Ortam.Ac())
            {
                Ortam.Menu(m, "mnuMobilData");
                // Single fails if the menu opened no window or if an earlier NMobilData was left
                // open.
                using (NMobilData f = Application.OpenForms.OfType<NMobilData>().Single())
                {
                    // The file dialog opens during the click, so the responder has to exist before
                    // Tikla runs.
                    using (new Ortam.Cevaplayici(Ortam.Dosya(db)))
                        Tikla(f, "btnDbFileSelect");
                    ListBox obje = (ListBox)Ortam.Bul(f, "dbObje");
                    Assert.Equal("STOK", ((DataRowView)obje.SelectedItem)["name"]);
                    // Entries keep the space that follows each comma in the CREATE TABLE column
                    // list, so every entry after the first starts with a space.
                    Assert.Equal(new[] { "ID INTEGER", " KOD TEXT", " AD TEXT" }, ((ListBox)Ortam.Bul(f, "dbObjeDetail")).Items.Cast<string>());

                    Ortam.Bul(f, "txSorgu").Text = "SELECT KOD, AD FROM YOK";
                    Tikla(f, "btnRun");
                    Assert.Contains("no such table", Ortam.Bul(f, "txSonuc").Text);
                    DataGridView grd = (DataGridView)Ortam.Bul(f, "GRD");
                    // Boş tabloda Kopyala panoya bir şey koymaz.
                    grd.ContextMenuStrip.Items["menuKopyala"].PerformClick();

                    Ortam.Bul(f, "txSorgu").Text = "SELECT KOD, AD FROM STOK ORDER BY ID";
                    Tikla(f, "btnRun");
                    Assert.Equal("2 kayıt Listelendi", Ortam.Bul(f, "txSonuc").Text);
                    // Rows[1] is Çay because the query orders by ID, and ID 2 comes second.
                    Assert.Equal("Çay", grd.Rows[1].Cells["AD"].Value);

                    // The save button asks for a name in an input box; Gir types Stoklar and
                    // confirms.
                    using (new Ortam.Cevaplayici(Ortam.Gir("Stoklar")))
                        Tikla(f, "btnKaydet");

                    grd.ContextMenuStrip.Items["menuTumunuSec"].PerformClick();
                    grd.ContextMenuStrip.Items["menuKopyala"].PerformClick();
                    Assert.Contains("S1\tŞeker", Clipboard.GetText());

                    // The responder is kept in a variable so its texts can be read after disposal.
                    // The save dialog receives the xlsx path, then the completion message is
                    // confirmed.
                    Ortam.Cevaplayici c = new Ortam.Cevaplayici(Ortam.Dosya(xlsx), Ortam.Tamam);
                    using (c)
                        grd.ContextMenuStrip.Items["menuExcel"].PerformClick();
                    Assert.Contains("Excel Aktarımı Tamamlandı.", c.Gorulen.Last());
                }
                using (ExcelPackage p = new ExcelPackage(new FileInfo(xlsx)))
                {
                    var s = p.Workbook.Worksheets["Sayfa1"];
                    // Row 1 holds the headers, so the second data row, S2 and Çay, lands in row 3.
                    Assert.Equal(new object[] { "KOD", "AD", "S2", "Çay" }, new[] { s.Cells["A1"].Value, s.Cells["B1"].Value, s.Cells["A3"].Value, s.Cells["B3"].Value });
                }

                // Kaydedilen sorgu mobilSorgu.Json'dan yeni pencerenin listesine gelir.
                Ortam.Menu(m, "mnuMobilData");
                using (NMobilData f = Application.OpenForms.OfType<NMobilData>().Single())
                {
                    ComboBox cmb = (ComboBox)Ortam.Bul(f, "cmbSorgu");
                    Assert.Equal("Stoklar", cmb.Items.Cast<object>().Single().ToString());
                    // Selecting the saved entry copies its SQL back into txSorgu.
                    cmb.SelectedIndex = 0;
                    Assert.Equal("SELECT KOD, AD FROM STOK ORDER BY ID", Ortam.Bul(f, "txSorgu").Text);
                }
            }
        }
    }
}
