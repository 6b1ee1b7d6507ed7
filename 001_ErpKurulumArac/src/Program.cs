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
            // An error in a panel's or form's own button is shown as the menu items show theirs.
            Application.ThreadException += (s, e) => MessageBox.Show(e.Exception.Message, "Hata", MessageBoxButtons.OK, MessageBoxIcon.Error);

            Application.Run(new NMain());
        }
    }
}
