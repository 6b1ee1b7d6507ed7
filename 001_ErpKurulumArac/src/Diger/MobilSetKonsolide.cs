/*
 * Exports and imports two mobile settings tables as XML files. The export screen is built into a
 * SplitContainer's Panel2 and offers AS_MOBIL_AYARLAR, all rows except IDs 9, 31, 84 and 95, and
 * AS_BELGE_DIZAYN. Picking one stores its tableTransfer in Panel2's Tag. The Export button reads
 * that Tag and the container's DatabaseInfo, fills a DataTable named after the source table and
 * saves it with schema. MobilSetImport reads such a file and, after confirmation, deletes the rows
 * whose keys match and inserts the file's rows in one SQL Server transaction.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Drawing;
using System.Windows.Forms;

namespace ErpKurulumArac.Diger
{
    class MobilSetKonsolide
    {
        public DatabaseInfo DBI;
        public MobilSetKonsolide(DatabaseInfo dbi)
        {
            DBI = dbi;
        }
        public void MobilSetExportPanel(ref SplitContainer SContainer)
        {
            // btMobilExportEt reads the DatabaseInfo from bt.Parent.Parent, which is this
            // container, so the Tag is set before the controls are created.
            SContainer.Tag = DBI;
            MobilExportObjeCreate(SContainer);
        }

        private static void MobilExportObjeCreate(SplitContainer SContainer)
        {
            Label lbRapor = new Label();
            ComboBox cmbMobilAyarList = new ComboBox();
            Button btExport = new Button();
            Label lbBilgi = new Label();
            // lbRapor
            lbRapor.AutoSize = true;
            lbRapor.Location = new System.Drawing.Point(14, 16);
            lbRapor.Name = "lbRapor";
            lbRapor.Size = new System.Drawing.Size(54, 13);
            lbRapor.TabIndex = 0;
            lbRapor.Text = "Mobil Ayar";
            // cmbMobilAyarList
            cmbMobilAyarList.DropDownStyle = ComboBoxStyle.DropDownList;
            cmbMobilAyarList.FormattingEnabled = true;
            cmbMobilAyarList.Location = new System.Drawing.Point(74, 13);
            cmbMobilAyarList.Name = "cmbMobilAyarList";
            cmbMobilAyarList.Size = new System.Drawing.Size(258, 21);
            cmbMobilAyarList.TabIndex = 4;
            // btExport
            btExport.Anchor = ((AnchorStyles)(AnchorStyles.Top | AnchorStyles.Right));
            btExport.Location = new System.Drawing.Point(338, 12);
            btExport.Name = "btExport";
            btExport.Size = new System.Drawing.Size(96, 22);
            btExport.TabIndex = 2;
            btExport.Text = "Export";
            btExport.UseVisualStyleBackColor = true;
            // lbBilgi
            lbBilgi.AutoSize = true;
            lbBilgi.ForeColor = System.Drawing.Color.Gray;
            lbBilgi.Location = new System.Drawing.Point(71, 36);
            lbBilgi.Name = "lbBilgi";
            lbBilgi.Size = new System.Drawing.Size(65, 13);
            lbBilgi.TabIndex = 3;
            lbBilgi.Text = "Ayar Bilgisi";
            SContainer.Panel2.Controls.Add(lbBilgi);
            SContainer.Panel2.Controls.Add(cmbMobilAyarList);
            SContainer.Panel2.Controls.Add(lbRapor);
            SContainer.Panel2.Controls.Add(btExport);
            // Each item carries the table name, a display text and a WHERE clause, and the export
            // query comes from tt.SelectCommand().
            cmbMobilAyarList.Items.Add(new tableTransfer("AS_MOBIL_AYARLAR", "Mobil Yetki Tanımları", "WHERE ID NOT IN (9,31,84,95)"));
            cmbMobilAyarList.Items.Add(new tableTransfer("AS_BELGE_DIZAYN", "Mobil Belge Dizaynları", ""));
            // No item is selected at first, so Panel2's Tag is not set here and Export returns on
            // null until a setting is picked.
            cmbMobilAyarList.SelectedIndexChanged += new EventHandler(mobilAyarSecildi);
            btExport.Click += new EventHandler(btMobilExportEt);
        }

        private static void btMobilExportEt(object sender, EventArgs e)
        {
            Button bt = (Button)sender;
            // bt.Parent is Panel2, whose Tag mobilAyarSecildi sets to the chosen item.
            tableTransfer tt = (tableTransfer)bt.Parent.Tag;
            if (tt == null)
            {
                return;
            }
            DatabaseInfo dbi = (DatabaseInfo)bt.Parent.Parent.Tag;
            // The DataTable takes the source table's name. That name is what MobilSetImport checks
            // when the file is read back, and what it uses as the target table.
            DataTable tblData = new DataTable(tt.TableName);
            DataLayer.TabloDoldur(ref tblData, tt.SelectCommand(), dbi);
            if (tblData != null && tblData.Columns.Count > 0)
            {
                using (SaveFileDialog fdlg = new SaveFileDialog())
                {
                    fdlg.Title = "ERP12 Mobil Ayar Export";
                    fdlg.Filter = "Xml File|*.Xml";
                    fdlg.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                    fdlg.FileName = tt.TableName;
                    if (fdlg.ShowDialog() == DialogResult.OK)
                    {
                        tblData.WriteXml(fdlg.FileName, XmlWriteMode.WriteSchema);
                    }
                }
            }
        }

        private static void mobilAyarSecildi(object sender, EventArgs e)
        {
            ComboBox cmbMobilAyarList = (ComboBox)sender;
            ((Label)Utility.nesneBul(cmbMobilAyarList.Parent, "lbBilgi")).Text = "Gönderilecek Tablo : " + ((tableTransfer)cmbMobilAyarList.SelectedItem).TableName;
            // The selection is kept on the shared parent, so the Export handler can find it
            // without a reference to the combo.
            cmbMobilAyarList.Parent.Tag = cmbMobilAyarList.SelectedItem;
        }

        /// <summary>
        /// Only a file whose table is AS_MOBIL_AYARLAR or AS_BELGE_DIZAYN goes on to the confirm
        /// step; any other name returns without a message. Errors in reading, deleting or inserting
        /// are caught and shown. When one is thrown inside the transaction block, disposing the
        /// uncommitted transaction rolls it back.
        /// </summary>
        public void MobilSetImport()
        {
            using (OpenFileDialog fdlg = new OpenFileDialog())
            {

                fdlg.Filter = "Erp12 MobilAyarlar|*.XML";
                fdlg.Title = "Erp12 Mobil Ayar Yükleme";
                string fName = fdlg.ShowDialog() == DialogResult.OK ? fdlg.FileName : "";
                if (fName == "")
                {
                    return;
                }
                try
                {
                    System.Data.DataTable cdata = new System.Data.DataTable();
                    cdata.ReadXml(fName);
                    if (cdata.TableName == "AS_MOBIL_AYARLAR" || cdata.TableName == "AS_BELGE_DIZAYN")
                    {
                        if (MessageBox.Show(cdata.TableName + " Ayarları import edilsin mi?", "UYARI", MessageBoxButtons.YesNo, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button2) != DialogResult.Yes)
                        {
                            return;
                        }
                        // Rows with the same key are deleted first, so SaveDataTable's inserts
                        // replace them instead of colliding. Both run in one transaction, so a
                        // failed insert brings the deleted rows back.
                        using (SqlConnection cn = new SqlConnection(DBI.ConnectionString))
                        {
                            cn.Open();
                            using (SqlTransaction tr = cn.BeginTransaction())
                            {
                                DataTableClear(cdata, tr);
                                SaveDataTable(cdata, tr);
                                tr.Commit();
                            }
                        }
                        MessageBox.Show("Dosya Import Edildi");
                    }
                }
                catch (Exception exc)
                {
                    MessageBox.Show(exc.Message);
                }
            }
        }

        /// <summary>
        /// Builds a single DELETE ... WHERE [key] IN (...) from the key value of every row. The key
        /// is the first primary-key column, or the first column when no key is set. For example,
        /// rows with keys 4, 7 and 12 give DELETE FROM AS_BELGE_DIZAYN WHERE [ID] IN
        /// ('4','7','12').
        /// </summary>
        private void DataTableClear(DataTable tb, SqlTransaction tr)
        {
            if (tb != null)
        	{ 
        		 // PrimaryKey returns an empty array rather than null when no key is set, so only
        		 // the row count decides here. An empty table sends no DELETE.
        		 if (tb.PrimaryKey != null && tb.Rows.Count > 0)
                {
                    List<string> lst = new List<string>();
                    string pkey = tb.PrimaryKey != null && tb.PrimaryKey.Length > 0 ? tb.PrimaryKey[0].ColumnName : tb.Columns[0].ColumnName;
                    if (pkey=="")
                    {
                        return;
                    }
                    foreach (DataRow dr in tb.Rows)
                    {
                        // Every value is quoted with its single quotes doubled, and in the
                        // statement a ] in the column name is doubled inside the brackets.
                        lst.Add("'" + dr[pkey].ToString().Replace("'", "''") + "'");
                    }
                    if (lst.Count > 0)
                    {
                        new SqlCommand("DELETE FROM " + tb.TableName + " WHERE [" + pkey.Replace("]", "]]") + "] IN (" + string.Join(",", lst.ToArray()) + ")", tr.Connection, tr).ExecuteNonQuery();
                    }
                }  
        	}
           
        }

        /// <summary>
        /// WHERE 1=0 returns no rows but gives SqlCommandBuilder the table's columns to generate
        /// commands from. Update then sends an INSERT for each Added row and an UPDATE for each
        /// Modified row of TBL.
        /// </summary>
        private void SaveDataTable(DataTable TBL, SqlTransaction tr)
        {

            using (SqlDataAdapter da = new SqlDataAdapter("SELECT * FROM " + TBL.TableName + " Where 1=0", tr.Connection))
            {
                // SqlClient rejects a command on a connection with a pending local transaction
                // unless the command is enlisted in it, so the select command gets tr.
                da.SelectCommand.Transaction = tr;
                SqlCommandBuilder cb = new SqlCommandBuilder(da);
                da.InsertCommand = cb.GetInsertCommand();
                da.UpdateCommand = cb.GetUpdateCommand();
                da.Update(TBL);
            }
        }
    }

    public class pcEFaturaSerialSquences
    {
        public string PcName { get; set; }
        public string PcCode { get; set; }
        public string SeriName { get; set; }
        public Int64 StartValue { get; set; }
    }
}
