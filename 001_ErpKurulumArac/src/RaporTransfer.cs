/*
 * Exports one RAPOR_LISTE row, chosen by ID, to an XML file with its schema inline, and imports
 * such a file into the RAPOR_LISTE table of another database. Import copies only the columns the
 * target table also has, and gives each row a fresh ID from DataLayer.SQLSequences, so one file
 * can be imported more than once. The two methods share no state, only the table name and the
 * DataSet XML format.
 */
using System.Data;
using System.Data.SqlClient;
using System.Windows.Forms;
using System.Xml;

namespace ErpKurulumArac
{
    /// <summary>
    /// RAPOR_LISTE satırını şemasıyla .erpRapor dosyasına yazar ve böyle bir dosyayı yeni ID ile
    /// başka bir veritabanına ekler.
    /// </summary>
    public class RaporTransfer
    {
        public void RaporExport(long id, string connectionString, string path)
        {
            // The name must stay RAPOR_LISTE, because import finds the table in the file by this
            // name.
            DataTable tbl = new DataTable("RAPOR_LISTE");
            using (SqlDataAdapter da = new SqlDataAdapter("SELECT * FROM RAPOR_LISTE WHERE ID=@ID", connectionString))
            {
                da.SelectCommand.Parameters.AddWithValue("@ID", id);
                // An unknown id still writes a file, but with no rows, and import rejects such a
                // file.
                da.Fill(tbl);
            }
            DataSet ds = new DataSet();
            ds.Tables.Add(tbl);
            ds.WriteXml(path, XmlWriteMode.WriteSchema);
            MessageBox.Show("Rapor Dosyası Oluştu", "BİLGİ", MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        public bool RaporImport(string path, string connectionString, bool mesajGoster)
        {
            DatabaseInfo dbi = new DatabaseInfo() { ConnectionString = connectionString };
            DataSet ds = new DataSet();
            using (XmlReader xr = XmlReader.Create(path, new XmlReaderSettings() { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null }))
            {
                ds.ReadXml(xr);
            }
            if (!ds.Tables.Contains("RAPOR_LISTE") || ds.Tables["RAPOR_LISTE"].Rows.Count == 0)
            {
                if (mesajGoster) MessageBox.Show("Dosya Uygun Değil");
                return false;
            }
            DataTable tbl = new DataTable();
            // WHERE 1=0 loads only the column layout of the target table, with no rows.
            DataLayer.TabloDoldur(ref tbl, "SELECT * FROM RAPOR_LISTE WHERE 1=0", dbi);
            tbl.TableName = "RAPOR_LISTE";
            foreach (DataRow r in ds.Tables["RAPOR_LISTE"].Rows)
            {
                DataRow newR = tbl.NewRow();
                foreach (DataColumn c in tbl.Columns)
                    if (r.Table.Columns.Contains(c.ColumnName))
                        newR[c.ColumnName] = r[c.ColumnName];
                newR["ID"] = DataLayer.SQLSequences("RAPOR_LISTE", dbi);
                tbl.Rows.Add(newR);
            }
            bool sonuc = DataLayer.DataTableSave(tbl, dbi);
            if (mesajGoster)
                MessageBox.Show(sonuc ? "Rapor Eklendi" : "Rapor Eklenemedi\r\n" + DataLayer.HataMesaj.Message, "BİLGİ");
            return sonuc;
        }
    }
}
