/*
 * Creates a new empty database from template data and log files kept in data\bos. The name the
 * user types is upper-cased and used both as a folder under the application's Data folder and as
 * the database name. The files are copied into that folder and attached to SQL Server through
 * master. Progress and errors are appended to lbDurum. On success the name is left in
 * DataLayer.YeniDataAdi and the form closes.
 */
using System;
using System.IO;
using System.Windows.Forms;

namespace ErpKurulumArac
{
    public partial class NYeniData : Form
    {
        public NYeniData()
        {
            InitializeComponent();
        }

        private void btnYeniData_Click(object sender, EventArgs e)
        {
            // A blank or whitespace-only name stops here, before any file work.
            if (txtDataAd.Text.Trim() == "")
            {
                lbDurum.Text = "Yeni Veritabanı Adı Giriniz\r\n";
                return;
            }

            // E.g. " erp test " becomes "ERP TEST".
            string MdfName = txtDataAd.Text.Trim().ToUpper();

            lbDurum.Text = "Oluşturuluyor\r\n";

            // Both template files must exist; otherwise the else branch lists the two paths it
            // looked for.
            if (
                 (File.Exists(Application.StartupPath + "\\data\\bos\\ERP12.mdf") == true)
                 &&
                 (File.Exists(Application.StartupPath + "\\data\\bos\\ERP12_0.ldf") == true)
                )
            {
                // An existing folder is reused. File.Copy does not overwrite, so template files
                // already there make the copy throw, and the handler stops before the attach. A
                // failed attach removes the files it copied, so the same name can be tried again.
                try
                {
                    if (Directory.Exists(Application.StartupPath + "\\Data\\" + MdfName) == false)
                    {
                        Directory.CreateDirectory(Application.StartupPath + "\\Data\\" + MdfName);
                        lbDurum.Text += "Klasör Oluşturuldu \r\n";
                    }

                    File.Copy(Application.StartupPath + "\\data\\bos\\ERP12.mdf", Application.StartupPath + "\\Data\\" + MdfName + "\\ERP12.mdf");
                    File.Copy(Application.StartupPath + "\\data\\bos\\ERP12_0.ldf", Application.StartupPath + "\\Data\\" + MdfName + "\\ERP12_0.ldf");

                    lbDurum.Text += "Model Dosyalar Koplayandı \r\n";
                }
                catch (Exception ex)
                {
                    lbDurum.Text += "Model Dosyalar Kopyalamadı\r\n";
                    lbDurum.Text += ex.Message;
                    return;
                }

                // Brackets and quotes are escaped: a name A]B gives CREATE DATABASE [A]]B], and
                // single quotes in the paths are doubled inside the N'...' literals. FOR ATTACH
                // makes the copied files the new database.
                string sqlAttach = "CREATE DATABASE [" + MdfName.Replace("]", "]]") + "] ON ";
                sqlAttach += " ( FILENAME = N'" + (Application.StartupPath + "\\Data\\" + MdfName + "\\ERP12.mdf").Replace("'", "''") + "' ),";
                sqlAttach += " ( FILENAME = N'" + (Application.StartupPath + "\\Data\\" + MdfName + "\\ERP12_0.ldf").Replace("'", "''") + "' )";
                sqlAttach += " FOR ATTACH";

                // The shared AktifDB is switched to master and its connection string rebuilt,
                // since the attach runs from master; this setting is not restored afterwards.
                DataLayer.AktifDB.DataCatalog = "master";
                DataLayer.AktifDB.ConnectionStringCreate2();

                if (DataLayer.SQLCalistir(sqlAttach, DataLayer.AktifDB, 30) == true)
                {
                    lbDurum.Text += MdfName + " Veritabanı Eklendi...!";
                    DataLayer.YeniDataAdi = MdfName;
                    this.Close();
                }
                else
                {
                    lbDurum.Text += "Veritabanı Eklenemedi...!";
                    lbDurum.Text += DataLayer.HataMesaj.Message;
                    File.Delete(Application.StartupPath + "\\Data\\" + MdfName + "\\ERP12.mdf");
                    File.Delete(Application.StartupPath + "\\Data\\" + MdfName + "\\ERP12_0.ldf");
                }
            }
            else
            {


                lbDurum.Text += "Model Dosyalar bulunamadı. Kurulum Tipini Server Seçmelisiniz.\r\n";
                lbDurum.Text += "Bulunamayan Dosyalar\r\n";
                lbDurum.Text += Application.StartupPath + "\\data\\bos\\ERP12.mdf\r\n";
                lbDurum.Text += Application.StartupPath + "\\data\\bos\\ERP12_0.ldf\r\n";

            }


        }
    }
}
