/*
 * Lists the tables that carry a trigger whose name ends in ARSIVLE and hosts an NArsiv form inside
 * a splitter panel. PanelOpen reloads that list on every call but builds and embeds the form only
 * when none is held. PanelClose closes and disposes the form and clears the field, so the next
 * PanelOpen builds a new one.
 */
using System.Collections.Generic;
using System.Windows.Forms;

namespace ErpKurulumArac.Arsiv
{
    public class ArsivYonet
    {
        NArsiv nArsiv;
        public List<string> ArsivList { get; set; }
        public DatabaseInfo DBI = new DatabaseInfo();
        public ArsivYonet()
        {
        }
        public void PanelOpen(SplitterPanel panel)
        {
            LoadArsivler();
            if (nArsiv == null)
            {
                nArsiv = new NArsiv(DBI);
                // A form must stop being top-level before WinForms lets it be added to another
                // control's Controls collection.
                nArsiv.TopLevel = false;
                nArsiv.AutoScroll = true;
                nArsiv.Dock = DockStyle.Fill;
                panel.Controls.Add(nArsiv);
                nArsiv.Show();
            }
        }

        internal void PanelClose()
        {
            nArsiv.Close();
            nArsiv.Dispose();
            nArsiv = null;
        }

        public void LoadArsivler()
        {
            if (ArsivList == null)
            {
                ArsivList = new List<string>();
            }
            ArsivList.Clear();
            // LIKE '%ARSIVLE' keeps triggers whose name ends in ARSIVLE. IIF adds ':(pasif)' for a
            // disabled trigger, so a disabled trigger on STOK yields 'STOK:(pasif)'.
            string cmd = "select b.name + IIF(t.is_disabled=1,':(pasif)','') from sys.triggers t inner join sys.tables b " +
                "on b.object_id=t.parent_id where t.name like '%ARSIVLE'";
            foreach (string item in DataLayer.stringList(cmd, DBI))
	        {
                ArsivList.Add(item);
	        }
        }
    }
}
