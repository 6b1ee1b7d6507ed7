/*
 * Appends timestamped, pipe-separated entries to text log files and uses one lock to serialise the
 * writes. Add writes to a daily file in the application base folder, named with the current date.
 * It recomputes that name on each call, so a run that passes midnight starts a new file. AddFile
 * writes the same format to a path the caller gives.
 */
using System;
using System.IO;

namespace ToolUpdate
{
    static class tLog
    {
        /// <summary>
        /// Lock object shared by both write methods, so concurrent calls do not interleave their
        /// entries.
        /// </summary>
        static object logFileObje;
        public static string logFileName;
        static tLog()
        {
            logFileObje = new Object();
            string currentDirectory = AppDomain.CurrentDomain.BaseDirectory;
            string fileName = @"\KurulumArac";
            // Only the starting name; Add recomputes it before every write.
            logFileName = currentDirectory + fileName + DateTime.Now.Date.ToString("yyyy-MM-dd") + ".txt";
        }
        public static void Add(string Baslik, string messageString = "", string errorMessage = "")
        {
            lock (logFileObje)
            {
                string currentDirectory = AppDomain.CurrentDomain.BaseDirectory;
                string fileName = @"\KurulumArac";
                logFileName = currentDirectory + fileName + DateTime.Now.Date.ToString("yyyy-MM-dd") + ".txt";

                // Each entry starts with a line break, so the file opens with an empty line and
                // the newest entry has no trailing newline.
                string fileString = Environment.NewLine + DateTime.Now.ToString() + " | " + Baslik + " | ";

                // Empty parts are left out: Add("UpdateFile", "x") writes "<time> | UpdateFile | x
                // | ".
                if (messageString != "")
                {
                    fileString = fileString + messageString + " | ";
                }
                if (errorMessage != "")
                {
                    fileString = fileString + errorMessage + " | ";
                }

                File.AppendAllText(logFileName, fileString);
            }
        }
        public static void AddFile(string FileName, string Baslik, string messageString, string errorMessage = "")
        {
            lock (logFileObje)
            {
                //log dosyasına atılmak istenilen mesaj
                string fileString = Environment.NewLine + DateTime.Now.ToString() + " | " + Baslik + " | ";
                if (messageString != "")
                {
                    fileString = fileString + messageString + " | ";
                }
                if (errorMessage != "")
                {
                    // Unlike in Add, the error text here gets no trailing separator.
                    fileString = fileString + errorMessage;
                }

                File.AppendAllText(FileName, fileString);
            }
        }
    }
}
