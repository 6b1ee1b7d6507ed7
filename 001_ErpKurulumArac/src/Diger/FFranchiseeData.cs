/*
 * A Windows Forms dialog that copies a franchisee account chosen in a head-office (merkez)
 * database into a branch (şube) database. The steps are gated: button1 checks the two databases
 * and their versions and fills cmbCariSec. Picking an account checks its tax number and enables
 * btSec, which loads price names, locations and addresses from the head office. btOlustur then
 * runs a fixed series of writes against the branch: sync setup, price cards, company constants,
 * location prices, a head-office account card and, optionally, stock tables. Input problems go to
 * tsAciklama, while each write step appends its outcome to txNotlar and btOlustur continues to the
 * next step either way.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;

namespace ErpKurulumArac.Diger
{
	public class FFranchiseeData : Form
	{
		/// <summary>
		/// Price-name rows read from the head office's STOK_FIYAT_AD. The table is kept across
		/// btSec clicks with its rows cleared, and it is bound directly to cmbFiyat1.
		/// </summary>
		private DataTable tbFiyatlar;

		/// <summary>
		/// Head-office LOKASYON rows, bound to cmbLokasyon.
		/// </summary>
		private DataTable tbLokasyon;

		/// <summary>
		/// Addresses of the selected account. SubeFirmaSabitiGuncelle reads FRANCHISE_ID from the
		/// chosen row.
		/// </summary>
		private DataTable tbAdresler;

		private IContainer components;

		private Label label2;

		private ComboBox cmbCariSec;

		private Button btSec;

		private Panel panel1;

		private TextBox txVergiNo;

		private Label lbVergiNo;

		private ComboBox cmbFiyat2;

		private ComboBox cmbFiyat1;

		private Label label4;

		private Label label3;

		private ComboBox cmbLokasyon;

		private Label label5;

		private Panel panel2;

		private ComboBox cmbDbSube;

		private Label label1;

		private ComboBox cmbDbMerkez;

		private Label label6;

		private Button button1;

		private StatusStrip statusStrip1;

		private ToolStripStatusLabel tsAciklama;

		private Button btOlustur;

		private TextBox txNotlar;

		private TabControl tabControl1;

		private TabPage tabPage1;

		private TabPage tabPage2;

		private ListBox listStokDurum;

		private CheckBox chkStokAktarim;

		private ComboBox cmbAdres;

		private Label label7;

		public FFranchiseeData(ErpAyarlar EAyar)
		{
			this.InitializeComponent();
			// Both combos get the same list in the same order, so equal SelectedIndex values in
			// button1_Click mean the same database entry.
			this.cmbDbMerkez.Items.AddRange(EAyar.DBList.ToArray());
			this.cmbDbSube.Items.AddRange(EAyar.DBList.ToArray());
			// Another database pair has to be checked again by button1 before a card is chosen.
			EventHandler dbDegisti = (s, e) => { this.CariGorunum(false); this.btSec.Enabled = false; this.btOlustur.Enabled = false; };
			this.cmbDbMerkez.SelectedIndexChanged += dbDegisti;
			this.cmbDbSube.SelectedIndexChanged += dbDegisti;
		}

		private void button1_Click(object sender, EventArgs e)
		{
			if (this.cmbDbMerkez.SelectedIndex < 0)
			{
				this.tsAciklama.Text = "Merkez Veritabanı Seçilmemiş";
				return;
			}
			if (this.cmbDbSube.SelectedIndex < 0)
			{
				this.tsAciklama.Text = "Şube Veritabanı Seçilmemiş";
				return;
			}
			if (this.cmbDbMerkez.SelectedIndex == this.cmbDbSube.SelectedIndex)
			{
				this.tsAciklama.Text = "Merkez ve Şube Aynı Seçilemez";
				return;
			}
			// Both versions are read with the same nchar(10) cast, so padding is identical and a
			// plain string comparison is enough.
			string merkezVersiyon = DataLayer.SQLString("SELECT CAST(VERSION AS nchar(10)) FROM VERSION", "-", (DatabaseInfo)this.cmbDbMerkez.SelectedItem);
			string subeVersiyon = DataLayer.SQLString("SELECT CAST(VERSION AS nchar(10)) FROM VERSION", "-", (DatabaseInfo)this.cmbDbSube.SelectedItem);
			if (merkezVersiyon != subeVersiyon)
			{
				this.tsAciklama.Text = string.Concat("Merkez ve şube verisyonları farklı. Merkez : ", merkezVersiyon, ", Şube : ", subeVersiyon);
				return;
			}
			DataTable dataTable = new DataTable("CARI");
			// VNS counts head-office accounts sharing this tax number, including the row itself,
			// so a unique number gives 1. The LEFT JOIN keeps accounts with no default address,
			// with ADRES null.
			string cariSorgu = "SELECT \r\nCARI.ID,CARI.KOD,CARI.AD,VERGI_NUMARASI\r\n,ISNULL((SELECT COUNT(C.ID) FROM CARI C WHERE C.VERGI_NUMARASI=CARI.VERGI_NUMARASI),0) VNS\r\n,FRANCHISEE_SATIS_FIYATI\r\n,FRANCHISEE_PAKET_SATIS_FIYATI\r\n,FRANCHISEE_SIPARIS_LOASYONU\r\n,VERGI_DAIRESI\r\n,A.ADRES\r\nFROM CARI \r\nLEFT JOIN CARI_ADRES A ON A.CARI=CARI.ID AND A.VARSAYILAN=1\r\nWHERE FRANCHISEE_CARI=1";
			DataLayer.TabloDoldur(ref dataTable, cariSorgu, (DatabaseInfo)this.cmbDbMerkez.SelectedItem);
			// Unbinding first means an empty result leaves no accounts from a previously checked
			// database pair.
			this.cmbCariSec.DataSource = null;
			if (dataTable != null && dataTable.Rows.Count > 0)
			{
				this.cmbCariSec.DataSource = dataTable;
				// Binding selects the first row by default. Resetting to -1 makes the user pick,
				// and at -1 the selection handler only disables btOlustur.
				this.cmbCariSec.SelectedIndex = -1;
				this.cmbCariSec.DisplayMember = "AD";
				this.cmbCariSec.ValueMember = "ID";
				this.CariGorunum(true);
			}
		}

		/// <summary>
		/// Order matters: the price cards are created before their IDs are written into
		/// FIRMASABITLERI and LOKASYON. The stock transfer comes last and filters prices by the
		/// same IDs.
		/// </summary>
		private void btOlustur_Click(object sender, EventArgs e)
		{
			// The primary price is required and the package price in cmbFiyat2 is optional.
			if (this.cmbFiyat1.SelectedIndex == -1)
			{
				this.tsAciklama.Text = "Cari Satış Fiyat Seçilmemiş";
				this.btOlustur.Enabled = false;
				return;
			}
			this.EsZamanlamaSonIdAyarla();
			this.FiyatAdOlustur((DataRowView)this.cmbFiyat1.SelectedItem);
			if (this.cmbFiyat2.SelectedIndex > -1)
			{
				this.FiyatAdOlustur((DataRowView)this.cmbFiyat2.SelectedItem);
			}
			this.SubeFirmaSabitiGuncelle();
			this.SubeLokasyonGuncelle();
			this.SubeyeCariOlustur();
			if (this.chkStokAktarim.Checked)
			{
				this.SubeStoklariOlustur();
			}
		}

		private void btSec_Click(object sender, EventArgs e)
		{
			// btOlustur stays off until every head-office lookup for this account has been loaded.
			this.btOlustur.Enabled = false;
			if (this.cmbCariSec.SelectedIndex < 0)
			{
				this.tsAciklama.Text = "Cari Seçmelisiniz";
				return;
			}
			DataRowView selectedItem = (DataRowView)this.cmbCariSec.SelectedItem;
			if (this.tbFiyatlar == null)
			{
				this.tbFiyatlar = new DataTable();
			}
			else
			{
				this.tbFiyatlar.Rows.Clear();
			}
			if (this.tbLokasyon == null)
			{
				this.tbLokasyon = new DataTable();
			}
			else
			{
				this.tbLokasyon.Rows.Clear();
			}
			if (this.tbAdresler == null)
			{
				this.tbAdresler = new DataTable();
			}
			else
			{
				this.tbAdresler.Rows.Clear();
			}
			DataLayer.TabloDoldur(ref this.tbFiyatlar, "SELECT * FROM STOK_FIYAT_AD", (DatabaseInfo)this.cmbDbMerkez.SelectedItem);
			DataLayer.TabloDoldur(ref this.tbLokasyon, "SELECT * FROM LOKASYON", (DatabaseInfo)this.cmbDbMerkez.SelectedItem);
			// The account ID comes from the row bound in cmbCariSec, which holds the head-office
			// CARI.ID.
			DataLayer.TabloDoldur(ref this.tbAdresler, string.Concat("SELECT ID,AD,FRANCHISE_ID,ADRES FROM CARI_ADRES WHERE CARI=", selectedItem["ID"].ToString()), (DatabaseInfo)this.cmbDbMerkez.SelectedItem);
			if (this.tbAdresler != null && this.tbAdresler.Rows.Count > 0)
			{
				this.cmbAdres.DataSource = this.tbAdresler;
				this.cmbAdres.DisplayMember = "AD";
				this.cmbAdres.ValueMember = "ID";
				if (this.cmbAdres.Items.Count > 0)
				{
					this.cmbAdres.SelectedIndex = 0;
				}
				// With a single address it is preselected and locked; with several the user may
				// choose.
				this.cmbAdres.Enabled = this.cmbAdres.Items.Count > 1;
			}
			if (this.tbFiyatlar != null && this.tbFiyatlar.Rows.Count > 0)
			{
				// cmbFiyat2 gets a copy because two combos bound to the same DataTable on one form
				// share a binding position and would always show the same selection.
				DataTable dataTable = this.tbFiyatlar.Copy();
				this.cmbFiyat1.DataSource = this.tbFiyatlar;
				this.cmbFiyat2.DataSource = dataTable;
				this.cmbFiyat1.DisplayMember = "AD";
				this.cmbFiyat1.ValueMember = "ID";
				this.cmbFiyat2.DisplayMember = "AD";
				this.cmbFiyat2.ValueMember = "ID";
				// Preselects the price and package price stored on the head-office account as its
				// franchisee defaults.
				this.cmbFiyat1.SelectedValue = selectedItem["FRANCHISEE_SATIS_FIYATI"];
				this.cmbFiyat2.SelectedValue = selectedItem["FRANCHISEE_PAKET_SATIS_FIYATI"];
			}
			if (this.tbLokasyon != null && this.tbLokasyon.Rows.Count > 0)
			{
				this.cmbLokasyon.DataSource = this.tbLokasyon;
				this.cmbLokasyon.DisplayMember = "AD";
				this.cmbLokasyon.ValueMember = "ID";
				this.cmbLokasyon.SelectedValue = selectedItem["FRANCHISEE_SIPARIS_LOASYONU"];
			}
			// Enabled even if a lookup came back empty. btOlustur_Click still refuses to run
			// without a primary price.
			this.btOlustur.Enabled = true;
		}

		/// <summary>
		/// Enables or disables the account picker together with its labels.
		/// </summary>
		private void CariGorunum(bool aktif)
		{
			this.cmbCariSec.Enabled = aktif;
			this.label2.Enabled = aktif;
			this.lbVergiNo.Enabled = aktif;
		}

		/// <summary>
		/// Every new account choice clears the price and location choices and requires btSec again,
		/// so btOlustur never runs with values loaded for a different account.
		/// </summary>
		private void cmbCariSec_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (this.cmbCariSec.SelectedIndex > -1)
			{
				this.cmbFiyat1.SelectedIndex = -1;
				this.cmbFiyat2.SelectedIndex = -1;
				this.cmbLokasyon.SelectedIndex = -1;
				this.btOlustur.Enabled = false;
				DataRowView selectedItem = (DataRowView)this.cmbCariSec.SelectedItem;
				string vergiNo = selectedItem["VERGI_NUMARASI"].ToString();
				int vergiNoSayisi = Convert.ToInt32(selectedItem["VNS"]);
				// A blank tax number blocks the account. VNS would also count every other
				// blank-number account.
				if (vergiNo.Trim().Length == 0)
				{
					this.txVergiNo.Text = " -- Vergi Numarası Yok --";
					this.btSec.Enabled = false;
					return;
				}
				this.txVergiNo.Text = vergiNo;
				// For example, VNS = 2 means another head-office account shares this number. The
				// note is appended and btSec stays off.
				if (vergiNoSayisi > 1)
				{
					this.txVergiNo.Text += " Birden falza caride var";
					this.btSec.Enabled = false;
					return;
				}
				this.btSec.Enabled = true;
				return;
			}
			this.btOlustur.Enabled = false;
		}

		private void EsZamanlamaSonIdAyarla()
		{
			// Runs ESZAMANLAMA_AYARLA on the branch. Success or failure is appended to txNotlar.
			if (!DataLayer.SQLCalistir("EXEC ESZAMANLAMA_AYARLA", (DatabaseInfo)this.cmbDbSube.SelectedItem, 30))
			{
				this.txNotlar.Text += "Eş zamanlama ayarı yapılamadı\r\n" + DataLayer.HataMesaj.Message + "\r\n";
				return;
			}
			this.txNotlar.Text = string.Concat(this.txNotlar.Text, "Eş zamanlama ayarı yapıldı\r\n");
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && this.components != null)
			{
				this.components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void FiyatAdOlustur(DataRowView fRow)
		{
			// The (long) unboxing cast requires the ID column to hold Int64, or it throws.
			long fiyatId = (long)fRow["ID"];
			// A 0 result is treated as "not in the branch". Existing price cards are left
			// untouched and nothing is logged for them.
			if (DataLayer.SQLInt64("SELECT TOP 1 ID FROM STOK_FIYAT_AD WHERE ID=" + fiyatId.ToString(), 0, (DatabaseInfo)this.cmbDbSube.SelectedItem) == 0)
			{
				// The row is inserted with the head-office ID, so both databases use the same
				// price ID, and AKTIF is forced to 1.
				string sql = "INSERT INTO STOK_FIYAT_AD (ID,AD,KDV_DAHILMI,POS_SATISTA_TOPTAN_KDV,POS_SATISTA_INDIRIM_ALMAZ,POS_SATISTA_FIYAT_DEGISMEZ,AKTIF) VALUES ";
				sql = string.Concat(sql, string.Concat(new string[] { "(", fRow["ID"].ToString(), ",N'", this.SqlMetin(fRow["AD"].ToString()), "','", this.SqlMetin(fRow["KDV_DAHILMI"].ToString()), "','", this.SqlMetin(fRow["POS_SATISTA_TOPTAN_KDV"].ToString()), "','", this.SqlMetin(fRow["POS_SATISTA_INDIRIM_ALMAZ"].ToString()), "','", this.SqlMetin(fRow["POS_SATISTA_FIYAT_DEGISMEZ"].ToString()), "',1)" }));
				if (!DataLayer.SQLCalistir(sql, (DatabaseInfo)this.cmbDbSube.SelectedItem, 30))
				{
					this.txNotlar.Text += "Fiyat Kartı Açılamadı\r\n" + DataLayer.HataMesaj.Message + "\r\n";
					return;
				}
				this.txNotlar.Text = string.Concat(this.txNotlar.Text, "Fiyat Kartı Açıldı\r\n");
			}
		}

		private void InitializeComponent()
		{
			ComponentResourceManager resources = new ComponentResourceManager(typeof(FFranchiseeData));
			this.label2 = new Label();
			this.cmbCariSec = new ComboBox();
			this.btSec = new Button();
			this.panel1 = new Panel();
			this.cmbAdres = new ComboBox();
			this.label7 = new Label();
			this.chkStokAktarim = new CheckBox();
			this.tabControl1 = new TabControl();
			this.tabPage1 = new TabPage();
			this.txNotlar = new TextBox();
			this.tabPage2 = new TabPage();
			this.listStokDurum = new ListBox();
			this.btOlustur = new Button();
			this.cmbLokasyon = new ComboBox();
			this.label5 = new Label();
			this.cmbFiyat2 = new ComboBox();
			this.cmbFiyat1 = new ComboBox();
			this.label4 = new Label();
			this.label3 = new Label();
			this.lbVergiNo = new Label();
			this.txVergiNo = new TextBox();
			this.panel2 = new Panel();
			this.button1 = new Button();
			this.cmbDbSube = new ComboBox();
			this.label1 = new Label();
			this.cmbDbMerkez = new ComboBox();
			this.label6 = new Label();
			this.statusStrip1 = new StatusStrip();
			this.tsAciklama = new ToolStripStatusLabel();
			this.panel1.SuspendLayout();
			this.tabControl1.SuspendLayout();
			this.tabPage1.SuspendLayout();
			this.tabPage2.SuspendLayout();
			this.panel2.SuspendLayout();
			this.statusStrip1.SuspendLayout();
			base.SuspendLayout();
			this.label2.AutoSize = true;
			this.label2.Enabled = false;
			this.label2.Location = new System.Drawing.Point(7, 67);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(104, 13);
			this.label2.TabIndex = 2;
			this.label2.Text = "Franchisee Cari Kart";
			this.cmbCariSec.DropDownStyle = ComboBoxStyle.DropDownList;
			this.cmbCariSec.Enabled = false;
			this.cmbCariSec.FormattingEnabled = true;
			this.cmbCariSec.Location = new System.Drawing.Point(117, 63);
			this.cmbCariSec.Name = "cmbCariSec";
			this.cmbCariSec.Size = new System.Drawing.Size(332, 21);
			this.cmbCariSec.TabIndex = 3;
			this.cmbCariSec.SelectedIndexChanged += new EventHandler(this.cmbCariSec_SelectedIndexChanged);
			this.btSec.Enabled = false;
			this.btSec.Location = new System.Drawing.Point(455, 62);
			this.btSec.Name = "btSec";
			this.btSec.Size = new System.Drawing.Size(77, 49);
			this.btSec.TabIndex = 4;
			this.btSec.Text = "Cari Seç";
			this.btSec.UseVisualStyleBackColor = true;
			this.btSec.Click += new EventHandler(this.btSec_Click);
			this.panel1.Controls.Add(this.cmbAdres);
			this.panel1.Controls.Add(this.label7);
			this.panel1.Controls.Add(this.chkStokAktarim);
			this.panel1.Controls.Add(this.tabControl1);
			this.panel1.Controls.Add(this.btOlustur);
			this.panel1.Controls.Add(this.cmbLokasyon);
			this.panel1.Controls.Add(this.label5);
			this.panel1.Controls.Add(this.cmbFiyat2);
			this.panel1.Controls.Add(this.cmbFiyat1);
			this.panel1.Controls.Add(this.label4);
			this.panel1.Controls.Add(this.label3);
			this.panel1.Location = new System.Drawing.Point(12, 153);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(543, 308);
			this.panel1.TabIndex = 5;
			this.cmbAdres.DropDownStyle = ComboBoxStyle.DropDownList;
			this.cmbAdres.Enabled = false;
			this.cmbAdres.FormattingEnabled = true;
			this.cmbAdres.Location = new System.Drawing.Point(117, 11);
			this.cmbAdres.Name = "cmbAdres";
			this.cmbAdres.Size = new System.Drawing.Size(320, 21);
			this.cmbAdres.TabIndex = 14;
			this.label7.AutoSize = true;
			this.label7.Enabled = false;
			this.label7.Location = new System.Drawing.Point(18, 14);
			this.label7.Name = "label7";
			this.label7.Size = new System.Drawing.Size(90, 13);
			this.label7.TabIndex = 13;
			this.label7.Text = "Franchisee Adres";
			this.chkStokAktarim.AutoSize = true;
			this.chkStokAktarim.Location = new System.Drawing.Point(117, 117);
			this.chkStokAktarim.Name = "chkStokAktarim";
			this.chkStokAktarim.Size = new System.Drawing.Size(105, 17);
			this.chkStokAktarim.TabIndex = 16;
			this.chkStokAktarim.Text = "Stoklar Aktarılsın";
			this.chkStokAktarim.UseVisualStyleBackColor = true;
			this.tabControl1.Controls.Add(this.tabPage1);
			this.tabControl1.Controls.Add(this.tabPage2);
			this.tabControl1.Location = new System.Drawing.Point(117, 150);
			this.tabControl1.Name = "tabControl1";
			this.tabControl1.SelectedIndex = 0;
			this.tabControl1.Size = new System.Drawing.Size(423, 155);
			this.tabControl1.TabIndex = 15;
			this.tabPage1.Controls.Add(this.txNotlar);
			this.tabPage1.Location = new System.Drawing.Point(4, 22);
			this.tabPage1.Name = "tabPage1";
			this.tabPage1.Padding = new System.Windows.Forms.Padding(3);
			this.tabPage1.Size = new System.Drawing.Size(415, 129);
			this.tabPage1.TabIndex = 0;
			this.tabPage1.Text = "Notlar";
			this.tabPage1.UseVisualStyleBackColor = true;
			this.txNotlar.Dock = DockStyle.Fill;
			this.txNotlar.Location = new System.Drawing.Point(3, 3);
			this.txNotlar.Multiline = true;
			this.txNotlar.Name = "txNotlar";
			this.txNotlar.ScrollBars = ScrollBars.Both;
			this.txNotlar.Size = new System.Drawing.Size(409, 123);
			this.txNotlar.TabIndex = 14;
			this.tabPage2.Controls.Add(this.listStokDurum);
			this.tabPage2.Location = new System.Drawing.Point(4, 22);
			this.tabPage2.Name = "tabPage2";
			this.tabPage2.Padding = new System.Windows.Forms.Padding(3);
			this.tabPage2.Size = new System.Drawing.Size(415, 129);
			this.tabPage2.TabIndex = 1;
			this.tabPage2.Text = "Stok Aktarım Durumu";
			this.tabPage2.UseVisualStyleBackColor = true;
			this.listStokDurum.Dock = DockStyle.Fill;
			this.listStokDurum.FormattingEnabled = true;
			this.listStokDurum.Location = new System.Drawing.Point(3, 3);
			this.listStokDurum.Name = "listStokDurum";
			this.listStokDurum.Size = new System.Drawing.Size(409, 123);
			this.listStokDurum.TabIndex = 0;
			this.btOlustur.Enabled = false;
			this.btOlustur.Location = new System.Drawing.Point(302, 38);
			this.btOlustur.Name = "btOlustur";
			this.btOlustur.Size = new System.Drawing.Size(135, 74);
			this.btOlustur.TabIndex = 13;
			this.btOlustur.Text = "Veritabanı Oluştur";
			this.btOlustur.UseVisualStyleBackColor = true;
			this.btOlustur.Click += new EventHandler(this.btOlustur_Click);
			this.cmbLokasyon.DropDownStyle = ComboBoxStyle.DropDownList;
			this.cmbLokasyon.Enabled = false;
			this.cmbLokasyon.FormattingEnabled = true;
			this.cmbLokasyon.Location = new System.Drawing.Point(117, 90);
			this.cmbLokasyon.Name = "cmbLokasyon";
			this.cmbLokasyon.Size = new System.Drawing.Size(179, 21);
			this.cmbLokasyon.TabIndex = 11;
			this.label5.AutoSize = true;
			this.label5.Location = new System.Drawing.Point(56, 93);
			this.label5.Name = "label5";
			this.label5.Size = new System.Drawing.Size(52, 13);
			this.label5.TabIndex = 10;
			this.label5.Text = "Lokasyon";
			this.cmbFiyat2.DropDownStyle = ComboBoxStyle.DropDownList;
			this.cmbFiyat2.Enabled = false;
			this.cmbFiyat2.FormattingEnabled = true;
			this.cmbFiyat2.Location = new System.Drawing.Point(117, 63);
			this.cmbFiyat2.Name = "cmbFiyat2";
			this.cmbFiyat2.Size = new System.Drawing.Size(179, 21);
			this.cmbFiyat2.TabIndex = 9;
			this.cmbFiyat1.DropDownStyle = ComboBoxStyle.DropDownList;
			this.cmbFiyat1.Enabled = false;
			this.cmbFiyat1.FormattingEnabled = true;
			this.cmbFiyat1.Location = new System.Drawing.Point(117, 38);
			this.cmbFiyat1.Name = "cmbFiyat1";
			this.cmbFiyat1.Size = new System.Drawing.Size(179, 21);
			this.cmbFiyat1.TabIndex = 8;
			this.label4.AutoSize = true;
			this.label4.Location = new System.Drawing.Point(9, 66);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(99, 13);
			this.label4.TabIndex = 7;
			this.label4.Text = "Pakette Satış Fiyatı";
			this.label3.AutoSize = true;
			this.label3.Location = new System.Drawing.Point(49, 41);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(59, 13);
			this.label3.TabIndex = 6;
			this.label3.Text = "Satış Fiyatı";
			this.lbVergiNo.AutoSize = true;
			this.lbVergiNo.Enabled = false;
			this.lbVergiNo.Location = new System.Drawing.Point(33, 93);
			this.lbVergiNo.Name = "lbVergiNo";
			this.lbVergiNo.Size = new System.Drawing.Size(78, 13);
			this.lbVergiNo.TabIndex = 10;
			this.lbVergiNo.Text = "Vergi Numarası";
			this.txVergiNo.Enabled = false;
			this.txVergiNo.Location = new System.Drawing.Point(117, 90);
			this.txVergiNo.Name = "txVergiNo";
			this.txVergiNo.Size = new System.Drawing.Size(332, 21);
			this.txVergiNo.TabIndex = 11;
			this.panel2.Controls.Add(this.button1);
			this.panel2.Controls.Add(this.cmbDbSube);
			this.panel2.Controls.Add(this.txVergiNo);
			this.panel2.Controls.Add(this.btSec);
			this.panel2.Controls.Add(this.label1);
			this.panel2.Controls.Add(this.lbVergiNo);
			this.panel2.Controls.Add(this.cmbDbMerkez);
			this.panel2.Controls.Add(this.label6);
			this.panel2.Controls.Add(this.cmbCariSec);
			this.panel2.Controls.Add(this.label2);
			this.panel2.Location = new System.Drawing.Point(12, 28);
			this.panel2.Name = "panel2";
			this.panel2.Size = new System.Drawing.Size(543, 119);
			this.panel2.TabIndex = 12;
			this.button1.Location = new System.Drawing.Point(455, 9);
			this.button1.Name = "button1";
			this.button1.Size = new System.Drawing.Size(77, 49);
			this.button1.TabIndex = 12;
			this.button1.Text = "Seç Bağlan";
			this.button1.UseVisualStyleBackColor = true;
			this.button1.Click += new EventHandler(this.button1_Click);
			this.cmbDbSube.DropDownStyle = ComboBoxStyle.DropDownList;
			this.cmbDbSube.FormattingEnabled = true;
			this.cmbDbSube.Location = new System.Drawing.Point(117, 37);
			this.cmbDbSube.Name = "cmbDbSube";
			this.cmbDbSube.Size = new System.Drawing.Size(332, 21);
			this.cmbDbSube.TabIndex = 6;
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(26, 40);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(82, 13);
			this.label1.TabIndex = 5;
			this.label1.Text = "Şube Veritabanı";
			this.cmbDbMerkez.DropDownStyle = ComboBoxStyle.DropDownList;
			this.cmbDbMerkez.FormattingEnabled = true;
			this.cmbDbMerkez.Location = new System.Drawing.Point(117, 10);
			this.cmbDbMerkez.Name = "cmbDbMerkez";
			this.cmbDbMerkez.Size = new System.Drawing.Size(332, 21);
			this.cmbDbMerkez.TabIndex = 4;
			this.label6.AutoSize = true;
			this.label6.Location = new System.Drawing.Point(19, 13);
			this.label6.Name = "label6";
			this.label6.Size = new System.Drawing.Size(92, 13);
			this.label6.TabIndex = 1;
			this.label6.Text = "Merkez Veritabanı";
			this.statusStrip1.Items.AddRange(new ToolStripItem[] { this.tsAciklama });
			this.statusStrip1.Location = new System.Drawing.Point(0, 464);
			this.statusStrip1.Name = "statusStrip1";
			this.statusStrip1.Size = new System.Drawing.Size(564, 22);
			this.statusStrip1.TabIndex = 31;
			this.statusStrip1.Text = "statusStrip1";
			this.tsAciklama.Name = "tsAciklama";
			this.tsAciklama.Size = new System.Drawing.Size(549, 17);
			this.tsAciklama.Spring = true;
			base.AutoScaleDimensions = new System.Drawing.SizeF(6f, 13f);
			base.AutoScaleMode = AutoScaleMode.Font;
			base.ClientSize = new System.Drawing.Size(564, 486);
			base.Controls.Add(this.statusStrip1);
			base.Controls.Add(this.panel2);
			base.Controls.Add(this.panel1);
			base.Font = new System.Drawing.Font("Tahoma", 8.25f, FontStyle.Regular, GraphicsUnit.Point, 162);
			base.Icon = (System.Drawing.Icon)resources.GetObject("$this.Icon");
			base.MaximizeBox = false;
			base.MinimizeBox = false;
			base.Name = "FFranchiseeData";
			base.StartPosition = FormStartPosition.CenterParent;
			this.Text = "FranchiseeData";
			this.panel1.ResumeLayout(false);
			this.panel1.PerformLayout();
			this.tabControl1.ResumeLayout(false);
			this.tabPage1.ResumeLayout(false);
			this.tabPage1.PerformLayout();
			this.tabPage2.ResumeLayout(false);
			this.panel2.ResumeLayout(false);
			this.panel2.PerformLayout();
			this.statusStrip1.ResumeLayout(false);
			this.statusStrip1.PerformLayout();
			base.ResumeLayout(false);
			base.PerformLayout();
		}

		private void MaxSequencesSet()
		{
			// Adds 1000 to the highest ID in SEQUNCES: a maximum of 5000 gives RESTART WITH 6000.
			long yeniBaslangic = DataLayer.SQLInt64("SELECT MAX(ID) FROM SEQUNCES", 0, (DatabaseInfo)this.cmbDbSube.SelectedItem) + 1000;
			if (!DataLayer.SQLCalistir(string.Concat("ALTER SEQUENCE ID RESTART WITH ", yeniBaslangic.ToString(), " INCREMENT BY 1 MINVALUE 1  MAXVALUE 2147483647"), (DatabaseInfo)this.cmbDbSube.SelectedItem, 30))
			{
				this.txNotlar.Text += "Max Id Set Edilemedi\r\n" + DataLayer.HataMesaj.Message + "\r\n";
				return;
			}
			this.txNotlar.Text = string.Concat(this.txNotlar.Text, "Max Id Set Edildi\r\n");
		}

		/// <summary>
		/// Doubles single quotes so a value can sit inside a '...' SQL literal; for example, a'b
		/// becomes a''b. Null becomes an empty string.
		/// </summary>
		private string SqlMetin(string deger)
		{
			if (deger == null)
			{
				return "";
			}
			return deger.Replace("'", "''");
		}

		private void SubeFirmaSabitiGuncelle()
		{
			DataRowView selectedItem = (DataRowView)this.cmbCariSec.SelectedItem;
			DataRowView adresSatiri = (DataRowView)this.cmbAdres.SelectedItem;
			// Stays empty when no address is selected, so FRANCHISE_ID is written as ''.
			string franchiseId = "";
			if (adresSatiri != null)
			{
				franchiseId = adresSatiri["FRANCHISE_ID"].ToString();
			}
			// The sign name is the account name cut to 50 characters: a 60-character name keeps
			// its first 50.
			string tabelaAdi = (selectedItem["AD"].ToString().Length > 50 ? selectedItem["AD"].ToString().Substring(0, 50) : selectedItem["AD"].ToString());
			// The UPDATE has no WHERE clause, so every row of the branch FIRMASABITLERI gets these
			// values. STOK_FIYAT_AD_VARSAYILAN is the primary price ID.
			if (!DataLayer.SQLCalistir(string.Concat(new string[] { "UPDATE FIRMASABITLERI SET ", "AD='", this.SqlMetin(selectedItem["AD"].ToString()), "',", "ADRES='", this.SqlMetin(selectedItem["ADRES"].ToString()), "',", "TABELE_ADI='", this.SqlMetin(tabelaAdi), "',", "VERGI_NUMARASI = '", this.SqlMetin(selectedItem["VERGI_NUMARASI"].ToString()), "',", "VERGI_DAIRESI = '", this.SqlMetin(selectedItem["VERGI_DAIRESI"].ToString()), "',", "FRANCHISE_ID = '", this.SqlMetin(franchiseId), "',", "STOK_FIYAT_AD_VARSAYILAN = ", ((long)this.cmbFiyat1.SelectedValue).ToString(), " " }), (DatabaseInfo)this.cmbDbSube.SelectedItem, 30))
			{
				this.txNotlar.Text += "Şube Firma Sabitleri Güncellenemedi\r\n" + DataLayer.HataMesaj.Message + "\r\n";
				return;
			}
			this.txNotlar.Text = string.Concat(this.txNotlar.Text, "Şube Firma Sabitleri Güncellendi\r\n");
		}

		private void SubeLokasyonGuncelle()
		{
			// With no WHERE clause, every branch location is set to the primary price.
			if (!DataLayer.SQLCalistir(string.Concat("UPDATE LOKASYON SET ", "STOK_FIYAT_AD = ", ((long)this.cmbFiyat1.SelectedValue).ToString(), " "), (DatabaseInfo)this.cmbDbSube.SelectedItem, 30))
			{
				this.txNotlar.Text += "Şube Lokasyon Fiyat Adları Güncellenemedi\r\n" + DataLayer.HataMesaj.Message + "\r\n";
				return;
			}
			this.txNotlar.Text = string.Concat(this.txNotlar.Text, "Şube Lokasyon Fiyat Adları Güncellendi\r\n");
		}

		private void SubeStoklariOlustur()
		{
			this.txNotlar.Text = string.Concat(this.txNotlar.Text, "Şimdi Stoklar Güncellenecek\r\n");
			// Shows the progress tab and pumps pending UI messages so it repaints before the long
			// synchronous transfer starts.
			this.tabControl1.SelectedTab = this.tabPage2;
			Application.DoEvents();
			// EsZamanlama takes the branch connection string first, then the head-office one, and
			// reports progress into listStokDurum.
			EsZamanlama esZamanlama = new EsZamanlama(((DatabaseInfo)this.cmbDbSube.SelectedItem).ConnectionString, ((DatabaseInfo)this.cmbDbMerkez.SelectedItem).ConnectionString, this.listStokDurum);
			// Units, tax, groups, brands, special codes, colours and sizes are listed before STOK,
			// and the per-stock tables come after it.
			esZamanlama.TabloGuncelle(new ErpKurulumArac.EZ.TransferTable("STOK_BIRIM", 0, ""));
			esZamanlama.TabloGuncelle(new ErpKurulumArac.EZ.TransferTable("FK_ETIKET_BIRIM_ADI", 0, ""));
			esZamanlama.TabloGuncelle(new ErpKurulumArac.EZ.TransferTable("STOK_VERGI", 0, ""));
			esZamanlama.TabloGuncelle(new ErpKurulumArac.EZ.TransferTable("STOK_GRUP", 0, ""));
			esZamanlama.TabloGuncelle(new ErpKurulumArac.EZ.TransferTable("STOK_GRUP_NOTLARI", 0, ""));
			esZamanlama.TabloGuncelle(new ErpKurulumArac.EZ.TransferTable("STOK_MARKA", 0, ""));
			esZamanlama.TabloGuncelle(new ErpKurulumArac.EZ.TransferTable("STOK_ISKONTO_GRUBU", 0, ""));
			esZamanlama.TabloGuncelle(new ErpKurulumArac.EZ.TransferTable("FK_VERGI_MUAFIYET_KODU", 0, ""));
			esZamanlama.TabloGuncelle(new ErpKurulumArac.EZ.TransferTable("STOK_OZEL_KOD_1", 0, ""));
			esZamanlama.TabloGuncelle(new ErpKurulumArac.EZ.TransferTable("STOK_OZEL_KOD_2", 0, ""));
			esZamanlama.TabloGuncelle(new ErpKurulumArac.EZ.TransferTable("STOK_OZEL_KOD_3", 0, ""));
			esZamanlama.TabloGuncelle(new ErpKurulumArac.EZ.TransferTable("STOK_OZEL_KOD_4", 0, ""));
			esZamanlama.TabloGuncelle(new ErpKurulumArac.EZ.TransferTable("STOK_OZEL_KOD_5", 0, ""));
			esZamanlama.TabloGuncelle(new ErpKurulumArac.EZ.TransferTable("STOK_OZEL_KOD_6", 0, ""));
			esZamanlama.TabloGuncelle(new ErpKurulumArac.EZ.TransferTable("STOK_OZEL_KOD_7", 0, ""));
			esZamanlama.TabloGuncelle(new ErpKurulumArac.EZ.TransferTable("STOK_OZEL_KOD_8", 0, ""));
			esZamanlama.TabloGuncelle(new ErpKurulumArac.EZ.TransferTable("STOK_OZEL_KOD_9", 0, ""));
			esZamanlama.TabloGuncelle(new ErpKurulumArac.EZ.TransferTable("FK_BIRLIKTE_SATILAN_SECIM_GRUBU", 0, ""));
			esZamanlama.TabloGuncelle(new ErpKurulumArac.EZ.TransferTable("STOK_NOTLARI", 0, ""));
			esZamanlama.TabloGuncelle(new ErpKurulumArac.EZ.TransferTable("STOK_RENK", 0, ""));
			esZamanlama.TabloGuncelle(new ErpKurulumArac.EZ.TransferTable("STOK_BEDEN", 0, ""));
			esZamanlama.TabloGuncelle(new ErpKurulumArac.EZ.TransferTable("STOK_DROP", 0, ""));
			esZamanlama.TabloGuncelle(new ErpKurulumArac.EZ.TransferTable("STOK_BEDEN_GRUBU", 0, ""));
			esZamanlama.TabloGuncelle(new ErpKurulumArac.EZ.TransferTable("STOK_BEDEN_GRUBU_BEDEN", 0, ""));
			esZamanlama.TabloGuncelle(new ErpKurulumArac.EZ.TransferTable("STOK_BARKOD_GRUP", 0, ""));
			esZamanlama.TabloGuncelle(new ErpKurulumArac.EZ.TransferTable("STOK", 0, ""));
			esZamanlama.TabloGuncelle(new ErpKurulumArac.EZ.TransferTable("STOK_STOK_BIRIM", 0, ""));
			// For example, prices 3 and 7 give " AND STOK_FIYAT_AD IN (3,7)", and price 3 alone
			// gives " AND STOK_FIYAT_AD=3". Only unit prices for the chosen price names are
			// transferred.
			string fiyatKosulu = " AND STOK_FIYAT_AD=" + this.cmbFiyat1.SelectedValue.ToString();
			if (this.cmbFiyat2.SelectedIndex > -1)
			{
				fiyatKosulu = string.Concat(" AND STOK_FIYAT_AD IN (", this.cmbFiyat1.SelectedValue.ToString(), ",", this.cmbFiyat2.SelectedValue.ToString(), ")");
			}
			esZamanlama.TabloGuncelle(new ErpKurulumArac.EZ.TransferTable("STOK_STOK_BIRIM_FIYAT", 0, fiyatKosulu));
			esZamanlama.TabloGuncelle(new ErpKurulumArac.EZ.TransferTable("STOK_BARKOD", 0, ""));
			esZamanlama.TabloGuncelle(new ErpKurulumArac.EZ.TransferTable("STOK_KART_NOTLARI", 0, ""));
			esZamanlama.TabloGuncelle(new ErpKurulumArac.EZ.TransferTable("STOK_BIRLIKTE_SATILANLAR", 0, ""));
		}

		private void SubeyeCariOlustur()
		{
			DataTable tbFirma = new DataTable();
			// Reads the head office's own company constants, resolving the district through ILILCE
			// and its parent row (USTID) as the city.
			string firmaSorgu = "\t\tSELECT F.ID,F.AD,VERGI_NUMARASI,VERGI_DAIRESI,ADRES,ILILCE \r\n\t\t,ILILCE.AD AS ILCE,SHR.AD AS SEHIR\r\n\t\tFROM FIRMASABITLERI F\r\n\t\tLEFT JOIN ILILCE ON ILILCE.ID=F.ILILCE\r\n\t\tLEFT JOIN ILILCE SHR ON SHR.ID=ILILCE.USTID";
			DataLayer.TabloDoldur(ref tbFirma, firmaSorgu, (DatabaseInfo)this.cmbDbMerkez.SelectedItem);
			// A group named GENEL sorts first through -99999; otherwise the lowest ID wins. The
			// group is read from the branch, not the head office.
			string cariGrup = DataLayer.SQLString("SELECT TOP 1 AD FROM CARI_GRUP ORDER BY CASE WHEN AD='GENEL' THEN -99999 ELSE ID END ", "GENEL", (DatabaseInfo)this.cmbDbSube.SelectedItem);
			// Only the first company row is used.
			if (tbFirma == null || tbFirma.Rows.Count <= 0)
			{
				this.txNotlar.Text += "FirmaSabitleri Okunamadı.\r\n";
				return;
			}
			DataRow firma = tbFirma.Rows[0];
			DataTable tbYeniCari = new DataTable();
			// Creates the branch account for the head office with code "FCM-" plus the head-office
			// company ID, so ID 1 gives FCM-1. Every text value is quote-escaped.
			string cariEkleSql = string.Concat(new string[] { "EXEC Ekle_CariKart \r\n        @CariKod = N'FCM-", this.SqlMetin(firma["ID"].ToString()), "',\r\n\t\t@CariUnvan = N'", this.SqlMetin(firma["AD"].ToString()), "',\r\n\t\t@CariGrup = N'", this.SqlMetin(cariGrup), "',\r\n\t\t@CariTur = N'CARI',\r\n\t\t@VergiDairesi = N'", this.SqlMetin(firma["VERGI_DAIRESI"].ToString()), "',\r\n\t\t@VergiNo = N'", this.SqlMetin(firma["VERGI_NUMARASI"].ToString()), "',\r\n\t\t@Adres = N'", this.SqlMetin(firma["ADRES"].ToString()), "',\r\n\t\t@Sehir = N'", this.SqlMetin(firma["SEHIR"].ToString()), "',\r\n\t\t@Ilce = N'", this.SqlMetin(firma["ILCE"].ToString()), "'\r\n" });
			DataLayer.TabloDoldur(ref tbYeniCari, cariEkleSql, (DatabaseInfo)this.cmbDbSube.SelectedItem);
			if (tbYeniCari == null || tbYeniCari.Rows.Count <= 0)
			{
				this.txNotlar.Text += DataLayer.HataMesaj.ToString() + "\r\n";
				return;
			}
			// The procedure's first result row must carry CariId as Int64 for this unboxing cast.
			long cariId = (long)tbYeniCari.Rows[0]["CariId"];
			// Marks the new account as the franchisee head office in the branch.
			if (!DataLayer.SQLCalistir("UPDATE CARI SET FRANCHISEE_MERKEZ=1 WHERE ID=" + cariId.ToString(), (DatabaseInfo)this.cmbDbSube.SelectedItem, 30))
			{
				this.txNotlar.Text += "Merkez Cari Kart İşaretlenemedi\r\n" + DataLayer.HataMesaj.Message + "\r\n";
				return;
			}
			this.txNotlar.Text = string.Concat(this.txNotlar.Text, "Şubeye Merkez Cari Kart Oluştu\r\n");
		}
	}
}
