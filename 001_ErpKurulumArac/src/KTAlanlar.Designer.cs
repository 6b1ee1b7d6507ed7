namespace ErpKurulumArac
{
    partial class KTAlanlar
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(KTAlanlar));
            this.statusStrip1 = new System.Windows.Forms.StatusStrip();
            this.tsAciklama = new System.Windows.Forms.ToolStripStatusLabel();
            this.panel1 = new System.Windows.Forms.Panel();
            this.label4 = new System.Windows.Forms.Label();
            this.panMain = new System.Windows.Forms.Panel();
            this.panAlan = new System.Windows.Forms.Panel();
            this.lbAlan = new System.Windows.Forms.Label();
            this.btAlanKapat = new System.Windows.Forms.Button();
            this.btKTEkle = new System.Windows.Forms.Button();
            this.lbName = new System.Windows.Forms.Label();
            this.txLabel = new System.Windows.Forms.TextBox();
            this.txAlanAd = new System.Windows.Forms.TextBox();
            this.lbLabel = new System.Windows.Forms.Label();
            this.lbType = new System.Windows.Forms.Label();
            this.lbScale = new System.Windows.Forms.Label();
            this.cmbAlanTur = new System.Windows.Forms.ComboBox();
            this.txLength = new System.Windows.Forms.TextBox();
            this.txScale = new System.Windows.Forms.TextBox();
            this.lbLength = new System.Windows.Forms.Label();
            this.panelEkTablo = new System.Windows.Forms.Panel();
            this.listEkTablo = new System.Windows.Forms.FlowLayoutPanel();
            this.label5 = new System.Windows.Forms.Label();
            this.panTable = new System.Windows.Forms.Panel();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.btSil = new System.Windows.Forms.Button();
            this.lbTable = new System.Windows.Forms.Label();
            this.cmbTablo = new System.Windows.Forms.ComboBox();
            this.label1 = new System.Windows.Forms.Label();
            this.listBox1 = new System.Windows.Forms.ListBox();
            this.btYeni = new System.Windows.Forms.Button();
            this.statusStrip1.SuspendLayout();
            this.panel1.SuspendLayout();
            this.panMain.SuspendLayout();
            this.panAlan.SuspendLayout();
            this.panelEkTablo.SuspendLayout();
            this.panTable.SuspendLayout();
            this.tableLayoutPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // statusStrip1
            // 
            this.statusStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tsAciklama});
            this.statusStrip1.Location = new System.Drawing.Point(0, 333);
            this.statusStrip1.Name = "statusStrip1";
            this.statusStrip1.Size = new System.Drawing.Size(497, 22);
            this.statusStrip1.TabIndex = 2;
            this.statusStrip1.Text = "statusStrip1";
            // 
            // tsAciklama
            // 
            this.tsAciklama.BorderSides = System.Windows.Forms.ToolStripStatusLabelBorderSides.Right;
            this.tsAciklama.Name = "tsAciklama";
            this.tsAciklama.Size = new System.Drawing.Size(482, 17);
            this.tsAciklama.Spring = true;
            this.tsAciklama.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.label4);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Top;
            this.panel1.Location = new System.Drawing.Point(0, 0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(497, 37);
            this.panel1.TabIndex = 3;
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Font = new System.Drawing.Font("Tahoma", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(162)));
            this.label4.ForeColor = System.Drawing.Color.Chocolate;
            this.label4.Location = new System.Drawing.Point(12, 9);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(138, 18);
            this.label4.TabIndex = 0;
            this.label4.Text = "Kullanıcı Tanımlı Alan";
            // 
            // panMain
            // 
            this.panMain.Controls.Add(this.panAlan);
            this.panMain.Controls.Add(this.panTable);
            this.panMain.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panMain.Location = new System.Drawing.Point(0, 37);
            this.panMain.Name = "panMain";
            this.panMain.Size = new System.Drawing.Size(497, 296);
            this.panMain.TabIndex = 0;
            // 
            // panAlan
            // 
            this.panAlan.Controls.Add(this.lbAlan);
            this.panAlan.Controls.Add(this.btAlanKapat);
            this.panAlan.Controls.Add(this.btKTEkle);
            this.panAlan.Controls.Add(this.lbName);
            this.panAlan.Controls.Add(this.txLabel);
            this.panAlan.Controls.Add(this.txAlanAd);
            this.panAlan.Controls.Add(this.lbLabel);
            this.panAlan.Controls.Add(this.lbType);
            this.panAlan.Controls.Add(this.lbScale);
            this.panAlan.Controls.Add(this.cmbAlanTur);
            this.panAlan.Controls.Add(this.txLength);
            this.panAlan.Controls.Add(this.txScale);
            this.panAlan.Controls.Add(this.lbLength);
            this.panAlan.Controls.Add(this.panelEkTablo);
            this.panAlan.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panAlan.Location = new System.Drawing.Point(194, 0);
            this.panAlan.Name = "panAlan";
            this.panAlan.Size = new System.Drawing.Size(303, 296);
            this.panAlan.TabIndex = 12;
            this.panAlan.Visible = false;
            // 
            // lbAlan
            // 
            this.lbAlan.AutoSize = true;
            this.lbAlan.Font = new System.Drawing.Font("Tahoma", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(162)));
            this.lbAlan.ForeColor = System.Drawing.Color.DimGray;
            this.lbAlan.Location = new System.Drawing.Point(6, 9);
            this.lbAlan.Name = "lbAlan";
            this.lbAlan.Size = new System.Drawing.Size(138, 18);
            this.lbAlan.TabIndex = 13;
            this.lbAlan.Text = "Kullanıcı Tanımlı Alan";
            // 
            // btAlanKapat
            // 
            this.btAlanKapat.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btAlanKapat.Location = new System.Drawing.Point(180, 263);
            this.btAlanKapat.Name = "btAlanKapat";
            this.btAlanKapat.Size = new System.Drawing.Size(50, 30);
            this.btAlanKapat.TabIndex = 12;
            this.btAlanKapat.Text = "Kapat";
            this.btAlanKapat.UseVisualStyleBackColor = true;
            this.btAlanKapat.Click += new System.EventHandler(this.btAlanKapat_Click);
            // 
            // btKTEkle
            // 
            this.btKTEkle.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btKTEkle.Location = new System.Drawing.Point(236, 263);
            this.btKTEkle.Name = "btKTEkle";
            this.btKTEkle.Size = new System.Drawing.Size(55, 30);
            this.btKTEkle.TabIndex = 6;
            this.btKTEkle.Text = "Ekle";
            this.btKTEkle.UseVisualStyleBackColor = true;
            this.btKTEkle.Click += new System.EventHandler(this.btKTEkle_Click);
            // 
            // lbName
            // 
            this.lbName.Location = new System.Drawing.Point(6, 50);
            this.lbName.Name = "lbName";
            this.lbName.Size = new System.Drawing.Size(83, 13);
            this.lbName.TabIndex = 2;
            this.lbName.Text = "Alan Adı";
            this.lbName.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // txLabel
            // 
            this.txLabel.Location = new System.Drawing.Point(95, 72);
            this.txLabel.Name = "txLabel";
            this.txLabel.Size = new System.Drawing.Size(196, 21);
            this.txLabel.TabIndex = 2;
            this.txLabel.TextChanged += new System.EventHandler(this.txLabel_TextChanged);
            // 
            // txAlanAd
            // 
            this.txAlanAd.CharacterCasing = System.Windows.Forms.CharacterCasing.Upper;
            this.txAlanAd.Location = new System.Drawing.Point(95, 47);
            this.txAlanAd.Name = "txAlanAd";
            this.txAlanAd.Size = new System.Drawing.Size(196, 21);
            this.txAlanAd.TabIndex = 1;
            this.txAlanAd.TextChanged += new System.EventHandler(this.txAlanAd_TextChanged);
            this.txAlanAd.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txAlanAd_KeyPress);
            this.txAlanAd.Leave += new System.EventHandler(this.txAlanAd_Leave);
            // 
            // lbLabel
            // 
            this.lbLabel.Location = new System.Drawing.Point(6, 75);
            this.lbLabel.Name = "lbLabel";
            this.lbLabel.Size = new System.Drawing.Size(83, 13);
            this.lbLabel.TabIndex = 11;
            this.lbLabel.Text = "Etiket";
            this.lbLabel.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // lbType
            // 
            this.lbType.Location = new System.Drawing.Point(6, 102);
            this.lbType.Name = "lbType";
            this.lbType.Size = new System.Drawing.Size(83, 13);
            this.lbType.TabIndex = 4;
            this.lbType.Text = "Alan Türü";
            this.lbType.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // lbScale
            // 
            this.lbScale.AutoSize = true;
            this.lbScale.Location = new System.Drawing.Point(177, 129);
            this.lbScale.Name = "lbScale";
            this.lbScale.Size = new System.Drawing.Size(53, 13);
            this.lbScale.TabIndex = 10;
            this.lbScale.Text = "Alan Türü";
            this.lbScale.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.lbScale.Visible = false;
            // 
            // cmbAlanTur
            // 
            this.cmbAlanTur.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbAlanTur.FormattingEnabled = true;
            this.cmbAlanTur.Location = new System.Drawing.Point(95, 99);
            this.cmbAlanTur.Name = "cmbAlanTur";
            this.cmbAlanTur.Size = new System.Drawing.Size(196, 21);
            this.cmbAlanTur.TabIndex = 3;
            this.cmbAlanTur.SelectedIndexChanged += new System.EventHandler(this.cmbAlanTur_SelectedIndexChanged);
            // 
            // txLength
            // 
            this.txLength.Location = new System.Drawing.Point(95, 126);
            this.txLength.Name = "txLength";
            this.txLength.Size = new System.Drawing.Size(59, 21);
            this.txLength.TabIndex = 4;
            this.txLength.Visible = false;
            this.txLength.TextChanged += new System.EventHandler(this.txLength_TextChanged);
            this.txLength.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txLength_KeyPress);
            // 
            // txScale
            // 
            this.txScale.Location = new System.Drawing.Point(236, 125);
            this.txScale.Name = "txScale";
            this.txScale.Size = new System.Drawing.Size(55, 21);
            this.txScale.TabIndex = 5;
            this.txScale.Visible = false;
            this.txScale.TextChanged += new System.EventHandler(this.txScale_TextChanged);
            this.txScale.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txScale_KeyPress);
            // 
            // lbLength
            // 
            this.lbLength.Location = new System.Drawing.Point(6, 129);
            this.lbLength.Name = "lbLength";
            this.lbLength.Size = new System.Drawing.Size(83, 13);
            this.lbLength.TabIndex = 8;
            this.lbLength.Text = "Alan Türü";
            this.lbLength.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.lbLength.Visible = false;
            // 
            // panelEkTablo
            // 
            this.panelEkTablo.Controls.Add(this.listEkTablo);
            this.panelEkTablo.Controls.Add(this.label5);
            this.panelEkTablo.Location = new System.Drawing.Point(6, 152);
            this.panelEkTablo.Name = "panelEkTablo";
            this.panelEkTablo.Size = new System.Drawing.Size(290, 106);
            this.panelEkTablo.TabIndex = 7;
            // 
            // listEkTablo
            // 
            this.listEkTablo.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.listEkTablo.FlowDirection = System.Windows.Forms.FlowDirection.TopDown;
            this.listEkTablo.Location = new System.Drawing.Point(89, 7);
            this.listEkTablo.Name = "listEkTablo";
            this.listEkTablo.Size = new System.Drawing.Size(196, 88);
            this.listEkTablo.TabIndex = 0;
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(26, 16);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(57, 13);
            this.label5.TabIndex = 8;
            this.label5.Text = "Ek tablolar";
            // 
            // panTable
            // 
            this.panTable.Controls.Add(this.tableLayoutPanel1);
            this.panTable.Dock = System.Windows.Forms.DockStyle.Left;
            this.panTable.Location = new System.Drawing.Point(0, 0);
            this.panTable.Name = "panTable";
            this.panTable.Size = new System.Drawing.Size(194, 296);
            this.panTable.TabIndex = 15;
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.ColumnCount = 2;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPanel1.Controls.Add(this.btSil, 1, 4);
            this.tableLayoutPanel1.Controls.Add(this.lbTable, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.cmbTablo, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this.label1, 0, 2);
            this.tableLayoutPanel1.Controls.Add(this.listBox1, 0, 3);
            this.tableLayoutPanel1.Controls.Add(this.btYeni, 0, 4);
            this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel1.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 5;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 22F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 28F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 22F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 32F));
            this.tableLayoutPanel1.Size = new System.Drawing.Size(194, 296);
            this.tableLayoutPanel1.TabIndex = 15;
            // 
            // btSil
            // 
            this.btSil.Location = new System.Drawing.Point(100, 267);
            this.btSil.Name = "btSil";
            this.btSil.Size = new System.Drawing.Size(91, 26);
            this.btSil.TabIndex = 16;
            this.btSil.Text = "Alan Sil";
            this.btSil.UseVisualStyleBackColor = true;
            this.btSil.Click += new System.EventHandler(this.btSil_Click);
            // 
            // lbTable
            // 
            this.tableLayoutPanel1.SetColumnSpan(this.lbTable, 2);
            this.lbTable.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lbTable.Location = new System.Drawing.Point(3, 0);
            this.lbTable.Name = "lbTable";
            this.lbTable.Size = new System.Drawing.Size(188, 22);
            this.lbTable.TabIndex = 1;
            this.lbTable.Text = "Tablolar";
            this.lbTable.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // cmbTablo
            // 
            this.tableLayoutPanel1.SetColumnSpan(this.cmbTablo, 2);
            this.cmbTablo.Dock = System.Windows.Forms.DockStyle.Fill;
            this.cmbTablo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbTablo.FormattingEnabled = true;
            this.cmbTablo.Location = new System.Drawing.Point(3, 25);
            this.cmbTablo.Name = "cmbTablo";
            this.cmbTablo.Size = new System.Drawing.Size(188, 21);
            this.cmbTablo.TabIndex = 0;
            this.cmbTablo.SelectedIndexChanged += new System.EventHandler(this.cmbTablo_SelectedIndexChanged);
            // 
            // label1
            // 
            this.tableLayoutPanel1.SetColumnSpan(this.label1, 2);
            this.label1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.label1.Location = new System.Drawing.Point(3, 50);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(188, 22);
            this.label1.TabIndex = 14;
            this.label1.Text = "Kullanıcı Tanımlı Alanlar";
            this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // listBox1
            // 
            this.tableLayoutPanel1.SetColumnSpan(this.listBox1, 2);
            this.listBox1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.listBox1.FormattingEnabled = true;
            this.listBox1.Location = new System.Drawing.Point(3, 75);
            this.listBox1.Name = "listBox1";
            this.listBox1.Size = new System.Drawing.Size(188, 186);
            this.listBox1.TabIndex = 13;
            // 
            // btYeni
            // 
            this.btYeni.Dock = System.Windows.Forms.DockStyle.Fill;
            this.btYeni.Location = new System.Drawing.Point(3, 267);
            this.btYeni.Name = "btYeni";
            this.btYeni.Size = new System.Drawing.Size(91, 26);
            this.btYeni.TabIndex = 15;
            this.btYeni.Text = "Yeni Alan";
            this.btYeni.UseVisualStyleBackColor = true;
            this.btYeni.Click += new System.EventHandler(this.btYeni_Click);
            // 
            // KTAlanlar
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(497, 355);
            this.Controls.Add(this.panMain);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.statusStrip1);
            this.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(162)));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "KTAlanlar";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Kullanıcı Tanımlı Alanlar";
            this.statusStrip1.ResumeLayout(false);
            this.statusStrip1.PerformLayout();
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.panMain.ResumeLayout(false);
            this.panAlan.ResumeLayout(false);
            this.panAlan.PerformLayout();
            this.panelEkTablo.ResumeLayout(false);
            this.panelEkTablo.PerformLayout();
            this.panTable.ResumeLayout(false);
            this.tableLayoutPanel1.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        private System.Windows.Forms.StatusStrip statusStrip1;
        private System.Windows.Forms.ToolStripStatusLabel tsAciklama;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Panel panMain;
        private System.Windows.Forms.Label lbTable;
        private System.Windows.Forms.ComboBox cmbTablo;
        private System.Windows.Forms.TextBox txAlanAd;
        private System.Windows.Forms.Label lbName;
        private System.Windows.Forms.Label lbType;
        private System.Windows.Forms.ComboBox cmbAlanTur;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.TextBox txScale;
        private System.Windows.Forms.Panel panelEkTablo;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.TextBox txLength;
        private System.Windows.Forms.Label lbLength;
        private System.Windows.Forms.Label lbScale;
        private System.Windows.Forms.TextBox txLabel;
        private System.Windows.Forms.Label lbLabel;
        private System.Windows.Forms.FlowLayoutPanel listEkTablo;
        private System.Windows.Forms.Button btKTEkle;
        private System.Windows.Forms.ListBox listBox1;
        private System.Windows.Forms.Panel panAlan;
        private System.Windows.Forms.Panel panTable;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Button btSil;
        private System.Windows.Forms.Button btYeni;
        private System.Windows.Forms.Button btAlanKapat;
        private System.Windows.Forms.Label lbAlan;
    }
}
