/*
 * Lets the user open a SQLite file, browse its objects from sqlite_master, run free SQL against it
 * and keep named queries in mobilSorgu.Json beside the executable. OpenDb sets the connection
 * string that btnRun_Click then uses; results go to the grid and errors to the second tab. The
 * _commandResult flag gates saving: a successful run sets it, while an edit of the query text or a
 * failed run clears it, so only a query that last ran without error is stored. Saved queries live
 * in both the sorgular list and the combo box, and sorguKaydet rewrites the whole file from the
 * list.
 */
using ErpKurulumArac.Data;
using ErpKurulumArac.Diger;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.SQLite;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace ErpKurulumArac
{
    public class NMobilData : Form
    {
        string _dbFileName;
        string _dbCs;
        /// <summary>
        /// True only after the current query text ran successfully; btnKaydet_Click saves nothing
        /// while it is false.
        /// </summary>
        bool _commandResult;
        string mobilSorguFileName;
        /// <summary>
        /// Stays null when the JSON file is absent; btnKaydet_Click creates the list on the first
        /// save.
        /// </summary>
        List<mobilSorgu> sorgular;

        private IContainer components;
        private StatusStrip statusStrip1;


        private ToolStripStatusLabel tsAciklama;
        private Panel panel1;
        private Button btnDbFileSelect;
        private TextBox textBox1;
        private Label label1;
        private Panel panSorgu;
        private TabControl tabControl1;
        private TabPage tabPage1;
        private TabPage tabPage2;
        private DataGridView GRD;
        private TextBox txSonuc;
        private Panel panel3;
        private ComboBox cmbSorgu;
        private Label label2;
        private Button btnKaydet;
        private Button btnRun;
        private TextBox txSorgu;
        private Panel panMain;
        private Splitter splitter1;
        private Panel panDbObje;
        private ListBox dbObjeDetail;
        private Splitter splitter2;
        private ListBox dbObje;
        private ContextMenuStrip cmenu;
        private ToolStripMenuItem menuExcel;
        private ToolStripSeparator toolStripSeparator1;
        private ToolStripMenuItem menuTumunuSec;
        private ToolStripMenuItem menuKopyala;
        private Button btnClose;
        private Button btYeniSorgu;

        public NMobilData()
        {
            InitializeComponent();
            LoadSorgu();
        }
        void LoadSorgu()
        {
            mobilSorguFileName = Application.StartupPath + @"\mobilSorgu.Json";
            if (File.Exists(mobilSorguFileName))
            {
                try
                {
                    string json = File.ReadAllText(mobilSorguFileName);
                    sorgular = JsonConvert.DeserializeObject<List<mobilSorgu>>(json);
                }
                catch (Exception)
                {
                    // A file that cannot be read or parsed leaves an empty list, so the combo
                    // starts empty and a later save overwrites the file.
                    if (sorgular == null)
                        sorgular = new List<mobilSorgu>();
                }
            }
            if (sorgular != null && sorgular.Count > 0)
            {
                cmbSorgu.Items.AddRange(sorgular.ToArray());
            }
        }
        private void btnDbFileSelect_Click(object sender, EventArgs e)
        {
            using (OpenFileDialog op = new OpenFileDialog())
            {
                if (op.ShowDialog() == DialogResult.OK)
                {
                    _dbFileName = op.FileName;
                    OpenDb();
                }
            }
        }
        private void OpenDb()
        {
            // The database counts as opened only if sqlite_master returns at least one row; on
            // failure or an empty database, _dbCs and the panel keep their earlier state.
            dbResponse response = DLSqlLite.GetTable("select * from sqlite_master", "URI=file:" + _dbFileName + ";Version=3;");
            if (response.result && ((DataTable)response.resultObje) != null && ((DataTable)response.resultObje).Rows.Count > 0)
            {
                _dbCs = "URI=file:" + _dbFileName + ";Version=3;";
                dbObje.DataSource = response.resultObje;
                dbObje.DisplayMember = "name";
                panMain.Enabled = true;
                panMain.Visible = true;
                textBox1.Text = _dbFileName;
            }
        }

        private void dbObje_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (dbObje.SelectedIndex > -1)
            {
                DataRowView selectedRow = (DataRowView)dbObje.SelectedItem;
                ShowDetailObje(selectedRow);
            }
        }
        void ShowDetailObje(DataRowView row)
        {
            dbObjeDetail.Items.Clear();
            // Indexes and triggers show no detail. The column list is the text between the first
            // '(' and the last ')' of the CREATE statement, split on commas: "CREATE TABLE t(a
            // INT, b TEXT)" gives "a INT" and " b TEXT".
            if (row["type"].ToString() == "table" || row["type"].ToString() == "view")
            {
                string sql = row["sql"].ToString();
                int start = sql.IndexOf('(');
                int end = sql.LastIndexOf(')');
                if (start > -1 && end > start)
                {
                    string alanlar = sql.Substring(start + 1, end - start - 1);
                    dbObjeDetail.Items.AddRange(alanlar.Split(','));
                }
            }
        }

        private void btnRun_Click(object sender, EventArgs e)
        {
            if (txSorgu.Text.Trim().Length > 0)
            {
                dbResponse response = DLSqlLite.GetTable(txSorgu.Text, _dbCs);
                // The grid is cleared first, so a failed query leaves no stale rows behind.
                GRD.DataSource = null;
                if (response.result)
                {
                    GRD.DataSource = response.resultObje;
                    txSonuc.Text = ((DataTable)response.resultObje).Rows.Count.ToString() + " kayıt Listelendi";
                    tabControl1.SelectedTab = tabPage1;
                    _commandResult = true;

                }
                else
                {
                    txSonuc.Text = response.resultException.Message;
                    tabControl1.SelectedTab = tabPage2;
                    _commandResult = false;
                }

            }
        }

        private void btnKaydet_Click(object sender, EventArgs e)
        {
            if (_commandResult)
            {
                mobilSorgu sorgu;
                // With no query selected, the text is saved as a new entry under a name asked from
                // the user; otherwise the selected entry's text is replaced.
                if (cmbSorgu.SelectedIndex == -1)
                {
                    sorgu = new mobilSorgu();
                    using (InputBox giris = new InputBox("SORGU", "Sorgu Adını Giriniz", ""))
                    {
                        if (giris.ShowDialog() == DialogResult.OK)
                        {
                            sorgu.Name = giris.InputValue;
                            sorgu.CommandText = txSorgu.Text;
                        }
                        else
                        {
                            MessageBox.Show("Sorgu Adı girmelisiniz");
                            return;
                        }

                    }
                    if (sorgular == null)
                        sorgular = new List<mobilSorgu>();
                    sorgular.Add(sorgu);
                    cmbSorgu.Items.Add(sorgu);
                    cmbSorgu.SelectedIndex = cmbSorgu.Items.Count - 1;

                    sorguKaydet();
                }
                else if (cmbSorgu.SelectedIndex > -1)
                {
                    sorgu = (mobilSorgu)cmbSorgu.SelectedItem;
                    sorgu.CommandText = txSorgu.Text;
                    sorguKaydet();
                }
            }
        }
        void sorguKaydet()
        {
            // The whole list is serialized and the file overwritten on every save, with entries in
            // the order they were added.
            string jsonStr = JsonConvert.SerializeObject(sorgular);
            File.WriteAllText(mobilSorguFileName, jsonStr);
        }

        private void txSorgu_TextChanged(object sender, EventArgs e)
        {
            // Any edit, including text loaded from the combo or cleared by btYeniSorgu_Click,
            // means the query must run again before it can be saved.
            _commandResult = false;
        }

        private void cmbSorgu_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (cmbSorgu.SelectedIndex > -1)
            {
                // When the stored text differs from the box, this change goes through
                // txSorgu_TextChanged and blocks saving until the query is run.
                txSorgu.Text = ((mobilSorgu)cmbSorgu.SelectedItem).CommandText;
            }
        }

        private void exceleGönderToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Excel.DataGrid_Den_Excele(GRD);
        }

        private void menuTumunuSec_Click(object sender, EventArgs e)
        {
            GRD.SelectAll();
        }

        private void menuKopyala_Click(object sender, EventArgs e)
        {
            // Header text is included so pasted rows keep their column names.
            GRD.ClipboardCopyMode = DataGridViewClipboardCopyMode.EnableAlwaysIncludeHeaderText;
            // An empty grid or no selection gives no content, and the clipboard is left as it is.
            DataObject icerik = GRD.GetClipboardContent();
            if (icerik != null)
                Clipboard.SetDataObject(icerik);
        }

        private void btnClose_Click(object sender, EventArgs e)
        {
            // Only hides the working panel; _dbCs and the loaded object list stay set until a new
            // file choice replaces them.
            textBox1.Text = "";
            panMain.Visible = false;
        }

        private void btYeniSorgu_Click(object sender, EventArgs e)
        {
            // Deselecting the combo makes the next save create a new entry. Clearing the text
            // afterwards raises TextChanged, which resets _commandResult to false unless the box
            // was already empty.
            cmbSorgu.SelectedIndex = -1;
            _commandResult = true;
            txSorgu.Text = "";
            tsAciklama.Text = "Yeni sorguyu yazıp kaydedebilirsiniz.";

        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout; panMain starts hidden and is shown only by OpenDb.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(NMobilData));
            this.statusStrip1 = new StatusStrip();
            this.tsAciklama = new ToolStripStatusLabel();
            this.panel1 = new Panel();
            this.btnDbFileSelect = new Button();
            this.textBox1 = new TextBox();
            this.label1 = new Label();
            this.panSorgu = new Panel();
            this.txSorgu = new TextBox();
            this.panel3 = new Panel();
            this.btnClose = new Button();
            this.btnKaydet = new Button();
            this.btnRun = new Button();
            this.cmbSorgu = new ComboBox();
            this.label2 = new Label();
            this.tabControl1 = new TabControl();
            this.tabPage1 = new TabPage();
            this.GRD = new DataGridView();
            this.cmenu = new ContextMenuStrip(this.components);
            this.menuExcel = new ToolStripMenuItem();
            this.toolStripSeparator1 = new ToolStripSeparator();
            this.menuTumunuSec = new ToolStripMenuItem();
            this.menuKopyala = new ToolStripMenuItem();
            this.tabPage2 = new TabPage();
            this.txSonuc = new TextBox();
            this.panMain = new Panel();
            this.splitter1 = new Splitter();
            this.panDbObje = new Panel();
            this.dbObjeDetail = new ListBox();
            this.splitter2 = new Splitter();
            this.dbObje = new ListBox();
            this.btYeniSorgu = new Button();
            this.statusStrip1.SuspendLayout();
            this.panel1.SuspendLayout();
            this.panSorgu.SuspendLayout();
            this.panel3.SuspendLayout();
            this.tabControl1.SuspendLayout();
            this.tabPage1.SuspendLayout();
            ((ISupportInitialize)(this.GRD)).BeginInit();
            this.cmenu.SuspendLayout();
            this.tabPage2.SuspendLayout();
            this.panMain.SuspendLayout();
            this.panDbObje.SuspendLayout();
            this.SuspendLayout();
            // 
            // statusStrip1
            // 
            this.statusStrip1.Items.AddRange(new ToolStripItem[] {
            this.tsAciklama});
            this.statusStrip1.Location = new Point(0, 390);
            this.statusStrip1.Name = "statusStrip1";
            this.statusStrip1.Size = new Size(746, 22);
            this.statusStrip1.TabIndex = 2;
            this.statusStrip1.Text = "statusStrip1";
            // 
            // tsAciklama
            // 
            this.tsAciklama.BorderSides = ToolStripStatusLabelBorderSides.Right;
            this.tsAciklama.Name = "tsAciklama";
            this.tsAciklama.Size = new Size(731, 17);
            this.tsAciklama.Spring = true;
            this.tsAciklama.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.btnDbFileSelect);
            this.panel1.Controls.Add(this.textBox1);
            this.panel1.Controls.Add(this.label1);
            this.panel1.Dock = DockStyle.Top;
            this.panel1.Location = new Point(0, 0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new Size(746, 46);
            this.panel1.TabIndex = 3;
            // 
            // btnDbFileSelect
            // 
            this.btnDbFileSelect.Image = ((Image)(resources.GetObject("btnDbFileSelect.Image")));
            this.btnDbFileSelect.Location = new Point(451, 16);
            this.btnDbFileSelect.Name = "btnDbFileSelect";
            this.btnDbFileSelect.Size = new Size(23, 21);
            this.btnDbFileSelect.TabIndex = 2;
            this.btnDbFileSelect.UseVisualStyleBackColor = true;
            this.btnDbFileSelect.Click += new EventHandler(this.btnDbFileSelect_Click);
            // 
            // textBox1
            // 
            this.textBox1.Location = new Point(73, 16);
            this.textBox1.Name = "textBox1";
            this.textBox1.ReadOnly = true;
            this.textBox1.Size = new Size(372, 21);
            this.textBox1.TabIndex = 1;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new Point(12, 19);
            this.label1.Name = "label1";
            this.label1.Size = new Size(55, 13);
            this.label1.TabIndex = 0;
            this.label1.Text = "Veritabanı";
            // 
            // panSorgu
            // 
            this.panSorgu.Controls.Add(this.txSorgu);
            this.panSorgu.Controls.Add(this.panel3);
            this.panSorgu.Dock = DockStyle.Top;
            this.panSorgu.Location = new Point(152, 0);
            this.panSorgu.Name = "panSorgu";
            this.panSorgu.Size = new Size(594, 149);
            this.panSorgu.TabIndex = 4;
            // 
            // txSorgu
            // 
            this.txSorgu.Dock = DockStyle.Fill;
            this.txSorgu.Location = new Point(0, 31);
            this.txSorgu.Multiline = true;
            this.txSorgu.Name = "txSorgu";
            this.txSorgu.Size = new Size(594, 118);
            this.txSorgu.TabIndex = 1;
            this.txSorgu.TextChanged += new EventHandler(this.txSorgu_TextChanged);
            // 
            // panel3
            // 
            this.panel3.Controls.Add(this.btYeniSorgu);
            this.panel3.Controls.Add(this.btnClose);
            this.panel3.Controls.Add(this.btnKaydet);
            this.panel3.Controls.Add(this.btnRun);
            this.panel3.Controls.Add(this.cmbSorgu);
            this.panel3.Controls.Add(this.label2);
            this.panel3.Dock = DockStyle.Top;
            this.panel3.Location = new Point(0, 0);
            this.panel3.Name = "panel3";
            this.panel3.Size = new Size(594, 31);
            this.panel3.TabIndex = 0;
            // 
            // btnClose
            // 
            this.btnClose.Image = ((Image)(resources.GetObject("btnClose.Image")));
            this.btnClose.Location = new Point(564, 4);
            this.btnClose.Name = "btnClose";
            this.btnClose.Size = new Size(23, 21);
            this.btnClose.TabIndex = 5;
            this.btnClose.UseVisualStyleBackColor = true;
            this.btnClose.Click += new EventHandler(this.btnClose_Click);
            // 
            // btnKaydet
            // 
            this.btnKaydet.Image = ((Image)(resources.GetObject("btnKaydet.Image")));
            this.btnKaydet.Location = new Point(480, 4);
            this.btnKaydet.Name = "btnKaydet";
            this.btnKaydet.Size = new Size(23, 21);
            this.btnKaydet.TabIndex = 4;
            this.btnKaydet.UseVisualStyleBackColor = true;
            this.btnKaydet.Click += new EventHandler(this.btnKaydet_Click);
            // 
            // btnRun
            // 
            this.btnRun.Image = ((Image)(resources.GetObject("btnRun.Image")));
            this.btnRun.Location = new Point(451, 4);
            this.btnRun.Name = "btnRun";
            this.btnRun.Size = new Size(23, 21);
            this.btnRun.TabIndex = 3;
            this.btnRun.UseVisualStyleBackColor = true;
            this.btnRun.Click += new EventHandler(this.btnRun_Click);
            // 
            // cmbSorgu
            // 
            this.cmbSorgu.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cmbSorgu.FormattingEnabled = true;
            this.cmbSorgu.Location = new Point(73, 4);
            this.cmbSorgu.Name = "cmbSorgu";
            this.cmbSorgu.Size = new Size(372, 21);
            this.cmbSorgu.TabIndex = 1;
            this.cmbSorgu.SelectedIndexChanged += new EventHandler(this.cmbSorgu_SelectedIndexChanged);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new Point(12, 8);
            this.label2.Name = "label2";
            this.label2.Size = new Size(53, 13);
            this.label2.TabIndex = 0;
            this.label2.Text = "Sorgu Adı";
            // 
            // tabControl1
            // 
            this.tabControl1.Controls.Add(this.tabPage1);
            this.tabControl1.Controls.Add(this.tabPage2);
            this.tabControl1.Dock = DockStyle.Fill;
            this.tabControl1.ItemSize = new Size(58, 28);
            this.tabControl1.Location = new Point(152, 149);
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            this.tabControl1.Size = new Size(594, 195);
            this.tabControl1.TabIndex = 6;
            // 
            // tabPage1
            // 
            this.tabPage1.Controls.Add(this.GRD);
            this.tabPage1.Location = new Point(4, 32);
            this.tabPage1.Name = "tabPage1";
            this.tabPage1.Padding = new Padding(3);
            this.tabPage1.Size = new Size(586, 159);
            this.tabPage1.TabIndex = 0;
            this.tabPage1.Text = "Sorgu Sonucu";
            this.tabPage1.UseVisualStyleBackColor = true;
            // 
            // GRD
            // 
            this.GRD.AllowUserToAddRows = false;
            this.GRD.AllowUserToDeleteRows = false;
            this.GRD.BackgroundColor = Color.WhiteSmoke;
            this.GRD.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.GRD.ContextMenuStrip = this.cmenu;
            this.GRD.Dock = DockStyle.Fill;
            this.GRD.Location = new Point(3, 3);
            this.GRD.Name = "GRD";
            this.GRD.ReadOnly = true;
            this.GRD.Size = new Size(580, 153);
            this.GRD.TabIndex = 0;
            // 
            // cmenu
            // 
            this.cmenu.Items.AddRange(new ToolStripItem[] {
            this.menuExcel,
            this.toolStripSeparator1,
            this.menuTumunuSec,
            this.menuKopyala});
            this.cmenu.Name = "cmenu";
            this.cmenu.Size = new Size(150, 76);
            // 
            // menuExcel
            // 
            this.menuExcel.Name = "menuExcel";
            this.menuExcel.Size = new Size(149, 22);
            this.menuExcel.Text = "Excele Gönder";
            this.menuExcel.Click += new EventHandler(this.exceleGönderToolStripMenuItem_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new Size(146, 6);
            // 
            // menuTumunuSec
            // 
            this.menuTumunuSec.Name = "menuTumunuSec";
            this.menuTumunuSec.Size = new Size(149, 22);
            this.menuTumunuSec.Text = "Tümünü Seç";
            this.menuTumunuSec.Click += new EventHandler(this.menuTumunuSec_Click);
            // 
            // menuKopyala
            // 
            this.menuKopyala.Name = "menuKopyala";
            this.menuKopyala.Size = new Size(149, 22);
            this.menuKopyala.Text = "Kopyala";
            this.menuKopyala.Click += new EventHandler(this.menuKopyala_Click);
            // 
            // tabPage2
            // 
            this.tabPage2.Controls.Add(this.txSonuc);
            this.tabPage2.Location = new Point(4, 32);
            this.tabPage2.Name = "tabPage2";
            this.tabPage2.Padding = new Padding(3);
            this.tabPage2.Size = new Size(586, 159);
            this.tabPage2.TabIndex = 1;
            this.tabPage2.Text = "Sonuç";
            this.tabPage2.UseVisualStyleBackColor = true;
            // 
            // txSonuc
            // 
            this.txSonuc.Dock = DockStyle.Fill;
            this.txSonuc.Location = new Point(3, 3);
            this.txSonuc.Multiline = true;
            this.txSonuc.Name = "txSonuc";
            this.txSonuc.Size = new Size(580, 153);
            this.txSonuc.TabIndex = 0;
            // 
            // panMain
            // 
            this.panMain.Controls.Add(this.splitter1);
            this.panMain.Controls.Add(this.tabControl1);
            this.panMain.Controls.Add(this.panSorgu);
            this.panMain.Controls.Add(this.panDbObje);
            this.panMain.Dock = DockStyle.Fill;
            this.panMain.Location = new Point(0, 46);
            this.panMain.Name = "panMain";
            this.panMain.Size = new Size(746, 344);
            this.panMain.TabIndex = 7;
            this.panMain.Visible = false;
            // 
            // splitter1
            // 
            this.splitter1.Dock = DockStyle.Top;
            this.splitter1.Location = new Point(152, 149);
            this.splitter1.Name = "splitter1";
            this.splitter1.Size = new Size(594, 3);
            this.splitter1.TabIndex = 5;
            this.splitter1.TabStop = false;
            // 
            // panDbObje
            // 
            this.panDbObje.Controls.Add(this.dbObjeDetail);
            this.panDbObje.Controls.Add(this.splitter2);
            this.panDbObje.Controls.Add(this.dbObje);
            this.panDbObje.Dock = DockStyle.Left;
            this.panDbObje.Location = new Point(0, 0);
            this.panDbObje.Name = "panDbObje";
            this.panDbObje.Padding = new Padding(3);
            this.panDbObje.Size = new Size(152, 344);
            this.panDbObje.TabIndex = 0;
            // 
            // dbObjeDetail
            // 
            this.dbObjeDetail.Dock = DockStyle.Fill;
            this.dbObjeDetail.FormattingEnabled = true;
            this.dbObjeDetail.Location = new Point(3, 127);
            this.dbObjeDetail.Name = "dbObjeDetail";
            this.dbObjeDetail.Size = new Size(146, 214);
            this.dbObjeDetail.TabIndex = 2;
            // 
            // splitter2
            // 
            this.splitter2.Dock = DockStyle.Top;
            this.splitter2.Location = new Point(3, 124);
            this.splitter2.Name = "splitter2";
            this.splitter2.Size = new Size(146, 3);
            this.splitter2.TabIndex = 1;
            this.splitter2.TabStop = false;
            // 
            // dbObje
            // 
            this.dbObje.Dock = DockStyle.Top;
            this.dbObje.FormattingEnabled = true;
            this.dbObje.Location = new Point(3, 3);
            this.dbObje.Name = "dbObje";
            this.dbObje.Size = new Size(146, 121);
            this.dbObje.TabIndex = 0;
            this.dbObje.SelectedIndexChanged += new EventHandler(this.dbObje_SelectedIndexChanged);
            // 
            // btYeniSorgu
            // 
            this.btYeniSorgu.Image = ((Image)(resources.GetObject("btYeniSorgu.Image")));
            this.btYeniSorgu.Location = new Point(509, 4);
            this.btYeniSorgu.Name = "btYeniSorgu";
            this.btYeniSorgu.Size = new Size(23, 21);
            this.btYeniSorgu.TabIndex = 6;
            this.btYeniSorgu.UseVisualStyleBackColor = true;
            this.btYeniSorgu.Click += new EventHandler(this.btYeniSorgu_Click);
            // 
            // NMobilData
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(746, 412);
            this.Controls.Add(this.panMain);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.statusStrip1);
            this.Font = new Font("Tahoma", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(162)));
            this.Icon = ((Icon)(resources.GetObject("$this.Icon")));
            this.Name = "NMobilData";
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Mobil Data (SqLite)";
            this.statusStrip1.ResumeLayout(false);
            this.statusStrip1.PerformLayout();
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.panSorgu.ResumeLayout(false);
            this.panSorgu.PerformLayout();
            this.panel3.ResumeLayout(false);
            this.panel3.PerformLayout();
            this.tabControl1.ResumeLayout(false);
            this.tabPage1.ResumeLayout(false);
            ((ISupportInitialize)(this.GRD)).EndInit();
            this.cmenu.ResumeLayout(false);
            this.tabPage2.ResumeLayout(false);
            this.tabPage2.PerformLayout();
            this.panMain.ResumeLayout(false);
            this.panDbObje.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
