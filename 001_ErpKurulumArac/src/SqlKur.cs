/*
 * Prepares a SQL Server setup. The constructor makes sure data\sql exists under the given path.
 * SqlSetupIndir downloads the installer that matches the OS bitness to SQL2014Kur.exe there,
 * unless it is already present. DosyaIndir performs the download and keeps any failure in Hata.
 * ParolaUret builds a random ten-character password.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Windows.Forms;

namespace ErpKurulumArac
{
    class SqlKur
    {
        private Exception Hata = new Exception();
        private string Path = "";

        public SqlKur(string AppPath)
        {
            Path = AppPath;
            if (Directory.Exists(Path + "\\data\\sql") == false)
            {
                Directory.CreateDirectory(Path + "\\data\\sql");
            }
        }

        /// <summary>
        /// With tekrar false, an existing installer is reused and true is returned without
        /// downloading; with tekrar true it is deleted and fetched again.
        /// </summary>
        public bool SqlSetupIndir(bool tekrar = false)
        {
            bool Sonuc = false;
            string URI = "";
            if (File.Exists(Path + "\\data\\sql\\SQL2014Kur.exe") == true)
            {
                if (tekrar == true)
                    File.Delete(Path + "\\data\\sql\\SQL2014Kur.exe");
                else
                    return true;
            }
            if (Environment.Is64BitOperatingSystem == true)
            {
                URI = "https://download.microsoft.com/download/E/A/E/EAE6F7FC-767A-4038-A954-49B8B05D04EB/Express%2064BIT/SQLEXPR_x64_ENU.exe";
                Sonuc = DosyaIndir(URI, Path+ "\\data\\sql\\SQL2014Kur.exe");
            }
            else
            {
                URI = "https://download.microsoft.com/download/E/A/E/EAE6F7FC-767A-4038-A954-49B8B05D04EB/Express%2032BIT/SQLEXPR_x86_ENU.exe";
                Sonuc = DosyaIndir(URI, Path + "\\data\\sql\\SQL2014Kur.exe");
            }

            return Sonuc;
        }

        public bool DosyaIndir(string Link, string Dosya)
        {
            bool Sonuc = false;
            using (var client = new System.Net.WebClient())
            {
                try
                {
                    client.BaseAddress = Link;
                    client.Proxy = null;
                    client.Credentials = new System.Net.NetworkCredential();
                    //Bağlantının kurulacağı yer
                    client.DownloadFile(ToolUpdate.Utility.Adres(Link), Dosya);
                    Sonuc = true;
                }
                catch (Exception ex)
                {
                    // Failures are kept in Hata rather than thrown; the caller sees false.
                    Hata = ex;
                    Sonuc = false;
                }
            }

            // False means Hata holds the exception from the failed download.
            return Sonuc;
        }

        public string ParolaUret()
        {
            // Mixes upper-case letters, digits, the lower-cased letters (made with the current
            // culture's ToLower) and symbols; '/' appears twice, so it is drawn twice as often.
            string chars = "ABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789" + "ABCDEFGHİJKLMNOPQRSTUVWXYZ".ToLower() + @".,!*/-+%&/()=?:;[]{}$€₺@";
            using (var random = new RNGCryptoServiceProvider())
            {
                var buffer = new byte[4];
                return new string(Enumerable.Repeat(chars, 10).Select(s =>
                {
                    random.GetBytes(buffer);
                    // Each of the ten characters uses four fresh random bytes read as an unsigned
                    // 32-bit value, reduced modulo the set's length to pick an index; repeated
                    // characters can occur.
                    return s[(int)(BitConverter.ToUInt32(buffer, 0) % (uint)s.Length)];
                }).ToArray());
            }
        }
    }
}
