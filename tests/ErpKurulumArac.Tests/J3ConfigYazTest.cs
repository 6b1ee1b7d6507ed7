/*
 * Runs the config-writing menu with a fresh temporary folder as the working directory, then
 * inspects the produced erp12.exe.config. configSections must come first. The connection strings
 * must be built from the listed databases with the current port. The Language setting must be
 * tr-TR. Finally, System.Configuration must be able to open the file, proving the written XML is a
 * valid config.
 */
using System;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Xml;
using Xunit;

namespace ErpKurulumArac.Tests
{
    public class J3ConfigYazTest
    {
        [Fact]
        public void ConfigYaz_ListedekiBaglantilarlaYeniConfigDosyasiYazar()
        {
            string klasor = Path.Combine(Path.GetTempPath(), "j3-" + Path.GetRandomFileName()), eski = Environment.CurrentDirectory;
            Directory.CreateDirectory(klasor);
            using (NMain m = Ortam.Ac())
            {
                // Dosya çalışma klasörüne yazılır.
                Environment.CurrentDirectory = klasor;
                // The working directory is restored in finally, so a failing menu action does not
                // leave later tests running inside the temporary folder.
                try { Ortam.Menu(m, "mnuConfigYaz"); }
                finally { Environment.CurrentDirectory = eski; }
                Assert.Equal("erp12.exe.config Yazıldı", m.tsDurum.Text);
            }
            XmlDocument x = new XmlDocument();
            x.Load(Path.Combine(klasor, "erp12.exe.config"));
            // System.Configuration requires configSections to be the first child of configuration,
            // so its position is checked directly.
            Assert.Equal("configSections", x.DocumentElement.FirstChild.Name);
            var baglantilar = x.DocumentElement["connectionStrings"].ChildNodes.Cast<XmlElement>()
                .Select(e => e.GetAttribute("name") + "|" + e.GetAttribute("connectionString") + "|" + e.GetAttribute("providerName"));
            // The sequence comparison is ordered: ERP12 then ERP12_MERKEZ, each pointing at a
            // catalog of the same name on the live port with the SqlClient provider.
            Assert.Equal(new[] { "ERP12", "ERP12_MERKEZ" }.Select(k => k + "|Data Source=127.0.0.1," + Ortam.Port + ";Initial Catalog=" + k + ";User ID=sa;Password=erp|System.Data.SqlClient"), baglantilar);
            Assert.Equal("tr-TR", x.SelectSingleNode("/configuration/appSettings/add[@key='Language']/@value").Value);
            // Config okuyucusu dosyayı tanıdığı bölümlerle açar.
            Configuration c = ConfigurationManager.OpenMappedExeConfiguration(new ExeConfigurationFileMap() { ExeConfigFilename = Path.Combine(klasor, "erp12.exe.config") }, ConfigurationUserLevel.None);
            Assert.Equal("tr-TR", c.AppSettings.Settings["Language"].Value);
        }
    }
}
