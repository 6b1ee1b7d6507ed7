/*
 * Builds an application configuration file as an in-memory XmlDocument and writes it to disk. The
 * constructor creates the declaration and a configuration root that already holds empty
 * configSections and connectionStrings elements. Callers can add connection strings at any time
 * before Save. Save then appends the fixed appSettings, system.diagnostics and system.web sections
 * through DigerIcerikler, using NodEkle for key=value attributes and NodEkleAciklama for XML
 * comments, and writes the result. DataKayit is a separate table-name and id pair.
 */
using System;
using System.Xml;
using System.Data.SqlClient;

namespace ErpKurulumArac
{
    class ConfigFile
    {
        #region Değişkenler
        string dosyaAdi;
        public string DosyaAdi
        {
            get { return dosyaAdi; }
            set { dosyaAdi = value; }
        }
        /// <summary>
        /// Icerik is the single document that every method creates nodes in, so all nodes share one
        /// owner document and can be appended anywhere in it.
        /// </summary>
        XmlDocument Icerik;
        XmlNode Nconfiguration;
        XmlNode NconnectionStrings;
        #endregion
        #region Constractor - Yapıcı Metot
        public ConfigFile()
        {
            Icerik = new XmlDocument();
            XmlDeclaration xmldecl;
            xmldecl = Icerik.CreateXmlDeclaration("1.0", "utf-8", null);
            // The document is still empty here, so root is null and InsertBefore with a null
            // reference node appends the declaration as the first child.
            XmlElement root = Icerik.DocumentElement;
            Icerik.InsertBefore(xmldecl, root);
            Nconfiguration = Icerik.CreateElement("configuration");
            XmlNode NconfigSections;
            NconfigSections = Icerik.CreateElement("configSections");
            NconnectionStrings = Icerik.CreateElement("connectionStrings");
            // Child order sets the output order: configSections, then connectionStrings, then
            // whatever DigerIcerikler appends later.
            Icerik.AppendChild(Nconfiguration);
            Nconfiguration.AppendChild(NconfigSections);
            Nconfiguration.AppendChild(NconnectionStrings);
        }
        #endregion
        #region Bağlantı Dizgisi Ekleme
        /// <summary>
        /// Each call appends one add element under connectionStrings with providerName fixed to
        /// System.Data.SqlClient, and repeated names are not merged. Calls made after Save only
        /// reach disk if Save runs again.
        /// </summary>
        public void ConnectionStringAdd(string Name, string ConnectionString)
        {
            XmlNode NConnStrAdd;
            NConnStrAdd = Icerik.CreateElement("add");
            XmlAttribute Name_ = Icerik.CreateAttribute("name");
            XmlAttribute ConnStr = Icerik.CreateAttribute("connectionString");
            XmlAttribute ProvName = Icerik.CreateAttribute("providerName");
            Name_.Value = Name;
            ConnStr.Value = ConnectionString;
            ProvName.Value = "System.Data.SqlClient";

            NConnStrAdd.Attributes.Append(Name_);
            NConnStrAdd.Attributes.Append(ConnStr);
            NConnStrAdd.Attributes.Append(ProvName);
            NconnectionStrings.AppendChild(NConnStrAdd);
        }
        #endregion
        #region Node Ekleme
        /// <summary>
        /// Turns each "name=value" string into an attribute on a new, unattached element that the
        /// caller must append. Attribs must be non-null because its Length is read.
        /// </summary>
        public XmlNode NodEkle(string name, string[] Attribs)
        {
            XmlNode Nod = Icerik.CreateElement(name);
            if (Attribs.Length != 0)
            {
                foreach (string attb in Attribs)
                {
                    // Empty strings are skipped, so a "" entry adds no attribute.
                    if (attb != "")
                    {
                        string[] Attrs = attb.Split('=');
                        XmlAttribute Atb = Icerik.CreateAttribute(Attrs[0]);
                        if (Attrs.Length > 1)
                            Atb.Value = attb.Substring(attb.IndexOf("=", 0) + 1, attb.Length - attb.IndexOf("=", 0) - 1);
                        else
                            Atb.Value = "";
                        Nod.Attributes.Append(Atb);
                    }
                }
            }
            return Nod;
        }
        #endregion
        #region Node Ekleme açıklama
        /// <summary>
        /// Returns an unattached comment node. The text is stored as comment content, so markup
        /// inside it is written as a comment and not as elements.
        /// </summary>
        public XmlNode NodEkleAciklama(string Metin)
        {
            return Icerik.CreateComment(Metin);
        }
        #endregion
        #region Diğer İçerikler
        /// <summary>
        /// Appends three sections after connectionStrings, so each call adds another full copy of
        /// them.
        /// </summary>
        public void DigerIcerikler()
        {
            XmlNode appSettings;
            appSettings = Icerik.CreateElement("appSettings");

            string[] NodeLanguage = new string[] { "key=Language", "value=tr-TR" };
            string[] NodeInMemory = new string[] { "key=IN-MEMORY", "value=EVETT" };
            string[] NodeWecartAppKey = new string[] { "key=WECART-appKey", "value=test" };
            string[] NodeWecartAppSecret = new string[] { "key=WECART-appSecret", "value=test" };
            // The second entry is "", which NodEkle skips, so this add carries only the key
            // attribute.
            string[] NodeClientSettingsProviders = new string[] { "key=ClientSettingsProvider.ServiceUri", "" };

            appSettings.AppendChild(NodEkle("add", NodeLanguage));
            appSettings.AppendChild(NodEkle("add", NodeInMemory));
            appSettings.AppendChild(NodEkle("add", NodeWecartAppKey));
            appSettings.AppendChild(NodEkle("add", NodeWecartAppSecret));
            appSettings.AppendChild(NodEkle("add", NodeClientSettingsProviders));


            // These comments keep alternative Language values in the file for manual switching and
            // are not active settings.
            appSettings.AppendChild(NodEkleAciklama("<add key=\"Language\" value=\"en-EN\"/>"));
            appSettings.AppendChild(NodEkleAciklama("<add key=\"Language\" value=\"ar-SA\"/>"));
            appSettings.AppendChild(NodEkleAciklama("<add key=\"Language\" value=\"ru-RU\"/>"));

            Nconfiguration.AppendChild(appSettings);

            XmlNode NodeSysDiag;
            NodeSysDiag = Icerik.CreateElement("system.diagnostics");
            XmlNode NodeSource;
            NodeSource = Icerik.CreateElement("sources");
            NodeSource.AppendChild(NodEkleAciklama("This section defines the logging configuration for My.Application.Log"));
            XmlNode NodeSourceAdd;
            NodeSourceAdd = Icerik.CreateElement("source");
            XmlAttribute Name_;
            Name_ = Icerik.CreateAttribute("name");
            Name_.Value = "DefaultSource";
            XmlAttribute switchName_;
            switchName_ = Icerik.CreateAttribute("switchName");
            switchName_.Value = "DefaultSwitch";
            NodeSourceAdd.Attributes.Append(Name_);
            NodeSourceAdd.Attributes.Append(switchName_);

            NodeSource.AppendChild(NodeSourceAdd);
            XmlNode Nodelisteners;
            Nodelisteners = Icerik.CreateElement("listeners");
            string[] FileLog = new string[] { "name=FileLog" };

            Nodelisteners.AppendChild(NodEkle("add", FileLog));
            Nodelisteners.AppendChild(NodEkleAciklama("Uncomment the below section to write to the Application Event Log"));
            Nodelisteners.AppendChild(NodEkleAciklama("<add name=\"EventLog\"/>"));
            // listeners is nested inside the source element, not directly under sources.
            NodeSourceAdd.AppendChild(Nodelisteners);
            NodeSysDiag.AppendChild(NodeSource);

            XmlNode NodeSwitch;
            NodeSwitch = Icerik.CreateElement("switches");
            string[] DefaultSwitch = new string[] { "name=DefaultSwitch", "value=Information" };
            NodeSwitch.AppendChild(NodEkle("add", DefaultSwitch));
            NodeSysDiag.AppendChild(NodeSwitch);
            XmlNode NodeShared;
            NodeShared = Icerik.CreateElement("sharedListeners");
            // The long type value contains '=' characters, which survive because NodEkle splits
            // only at the first '='.
            string[] SharedFileLog = new string[] { "name=FileLog",
            "type=Microsoft.VisualBasic.Logging.FileLogTraceListener, Microsoft.VisualBasic, Version = 8.0.0.0, Culture = neutral, PublicKeyToken = b03f5f7f11d50a3a, processorArchitecture = MSIL", "initializeData=FileLogWriter" };
            NodeShared.AppendChild(NodEkle("add", SharedFileLog));

            NodeShared.AppendChild(NodEkleAciklama("Uncomment the below section and replace APPLICATION_NAME with the name of your application to write to the Application Event Log"));
            NodeShared.AppendChild(NodEkleAciklama("<add name=\"EventLog\" type=\"System.Diagnostics.EventLogTraceListener\" initializeData=\"APPLICATION_NAME\"/>"));

            NodeSysDiag.AppendChild(NodeShared);

            Nconfiguration.AppendChild(NodeSysDiag);

            XmlNode NodeSysWebExt;
            NodeSysWebExt = Icerik.CreateElement("system.web");
            XmlNode NodeScrMemb;
            NodeScrMemb = Icerik.CreateElement("membership");
            XmlAttribute defaultProvider;
            defaultProvider = Icerik.CreateAttribute("defaultProvider");
            defaultProvider.Value = "ClientAuthenticationMembershipProvider";
            NodeScrMemb.Attributes.Append(defaultProvider);
            NodeSysWebExt.AppendChild(NodeScrMemb);

            XmlNode NodeProviders;
            NodeProviders = Icerik.CreateElement("providers");
            string[] ClientMemberProv = new string[] { "name=ClientAuthenticationMembershipProvider",
                "type=System.Web.ClientServices.Providers.ClientFormsAuthenticationMembershipProvider, System.Web.Extensions, Version = 4.0.0.0, Culture = neutral, PublicKeyToken = 31bf3856ad364e35", "serviceUri"};
            NodeProviders.AppendChild(NodEkle("add", ClientMemberProv));
            NodeScrMemb.AppendChild(NodeProviders);
            Nconfiguration.AppendChild(NodeSysWebExt);
        }
        #endregion
        #region Dosyaya Yazma İşlemi
        /// <summary>
        /// Save must be called once per instance, since each call runs DigerIcerikler again and
        /// duplicates its sections. The relative file name writes into the process's current
        /// working directory.
        /// </summary>
        public void Save()
        {
            DigerIcerikler();
            Icerik.Save(@"erp12.exe.config");
        }
        #endregion
    }

    /// <summary>
    /// Pairs a table name with an id, both held as strings and set only through the constructor.
    /// </summary>
    class DataKayit
    {
        #region Kayıt DataKayıt Sınıfı
        internal String Tablo;
        internal String Id;
        public DataKayit(string tablo, string id)
        {
            Tablo = tablo;
            Id = id;
        }
        #endregion
    }
}
