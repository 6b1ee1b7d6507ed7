/*
 * Picks the "Cari Bakiye" report on the mnuProblemliBarkod panel, checks its description label,
 * and exports it to a file. It then reads the file back as a DataSet to confirm that the report's
 * own ID of 51 was written.
 */
using System.Data;
using System.IO;
using System.Windows.Forms;
using Xunit;

namespace ErpKurulumArac.Tests
{
    public class J14ProblemliBarkodTest
    {
        [Fact]
        public void Panel_RaporlariListeler_SecilenRaporuDosyayaYazar()
        {
            using (NMain m = Ortam.Ac())
            {
                string dosya = Path.Combine(Ortam.VeriKlasoru, "j14.erpRapor");
                Ortam.Menu(m, "mnuProblemliBarkod");
                ComboBox cmb = (ComboBox)Ortam.Bul(m.splitMain.Panel2, "cmbRaporList");
                cmb.SelectedIndex = cmb.FindStringExact("Cari Bakiye");
                Assert.Equal("Carilerin bakiyeleri", Ortam.Bul(m.splitMain.Panel2, "lbBilgi").Text);
                using (var c = new Ortam.Cevaplayici(Ortam.Dosya(dosya), Ortam.Tamam))
                {
                    ((Button)Ortam.Bul(m.splitMain.Panel2, "btExport")).PerformClick();
                    Assert.Contains("Rapor Dosyası Oluştu", c.Gorulen[1]);
                }
                DataSet ds = new DataSet();
                ds.ReadXml(dosya);
                // The file keeps the source ID; only the import side assigns new ones.
                Assert.Equal("51", ds.Tables["RAPOR_LISTE"].Rows[0]["ID"].ToString());
            }
        }
    }
}
