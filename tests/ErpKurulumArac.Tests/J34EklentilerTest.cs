/*
 * Exercises the plugins grid. Nine tools are listed. Selecting a row and pressing update downloads
 * and unpacks that tool into Tools. A download that is not an archive marks its tool as failed.
 * Run starts the selected tool. Both shortcut buttons end in a message. Reopening the list neither
 * duplicates rows nor loses the new state. Liste reads the grid's bound Eklenti objects, and Bas
 * presses a button while a Cevaplayici closes any message and collects its text.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using ToolUpdate;
using Xunit;

namespace ErpKurulumArac.Tests
{
    public class J34EklentilerTest
    {
        static List<Eklenti> Liste(NMain m)
        {
            // Returns the grid's bound objects, so status changes the form makes are seen on the
            // same instances the test holds.
            return ((DataGridView)Ortam.Bul(m, "grdEklenti")).Rows.Cast<DataGridViewRow>().Select(r => (Eklenti)r.DataBoundItem).ToList();
        }

        static List<string> Bas(NMain m, string ad)
        {
            using (var c = new Ortam.Cevaplayici(Ortam.Tamam))
            {
                ((Button)Ortam.Bul(m, ad)).PerformClick();
                // DoEvents lets queued UI work finish before the collected texts are returned. An
                // empty list means no dialog appeared during the click.
                Application.DoEvents();
                return c.Gorulen;
            }
        }

        [Fact]
        public void ListeDurumlariGosterirSecilenAracGuncellenirCalisirKisayolHataMesajiVerir()
        {
            Ortam.Araclar();
            string tools = Path.Combine(Ortam.Klasor, "Tools");
            // Removing Tools makes ErpImport.exe start as Bulunamadı, so the update has to install
            // it from scratch.
            if (Directory.Exists(tools))
                Directory.Delete(tools, true);
            using (NMain m = Ortam.Ac())
            {
                Ortam.Menu(m, "mnuEklentiler");
                List<Eklenti> l = Liste(m);
                Assert.Equal(9, l.Count);
                Eklenti imp = l.Single(e => e.ExeName == "ErpImport.exe");
                Assert.Equal("Bulunamadı", imp.Durumu);
                DataGridView g = (DataGridView)Ortam.Bul(m, "grdEklenti");
                // Update and run act on the grid's current row, so the current cell is moved
                // before each button press.
                g.CurrentCell = g.Rows[l.IndexOf(imp)].Cells[0];

                Assert.Empty(Bas(m, "btGuncelle"));
                Assert.Equal("Yüklendi", imp.Durumu);
                string exe = Path.Combine(tools, "ErpDataImport", "ErpImport.exe");
                Assert.True(File.Exists(exe));

                // Arşiv olmayan bir dosya gelirse araç yüklenmiş sayılmaz; hata durum çubuğundadır.
                Eklenti fis = l.Single(e => e.ExeName == "ErpFisImport.exe");
                // The link is pointed at a file that is not an archive, so the unpack step fails.
                // The status bar message is prefixed with the tool's display name.
                fis.LinkUrl = "http://mirror.updates.example/download/bozuk.exe?file=ErpFisImport.rar";
                g.CurrentCell = g.Rows[l.IndexOf(fis)].Cells[0];
                Assert.Empty(Bas(m, "btGuncelle"));
                Assert.Equal("Yüklenemedi", fis.Durumu);
                Assert.StartsWith("Erp Fiş Import: ", m.tsDurum.Text);
                g.CurrentCell = g.Rows[l.IndexOf(imp)].Cells[0];

                Assert.Empty(Bas(m, "btCalistir"));
                // Polls up to 100 times at 100 ms, about ten seconds, for the .calisti file beside
                // the executable, which shows the started tool actually ran.
                for (int i = 0; i < 100 && !File.Exists(exe + ".calisti"); i++)
                    Thread.Sleep(100);
                Assert.True(File.Exists(exe + ".calisti"));

                // COM (WScript.Shell) yok: kısayollar mesajla biter.
                Assert.Contains("not supported", Bas(m, "btMasaustu").Single());
                Assert.Contains("not supported", Bas(m, "btUygulama").Single());
                // Windows'ta kısayol üyeleri DispId'leriyle çağrılır; arayüz atladığı üyelerin vtable yerlerini tutmaz.
                Assert.Equal(ComInterfaceType.InterfaceIsIDispatch, typeof(Eklenti).Assembly.GetType("IWshRuntimeLibrary.IWshShortcut").GetCustomAttribute<InterfaceTypeAttribute>().Value);
                Assert.Empty(Bas(m, "btKapat"));

                // Yeniden açılan liste çoğalmaz; güncellenen araç güncel görünür.
                Ortam.Menu(m, "mnuEklentiler");
                l = Liste(m);
                Assert.Equal(9, l.Count);
                Assert.Equal("Güncel", l.Single(e => e.ExeName == "ErpImport.exe").Durumu);
            }
        }
    }
}
