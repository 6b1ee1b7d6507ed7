/*
 * Appends timestamped, pipe-separated lines to text files, by default one file per day in the
 * application's base directory. Both writers take the same static lock, so entries written from
 * parallel threads in this process do not interleave.
 */
using System;
using System.IO;

namespace ErpKurulumArac
{
    static class Log
    {
        private static object logFileObje;
        /// <summary>
        /// Kurulum Arac loglarının tutulacağı Dosya
        /// </summary>
        public static string logFileName;

        /// <summary>
        /// Log Class nesnesi oluşturulduğunda çalışır
        /// </summary>
        static Log()
        {
            logFileObje = new object();
            logFileName = AppDomain.CurrentDomain.BaseDirectory + @"\KurulumArac" + DateTime.Now.Date.ToString("yyyy-MM-dd") + ".txt";
        }
        /// <summary>
        /// Each entry starts with a newline, so the first line of a new file is blank; empty
        /// message or error parts are left out, e.g. Add("Kur", "", "x") writes "&lt;time&gt; | Kur
        /// | x | ".
        /// </summary>
        public static void Add(string Baslik, string messageString = "", string errorMessage = "")
        {
            lock (logFileObje)
            {
                // Add rebuilds the name on every call, with the static constructor's prefix, so
                // entries follow the current date past midnight.
                logFileName = AppDomain.CurrentDomain.BaseDirectory + @"\KurulumArac" + DateTime.Now.Date.ToString("yyyy-MM-dd") + ".txt";
                string satir = Environment.NewLine + DateTime.Now.ToString() + " | " + Baslik + " | ";
                if (messageString != "")
                    satir += messageString + " | ";
                if (errorMessage != "")
                    satir += errorMessage + " | ";
                File.AppendAllText(logFileName, satir);
            }
        }
        /// <summary>
        /// Writes to the path the caller passes rather than the daily file, and unlike Add, the
        /// error text gets no closing separator.
        /// </summary>
        public static void AddFile(string FileName, string Baslik, string messageString, string errorMessage = "")
        {
            lock (logFileObje)
            {
                string satir = Environment.NewLine + DateTime.Now.ToString() + " | " + Baslik + " | ";
                if (messageString != "")
                    satir += messageString + " | ";
                if (errorMessage != "")
                    satir += errorMessage;
                File.AppendAllText(FileName, satir);
            }
        }
    }
}
