/*
 * Holds the installer's helpers and the permission-group transfer logic. Utility searches child
 * controls, strips characters from names, and copies this PC's e-document sequence values to a
 * server database. It also sends one named table through EsZamanlama and schedules a daily backup
 * through BackupSet. YetkiTransfer needs yetkiDBI set first. It fills a SplitContainer's second
 * panel with a group picker: SContainer.Tag carries the DatabaseInfo and Panel2.Tag carries the
 * chosen DataRow, which the export button reads. Export writes a group and its YETKILER rows as
 * XML with schema, and import rebuilds them under new sequence IDs.
 */
using ErpKurulumArac.Arsiv;
using ErpKurulumArac.Diger;
using ErpKurulumArac.EZ;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml;

namespace ErpKurulumArac
{
    public static class Utility
    {
        public static List<TransferTable> tablos = new List<TransferTable>();
        public static ArsivYonet Arsivler;
        /// <summary>
        /// Only direct children of Parent are checked, not nested ones. The first control whose
        /// Name equals the argument exactly is returned, and null is returned when none matches.
        /// </summary>
        public static Control nesneBul(Control Parent, string Name)
        {
            foreach (Control c in Parent.Controls)
            {
                if (c.Name == Name)
                    return c;
            }
            return null;
        }

        public static string AppPath { get; set; }
        /// <summary>
        /// Removes only the eight characters &gt; ! = &amp; + / . and comma; spaces and everything
        /// else are kept, so "A/B. Grup" becomes "AB Grup". A null argument throws.
        /// </summary>
        public static string FileNameClear(string ad)
        {
            return ad.Replace(">", "").Replace("!", "").Replace("=", "").Replace("&", "").Replace("+", "").Replace("/", "").Replace(".", "").Replace(",", "");
        }

        //* SequenceDegrelerini Hedide kaydeder
        public static void EFaturaSerileriniGonder(DatabaseInfo localDBI, DatabaseInfo serverDBI)
        {
            PcControl pc = new PcControl();
            string PC = pc.PcKod();
            //İlgili Pc Deki Value Çekiliyor
            DataTable TblPC = new DataTable("PC_AD");
            // A null PC code becomes an empty literal, and single quotes are doubled to keep the
            // literal closed.
            DataLayer.TabloDoldur(ref TblPC, "SELECT * FROM PC_AD WHERE KOD='" + (PC ?? "").Replace("'", "''") + "'", localDBI);
            // If no PC_AD row matches, the method ends without any message.
            if (TblPC != null && TblPC.Rows.Count > 0)
            {
                DataRow R = TblPC.Rows[0];
                List<pcEFaturaSerialSquences> sqs = new List<pcEFaturaSerialSquences>();
                // Each of the four series columns adds an entry only when it is neither DBNull nor
                // empty. StartValue 0 marks an entry with no local value yet.
                if (R["POS_E_FATURA_SERI"] != System.DBNull.Value && R["POS_E_FATURA_SERI"].ToString() != "")
                    sqs.Add(new pcEFaturaSerialSquences()
                    {
                        PcName = R["AD"].ToString(),
                        PcCode = R["KOD"].ToString(),
                        SeriName = R["POS_E_FATURA_SERI"].ToString(),
                        StartValue = 0
                    });
                if (R["POS_E_ARSIV_SERI"] != System.DBNull.Value && R["POS_E_ARSIV_SERI"].ToString() != "")
                    sqs.Add(new pcEFaturaSerialSquences()
                    {
                        PcName = R["AD"].ToString(),
                        PcCode = R["KOD"].ToString(),
                        SeriName = R["POS_E_ARSIV_SERI"].ToString(),
                        StartValue = 0
                    });
                if (R["POS_E_IRSALIYE_SERI"] != System.DBNull.Value && R["POS_E_IRSALIYE_SERI"].ToString() != "")
                    sqs.Add(new pcEFaturaSerialSquences()
                    {
                        PcName = R["AD"].ToString(),
                        PcCode = R["KOD"].ToString(),
                        SeriName = R["POS_E_IRSALIYE_SERI"].ToString(),
                        StartValue = 0
                    });
                if (R["POS_E_MUSTAHSIL_SERI"] != System.DBNull.Value && R["POS_E_MUSTAHSIL_SERI"].ToString() != "")
                    sqs.Add(new pcEFaturaSerialSquences()
                    {
                        PcName = R["AD"].ToString(),
                        PcCode = R["KOD"].ToString(),
                        SeriName = R["POS_E_MUSTAHSIL_SERI"].ToString(),
                        StartValue = 0
                    });
                // Distinct applies only to the IN list. Two columns naming the same series still
                // give two entries in sqs, and both receive the same value below.
                string[] Seqnames = sqs.Select(g => g.SeriName).Distinct().ToArray();
                DataTable tblSeq = new DataTable("Seq");
                DataLayer.TabloDoldur(ref tblSeq, "select * from sys.sequences where name in ('" + String.Join("','", Seqnames.Select(n => n.Replace("'", "''"))) + "')", localDBI);
                if (tblSeq != null && tblSeq.Rows.Count > 0)
                {
                    foreach (pcEFaturaSerialSquences ss in sqs)
                    {
                        // The DataTable filter needs the same quote doubling as SQL; an entry with
                        // no matching sequence keeps StartValue 0.
                        if (tblSeq.Select("name='" + ss.SeriName.Replace("'", "''") + "'").Length > 0)
                            ss.StartValue = Convert.ToInt64(tblSeq.Select("name='" + ss.SeriName.Replace("'", "''") + "'")[0]["current_Value"]);

                    }
                    tblSeq.Dispose();
                }
                // When no entry got a positive value, including when no local sequence was found
                // at all, the "not found" message is shown instead.
                if (sqs.Count(s => s.StartValue > 0) > 0)
                {
                    if (MessageBox.Show("Bu bilgisayardaki E Belge SeriNumara Bilgisi  Merkez Bilgisayara gönderilsin mi?", pc.ToString(), MessageBoxButtons.YesNo, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1) == System.Windows.Forms.DialogResult.Yes)
                    {
                        string sonuc = "İşlem Durumu";
                        // Only series with a local value are sent; one with no local sequence
                        // (StartValue 0) is left as it is on the server.
                        foreach (pcEFaturaSerialSquences ss in sqs.Where(s => s.StartValue > 0))
                        {
                            // Sends the next unused number: a local current_value of 1500 makes
                            // the server sequence start or restart at 1501. It is created if
                            // absent and altered otherwise. Each series' outcome is appended as
                            // Tamam or Eklenemedi.
                            if (DataLayer.SQLCalistir("DECLARE @SeqName NVarChar(Max)='" + ss.SeriName.Replace("'", "''") + "',@SeqVal Bigint=" + (ss.StartValue + 1).ToString() + @"
if Not Exists(select * from sys.sequences where name=@SeqName )
BEGIN
	Declare @CreateCmd NVarChar(Max)='CREATE SEQUENCE [dbo].'+QUOTENAME(@SeqName)+' 
 AS [int]
 START WITH '+Cast(@SeqVal as nvarchar(max))+'
 INCREMENT BY 1
 MINVALUE 1
 MAXVALUE 2147483647
 NO CACHE '
	Exec(@CreateCmd)
END
ELSE
BEGIN
	Declare @AlterCmd NVarChar(Max)='ALTER SEQUENCE '+QUOTENAME(@SeqName)+'  
    RESTART WITH '+Cast(@SeqVal as nvarchar(max))+'  
    INCREMENT BY 1  
    MINVALUE 1  
    MAXVALUE 2147483647 
    NO CACHE '
	Exec(@AlterCmd)
END", serverDBI, 30))
                                sonuc += "\r\n" + ss.SeriName + " (" + (ss.StartValue + 1).ToString() + ") > Tamam";
                            else
                                sonuc += "\r\n" + ss.SeriName + " (" + (ss.StartValue + 1).ToString() + ") > Eklenemedi";
                        }
                        // One summary lists every attempted series with the value it was sent.
                        MessageBox.Show(sonuc);
                    }
                }
                else
                {
                    MessageBox.Show("Seri Numaralara ait Sequences bulunamadı");
                }
            }
        }

        ////Tablo Adı Sorarak tabloyu merkeze yazdırır
        public static void EzTabloAl(DatabaseInfo localDBI, DatabaseInfo serverDBI, ListBox listEsZaman)
        {
            // Nothing is transferred unless the dialog returns OK. The typed name is passed as
            // given.
            InputBox ib = new InputBox("Tablo Adı", "Güncellenecek tablo adını giriniz", "");

            if (ib.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                string tName = ib.InputValue;
                EsZamanlama esz = new EsZamanlama(localDBI.ConnectionString, serverDBI.ConnectionString, listEsZaman);
                // SonSeqID is set before TabloGuncelle runs, for this single-table transfer.
                esz.SonSeqID = long.MaxValue;
                esz.TabloGuncelle(new TransferTable(tName, 0, ""));
            }

        }

        /// <summary>
        /// Needs a folder choice first; without one, it returns before asking for a time.
        /// </summary>
        public static void YedeklemeSet(ErpAyarlar ErpAyar, DatabaseInfo backupDBI)
        {
            DatabaseInfo dbi = backupDBI;
            string yedekPath = GetBackupPath();
            if (yedekPath == "")
            {
                MessageBox.Show("Yekleme Yapılacak Klasörü Seçmelisiniz");
                return;
            }
            // Defaults to today at midnight. A cancelled or rejected time entry leaves the backup
            // at 00:00 with no warning.
            DateTime zaman = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day);
            // The regex allows -, : or h as the separator, but the Split(':') test also requires a
            // colon, so only two-digit HH:mm passes. "21:45" gives today 21:45, while "7:30" fails
            // and keeps midnight.
            System.Text.RegularExpressions.Regex regx = new System.Text.RegularExpressions.Regex("^(?:[01][0-9]|2[0-3])[-:h][0-5][0-9]$");
            InputBox ib = new InputBox("Yedekleme Zamanı", "Saat kaçta yedek alınacak (HH:mm):", DateTime.Now.ToString("HH:mm"));
            if (ib.ShowDialog() == System.Windows.Forms.DialogResult.OK && ib.InputValue.Split(':').Length>1 && regx.IsMatch(ib.InputValue))
            {
                double saat=0;
                double.TryParse(ib.InputValue.Split(':')[0], out  saat);
                double dakika = 0;
                double.TryParse(ib.InputValue.Split(':')[1], out dakika);
                zaman = zaman.AddHours(saat);
                zaman = zaman.AddMinutes(dakika);
            }
            // With a null backupDBI, nothing is scheduled and no message appears, even though a
            // folder was chosen.
            if (dbi != null)
            {
                // BackupSet's static fields must all be set before GunlukYedekGorevOlustur, and
                // appPath before BatchFileControl.
                BackupSet.appPath = Application.StartupPath;
                BackupSet.BatchFileControl();
                BackupSet.yedekPath = yedekPath;
                BackupSet.zaman = zaman;
                BackupSet.GunlukYedekGorevOlustur(dbi.Host, dbi.DataCatalog);
                MessageBox.Show("Windows Görev Zamanlayıcı üzerinde Yedekleme ayarı yapıldı\r\n Zamanlama için ayarları Windows Görev Zamanlayıcı'dan yapabilirsiniz.", "BİLGİ", MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1);
            }

        }

        /// <summary>
        /// Returns an empty string when the dialog is cancelled; YedeklemeSet tests for exactly
        /// that.
        /// </summary>
        private static string GetBackupPath()
        {
            FolderBrowserDialog fd = new FolderBrowserDialog();
            fd.Description = "Yedekleme Yapılacak Klasörü Seçiniz";
            if (fd.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                return fd.SelectedPath;
            }
            return "";
        }
    }

    class YetkiTransfer
    {
        /// <summary>
        /// Must be set before ShowExportPanel or ImportYetkiGrup, since both query through it.
        /// </summary>
        public DatabaseInfo yetkiDBI { get; set; }
        public YetkiTransfer()
        {

        }
        internal void ShowExportPanel(ref SplitContainer SContainer)
        {
            DataTable tbl = new DataTable();
            // The LEFT JOIN on 1=0 yields one all-null row per FIRMASABITLERI row, shaped like
            // YETKI_GRUP. These null rows sort first under ORDER BY AD and act as a blank entry
            // above the real groups.
            DataLayer.TabloDoldur(ref tbl, "SELECT R.* FROM FIRMASABITLERI F LEFT JOIN YETKI_GRUP R ON 1=0 UNION ALL SELECT * FROM YETKI_GRUP  ORDER BY AD", yetkiDBI);
            // btExportEt reaches this value through the button's parent (Panel2) and its parent,
            // the SplitContainer.
            SContainer.Tag = yetkiDBI;
            CreatePanel(SContainer, tbl);
        }

        private void CreatePanel(SplitContainer SContainer, DataTable TBL)
        {
            System.Windows.Forms.Label label1 = new System.Windows.Forms.Label();
            System.Windows.Forms.ComboBox comboBox1 = new System.Windows.Forms.ComboBox();
            System.Windows.Forms.Button btExport = new System.Windows.Forms.Button();
            System.Windows.Forms.Label lbBilgi = new System.Windows.Forms.Label();

            label1.AutoSize = true;
            label1.Location = new System.Drawing.Point(14, 16);
            label1.Name = "lbYetkiGrup";
            label1.Size = new System.Drawing.Size(54, 13);
            label1.TabIndex = 0;
            label1.Text = "Yetki Grup";
            // 
            // comboBox1
            // 
            comboBox1.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            comboBox1.FormattingEnabled = true;
            comboBox1.Location = new System.Drawing.Point(74, 13);
            comboBox1.Name = "cmbYetkiGrupList";
            comboBox1.Size = new System.Drawing.Size(258, 21);
            comboBox1.TabIndex = 4;
            // 
            // btExport
            // 
            btExport.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            btExport.Location = new System.Drawing.Point(338, 12);
            btExport.Name = "btExport";
            btExport.Size = new System.Drawing.Size(96, 22);
            btExport.TabIndex = 2;
            btExport.Text = "Yetki Grup Export";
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
            lbBilgi.Text = "YetkiGrup Bilgisi";

            SContainer.Panel2.Controls.Add(lbBilgi);
            SContainer.Panel2.Controls.Add(comboBox1);
            SContainer.Panel2.Controls.Add(label1);
            SContainer.Panel2.Controls.Add(btExport);

            TBL.DefaultView.Sort = "AD";
            // The handlers are attached after binding, so the binding's initial selection does not
            // set Panel2.Tag. Until the user picks a group, the export button does nothing.
            comboBox1.DataSource = TBL;
            comboBox1.DisplayMember = "AD";
            comboBox1.ValueMember = "ID";
            comboBox1.SelectedIndexChanged += new System.EventHandler(yetkiSecildi);
            btExport.Click += new System.EventHandler(btExportEt);
        }

        /// <summary>
        /// Exports the group stored in Panel2.Tag together with its YETKILER rows into a single
        /// DataSet file.
        /// </summary>
        private void btExportEt(object sender, EventArgs e)
        {
            Button b = (Button)sender;
            DatabaseInfo dbi = (DatabaseInfo)(b.Parent.Parent.Tag);
            DataRow R = (DataRow)b.Parent.Tag;
            // With the blank entry or no group chosen yet, nothing is exported.
            if (R == null)
                return;
            // ID is written into the filter unquoted, so this relies on ID being numeric. The
            // result is a detached copy holding only the selected group row.
            DataTable grupTablo = R.Table.Select("ID=" + R["ID"].ToString()).CopyToDataTable();
            grupTablo.TableName = "YETKI_GRUP";
            DataTable yetkilerTablo = new DataTable();
            DataLayer.TabloDoldur(ref yetkilerTablo, "SELECT * FROM YETKILER WHERE YETKI_GRUP=" + R["ID"].ToString(), dbi);
            yetkilerTablo.TableName = "YETKILER";
            DataSet exportSet = new DataSet();
            exportSet.Tables.Add(grupTablo);
            exportSet.Tables.Add(yetkilerTablo);
            // The suggested file name is the group name with the FileNameClear characters and
            // spaces removed.
            string dosyaAdi = Utility.FileNameClear(R["AD"].ToString());
            using (SaveFileDialog fdl = new SaveFileDialog()
            {
                Title = "ERP12 Yetki Grup Export",
                Filter = "ERP12 Yetki Grup|*.erpYetki",
                InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal),
                FileName = dosyaAdi.Replace("..!", "").Replace(" ", "")
            })
            {
                if (fdl.ShowDialog() == DialogResult.OK)
                {
                    // The schema is written alongside the data so ImportYetkiGrup can read the
                    // tables back with their column types.
                    exportSet.WriteXml(fdl.FileName, XmlWriteMode.WriteSchema);
                    MessageBox.Show("Yetki Dosyası Oluştu", "BİLGİ", MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
            }
        }

        private void yetkiSecildi(object sender, EventArgs e)
        {
            ComboBox cb = (ComboBox)sender;
            // Finds the info label by its Name among Panel2's direct children; if it is missing,
            // only the label update is skipped.
            Label lb = (Label)Utility.nesneBul(cb.Parent, "lbBilgi");
            if (cb.SelectedIndex > -1)
            {
                // The blank entry's DBNull value matches no group.
                DataRow[] secilenler = cb.SelectedValue == DBNull.Value ? new DataRow[0] : ((DataTable)(cb.DataSource)).Select("ID=" + cb.SelectedValue.ToString());
                if (secilenler.Length > 0)
                {
                    // Storing the row in the panel's Tag is how the chosen group reaches
                    // btExportEt.
                    cb.Parent.Tag = secilenler[0];
                    if (lb != null)
                        lb.Text = secilenler[0]["AD"].ToString() + " Yetki Grubu Seçildi.";
                }
                else
                {
                    cb.Parent.Tag = null;
                    if (lb != null)
                        lb.Text = "Yetki Seçiniz";
                }
            }
        }

        /// <summary>
        /// Creates a new group from a file written by btExportEt. Original IDs are never reused,
        /// and new ones come from the YETKI_GRUP and YETKILER sequences.
        /// </summary>
        public void ImportYetkiGrup()
        {
            string YdPath = string.Empty;
            using (OpenFileDialog ofd = new OpenFileDialog()
            {
                Title = "ERP12 Yetki Grup Import",
                Filter = "ERP12 Yetki Grup|*.erpYetki",
                InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal)
            })
            {
                if (ofd.ShowDialog() == DialogResult.OK)
                {
                    YdPath = ofd.FileName;
                }
                else
                {
                    return;
                }
            }

            DataSet TmpData = new DataSet();
            if (YdPath == string.Empty) return;
            try
            {
                // DTDs are prohibited and no external resources are resolved, so a file containing
                // a DTD ends up in the catch below.
                using (XmlReader xr = XmlReader.Create(YdPath, new XmlReaderSettings() { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null }))
                {
                    TmpData.ReadXml(xr);
                }
            }
            catch (Exception err)
            {
                MessageBox.Show("Dosya Açılamadı\r\n\r\n" + err.Message);
                return;
            }
            // The file needs a YETKI_GRUP table with at least one row; only its first row is used.
            if (!TmpData.Tables.Contains("YETKI_GRUP") || TmpData.Tables["YETKI_GRUP"].Rows.Count == 0)
            {
                MessageBox.Show("Dosya Uygun Değil");
                return;
            }
            //Yetki grup oluşturmak
            DataTable tbl = new DataTable();
            // WHERE 1=0 returns only the columns, giving an empty table with the server's schema
            // to add the new row to.
            DataLayer.TabloDoldur(ref tbl, "SELECT * FROM YETKI_GRUP WHERE 1=0", yetkiDBI);
            tbl.TableName = "YETKI_GRUP";
            DataRow newR = tbl.NewRow();
            long YGID = DataLayer.SQLSequences("YETKI_GRUP", yetkiDBI);
            newR["ID"] = YGID;
            // The new ID is appended to the name, so "Kasa" with ID 42 becomes "Kasa - 42". The
            // closing message asks the user to rename it.
            newR["AD"] = TmpData.Tables["YETKI_GRUP"].Rows[0]["AD"].ToString() + " - " + YGID.ToString();
            // Other columns are copied only when the file has a column of the same name; the rest
            // keep the new row's defaults.
            foreach (DataColumn c in tbl.Columns)
            {
                if (c.ColumnName == "ID" || c.ColumnName == "AD")
                    continue;
                else if (TmpData.Tables["YETKI_GRUP"].Columns.Contains(c.ColumnName))
                    newR[c.ColumnName] = TmpData.Tables["YETKI_GRUP"].Rows[0][c.ColumnName];
            }
            tbl.Rows.Add(newR);
            // The group is saved before its permissions. If the file has no YETKILER rows, the
            // group is created with no permissions.
            DataLayer.DataTableSave(tbl, yetkiDBI);

            if (TmpData.Tables.Contains("YETKILER") && TmpData.Tables["YETKILER"].Rows.Count > 0)
            {
                DataTable yetkiler = new DataTable();
                DataLayer.TabloDoldur(ref yetkiler, "SELECT * FROM YETKILER WHERE 1=0", yetkiDBI);
                foreach (DataRow r in TmpData.Tables["YETKILER"].Rows)
                {
                    DataRow newY = yetkiler.NewRow();
                    // Each permission gets its own new ID and points at the new group. Only YETKI
                    // and SIRA are taken from the file.
                    long ID = DataLayer.SQLSequences("YETKILER", yetkiDBI);
                    newY["ID"] = ID;
                    newY["YETKI_GRUP"] = YGID;
                    newY["YETKI"] = r["YETKI"];
                    newY["SIRA"] = r["SIRA"];
                    yetkiler.Rows.Add(newY);
                }
                yetkiler.TableName = "YETKILER";
                DataLayer.DataTableSave(yetkiler, yetkiDBI);
            }

            MessageBox.Show("Yetki Grubu Oluşturuldu.\r\n\r\nŞimdi Erp12 içerisindeki Yetkiler menüsünden Yetki Adını düzeltiniz.", "Bilgi", MessageBoxButtons.OK, MessageBoxIcon.Information);

        }

    }
}
