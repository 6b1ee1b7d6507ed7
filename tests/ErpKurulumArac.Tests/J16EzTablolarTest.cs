/*
 * Changes STOK_BEDEN in the ERP12_MERKEZ database, then ticks only STOK_BEDEN and STOK_DROP in the
 * table grid and runs the transfer. The status, row count and transfer count of each grid row are
 * read through a local helper that joins the formatted cell values with "|".
 */
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace ErpKurulumArac.Tests
{
    public class J16EzTablolarTest
    {
        [Fact]
        public void IsaretlenenTablolarSiraylaAlinirSatirdaDurumGorunur()
        {
            using (NMain m = Ortam.Ac())
            {
                DatabaseInfo sube = Ortam.Db("ERP12"), merkez = Ortam.Db("ERP12_MERKEZ");
                // The added size is also registered in the merkez SEQUNCES table with KOD_PC 0.
                Assert.True(DataLayer.SQLCalistir("UPDATE STOK_BEDEN SET AD=N'M-ORTA' WHERE ID=15041 INSERT INTO STOK_BEDEN (ID, AD) VALUES (15042, N'L') INSERT INTO SEQUNCES (ID, TABLO, KOD_PC) VALUES (15042, 'STOK_BEDEN', 0)", merkez));
                Ortam.Menu(m, "mnuEzTablolar");
                DataGridView grd = (DataGridView)Ortam.Bul(m, "grdTablo");
                // Sunucunun tabloları listelenir; yalnız STOK_BEDEN ve (boş) STOK_DROP işaretlenir.
                Assert.Contains("STOK_RENK", grd.Rows.Cast<DataGridViewRow>().Select(r => r.Cells["TableName"].Value));
                foreach (DataGridViewRow r in grd.Rows)
                    r.Cells["Select"].Value = new[] { "STOK_BEDEN", "STOK_DROP" }.Contains(r.Cells["TableName"].Value);
                ((Button)Ortam.Bul(m, "btAktar")).PerformClick();
                // DoEvents lets the grid status updates posted during the transfer be processed
                // before the cells are read.
                Application.DoEvents();
                string Durum(string tablo) => string.Join("|", new[] { "Status", "RowCount", "Transfer" }.Select(k =>
                    grd.Rows.Cast<DataGridViewRow>().Single(r => (string)r.Cells["TableName"].Value == tablo).Cells[k].FormattedValue));
                // "Okundu|3|3": STOK_BEDEN was read, and 3 rows were counted and 3 transferred.
                // These are the existing S and M-ORTA plus the new L.
                Assert.Equal("Okundu|3|3", Durum("STOK_BEDEN"));
                Assert.Equal("Kayıt Yok|0|0", Durum("STOK_DROP"));
                // Unticked tables keep an empty status and zero counts.
                Assert.Equal("|0|0", Durum("STOK_RENK"));
                Assert.Equal(new[] { "S", "M-ORTA", "L" }, DataLayer.stringList("SELECT AD FROM STOK_BEDEN ORDER BY ID", sube));
            }
        }
    }
}
