/*
 * Builds a report export panel inside a SplitContainer and moves reports in and out of the
 * database through RaporTransfer. raporExportPanel loads the report list, stores DBI in the
 * container's Tag, and RaporExportObjeCreate adds a label, combo box, export button and info label
 * to Panel2. Choosing a combo item stores the matching DataRow in Panel2's Tag and shows its
 * ACIKLAMA. The export button reads that row and the container's DatabaseInfo back from the two
 * Tags, so it does nothing until a report is chosen. raporImport asks for a file and imports it
 * with DBI's connection string.
 */
using System;
using System.Data;
using System.Linq;
using System.Windows.Forms;

namespace ErpKurulumArac
{
    class RaporKonsolide : IDisposable
    {
        /// <summary>
        /// Must be set before raporExportPanel or raporImport is called, since both read it.
        /// </summary>
        public DatabaseInfo DBI { get; set; }
        /// <summary>
        /// Panelin ayarını yapar Export ederken firma bilgisii
        /// </summary>
        /// <param name="SContainer">SplitContainer</param>
        public void raporExportPanel(ref SplitContainer SContainer)
        {
            DataTable tbl = new DataTable();
            // The first SELECT joins on a false condition, so it yields one all-null RAPOR_LISTE
            // row per FIRMASABITLERI row; with ORDER BY these null-named rows sort ahead of the
            // real reports as blank entries.
            DataLayer.TabloDoldur(ref tbl, "SELECT R.* FROM FIRMASABITLERI F LEFT JOIN RAPOR_LISTE R ON 1=0 UNION ALL SELECT * FROM RAPOR_LISTE  ORDER BY RAPOR_ADI", DBI);
            // btExportEt later reaches this through Parent.Parent of the button to find the
            // database.
            SContainer.Tag = DBI;
            RaporExportObjeCreate(SContainer, tbl);
        }

        /// <summary>
        ///  Panel2 üzerine export etmek için, combin ve rapor export objesini oluşturur
        /// </summary>
        /// <param name="SContainer"></param>
        /// <param name="TBL">RAPOR_LISTE tablosu</param>
        internal void RaporExportObjeCreate(SplitContainer SContainer, DataTable TBL)
        {
            Label lb1 = new Label();
            ComboBox cmbRapor = new ComboBox();
            Button btExport = new Button();
            Label lbBilgi = new Label();
            // 
            // lb1
            // 
            lb1.AutoSize = true;
            lb1.Location = new System.Drawing.Point(14, 16);
            lb1.Name = "lbRapor";
            lb1.Size = new System.Drawing.Size(54, 13);
            lb1.TabIndex = 0;
            lb1.Text = "Rapor Bul";
            // 
            // cmbRapor
            // 
            cmbRapor.DropDownStyle = ComboBoxStyle.DropDownList;
            cmbRapor.FormattingEnabled = true;
            cmbRapor.Location = new System.Drawing.Point(74, 13);
            cmbRapor.Name = "cmbRaporList";
            cmbRapor.Size = new System.Drawing.Size(258, 21);
            cmbRapor.TabIndex = 4;
            // 
            // btExport
            // 
            btExport.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            btExport.Location = new System.Drawing.Point(338, 12);
            btExport.Name = "btExport";
            btExport.Size = new System.Drawing.Size(96, 22);
            btExport.TabIndex = 2;
            btExport.Text = "Rapor Export";
            btExport.UseVisualStyleBackColor = true;
            // 
            // lbBilgi
            // 
            lbBilgi.AutoSize = true;
            lbBilgi.ForeColor = System.Drawing.Color.Gray;
            lbBilgi.Location = new System.Drawing.Point(71, 36);
            lbBilgi.Name = "lbBilgi";
            lbBilgi.Size = new System.Drawing.Size(65, 13);
            lbBilgi.TabIndex = 3;
            lbBilgi.Text = "Rapor Bilgisi";

            SContainer.Panel2.Controls.Add(lbBilgi);
            SContainer.Panel2.Controls.Add(cmbRapor);
            SContainer.Panel2.Controls.Add(lb1);
            SContainer.Panel2.Controls.Add(btExport);
            // A DataTable bound to a ComboBox is shown through its DefaultView, so this sort sets
            // the item order, with null names first.
            TBL.DefaultView.Sort = "RAPOR_ADI";
            cmbRapor.DataSource = TBL;
            cmbRapor.DisplayMember = "RAPOR_ADI";
            cmbRapor.ValueMember = "ID";
            // Events raised while the data source and members were being set fired before this
            // subscription, so Panel2.Tag holds no row until the user changes the selection.
            cmbRapor.SelectedIndexChanged += raporSecildi;
            btExport.Click += btExportEt;
        }

        /// <summary>
        /// Export butonuna basıldı
        /// </summary>
        /// <param name="sender">Button</param>
        /// <param name="e"></param>
        private void btExportEt(object sender, EventArgs e)
        {
            Button bt = ((Button)sender);
            // Works only for a button placed in Panel2 of a container prepared by
            // raporExportPanel; any other parent chain makes this cast fail or return null.
            DatabaseInfo DBI = (DatabaseInfo)bt.Parent.Parent.Tag;
            if (bt.Parent.Tag != null)
            {
                DataRow rw = (DataRow)bt.Parent.Tag;
                long id;
                // An ID that does not parse leaves id at 0, which the check below treats as
                // nothing to export.
                if (!long.TryParse(rw["ID"].ToString(), out id))
                    id = 0;
                string AD = Utility.FileNameClear(rw["RAPOR_ADI"].ToString());
                if (id > 0)
                {
                    using (SaveFileDialog sf = new SaveFileDialog())
                    {
                        sf.Title = "ERP12 Rapor Export";
                        sf.Filter = "ERP12 Rapor Dosyası|*.erpRapor";
                        sf.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                        // After cleaning, the name loses "..!" and spaces, so "Satis Raporu" is
                        // suggested as "SatisRaporu".
                        sf.FileName = AD.Replace("..!", "").Replace(" ", "");
                        if (sf.ShowDialog() == DialogResult.OK)
                        {
                            RaporTransfer rt = new RaporTransfer();
                            rt.RaporExport(id, DBI.ConnectionString, sf.FileName);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Raporlardaki seçili rapor değiştin
        /// </summary>
        /// <param name="sender">ComboBox</param>
        /// <param name="e"></param>
        private void raporSecildi(object sender, EventArgs e)
        {
            ComboBox cmb = (ComboBox)sender;
            // Looks the label up by the Name given in RaporExportObjeCreate; if it is not found,
            // only the info text update is skipped.
            Label lbBilgi = (Label)Utility.nesneBul(cmb.Parent, "lbBilgi");
            if (cmb.SelectedIndex > -1)
            {
                // A blank entry's value is DBNull, whose ToString is empty, so choosing it goes to
                // the else branch and clears the stored row.
                string secilenId = cmb.SelectedValue == null ? "" : cmb.SelectedValue.ToString();
                // Builds a DataTable filter expression, for example "ID=42" for a selected value
                // of 42.
                DataRow[] drS = secilenId == "" ? new DataRow[0] : ((DataTable)cmb.DataSource).Select("ID=" + secilenId);
                if (drS.Length>0)
                {
                    // Panel2's Tag carries the chosen row to btExportEt.
                    cmb.Parent.Tag = drS[0];
                    if (lbBilgi != null)
                    {
                        lbBilgi.Text = drS[0]["ACIKLAMA"].ToString();
                    }
                }
                else
                {
                    cmb.Parent.Tag = null;
                    if (lbBilgi != null)
                    {
                        lbBilgi.Text = "Rapor Seçiniz";
                    }
                }
            }
        }

        /// <summary>
        /// Rapor Import edilir
        /// </summary>
        public void raporImport()
        {
            string PATH;
            using (OpenFileDialog ofd = new OpenFileDialog())
            {
                ofd.Title = "ERP12 Rapor Import";
                ofd.Filter = "ERP12 Rapor Dosyası|*.erpRapor";
                PATH = ofd.ShowDialog() == DialogResult.OK ? ofd.FileName : "";
                // A cancelled dialog leaves PATH empty and ends the import without touching the
                // database.
                if (PATH == "")
                    return;
                RaporTransfer rt = new RaporTransfer();
                rt.RaporImport(PATH, DBI.ConnectionString, true);
            }
        }

        public void Dispose()
        {
        }
    }
}
