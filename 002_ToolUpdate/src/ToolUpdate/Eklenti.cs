/*
 * Represents one downloadable tool: where its executable lives, where its archive comes from, and
 * a status text shown in a grid. Download finds the archive URL, asking the web service by archive
 * name when LinkUrl is still empty. It saves the archive under Tools\Download and unpacks it over
 * ExePath with FileExtract, updating Durumu and refreshing the bound grid between steps. Update
 * and EklentiDownload both use that path, and Update first takes the grid from the given row.
 * Other members start or kill the tool's process and place shortcuts to its executable on the
 * desktop and in the common Start menu.
 */
using IWshRuntimeLibrary;
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using SharpCompress.Common;
using SharpCompress.Readers;

namespace ToolUpdate
{
    public class Eklenti
    {
        /// <summary>
        /// Set only by Update; while it is null, GridUpdate does nothing.
        /// </summary>
        DataGridView grd;
        public int id { get; set; }
        public string Uygulama { get; set; }
        public string ExePath { get; set; }
        public string ExeName { get; set; }
        /// <summary>
        /// Empty means the URL is not yet known, and Download then asks the web service for it.
        /// Eklentiler fills it from the published list when a matching entry exists.
        /// </summary>
        public string LinkUrl { get; set; } = string.Empty;
        public string LinkName { get; set; }
        public DateTime ExeTarih { get; set; }
        /// <summary>
        /// Publish time of the archive, compared with ExeTarih by Eklentiler.directoryControl to
        /// decide the status text.
        /// </summary>
        public DateTime LinkTarih { get; set; }
        public string Durumu { get; set; }
        public bool Setup { get; set; }
        /// <summary>
        /// Holds the last error caught in Download or FileExtract, to be read after a false result.
        /// </summary>
        public Exception EklentiException { get; set; }

        public bool EklentiDownload()
        {

            return Download(LinkName);
        }

        public void CreateShortcutDesktop()
        {

            // Late-bound COM object created from a fixed CLSID; the dynamic calls below are
            // resolved at run time.
            dynamic shellObj = Activator.CreateInstance(Marshal.GetTypeFromCLSID(new Guid("72C24DD5-D70A-438B-8A42-98424B88AFB8")));

            Object o = "Desktop";
            // The .lnk file is named after Uygulama, so two entries with the same Uygulama write
            // the same shortcut file.
            string shortcutFilename = ((string)shellObj.SpecialFolders.Item(ref o)) + @"\" + this.Uygulama + ".lnk";
            IWshShortcut shortcut = (IWshShortcut)shellObj.CreateShortcut(shortcutFilename);
            shortcut.Description = "Ralvanor Yazılım " + this.ExeName;
            shortcut.TargetPath = this.ExePath + @"\" + this.ExeName;
            shortcut.IconLocation = this.ExePath + @"\" + this.ExeName;
            shortcut.WorkingDirectory = this.ExePath;
            shortcut.Save();
        }
        public void CreateShortcutApp()
        {
            string commonStartMenuPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonStartMenu);

            dynamic shellObj = Activator.CreateInstance(Marshal.GetTypeFromCLSID(new Guid("72C24DD5-D70A-438B-8A42-98424B88AFB8")));
            // Builds the same shortcut as CreateShortcutDesktop but places it in a fixed subfolder
            // of the common Start menu Programs folder, which is not created here.
            string shortcutFilename = commonStartMenuPath + @"\Programs\RALVANOR Business Management Solutions\" + this.Uygulama + ".lnk";
            IWshShortcut shortcut = (IWshShortcut)shellObj.CreateShortcut(shortcutFilename);
            shortcut.Description = "Ralvanor Yazılım " + this.ExeName;
            shortcut.TargetPath = this.ExePath + @"\" + this.ExeName;
            shortcut.IconLocation = this.ExePath + @"\" + this.ExeName;
            shortcut.WorkingDirectory = this.ExePath;
            shortcut.Save();
        }
        public void Run()
        {
            Process proc = new Process
            {
                StartInfo = new ProcessStartInfo
                {
                    FileName = this.ExePath + @"\" + this.ExeName,
                }
            };
            // Starts the program without waiting for it; the Process object is not kept.
            proc.Start();
        }
        public void Update(DataGridViewRow item)
        {
            // The status is set before the grid refresh so the row shows the download state at
            // once.
            Durumu = "İndiriliyor";
            if (item != null)
            {
                grd = item.DataGridView;
                GridUpdate();
            }
            // The Boolean result is dropped here, so success or failure shows only through Durumu
            // and EklentiException.
            Download(this.LinkName);
        }
        private void GridUpdate()
        {
            if (grd == null)
            {
                return;
            }
            // EndEdit commits any pending cell edit before Refresh repaints the rows from the
            // bound objects.
            grd.EndEdit();
            grd.Refresh();
        }
        bool Download(string linkName)
        {
            // Makes sure Tools\Download exists before the file is written there; this call also
            // recomputes every entry's status.
            Eklentiler.directoryControl();
            if (LinkUrl == string.Empty)
            {
                LinkUrl = linkAl(linkName);
            }
            // The local name is the text after the last '=' in the URL: a URL ending in
            // file=ErpImport.rar gives Tools\Download\ErpImport.rar. A URL without '=' is used
            // whole.
            string fileName = Utility.AppPath + @"\Tools\Download" + @"\" + LinkUrl.Split('=').Last();
            if (File.Exists(fileName))
            {
                File.Delete(fileName);
            }

            bool downloadSonuc = false;
            using (WebClient wc = new WebClient())
            {
                try
                {
                    // Swaps the mirror host for the API host and forces https. Utility.Adres may
                    // then replace the server part again from configuration.
                    wc.BaseAddress = LinkUrl.Replace("mirror.updates.example", "api.updates.example").Replace("http:/", "https:/");
                    wc.Proxy = null;
                    wc.Credentials = new NetworkCredential();

                    wc.DownloadFile(Utility.Adres(wc.BaseAddress), fileName);
                    // Set to true once the file is saved, then overwritten by the extraction
                    // result.
                    downloadSonuc = true;

                    Durumu = "Yükleniyor";

                    GridUpdate();

                    downloadSonuc = FileExtract(fileName, this.ExePath);

                    Durumu = downloadSonuc ? "Yüklendi" : "Yüklenemedi";

                    GridUpdate();
                }
                catch (Exception ex)
                {
                    // A failure in either the download or the extraction ends here with false, and
                    // Durumu keeps the value it last had.
                    EklentiException = ex;
                    downloadSonuc = false;
                }
            }
            return downloadSonuc;
        }
        private string linkAl(string linkName)
        {
            // Asks for the archive by name, with an empty version value.
            string serviceMethod = "https://api.updates.example/api/ApiMobil/GetApp?app=" + linkName + @"&version=";

            try
            {
                using (WebClient wc = new WebClient())
                {
                    wc.BaseAddress = serviceMethod;
                    wc.Proxy = null;
                    wc.Credentials = new NetworkCredential();

                    // The reply is a JSON string literal, so the surrounding quotes are stripped
                    // to leave the bare URL.
                    return wc.DownloadString(Utility.Adres(serviceMethod)).TrimStart('"').TrimEnd('"');
                }
            }
            catch (Exception ex)
            {
                // On failure the user sees the message and the method returns an empty string.
                MessageBox.Show(ex.Message);
                return "";
            }
        }
        public bool EklentiClose()
        {
            Process[] processAll = Process.GetProcesses();
            foreach (Process item in processAll)
            {
                // Matches by process name, which does not include the .exe extension. Every match
                // is killed, and the first kill that throws stops the loop with false.
                if (item.ProcessName == ExeName.Replace(".exe", ""))
                {
                    try
                    {
                        item.Kill();
                    }
                    catch (Exception)
                    {
                        return false;
                    }
                }
            }
            return true;
        }
        public bool FileExtract(string FileName, string ExtractPath)
        {
            // A missing archive returns false without setting EklentiException.
            if (!File.Exists(FileName))
            {
                return false;
            }
            try
            {
                // SharpCompress 0.34 ve sonrası hedef klasörü kendisi açmaz.
                Directory.CreateDirectory(ExtractPath);
                using (Stream stream = File.OpenRead(FileName))
                {
                    // ReaderFactory detects the archive format from the stream itself.
                    IReader reader = ReaderFactory.Open(stream, null);
                    while (reader.MoveToNextEntry())
                    {
                        // Directory entries are skipped because ExtractFullPath recreates folders
                        // from each file's own path.
                        if (!reader.Entry.IsDirectory)
                        {
                            // Overwrite replaces existing files in ExtractPath, which is how an
                            // installed tool is updated in place.
                            ExtractionOptions opt = new ExtractionOptions { Overwrite = true, ExtractFullPath = true, PreserveFileTime = true };
                            reader.WriteEntryToDirectory(ExtractPath, opt);
                        }
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                EklentiException = ex;
                return false;
            }
        }
    }
}
