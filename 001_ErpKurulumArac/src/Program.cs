using System;
using System.Windows.Forms;

namespace ErpKurulumArac
{
    static class Program
    {
        /// <summary>
        /// Uygulamanın ana girdi noktası.
        /// </summary>
        [STAThread]
        static void Main()
        {
            // Set before any form is created, so code reached from NMain can read AppPath.
            Utility.AppPath = Application.StartupPath;

            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            Application.Run(new NMain());
        }
    }
}
