/*
 * Reassigns one CARI record's transactions to another CARI record within a date range. The
 * constructor keeps the DatabaseInfo and builds the controls. LoadData then fills both pickers
 * from the CARI table and calls procedureControl, which drops and recreates the CARI_HAREKET_AKTAR
 * stored procedure so the server runs the version written here. Clicking the button checks the two
 * choices and the dates, runs that procedure, and writes its returned text or the DataLayer error
 * to the status strip.
 */
using Microsoft.VisualBasic;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO.Compression;
using System.Linq;
using System.Windows.Forms;

namespace ErpKurulumArac.Diger
{
    public class FCariHareketAktar : Form
    {
        
        DatabaseInfo _dbi;
        /// <summary>
        /// True only when LoadData bound the pickers; when false, the form has already called Close
        /// from its constructor, so the caller can check this before showing it.
        /// </summary>
        public bool loadForm = false;
        private System.ComponentModel.IContainer components = null;
        private Button btAktar;
        private DateTimePicker dt2;
        private DateTimePicker dt1;
        private Label label1;
        private Label lbCariHedef;
        private ComboBox cmbCariHedef;
        private Label lbCariKaynak;
        private ComboBox cmbCariKaynak;
        private Panel panel1;
        private Label label2;
        private StatusStrip statusStrip1;
        private Label lbAck;
        private ToolStripStatusLabel tsAciklama;
        public FCariHareketAktar(DatabaseInfo dbi)
        {

            _dbi = dbi;
            // InitializeComponent must run before LoadData, which binds the combos and date
            // pickers created here.
            InitializeComponent();
            loadForm = LoadData();
        }
        bool LoadData()
        {
            DataTable dt = new DataTable("CARI");
            // The first SELECT adds a placeholder row with ID -1 as the empty choice; each real
            // row displays AD followed by its ID in brackets, so AD 'X' with ID 42 shows 'X[42]'.
            DataLayer.TabloDoldur(ref dt, "SELECT -1 AS ID,'  Cari Seçiniz' AD UNION ALL SELECT ID,AD+'['+CAST(ID AS NVARCHAR(MAX))+']' FROM CARI ", _dbi);
            if (dt==null|| dt.Rows.Count == 0)
            {
                MessageBox.Show("Cari Kart Bulunamadı");
                Close();
                return false;
            }
            // Each combo gets its own copy because two ComboBoxes bound to one DataTable share a
            // binding position, so picking a source would also move the target.
            DataTable dtKaynak = dt.Select().CopyToDataTable();
            DataTable dtHedef = dt.Select().CopyToDataTable();
            cmbCariKaynak.DataSource = dtKaynak;
            cmbCariKaynak.DisplayMember = "AD";
            cmbCariKaynak.ValueMember = "ID";
            cmbCariHedef.DataSource = dtHedef;
            cmbCariHedef.DisplayMember = "AD";
            cmbCariHedef.ValueMember = "ID";
            // These defaults equal the procedure's own @BASTARIH and @BITTARIH defaults.
            dt1.Value = new DateTime(2000,1,1);
            dt2.Value = new DateTime(2200,12,31);
            procedureControl();
            return true;
        }
        void procedureControl()
        {
            // SQLInt64 falls back to 0 when no procedure has that name, so a positive object_id
            // means it must be dropped before CREATE can succeed.
            if (DataLayer.SQLInt64("SELECT object_id FROM sys.procedures WHERE name='CARI_HAREKET_AKTAR'",0, _dbi)>0)
            {
                DataLayer.SQLCalistir("DROP PROCEDURE CARI_HAREKET_AKTAR", _dbi, 30);
            }
            // The procedure checks both IDs first; a missing one only PRINTs and returns, with no
            // result row. All updates share one transaction, and BETWEEN includes both ends of the
            // range. Address columns take the target's first CARI_ADRES row. GONDERIM_ADRESI
            // becomes 0 if it held an address, and the target's first address otherwise.
            // FINANS_DETAY_KAPATMA and PUAN come last because they find their rows through parent
            // rows that already carry @HCARI. Any error rolls everything back and selects the
            // failure text with ERROR_MESSAGE().
            DataLayer.SQLCalistir("CREATE PROCEDURE CARI_HAREKET_AKTAR (@KCARI BIGINT,@HCARI BIGINT,@BASTARIH DATETIME ='2000-01-01',@BITTARIH DATETIME='2200-12-31') AS\r\n"+
            "BEGIN\t\r\n"+
            "\tIF NOT EXISTS(SELECT ID FROM CARI WHERE ID=@KCARI)\r\n"+
            "\tBEGIN\r\n"+
            "\t\tPRINT CAST(@KCARI AS NVARCHAR(MAX))+ ' Id''si olan Cari Yok';\r\n"+
            "\t\tRETURN\r\n"+
            "\tEND\r\n"+
            "\r\n"+
            "\tIF NOT EXISTS(SELECT ID FROM CARI WHERE ID=@HCARI)\r\n"+
            "\tBEGIN\r\n"+
            "\t\tPRINT CAST(@HCARI AS NVARCHAR(MAX))+ ' Id''si olan Cari Yok';\r\n"+
            "\t\tRETURN\r\n"+
            "\tEND\r\n"+
            "\r\n"+
            "\t\t BEGIN TRANSACTION\r\n"+
            "\t\t  BEGIN TRY \r\n"+
            "\t\t\tUPDATE SIPARIS \r\n"+
            "\t\t\t\tSET CARI=@HCARI \r\n"+
            "\t\t\t\t,CARI_ADRES=(SELECT TOP 1 ID FROM CARI_ADRES WHERE CARI=@HCARI)\r\n"+
            "\t\t\t\t,GONDERIM_ADRESI=CASE WHEN ISNULL(GONDERIM_ADRESI,0)>0 THEN 0 ELSE (SELECT TOP 1 ID FROM CARI_ADRES WHERE CARI=@HCARI) END\r\n"+
            "\t\t\t\tWHERE CARI=@KCARI AND SIPARIS_TARIHI BETWEEN @BASTARIH AND @BITTARIH\r\n"+
            "\r\n"+
            "\t\t\tUPDATE FIS \r\n"+
            "\t\t\t\tSET CARI=@HCARI\r\n"+
            "\t\t\t\t\t,CARI_ADRES=(SELECT TOP 1 ID FROM CARI_ADRES WHERE CARI=@HCARI),GONDERIM_ADRESI=CASE WHEN ISNULL(GONDERIM_ADRESI,0)>0 THEN 0 ELSE (SELECT TOP 1 ID FROM CARI_ADRES WHERE CARI=@HCARI) END\r\n"+
            "\t\t\t\tWHERE CARI=@KCARI AND FIS_TARIHI BETWEEN @BASTARIH AND @BITTARIH\t\t\t\r\n"+
            "\r\n"+
            "\t\t\tUPDATE FIS_ARSIV \r\n"+
            "\t\t\t\tSET CARI=@HCARI \r\n"+
            "\t\t\t\t\t,CARI_ADRES=(SELECT TOP 1 ID FROM CARI_ADRES WHERE CARI=@HCARI),GONDERIM_ADRESI=CASE WHEN ISNULL(GONDERIM_ADRESI,0)>0 THEN 0 ELSE (SELECT TOP 1 ID FROM CARI_ADRES WHERE CARI=@HCARI) END\r\n"+
            "\t\t\t\t\tWHERE CARI=@KCARI AND FIS_TARIHI BETWEEN @BASTARIH AND @BITTARIH\r\n"+
            "\r\n"+
            "\t\t\tUPDATE FIS_POS_IPTAL SET CARI=@HCARI WHERE CARI=@KCARI AND TARIH BETWEEN @BASTARIH AND @BITTARIH\r\n"+
            "\r\n"+
            "\t\t\tUPDATE POS_GECICI \r\n"+
            "\t\t\t\tSET CARI=@HCARI \r\n"+
            "\t\t\t\t,CARI_ADRES=(SELECT TOP 1 ID FROM CARI_ADRES WHERE CARI=@HCARI)\t\t\t\t\r\n"+
            "\t\t\t\t\tWHERE CARI=@KCARI AND TARIH BETWEEN @BASTARIH AND @BITTARIH\r\n"+
            "\t\t\tUPDATE POS_GECICI_IPTAL SET CARI=@HCARI WHERE CARI=@KCARI AND TARIH BETWEEN @BASTARIH AND @BITTARIH\r\n"+
            "\t\t\tUPDATE D SET D.KART_BORCLU=@HCARI,CARI_ADRES=0 FROM FINANS_DETAY D INNER JOIN FINANS F ON F.ID=D.FINANS WHERE D.KART_BORCLU=@KCARI AND F.TARIH BETWEEN @BASTARIH AND @BITTARIH\r\n"+
            "\t\t\tUPDATE D SET D.KART_ALACAKLI=@HCARI FROM FINANS_DETAY D INNER JOIN FINANS F ON F.ID=D.FINANS WHERE D.KART_ALACAKLI=@KCARI AND F.TARIH BETWEEN @BASTARIH AND @BITTARIH\r\n"+
            "\t\t\tUPDATE FINANS_DETAY_KAPATMA SET CARI=@HCARI WHERE CARI=@KCARI AND FINANS_DETAY IN (SELECT D.ID FROM FINANS_DETAY D INNER JOIN FINANS F ON F.ID=D.FINANS WHERE (D.KART_BORCLU=@HCARI OR D.KART_ALACAKLI=@HCARI) AND F.TARIH BETWEEN @BASTARIH AND @BITTARIH)\r\n"+
            "\t\t\tUPDATE PUAN SET CARI=@HCARI WHERE POS_GECICI=0 AND FIS IN (SELECT ID FROM FIS WHERE CARI=@HCARI AND FIS_TARIHI BETWEEN @BASTARIH AND @BITTARIH)\r\n"+
            "\t\t\tUPDATE PUAN SET CARI=@HCARI WHERE FIS=0 AND POS_GECICI IN (SELECT ID FROM POS_GECICI WHERE CARI=@HCARI AND TARIH BETWEEN @BASTARIH AND @BITTARIH)\r\n"+
            "\t\t COMMIT TRANSACTION;\r\n"+
            "\t\t\tSELECT N'Aktarım Tamamlandı' AD\r\n"+
            "\t\t END TRY\r\n"+
            "\t     BEGIN CATCH\r\n"+
            "\t\t     ROLLBACK TRANSACTION;\r\n"+
            "\t\t\t SELECT N'Aktarılamadı'+CHAR(13)+CHAR(10)+ERROR_MESSAGE()\t\t     \r\n"+
            "         END CATCH\r\n"+
            "\r\n"+
            "END", _dbi, 30);

        }
        private void btAktar_Click(object sender, EventArgs e)
        {
            long kCari = -1;
            long hCari = -1;
            // The placeholder row yields -1, and a failed parse leaves 0, so both cases stop at
            // the checks below.
            long.TryParse(cmbCariKaynak.SelectedValue.ToString(), out kCari);
            long.TryParse(cmbCariHedef.SelectedValue.ToString(), out hCari);
            if (kCari<1)
            {
                tsAciklama.Text = "Kaynak Cari Seçilmemiş";
                return;
            }
            if (hCari <1)
            {
                tsAciklama.Text = "Hedef Cari Seçimemiş";
                return;
            }
            if ( kCari == hCari)
            {
                tsAciklama.Text = "İki Cari Kart Aynı Seçilemez";
                return;
            }
            // Both pickers include the time of day, so equal dates where dt1's time is later than
            // dt2's are also rejected.
            if (dt1.Value>dt2.Value)
            {
                tsAciklama.Text = "İlk tarih, ikinciden büyük olamaz";
                return;
            }
            // The procedure always returns one row, either the success text or "Aktarılamadı" plus
            // the error, so SQLString yields that text. "--" is the fallback passed in for when no
            // value comes back at all.
            // SET DATEFORMAT ymd reads the yyyy-MM-dd dates the same way whatever the login's
            // language.
            string result = DataLayer.SQLString("SET DATEFORMAT ymd EXEC CARI_HAREKET_AKTAR @KCARI=" + kCari.ToString() + ",@HCARI=" + hCari.ToString() +
                ",@BASTARIH='" + dt1.Value.ToString("yyyy-MM-dd HH:mm:ss") + "',@BITTARIH='" + dt2.Value.ToString("yyyy-MM-dd HH:mm:ss") + "'","--",_dbi);
            // This also happens when the procedure only PRINTs for an unknown ID, since PRINT
            // returns no row.
            if (result=="--")
            {
                tsAciklama.Text = "Komut Çalışmadı\r\n" + DataLayer.HataMesaj.Message;
            }
            else
                tsAciklama.Text = result;
            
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
        /// Builds the designer layout: a title panel, the warning label, source then target
        /// pickers, and date pickers that show seconds, whose full values reach the procedure. It
        /// also wires the button to btAktar_Click and adds the status label that receives its
        /// messages.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FCariHareketAktar));
            this.btAktar = new Button();
            this.dt2 = new DateTimePicker();
            this.dt1 = new DateTimePicker();
            this.label1 = new Label();
            this.lbCariHedef = new Label();
            this.cmbCariHedef = new ComboBox();
            this.lbCariKaynak = new Label();
            this.cmbCariKaynak = new ComboBox();
            this.panel1 = new Panel();
            this.label2 = new Label();
            this.statusStrip1 = new StatusStrip();
            this.lbAck = new Label();
            this.tsAciklama = new ToolStripStatusLabel();
            this.panel1.SuspendLayout();
            this.statusStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // btAktar
            // 
            this.btAktar.Location = new System.Drawing.Point(80, 231);
            this.btAktar.Name = "btAktar";
            this.btAktar.Size = new System.Drawing.Size(290, 40);
            this.btAktar.TabIndex = 17;
            this.btAktar.Text = "Hareketleri Aktar";
            this.btAktar.UseVisualStyleBackColor = true;
            this.btAktar.Click += new EventHandler(this.btAktar_Click);
            // 
            // dt2
            // 
            this.dt2.CustomFormat = "dd.MM.yyyy HH:mm:ss";
            this.dt2.Format = DateTimePickerFormat.Custom;
            this.dt2.Location = new System.Drawing.Point(228, 204);
            this.dt2.Name = "dt2";
            this.dt2.Size = new System.Drawing.Size(142, 21);
            this.dt2.TabIndex = 15;
            // 
            // dt1
            // 
            this.dt1.CustomFormat = "dd.MM.yyyy HH:mm:ss";
            this.dt1.Format = DateTimePickerFormat.Custom;
            this.dt1.Location = new System.Drawing.Point(80, 204);
            this.dt1.Name = "dt1";
            this.dt1.Size = new System.Drawing.Size(142, 21);
            this.dt1.TabIndex = 14;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(11, 210);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(63, 13);
            this.label1.TabIndex = 13;
            this.label1.Text = "Tarih Aralığı";
            // 
            // lbCariHedef
            // 
            this.lbCariHedef.AutoSize = true;
            this.lbCariHedef.Location = new System.Drawing.Point(16, 182);
            this.lbCariHedef.Name = "lbCariHedef";
            this.lbCariHedef.Size = new System.Drawing.Size(58, 13);
            this.lbCariHedef.TabIndex = 12;
            this.lbCariHedef.Text = "Hedef Cari";
            // 
            // cmbCariHedef
            // 
            this.cmbCariHedef.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cmbCariHedef.FormattingEnabled = true;
            this.cmbCariHedef.Location = new System.Drawing.Point(80, 179);
            this.cmbCariHedef.Name = "cmbCariHedef";
            this.cmbCariHedef.Size = new System.Drawing.Size(290, 21);
            this.cmbCariHedef.TabIndex = 11;
            // 
            // lbCariKaynak
            // 
            this.lbCariKaynak.AutoSize = true;
            this.lbCariKaynak.Location = new System.Drawing.Point(10, 155);
            this.lbCariKaynak.Name = "lbCariKaynak";
            this.lbCariKaynak.Size = new System.Drawing.Size(64, 13);
            this.lbCariKaynak.TabIndex = 10;
            this.lbCariKaynak.Text = "Kaynak Cari";
            // 
            // cmbCariKaynak
            // 
            this.cmbCariKaynak.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cmbCariKaynak.FormattingEnabled = true;
            this.cmbCariKaynak.Location = new System.Drawing.Point(80, 152);
            this.cmbCariKaynak.Name = "cmbCariKaynak";
            this.cmbCariKaynak.Size = new System.Drawing.Size(290, 21);
            this.cmbCariKaynak.TabIndex = 9;
            // 
            // panel1
            // 
            this.panel1.BackColor = System.Drawing.Color.SlateGray;
            this.panel1.Controls.Add(this.label2);
            this.panel1.Dock = DockStyle.Top;
            this.panel1.Location = new System.Drawing.Point(0, 0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(382, 38);
            this.panel1.TabIndex = 18;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Font = new System.Drawing.Font("Tahoma", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(162)));
            this.label2.Location = new System.Drawing.Point(12, 9);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(144, 18);
            this.label2.TabIndex = 0;
            this.label2.Text = "Cari Hareketleri Aktar";
            // 
            // statusStrip1
            // 
            this.statusStrip1.Items.AddRange(new ToolStripItem[] {
            this.tsAciklama});
            this.statusStrip1.Location = new System.Drawing.Point(0, 325);
            this.statusStrip1.Name = "statusStrip1";
            this.statusStrip1.Size = new System.Drawing.Size(382, 22);
            this.statusStrip1.TabIndex = 19;
            this.statusStrip1.Text = "statusStrip1";
            // 
            // lbAck
            // 
            this.lbAck.BackColor = System.Drawing.Color.Yellow;
            this.lbAck.Dock = DockStyle.Top;
            this.lbAck.Font = new System.Drawing.Font("Tahoma", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(162)));
            this.lbAck.Location = new System.Drawing.Point(0, 38);
            this.lbAck.Name = "lbAck";
            this.lbAck.Padding = new Padding(4, 0, 0, 0);
            this.lbAck.Size = new System.Drawing.Size(382, 100);
            this.lbAck.TabIndex = 20;
            this.lbAck.Text = "Dikkat\r\n- Burada yapacağınız işlem geri alınamaz.\r\n- Fiş adresleri Hedef Carinin Varsayılan Adreslerine aktarılır.\r\n- Bu işlemi başlatmadan YEDEK almayı unutmayınız.\r\n";
            this.lbAck.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // tsAciklama
            // 
            this.tsAciklama.Name = "tsAciklama";
            this.tsAciklama.Size = new System.Drawing.Size(367, 17);
            this.tsAciklama.Spring = true;
            this.tsAciklama.Text = "Cari Kartları Seçip Aktarım Başlatabilirsiniz";
            // 
            // FCariHareketAktar
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(382, 347);
            this.Controls.Add(this.lbAck);
            this.Controls.Add(this.statusStrip1);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.btAktar);
            this.Controls.Add(this.dt2);
            this.Controls.Add(this.dt1);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.lbCariHedef);
            this.Controls.Add(this.cmbCariHedef);
            this.Controls.Add(this.lbCariKaynak);
            this.Controls.Add(this.cmbCariKaynak);
            this.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(162)));
            this.FormBorderStyle = FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FCariHareketAktar";
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Kurulum Araç";
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.statusStrip1.ResumeLayout(false);
            this.statusStrip1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
