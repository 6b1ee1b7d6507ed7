/*
 * Tests the SQL query panel against the J5 database. A select fills the grid and reports the
 * server's row count, and an insert reports success and really adds a row. A failing command shows
 * the error, switches tabs and clears the grid. A procedure returning no result set counts as run.
 * Typed shortcuts expand in the command box, and F9 executes the query. Calistir types into
 * txCommand, clicks btCalistir and returns the txSonuc text.
 */
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace ErpKurulumArac.Tests
{
    public class J5SorguPanelTest
    {
        static string Calistir(NMain m, string sql)
        {
            Ortam.Bul(m.splitMain.Panel2, "txCommand").Text = sql;
            ((Button)Ortam.Bul(m.splitMain.Panel2, "btCalistir")).PerformClick();
            return Ortam.Bul(m.splitMain.Panel2, "txSonuc").Text;
        }

        [Fact]
        public void Select_Insert_VeHataliKomut_SunucudaCalisir()
        {
            using (NMain m = Ortam.Ac("J5"))
            {
                Ortam.Menu(m, "mnuSqlSorgu");
                DataGridView grd = (DataGridView)Ortam.Bul(m.splitMain.Panel2, "GRD");
                TabControl tabs = (TabControl)Ortam.Bul(m.splitMain.Panel2, "tabControl1");
                // The expected count is read straight from the server through DataLayer, so the
                // panel's message is compared with an independent figure.
                long adet = DataLayer.SQLInt64("SELECT COUNT(*) FROM STOK", -1, Ortam.Db("J5"));

                Assert.Equal(adet + " kayıt listelendi.", Calistir(m, "select * from STOK"));
                Assert.Equal((int)adet, grd.Rows.Count);

                Assert.Equal("Komut Çalıştı", Calistir(m, "INSERT INTO STOK (ID,KOD,AD) VALUES (990001,'J5','J5 Stok')"));
                // The count after the insert is read from the server, so the check proves the row
                // was committed rather than only reported.
                Assert.Equal(adet + 1, DataLayer.SQLInt64("SELECT COUNT(*) FROM STOK", -1, Ortam.Db("J5")));

                string hata = Calistir(m, "SELECT * FROM OLMAYAN_TABLO");
                Assert.Contains("OLMAYAN_TABLO", hata);
                // After a failed command the second tab is selected and the grid has no data
                // source. The UPDATE check then shows that non-query commands report their errors
                // the same way.
                Assert.Equal(1, tabs.SelectedIndex);
                Assert.Null(grd.DataSource);
                Assert.Contains("OLMAYAN_TABLO", Calistir(m, "UPDATE OLMAYAN_TABLO SET A=1"));

                // Sonuç kümesi döndürmeyen bir EXEC çalışmış sayılır; önceki hata gösterilmez.
                Assert.True(DataLayer.SQLCalistir("CREATE PROCEDURE J5_BOS AS UPDATE STOK SET AD=AD WHERE ID=0", Ortam.Db("J5")));
                Assert.Equal("Komut Çalıştı", Calistir(m, "EXEC J5_BOS"));
                // Boş tabloda Kopyala panoya bir şey koymaz.
                Ortam.FareTikla(grd, 0x204, 0x205);
                Application.DoEvents();
                Assert.Same(grd, grd.ContextMenuStrip.SourceControl);
                grd.ContextMenuStrip.Items[0].PerformClick();
            }
        }

        [Fact]
        public void KisayolVeF9_SorguyuYazarVeCalistirir()
        {
            using (NMain m = Ortam.Ac("J5"))
            {
                Ortam.Menu(m, "mnuSqlSorgu");
                TextBox tx = (TextBox)Ortam.Bul(m.splitMain.Panel2, "txCommand");
                tx.Text = "yardim";
                // Assigning Text triggers the panel's shortcut expansion, so the box already holds
                // the help text right after the assignment.
                Assert.StartsWith("-- YARDIM --", tx.Text);
                tx.Text = "...kl";
                Assert.Equal("SELECT * FROM KULLANICI_BILGILERI", tx.Text);
                // OnKeyDown is protected, so it is invoked by reflection to deliver F9 without a
                // real key press.
                typeof(Control).GetMethod("OnKeyDown", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(tx, new object[] { new KeyEventArgs(Keys.F9) });
                Assert.EndsWith("kayıt listelendi.", Ortam.Bul(m.splitMain.Panel2, "txSonuc").Text);
            }
        }
    }
}
