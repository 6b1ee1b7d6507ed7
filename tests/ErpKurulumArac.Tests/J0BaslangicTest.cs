/*
 * Two startup tests. The first opens the main form through Ortam.Ac and checks the database and
 * server lists built from the configuration. The second runs the program's real entry point and
 * drives its UI from a WinForms Timer, so the test code runs inside the program's own message
 * loop. It then checks that an exception raised by a panel button is shown as an error dialog and
 * that the program keeps running afterwards.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace ErpKurulumArac.Tests
{
    public class J0BaslangicTest
    {
        [Fact]
        public void NMain_ConfigDosyasindakiVeritabanlariniVeSunuculariListeler()
        {
            using (NMain m = Ortam.Ac())
            {
                // Order matters here: ERP12 must come before ERP12_MERKEZ.
                Assert.Equal(new[] { "ERP12", "ERP12_MERKEZ" }, m.lstDatabase.Items.Cast<DatabaseInfo>().Select(d => d.DataCatalog));
                // İki veritabanı aynı sunucuda: sunucu bir kez listelenir.
                Assert.Equal(new[] { "127.0.0.1," + Ortam.Port }, m.lstServer.Items.Cast<string>());
                // Assert.Same requires the selected list item to be the very object held in
                // DataLayer.AktifDB, not an equal copy.
                Assert.Same(m.lstDatabase.SelectedItem, DataLayer.AktifDB);
            }
        }

        [Fact]
        public void Main_PanelDugmesindekiHatayiGosterirVeProgramSurer()
        {
            Ortam.Hazirla();
            string klasor = Path.Combine(Path.GetTempPath(), "j0-" + Ortam.Port);
            Directory.CreateDirectory(klasor);
            using (Bitmap b = new Bitmap(4, 4))
                b.Save(Path.Combine(klasor, "1111111111111.jpg"), ImageFormat.Jpeg);
            Ortam.Cevaplayici c = null;
            bool surdu = false;
            // EntryPoint.Invoke below does not return until the form is closed, so every UI step
            // of this test happens in this Tick handler, polled every 200 ms.
            Timer t = new Timer() { Interval = 200 };
            t.Tick += (s, e) =>
            {
                NMain m = Application.OpenForms.OfType<NMain>().FirstOrDefault();
                // Ticks are skipped until the main form exists and while any modal dialog is open,
                // so that menu clicks do not land behind a dialog.
                if (m == null || Application.OpenForms.Cast<Form>().Any(f => f.Modal))
                    return;
                if (c == null)
                {
                    // Barkoddan resim alma, bilinmeyen bir barkodla: aktarim.txt raporunu açacak program bu
                    // makinede yok, düğmenin kendi olayında hata.
                    Ortam.Menu(m, "mnuResimler");
                    c = new Ortam.Cevaplayici(Ortam.KlasorSec(klasor), Ortam.Tamam, Ortam.Tamam);
                    Ortam.FareTikla(Ortam.Bul(m.splitMain.Panel2, "btnBarkodtanResimAl"));
                }
                else if (c.Gorulen.Count > 2)
                {
                    t.Stop();
                    surdu = true;
                    m.Close();
                }
            };
            t.Start();
            typeof(NMain).Assembly.EntryPoint.Invoke(null, null);
            t.Dispose();
            c.Dispose();
            foreach (NMain m in Application.OpenForms.OfType<NMain>().ToList())
                m.Dispose();
            Assert.True(surdu);
            // The third dialog the responder saw, at index 2, is the error message.
            Assert.StartsWith("Hata\n", c.Gorulen[2]);
            Assert.Contains("1111111111111.jpg", File.ReadAllText(Path.Combine(klasor, "aktarim.txt")));
        }
    }
}
