/*
 * Runs the backup menu with a folder and a time supplied through dialog answers. It then checks
 * the written Yedekle.bat and the daily task that the schtasks program, put first on PATH by
 * Ortam.Araclar, recorded into the SCHTASKS_KAYIT file.
 */
using System;
using System.IO;
using Xunit;

namespace ErpKurulumArac.Tests
{
    public class J33YedeklemeTest
    {
        [Fact]
        public void KlasorVeSaatSorulurBatchYazilirGunlukGorevKaydedilir()
        {
            Ortam.Araclar();
            string bat = Path.Combine(Ortam.Klasor, "Yedekle.bat");
            File.Delete(bat);
            string klasor = Path.Combine(Path.GetTempPath(), "yedek-" + Ortam.Port);
            Directory.CreateDirectory(klasor);
            using (NMain m = Ortam.Ac())
            using (var c = new Ortam.Cevaplayici(Ortam.KlasorSec(klasor), Ortam.Gir("07:30"), Ortam.Tamam))
            {
                Ortam.Menu(m, "mnuYedekleme");
                Assert.Contains("Görev Zamanlayıcı", c.Gorulen[2]);
            }
            Assert.Contains("BACKUP DATABASE [%2]", File.ReadAllText(bat));
            // The recorded line holds the task name, DAILY, the time and the quoted command,
            // separated by tabs. The server is passed as host,port, followed by the catalog and
            // the backup folder.
            Assert.Equal("ERP12 Yedek ERP12\tDAILY\t07:30\t\"" + Ortam.Klasor + "\\Yedekle.bat\" \"127.0.0.1," + Ortam.Port + "\" ERP12 \"" + klasor + "\"\n",
                File.ReadAllText(Environment.GetEnvironmentVariable("SCHTASKS_KAYIT")));
        }
    }
}
