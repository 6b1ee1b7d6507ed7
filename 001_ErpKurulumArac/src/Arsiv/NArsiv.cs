/*
 * Lists archived tables on the left and, when one is picked, loads its _ARSIV table into a
 * read-only grid through DataLayer.TabloDoldur. The status label tslFiltre does two jobs: its Text
 * shows the table name and row count or the load error, and its Tag is how NArsivFiltre hands back
 * a row filter. Clicking a column header opens that dialog for the clicked column and applies any
 * filter it left in Tag to the grid's DataView.
 */
using System;
using System.Data;
using System.Windows.Forms;

namespace ErpKurulumArac.Arsiv
{
    /// <summary>
    /// Arşivlenen tabloları (Utility.Arsivler.ArsivList) aktif / pasif durumlarıyla listeler,
    /// seçilen tablonun arşiv satırlarını gösterir; sütun başlığına tıklanınca NArsivFiltre ile
    /// süzer.
    /// </summary>
    public class NArsiv : Form
    {
        DatabaseInfo DBI;
        ListBox lstArsiv = new ListBox() { Name = "lstArsiv", Dock = DockStyle.Left, Width = 220 };
        DataGridView grdArsiv = new DataGridView() { Name = "grdArsiv", Dock = DockStyle.Fill, ReadOnly = true, AllowUserToAddRows = false };
        StatusStrip statusStrip = new StatusStrip();
        ToolStripStatusLabel tslFiltre = new ToolStripStatusLabel() { Name = "tslFiltre" };

        public NArsiv(DatabaseInfo dbi)
        {
            DBI = dbi;
            Text = "Arşiv";
            statusStrip.Items.Add(tslFiltre);
            Controls.Add(grdArsiv);
            Controls.Add(lstArsiv);
            Controls.Add(statusStrip);
            // When Utility.Arsivler or its ArsivList is null, the list is left empty.
            if (Utility.Arsivler != null && Utility.Arsivler.ArsivList != null)
                lstArsiv.Items.AddRange(Utility.Arsivler.ArsivList.ToArray());
            lstArsiv.SelectedIndexChanged += arsivSecildi;
            grdArsiv.ColumnHeaderMouseClick += sutunFiltre;
        }

        /// <summary>
        /// "STOK:(pasif)" gibi bir satırdan tablo adını alır ve arşiv tablosunu (STOK_ARSIV) okur.
        /// </summary>
        void arsivSecildi(object sender, EventArgs e)
        {
            if (lstArsiv.SelectedItem == null)
                return;
            // Only the text before the first colon is kept: "STOK:(pasif)" gives "STOK", and a
            // name with no colon is used whole.
            string tablo = lstArsiv.SelectedItem.ToString().Split(':')[0];
            DataTable tbl = new DataTable(tablo);
            // Closing brackets are doubled to fit inside the bracketed identifier; STOK is read
            // from [STOK_ARSIV].
            if (!DataLayer.TabloDoldur(ref tbl, "SELECT * FROM [" + tablo.Replace("]", "]]") + "_ARSIV]", DBI))
                tslFiltre.Text = DataLayer.HataMesaj.Message;
            else
                tslFiltre.Text = tablo + " (" + tbl.Rows.Count.ToString() + ")";
            tslFiltre.Tag = null;
            // After a failed load the grid still gets the empty table's view, so the previous rows
            // disappear.
            grdArsiv.DataSource = tbl.DefaultView;
        }

        void sutunFiltre(object sender, DataGridViewCellMouseEventArgs e)
        {
            DataView dv = grdArsiv.DataSource as DataView;
            if (dv == null)
                return;
            // Tag is reset before the dialog so only a filter set during this dialog is applied;
            // if Tag stays null, the current RowFilter is kept.
            tslFiltre.Tag = null;
            // tslFiltre is passed by reference so the dialog can put the filter text in its Tag.
            using (NArsivFiltre f = new NArsivFiltre(grdArsiv.Columns[e.ColumnIndex], ref tslFiltre))
            {
                f.ShowDialog(this);
            }
            if (tslFiltre.Tag != null)
                dv.RowFilter = tslFiltre.Tag.ToString();
        }
    }
}
