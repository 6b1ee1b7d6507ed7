/*
 * Builds an SQL editor inside a SplitContainer's Panel2 and runs the typed text against the
 * database in DBI. DBI should be set before SorguPanel, which copies it into the container's Tag,
 * and before each run, which reads the property at click time. The handlers keep no fields. They
 * walk from the clicked button up to Panel2, look up controls by the Name values given at
 * creation, then index the tab pages, so those names and the tab order are shared state. Text
 * starting with SELECT, EXEC or WITH can fill the result grid; other text only reports an outcome.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Data.OleDb;
using System.Data.SqlClient;
using System.Data.SQLite;
using System.Drawing;
using System.Globalization;
using System.IO.Compression;
using System.Linq;
using System.ServiceProcess;
using System.Windows.Forms;

namespace ErpKurulumArac
{
    public class SQLRunPanel
    {
        public DatabaseInfo DBI { get; set; }
        public void SorguPanel(ref SplitContainer SContainer)
        {
            SContainer.Tag = DBI;
            SorguCalistirObjeCreate(SContainer);

        }

        /// <summary>
        /// Names set here ("txCommand", "tabControl1") are what the button handlers search for. The
        /// handlers assume the results page comes first and the message page second, each holding
        /// one control.
        /// </summary>
        private void SorguCalistirObjeCreate(SplitContainer sContainer)
        {
            TextBox txtSQLCommand = new TextBox();
            TabControl tabControl1 = new TabControl();
            TabPage tabSonuc = new TabPage();
            TabPage tabBilgi = new TabPage();
            TextBox txtMesaj = new TextBox();
            DataGridView GRD = new DataGridView();

            Panel pnlUst = new Panel();
            Button btTemizle = new Button();
            Button btCalistir = new Button();
            Label label1 = new Label();

            // The add order matters: WinForms lays out docked controls from the end of the
            // Controls collection. So pnlUst takes the top edge first, the editor docks below it
            // and the tab control fills what is left.
            sContainer.Panel2.Controls.Add(tabControl1);
            sContainer.Panel2.Controls.Add(txtSQLCommand);
            sContainer.Panel2.Controls.Add(pnlUst);

            txtSQLCommand.Dock = DockStyle.Top;
            txtSQLCommand.Location = new Point(0, 36);
            txtSQLCommand.Multiline = true;
            txtSQLCommand.Name = "txCommand";
            txtSQLCommand.ScrollBars = ScrollBars.Both;
            txtSQLCommand.Size = new Size(668, 128);
            txtSQLCommand.TabIndex = 0;
            txtSQLCommand.TextChanged += textDegisti;
            txtSQLCommand.KeyDown += textTusBasildi;

            // 
            // tabControl1
            // 
            tabControl1.Controls.Add(tabSonuc);
            tabControl1.Controls.Add(tabBilgi);
            tabControl1.Dock = DockStyle.Fill;
            tabControl1.Location = new Point(0, 164);
            tabControl1.Name = "tabControl1";
            tabControl1.SelectedIndex = 0;
            tabControl1.Size = new Size(668, 230);
            tabControl1.TabIndex = 1;

            tabSonuc.Controls.Add(GRD);
            tabSonuc.Location = new Point(4, 22);
            tabSonuc.Name = "tabSonuc";
            tabSonuc.Padding = new Padding(3);
            tabSonuc.Size = new Size(660, 204);
            tabSonuc.TabIndex = 0;
            tabSonuc.Text = "İşlem Sonucu";
            tabSonuc.UseVisualStyleBackColor = true;
            // 
            // tabBilgi
            // 
            tabBilgi.Controls.Add(txtMesaj);
            tabBilgi.Location = new Point(4, 22);
            tabBilgi.Name = "tabBilgi";
            tabBilgi.Padding = new Padding(3);
            tabBilgi.Size = new Size(660, 204);
            tabBilgi.TabIndex = 1;
            tabBilgi.Text = "Bilgi";
            tabBilgi.UseVisualStyleBackColor = true;
            // 
            // txtMesaj
            // 
            txtMesaj.BackColor = Color.LightGray;
            txtMesaj.Dock = DockStyle.Fill;
            txtMesaj.Location = new Point(3, 3);
            txtMesaj.Multiline = true;
            txtMesaj.Name = "txSonuc";
            txtMesaj.ScrollBars = ScrollBars.Both;
            txtMesaj.Size = new Size(654, 198);
            txtMesaj.TabIndex = 1;

            ContextMenuStrip cmsGrd = new ContextMenuStrip();
            cmsGrd.Name = "menu";
            cmsGrd.Items.Add("Kopyala", null, gridKopyala);
            cmsGrd.Items.Add("Tümünü Seç", null, gridTumSec);

            GRD.AllowUserToAddRows = false;
            GRD.AllowUserToDeleteRows = false;
            GRD.AllowUserToOrderColumns = true;
            GRD.BackgroundColor = Color.WhiteSmoke;
            GRD.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            GRD.Dock = DockStyle.Fill;
            GRD.Location = new Point(3, 3);
            GRD.Name = "GRD";
            GRD.ReadOnly = true;
            GRD.Size = new Size(654, 198);
            GRD.TabIndex = 0;
            GRD.ContextMenuStrip = cmsGrd;
            // 
            // panel1
            // 
            pnlUst.Controls.Add(btTemizle);
            pnlUst.Controls.Add(btCalistir);
            pnlUst.Controls.Add(label1);
            pnlUst.Dock = DockStyle.Top;
            pnlUst.Location = new Point(0, 0);
            pnlUst.Name = "panel1";
            pnlUst.Padding = new Padding(4);
            pnlUst.Size = new Size(668, 36);
            pnlUst.TabIndex = 2;
            // 
            // label1
            // 
            label1.Dock = DockStyle.Left;
            label1.Font = new Font("Tahoma", 11.25F, FontStyle.Regular, GraphicsUnit.Point, 162);
            label1.ForeColor = Color.DimGray;
            label1.Location = new Point(4, 4);
            label1.Name = "label1";
            label1.Size = new Size(90, 28);
            label1.TabIndex = 3;
            label1.Text = "Sorgu Çalıştır";
            label1.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // btCalistir
            // 
            btCalistir.Dock = DockStyle.Right;
            btCalistir.Location = new Point(589, 4);
            btCalistir.Name = "btCalistir";
            btCalistir.Size = new Size(75, 28);
            btCalistir.TabIndex = 4;
            btCalistir.Text = "Çalıştır";
            btCalistir.UseVisualStyleBackColor = true;
            btCalistir.Click += sorguBaslat;

            // 
            // btTemizle
            // 
            btTemizle.Dock = DockStyle.Right;
            btTemizle.Location = new Point(514, 4);
            btTemizle.Name = "btTemizle";
            btTemizle.Size = new Size(75, 28);
            btTemizle.TabIndex = 5;
            btTemizle.Text = "Temizle";
            btTemizle.UseVisualStyleBackColor = true;
            btTemizle.Click += sorguTemizle;
            // The Run button is stored on the editor so textTusBasildi can pass it as sender.
            // sorguBaslat needs a sender whose Parent.Parent is Panel2 to find the other controls.
            txtSQLCommand.Tag = btCalistir;

            tabControl1.ResumeLayout(false);
            txtSQLCommand.ResumeLayout(false);
            pnlUst.ResumeLayout(false);

        }

        private void textTusBasildi(object sender, KeyEventArgs e)
        {
            TextBox txt = (TextBox)sender;
            if (e.KeyCode == Keys.F9 || (e.Control == true && e.KeyCode == Keys.Enter))
            {
                sorguBaslat((Button)txt.Tag, null);
            }
        }

        /// <summary>
        /// Expands shortcuts on each change. Text starting with "..." and containing KL, FIS or
        /// FINANS becomes a query template with the caret at its end. Upper-casing uses an English
        /// culture so a lowercase i becomes I; a Turkish culture would give İ and "...fis" would
        /// not match.
        /// </summary>
        private void textDegisti(object sender, EventArgs e)
        {
            var tb = (TextBox)sender;

            if (tb.Text.Length > 0)
            {
                if (tb.Text.StartsWith("..."))
                {
                    // The three checks read the current text in turn, and no template contains a
                    // later keyword, so at most one replacement happens. Setting Text raises this
                    // event again, but the template does not start with "...", so the nested call
                    // changes nothing. Example: "...fis" becomes "SELECT * FROM FIS WHERE ID=".
                    if (tb.Text.ToUpper(new CultureInfo("en")).Contains("KL"))
                    {
                        tb.Text = "SELECT * FROM KULLANICI_BILGILERI";
                    }
                    if (tb.Text.ToUpper(new CultureInfo("en")).Contains("FIS"))
                    {
                        tb.Text = "SELECT * FROM FIS WHERE ID=";
                    }
                    if (tb.Text.ToUpper(new CultureInfo("en")).Contains("FINANS"))
                    {
                        tb.Text = "SELECT * FROM FINANS WHERE ID=";
                    }
                    tb.SelectionStart = tb.Text.Length;
                    return;
                }

                // Only a text equal to YARDIM in any case triggers. Selecting the whole help text
                // lets the next keystroke replace it.
                if (tb.Text.ToUpper(new CultureInfo("en")) == "YARDIM")
                {
                    tb.Text = "-- YARDIM --\r\n" +
                            "...KL > Kullanıcı Bilgisi\r\n" +
                            "...FIS > SELECT  * FROM FIS\r\n" +
                            "...FINANS > SELECT * FROM FINANS\r\n";
                    tb.SelectionStart = 0;
                    tb.SelectionLength = tb.Text.Length;
                }
            }
        }

        private void gridTumSec(object sender, EventArgs e)
        {
            // SourceControl is the control the menu was opened on, here the grid, so no captured
            // reference is needed.
            var menu = (ContextMenuStrip)((ToolStripMenuItem)sender).GetCurrentParent();
            DataGridView grid = (DataGridView)menu.SourceControl;
            if (grid != null)
            {
                grid.SelectAll();
            }
        }

        private void gridKopyala(object sender, EventArgs e)
        {
            var menu = (ContextMenuStrip)((ToolStripMenuItem)sender).GetCurrentParent();
            DataGridView grid = (DataGridView)menu.SourceControl;
            if (grid != null)
            {
                // Header text is left out so only cell values are copied; the true flag keeps the
                // data on the clipboard after the application exits.
                grid.ClipboardCopyMode = DataGridViewClipboardCopyMode.EnableWithoutHeaderText;
                // An empty grid or no selection gives no content, and the clipboard is left as it is.
                DataObject icerik = grid.GetClipboardContent();
                if (icerik != null)
                    Clipboard.SetDataObject(icerik, true);
            }
        }

        /// <summary>
        /// Clears the editor, the message box and the grid binding. It relies on page 0 holding
        /// only the grid and page 1 only the message box.
        /// </summary>
        private void sorguTemizle(object sender, EventArgs e)
        {
            Button bt = (Button)sender;
            TextBox txCmd = Utility.nesneBul(bt.Parent.Parent, "txCommand") as TextBox;
            TabControl tabs = Utility.nesneBul(bt.Parent.Parent, "tabControl1") as TabControl;

            TabPage p1 = tabs.TabPages[0];
            TabPage p2 = tabs.TabPages[1];

            DataGridView gr = (DataGridView)p1.Controls[0];
            TextBox txMesaj = (TextBox)p2.Controls[0];

            gr.DataSource = null;
            txCmd.Text = "";
            txMesaj.Text = "";
        }
        /// <summary>
        /// Runs the editor text against this.DBI, not the container Tag. SELECT, EXEC or WITH go
        /// through DataLayer.TabloDoldur and can fill the grid; anything else goes through
        /// DataLayer.SQLCalistir and leaves the grid untouched.
        /// </summary>
        private void sorguBaslat(object sender, EventArgs e)
        {
            Button bt = (Button)sender;
            DatabaseInfo db = this.DBI;
            TextBox txCmd = Utility.nesneBul(bt.Parent.Parent, "txCommand") as TextBox;
            TabControl tabs = Utility.nesneBul(bt.Parent.Parent, "tabControl1") as TabControl;

            TabPage p1 = tabs.TabPages[0];
            TabPage p2 = tabs.TabPages[1];

            DataGridView gr = (DataGridView)p1.Controls[0];
            TextBox txMesaj = (TextBox)p2.Controls[0];

            CultureInfo c = new CultureInfo("en");

            // The text is trimmed and upper-cased first, so "  with x as (...) select ..." counts
            // as a query, while "UPDATE ..." fails all three tests. The single | evaluates every
            // test but gives the same result as ||.
            if (txCmd.Text.Trim().ToUpper(c).StartsWith("SELECT") |
                txCmd.Text.Trim().ToUpper(c).StartsWith("EXEC") |
                txCmd.Text.Trim().ToUpper(c).StartsWith("WITH"))
            {
                // The old binding is dropped first so a failed query leaves the grid empty rather
                // than showing stale rows.
                gr.DataSource = null;
                DataTable dt = new DataTable();
                bool calisti = DataLayer.TabloDoldur(ref dt, txCmd.Text, db);
                // A table with no columns comes from a failure, whose text is taken from
                // DataLayer.HataMesaj, or from an EXEC that returns no result set.
                if (dt != null && dt.Columns.Count > 0)
                {
                    gr.DataSource = dt;
                    tabs.SelectedIndex = 0;
                    txMesaj.Text = string.Format("{0} kayıt listelendi.", dt.Rows.Count);
                }
                else
                {
                    txMesaj.Text = calisti ? "Komut Çalıştı" : DataLayer.HataMesaj.Message;
                    tabs.SelectedIndex = 1;
                }
            }
            else
            {
                // A false return shows DataLayer.HataMesaj's text on the message tab instead of
                // the success text.
                if (DataLayer.SQLCalistir(txCmd.Text, db, 30))
                {
                    txMesaj.Text = "Komut Çalıştı";
                    tabs.SelectedIndex = 1;
                }
                else
                {
                    txMesaj.Text = DataLayer.HataMesaj.Message;
                    tabs.SelectedIndex = 1;
                }
            }
        }
    }

    /// <summary>
    /// Pairs a table name with a display text and an optional filter. ToString returns the display
    /// text, so a list control holding these shows it.
    /// </summary>
    public class tableTransfer
    {
        public string TableName { get; set; }
        public string Description { get; set; }
        public string Where { get; set; }

        public override string ToString()
        {
            return Description;
        }
        /// <summary>
        /// Where is appended as is and must carry its own WHERE keyword. Example: ("STOK",
        /// "Stoklar", "WHERE ID&gt;5") gives "SELECT * FROM STOK WHERE ID&gt;5"; the empty default
        /// leaves a trailing space.
        /// </summary>
        public string SelectCommand()
        {
            return "SELECT * FROM " + TableName + " " + Where;
        }
        public tableTransfer() { }
        public tableTransfer(string name, string aciklama, string where = "")
        {
            TableName = name;
            Description = aciklama;
            Where = where;

        }
    }
}
