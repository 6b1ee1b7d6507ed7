/*
 * Adds and drops user-defined columns on a fixed set of ERP tables in a SQL Server database, using
 * DatabaseInfo for the connection and DataLayer for every query. The table combo is filled from
 * sys.tables. Picking a table lists its KT_ columns and, for FIS, SIPARIS and their detail tables,
 * shows checkboxes for the paired table as an extra target. Adding a column runs AlanTurKontrol
 * first and then AlanAdKontrol, which set the shared alanTip and alanAd fields that AlanEkle
 * reads, so that order must hold. When a column also goes onto a paired table, its name is
 * recorded in SIPARIS_FIS_AKTARILAN_EK_KOLONLAR and two procedures are rewritten to select it;
 * dropping a column rewrites the same procedures.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace ErpKurulumArac
{
    public partial class KTAlanlar : Form
    {

        /// <summary>
        /// Connection info handed to every DataLayer call on this form.
        /// </summary>
        private DatabaseInfo dbi;
        /// <summary>
        /// Holds object_id and name of the offered tables and is bound as cmbTablo's data source.
        /// </summary>
        private DataTable tbTables;
        /// <summary>
        /// Set by AlanTurKontrol from the selected type; AlanAdKontrol and AlanEkle read it, so
        /// they must run after that check.
        /// </summary>
        private KtAlanTip alanTip;
        /// <summary>
        /// Final column name including its prefix, set by AlanAdKontrol and read by AlanEkle and
        /// SiparisFisEkAlanEkle.
        /// </summary>
        private string alanAd = "";
        public KTAlanlar(DatabaseInfo _dbi)
        {
            dbi = _dbi;
            // loadTables only fills a DataTable and touches no control, so it can run before
            // InitializeComponent; loadObjects binds cmbTablo and needs the controls to exist.
            loadTables();
            InitializeComponent();
            loadObjects();
            // The order of these items is the combo's index order. BigInt carries the same "Tam
            // Sayı" caption as Int, and picking it makes AlanAdKontrol use the FK_ prefix instead
            // of KT_.
            cmbAlanTur.Items.Add(new KtAlanTip("Metin", SqlDbType.NVarChar));
            cmbAlanTur.Items.Add(new KtAlanTip("Tarih Saat", SqlDbType.DateTime));
            cmbAlanTur.Items.Add(new KtAlanTip("Tarih", SqlDbType.Date));
            cmbAlanTur.Items.Add(new KtAlanTip("Tam Sayı", SqlDbType.Int));
            cmbAlanTur.Items.Add(new KtAlanTip("Ondalıklı Sayı", SqlDbType.Decimal));
            cmbAlanTur.Items.Add(new KtAlanTip("Doğru Yanlış", SqlDbType.Bit));
            cmbAlanTur.Items.Add(new KtAlanTip("Tam Sayı", SqlDbType.BigInt));

        }

        /// <summary>
        /// Doubles single quotes so a value can sit inside a '...' SQL literal, e.g. O'Neil becomes
        /// O''Neil; null becomes an empty string.
        /// </summary>
        private static string SqlText(string value)
        {
            return (value ?? "").Replace("'", "''");
        }

        /// <summary>
        /// Bracket-quotes an identifier and doubles any closing bracket inside it, e.g. a]b becomes
        /// [a]]b].
        /// </summary>
        private static string SqlName(string value)
        {
            return "[" + (value ?? "").Replace("]", "]]") + "]";
        }

        private void loadObjects()
        {
            // tbTables is passed by ref to TabloDoldur, so it is checked before it is bound.
            if (tbTables != null)
            {
                cmbTablo.DataSource = tbTables;
                cmbTablo.DisplayMember = "name";
                cmbTablo.ValueMember = "object_id";
            }
        }

        private void loadTables()
        {
            // Only tables whose names appear in this list and exist in the database are offered,
            // sorted by name.
            string selQ = "SELECT object_id,name " +
            " FROM sys.tables " +
            " where name in " +
            "('BANKA','BANKA_HESAP','BANKA_KART','BANKA_KREDI','BANKA_POS','BANKA_TELEFON','CARI','CARI_ADRES','CARI_ANLASMA_DETAY','CARI_BANKA','CARI_CIRO_HEDEFLERI','CARI_DOKUMANLAR','CARI_GRUP','CARI_PERAKENDE','CARI_TELEFON','CARI_YETKILILER','DOVIZ_AD','FINANS_CEK','FINANS_DETAY','FINANS_SENET','FIS','FIS_DETAY','FIS_RECETE','KASA_AD','KIMLIK_BILGILERI','LOKASYON','LOKASYON_CIRO_HEDEFLERI','LOKASYONTALEP','LOKASYONTALEP_DETAY','PROJE','RECETE','RECETE_DETAY','RECETE_URETIM_SUREC','RECETE_URETIM_SUREC_DETAY','SAYIM','SAYIM_DETAY','SIPARIS','SIPARIS_DETAY','STOK','STOK_BARKOD','STOK_BEDEN','STOK_BIRIM','STOK_BIRLIKTE_SATILANLAR','STOK_CARI_KOD','STOK_CINSI','STOK_DROP','STOK_FIYAT_AD','STOK_GRUP','STOK_MARKA','STOK_RENK','STOK_RENK_RESIM','STOK_SEVIYE','STOK_STOK_BIRIM','STOK_STOK_BIRIM_FIYAT','STOK_TEVKIF_LESTE','STOK_VERGI','ULKE','URETIM_PLAN','URETIM_PLAN_DETAY','YAZARKASA_MARKASI','YETKILER') order by name";


            // A reload reuses the existing DataTable.
            if (tbTables == null)
                tbTables = new DataTable("Tables");
            DataLayer.TabloDoldur(ref tbTables, selQ, dbi);
        }
        private void cmbTablo_SelectedIndexChanged(object sender, EventArgs e)
        {
            AciklamaReset();
            if (cmbTablo.SelectedIndex > -1)
            {
                DataRowView drv = (DataRowView)cmbTablo.SelectedItem;
                string tableName = drv["Name"].ToString();
                // The status bar shows the selected table's object_id.
                tsAciklama.Text = drv["object_id"].ToString();
                // The extra-table checkboxes are rebuilt before the column list, and btKTEkle
                // later reads them to decide where else a new column goes.
                ekTabloGoster(drv, tableName);
                tabloKolonlariniGoster(drv);

            }
        }

        private void tabloKolonlariniGoster(DataRowView tableView)
        {
            // object_id is converted to a number before it is put into the query text.
            long objectId = Convert.ToInt64(tableView["object_id"]);
            DataTable columns = new DataTable();
            // KT_ columns without a description, for example when the label could not be set,
            // are listed by their column name.
            DataLayer.TabloDoldur(ref columns, "select c.column_id,c.name,t.name type,c.max_length,c.scale,Coalesce(p.value,c.name) name2 from sys.all_columns c inner join sys.types t on t.user_type_id=c.user_type_id left join sys.extended_properties p on p.major_id=c.object_id and p.minor_id=c.column_id and p.name='MS_Description' WHERE c.name like 'KT_%' AND c.object_id=" + objectId.ToString(), dbi);
            if (columns != null && columns.Columns.Count > 0)
            {
                // The list shows name2, the description or else the name. btSil and
                // AlanVeriKontrol read the raw "name" column from the selected row.
                listBox1.DataSource = columns;
                listBox1.DisplayMember = "name2";
                listBox1.ValueMember = "column_id";
            }
            else
            {
                listBox1.DataSource = null;
            }
        }

        private void ekTabloGoster(DataRowView tableView, string selTableName)
        {
            // Only these four tables get extra targets; for any other table the panel stays empty,
            // which btKTEkle treats as no extra tables.
            string[] sTables = { "FIS_DETAY", "SIPARIS_DETAY", "FIS", "SIPARIS" };
            listEkTablo.Controls.Clear();
            if (sTables.Contains(selTableName))
            {
                // "|" on two bools evaluates both comparisons and gives the same result as "||".
                if (tableView["Name"].ToString() == "FIS" | tableView["Name"].ToString() == "SIPARIS")
                {
                    // The selected table's own box is checked and greyed, and the paired box
                    // starts unchecked. For example, picking FIS shows FIS fixed and SIPARIS
                    // tickable.
                    CheckBox[] cb = { new CheckBox { Name = "FIS", Text = "FIS",Checked=selTableName=="FIS", Enabled=selTableName!="FIS" }, new CheckBox { Name = "SIPARIS", Text = "SIPARIS", Checked = selTableName == "SIPARIS", Enabled = selTableName != "SIPARIS" } };
                    listEkTablo.Controls.AddRange(cb);
                }
                if (tableView["Name"].ToString() == "FIS_DETAY" | tableView["Name"].ToString() == "SIPARIS_DETAY")
                {
                    CheckBox[] cb = { new CheckBox { Name = "FIS_DETAY", Text ="FIS_DETAY", Checked = selTableName == "FIS_DETAY", Enabled = selTableName != "FIS_DETAY" }, new CheckBox { Name = "SIPARIS_DETAY", Text = "SIPARIS_DETAY", Checked = selTableName == "SIPARIS_DETAY", Enabled = selTableName != "SIPARIS_DETAY" } };

                    listEkTablo.Controls.AddRange(cb);
                }
            }
        }

        private void cmbAlanTur_SelectedIndexChanged(object sender, EventArgs e)
        {
            AciklamaReset();
            // SelectedIndex is -1 after YeniAlan resets the combo, and in that case all size
            // fields are hidden.
            if (cmbAlanTur.SelectedIndex >= 0)
            {
                TipSecim();
            }
            else
            {
                txLength.Visible = false;
                lbLength.Visible = false;
                lbScale.Visible = false;
                txScale.Visible = false;
            }
        }
        /// <summary>
        /// Clears the status-bar message and its red colour. Every edit calls this, so an earlier
        /// error disappears.
        /// </summary>
        private void AciklamaReset()
        {
            tsAciklama.Text = "";
            tsAciklama.ForeColor = Color.Black;
        }

        /// <summary>
        /// Hides all size fields first, then shows only what the type needs. NVarChar defaults to
        /// length 50 and Decimal to 18 and 8, giving decimal(18,8). Other types take no size.
        /// </summary>
        private void TipSecim()
        {
            txLength.Visible = false;
            lbLength.Visible = false;
            lbScale.Visible = false;
            txScale.Visible = false;
            KtAlanTip secilenTip = (KtAlanTip)cmbAlanTur.SelectedItem;
            if (secilenTip.SqlType == SqlDbType.NVarChar)
            {
                lbLength.Text = "Boyu";
                txLength.Text = "50";
                lbLength.Visible = true;
                txLength.Visible = true;
            }
            if (secilenTip.SqlType == SqlDbType.Decimal)
            {
                lbLength.Text = "Boyu";
                txLength.Text = "18";
                lbScale.Text = "Ondalık";
                txScale.Text = "8";
                lbLength.Visible = true;
                txLength.Visible = true;
                lbScale.Visible = true;
                txScale.Visible = true;
            }

        }

        private void txAlanAd_Leave(object sender, EventArgs e)
        {
            // Fills the label only while it is empty, so a label the user typed is kept. The first
            // character is upper-cased and the rest lower-cased with underscores turned to spaces,
            // e.g. URUN_KODU becomes "Urun kodu".
            if (txAlanAd.Text.Trim().Length > 0 & txLabel.Text.Trim().Length == 0)
            {
                txLabel.Text = txAlanAd.Text.Trim().Substring(0, 1).ToUpper();
                if (txAlanAd.Text.Trim().Length > 1)
                    txLabel.Text += txAlanAd.Text.Trim().Substring(1, txAlanAd.Text.Trim().Length - 1).ToLower().Replace("_", " ");
            }

        }

        private void txAlanAd_KeyPress(object sender, KeyPressEventArgs e)
        {
            // A typed space is swapped for an underscore, so typed names contain no spaces.
            if (e.KeyChar == (char)Keys.Space)
            {
                e.KeyChar = '_';
                e.Handled = false;
            }
        }

        private void btKTEkle_Click(object sender, EventArgs e)
        {
            // Both checks return true to mean stop. The type check must come first because it sets
            // alanTip, which the name check needs.
            if (AlanTurKontrol())
                return;
            if (AlanAdKontrol())
                return;
            if (MessageBox.Show("Kullanıcı Tanımlı Alan eklensin mi?", "UYARI", MessageBoxButtons.YesNo, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button2) == DialogResult.No)
                return;


            // The column goes onto the selected table first; cmbTablo.Text is its display name.
            if (!AlanEkle(cmbTablo.Text))
            {
                tsAciklama.Text = "Alan Eklenemedi";
                tsAciklama.ForeColor = Color.Red;
                return;
            }
            // The list is refreshed straight away, so the new column shows even if a later step
            // fails.
            tabloKolonlariniGoster((DataRowView)cmbTablo.SelectedItem);
            if (listEkTablo.Controls.Count == 0)
            {
                YeniAlanPanelKapat();
                return;
            }
            if (listEkTablo.Controls.Count > 0)
            {
                bool ekOk = false;
                // The selected table's own box is checked but skipped by the name test. A failure
                // stops the loop and leaves the tables already altered as they are.
                foreach (CheckBox check in listEkTablo.Controls)
                {
                    if (check.GetType().Name == "CheckBox" && check.Checked && check.Name != cmbTablo.Text)
                    {
                        if (!AlanEkle(check.Text))
                        {
                            tsAciklama.Text = "Alan Eklenemedi";
                            tsAciklama.ForeColor = Color.Red;
                            return;
                        }
                        ekOk = true;
                    }
                }
                // Only when at least one extra table received the column is the name recorded and
                // are both procedures rewritten.
                if (ekOk)
                {
                    SiparisFisEkAlanEkle();
                    ProcedureUpdate("FIS_ICIN_FIS_SEC");
                    ProcedureUpdate("FIS_ICIN_SIPARIS_SEC");
                    tabloKolonlariniGoster((DataRowView)cmbTablo.SelectedItem);
                }
            }
            YeniAlanPanelKapat();
        }

        private void ProcedureUpdate(string procedureName)
        {
            // The procedure body is read as text, rewritten and re-run with its leading CREATE
            // PROCEDURE turned into ALTER; a CREATE elsewhere in the body stays.
            string procQ = DataLayer.SQLString("select m.definition from sys.all_sql_modules m inner join sys.procedures p on p.object_id=m.object_id where p.name='" + SqlText(procedureName) + "'", "", dbi);
            if (procQ == "")
                return;
            // FIS_ICIN_SIPARIS_SEC is matched to SIPARIS_DETAY, and the other procedure to
            // FIS_DETAY.
            string tableName = "FIS_DETAY";
            if (procedureName.Contains("SIPARIS"))
            {
                tableName = "SIPARIS_DETAY";
            }
            string addFields = DataLayer.SQLString("DECLARE @ALANLAR NVARCHAR(MAX)='/*EKALAN*/\r\n'+(SELECT  ',dbo." + tableName + ".'+G.AD FROM SIPARIS_FIS_AKTARILAN_EK_KOLONLAR G INNER JOIN sys.all_columns c on c.name=G.AD INNER JOIN sys.tables t on t.object_id=c.object_id where t.Name='" + tableName + "' FOR XML PATH(''))+'\r\n/*EKALAN*/' SELECT @ALANLAR", "", dbi);
            if (addFields == "")
            {
                string[] procQSP1 = procQ.Split(new string[] { "/*EKALAN*/" }, StringSplitOptions.RemoveEmptyEntries);
                if (procQSP1.Length >= 3)
                    DataLayer.SQLCalistir(DataLayer.ProcedureAlter(procQSP1[0] + "\r\n/*EKALAN*/\r\n" + String.Join("", procQSP1, 2, procQSP1.Length - 2)), dbi);
                return;
            }
            string[] procQSP = procQ.Split(new string[] { "/*EKALAN*/" }, StringSplitOptions.RemoveEmptyEntries);
            // Two parts means the body holds a single marker, and it is replaced by the full
            // block, which restores the marker pair.
            if (procQSP.Length == 2)
            {
                DataLayer.SQLCalistir(DataLayer.ProcedureAlter(procQ.Replace("/*EKALAN*/", addFields)), dbi);
                return;
            }
            if (procQSP.Length > 2)
            {
                // With a marker pair, the old list in part 1 is replaced by the new block. Parts
                // from index 2 on are rejoined without marker text between them.
                DataLayer.SQLCalistir(DataLayer.ProcedureAlter(procQSP[0] + addFields + String.Join("", procQSP, 2, procQSP.Length - 2)), dbi);
            }
        }

        private void SiparisFisEkAlanEkle()
        {
            // Does nothing when the name is already recorded.
            long ekKolonId = DataLayer.SQLInt64("SELECT TOP 1 ID FROM SIPARIS_FIS_AKTARILAN_EK_KOLONLAR WHERE AD='" + SqlText(alanAd) + "'", 0, dbi);
            if (ekKolonId > 0)
                return;
            // A new ID comes from SQLSequences, and the same ID is then written to SEQUNCES and to
            // a change row in SEQUNCES_DEGISIKLIK. These are separate statements, each run on its
            // own.
            ekKolonId = DataLayer.SQLSequences("SIPARIS_FIS_AKTARILAN_EK_KOLONLAR", dbi);
            DataLayer.SQLCalistir("INSERT INTO SIPARIS_FIS_AKTARILAN_EK_KOLONLAR (ID,AD) VALUES (" + ekKolonId.ToString() + ",'" + SqlText(alanAd) + "')", dbi);
            DataLayer.SQLCalistir("INSERT INTO SEQUNCES (ID,TABLO) VALUES (" + ekKolonId.ToString() + ",'SIPARIS_FIS_AKTARILAN_EK_KOLONLAR')", dbi);
            DataLayer.SQLCalistir("INSERT INTO SEQUNCES_DEGISIKLIK (KOD_PC,SEQUNCES,KULLANICI,ISLEM,TARIH,TABLO)  VALUES (0," + ekKolonId.ToString() + ",0,1,GETDATE(),'SIPARIS_FIS_AKTARILAN_EK_KOLONLAR')", dbi);

        }

        private bool AlanEkle(string tableName)
        {
            // The type text is the SqlDbType enum name. For example, Decimal with 18 and 8 gives
            // "ALTER TABLE STOK ADD [KT_X] Decimal (18,8)".
            string cmdLine = "ALTER TABLE " + tableName + " ADD " + SqlName(alanAd) + " " + alanTip.SqlType.ToString();
            if (alanTip.SqlType == SqlDbType.NVarChar)
            {
                cmdLine = cmdLine + " (" + txLength.Text + ")";
            }
            if (alanTip.SqlType == SqlDbType.Decimal)
            {
                cmdLine = cmdLine + " (" + txLength.Text + "," + txScale.Text + ")";
            }
            if (DataLayer.SQLCalistir(cmdLine, dbi))
            {

                // The description is set only after the column exists. Its result is not checked,
                // so the column counts as added even if this call fails.
                DataLayer.SQLCalistir("EXEC ERP_KULLANICI_TANIMLI_ALAN_ADINI_DEGISTIR @table ='" + SqlText(tableName) + "',@column ='" + SqlText(alanAd) + "',@descr ='" + SqlText(txLabel.Text) + "'", dbi);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns true when input is missing or unparsable, and also assigns alanTip from the
        /// selected type as a side effect.
        /// </summary>
        private bool AlanTurKontrol()
        {
            if (cmbAlanTur.SelectedIndex < 0)
            {
                tsAciklama.Text = "Alan Türü Girmelisiniz";
                tsAciklama.ForeColor = Color.Red;
                cmbAlanTur.Focus();
                return true;
            }
            alanTip = (KtAlanTip)cmbAlanTur.SelectedItem;
            if (alanTip.SqlType == SqlDbType.NVarChar)
            {
                if (int.TryParse(txLength.Text, out _))
                {
                    return false;
                }
                tsAciklama.Text = "Alan boyu giriniz";
                tsAciklama.ForeColor = Color.Red;
                return true;
            }
            if (alanTip.SqlType == SqlDbType.Decimal)
            {
                if (!int.TryParse(txLength.Text, out _))
                {
                    tsAciklama.Text = "Alan boyu giriniz";
                    tsAciklama.ForeColor = Color.Red;
                    return true;
                }
                if (!int.TryParse(txScale.Text, out _))
                {
                    tsAciklama.Text = "Ondalık boyunu giriniz";
                    tsAciklama.ForeColor = Color.Red;
                    return true;
                }
                return false;
            }

            return false;
        }

        private bool AlanAdKontrol()
        {
            if (txAlanAd.Text.Trim().Length == 0)
            {
                tsAciklama.Text = "Alan Adı Girmelisiniz";
                tsAciklama.ForeColor = Color.Red;
                txAlanAd.Focus();
                return true;
            }
            // A name such as ADI becomes KT_ADI, or FK_ADI for BigInt. A name that already starts
            // with the prefix is kept as is.
            string adHead = "KT_";
            if (alanTip.SqlType == SqlDbType.BigInt)
            {
                adHead = "FK_";
            }
            alanAd = (txAlanAd.Text.Trim().StartsWith(adHead) ? "" : adHead) + txAlanAd.Text.Trim();
            // Only the selected table is checked. The test uses LIKE, so each underscore in the
            // name matches any single character.
            if (DataLayer.SQLInt64("select top 1 c.column_id from SYS.all_columns c inner join sys.tables t on t.object_id=c.object_id where t.name='" + SqlText(cmbTablo.Text) + "' and c.name like '" + SqlText(alanAd) + "'", 0, dbi) > 0)
            {
                tsAciklama.Text = "Bu alan tabloda mevcut : " + alanAd;
                tsAciklama.ForeColor = Color.Red;
                txAlanAd.Focus();
                return true;
            }
            return false;
        }

        private void txAlanAd_TextChanged(object sender, EventArgs e)
        {
            // All four TextChanged handlers only clear the status message.
            AciklamaReset();
        }

        private void txLabel_TextChanged(object sender, EventArgs e)
        {
            AciklamaReset();
        }

        private void txLength_TextChanged(object sender, EventArgs e)
        {
            AciklamaReset();
        }

        private void txScale_TextChanged(object sender, EventArgs e)
        {
            AciklamaReset();
        }

        private void txLength_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Only digits and backspace (Keys.Back) are accepted. Pasted text is not filtered here,
            // so AlanTurKontrol still parses the value.
            if (!char.IsNumber(e.KeyChar) && e.KeyChar != (char)Keys.Back)
            {
                e.Handled = true;
            }
        }

        private void txScale_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Uses the same digit-and-backspace filter as txLength.
            if (!char.IsNumber(e.KeyChar) && e.KeyChar != (char)Keys.Back)
            {
                e.Handled = true;
            }
        }

        private void btYeni_Click(object sender, EventArgs e)
        {
            YeniAlan();
        }
        private void YeniAlan()
        {
            // Needs a selected table.
            if (cmbTablo.SelectedIndex < 0)
                return;
            // The table side is disabled while the field panel is open, so the target table cannot
            // change in the middle of an add. Resetting the type index to -1 hides the size
            // fields.
            panTable.Enabled = false;
            panAlan.Visible = true;
            cmbAlanTur.SelectedIndex = -1;
            txAlanAd.Text = "";
            txLabel.Text = "";
        }

        private void btAlanKapat_Click(object sender, EventArgs e)
        {
            YeniAlanPanelKapat();
        }

        /// <summary>
        /// Reverses YeniAlan: hides the panel and re-enables the table side.
        /// </summary>
        private void YeniAlanPanelKapat()
        {
            panAlan.Visible = false;
            panTable.Enabled = true;
        }

        private void btSil_Click(object sender, EventArgs e)
        {
            if (listBox1.Items.Count <= 0)
                return;
            if (listBox1.SelectedIndex<=-1)
                return;

            if (MessageBox.Show("Seçilen Alan Silinecek Emin misiniz?", "UYARI", MessageBoxButtons.YesNo, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button2) == DialogResult.No)
                return;

            // The data check runs after the first confirmation and may ask a second question.
            if (!AlanVeriKontrol(listBox1.SelectedItem))
                return;
            
                // The raw column name is used, not the displayed description.
                string silinecekAlanAd = ((DataRowView)listBox1.SelectedItem)["name"].ToString();
            if (DataLayer.SQLCalistir("ALTER TABLE " + cmbTablo.Text + " DROP COLUMN " + SqlName(silinecekAlanAd), dbi))
            {
                // The rewrite joins sys.all_columns, so a dropped column leaves the procedures'
                // field list even if its name is still recorded.
                ProcedureUpdate("FIS_ICIN_FIS_SEC");
                ProcedureUpdate("FIS_ICIN_SIPARIS_SEC");
                tabloKolonlariniGoster((DataRowView)cmbTablo.SelectedItem);
            }
        }

        private bool AlanVeriKontrol(object selectedItem)
        {
            DataRowView drv = (DataRowView)selectedItem;
            // Counts distinct non-null values in the column. A count of 0, meaning the column
            // holds only nulls or the table has no rows, lets the drop go ahead without asking.
            if (DataLayer.SQLInt64("SELECT COUNT(DISTINCT " + SqlName(drv["name"].ToString()) + ") AS C FROM " + cmbTablo.Text+ " WHERE "+ SqlName(drv["name"].ToString()) + " IS NOT NULL",0,dbi)==0)
                return true;
            // listBox1.Text is the displayed label, so the message names the column by its
            // description.
            if (MessageBox.Show(cmbTablo.Text + " tablosuda " + listBox1.Text + " alanında kayıtlı veriler var.\r\nSilmek istiyormusunuz?", "UYARI", MessageBoxButtons.YesNo, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button2) == DialogResult.Yes)
                return true;
            return false;
        }
    }
}
