/*
 * Opens a new SqlConnection or SqlDataAdapter on each call, using a DatabaseInfo's connection
 * string, to run SQL, fill tables, bulk copy rows and read scalar values. Each call that reaches
 * the server runs in a try block that stores the exception in the shared HataMesaj and returns
 * false or null, so callers read HataMesaj after a failed result. HataMesaj holds only the latest
 * failure and is not reset on success. AktifDB and YeniDataAdi are static state that the main
 * window sets and reads around the NYeniData dialog.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Globalization;
using System.Text.RegularExpressions;

namespace ErpKurulumArac
{
    /// <summary>
    /// SQL Server veri katmanı. Hata olduğunda HataMesaj doldurulur ve çağıranın verdiği
    /// karşılık (false, boş tablo, varsayılan değer) döner.
    /// </summary>
    public static class DataLayer
    {
        /// <summary>Ana pencerede seçili veritabanı</summary>
        public static DatabaseInfo AktifDB = new DatabaseInfo();
        /// <summary>NYeniData ile son eklenen veritabanının adı</summary>
        public static string YeniDataAdi = string.Empty;
        /// <summary>Son hatanın kendisi</summary>
        public static Exception HataMesaj = new Exception("");

        /// <summary>
        /// The test opens a connection and closes it again; a failure leaves its cause in
        /// HataMesaj.
        /// </summary>
        public static bool BaglantiTest(DatabaseInfo dbi)
        {
            try
            {
                using (SqlConnection cn = new SqlConnection(dbi.ConnectionString))
                {
                    cn.Open();
                }
                return true;
            }
            catch (Exception ex)
            {
                HataMesaj = ex;
                return false;
            }
        }

        public static bool TabloDoldur(ref DataTable tbl, string sql, DatabaseInfo dbi)
        {
            try
            {
                using (SqlDataAdapter da = new SqlDataAdapter(sql, dbi.ConnectionString))
                {
                    // A CommandTimeout of 0 means no time limit, so long reads are not cut off.
                    da.SelectCommand.CommandTimeout = 0;
                    da.Fill(tbl);
                }
                return true;
            }
            catch (Exception ex)
            {
                HataMesaj = ex;
                return false;
            }
        }

        public static bool SQLCalistir(string sql, DatabaseInfo dbi)
        {
            // The overload without a timeout uses 30 seconds.
            return Calistir(sql, dbi, 30);
        }

        public static bool SQLCalistir(string sql, DatabaseInfo dbi, int timeout)
        {
            return Calistir(sql, dbi, timeout);
        }

        /// <summary>
        /// Batch'leri sırayla çalıştırır; biri hata verse de sonrakiler çalışır. Hepsi çalıştıysa true.
        /// </summary>
        public static bool SQLCalistir(List<string> sqlList, DatabaseInfo dbi)
        {
            bool sonuc = true;
            // &= still calls Calistir after a failure, so every batch runs; HataMesaj then holds
            // only the last failure, and an empty list returns true.
            foreach (string sql in sqlList)
                sonuc &= Calistir(sql, dbi, 30);
            return sonuc;
        }

        public static bool SQLCalistir(string sql, SqlParameter prm, DatabaseInfo dbi, int timeout)
        {
            return Calistir(sql, dbi, timeout, prm);
        }

        static bool Calistir(string sql, DatabaseInfo dbi, int timeout, params SqlParameter[] prms)
        {
            try
            {
                using (SqlConnection cn = new SqlConnection(dbi.ConnectionString))
                using (SqlCommand cmd = new SqlCommand(sql, cn))
                {
                    cmd.CommandTimeout = timeout;
                    // With no parameters prms is an empty array and nothing is added.
                    cmd.Parameters.AddRange(prms);
                    cn.Open();
                    cmd.ExecuteNonQuery();
                    cmd.Parameters.Clear();
                }
                return true;
            }
            catch (Exception ex)
            {
                HataMesaj = ex;
                return false;
            }
        }

        static object Scalar(string sql, DatabaseInfo dbi)
        {
            try
            {
                using (SqlConnection cn = new SqlConnection(dbi.ConnectionString))
                using (SqlCommand cmd = new SqlCommand(sql, cn))
                {
                    cn.Open();
                    object o = cmd.ExecuteScalar();
                    // DBNull is turned into null, and ExecuteScalar gives null when there is no
                    // row, so a NULL value, an empty result and an error all reach the typed
                    // helpers as null.
                    return o == DBNull.Value ? null : o;
                }
            }
            catch (Exception ex)
            {
                HataMesaj = ex;
                return null;
            }
        }

        public static int SQLInt32(string sql, int varsayilan, DatabaseInfo dbi)
        {
            object o = Scalar(sql, dbi);
            // For example, SELECT COUNT(*) returning 5 gives 5, while a NULL, an empty result or
            // an error gives varsayilan; a value Convert cannot turn into an int throws here,
            // outside Scalar's try.
            return o == null ? varsayilan : Convert.ToInt32(o);
        }

        public static long SQLInt64(string sql, long varsayilan, DatabaseInfo dbi)
        {
            object o = Scalar(sql, dbi);
            return o == null ? varsayilan : Convert.ToInt64(o);
        }

        public static decimal SQLDecimal(string sql, decimal varsayilan, DatabaseInfo dbi)
        {
            object o = Scalar(sql, dbi);
            return o == null ? varsayilan : Convert.ToDecimal(o);
        }

        public static string SQLString(string sql, string varsayilan, DatabaseInfo dbi)
        {
            object o = Scalar(sql, dbi);
            return o == null ? varsayilan : o.ToString();
        }

        /// <summary>
        /// ID sırasından yeni bir numara alır ve SEQUNCES tablosuna tablo adıyla yazar.
        /// </summary>
        public static int SQLSequences(string tablo, DatabaseInfo dbi)
        {
            // If the sequence cannot be read, 0 is used, and that 0 is both inserted and returned.
            int id = SQLInt32("SELECT NEXT VALUE FOR ID", 0, dbi);
            // KOD_PC is raised to at least 1, so an ErpKodPc of 0 is stored as 1; the insert's
            // result does not change the returned id.
            Calistir("INSERT INTO SEQUNCES (ID,TABLO,KOD_PC) VALUES (@ID,@TABLO,@KOD_PC)", dbi, 30,
                new SqlParameter("@ID", id), new SqlParameter("@TABLO", tablo), new SqlParameter("@KOD_PC", Math.Max(dbi.ErpKodPc, 1)));
            return id;
        }

        /// <summary>
        /// Kaydın eklendiğini SEQUNCES_DEGISIKLIK tablosuna yazar.
        /// </summary>
        public static bool SQLSequencesDegisiklikAdd(string tablo, long id, DatabaseInfo dbi)
        {
            // ISLEM is the constant 1 and TARIH the server's GETDATE(); KOD_PC and KULLANICI are
            // raised to at least 1, as in SQLSequences.
            return Calistir("INSERT INTO SEQUNCES_DEGISIKLIK (KOD_PC,SEQUNCES,KULLANICI,ISLEM,TARIH,TABLO) VALUES (@KOD_PC,@ID,@KULLANICI,1,GETDATE(),@TABLO)", dbi, 30,
                new SqlParameter("@KOD_PC", Math.Max(dbi.ErpKodPc, 1)), new SqlParameter("@ID", id), new SqlParameter("@KULLANICI", Math.Max(dbi.ErpUserId, 1)), new SqlParameter("@TABLO", tablo));
        }

        /// <summary>
        /// Tablonun eklenen ve değişen satırlarını, tablo adıyla aynı adlı tabloya yazar.
        /// </summary>
        public static bool DataTableSave(DataTable tbl, DatabaseInfo dbi)
        {
            try
            {
                // The SELECT gives SqlCommandBuilder the target schema to build its commands from,
                // so the DataTable's TableName must be the server table's name.
                using (SqlDataAdapter da = new SqlDataAdapter("SELECT * FROM [" + tbl.TableName.Replace("]", "]]") + "]", dbi.ConnectionString))
                using (SqlCommandBuilder cb = new SqlCommandBuilder(da))
                {
                    // Unchanged rows are marked Added, so freshly loaded rows are inserted as new;
                    // rows already Added or Modified keep their state.
                    foreach (DataRow r in tbl.Rows)
                        if (r.RowState == DataRowState.Unchanged)
                            r.SetAdded();
                    da.Update(tbl);
                }
                return true;
            }
            catch (Exception ex)
            {
                HataMesaj = ex;
                return false;
            }
        }

        public static bool SQLBulkCopy(DataRow[] rows, string tablo, DatabaseInfo dbi)
        {
            try
            {
                using (SqlBulkCopy bc = new SqlBulkCopy(dbi.ConnectionString))
                {
                    bc.DestinationTableName = tablo;
                    // BulkCopyTimeout 0 removes the time limit.
                    bc.BulkCopyTimeout = 0;
                    // Columns are mapped by name from the first row's table, so the destination's
                    // column order does not matter; with no rows, no mappings are added.
                    if (rows.Length > 0)
                        foreach (DataColumn c in rows[0].Table.Columns)
                            bc.ColumnMappings.Add(c.ColumnName, c.ColumnName);
                    bc.WriteToServer(rows);
                }
                return true;
            }
            catch (Exception ex)
            {
                HataMesaj = ex;
                return false;
            }
        }

        /// <summary>
        /// Tablodaki ID'leri sırayla döndürür.
        /// </summary>
        public static List<long> IdList(string tablo, DatabaseInfo dbi)
        {
            List<long> list = new List<long>();
            DataTable tbl = new DataTable();
            // The fill result is not checked: a failed read leaves the table empty, an empty list
            // comes back, and the cause is in HataMesaj.
            TabloDoldur(ref tbl, "SELECT ID FROM [" + tablo.Replace("]", "]]") + "] ORDER BY ID", dbi);
            foreach (DataRow r in tbl.Rows)
                list.Add(Convert.ToInt64(r[0]));
            return list;
        }

        /// <summary>
        /// Sorgunun ilk sütununu metin listesi olarak döndürür.
        /// </summary>
        public static IList<string> stringList(string sql, DatabaseInfo dbi)
        {
            List<string> list = new List<string>();
            DataTable tbl = new DataTable();
            // A failed query gives an empty list; DBNull values become empty strings through
            // ToString.
            TabloDoldur(ref tbl, sql, dbi);
            foreach (DataRow r in tbl.Rows)
                list.Add(r[0].ToString());
            return list;
        }

        /// <summary>
        /// Sorgunun ilk satırını sütun adı - değer olarak döndürür; satır yoksa null.
        /// </summary>
        public static Dictionary<string, object> GetDict(DatabaseInfo dbi, string sql)
        {
            DataTable tbl = new DataTable();
            // Both a failed query and an empty result return null; rows after the first are
            // ignored.
            if (!TabloDoldur(ref tbl, sql, dbi) || tbl.Rows.Count == 0)
                return null;
            Dictionary<string, object> d = new Dictionary<string, object>();
            foreach (DataColumn c in tbl.Columns)
                d[c.ColumnName] = tbl.Rows[0][c];
            return d;
        }

        /// <summary>
        /// Sayıyı SQL metnine noktalı ondalıkla yazar: 1,5 -> 1.5
        /// </summary>
        /// <summary>
        /// Prosedür metninin baştaki CREATE PROC(EDURE) sözcüğünü ALTER yapar; metindeki diğer
        /// CREATE'ler (CREATE TABLE #X gibi) kalır.
        /// </summary>
        public static string ProcedureAlter(string sql)
        {
            // The lookahead matches only a CREATE followed by whitespace and PROC, and the count
            // of 1 changes only the first match: "CREATE PROCEDURE X AS CREATE TABLE #T" becomes
            // "ALTER PROCEDURE X AS CREATE TABLE #T". The match is case-sensitive, so a lower-case
            // create is left unchanged.
            return new Regex(@"CREATE(?=\s+PROC)").Replace(sql, "ALTER", 1);
        }

        public static string RakamSQL(decimal sayi)
        {
            // The invariant culture always writes a dot, whatever the machine's culture: 1,5 under
            // Turkish settings becomes 1.5.
            return sayi.ToString(CultureInfo.InvariantCulture);
        }
    }
}
