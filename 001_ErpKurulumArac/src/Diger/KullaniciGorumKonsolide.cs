/*
 * Builds in code two WinForms screens that copy users' saved grid views, the GORUNUMLER rows, and
 * wires them to static handlers. The export screen lists users from KULLANICI_BILGILERI in a combo
 * box, and choosing one fills a checked list with every other user. Başlat then either copies the
 * chosen user's views to the checked users through the GORUNUM_KOPYALA procedure, or writes them
 * to an XML file with schema. ImportFileKontrol reads such a file back and opens the import
 * screen, whose button replaces the checked users' views with the file's rows. Handlers find
 * controls by Name and take the DatabaseInfo from the Tag of the hosting SplitterPanel, so that
 * Tag must be set before either screen is built.
 */
using System;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
namespace ErpKurulumArac.Diger
{
    public static class KullaniciGorumunKonsolide
    {
        public static void GetExportPanel(SplitterPanel sPanel)
        {
            Panel panel = new Panel();
            Label lbKullanici = new Label();
            ComboBox cmbKullanici = new ComboBox();
            TextBox txExportFileName = new TextBox();
            CheckedListBox chkUser = new CheckedListBox();
            RadioButton radioFile = new RadioButton();
            RadioButton radioUser = new RadioButton();
            Button btExport = new Button();

            Panel panTop = new Panel();
            Button btKapat = new Button();
            Label lbTitle = new Label();
            // The panel is added to sPanel before loading because LoadExportPanel reaches the
            // DatabaseInfo through panel.Parent, cast to SplitterPanel.
            sPanel.Controls.Add(panel);
            panel.SuspendLayout();
            panTop.SuspendLayout();
            panel.Controls.Add(panTop);
            panel.Controls.Add(btExport);
            panel.Controls.Add(txExportFileName);
            panel.Controls.Add(chkUser);
            panel.Controls.Add(radioFile);
            panel.Controls.Add(radioUser);
            panel.Controls.Add(cmbKullanici);
            panel.Controls.Add(lbKullanici);
            panel.Location = new System.Drawing.Point(5, 5);
            panel.Name = "panUserViewExport";
            panel.Size = new System.Drawing.Size(454, 374);
            panel.TabIndex = 1;

            #region User ComboBox
            lbKullanici.AutoSize = true;
            lbKullanici.Location = new System.Drawing.Point(55, 50);
            lbKullanici.Name = "lbKullanici";
            lbKullanici.Size = new System.Drawing.Size(44, 13);
            lbKullanici.TabIndex = 0;
            lbKullanici.Text = "Kullanıcı";
            // cmbKullanici
            cmbKullanici.DropDownStyle = ComboBoxStyle.DropDownList;
            cmbKullanici.FormattingEnabled = true;
            cmbKullanici.Location = new System.Drawing.Point(105, 47);
            // Export, RadioSelect, LoadExportPanel and cmbKullanici_SelectedIndexChanged look
            // controls up by these Name strings, so changing a name breaks the lookup.
            cmbKullanici.Name = "cmbKullanici";
            cmbKullanici.Size = new System.Drawing.Size(241, 21);
            cmbKullanici.TabIndex = 1;
            // The handler is attached before LoadExportPanel binds the data and selects the first
            // row, so the checked list is already filled for the first user when the screen opens.
            cmbKullanici.SelectedIndexChanged += new EventHandler(cmbKullanici_SelectedIndexChanged);
            // radioUser
            radioUser.AutoSize = true;
            // The screen opens in copy-to-user mode with chkUser enabled.
            radioUser.Checked = true;
            radioUser.Location = new System.Drawing.Point(105, 74);
            radioUser.Name = "radioUser";
            radioUser.Size = new System.Drawing.Size(115, 17);
            radioUser.TabIndex = 2;
            radioUser.TabStop = true;
            radioUser.Text = "Kullanıcıya Kopyala";
            radioUser.TextAlign = ContentAlignment.BottomCenter;
            radioUser.UseVisualStyleBackColor = true;
            // Because the handler is attached after Checked is set, setting the initial state
            // raises no event.
            radioUser.CheckedChanged += new EventHandler(radioUser_CheckedChanged);
            // radioFile
            radioFile.AutoSize = true;
            radioFile.Location = new System.Drawing.Point(105, 203);
            radioFile.Name = "radioFile";
            radioFile.Size = new System.Drawing.Size(96, 17);
            radioFile.TabIndex = 3;
            radioFile.Text = "Dosyaya Aktar";
            radioFile.UseVisualStyleBackColor = true;
            radioFile.CheckedChanged += new EventHandler(radioFile_CheckedChanged);
            // chkUser
            chkUser.FormattingEnabled = true;
            chkUser.Location = new System.Drawing.Point(105, 97);
            chkUser.Name = "chkUser";
            chkUser.Size = new System.Drawing.Size(346, 100);
            chkUser.TabIndex = 4;
            // btExport
            btExport.Location = new System.Drawing.Point(365, 253);
            btExport.Name = "btExport";
            btExport.Size = new System.Drawing.Size(86, 28);
            btExport.TabIndex = 8;
            btExport.Text = "Başlat";
            btExport.UseVisualStyleBackColor = true;
            btExport.Click += new EventHandler(Export);

            panTop.Controls.Add(btKapat);
            panTop.Controls.Add(lbTitle);
            panTop.Dock = DockStyle.Top;
            panTop.Location = new System.Drawing.Point(0, 0);
            panTop.Name = "panTop";
            panTop.Padding = new Padding(3);
            panTop.Size = new System.Drawing.Size(454, 32);
            panTop.TabIndex = 9;
            // lbTitle
            lbTitle.Dock = DockStyle.Left;
            lbTitle.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(162)));
            lbTitle.ForeColor = System.Drawing.Color.Sienna;
            lbTitle.Location = new System.Drawing.Point(3, 3);
            lbTitle.Name = "lbTitle";
            lbTitle.Padding = new System.Windows.Forms.Padding(2);
            lbTitle.Size = new System.Drawing.Size(156, 26);
            lbTitle.TabIndex = 0;
            lbTitle.Text = "Kullanıcı Görünüm Export";
            lbTitle.TextAlign = ContentAlignment.MiddleCenter;
            // btKapat
            btKapat.Dock = DockStyle.Right;
            btKapat.Location = new System.Drawing.Point(396, 3);
            btKapat.Name = "btKapat";
            btKapat.Size = new System.Drawing.Size(55, 26);
            btKapat.TabIndex = 1;
            btKapat.Text = "Kapat";
            btKapat.UseVisualStyleBackColor = true;
            btKapat.Click += new EventHandler(panelKapat);
            #endregion
            panel.ResumeLayout(false);
            panel.PerformLayout();
            panTop.ResumeLayout(false);

            LoadExportPanel(panel);
        }

        /// <summary>
        /// Builds the import screen. tbl is the GORUNUMLER table read from the file, and fileName
        /// is only shown in a label. There is no source-user combo, so every user is offered as a
        /// target.
        /// </summary>
        public static void GetImportPanel(SplitterPanel sPanel, string fileName, DataTable tbl)
        {
            Panel panel = new Panel();
            Label lbDosya = new Label();
            Label lbExportFileName = new Label();
            CheckedListBox chkUser = new CheckedListBox();
            Button btImport = new Button();

            Panel panTop = new Panel();
            Button btKapat = new Button();
            Label lbTitle = new Label();
            Label lbUsers = new Label();
            // The panel is added first for the same reason as on the export screen: LoadImport
            // reads the DatabaseInfo through panel.Parent.
            sPanel.Controls.Add(panel);
            panel.SuspendLayout();
            panTop.SuspendLayout();
            panel.Controls.Add(lbUsers);
            panel.Controls.Add(lbExportFileName);
            panel.Controls.Add(panTop);
            panel.Controls.Add(btImport);
            panel.Controls.Add(lbDosya);
            panel.Controls.Add(chkUser);
            panel.Location = new System.Drawing.Point(3, 3);
            panel.Name = "panUserViewExport";
            panel.Size = new System.Drawing.Size(448, 268);
            panel.TabIndex = 1;

            #region User ComboBox

            // panTop
            panTop.Controls.Add(btKapat);
            panTop.Controls.Add(lbTitle);
            panTop.Dock = DockStyle.Top;
            panTop.Location = new System.Drawing.Point(0, 0);
            panTop.Name = "panTop";
            panTop.Padding = new Padding(3);
            panTop.Size = new System.Drawing.Size(448, 32);
            panTop.TabIndex = 9;
            // btKapat
            btKapat.Dock = DockStyle.Right;
            btKapat.Location = new System.Drawing.Point(390, 3);
            btKapat.Name = "btKapat";
            btKapat.Size = new System.Drawing.Size(55, 26);
            btKapat.TabIndex = 1;
            btKapat.Text = "Kapat";
            btKapat.UseVisualStyleBackColor = true;
            btKapat.Click += new EventHandler(panelKapat);
            // lbTitle
            lbTitle.Dock = DockStyle.Left;
            lbTitle.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(162)));
            lbTitle.ForeColor = System.Drawing.Color.Sienna;
            lbTitle.Location = new System.Drawing.Point(3, 3);
            lbTitle.Name = "lbTitle";
            lbTitle.Padding = new Padding(2);
            lbTitle.Size = new System.Drawing.Size(156, 26);
            lbTitle.TabIndex = 0;
            lbTitle.Text = "Kullanıcı Görünüm Import";
            lbTitle.TextAlign = ContentAlignment.MiddleCenter;
            // btImport
            btImport.Location = new System.Drawing.Point(354, 229);
            btImport.Name = "btExport";
            btImport.Size = new System.Drawing.Size(86, 28);
            btImport.TabIndex = 8;
            btImport.Text = "Başlat";
            btImport.UseVisualStyleBackColor = true;
            // gorunumImport reads the rows to insert from this Tag.
            btImport.Tag = tbl;
            btImport.Click += new EventHandler(gorunumImport);

            // lbDosya
            lbDosya.AutoSize = true;
            lbDosya.Location = new System.Drawing.Point(12, 46);
            lbDosya.Name = "lbExportFile";
            lbDosya.Size = new System.Drawing.Size(37, 13);
            lbDosya.TabIndex = 5;
            lbDosya.Text = "Dosya";
            // chkUser
            chkUser.FormattingEnabled = true;
            chkUser.Location = new System.Drawing.Point(6, 123);
            chkUser.Name = "chkUser";
            chkUser.Size = new System.Drawing.Size(434, 100);
            chkUser.TabIndex = 4;
            // lbExportFileName
            lbExportFileName.AutoSize = true;
            lbExportFileName.ForeColor = System.Drawing.Color.Teal;
            lbExportFileName.Location = new System.Drawing.Point(12, 69);
            lbExportFileName.Name = "lbexportFileName";
            lbExportFileName.Size = new System.Drawing.Size(43, 13);
            lbExportFileName.TabIndex = 10;
            lbExportFileName.Text = fileName;
            // label1
            lbUsers.AutoSize = true;
            lbUsers.Location = new System.Drawing.Point(12, 107);
            lbUsers.Name = "label1";
            lbUsers.Size = new System.Drawing.Size(111, 13);
            lbUsers.TabIndex = 11;
            lbUsers.Text = "Aktarılacak Kullanıcılar";
            #endregion
            panel.ResumeLayout(false);
            panel.PerformLayout();
            panTop.ResumeLayout(false);


            // LoadImport lists all users and leaves none checked.
            LoadImport(panel);
        }

        /// <summary>
        /// For each checked user, deletes all of that user's GORUNUMLER rows and then inserts one
        /// row per file row. For example, two checked users and a file of 5 rows give 2 deletes and
        /// 10 inserts. Each statement is sent on its own through DataLayer.SQLCalistir.
        /// </summary>
        private static void gorunumImport(object sender, EventArgs e)
        {
            Button bt = (Button)sender;
            // bt.Parent is the screen panel, and its Parent is the SplitterPanel whose Tag holds
            // the DatabaseInfo.
            DatabaseInfo dbi = (DatabaseInfo)((SplitterPanel)bt.Parent.Parent).Tag;
            DataTable tbl = (DataTable)bt.Tag;

            CheckedListBox chkUser = (CheckedListBox)AppModul.nesneBul(bt.Parent, "chkUser");
            if (chkUser.CheckedItems.Count > 0)
            {
                foreach (userItem item in chkUser.CheckedItems)
                {
                    DataLayer.SQLCalistir("DELETE FROM GORUNUMLER WHERE KULLANICI=" + item.id.ToString(), dbi);
                    foreach (DataRow row in tbl.Rows)
                    {
                        // The ID column takes the next value of the sequence named ID. Single
                        // quotes in GRID and GORUNUM are doubled so the values stay inside their
                        // SQL string literals, e.g. a'b is sent as 'a''b'.
                        DataLayer.SQLCalistir("INSERT INTO GORUNUMLER (ID,KULLANICI,GRID,GORUNUM) SELECT NEXT VALUE FOR ID," + item.id.ToString() + ",'"
                            + row["GRID"].ToString().Replace("'", "''") + "','" + row["GORUNUM"].ToString().Replace("'", "''") + "'", dbi);
                    }
                }
                MessageBox.Show("Görünümler İçeri Alındı");
            }
            else
            {
                MessageBox.Show("Aktrılacak personel seçilmemiş.");
            }
        }

        /// <summary>
        /// The radio buttons choose the mode. radioFile saves the selected user's views to XML, and
        /// radioUser copies them to each checked user. With radioUser chosen and no user checked,
        /// neither branch runs and no message is shown.
        /// </summary>
        private static void Export(object sender, EventArgs e)
        {
            Button bt = (Button)sender;
            RadioButton rdFile = (RadioButton)AppModul.nesneBul(bt.Parent, "radioFile");
            RadioButton rdUser = (RadioButton)AppModul.nesneBul(bt.Parent, "radioUser");
            CheckedListBox chkUser = (CheckedListBox)AppModul.nesneBul(bt.Parent, "chkUser");
            ComboBox cmbKullanici = (ComboBox)AppModul.nesneBul(bt.Parent, "cmbKullanici");
            DatabaseInfo dbi = (DatabaseInfo)((SplitterPanel)bt.Parent.Parent).Tag;

            if (rdFile.Checked)
            {
                // The combo is bound to a DataTable, so SelectedItem is a DataRowView and ID is
                // read from its row.
                Int64 id = Convert.ToInt64(((DataRowView)cmbKullanici.SelectedItem)["ID"]);
                DataTable tbl = new DataTable();
                DataLayer.TabloDoldur(ref tbl, "SELECT * FROM GORUNUMLER WHERE KULLANICI=" + id.ToString(), dbi);
                if (tbl != null && tbl.Rows.Count > 0)
                {
                    // The table is named GORUNUMLER so ImportFileKontrol accepts the file when it
                    // is read back. WriteSchema stores the column definitions along with the rows.
                    tbl.TableName = "GORUNUMLER";
                    using (SaveFileDialog fdlg = new SaveFileDialog())
                    {
                        fdlg.Filter = "Xml File|*.xml";
                        fdlg.Title = "Kullanıcı Görünüm Export";
                        // The suggested path is the current directory plus the user's display
                        // text, e.g. a user shown as ADMIN gives ADMIN.xml in that directory.
                        fdlg.FileName = Environment.CurrentDirectory + "\\" + cmbKullanici.Text + ".xml";
                        if (fdlg.ShowDialog() == DialogResult.OK)
                        {
                            tbl.WriteXml(fdlg.FileName, XmlWriteMode.WriteSchema);
                            MessageBox.Show("Kullaıcıya ait görünümler kaydedildi."
                                + "\r\nDosya : " + fdlg.FileName
                                , "UYARI", MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1);
                        }
                    }

                }
                else
                {
                    MessageBox.Show("Kullaıcıya ait kayıt bulunamadı.", "UYARI", MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1);
                }
            }
            else if (rdUser.Checked && chkUser.CheckedItems.Count > 0)
            {
                Int64 id = Convert.ToInt64(((DataRowView)cmbKullanici.SelectedItem)["ID"]);
                foreach (userItem item in chkUser.CheckedItems)
                {
                    // The call sends the source user ID, the target ID and 1, e.g. copying from
                    // user 3 to user 7 sends EXEC GORUNUM_KOPYALA 3,7,1. Only the checked users
                    // are targets.
                    DataLayer.SQLCalistir("EXEC GORUNUM_KOPYALA " + id.ToString() + "," + item.id.ToString() + ",1", dbi);
                }
                MessageBox.Show("Görünümler Kopyalandı");
            }

        }
        private static void panelKapat(object sender, EventArgs e)
        {
            Button bt = (Button)sender;
            // Button -> panTop -> panel -> SplitterPanel; clearing the SplitterPanel removes the
            // whole screen, and its controls are disposed.
            SplitterPanel panel = (SplitterPanel)bt.Parent.Parent.Parent;
            AppModul.PanelBosalt(panel);
        }

        private static void radioFile_CheckedChanged(object sender, EventArgs e)
        {
            RadioSelect(sender);
        }

        /// <summary>
        /// Both radio handlers call this. Whichever button raised the event, it finds the partner
        /// button by name and then enables chkUser exactly while radioUser is checked. Choosing
        /// file export therefore disables the target list. A switch raises CheckedChanged on both
        /// buttons, and both calls reach the same state.
        /// </summary>
        private static void RadioSelect(object sender)
        {
            RadioButton rUser;
            RadioButton rFile;
            if (((RadioButton)sender).Name == "radioUser")
            {
                rUser = (RadioButton)sender;
                rFile = (RadioButton)AppModul.nesneBul(rUser.Parent, "radioFile");
            }
            else
            {
                rFile = (RadioButton)sender;
                rUser = (RadioButton)AppModul.nesneBul(rFile.Parent, "radioUser");
            }
            CheckedListBox chkUser = (CheckedListBox)AppModul.nesneBul(rFile.Parent, "chkUser");
            if (rUser != null)
            {
                chkUser.Enabled = rUser.Checked;
            }
        }

        private static void radioUser_CheckedChanged(object sender, EventArgs e)
        {
            RadioSelect(sender);
        }

        /// <summary>
        /// Rebuilds chkUser with every user except the one selected, so a user cannot be a copy
        /// target of itself. Checks made before the change are lost.
        /// </summary>
        private static void cmbKullanici_SelectedIndexChanged(object sender, EventArgs e)
        {
            ComboBox cmbKullanici = (ComboBox)sender;
            if (cmbKullanici.SelectedIndex >= 0)
            {
                Int64 id = Convert.ToInt64(((DataRowView)cmbKullanici.SelectedItem)["ID"]);
                // The filter excludes the selected ID, e.g. selecting the user with ID 5 keeps the
                // rows matching "ID<>5".
                DataRow[] rows = ((DataTable)cmbKullanici.DataSource).Select("ID<>" + id.ToString());
                CheckedListBox chkUser = (CheckedListBox)AppModul.nesneBul(cmbKullanici.Parent, "chkUser");
                chkUser.Items.Clear();
                foreach (DataRow row in rows)
                {
                    chkUser.Items.Add(new userItem(Convert.ToInt64(row["ID"]), row["AD"].ToString()));
                }
            }
        }

        /// <summary>
        /// Binds the combo to all rows of KULLANICI_BILGILERI, showing AD and keeping ID as the
        /// value. If the query returns no columns, the combo stays unbound and chkUser stays empty.
        /// </summary>
        private static void LoadExportPanel(Panel panel)
        {
            DatabaseInfo dbi = (DatabaseInfo)((SplitterPanel)panel.Parent).Tag;
            ComboBox cmbKullanici = (ComboBox)AppModul.nesneBul(panel, "cmbKullanici");
            CheckedListBox chkUser = (CheckedListBox)AppModul.nesneBul(panel, "chkUser");

            DataTable tbl = new DataTable();
            DataLayer.TabloDoldur(ref tbl, "SELECT * FROM KULLANICI_BILGILERI", dbi);
            if (tbl != null && tbl.Columns.Count > 0)
            {
                cmbKullanici.DataSource = tbl;
                cmbKullanici.DisplayMember = "AD";
                cmbKullanici.ValueMember = "ID";
                if (cmbKullanici.Items.Count > 0)
                {
                    // Selecting the first user raises SelectedIndexChanged, which fills the target
                    // list.
                    cmbKullanici.SelectedIndex = 0;
                }
            }
        }

        /// <summary>
        /// Checks that the file exists and that ReadXml yields a table named GORUNUMLER, then
        /// builds the import screen. A missing file or a table with another name shows a message
        /// and returns. A read error is shown and then rethrown to the caller, so no screen is
        /// built.
        /// </summary>
        internal static void ImportFileKontrol(string fileName, SplitterPanel panel2)
        {
            if (!File.Exists(fileName))
            {
                MessageBox.Show("Dosya bulunamadı\r\n" + fileName);
                return;
            }
            DataTable dt = new DataTable();
            try
            {
                dt.ReadXml(fileName);
                if (dt.TableName != "GORUNUMLER")
                {
                    MessageBox.Show("Bu Dosya Görünüm İçermiyor.");
                    return;
                }
            }
            catch (Exception exc)
            {
                MessageBox.Show(exc.Message);
                throw;
            }
            GetImportPanel(panel2, fileName, dt);
        }

        /// <summary>
        /// Offers every row of KULLANICI_BILGILERI as a target; the import screen has no source
        /// user to exclude.
        /// </summary>
        private static void LoadImport(Panel panel)
        {
            DatabaseInfo dbi = (DatabaseInfo)((SplitterPanel)panel.Parent).Tag;
            DataTable tbl = new DataTable();
            DataLayer.TabloDoldur(ref tbl, "SELECT * FROM KULLANICI_BILGILERI", dbi);
            CheckedListBox chkUser = (CheckedListBox)AppModul.nesneBul(panel, "chkUser");
            foreach (DataRow row in tbl.Rows)
            {
                chkUser.Items.Add(new userItem(Convert.ToInt64(row["ID"]), row["AD"].ToString()));
            }

        }
    }
    /// <summary>
    /// Item stored in both checked lists. id goes into the SQL text, and ToString returns Name so
    /// the list shows the user's AD.
    /// </summary>
    public class userItem
    {
        public Int64 id { get; set; }
        public string Name { get; set; }
        public override string ToString()
        {
            return Name;
        }
        public userItem(Int64 _id, string _name)
        {
            id = _id;
            Name = _name;
        }
    }
}
