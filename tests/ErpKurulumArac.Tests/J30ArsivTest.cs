/*
 * Adds a decimal and a float column to FIS_ARSIV, opens the archive panel and checks which archive
 * tables are listed with their state. It then filters the FIS rows by clicking column headers and
 * ticking values in the filter window under Turkish culture. Finally a different menu item
 * replaces the panel content, after which the archive form and Utility.Arsivler must be gone.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Threading;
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
                // Row 2602 gets TUTAR 7 and a null FIS_TARIHI, and 2601 gets ORAN 3. All other
                // values are 12.5 and 1.25, so each filter keeps a known subset.
                Assert.True(DataLayer.SQLCalistir("ALTER TABLE FIS_ARSIV ADD TUTAR DECIMAL(18,8) ALTER TABLE FIS_ARSIV ADD ORAN FLOAT UPDATE FIS_ARSIV SET TUTAR=CASE ID WHEN 2602 THEN 7 ELSE 12.5 END, ORAN=CASE ID WHEN 2601 THEN 3 ELSE 1.25 END, FIS_TARIHI=CASE ID WHEN 2602 THEN NULL ELSE FIS_TARIHI END", Ortam.Db("J30")));
                Ortam.Menu(m, "mnuArsiv");
                // Single fails unless exactly one NArsiv is in Panel2.
                NArsiv arsiv = m.splitMain.Panel2.Controls.OfType<NArsiv>().Single();
                ListBox liste = (ListBox)Ortam.Bul(arsiv, "lstArsiv");
                DataGridView grid = (DataGridView)Ortam.Bul(arsiv, "grdArsiv");
                // Tohumda FIS_ARSIVLE açık, CARI_ARSIVLE kapalı tetikleyicidir.
                Assert.Equal(new[] { "CARI:(pasif)", "FIS" }, liste.Items.Cast<string>().OrderBy(x => x));

                // Selecting FIS loads its three archived rows into the grid.
                liste.SelectedItem = "FIS";
                Assert.Equal(new long[] { 2601, 2602, 2603 }, grid.Rows.Cast<DataGridViewRow>().Select(r => (long)r.Cells["ID"].Value));

                // Türkçe kültürde TUTAR (DECIMAL) ve ORAN (FLOAT) başlıklarına tıklanır; NArsivFiltre'de 12,5 ve 1,25 işaretlenip listelenir.
                void Suz(string sutun, params string[] secilen)
                {
                    // The culture is tr-TR only during the click, which gives comma decimal
                    // separators. The finally block restores the previous culture even when the
                    // click throws.
                    CultureInfo kultur = Thread.CurrentThread.CurrentCulture;
                    Thread.CurrentThread.CurrentCulture = new CultureInfo("tr-TR");
                    try
                    {
                        // OnColumnHeaderMouseClick is protected, so the header click is raised
                        // through reflection. Row index -1 marks the header.
                        using (new Ortam.Cevaplayici(f =>
                        {
                            CheckedListBox degerler = Ortam.Bul<CheckedListBox>(f);
                            // IndexOf returns -1 for a text the list does not show, and
                            // SetItemChecked rejects -1, so a formatting mismatch fails the test
                            // here.
                            foreach (string deger in secilen)
                                degerler.SetItemChecked(degerler.Items.IndexOf(deger), true);
                            ((Button)Ortam.Bul(f, "btKapat")).PerformClick();
                        }))
                            typeof(DataGridView).GetMethod("OnColumnHeaderMouseClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(grid,
                                new object[] { new DataGridViewCellMouseEventArgs(grid.Columns[sutun].Index, -1, 0, 0, new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0)) });
                    }
                    finally { Thread.CurrentThread.CurrentCulture = kultur; }
                }
                // DECIMAL(18,8) is shown with eight decimals, so 12.5 appears as 12,50000000.
                Suz("TUTAR", "12,50000000");
                Assert.Equal(new long[] { 2601, 2603 }, grid.Rows.Cast<DataGridViewRow>().Select(r => (long)r.Cells["ID"].Value));
                Suz("ORAN", "1,25");
                // 2602 is back although the TUTAR filter had dropped it, so this ORAN result is
                // not limited to the rows the earlier filter left.
                Assert.Equal(new long[] { 2602, 2603 }, grid.Rows.Cast<DataGridViewRow>().Select(r => (long)r.Cells["ID"].Value));
                // Boş tarih (null hücre) bir tarihle birlikte işaretlenebilir.
                Suz("FIS_TARIHI", "", new DateTime(2023, 1, 5, 10, 0, 0).ToString(new CultureInfo("tr-TR")));
                // The empty entry stands for the null cell, and the date text is built with the
                // same tr-TR culture as the list. Only 2601 remains.
                Assert.Equal(new long[] { 2601 }, grid.Rows.Cast<DataGridViewRow>().Select(r => (long)r.Cells["ID"].Value));

                // Panel2'yi temizleyen bir sonraki iş arşiv formunu kapatır.
                Ortam.Menu(m, "mnuResimler");
                Assert.True(arsiv.IsDisposed);
                Assert.Null(Utility.Arsivler);
            }
        }
    }
}
