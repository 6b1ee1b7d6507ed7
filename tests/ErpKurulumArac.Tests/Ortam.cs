/*
 * Shared fixture for every test. It starts the SQL server process and the update server once per
 * test process on free loopback ports, rewrites the application config files to use those ports,
 * opens NMain, and finds controls and menu items by name. Cevaplayici answers modal dialogs from a
 * timer, because the code under test blocks inside ShowDialog; its steps are built from Tamam,
 * Hayir, Gir, Dosya and KlasorSec. Parallel test runs are turned off below, because Port, the
 * config files, the working directory and environment variables are process-wide.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Windows.Forms;
using ErpKurulumArac;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ErpKurulumArac.Tests
{
    /// <summary>
    /// Test ortamı: SQL Server stand-in'ini (stubs/SqlServerStub) bu makinede boş bir port ve yeni
    /// bir veri klasörüyle bir kez başlatır, ERP ve POS config dosyalarını exe klasörüne o porta
    /// göre yazar, NMain'i açar ve modal pencereleri (MessageBox, dosya seçimi, InputBox) bir
    /// zamanlayıcıyla yanıtlar.
    /// </summary>
    public static class Ortam
    {
        /// <summary>
        /// Repository root, found by walking up from the test binaries to the folder holding
        /// ErpKurulumArac.slnx. It is null if no such folder exists.
        /// </summary>
        public static readonly string Kok = KokBul();
        /// <summary>
        /// Test binary folder without a trailing separator. The config files and downloaded tools
        /// are placed here, and tests build expected paths from it.
        /// </summary>
        public static readonly string Klasor = AppDomain.CurrentDomain.BaseDirectory.TrimEnd('/', '\\');
        /// <summary>
        /// Port of the SQL server process, set once by Hazirla. Both Db and the config rewrite
        /// depend on it.
        /// </summary>
        public static int Port;
        public static string VeriKlasoru;
        /// <summary>
        /// Non-null once the server has been started; Hazirla uses it as its started-once flag.
        /// </summary>
        static Process stub;

        static string KokBul()
        {
            string d = AppDomain.CurrentDomain.BaseDirectory;
            // The trailing '/' is trimmed so that GetDirectoryName returns the parent, not the
            // same folder, for a path ending in a separator. The loop ends with null once the root
            // has no parent.
            while (d != null && !File.Exists(Path.Combine(d, "ErpKurulumArac.slnx")))
                d = Path.GetDirectoryName(d.TrimEnd('/'));
            return d;
        }

        /// <summary>Stand-in çalışmıyorsa başlatır; config dosyalarını yeniden yazar.</summary>
        public static void Hazirla()
        {
            if (stub == null)
            {
                // Binding to port 0 lets the OS pick a free port. The listener is stopped at once
                // so the server process can bind that port.
                TcpListener l = new TcpListener(IPAddress.Loopback, 0);
                l.Start();
                Port = ((IPEndPoint)l.LocalEndpoint).Port;
                l.Stop();
                // The data folder is named after the port, so runs on different ports do not share
                // files.
                VeriKlasoru = Path.Combine(Path.GetTempPath(), "erpstub-" + Port);
                Directory.CreateDirectory(VeriKlasoru);
                // stubs/seed altındaki tüm .sql dosyaları ad sırasıyla tek bir tohum betiği olur.
                string seed = Path.Combine(VeriKlasoru, "seed.sql");
                // Ordinal sorting gives a fixed, culture-independent order, so the combined script
                // runs the seed files in name order.
                File.WriteAllText(seed, string.Join("\n", Directory.GetFiles(Path.Combine(Kok, "stubs/seed"), "*.sql").OrderBy(x => x, StringComparer.Ordinal).Select(File.ReadAllText)));
                stub = Process.Start(new ProcessStartInfo("dotnet",
                    "\"" + Path.Combine(Kok, "stubs/SqlServerStub/bin/Release/net10.0/SqlServerStub.dll") + "\" --port " + Port +
                    " --data \"" + VeriKlasoru + "\" --seed \"" + seed + "\"")
                { UseShellExecute = false });
                // Kills the server when the test process exits. Errors, such as the process having
                // exited already, are ignored.
                AppDomain.CurrentDomain.ProcessExit += (s, e) => { try { stub.Kill(); } catch { } };
                // Waits up to 100 tries of 100 ms for the port to accept connections. After that
                // the method continues without failing.
                for (int i = 0; i < 100; i++)
                {
                    try { using (new TcpClient("127.0.0.1", Port)) break; }
                    catch (SocketException) { Thread.Sleep(100); }
                }
            }
            // This runs on every call, not only the first, so config files changed by earlier
            // tests are reset. Every 14330 in the seed copies becomes the live port.
            foreach (string f in new[] { "ERP12.exe.config", "P_POS.exe.Config" })
                File.WriteAllText(Path.Combine(Klasor, f),
                    File.ReadAllText(Path.Combine(Kok, "stubs/seed", f)).Replace("14330", Port.ToString()));
        }

        /// <summary>Bu porttaki bir veritabanının bağlantısı</summary>
        public static DatabaseInfo Db(string katalog)
        {
            // The catalog name becomes both the display text and the Initial Catalog, on the live
            // port with user sa.
            return new DatabaseInfo() { Text = katalog, ConnectionString = "Data Source=127.0.0.1," + Port + ";Initial Catalog=" + katalog + ";User ID=sa;Password=x" };
        }

        /// <summary>NMain'i açar ve listedeki verilen veritabanını seçer.</summary>
        public static NMain Ac(string katalog = null)
        {
            // Hazirla runs first, so the form reads config files that already point at the live
            // port.
            Hazirla();
            NMain m = new NMain();
            m.Show();
            // DoEvents lets the form's load and first paint finish before the caller touches its
            // controls.
            Application.DoEvents();
            if (katalog != null)
            {
                DatabaseInfo db = Db(katalog);
                m.lstDatabase.Items.Add(db);
                // Selecting the added entry makes it the database that the following menu actions
                // act on.
                m.lstDatabase.SelectedItem = db;
            }
            return m;
        }

        /// <summary>Açık NMain'de listeye bir veritabanı daha ekler ve onu seçer.</summary>
        public static DatabaseInfo Sec(NMain m, string katalog)
        {
            DatabaseInfo db = Db(katalog);
            m.lstDatabase.Items.Add(db);
            m.lstDatabase.SelectedItem = db;
            return db;
        }

        /// <summary>Menü işini adıyla çalıştırır.</summary>
        public static void Menu(NMain m, string ad)
        {
            // Searches only the drop-down items of each top-level menu. The cast requires every
            // top-level item to be a ToolStripMenuItem, and First throws if no item has the name.
            ToolStripMenuItem mi = m.menuMain.Items.Cast<ToolStripMenuItem>()
                .SelectMany(x => x.DropDownItems.OfType<ToolStripMenuItem>()).First(x => x.Name == ad);
            mi.PerformClick();
            // DoEvents runs any work the click queued before the caller asserts.
            Application.DoEvents();
        }

        /// <summary>
        /// Gerçek bir fare tıklaması (sağ tık için 0x204, 0x205): mesajlar Mono'nun kuyruğundan gelir
        /// (Mono'nun iç XplatUI'si).
        /// </summary>
        public static void FareTikla(Control c, int bas = 0x201, int birak = 0x202)
        {
            System.Reflection.Assembly a = typeof(Control).Assembly;
            // XplatUI and Msg are internal to Mono's System.Windows.Forms, so they are reached by
            // reflection. The PostMessage overload whose first parameter is a handle is chosen.
            System.Reflection.MethodInfo post = a.GetType("System.Windows.Forms.XplatUI").GetMethods(System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public)
                .First(x => x.Name == "PostMessage" && x.GetParameters()[0].ParameterType == typeof(IntPtr));
            foreach (int mesaj in new[] { bas, birak })
                post.Invoke(null, new object[] { c.Handle, Enum.ToObject(a.GetType("System.Windows.Forms.Msg"), mesaj), (IntPtr)1, (IntPtr)((5 << 16) | 5) });
        }

        public static Control Bul(Control kok, string ad)
        {
            // Searches the whole subtree by Name and returns null instead of throwing when nothing
            // matches.
            return kok.Controls.Find(ad, true).FirstOrDefault();
        }

        public static T Bul<T>(Control kok) where T : Control
        {
            // The walk is depth-first, so the first control of type T in pre-order is returned, or
            // null if there is none.
            return Tumu(kok).OfType<T>().FirstOrDefault();
        }

        /// <summary>
        /// Lazy pre-order walk: each control is yielded before its descendants.
        /// </summary>
        public static IEnumerable<Control> Tumu(Control kok)
        {
            foreach (Control c in kok.Controls)
            {
                yield return c;
                foreach (Control a in Tumu(c))
                    yield return a;
            }
        }

        /// <summary>Formdaki tüm metinler (MessageBox metni dahil)</summary>
        public static string Metin(Control f)
        {
            // Joins the form title, every descendant's Text and the message box text with
            // newlines. Cevaplayici stores this string in Gorulen.
            return f.Text + "\n" + string.Join("\n", Tumu(f).Select(c => c.Text)) + "\n" + MesajMetni(f);
        }

        static string MesajMetni(Control f)
        {
            // msgbox_text is a private field of Mono's message box form. Other forms lack it and
            // contribute an empty string.
            var fi = f.GetType().GetField("msgbox_text", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
            return fi == null ? "" : (string)fi.GetValue(f);
        }

        /// <summary>
        /// Açılan her modal pencereyi sırayla bir adıma verir; adım pencereyi kapatmalıdır.
        /// Görülen pencerelerin metinleri Gorulen listesinde birikir.
        /// </summary>
        public class Cevaplayici : IDisposable
        {
            /// <summary>
            /// A Windows Forms timer ticks on the UI thread, and a modal dialog pumps its own
            /// message loop. The tick therefore still fires while the tested code is blocked in
            /// ShowDialog.
            /// </summary>
            readonly System.Windows.Forms.Timer t = new System.Windows.Forms.Timer() { Interval = 150 };
            readonly Queue<Action<Form>> adimlar;
            readonly HashSet<Form> bilinen;
            public readonly List<string> Gorulen = new List<string>();

            public Cevaplayici(params Action<Form>[] adim)
            {
                adimlar = new Queue<Action<Form>>(adim);
                // Forms already open at construction are recorded, so only dialogs that appear
                // afterwards are answered.
                bilinen = new HashSet<Form>(Application.OpenForms.Cast<Form>());
                t.Tick += (s, e) =>
                {
                    // Takes the most recently opened visible modal form not yet handled. At most
                    // one dialog is handled per tick.
                    Form f = Application.OpenForms.Cast<Form>().LastOrDefault(x => x.Visible && x.Modal && !bilinen.Contains(x));
                    if (f == null)
                        return;
                    // The form is marked as seen before the step runs, so a later tick never hands
                    // the same dialog to another step.
                    bilinen.Add(f);
                    Gorulen.Add(Metin(f));
                    // Steps are used in order. Once they run out, any further dialog is closed
                    // with Tamam.
                    if (adimlar.Count > 0)
                        adimlar.Dequeue()(f);
                    else
                        Tamam(f);
                };
                t.Start();
            }

            public void Dispose()
            {
                // Once the timer stops, dialogs that appear after Dispose are no longer answered.
                t.Stop();
                t.Dispose();
            }
        }

        /// <summary>Pencereyi Tamam / Evet / OK ile kapatır.</summary>
        public static void Tamam(Form f)
        {
            Dugme(f, DialogResult.OK, DialogResult.Yes);
        }

        public static void Hayir(Form f)
        {
            Dugme(f, DialogResult.No, DialogResult.Cancel);
        }

        static void Dugme(Form f, params DialogResult[] sonuc)
        {
            // A button is matched first by its DialogResult, then by an OK or Yes caption, with or
            // without the mnemonic ampersand.
            Button b = Tumu(f).OfType<Button>().FirstOrDefault(x => sonuc.Contains(x.DialogResult))
                ?? Tumu(f).OfType<Button>().FirstOrDefault(x => new[] { "OK", "Yes", "Tamam", "Evet", "&OK", "&Yes" }.Contains(x.Text));
            // For Hayir no button is clicked even if one matched, and the form is closed directly
            // with No. Tamam falls back the same way, with OK, when no button matches.
            if (b != null && sonuc[0] != DialogResult.No)
                b.PerformClick();
            else
            {
                f.DialogResult = sonuc[0];
                f.Close();
            }
        }

        /// <summary>Klasör seçme penceresinde (Mono) klasörü seçer ve onaylar.</summary>
        public static Action<Form> KlasorSec(string yol)
        {
            return f =>
            {
                ((FolderBrowserDialog)f.GetType().GetField("owner", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(f)).SelectedPath = yol;
                Tamam(f);
            };
        }

        /// <summary>
        /// Update server process. Once it is non-null, later Araclar calls return at once.
        /// </summary>
        static Process guncelleme;

        /// <summary>
        /// Güncelleme sunucusu stand-in'ini (stubs/UpdateServer) bir kez boş bir portta başlatıp bu
        /// sürecin config'ine GuncellemeSunucusu olarak yazar; schtasks stand-in'ini (stubs/schtasks)
        /// PATH'e koyar, kaydettiği görevleri SCHTASKS_KAYIT dosyasına yönlendirir.
        /// </summary>
        public static void Araclar()
        {
            if (guncelleme != null)
                return;
            // Same free-port technique as Hazirla: bind to port 0, read the chosen port, and
            // release it for the server.
            TcpListener l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            // Started with python3 from PATH, with the chosen port on the command line.
            guncelleme = Process.Start(new ProcessStartInfo("python3", "\"" + Path.Combine(Kok, "stubs/UpdateServer/sunucu.py") + "\" --port " + port) { UseShellExecute = false });
            AppDomain.CurrentDomain.ProcessExit += (s, e) => { try { guncelleme.Kill(); } catch { } };
            // Waits up to 300 tries of 100 ms, about thirty seconds. The method continues even if
            // the server never answers.
            for (int i = 0; i < 300; i++)
            {
                try { using (new TcpClient("127.0.0.1", port)) break; }
                catch (SocketException) { Thread.Sleep(100); }
            }
            // Stores the server address in this process's config, where the download menus read
            // GuncellemeSunucusu.
            Ayar("GuncellemeSunucusu", "http://127.0.0.1:" + port + "/");
            // ':' is the Unix PATH separator. Prepending puts the schtasks script in that folder
            // ahead of any other schtasks.
            Environment.SetEnvironmentVariable("PATH", Path.Combine(Kok, "stubs/schtasks") + ":" + Environment.GetEnvironmentVariable("PATH"));
            // The log file name includes the port, giving each run its own file. The backup test
            // reads this file back.
            Environment.SetEnvironmentVariable("SCHTASKS_KAYIT", Path.Combine(Path.GetTempPath(), "schtasks-" + port + ".txt"));
        }

        /// <summary>Bu sürecin config'inde (appSettings) bir ayarı yazar.</summary>
        public static void Ayar(string ad, string deger)
        {
            // ConfigurationUserLevel.None opens the running executable's own .config file.
            System.Configuration.Configuration c = System.Configuration.ConfigurationManager.OpenExeConfiguration(System.Configuration.ConfigurationUserLevel.None);
            // Removing first leaves exactly one entry, holding the new value.
            c.AppSettings.Settings.Remove(ad);
            c.AppSettings.Settings.Add(ad, deger);
            c.Save();
            // Mono'nun RefreshSection'ı bir kez okunmuş config'i yenilemez: önbellekteki config bırakılır.
            object cs = typeof(System.Configuration.ConfigurationManager).GetField("configSystem", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).GetValue(null);
            cs.GetType().GetField("cfg", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(cs, null);
        }

        /// <summary>InputBox'a değer yazar ve Tamam'a basar.</summary>
        public static Action<Form> Gir(string deger)
        {
            return f =>
            {
                // The first TextBox found in the dialog is taken as the InputBox entry field.
                Bul<TextBox>(f).Text = deger;
                Tamam(f);
            };
        }

        /// <summary>Dosya seçme / kaydetme penceresine tam yolu yazar ve onaylar.</summary>
        public static Action<Form> Dosya(string yol)
        {
            return f =>
            {
                // Mono'nun dosya penceresinde dosya adı kutusu, dosya türü kutusunun üstündeki düz ComboBox'tır.
                Tumu(f).Where(c => c.GetType() == typeof(ComboBox)).OrderBy(c => c.Top).First().Text = yol;
                // The confirm button is found by its caption, Open or Save, with the mnemonic
                // ampersand removed. First throws if neither exists.
                Tumu(f).OfType<Button>().First(x => x.Text.Replace("&", "") == "Open" || x.Text.Replace("&", "") == "Save").PerformClick();
            };
        }
    }
}
