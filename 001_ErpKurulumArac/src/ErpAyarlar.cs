using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using System.IO;

namespace ErpKurulumArac
{
    /// <summary>
    /// ERP12 ConnectionStringlerin işlendiği fonksiyonlar fankson toplu
    /// </summary>
    public class ErpAyarlar
    {

        /// <summary>
        /// Pc Pos LocalDatabaSE Bilgisi
        /// </summary>
        public DatabaseInfo DBPcPosLocal;
        /// <summary>
        /// Pc Pos ServerDb Bilgisi
        /// </summary>
        public DatabaseInfo DBPcPosServer;
        /// <summary>
        /// Servis Bilgisi
        /// </summary>
        public DatabaseInfo DBServis;
        /// <summary>
        /// Zaman
        /// </summary>
        public bool EszamanlamaEvet;
        /// <summary>
        /// Both paths depend on Application.StartupPath, not the working directory.
        /// </summary>
        private string ErpDosyaAdi = Application.StartupPath + "\\ERP12.exe.config";
        private string PosDosyaAdi = Application.StartupPath + "\\P_POS.exe.Config";
        /// <summary>
        /// Ayarlı Tüm Sunucular
        /// </summary>
        public List<DataServer> LsServer = new List<DataServer>();
        /// <summary>
        /// Ayarlı Tüm DataBaski
        /// </summary>
        public List<DatabaseInfo> DBList = new List<DatabaseInfo>();
        /// <summary>
        /// Kaydet writes the POS file only when this is true.
        /// </summary>
        public bool PCPosDbDegisti = false;

        public XmlDocument Icerik { get; set; }
        private XmlDocument PosIcerik;

        /// <summary>
        /// Raw text of the trendyol and Desk500 lines as read from disk, written back over the XML
        /// output by SaveReplace. Null when the file lacks the line.
        /// </summary>
        private string PPosTrendyolSetting = string.Empty;
        private string PPosDesk500 = string.Empty;
        /// <summary>
        /// ERP.Config Ayarları Yükleme
        /// </summary>
        public ErpAyarlar()
        {
            Icerik = new XmlDocument();
            PosIcerik = new XmlDocument();
            // One try covers both files, so an exception while loading the ERP12 config also skips
            // the POS file.
            try
            {
                if (File.Exists(ErpDosyaAdi))
                {
                    Icerik.Load(ErpDosyaAdi);
                    Listele();
                }
                else
                {
                    MessageBox.Show(ErpDosyaAdi + " Bulunamadı");
                }

                if (File.Exists(PosDosyaAdi))
                {
                    // Captured as text before the XML load so SaveReplace can later restore these
                    // lines exactly as written.
                    PPosTrendyolSetting = AyarSatiriAl(PosDosyaAdi, "trendyol");
                    PPosDesk500 = AyarSatiriAl(PosDosyaAdi, "Desk500");
                    PosIcerik.Load(PosDosyaAdi);
                    ListelePos();
                }
                else
                {
                    MessageBox.Show(PosDosyaAdi + " Bulunamadı");
                }
            }
            catch (Exception ex)
            {
                // An exception whose message starts with this localized text is dropped silently;
                // the check only matches when framework messages are in Turkish.
                if (!ex.Message.StartsWith("Ad, onaltılık değeri 0x22 olan"))
                {
                    System.Windows.Forms.MessageBox.Show(ex.Message);
                }
            }
        }

        /// <summary>
        /// Returns the whole untrimmed line, or null when none matches. The match is case-sensitive
        /// and needs key as the first attribute, in double quotes.
        /// </summary>
        private string AyarSatiriAl(string posDosyaAdi, string key)
        {
            // The same line SaveReplace writes over: the <add key="..."> element itself.
            return File.ReadAllLines(posDosyaAdi).Where(s => s.Trim().StartsWith("<add key=\"" + key + "\"")).FirstOrDefault();
        }

        private void ListelePos()
        {
            // Placeholders with no attributes; if no entry matches, Count stays zero and the
            // connection string is left as it was.
            XmlNode LocalDB = PosIcerik.CreateElement("add");
            XmlNode ServerDB = PosIcerik.CreateElement("add");
            // Names are compared lower-cased, so "Local" and "LOCAL" both match; the last matching
            // entry wins.
            foreach (XmlNode ND in PosIcerik["configuration"]["connectionStrings"].ChildNodes)
            {
                // A comment or <clear/> has no name and is passed over.
                if (ND.Attributes?["name"]?.Value.ToLower() == "local") { LocalDB = ND; }
                if (ND.Attributes?["name"]?.Value.ToLower() == "server") { ServerDB = ND; }
            }

            if (DBPcPosLocal == null) { DBPcPosLocal = new DatabaseInfo(); }
            if (DBPcPosServer == null) { DBPcPosServer = new DatabaseInfo(); }

            if (LocalDB.Attributes.Count > 0 && LocalDB.Attributes["connectionString"].Value != null)
            {
                DBPcPosLocal.ConnectionString = LocalDB.Attributes["connectionString"].Value;
            }
            if (ServerDB.Attributes.Count > 0 && ServerDB.Attributes["connectionString"].Value != null)
            {
                DBPcPosServer.ConnectionString = ServerDB.Attributes["connectionString"].Value;
            }

            DBPcPosLocal.Text = "Local";
            DBPcPosServer.Text = "Server";

            DBPcPosLocal.Type = 1;
            DBPcPosServer.Type = 2;

            foreach (XmlNode ND in PosIcerik["configuration"]["appSettings"].ChildNodes)
            {
                // The key and the value EVET are matched in any case; any other value clears the
                // flag, and a missing key leaves it unchanged.
                if (ND.Attributes != null && ND.Attributes["key"].Value.ToUpper() == "ESZAMANLAMA")
                {
                    EszamanlamaEvet = ND.Attributes["value"].Value.ToUpper() == "EVET";
                }
            }
        }

        private void Listele()
        {
            foreach (XmlNode ND in Icerik["configuration"]["connectionStrings"].ChildNodes)
            {
                // A comment or <clear/> has no name and is passed over.
                if (ND.Attributes?["name"] == null)
                    continue;
                DataBaseEkle(ND);
            }
        }

        private void DataBaseEkle(XmlNode ND)
        {
            DatabaseInfo DI = new DatabaseInfo();
            DI.Text = ND.Attributes["name"].Value;
            DI.ConnectionString = ND.Attributes["connectionString"].Value;
            DBList.Add(DI);
            // Each host enters LsServer once, however many databases use it.
            if (!ListedeServerVarmi(DI.Host)) { LsServer.Add(new DataServer() { ServerName = DI.Host }); }
        }
        /// <summary>
        /// Server Var ise True yoksa False Döndürür
        /// </summary>
        public bool ListedeServerVarmi(string serverName)
        {
            // Comparison ignores case; only the argument is trimmed, stored names are compared as
            // stored. An empty list returns false.
            if (LsServer.Count > 0)
            {
                foreach (DataServer DS in LsServer)
                {
                    if (DS.ServerName.ToUpper() == serverName.Trim().ToUpper()) { return true; }
                }
                return false;
            }
            return false;
        }
        /// <summary>
        /// DataBase Yükler
        /// </summary>
        public void DataBaseYukle(ref ListBox liste)
        {
            if (DBList.Count > 0)
            {
                foreach (DatabaseInfo DI in DBList)
                {
                    liste.Items.Add(DI);
                }
            }
        }
        /// <summary>
        /// Server Yükler
        /// </summary>
        public void ServerYukle(ref ListBox LS)
        {
            if (LsServer.Count > 0)
            {
                foreach (DataServer DS in LsServer)
                {
                    LS.Items.Add(DS.ServerName);
                }
            }
        }

        /// <summary>
        /// ERP.COnDIG Yedeklerm
        /// </summary>
        public void Yedekle()
        {
            // The stamp has minute precision, so two backups in the same minute overwrite each
            // other. The in-memory document is saved, not a copy of the file on disk.
            string YDosyaAdi = ErpDosyaAdi.Trim() + "." + DateTime.Now.ToString("yyMMddHHmm");
            Icerik.Save(YDosyaAdi);
        }
        /// <summary>
        /// P Pos Yedekle
        /// </summary>
        public void PosYedekle(XmlDocument PosIcerik)
        {
            // Same naming as Yedekle; the parameter, not the field, is what gets saved.
            string YDosyaAdi = PosDosyaAdi.Trim() + "." + DateTime.Now.ToString("yyMMddHHmm");
            PosIcerik.Save(YDosyaAdi);
        }

        /// <summary>
        /// ERP.Config GÜncelle
        /// </summary>
        public void Kaydet()
        {
            // The backup is taken before connectionStrings is cleared, so it holds the entries as
            // they were before this save.
            Yedekle();
            XmlNode root = Icerik["configuration"]["connectionStrings"];

            // RemoveAll drops every child, including comments and clear elements, and the
            // attributes of connectionStrings itself; only DBList entries are written back, in
            // list order.
            root.RemoveAll();

            foreach (DatabaseInfo DI in DBList)
            {
                DI.ConnectionStringCreate();
                XmlNode Eklenecek = Icerik.CreateElement("add");
                XmlAttribute Name = Icerik.CreateAttribute("name");
                Name.Value = DI.Text;
                XmlAttribute connectionString = Icerik.CreateAttribute("connectionString");
                connectionString.Value = DI.ConnectionString;

                Eklenecek.Attributes.Append(Name);
                Eklenecek.Attributes.Append(connectionString);

                root.AppendChild(Eklenecek);
            }

            Icerik.Save(ErpDosyaAdi);

            if (PCPosDbDegisti && File.Exists(PosDosyaAdi))
            {
                PosYedekle(PosIcerik);

                XmlNode PosRoot = PosIcerik["configuration"]["connectionStrings"];
                // New elements are used only when the file has no local or server entry; otherwise
                // the existing nodes are reused.
                XmlNode PosLocal = PosIcerik.CreateElement("add");
                XmlNode PosServer = PosIcerik.CreateElement("add");
                XmlNode PosZaman = PosIcerik["configuration"]["appSettings"];
                XmlNode PosZamanAyar = PosIcerik.CreateElement("add");
                XmlAttribute PosKey = PosIcerik.CreateAttribute("key"); PosKey.Value = "ESZAMANLAMA";
                XmlAttribute PosValue = PosIcerik.CreateAttribute("value"); PosValue.Value = EszamanlamaEvet ? "EVET" : "HAYIR";
                PosZamanAyar.Attributes.Append(PosKey); PosZamanAyar.Attributes.Append(PosValue);
                bool LocalVarMi = false;
                bool ServerVarMi = false;
                foreach (XmlNode PosND in PosRoot.ChildNodes)
                {
                    if (PosND.Attributes?["name"]?.Value.ToLower() == "local")
                    {
                        PosLocal = PosND;LocalVarMi = true;
                    }

                    if (PosND.Attributes?["name"]?.Value.ToLower() == "server")
                    {
                        PosServer = PosND;ServerVarMi = true;
                    }
                }

                foreach (XmlNode ND in PosZaman.ChildNodes)
                {
                    if (ND.Attributes != null && ND.Attributes["key"].Value.ToUpper() == "ESZAMANLAMA")
                    {
                        // An existing ESZAMANLAMA element is updated in place and replaces the one
                        // built above.
                        PosZamanAyar = ND;
                        PosZamanAyar.Attributes["value"].Value = EszamanlamaEvet ? "EVET" : "HAYIR";
                    }
                }
                    // A missing entry gets both attributes here, before the root is cleared.
                    if (!LocalVarMi)
                    {
                        XmlAttribute PosName = PosIcerik.CreateAttribute("name"); PosName.Value = "local";
                        XmlAttribute PosconnectionString = PosIcerik.CreateAttribute("connectionString"); PosconnectionString.Value = DBPcPosLocal.ConnectionString;
                        PosLocal.Attributes.Append(PosName); PosLocal.Attributes.Append(PosconnectionString);
                    }

                    if (!ServerVarMi)
                    {
                        XmlAttribute PosName = PosIcerik.CreateAttribute("name"); PosName.Value = "server";
                        XmlAttribute PosconnectionString = PosIcerik.CreateAttribute("connectionString"); PosconnectionString.Value = DBPcPosServer.ConnectionString;
                        PosServer.Attributes.Append(PosName); PosServer.Attributes.Append(PosconnectionString);
                    }

                // Everything else under connectionStrings is dropped; only local and server are
                // written, in that order.
                PosRoot.RemoveAll();
                if (DBPcPosLocal != null) { PosLocal.Attributes["connectionString"].Value = DBPcPosLocal.ConnectionString; }
                if (DBPcPosServer != null) { PosServer.Attributes["connectionString"].Value = DBPcPosServer.ConnectionString; }


                PosRoot.AppendChild(PosLocal);
                PosRoot.AppendChild(PosServer);
                // AppendChild on a node already in the document moves it, so the ESZAMANLAMA entry
                // ends up last in appSettings.
                PosZaman.AppendChild(PosZamanAyar);
                PosIcerik.Save(PosDosyaAdi);
                // Runs after the XML save because it rewrites the saved file line by line.
                if (!string.IsNullOrEmpty(PPosTrendyolSetting) || !string.IsNullOrEmpty(PPosDesk500))
                {
                    SaveReplace();
                }
            }
        }

        /// <summary>
        /// Lines are matched after trimming, but the captured line replaces the whole line, keeping
        /// its original indentation. Every matching line is replaced.
        /// </summary>
        private void SaveReplace()
        {
            string[] lines = File.ReadAllLines(PosDosyaAdi);
            List<string> fileContext = new List<string>();
            foreach (string line in lines)
            {
                if (line.Trim().StartsWith("<add key=\"trendyol\""))
                {
                    fileContext.Add(PPosTrendyolSetting);
                }
                else if (line.Trim().StartsWith("<add key=\"Desk500\""))
                {
                    fileContext.Add(PPosDesk500);
                }
                else
                {
                    fileContext.Add(line);
                }
            }
            System.IO.File.WriteAllLines(PosDosyaAdi, fileContext.ToArray());
        }
    }
}
