/*
 * Checks the SQL Server installer download and the password generator against the update server
 * that Ortam.Araclar starts. A missing installer is downloaded. An existing file is kept by
 * mnuSqlIndir and replaced only by mnuSqlTekrarIndir. An unreachable server sets the failure
 * status. Password generation shows exactly one message.
 */
using System.IO;
using System.Linq;
using Xunit;

namespace ErpKurulumArac.Tests
{
    public class J31SqlKurTest
    {
        [Fact]
        public void KurulumDataSqleIndirilirIstenirseYenidenIndirilirVeParolaGosterilir()
        {
            Ortam.Araclar();
            string kur = Path.Combine(Ortam.Klasor, "data", "sql", "SQL2014Kur.exe");
            // Deleting the file first makes the first mnuSqlIndir take the download path rather
            // than the already-present path.
            File.Delete(kur);
            using (NMain m = Ortam.Ac())
            {
                Ortam.Menu(m, "mnuSqlIndir");
                Assert.Equal("SQL Server Kurulumu İndirildi", m.tsDurum.Text);
                Assert.StartsWith("SQL Server setup stand-in: SQLEXPR_x64_ENU.exe", File.ReadAllText(kur));
                // Var olan kurulum yeniden indirilmez; tekrar istenirse indirilir.
                File.WriteAllText(kur, "eski");
                Ortam.Menu(m, "mnuSqlIndir");
                Assert.Equal("eski", File.ReadAllText(kur));
                Ortam.Menu(m, "mnuSqlTekrarIndir");
                Assert.StartsWith("SQL Server setup stand-in", File.ReadAllText(kur));
                // Sunucuya ulaşılamazsa indirilemedi denir.
                string sunucu = System.Configuration.ConfigurationManager.AppSettings["GuncellemeSunucusu"];
                // Port 1 on loopback refuses connections. The saved address is written back before
                // the assertion, so a failing check does not leave later tests pointing at the
                // unreachable server.
                Ortam.Ayar("GuncellemeSunucusu", "http://127.0.0.1:1/");
                Ortam.Menu(m, "mnuSqlTekrarIndir");
                Ortam.Ayar("GuncellemeSunucusu", sunucu);
                Assert.Equal("SQL Server Kurulumu İndirilemedi", m.tsDurum.Text);

                using (var c = new Ortam.Cevaplayici(Ortam.Tamam))
                {
                    Ortam.Menu(m, "mnuParolaUret");
                    Assert.StartsWith("Parola", c.Gorulen.Single());
                    // The last line of the single message is taken as the generated password, and
                    // it must be ten characters long.
                    Assert.Equal(10, c.Gorulen.Single().Split('\n').Last().Length);
                }
            }
        }
    }
}
