using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using ErpKurulumArac.Arsiv;
using Xunit;

namespace ErpKurulumArac.Tests
{
    public class J30ArsivTest
    {
        [Fact]
        public void ArsivlenenTablolarDurumlariylaListelenirSatirlariSutunaGoreSuzulur()
        {
            using (NMain m = Ortam.Ac("J30"))
            {
                Ortam.Menu(m, "mnuArsiv");
                NArsiv arsiv = m.splitMain.Panel2.Controls.OfType<NArsiv>().Single();
                ListBox liste = (ListBox)Ortam.Bul(arsiv, "lstArsiv");
                DataGridView grid = (DataGridView)Ortam.Bul(arsiv, "grdArsiv");
                // Tohumda FIS_ARSIVLE açık, CARI_ARSIVLE kapalı tetikleyicidir.
                Assert.Equal(new[] { "CARI:(pasif)", "FIS" }, liste.Items.Cast<string>().OrderBy(x => x));

                liste.SelectedItem = "FIS";
                Assert.Equal(new long[] { 2601, 2602, 2603 }, grid.Rows.Cast<DataGridViewRow>().Select(r => (long)r.Cells["ID"].Value));

                // CARI sütununun başlığına tıklanır; NArsivFiltre'de 100 işaretlenip listelenir.
                using (new Ortam.Cevaplayici(f =>
                {
                    CheckedListBox degerler = Ortam.Bul<CheckedListBox>(f);
                    degerler.SetItemChecked(degerler.Items.IndexOf("100"), true);
                    ((Button)Ortam.Bul(f, "btKapat")).PerformClick();
                }))
                    typeof(DataGridView).GetMethod("OnColumnHeaderMouseClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(grid,
                        new object[] { new DataGridViewCellMouseEventArgs(grid.Columns["CARI"].Index, -1, 0, 0, new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0)) });
                Assert.Equal(new long[] { 2601, 2603 }, grid.Rows.Cast<DataGridViewRow>().Select(r => (long)r.Cells["ID"].Value));

                // Panel2'yi temizleyen bir sonraki iş arşiv formunu kapatır.
                Ortam.Menu(m, "mnuResimler");
                Assert.True(arsiv.IsDisposed);
                Assert.Null(Utility.Arsivler);
            }
        }
    }
}
