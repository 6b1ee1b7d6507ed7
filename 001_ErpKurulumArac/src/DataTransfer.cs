/*
 * Copies the rows of a SQL Server database's user tables into one XML file with an embedded
 * schema, and loads such a file back by emptying and refilling the tables that match. Both public
 * methods first test the connection with the DatabaseInfo given to the constructor and return a
 * transferResponse. Both can also report progress on an optional status label. Export names the
 * file after the catalog and writes it to the process's current directory. Import asks the user
 * for a file and runs the statements returned by ALL_KONTROL before touching any table. It then
 * writes per-table errors to a .HATA file beside the data file.
 */
using System;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Windows.Forms;

namespace ErpKurulumArac
{
    public class DataTranfer
    {
        /// <summary>
        /// Set once by the constructor and used as the connection for every query both methods run.
        /// </summary>
        private DatabaseInfo tDbi;
        public DataTranfer(DatabaseInfo dbi)
        {
            tDbi = dbi;
        }

        /// <summary>
        /// Result stays false, with no description, when the table list comes back null or empty;
        /// in that case no file is written.
        /// </summary>
        public transferResponse  DataBaseExport(ref ToolStripStatusLabel durum)
        {
            var response = new transferResponse();
            // On a failed connection the DataLayer error goes into ResponseException, and only
            // this path fills ResultDescription.
            if (!DataLayer.BaglantiTest(tDbi))
            {
                response.Result = false;
                response.ResponseObject = null;
                response.ResponseException = DataLayer.HataMesaj;
                response.ResultDescription = "Bağlantı Yok";
                return response;
            }

            DataTable tbTable = new DataTable();
            // Passed by ref, so TabloDoldur may replace the table; that is why it is checked for
            // null below.
            DataLayer.TabloDoldur(ref tbTable,
                     "SELECT object_id,name FROM sys.tables " +
                     "WHERE type='U'", tDbi);

            if (tbTable != null && tbTable.Rows.Count>0)
            {
                System.Data.DataSet Ds = new System.Data.DataSet();
                int tIndex = 0;
                foreach (DataRow Row in tbTable.Rows)
                {
                    tIndex++;
                    // Naming the DataTable after the database table lets the DataSet write each
                    // table as its own element, and lets import match tables by TableName.
                    System.Data.DataTable tbTEmp = new System.Data.DataTable(Row["name"].ToString());

                    // Closing brackets are doubled for bracket quoting: a table named a]b is
                    // queried as [a]]b].
                    DataLayer.TabloDoldur(ref tbTEmp, "SELECT * FROM [" + Row["name"].ToString().Replace("]", "]]") + "]", tDbi);
                    // Empty tables are left out of the file, and import only walks the tables in
                    // the file, so their target tables are never truncated.
                    if(tbTEmp!=null && tbTEmp.Rows.Count>0)
                    {
                        Ds.Tables.Add(tbTEmp);
                    }

                    if (durum != null && tbTEmp!=null)
                    {
                        // Shows the total first, then the position, e.g. "40 / 3 : STOK (125)" for
                        // the third of 40 tables with 125 rows.
                        durum.Text = tbTable.Rows.Count.ToString() + " / " + tIndex.ToString() +
                                " : " + tbTEmp.TableName + " (" + tbTEmp.Rows.Count.ToString() + ")";

                        // Lets the label repaint while the long loop holds the UI thread.
                        Application.DoEvents();
                    }

                }

                string Dosya = System.Environment.CurrentDirectory + "\\" + tDbi.DataCatalog + ".data";
                // WriteSchema stores column types in the file, so ReadXml with ReadSchema can
                // rebuild the same tables.
                Ds.WriteXml(Dosya, System.Data.XmlWriteMode.WriteSchema);
                Ds.Dispose();

                response.Result = true;
                response.ResponseObject = null;
                response.ResponseException = null;

                if (durum != null)
                {
                    durum.Text = "Export Tamamlandı (" + Dosya + ")";
                }

            }



            return response;
        }

        /// <summary>
        /// Result stays false, with no exception, when the user cancels the dialog or the file
        /// holds no tables.
        /// </summary>
        public transferResponse DataBaseImport(ref ToolStripStatusLabel durum)
        {
            var response = new transferResponse();

            if (!DataLayer.BaglantiTest(tDbi))
            {
                response.Result = false;
                response.ResponseObject = null;
                response.ResponseException = DataLayer.HataMesaj;
                return response;
            }

            OpenFileDialog ofd = new OpenFileDialog();
            ofd.Filter = "Erp12 Data Export Dosyası|*.data";
            ofd.Title = "Erp12 Data Dosyası Seçiniz";
            if(ofd.ShowDialog() != System.Windows.Forms.DialogResult.OK)
            {
                return response;
            }

            System.Data.DataSet Ds = new System.Data.DataSet();
            try
            {
                // A read failure is handed back in ResponseException instead of being thrown.
                Ds.ReadXml(ofd.FileName, XmlReadMode.ReadSchema);
            }
            catch (Exception Hata)
            {
                response.ResponseException = Hata;
                response.Result = false;
                response.ResponseObject = null;
                return response;
            }

            if (Ds.Tables.Count > 0)
            {
                System.Data.DataTable tbTablolar = new System.Data.DataTable();
                // The list of existing user tables; tables in the file with no match here are
                // skipped.
                DataLayer.TabloDoldur(ref tbTablolar,
                     "SELECT object_id,name FROM sys.tables " +
                     "WHERE type='U'", tDbi);

                System.Data.DataTable tbKONTROL = new System.Data.DataTable();
                // Each returned row's ST column is run as a SQL statement with a 30-second
                // timeout, before any table is loaded; the results are not checked.
                DataLayer.TabloDoldur(ref tbKONTROL, "exec ALL_KONTROL", tDbi);

                if (tbKONTROL != null && tbKONTROL.Rows.Count > 0)
                {
                    foreach (DataRow iRow in tbKONTROL.Rows)
                    {
                        DataLayer.SQLCalistir(iRow["ST"].ToString(), tDbi, 30);
                    }

                }

                StringBuilder Error = new StringBuilder();

                int tabloSirasi = 0;
                foreach (DataTable Table in Ds.Tables)
                {
                    tabloSirasi++;
                    if (durum != null)
                    {
                        durum.Text = Ds.Tables.Count.ToString() + " / " + tabloSirasi.ToString() + " " + Table.TableName + " " + Table.Rows.Count.ToString();
                        Application.DoEvents();
                    }

                    // The DataTable.Select filter doubles single quotes, so a name O'X is matched
                    // as 'O''X'.
                    if (tbTablolar.Select("name='" + Table.TableName.Replace("'", "''") + "'").Length > 0)
                    {
                        // The truncate runs before the save and is not undone if the save fails.
                        DataLayer.SQLCalistir("TRUNCATE TABLE [" + Table.TableName.Replace("]", "]]") + "]", tDbi, 30);
                        if (DataLayer.DataTableSave(Table, tDbi) == false)
                        {
                            // Errors are collected and the loop goes on, so one failing table does
                            // not stop the later ones.
                            Error.AppendLine("Tablo : " + Table.TableName + ",  Hata : " + DataLayer.HataMesaj.Message);
                        }
                    }


                }

                // True only when no table's save failed.
                response.Result = Error.Length == 0;
                if (Error.Length > 0)
                {
                    // The error file sits beside the data file. Its extension becomes .HATA, and
                    // it is opened in Notepad.
                    File.WriteAllText(Path.ChangeExtension(ofd.FileName, ".HATA"), Error.ToString());
                    Process.Start("Notepad.Exe", Path.ChangeExtension(ofd.FileName, ".HATA"));
                }
            }
            return response;
        }
    }

    /// <summary>
    /// Outcome returned by both transfer methods; ResponseObject is set to null or left at its
    /// default on every path.
    /// </summary>
    public class transferResponse
    {
       public bool Result { get; set; }
       public object ResponseObject { get; set; }
       public Exception ResponseException { get; set; }
       public string ResultDescription { get; set; }

    }
}
