/*
 * Builds the main window in code. The left panel holds the database and server lists, the
 * connection text boxes and the synchronization log list. The right panel, Panel2, hosts whatever
 * a menu command opens. The constructor loads ErpAyarlar, fills the lists from it and selects the
 * first database, which dbSecildi then makes DataLayer.AktifDB. Every menu item is made by Is,
 * which clears Panel2 and any open archive manager, runs the command and shows any exception it
 * throws. Most commands act on Secili: the selected database, or AktifDB when nothing is selected.
 */
using ErpKurulumArac.Arsiv;
using ErpKurulumArac.Diger;
using ErpKurulumArac.EZ;
using System;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using ToolUpdate;

namespace ErpKurulumArac
{
    /// <summary>
    /// Ana pencere: ERP config dosyasındaki veritabanlarını ve sunucuları listeler, seçilen
    /// veritabanını DataLayer.AktifDB yapar ve menüden seçilen işi Panel2 üzerinde açar.
    /// </summary>
    public class NMain : Form
    {
        public ErpAyarlar ErpAyar;
        public SplitContainer splitMain = new SplitContainer() { Name = "splitMain", Dock = DockStyle.Fill };
        public ListBox lstDatabase = new ListBox() { Name = "lstDatabase", Dock = DockStyle.Top, Height = 120 };
        public ListBox lstServer = new ListBox() { Name = "lstServer", Dock = DockStyle.Top, Height = 60 };
        /// <summary>
        /// Log list that EsZamanlama and Utility.EzTabloAl write into.
        /// </summary>
        public ListBox lstEsZaman = new ListBox() { Name = "lstEsZaman", Dock = DockStyle.Fill, HorizontalScrollbar = true };
        public MenuStrip menuMain = new MenuStrip() { Name = "menuMain" };
        public StatusStrip statusMain = new StatusStrip() { Name = "statusMain" };
        public ToolStripStatusLabel tsDurum = new ToolStripStatusLabel() { Name = "tsDurum" };
        /// <summary>
        /// Handed to ResimListe as its progress bar.
        /// </summary>
        public ToolStripProgressBar tsProgress = new ToolStripProgressBar() { Name = "tsProgress" };
        public TextBox txHost = new TextBox() { Name = "txHost" };
        public TextBox txCatalog = new TextBox() { Name = "txCatalog" };
        public TextBox txUser = new TextBox() { Name = "txUser" };
        public TextBox txPassword = new TextBox() { Name = "txPassword", UseSystemPasswordChar = true };
        public TextBox txPosLocal = new TextBox() { Name = "txPosLocal" };
        public TextBox txPosServer = new TextBox() { Name = "txPosServer" };
        public CheckBox chkEszamanlama = new CheckBox() { Name = "chkEszamanlama", Text = "Eş Zamanlama" };

        public NMain()
        {
            Text = "ERP12 Kurulum Araç";
            Size = new Size(1000, 680);
            // The Fill container is added before the menu and status strip, so those two are laid
            // out first at the top and bottom and the container fills the space left.
            Controls.Add(splitMain);
            Controls.Add(menuMain);
            Controls.Add(statusMain);
            MainMenuStrip = menuMain;
            // The left panel starts 300 pixels wide.
            splitMain.SplitterDistance = 300;
            statusMain.Items.Add(tsDurum);
            statusMain.Items.Add(tsProgress);

            TableLayoutPanel tlBaglanti = new TableLayoutPanel() { Dock = DockStyle.Top, ColumnCount = 2, AutoSize = true };
            // The two-column table fills row by row, so each label lands in the first column and
            // its box in the second; the check box gets an empty label to keep that pairing.
            foreach (var satir in new[] {
                new { Ad = "Sunucu", Kutu = (Control)txHost }, new { Ad = "Veritabanı", Kutu = (Control)txCatalog },
                new { Ad = "Kullanıcı", Kutu = (Control)txUser }, new { Ad = "Parola", Kutu = (Control)txPassword },
                new { Ad = "POS Local", Kutu = (Control)txPosLocal }, new { Ad = "POS Server", Kutu = (Control)txPosServer },
                new { Ad = "", Kutu = (Control)chkEszamanlama } })
            {
                tlBaglanti.Controls.Add(new Label() { Text = satir.Ad, AutoSize = true });
                satir.Kutu.Width = 160;
                tlBaglanti.Controls.Add(satir.Kutu);
            }
            // Panel1 follows the same reverse docking: lstDatabase, added last, sits at the very
            // top, then lstServer, then the connection table, and lstEsZaman fills the rest.
            splitMain.Panel1.Controls.Add(lstEsZaman);
            splitMain.Panel1.Controls.Add(tlBaglanti);
            splitMain.Panel1.Controls.Add(lstServer);
            splitMain.Panel1.Controls.Add(lstDatabase);
            lstDatabase.SelectedIndexChanged += dbSecildi;

            MenuEkle("Bağlantı",
                Is("mnuKaydet", "Bağlantıları Kaydet", BaglantiKaydet),
                Is("mnuConfigYaz", "Yeni Config Dosyası", ConfigYaz),
                Is("mnuYeniData", "Yeni Veritabanı", YeniData));
            // The query and CSV panels get splitMain by reference and the database through DBI;
            // the SQLite command opens its own window.
            MenuEkle("Sorgu",
                Is("mnuSqlSorgu", "SQL Sorgu", () => new SQLRunPanel() { DBI = Secili }.SorguPanel(ref splitMain)),
                Is("mnuMobilData", "Mobil Data (SQLite)", () => new NMobilData().Show()),
                Is("mnuCsvExport", "CSV Export", () => new CSVExport() { DBI = Secili }.raporExportPanel(ref splitMain)));
            // Database export and import report progress through tsDurum and return a
            // transferResponse for Sonuc. The view export and import commands take Panel2, whose
            // Tag then holds Secili.
            MenuEkle("Aktarım",
                Is("mnuDataExport", "Veritabanı Export", () => Sonuc(new DataTranfer(Secili).DataBaseExport(ref tsDurum))),
                Is("mnuDataImport", "Veritabanı Import", () => Sonuc(new DataTranfer(Secili).DataBaseImport(ref tsDurum))),
                Is("mnuRaporExport", "Rapor Export", () => new RaporKonsolide() { DBI = Secili }.raporExportPanel(ref splitMain)),
                Is("mnuRaporImport", "Rapor Import", () => new RaporKonsolide() { DBI = Secili }.raporImport()),
                Is("mnuYetkiExport", "Yetki Grup Export", () => new YetkiTransfer() { yetkiDBI = Secili }.ShowExportPanel(ref splitMain)),
                Is("mnuYetkiImport", "Yetki Grup Import", () => new YetkiTransfer() { yetkiDBI = Secili }.ImportYetkiGrup()),
                Is("mnuMobilSetExport", "Mobil Ayar Export", () => new MobilSetKonsolide(Secili).MobilSetExportPanel(ref splitMain)),
                Is("mnuMobilSetImport", "Mobil Ayar Import", () => new MobilSetKonsolide(Secili).MobilSetImport()),
                Is("mnuGorunumExport", "Kullanıcı Görünüm Kopyala / Export", () => KullaniciGorumunKonsolide.GetExportPanel(Panel2)),
                Is("mnuGorunumImport", "Kullanıcı Görünüm Import", GorunumImport),
                Is("mnuProblemliBarkod", "Problemli Barkodlar", () => new ProblemliBarkodlar() { DBI = Secili }.ExportPanel(ref splitMain)));
            // These commands use ErpAyar's POS local and server connections instead of Secili, and
            // write their log into lstEsZaman.
            MenuEkle("Eş Zamanlama",
                Is("mnuEzTabloAl", "Tablo Al", () => Utility.EzTabloAl(ErpAyar.DBPcPosLocal, ErpAyar.DBPcPosServer, lstEsZaman)),
                Is("mnuEzTablolar", "Tabloları Al", EzTablolar),
                Is("mnuProblemliEvrak", "Problemli POS Evrakları", ProblemliEvrak),
                Is("mnuEFaturaSeri", "E-Belge Serilerini Merkeze Gönder", () => Utility.EFaturaSerileriniGonder(ErpAyar.DBPcPosLocal, ErpAyar.DBPcPosServer)),
                Is("mnuPcKaydet", "Bu PC'yi Kaydet", () => MessageBox.Show(new PcControl().PcKaydet(Secili) ? "PC Kaydedildi" : "PC Kaydedilemedi")),
                Is("mnuFranchisee", "Franchisee Şube Kurulum", () => new FFranchiseeData(ErpAyar).ShowDialog(this)));
            // Each maintenance command builds a new helper for Secili; the stock search commands
            // report success in a message box.
            MenuEkle("Bakım",
                Is("mnuSigaraVergi", "Sigara Vergi Muafiyet Kodu", () => new EkIslemler(Secili).SigaraVergiMuafiyetKoduUpdate()),
                Is("mnuBarkodUret", "Barkodsuzlara Barkod Üret", () => new EkIslemler(Secili).BarkodUret()),
                Is("mnuAracSatis", "Araç Satış Stok Alanları", () => new EkIslemler(Secili).AracSatisStokAlanlari()),
                Is("mnuCariPerakende", "Cari Perakende Kart Kodu", () => new EkIslemler(Secili).CariPerakendeKartKoduVar()),
                Is("mnuTarimBarkod", "Tarım Barkodlarını Düzelt", () => new EkIslemler(Secili).TarimBarkodlariniDuzelt()),
                Is("mnuIlIlce", "İl İlçe Güncelle", () => new EkIslemler(Secili).IlilceUpdate()),
                Is("mnuUlke", "Ülke Güncelle", () => new EkIslemler(Secili).UlkeUpdate()),
                Is("mnuYaziciTum", "Mutfak Yazıcı: Tüm Stoklar", () => new POS.POS().YazicilarTumStoklarIcin(Secili)),
                Is("mnuYaziciYazicili", "Mutfak Yazıcı: Yazıcılı Stoklar", () => new POS.POS().YazicilarYaziciliStoklarIcin(Secili)),
                Is("mnuStokAramaMiktarli", "POS Stok Arama Miktarlı", () => MessageBox.Show(new PosStokAramaProcedure() { PosDBI = Secili }.SetMiktarli() ? "Tamam" : "Yapılamadı")),
                Is("mnuStokAramaMiktarsiz", "POS Stok Arama Miktarsız", () => MessageBox.Show(new PosStokAramaProcedure() { PosDBI = Secili }.SetMiktarsiz() ? "Tamam" : "Yapılamadı")),
                Is("mnuUretimMaliyet", "Üretim Fişi Maliyetlendir", () => new UretimFisiMaliyetlendir() { db = Secili }.Show(ref splitMain)),
                Is("mnuFiyatKopyala", "Fiyat Listeleri", () => new FiyatKopyala() { DBI = Secili }.fiyatDegisimExportPanel(ref splitMain)));
            MenuEkle("Diğer",
                Is("mnuKTAlanlar", "Kullanıcı Tanımlı Alanlar", () => new KTAlanlar(Secili).ShowDialog(this)),
                Is("mnuCariHareketAktar", "Cari Hareket Aktar", CariHareketAktar),
                Is("mnuCariDevirVade", "Cari Devir Vade", () => new FCariDevirVade(ErpAyar).ShowDialog(this)),
                Is("mnuResimler", "Stok Resimleri", Resimler),
                Is("mnuArsiv", "Arşivler", Arsivler));
            // Service commands pass an action to Servis; the status command passes an empty one,
            // so it only refreshes and shows the state.
            MenuEkle("Sistem",
                Is("mnuSqlIndir", "SQL Server Kurulumu İndir", () => SqlIndir(false)),
                Is("mnuSqlTekrarIndir", "SQL Server Kurulumu Tekrar İndir", () => SqlIndir(true)),
                Is("mnuParolaUret", "Parola Üret", () => MessageBox.Show(new SqlKur(Application.StartupPath).ParolaUret(), "Parola")),
                Is("mnuServisDurum", "ERP Servis Durumu", () => Servis(s => { })),
                Is("mnuServisKur", "ERP Servis Kur", () => Servis(s => s.Install())),
                Is("mnuServisKaldir", "ERP Servis Kaldır", () => Servis(s => s.UnInstall())),
                Is("mnuServisBaslat", "ERP Servis Başlat", () => Servis(s => s.ServisStart())),
                Is("mnuServisDurdur", "ERP Servis Durdur", () => Servis(s => s.ServisStop())),
                Is("mnuYedekleme", "Günlük Yedekleme", () => Utility.YedeklemeSet(ErpAyar, Secili)),
                Is("mnuEklentiler", "Eklentiler", EklentiPanel));

            // ErpAyar is created after the menus are built; the lambdas read it only when clicked,
            // so they use this instance.
            ErpAyar = new ErpAyarlar();
            ErpAyar.DataBaseYukle(ref lstDatabase);
            ErpAyar.ServerYukle(ref lstServer);
            txPosLocal.Text = ErpAyar.DBPcPosLocal == null ? "" : ErpAyar.DBPcPosLocal.ConnectionString;
            txPosServer.Text = ErpAyar.DBPcPosServer == null ? "" : ErpAyar.DBPcPosServer.ConnectionString;
            chkEszamanlama.Checked = ErpAyar.EszamanlamaEvet;
            // Setting index 0 raises SelectedIndexChanged, so dbSecildi sets AktifDB and the text
            // boxes; with no databases AktifDB stays the default empty DatabaseInfo.
            if (lstDatabase.Items.Count > 0)
                lstDatabase.SelectedIndex = 0;
        }

        /// <summary>Listede seçili veritabanı</summary>
        public DatabaseInfo Secili { get { return (DatabaseInfo)lstDatabase.SelectedItem ?? DataLayer.AktifDB; } }

        /// <summary>
        /// Reading Panel2 writes the current Secili into its Tag, so a panel opened on it can read
        /// the database from there; PanelTemizle clears that Tag again.
        /// </summary>
        SplitterPanel Panel2 { get { splitMain.Panel2.Tag = Secili; return splitMain.Panel2; } }

        void MenuEkle(string baslik, params ToolStripMenuItem[] isler)
        {
            ToolStripMenuItem m = new ToolStripMenuItem(baslik);
            m.DropDownItems.AddRange(isler);
            menuMain.Items.Add(m);
        }

        /// <summary>
        /// Menü işi: önce Panel2 temizlenir, sonra iş çalışır; hata olursa gösterilir.
        /// </summary>
        ToolStripMenuItem Is(string ad, string metin, Action is_)
        {
            // ad becomes the item's Name, and metin is the text shown in the menu.
            ToolStripMenuItem m = new ToolStripMenuItem(metin) { Name = ad };
            m.Click += (s, e) =>
            {
                // Panel2 is emptied on each click, even for commands that open a separate window.
                PanelTemizle();
                try
                {
                    // Only exceptions thrown while the command runs reach this catch; handlers
                    // wired inside the panel it builds run later, outside it.
                    is_();
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message, "Hata", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            };
            return m;
        }

        void PanelTemizle()
        {
            // The archive manager is closed and the shared reference cleared before the panel's
            // controls are disposed.
            if (Utility.Arsivler != null)
            {
                Utility.Arsivler.PanelClose();
                Utility.Arsivler = null;
            }
            splitMain.Tag = null;
            splitMain.Panel2.Tag = null;
            // PanelBosalt disposes each control before clearing, so grids and buttons from the
            // previous command are released, not just detached.
            AppModul.PanelBosalt(splitMain.Panel2);
        }

        void dbSecildi(object sender, EventArgs e)
        {
            DatabaseInfo dbi = lstDatabase.SelectedItem as DatabaseInfo;
            // A cleared selection gives null and leaves AktifDB and the text boxes unchanged.
            if (dbi == null)
                return;
            DataLayer.AktifDB = dbi;
            txHost.Text = dbi.Host;
            txCatalog.Text = dbi.DataCatalog;
            txUser.Text = dbi.UserId;
            txPassword.Text = dbi.Password;
        }

        void BaglantiKaydet()
        {
            // The edited parts go straight into the selected object; setting these properties does
            // not rebuild its ConnectionString.
            DatabaseInfo dbi = lstDatabase.SelectedItem as DatabaseInfo;
            if (dbi != null)
            {
                dbi.Host = txHost.Text.Trim();
                dbi.DataCatalog = txCatalog.Text.Trim();
                dbi.UserId = txUser.Text.Trim();
                // The password is not trimmed, so leading or trailing spaces stay part of it.
                dbi.Password = txPassword.Text;
            }
            // POS settings are copied, and PCPosDbDegisti is set, only when both POS connections
            // exist and either string or the check box differs from the loaded value.
            if (ErpAyar.DBPcPosLocal != null && ErpAyar.DBPcPosServer != null && (txPosLocal.Text != ErpAyar.DBPcPosLocal.ConnectionString || txPosServer.Text != ErpAyar.DBPcPosServer.ConnectionString || chkEszamanlama.Checked != ErpAyar.EszamanlamaEvet))
            {
                // Assigning ConnectionString also reparses it into Host, DataCatalog, UserId and
                // Password.
                ErpAyar.DBPcPosLocal.ConnectionString = txPosLocal.Text;
                ErpAyar.DBPcPosServer.ConnectionString = txPosServer.Text;
                ErpAyar.EszamanlamaEvet = chkEszamanlama.Checked;
                ErpAyar.PCPosDbDegisti = true;
            }
            ErpAyar.Kaydet();
            // Assigning the same item to its own slot makes the ListBox redraw the entry with its
            // current Text.
            lstDatabase.Items[lstDatabase.SelectedIndex] = dbi;
            tsDurum.Text = "Ayarlar Kaydedildi";
        }

        void ConfigYaz()
        {
            ConfigFile cf = new ConfigFile();
            // Every entry in ErpAyar.DBList is written, including those added through YeniData.
            foreach (DatabaseInfo dbi in ErpAyar.DBList)
                cf.ConnectionStringAdd(dbi.Text, dbi.ConnectionString);
            cf.Save();
            tsDurum.Text = "erp12.exe.config Yazıldı";
        }

        /// <summary>
        /// NYeniData master'a bağlanmak için AktifDB'yi değiştirir; ona seçilinin bir kopyası verilir.
        /// </summary>
        void YeniData()
        {
            // Emptied first so a name left by an earlier run is not taken as a new database.
            DataLayer.YeniDataAdi = string.Empty;
            // The copy is built from Text and ConnectionString, so NYeniData's changes to AktifDB
            // do not touch the selected entry.
            DataLayer.AktifDB = new DatabaseInfo() { Text = Secili.Text, ConnectionString = Secili.ConnectionString };
            using (NYeniData f = new NYeniData())
                f.ShowDialog(this);
            if (DataLayer.YeniDataAdi != string.Empty)
            {
                // The new entry starts from AktifDB's string as NYeniData left it, and only the
                // catalog is swapped: server S with catalog master and new name ERP2 becomes
                // server S, catalog ERP2, with other settings kept by ConnectionStringCreate.
                DatabaseInfo yeni = new DatabaseInfo() { Text = DataLayer.YeniDataAdi, ConnectionString = DataLayer.AktifDB.ConnectionString };
                yeni.DataCatalog = DataLayer.YeniDataAdi;
                yeni.ConnectionStringCreate();
                ErpAyar.DBList.Add(yeni);
                lstDatabase.Items.Add(yeni);
                // Selecting it raises dbSecildi, which makes the new entry AktifDB.
                lstDatabase.SelectedItem = yeni;
            }
            else if (lstDatabase.SelectedItem != null)
                DataLayer.AktifDB = (DatabaseInfo)lstDatabase.SelectedItem;
        }

        void Sonuc(transferResponse r)
        {
            // A message appears only for a failed result that carries an exception; a failure
            // without one shows nothing. ResultDescription is the title, or Hata when it is null.
            if (!r.Result && r.ResponseException != null)
                MessageBox.Show(r.ResponseException.Message, r.ResultDescription ?? "Hata");
        }

        void GorunumImport()
        {
            using (OpenFileDialog ofd = new OpenFileDialog() { Title = "Kullanıcı Görünüm Import" })
            {
                if (ofd.ShowDialog() == DialogResult.OK)
                    KullaniciGorumunKonsolide.ImportFileKontrol(ofd.FileName, Panel2);
            }
        }

        /// <summary>
        /// Sunucudaki tablolar Utility.tablos'a alınır; işaretlenenler sırayla yerele çekilir.
        /// </summary>
        void EzTablolar()
        {
            DataTable tbl = new DataTable();
            // Table names come from the POS server connection; type 'U' keeps user tables only,
            // sorted by name.
            DataLayer.TabloDoldur(ref tbl, "SELECT name FROM sys.tables WHERE type='U' ORDER BY name", ErpAyar.DBPcPosServer);
            Utility.tablos.Clear();
            foreach (DataRow r in tbl.Rows)
                Utility.tablos.Add(new TransferTable(r["name"].ToString(), Utility.tablos.Count + 1));
            // The grid is bound to Utility.tablos, so ticking Select in a row sets the Select
            // property that the click handler filters on.
            DataGridView grdTablo = new DataGridView() { Name = "grdTablo", Dock = DockStyle.Fill, AllowUserToAddRows = false, DataSource = new BindingSource() { DataSource = Utility.tablos } };
            Button btAktar = new Button() { Name = "btAktar", Text = "Seçilenleri Al", Dock = DockStyle.Top };
            btAktar.Click += (s, e) =>
            {
                // EndEdit commits a check box still in edit mode, so the last tick is counted by
                // the Where filter.
                grdTablo.EndEdit();
                // One EsZamanlama is created per click and used for every selected table in turn.
                EsZamanlama esz = new EsZamanlama(ErpAyar.DBPcPosLocal.ConnectionString, ErpAyar.DBPcPosServer.ConnectionString, lstEsZaman);
                foreach (TransferTable tt in Utility.tablos.Where(t => t.Select))
                {
                    esz.TabloGuncelle(tt);
                    // Refresh and DoEvents after each table let the grid and log list repaint
                    // during a long run.
                    grdTablo.Refresh();
                    Application.DoEvents();
                }
            };
            // The grid is added before the Top button, so the button docks first and the grid
            // fills the space below it.
            splitMain.Panel2.Controls.Add(grdTablo);
            splitMain.Panel2.Controls.Add(btAktar);
        }

        void ProblemliEvrak()
        {
            // Needs both POS connections in ErpAyar; a missing one throws here, and Is shows the
            // error.
            EsZamanlama esz = new EsZamanlama(ErpAyar.DBPcPosLocal.ConnectionString, ErpAyar.DBPcPosServer.ConnectionString, lstEsZaman);
            DataGridView grdEvrak = new DataGridView() { Name = "grdEvrak", Dock = DockStyle.Fill, ReadOnly = true, AllowUserToAddRows = false };
            TextBox txDurum = new TextBox() { Name = "txDurum", Dock = DockStyle.Bottom, Multiline = true, Height = 120, ScrollBars = ScrollBars.Both };
            Button btDuzelt = new Button() { Name = "btDuzelt", Text = "Düzelt", Dock = DockStyle.Top };
            btDuzelt.Click += (s, e) =>
            {
                // Fixes the rows currently bound to the grid, as problemliEvrakListe left them, so
                // the grid's DataSource has to be a DataTable.
                DataTable tb = (DataTable)grdEvrak.DataSource;
                esz.problemliEvrakDuzelt(ref tb, ref txDurum);
            };
            splitMain.Panel2.Controls.Add(grdEvrak);
            splitMain.Panel2.Controls.Add(txDurum);
            splitMain.Panel2.Controls.Add(btDuzelt);
            // The list is filled after the controls are placed, so the grid is already on the
            // panel when its data arrives.
            esz.problemliEvrakListe(ref grdEvrak);
        }

        void CariHareketAktar()
        {
            FCariHareketAktar f = new FCariHareketAktar(Secili);
            // The form is shown only when it reports loadForm.
            if (f.loadForm)
                f.ShowDialog(this);
        }

        void Resimler()
        {
            // The progress bar is set before the panel is built so image loading reports to the
            // status strip.
            ResimListe.progressBar = tsProgress;
            ResimListe.GetImageListPanel(Panel2);
        }

        void Arsivler()
        {
            // Kept in Utility.Arsivler so PanelTemizle can close it when the next menu command
            // runs.
            Utility.Arsivler = new ArsivYonet() { DBI = Secili };
            Utility.Arsivler.PanelOpen(Panel2);
        }

        void SqlIndir(bool tekrar)
        {
            // The outcome is shown only in the status bar.
            tsDurum.Text = new SqlKur(Application.StartupPath).SqlSetupIndir(tekrar) ? "SQL Server Kurulumu İndirildi" : "SQL Server Kurulumu İndirilemedi";
        }

        /// <summary>
        /// Servis işinden sonra durum yeniden okunur ve gösterilir.
        /// </summary>
        void Servis(Action<ERPServis> is_)
        {
            // A new ERPServis is created for each command, and ServisKontrolEt runs after the
            // action, so the status bar shows the state after install, start or stop.
            ERPServis s = new ERPServis();
            is_(s);
            s.ServisKontrolEt();
            tsDurum.Text = "ERP Servis: " + s.GetDurum();
            // An error recorded by the ERPServis object is shown in a message box.
            if (s.GetHata() != null)
                MessageBox.Show(s.GetHata().Message, "ERP Servis");
        }

        void EklentiPanel()
        {
            DataGridView grdEklenti = new DataGridView() { Name = "grdEklenti", Dock = DockStyle.Fill, AllowUserToAddRows = false, ReadOnly = true, SelectionMode = DataGridViewSelectionMode.FullRowSelect };
            FlowLayoutPanel panIs = new FlowLayoutPanel() { Dock = DockStyle.Top, AutoSize = true };
            // Each button applies its action to the Eklenti bound to the current row; only
            // Güncelle also uses the row.
            foreach (var b in new[] {
                new { Ad = "btGuncelle", Metin = "Güncelle", Is = (Action<Eklenti, DataGridViewRow>)((k, r) => k.Update(r)) },
                new { Ad = "btCalistir", Metin = "Çalıştır", Is = (Action<Eklenti, DataGridViewRow>)((k, r) => k.Run()) },
                new { Ad = "btMasaustu", Metin = "Masaüstü Kısayol", Is = (Action<Eklenti, DataGridViewRow>)((k, r) => k.CreateShortcutDesktop()) },
                new { Ad = "btUygulama", Metin = "Başlat Menüsü Kısayol", Is = (Action<Eklenti, DataGridViewRow>)((k, r) => k.CreateShortcutApp()) },
                new { Ad = "btKapat", Metin = "Kapat", Is = (Action<Eklenti, DataGridViewRow>)((k, r) => k.EklentiClose()) } })
            {
                Button bt = new Button() { Name = b.Ad, Text = b.Metin, AutoSize = true };
                bt.Click += (s, e) =>
                {
                    // Without a current row the click does nothing.
                    if (grdEklenti.CurrentRow == null)
                        return;
                    Eklenti k = (Eklenti)grdEklenti.CurrentRow.DataBoundItem;
                    try
                    {
                        b.Is(k, grdEklenti.CurrentRow);
                    }
                    catch (Exception ex)
                    {
                        // Exceptions are shown under the add-on's Uygulama name; an error stored
                        // in EklentiException is also written to the status bar below.
                        MessageBox.Show(ex.Message, k.Uygulama);
                    }
                    if (k.EklentiException != null)
                        tsDurum.Text = k.Uygulama + ": " + k.EklentiException.Message;
                    // Refresh shows any changes the action made to the bound item.
                    grdEklenti.Refresh();
                };
                panIs.Controls.Add(bt);
            }
            splitMain.Panel2.Controls.Add(grdEklenti);
            splitMain.Panel2.Controls.Add(panIs);
            // Load listeye ekler; panel her açılışta listeyi yeniden kurar.
            Eklentiler.EList = null;
            Eklentiler.Load(grdEklenti);
        }
    }
}
