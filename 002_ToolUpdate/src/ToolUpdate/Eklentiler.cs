/*
 * Holds the shared, static catalogue of tools and the file list published by the update service.
 * Load sets AppPath and fetches that list with WebListeAl. It then appends the fixed set of
 * Eklenti entries, copies each matching URL and date onto them, and runs directoryControl to
 * create the working folders and work out each tool's status. The grid overload also binds the
 * list as the data source. Order matters: links must be in EFile before loadEklenti looks them up,
 * and each status needs LinkTarih set first.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Windows.Forms;

namespace ToolUpdate
{
    public static class Eklentiler
    {
        /// <summary>
        /// Created once and kept, so each Load call appends nine more entries to it.
        /// </summary>
        public static List<Eklenti> EList;
        /// <summary>
        /// Null until WebListeAl succeeds, and left unchanged when a request fails.
        /// </summary>
        public static List<ErpFile> EFile;
        public static void Load(DataGridView GRD)
        {
            Utility.AppPath = Application.StartupPath;
            WebListeAl();
            loadEklenti();
            directoryControl();
            // Binds the list object itself; a plain List raises no change notifications, so the
            // grid does not pick up later additions by itself.
            GRD.DataSource = EList;

        }
        public static void Load()
        {
            Utility.AppPath = Application.StartupPath;
            WebListeAl();
            loadEklenti();
            directoryControl();
        }
        /// <summary>
        /// Also called from Eklenti.Download, so it sets AppPath itself when Load has not run.
        /// </summary>
        public static void directoryControl()
        {
            if (Utility.AppPath == null)
            {
                Utility.AppPath = Application.StartupPath;
            }
            if (!Directory.Exists(Utility.AppPath + @"\Tools"))
            {
                Directory.CreateDirectory(Utility.AppPath + @"\Tools");
            }
            if (!Directory.Exists(Utility.AppPath + @"\Tools\Download"))
            {
                Directory.CreateDirectory(Utility.AppPath + @"\Tools\Download");
            }
            // Before loadEklenti has run there are no entries to check, so only the folders are
            // made.
            if (EList == null)
            {
                return;
            }
            foreach (Eklenti item in EList)
            {
                if (File.Exists(item.ExePath + @"\" + item.ExeName))
                {
                    FileInfo fi = new FileInfo(item.ExePath + @"\" + item.ExeName);
                    item.ExeTarih = fi.LastWriteTime;
                    // An archive published more than 15 minutes after the executable's last write
                    // marks it out of date. For example, LinkTarih 10:30 and ExeTarih 10:10 give
                    // 20 minutes and "Güncel Değil", while ExeTarih 10:20 gives 10 minutes and
                    // "Güncel". With no link date found, LinkTarih stays DateTime.MinValue, the
                    // difference is negative, and the tool counts as current.
                    if ((item.LinkTarih - item.ExeTarih).TotalMinutes > 15)
                    {
                        item.Durumu = "Güncel Değil";
                    }
                    else
                    {
                        item.Durumu = "Güncel";
                    }
                }
                else
                {
                    // A missing executable sets the date and status whatever the link date is.
                    item.ExeTarih = DateTime.MinValue;
                    item.Durumu = "Bulunamadı";
                }
            }

        }
        static void loadEklenti()
        {
            if (EList == null) { EList = new List<Eklenti>(); }



            // id is the current count plus one, so numbering continues after any entries already
            // in the list.
            EList.Add(new Eklenti
            {
                id = EList.Count + 1,
                Uygulama = "Erp Import",
                ExePath = Utility.AppPath + @"\Tools\ErpDataImport",
                ExeName = "ErpImport.exe",
                LinkName = "ErpImport.rar"
            });

            EList.Add(new Eklenti
            {
                id = EList.Count + 1,
                Uygulama = "Erp Fiş Import",
                ExePath = Utility.AppPath + @"\Tools\ErpFisImport",
                ExeName = "ErpFisImport.exe",
                LinkName = "ErpFisImport.rar"
            });

            // ExePath is AppPath itself, so this archive unpacks straight into the application
            // folder.
            EList.Add(new Eklenti
            {
                id = EList.Count + 1,
                Uygulama = "PC Pos Depo Sevk",
                ExePath = Utility.AppPath,
                ExeName = "DepoSevk.exe",
                LinkName = "DepoSevk.rar"
            });

            // Setup is true here, and ExeName is an .msi installer rather than an .exe.
            EList.Add(new Eklenti
            {
                id = EList.Count + 1,
                Uygulama = "Mobil Etiket Basım",
                ExePath = Utility.AppPath + @"\Tools\MobilEtiket",
                ExeName = "MobilEtiketBas.msi",
                LinkName = "MobilEtiketBas.rar",
                Setup=true
            });            

            EList.Add(new Eklenti
            {
                id = EList.Count + 1,
                Uygulama = "Şube Raporları",
                ExePath = Utility.AppPath + @"\Tools\SubeRapor",
                ExeName = "ErpSubeRapor.exe",
                LinkName = "ErpSubeRapor.rar"
            });

            EList.Add(new Eklenti
            {
                id = EList.Count + 1,
                Uygulama = "EKO SMMM - Muhasebe Connector",
                ExePath = Utility.AppPath + @"\Muhasebe",
                ExeName = "Erp12MuhasebeConnector.exe",
                LinkName = "Erp12MuhasebeConnector.rar"
            });

            EList.Add(new Eklenti
            {
                id = EList.Count + 1,
                Uygulama = "Ralvanor Mobile Depo Uygulama",
                ExePath = Utility.AppPath + @"\Tools\MobileDepo",
                ExeName = "ERP12MobileKur.exe",
                LinkName = "ERP12MobileKur.rar",
                Setup=true
            });

            EList.Add(new Eklenti
            {
                id = EList.Count + 1,
                Uygulama = "ETicaret Entegratör",
                ExePath = Utility.AppPath + @"\Tools\ETicaret",
                ExeName = "ErpETicaretEntegre.exe",
                LinkName = "Erp12ETicaret.rar"
            });

            EList.Add(new Eklenti
            {
                id = EList.Count + 1,
                Uygulama = "Erp Kurulum Araç",
                ExePath = Utility.AppPath,
                ExeName = "ErpKurulumArac.exe",
                LinkName = "ErpKurulumArac.rar"
            });


            // Must run after the entries are added, so each one can be matched against the
            // downloaded list.
            loadEklentiLink();
        }
        static void loadEklentiLink()
        {

            // Without a downloaded list, the entries keep an empty LinkUrl and a MinValue
            // LinkTarih.
            if (EFile != null && EFile.Count > 0)
            {
                foreach (Eklenti item in EList)
                {
                    // Uses an exact, case-sensitive match on the archive name; when names repeat,
                    // FindLast makes the last entry in the list win.
                    ErpFile erpFile = EFile.FindLast(f => f.DosyaAdi.Equals(item.LinkName));
                    if (erpFile != null)
                    {
                        item.LinkUrl = erpFile.Link;
                        item.LinkTarih = erpFile.Tarih;
                    }
                }
            }
        }
        public static void WebListeAl()
        {
            using (WebClient wc = new WebClient())
            {
                try
                {
                    wc.BaseAddress = "https://api.updates.example/api/ApiMobil/GetAppList";
                    wc.Proxy = null;
                    wc.Credentials = new NetworkCredential();
                    // The address goes through Utility.Adres, so a configured server can replace
                    // the host.
                    string jsonStr = wc.DownloadString(Utility.Adres("https://api.updates.example/api/ApiMobil/GetAppList"));
                    EFile = JsonConvert.DeserializeObject<List<ErpFile>>(jsonStr);
                }
                catch (Exception ex)
                {
                    // Failures are only logged, with the exception message as the error text, and
                    // EFile keeps its earlier value.
                    tLog.Add("UpdateFile", ".../ApiMobil/GetAppList", ex.Message);
                }
            }
        }
    }
}
