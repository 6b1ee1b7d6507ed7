/*
 * Detects, installs, removes, starts and stops the Windows service whose display name normalizes
 * to ERP12SERVIS, and reports its state with Turkish labels. ServisKontrolEt scans the installed
 * services and fills the shared fields servisVar, Durum and Erp12Services. The constructor calls
 * it, and so do the install, uninstall, start and stop paths after acting, so the getters reflect
 * the machine. Install and UnInstall run the .NET Framework 4 installutil.exe from the Windows
 * folder and block until it exits. Private helpers fetch a link, download and rename a zip, or
 * extract one, and store a download failure in Hata for GetHata.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.ServiceProcess;
using Microsoft.Win32;
using System.Windows.Forms;
using System.Globalization;


namespace ErpKurulumArac
{
    class ERPServis
    {
        /// <summary>
        /// Last known status; it stays Stopped whenever the scan finds no matching service.
        /// </summary>
        private ServiceControllerStatus Durum = ServiceControllerStatus.Stopped;
        /// <summary>
        /// Holds the exception from the last failed download so callers can read it through
        /// GetHata.
        /// </summary>
        private System.Exception Hata;
        private bool servisVar = false;
        /// <summary>
        /// Set by ServisKontrolEt to the matching controller, or null when none matches; the start,
        /// stop and path methods use it without checking for null.
        /// </summary>
        private ServiceController Erp12Services;
        /// <summary>
        /// Bulunduğu Serverdaki Datalar
        /// </summary>
        public List<DatabaseInfo> dbListe;

        public ERPServis()
        {
            // Creates the list before the scan, so dbListe is never null after construction.
            if (dbListe == null) { dbListe = new List<DatabaseInfo>(); }
            ServisKontrolEt();
        }

        /// <summary>
        /// Servisin Bilgisayarda Bulunma Durumu True/False
        /// </summary>
        public bool GetServisVar()
        {
            return servisVar;
        }

        /// <summary>
        /// Servisin Şuan Ki Durumu
        /// </summary>
        public ServiceControllerStatus GetServisStatus()
        {
            return Durum;
        }

        /// <summary>
        /// Servisin Şuan Ki Durumu Çevirisi
        /// </summary>
        public string GetDurum()
        {
            // Builds a Turkish label with the enum name in parentheses, e.g. Running gives
            // "Çalışıyor (Running)".
            string DurumMetin;
            // When no service was found, the label ignores Durum.
            if (servisVar)
            {
                switch (Durum)
                {
                    case ServiceControllerStatus.ContinuePending:
                        DurumMetin = "Bekliyor (" + ServiceControllerStatus.ContinuePending.ToString() + ")";
                        break;
                    case ServiceControllerStatus.Paused:
                        DurumMetin = "Duraklatıldı (" + ServiceControllerStatus.Paused.ToString() + ")";
                        break;
                    case ServiceControllerStatus.PausePending:
                        DurumMetin = "Duraklatılıyor (" + ServiceControllerStatus.PausePending.ToString() + ")";
                        break;
                    case ServiceControllerStatus.Running:
                        DurumMetin = "Çalışıyor (" + ServiceControllerStatus.Running.ToString() + ")";
                        break;
                    case ServiceControllerStatus.StartPending:
                        DurumMetin = "Başlatılıyor (" + ServiceControllerStatus.StartPending.ToString() + ")";
                        break;
                    case ServiceControllerStatus.Stopped:
                        DurumMetin = "Durduruldu (" + ServiceControllerStatus.Stopped.ToString() + ")";
                        break;
                    case ServiceControllerStatus.StopPending:
                        DurumMetin = "Durduruluyor (" + ServiceControllerStatus.StopPending.ToString() + ")";
                        break;
                    default:
                        // Reached only for a status value outside the seven named cases.
                        DurumMetin = "Belirsiz (" + Durum.ToString() + ")";
                        break;
                }
            }
            else
            {
                DurumMetin = "Servis Bulunamadı";
            }

            return DurumMetin;
        }

        /// <summary>
        /// Serdisin Varlığını Kontrol Eder
        /// </summary>
        public void ServisKontrolEt()
        {
            ServiceController[] scServices;
            scServices = ServiceController.GetServices();
            // Cleared first so a service removed since the last scan does not stay referenced.
            Erp12Services = null;
            foreach (ServiceController scTemp in scServices)
            {
                // Upper-casing with an English culture keeps 'i' as 'I'; under Turkish rules
                // "Servis" would become "SERVİS" and never match. Spaces are removed, so "Erp 12
                // Servis" becomes "ERP12SERVIS".
                var enKultur = new CultureInfo("en");
                if (scTemp.DisplayName.ToUpper(enKultur).Replace(" ", "").Equals("ERP12SERVIS"))
                {
                    servisVar = true;
                    Erp12Services = scTemp;
                    Durum = Erp12Services.Status;
                    // Stops at the first match, so if several services share the normalized name,
                    // only the first listed is tracked.
                    return;
                }
            }
            servisVar = false;
            Durum = ServiceControllerStatus.Stopped;
        }

        /// <summary>
        /// Servisi Kaldır
        /// </summary>
        public void UnInstall()
        {
            // Reads the executable path while Erp12Services still refers to the earlier scan,
            // because GetServisFileName dereferences it; an empty path makes File.Exists false and
            // skips uninstalling.
            string FileName = Erp12Services != null ? GetServisFileName() : "";
            // Rescans so the condition below checks the service as it exists now.
            ServisKontrolEt();
            if (Erp12Services != null & File.Exists(FileName))
            {
                string WindowsPath = System.Environment.GetEnvironmentVariable("windir");
                Process p = new Process()
                {
                    StartInfo = new ProcessStartInfo()
                    {
                        FileName = WindowsPath + "\\microsoft.net\\framework\\v4.0.30319\\installutil.exe",
                        Arguments = " -u \"" + FileName + "\""
                    }
                };
                p.Start();
                p.WaitForExit();
                // Rescans after installutil exits so servisVar and Durum show the removal.
                ServisKontrolEt();
            }
            
        }
        /// <summary>
        /// Servisin Path Bilgisini Döndürür
        /// </summary>
        public string GetServisPathName()
        {
            using RegistryKey rk = Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Services\" + Erp12Services.ServiceName);
            if (rk != null)
            {
                // Removes quotes from the registry ImagePath and keeps only the folder, e.g.
                // "C:\Svc\ErpServis.exe" in quotes gives C:\Svc.
                FileInfo f = new FileInfo(rk.GetValue("ImagePath").ToString().Replace("\"", ""));
                return f.Directory.ToString();
            }
            else
            {
                // Without the registry key, the path is built from the application's startup
                // folder, its Servis subfolder and the service name plus .Exe.
                return Application.StartupPath + "\\Servis\\" + Erp12Services.ServiceName + ".Exe";
            }
        }

        /// <summary>
        /// Servisterin File Path Bilgisini Döndürür
        /// </summary>
        public string GetServisFileName()
        {
            using RegistryKey rk = Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Services\" + Erp12Services.ServiceName);
            if (rk != null)
            {
                // Same quote removal as GetServisPathName, but returns the full file path instead
                // of its folder.
                return new FileInfo(rk.GetValue("ImagePath").ToString().Replace("\"", "")).FullName;
            }
            else
            {
                return Application.StartupPath + "\\Servis\\" + Erp12Services.ServiceName + ".Exe";
            }
        }
        /// <summary>
        /// Ana Servisi Kurar
        /// </summary>
        public void Install()
        {
            ToolUpdate.Eklenti Eki = new ToolUpdate.Eklenti() { id = 1000, Uygulama = "Erp Windows Servis", ExeName = "ErpServis.exe", ExePath = Utility.AppPath + "\\Servis", LinkName = "ErpServis.rar" };
            
            // Update is called on the entry before the executable is looked for under
            // Utility.AppPath\Servis.
            Eki.Update(null);
            string FileName = Eki.ExePath + "\\" + Eki.ExeName;
            if (File.Exists(FileName))
            {
                string WindowsPath = System.Environment.GetEnvironmentVariable("windir");
                Process p = new Process()
                {
                    StartInfo = new ProcessStartInfo()
                    {
                        FileName = WindowsPath + "\\microsoft.net\\framework\\v4.0.30319\\installutil.exe",
                        Arguments = "\"" + FileName + "\""
                    }
                };
                p.Start();
                p.WaitForExit();
                // Rescans so the newly installed service is picked up into Erp12Services and
                // Durum.
                ServisKontrolEt();

            }
            else
            {
                MessageBox.Show("Dosya Bulunamadı");
            }
        }

        /// <summary>
        /// Serisi Başlatır
        /// </summary>
        public void ServisStart()
        {
            // Only a stopped or stopping service is started; any other state leaves it untouched.
            if (Erp12Services.Status == ServiceControllerStatus.Stopped || 
                Erp12Services.Status == ServiceControllerStatus.StopPending)
            {
                try
                {
                    // Start returns without waiting for the service to run, so the rescan may
                    // record StartPending.
                    Erp12Services.Start();
                }
                catch(System.Exception ex)
                {
                    System.Windows.Forms.MessageBox.Show(ex.Message);
                }
                finally
                {
                    // Rescans in finally, so the state is refreshed whether Start succeeded or
                    // threw.
                    ServisKontrolEt();
                }
            }
        }
        /// <summary>
        /// Servisi Durdurur
        /// </summary>
        public void ServisStop()
        {
            // Only a running service is stopped; paused or pending states are left alone.
            if(Erp12Services.Status == ServiceControllerStatus.Running)
            {
                try
                {
                    Erp12Services.Stop();
                    // The rescan is inside try, so it runs only when Stop did not throw.
                    ServisKontrolEt();
                }
                catch (System.Exception ex)
                {
                    System.Windows.Forms.MessageBox.Show(ex.Message);
                }
            }
        }

        private bool zipAc()
        {
            try
            {
                // Both paths are relative to the current directory; any exception, such as a file
                // that already exists in Servis, becomes false.
                System.IO.Compression.ZipFile.ExtractToDirectory("ERPServis.Zip", "Servis");
                return true;
            }
            catch (System.Exception)
            {
                return false;
            }
        }

        private bool servisIndir()
        {
            // linkAl runs outside the try below, so its exceptions go to the caller and are not
            // stored in Hata.
            string fileLink = linkAl();
            // Downloads under a temporary name first; removing every 'w' then gives the final name
            // ErpServis.zip.
            string fileName="wErpServis.zip";
            bool sonuc = false;
            using (System.Net.WebClient client = new System.Net.WebClient())
            {
                try
                {
                    client.BaseAddress = fileLink;
                    client.Proxy = null;
                    client.Credentials = new System.Net.NetworkCredential();
                    client.DownloadFile(fileLink, fileName);
                    // Set before the rename, so a failing delete or move still turns the result to
                    // false in the catch.
                    sonuc = true;
                    if (System.IO.File.Exists(fileName.Replace("w","")))
                    {
                        // Deletes an older final file first, because File.Move throws when the
                        // target already exists.
                        System.IO.File.Delete(fileName.Replace("w", ""));
                    }
                    System.IO.File.Move(fileName, fileName.Replace("w", ""));
                }
                catch (System.Exception Ex)
                {
                    Hata = Ex;
                    sonuc = false;
                }
            }
            return sonuc;
        }

        private string linkAl()
        {
            string BaseAdres = "https://panel.example/api/ApiMobil?version=Erp12Servis";
            using (System.Net.WebClient istemci = new System.Net.WebClient())
            {
                istemci.BaseAddress = BaseAdres;
                istemci.Proxy = null;
                istemci.Credentials = new System.Net.NetworkCredential();
                // The endpoint returns the link as a quoted string; the trims remove the
                // surrounding quotes, e.g. "\"abc\"" gives abc.
                return istemci.DownloadString(BaseAdres).TrimStart('\"').TrimEnd('\"');
            }
        }

        /// <summary>
        /// Hatayı Döndürür
        /// </summary>
        public System.Exception GetHata()
        {
            return Hata;
        }

        /// <summary>
        /// Ayar Dosyasını Serverlere Gönderir
        /// </summary>
        public void servisSetSave()
        {
            // Runs only when databases are listed; GetServisPathName needs a previous scan that
            // found the service.
            if (dbListe.Count > 0)
            {
                string ServisPath = GetServisPathName();
                foreach(DatabaseInfo dbItem in dbListe)
                {

                }
            }
        }
    }
}
