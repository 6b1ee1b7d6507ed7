using System;
using System.Diagnostics;
using System.IO;

namespace ErpKurulumArac
{
    /// <summary>
    /// Günlük yedek: yedek alan batch dosyasını yazar ve Windows Görev Zamanlayıcı'ya (schtasks)
    /// her gün çalışacak görevi kaydeder.
    /// </summary>
    public static class BackupSet
    {
        public static string appPath;
        public static string yedekPath;
        public static DateTime zaman;

        static string BatchFile { get { return appPath + "\\Yedekle.bat"; } }

        /// <summary>
        /// Batch dosyası yoksa yazar. Dosya sunucu, veritabanı ve klasörü parametre olarak alır.
        /// </summary>
        public static void BatchFileControl()
        {
            if (File.Exists(BatchFile))
                return;
            File.WriteAllText(BatchFile,
                "@echo off\r\n" +
                "set TARIH=%date:~-4%%date:~3,2%%date:~0,2%\r\n" +
                "sqlcmd -S %1 -E -Q \"BACKUP DATABASE [%2] TO DISK='%~3\\%2_%TARIH%.bak' WITH INIT\"\r\n");
        }

        public static void GunlukYedekGorevOlustur(string host, string dataCatalog)
        {
            // "sunucu,port" batch'te virgülden bölünmesin diye sunucu tırnaklı verilir.
            string komut = "\"\\\"" + BatchFile + "\\\" \\\"" + host + "\\\" " + dataCatalog + " \\\"" + yedekPath + "\\\"\"";
            ProcessStartInfo psi = new ProcessStartInfo("schtasks",
                "/Create /F /SC DAILY /TN \"ERP12 Yedek " + dataCatalog + "\" /ST " + zaman.ToString("HH:mm") + " /TR " + komut);
            psi.UseShellExecute = false;
            psi.CreateNoWindow = true;
            using (Process p = Process.Start(psi))
            {
                p.WaitForExit();
            }
        }
    }
}
