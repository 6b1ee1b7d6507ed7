using System.Configuration;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace ErpKurulumArac.Tests
{
    public class J2BaglantiKaydetTest
    {
        static string[] Yedekler()
        {
            // Sorted by name, ERP12.exe.config's backup comes before P_POS.exe.Config's.
            return Directory.GetFiles(Ortam.Klasor).Where(f => Regex.IsMatch(f, @"\.exe\.[Cc]onfig\.\d{10}$")).OrderBy(f => f).ToArray();
        }

        [Fact]
        public void Kaydet_ConfigDosyalariniYedekleyipYeniBaglantilariYazar()
        {
            string sunucu = "Data Source=127.0.0.1," + Ortam.Port + ";Initial Catalog=ERP12_SUBE2;User ID=sa;Password=erp";
            using (NMain m = Ortam.Ac())
            {
                // Old backups are removed so exactly the two from this save are found.
                foreach (string f in Yedekler())
                    File.Delete(f);
                m.lstDatabase.SelectedIndex = 1;
                m.txUser.Text = "erp";
                m.txPassword.Text = "yeni";
                m.txPosServer.Text = sunucu;
                m.chkEszamanlama.Checked = false;
                Ortam.Menu(m, "mnuKaydet");
                Assert.Equal("Ayarlar Kaydedildi", m.tsDurum.Text);
                // Zaman damgalı yedekler eski içeriği taşır.
                string[] yedek = Yedekler();
                Assert.Equal(2, yedek.Length);
                Assert.Contains("Initial Catalog=ERP12_MERKEZ;User ID=sa;Password=erp", File.ReadAllText(yedek[0]));
                Assert.Contains("\"EVET\"", File.ReadAllText(yedek[1]));
            }
            // A fresh ErpAyarlar after the form is disposed shows what was written.
            ErpAyarlar a = new ErpAyarlar();
            Assert.Equal("Data Source=127.0.0.1," + Ortam.Port + ";Initial Catalog=ERP12_MERKEZ;User ID=erp;Password=yeni", a.DBList[1].ConnectionString);
            // Data Source is skipped; only entry 0's catalog and user are compared.
            Assert.Equal("Initial Catalog=ERP12;User ID=sa", string.Join(";", a.DBList[0].ConnectionString.Split(';').Skip(1).Take(2)));
            Assert.Equal(sunucu, a.DBPcPosServer.ConnectionString);
            // The local POS catalog stays ERP12 although the server was changed.
            Assert.Equal("ERP12", a.DBPcPosLocal.DataCatalog);
            Assert.False(a.EszamanlamaEvet);

            // P_POS'ta ESZAMANLAMA anahtarı yoksa kaydetme onu appSettings'e <add key value> olarak ekler.
            string pos = Path.Combine(Ortam.Klasor, "P_POS.exe.Config");
            // Removing the key sends the save through the add path.
            File.WriteAllText(pos, Regex.Replace(File.ReadAllText(pos), "<add key=\"ESZAMANLAMA\"[^>]*>", ""));
            using (NMain m = new NMain())
            {
                m.Show();
                m.chkEszamanlama.Checked = true;
                Ortam.Menu(m, "mnuKaydet");
            }
            Configuration c = ConfigurationManager.OpenMappedExeConfiguration(new ExeConfigurationFileMap() { ExeConfigFilename = pos }, ConfigurationUserLevel.None);
            Assert.Equal("EVET", c.AppSettings.Settings["ESZAMANLAMA"].Value);

            // P_POS dosyası yoksa açılışta bildirilir; kaydetme POS kısmını atlar, ERP bağlantılarını yazar.
            File.Delete(pos);
            using (Ortam.Cevaplayici cevap = new Ortam.Cevaplayici())
            using (NMain m = new NMain())
            {
                m.Show();
                // Single: the missing-file notice must be the only message at startup.
                Assert.Contains("P_POS.exe.Config Bulunamadı", cevap.Gorulen.Single());
                m.txPassword.Text = "posyok";
                Ortam.Menu(m, "mnuKaydet");
                Assert.Equal("Ayarlar Kaydedildi", m.tsDurum.Text);
            }
            // The ERP connection is still written when the P_POS config is absent.
            Assert.Contains("Password=posyok", File.ReadAllText(Path.Combine(Ortam.Klasor, "ERP12.exe.config")));
        }
    }
}
