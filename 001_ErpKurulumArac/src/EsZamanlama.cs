/*
 * Copies table data from a server database into a local one, and repairs pending local POS
 * receipts so the server can accept them. TabloGuncelle reads server rows up to the cut-off
 * SonSeqID, in pages of 1000, and stages each page in a temporary local table. It then updates
 * matching IDs, inserts new ones and records both in SEQUNCES and SEQUNCES_DEGISIKLIK.
 * problemliEvrakListe lists closed, unprocessed receipts, and problemliEvrakDuzelt goes through
 * the terminals, accounts, staff, tables, units, products and barcodes they reference, creating
 * missing records or remapping local IDs, partly through the template-copying helpers cariEkle,
 * masaEkle and stokEkle. The constructors fix both connections, the user and terminal IDs written
 * to the log, and the ListBox that receives every message.
 */
#region

using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Windows.Forms;

#endregion

namespace ErpKurulumArac
{
    internal class EsZamanlama
    {
        /// <summary>
        /// Cut-off for every transfer: TabloGuncelle reads only server rows whose ID is at or below
        /// this value. The constructor sets it from the server's SEQUNCES table, falling back to 0.
        /// Because it is settable, a caller can move the cut-off before calling TabloGuncelle.
        /// </summary>
        public long SonSeqID { get; set; }
        /// <summary>
        /// Local database. Every staging table, insert, update and change-log write of the transfer
        /// goes here.
        /// </summary>
        DatabaseInfo EzLocal = new DatabaseInfo();
        /// <summary>
        /// Server database. It is the source of transferred rows and the reference side that
        /// problemliEvrakDuzelt checks and extends.
        /// </summary>
        DatabaseInfo EzServer = new DatabaseInfo();
        long ErpUserId = 0;
        long ErpKodPc = 0;
        /// <summary>
        /// Runs its three lookup queries immediately, so both connection strings are used during
        /// construction. The ListBox created here only holds messages until the three-argument
        /// constructor swaps in a caller's list.
        /// </summary>
        public EsZamanlama(string csLocal, string csServer)
        {
            Ls = new ListBox();
            EzLocal.ConnectionString = csLocal;
            EzServer.ConnectionString = csServer;
            // These fall back to 437809 and 1 when the queries return no value. They feed
            // KULLANICI and KOD_PC in the change log.
            ErpUserId = DataLayer.SQLInt32("SELECT TOP 1 ID FROM KULLANICI_BILGILERI", 437809, EzLocal);
            ErpKodPc = DataLayer.SQLInt32("SELECT TOP 1 ID FROM PC_AD", 1, EzLocal);
            // Takes the largest server SEQUNCES ID below the literal limit in the query. IDs at or
            // above that limit are left out of the maximum.
            SonSeqID = DataLayer.SQLInt64("SELECT MAX(ID) FROM SEQUNCES WHERE ID < 8000000000000000000", 0, EzServer);
        }

        /// <summary>
        /// Because of constructor chaining, the three lookup queries have already run before either
        /// connection test. A failed test only adds a message and ends the constructor; the object
        /// is still created. A null lb keeps the internal ListBox, so the messages land there.
        /// </summary>
        public EsZamanlama(string csLocal, string csServer, ListBox lb) : this(csLocal, csServer)
        {
            if (lb != null)
                Ls = lb;
            if (!DataLayer.BaglantiTest(EzLocal))
            {
                Ls.Items.Add("Yerel Veritabanı Bağlantısı Sağlanamadı..!");
                return;
            }

            Ls.Items.Add("Yerel Veritabanı Bağlantısı Sağlandı..!");
            if (!DataLayer.BaglantiTest(EzServer))
            {
                Ls.Items.Add("Sunucu Veritabanı Bağlantısı Sağlanamadı..!");
                return;
            }
            Ls.Items.Add("Sunucu Veritabanı Bağlantısı Sağlandı..!");
        }

        /// <summary>
        /// Transfers one table from server to local. It checks the table exists on both sides and
        /// computes the shared column list. Then, page by page, it bulk-copies server rows into a
        /// fresh staging table, runs UpdateTable and InsertTable against the staging table, and
        /// drops it. Progress goes to ttable (Status, RowCount, Transfer) and to Ls.
        /// </summary>
        public void TabloGuncelle(EZ.TransferTable ttable)
        {
            string TabloAd = ttable.TableName;

            Ls.Items.Add("--- " + TabloAd + " ------------------------------------------");
            // sys.tables returns no object_id for a missing name, so the -1 fallback means the
            // table is absent and the method stops with a message. The local side is checked the
            // same way below.
            if (DataLayer.SQLInt32("select object_id From sys.tables where name='" + SqlMetin(TabloAd) + "'", -1, EzServer) == -1)
            {
                Ls.Items.Add("Sunucu Veritabanında " + TabloAd + " tablosu bulunamadı..!");
                return;
            }

            if (DataLayer.SQLInt32("select object_id From sys.tables where name='" + SqlMetin(TabloAd) + "'", -1, EzLocal) == -1)
            {
                Ls.Items.Add("Yerel Veritabanında " + TabloAd + " tablosu bulunamadı..!");
                return;
            }

            DataTable tbServer = new DataTable(TabloAd);
            DataTable tbLocal = new DataTable(TabloAd);
            // WHERE 1=0 returns no rows, only each side's column schema, which is all the column
            // matching below needs.
            DataLayer.TabloDoldur(ref tbServer, "SELECT * FROM " + TabloAd + " WHERE 1=0", EzServer);
            DataLayer.TabloDoldur(ref tbLocal, "SELECT * FROM " + TabloAd + " WHERE 1=0", EzLocal);
            // Counted once, before any page is written. If the local table is empty at this point,
            // UpdateTable is skipped for every page of this run.
            long kayitSayisi = DataLayer.SQLInt64("SELECT COUNT(ID) FROM " + TabloAd, 0, EzLocal);
            List<string> listColumn = new List<string>();
            // Keeps only columns present on both sides, in local column order. Columns that exist
            // only on the server are never read.
            foreach (DataColumn clm in tbLocal.Columns)
            {
                if (tbServer.Columns.Contains(clm.ColumnName))
                    listColumn.Add(clm.ColumnName);
            }

            List<string> aktarilacakKolonlar = new List<string>();
            foreach (string kolonAd in listColumn)
            {
                if (tbLocal.Columns.Contains(kolonAd))
                    aktarilacakKolonlar.Add(kolonAd);
            }

            string columns = string.Join(",", aktarilacakKolonlar.ToArray());

            if (TabloAd == "FIS" && tbLocal.Columns.Contains("VIO_MUHENTYAPILDI"))
            {
                // For FIS only, the VIO_MUHENTYAPILDI column and its default constraint are
                // removed from the local table. The constraint goes first because SQL Server will
                // not drop a column that still has a default bound to it. The column is then
                // taken out of the column list built above.
                tbLocal.Reset();
                DataLayer.SQLCalistir(@"ALTER TABLE FIS DROP CONSTRAINT DF__FIS__VIO_MUHENTY__720D4CF3", EzLocal);
                DataLayer.SQLCalistir(@"ALTER TABLE " + TabloAd + " DROP COLUMN VIO_MUHENTYAPILDI", EzLocal);
                columns = string.Join(",", aktarilacakKolonlar.Where(c => c != "VIO_MUHENTYAPILDI"));
            }
            // Only the column names in columns are needed from here on, so the schema tables are
            // released.
            tbServer.Dispose();
            tbLocal.Dispose();
            ttable.Status = "Okunuyor";
            // Lets the form repaint so the new status shows before the long server reads start.
            Application.DoEvents();
            // Counts rows at or below SonSeqID without ttable.WhereStr, so the page count below is
            // based on the unfiltered total. With a filter, later pages can come back empty and
            // take the "Kayıt Yok" branch.
            long serverRecCount = DataLayer.SQLInt64("SELECT COUNT(ID) FROM " + TabloAd + " WHERE ID<=" + SonSeqID.ToString(), 0, EzServer);
            if (serverRecCount == 0)
            {
                Ls.Items.Add("Server Veritabanında " + TabloAd + " tablosunda kayıt bulunamadı..!");
                ttable.Status = "Kayıt Yok";
                return;
            }

            int loopCount = 1;
            // Ceiling division into pages of 1000. For example, 2500 rows give 2 + 1 = 3 pages,
            // 2000 rows give exactly 2, and any count up to 1000 stays at 1 page with no paging
            // clause.
            if (serverRecCount > 1000)
                loopCount = Convert.ToInt32((serverRecCount / 1000)) + (serverRecCount % 1000 != 0 ? 1 : 0);
            // WhereStr is appended right after the ID number, so it must carry its own leading
            // space and connector, such as " AND ...".
            string SQLRead = "SELECT " + columns + " FROM " + TabloAd + " WHERE ID<=" + SonSeqID.ToString() + ttable.WhereStr;
            for (int i = 0; i < loopCount; i++)
            {
                // Staging table name: table name, a minute-resolution timestamp and the page
                // index. The index keeps the pages of one run apart even within the same minute.
                string YTabloNew = TabloAd + "_" + DateTime.Now.ToString("yyMMddHHmm") + i.ToString();
                // OFFSET/FETCH needs ORDER BY. Page i skips i*1000 rows, so page 2 reads rows 2001
                // to 3000 in ID order.
                string sayfalama = loopCount == 1 ? "" : " Order By ID  OffSet " + (i * 1000) + " Rows Fetch Next 1000 Rows Only";
                DataTable tbSayfa = new DataTable();
                DataLayer.TabloDoldur(ref tbSayfa, SQLRead + sayfalama, EzServer);
                // Overwritten on every page, so after the loop it holds the last page's row count.
                ttable.RowCount = tbSayfa.Rows.Count;
                if (tbSayfa != null && tbSayfa.Rows.Count > 0)
                {
                    ttable.Status = "Okundu";
                    // For STOK, the last-purchase price, date, currency and currency price are
                    // cleared, and FRANCHISEE_KULLANIR is forced to true on every row before it
                    // reaches the local side. Each column is touched only if the page has it.
                    if (ttable.TableName == "STOK")
                    {
                        foreach (DataRow row in tbSayfa.Rows)
                        {
                            if (tbSayfa.Columns.Contains("SON_ALIS_FIYAT"))
                                row["SON_ALIS_FIYAT"] = DBNull.Value;
                            if (tbSayfa.Columns.Contains("SON_ALIS_TARIHI"))
                                row["SON_ALIS_TARIHI"] = DBNull.Value;
                            if (tbSayfa.Columns.Contains("SON_DOVIZ"))
                                row["SON_DOVIZ"] = DBNull.Value;
                            if (tbSayfa.Columns.Contains("SON_DOVIZ_FIYAT"))
                                row["SON_DOVIZ_FIYAT"] = DBNull.Value;
                            if (tbSayfa.Columns.Contains("FRANCHISEE_KULLANIR"))
                                row["FRANCHISEE_KULLANIR"] = true;
                        }
                    }
                    #region Tablo Var İse Ekle veya güncelle




                    DataTable tbYerli = new DataTable();
                    // SELECT INTO with WHERE 1=0 creates an empty staging table with the local
                    // types of the shared columns. If this fails, the whole method returns and no
                    // later pages are read.
                    if (!DataLayer.SQLCalistir("SELECT " + columns + " INTO " + YTabloNew + " FROM " + TabloAd + " WHERE 1=0", EzLocal))
                    {
                        Ls.Items.Add("Yerel Veritabanında " + YTabloNew + " tablosu oluşturulamadı..!");
                        return;
                    }
                    // tbYerli first gets the staging table's schema. Load then fills it with the
                    // server page, matching columns by name, so values take the local column types
                    // before the bulk copy.
                    DataLayer.TabloDoldur(ref tbYerli, "SELECT " + columns + " FROM " + YTabloNew, EzLocal);
                    tbYerli.Load(new DataTableReader(tbSayfa));
                    tbYerli.TableName = TabloAd;
                    tbSayfa.TableName = TabloAd;
                    // The bulk copy goes into the staging table, not into the real table. Updates
                    // and inserts are then done in SQL against the real table.
                    if (DataLayer.SQLBulkCopy(tbYerli.Select(), YTabloNew, EzLocal))
                    {
                        ttable.Transfer = tbYerli.Rows.Count;
                        List<string> aktarimKolonlari = new List<string>();
                        foreach (DataColumn column in tbYerli.Columns)
                        {
                            // For STOK_BARKOD, unboundSIRA is left out of the columns used for
                            // update and insert.
                            if (!((TabloAd == "STOK_BARKOD") && (column.ColumnName == "unboundSIRA")))
                                aktarimKolonlari.Add(column.ColumnName);
                        }
                        // UpdateTable must run before InsertTable. InsertTable deletes from
                        // staging every ID already in the table, so after it no rows would be left
                        // to update.
                        if (kayitSayisi > 0)
                            UpdateTable(TabloAd, YTabloNew, aktarimKolonlari);
                        InsertTable(TabloAd, YTabloNew, aktarimKolonlari);
                    }
                    else
                    {
                        Ls.Items.Add(YTabloNew + " tablosuna aktarılamadı..! " + DataLayer.HataMesaj.Message);
                        ttable.Status = "Aktarılamadı";
                    }
                    // Runs after both success and failure, so no staging table outlives its page.
                    DataLayer.SQLCalistir("DROP TABLE " + YTabloNew, EzLocal, 220);
                    #endregion Tablo Var İse Ekle veya güncelle
                }
                else
                {
                    Ls.Items.Add("Server Veritabanında " + TabloAd + " tablosunda kayıt bulunamadı..!");
                    ttable.Status = "Kayıt Yok";
                }
                // Shows i*1000, the offset at which this page started (0 for the first page), not
                // the running total.
                Ls.Items.Add(TabloAd + " " + (i * 1000).ToString() + " Kayıt...!\r\n" + DateTime.Now.ToLongTimeString());
                Ls.Refresh();
                tbSayfa.Dispose();
            }

            Ls.Items.Add(TabloAd + " Tamamlandı.\r\n" + DateTime.Now.ToLongTimeString());
            Ls.Refresh();
        }

        /// <summary>
        /// Inserts staging rows whose ID is not yet in the real table, then registers and logs
        /// them. Columns are listed explicitly, so the column order of the two tables does not
        /// matter.
        /// </summary>
        void InsertTable(string TabloAd, string YTabloAd, List<string> columns)
        {
            string kolonListesi = string.Join(",", columns.ToArray());
            // Prefixes each column with the staging alias. For columns ID,AD this gives
            // "L.ID,L.AD".
            string kaynakKolonListesi = "L." + string.Join(",L.", columns.ToArray());

            // IDs already in the table were updated and logged by UpdateTable; only the new ones
            // stay in staging for the insert and its log.
            DataLayer.SQLCalistir("DELETE FROM " + YTabloAd + " WHERE ID IN (SELECT ID FROM " + TabloAd + ")", EzLocal, 220);
            // The LEFT JOIN with S.ID IS NULL keeps only IDs absent from the target table. The
            // registration and log steps run only if this insert reports success.
            if (DataLayer.SQLCalistir("INSERT INTO " + TabloAd + " (" + kolonListesi + ") " +
                "SELECT " + kaynakKolonListesi + " FROM " + YTabloAd + " L LEFT JOIN " + TabloAd + " S ON S.ID=L.ID WHERE S.ID IS NULL", EzLocal, 220))
            {
                // Registers in SEQUNCES every ID of the whole table that is missing there, with
                // KOD_PC 0. This covers more than the rows just inserted.
                string CmdSequences = "INSERT INTO SEQUNCES (ID,TABLO,KOD_PC) SELECT ID,'" + TabloAd + "',0 FROM " + TabloAd + " WHERE ID NOT IN (SELECT ID FROM SEQUNCES)";
                // One change-log row is written per inserted ID, with operation code 1.
                string CmdSequencesIns = "INSERT INTO SEQUNCES_DEGISIKLIK (KOD_PC,SEQUNCES,KULLANICI,ISLEM,TARIH,TABLO) " +
                    "SELECT " +
                    ErpKodPc.ToString() + ", L.ID," +
                    ErpUserId.ToString() + ",1,GETDATE(),'" + TabloAd +
                        "' FROM " + TabloAd + " L INNER JOIN " +
                    YTabloAd +
                        " S ON S.ID=L.ID";
                // Registration runs before the change log, so every ID written to
                // SEQUNCES_DEGISIKLIK already has its SEQUNCES row.
                DataLayer.SQLCalistir(CmdSequences, EzLocal);
                DataLayer.SQLCalistir(CmdSequencesIns, EzLocal);
            }
        }

        /// <summary>
        /// Overwrites every non-ID column of local rows whose ID is in the staging table. When the
        /// update succeeds, it registers any unregistered IDs and logs the matched IDs.
        /// </summary>
        void UpdateTable(string TabloAd, string YTabloAd, List<string> columns)
        {
            string strSQL = "UPDATE L SET ";
            foreach (string item in columns)
            {
                if (item != "ID")
                {
                    // The comma is skipped only while the text still ends in "SET ", that is,
                    // before the first assignment. ID is never assigned because it is the join
                    // key.
                    if (!strSQL.EndsWith("SET "))
                    {
                        strSQL += ",";
                    }
                    strSQL = strSQL + " L." + item + " = S." + item;
                }
            }
            // For columns ID,AD,KOD this yields "UPDATE L SET  L.AD = S.AD, L.KOD = S.KOD FROM T L
            // INNER JOIN staging S ON S.ID=L.ID". If ID is the only column, the SET list is empty
            // and the statement cannot run.
            strSQL = strSQL + " FROM " + TabloAd + " L INNER JOIN " + YTabloAd + " S ON S.ID=L.ID";

            // Nothing is registered or logged unless the update reports success.
            if (DataLayer.SQLCalistir(strSQL, EzLocal, 220))
            {
                string CmdSequences = "INSERT INTO SEQUNCES (ID,TABLO,KOD_PC) SELECT ID,'" + TabloAd + "',0 FROM " + TabloAd + " WHERE ID NOT IN (SELECT ID FROM SEQUNCES)";
                // Every updated ID is logged with operation code 2.
                string CmdSequencesIns = "INSERT INTO SEQUNCES_DEGISIKLIK (KOD_PC,SEQUNCES,KULLANICI,ISLEM,TARIH,TABLO) " +
                    "SELECT " +
                    ErpKodPc.ToString() + ", L.ID," +
                    ErpUserId.ToString() + ",2,GETDATE(),'" + TabloAd +
                        "' FROM " + TabloAd + " L INNER JOIN " +
                    YTabloAd +
                        " S ON S.ID=L.ID";
                DataLayer.SQLCalistir(CmdSequences, EzLocal);
                DataLayer.SQLCalistir(CmdSequencesIns, EzLocal);
                Ls.Items.Add(TabloAd + " Güncelleme İşlem Tamamlandı..!");
            }
        }

        /// <summary>
        /// Writes tbKaynak rows into table YTabloAd as literal multi-row INSERT statements. It uses
        /// tbYerli's columns and picks a literal format from each column's .NET type name as found
        /// in the four type-name arrays. PBar advances one step per row, and the form is refreshed
        /// after each batch.
        /// </summary>
        void TabloyaKaydet(ToolStripProgressBar PBar, string[] tipNumeric, string[] tipMetin, string[] tipRakam, string[] tipTarih, string YTabloAd, DataTable tbKaynak, DataTable tbYerli)
        {
            StringBuilder sb = new StringBuilder();
            int ToplamEklenen = 0;

            // The bar's range is the source row count, and Value is raised before each row is
            // written, so it reaches Maximum on the last row.
            PBar.Maximum = tbKaynak.Rows.Count;
            PBar.Minimum = 0;
            PBar.Value = 0;
            string kolonListesi = "";
            foreach (DataRow row in tbKaynak.Rows)
            {
                PBar.Value++;
                ToplamEklenen++;
                string Values = "(";
                // Rebuilt on every row with the same names. The value kept after the loop is what
                // the final batch uses.
                kolonListesi = "(";
                foreach (DataColumn column in tbYerli.Columns)
                {
                    if (!kolonListesi.EndsWith("("))
                    {
                        kolonListesi += ",";
                    }
                    kolonListesi += column.ColumnName;
                    if (row[column.ColumnName] == null)
                    {
                        if (!Values.EndsWith("("))
                            Values += ",";
                        Values += "null";
                        continue;
                    }

                    // Integer types are parsed as long, and unparsable text becomes 0. "#0" prints
                    // no grouping, so 12345 becomes "12345".
                    if (tipNumeric.Contains(column.DataType.Name))
                    {
                        long val;
                        if (!long.TryParse((row[column.ColumnName] ?? "").ToString(), out val))
                            val = 0;
                        if (!Values.EndsWith("("))
                            Values += ",";
                        Values += val.ToString("#0").Replace(",", ".");
                    }
                    if (tipMetin.Contains(column.DataType.Name))
                    {
                        if (!Values.EndsWith("("))
                            Values += ",";
                        // Text is quoted with single quotes doubled, so O'Neil becomes 'O''Neil'.
                        Values += "'" + (row[column.ColumnName] ?? "").ToString().Replace("'", "''") + "'";
                    }
                    if (tipTarih.Contains(column.DataType.Name))
                    {
                        DateTime tarih;
                        // An unparsable date is written as the current time, not as null.
                        if (!DateTime.TryParse((row[column.ColumnName] ?? "").ToString(), out tarih))
                            tarih = DateTime.Now;
                        if (!Values.EndsWith("("))
                            Values += ",";
                        // Written as yyyy-MM-dd HH:mm:ss. The SET DATEFORMAT ymd prefix on each
                        // statement makes SQL Server read it year-month-day whatever the session
                        // language.
                        Values += "'" + tarih.ToString("yyyy-MM-dd HH:mm:ss") + "'";
                    }
                    if (tipRakam.Contains(column.DataType.Name))
                    {
                        decimal rakam;
                        if (!decimal.TryParse((row[column.ColumnName] ?? "").ToString(), out rakam))
                            rakam = 0;
                        if (!Values.EndsWith("("))
                            Values += ",";
                        // Fixed decimal places are printed. Replacing "," with "." turns a culture
                        // decimal comma into the dot that SQL literals need, so 3,5 becomes
                        // 3.5000000.
                        Values += rakam.ToString("#0.#000000").Replace(",", ".");
                    }
                    if (column.DataType.Name == "Boolean")
                    {
                        bool deger;
                        if (!bool.TryParse((row[column.ColumnName] ?? "").ToString(), out deger))
                            deger = false;
                        if (!Values.EndsWith("("))
                            Values += ",";
                        // Booleans become 1 or 0, and unparsable text counts as false.
                        if (deger == true)
                            Values += "1";
                        else
                            Values += "0";
                    }
                }
                Values += "),";
                sb.Append(Values);
                // Every 500th row flushes a batch, which keeps each VALUES list well under SQL
                // Server's 1000-row limit. For 1203 rows the batches are 500, 500 and 203.
                if (ToplamEklenen % 500 == 0)
                {
                    string PartData = sb.ToString();
                    // Each row's text ends in "),", so the last comma is cut before the statement
                    // is built.
                    if (PartData.Trim().EndsWith(","))
                    {
                        PartData = PartData.Trim().Substring(0, PartData.Trim().Length - 1);
                    }
                    // kolonListesi holds "(" plus the column names without a closing parenthesis,
                    // which is added here.
                    string Command = "SET DATEFORMAT ymd INSERT INTO " + YTabloAd + " " + kolonListesi + ") VALUES " + PartData;
                    DataLayer.SQLCalistir(Command, EzLocal);
                    sb.Clear();
                    Application.DoEvents();
                }
            }
            // Flushes the rows left after the last full batch of 500.
            if (sb.Length > 0)
            {
                string PartData = sb.ToString();
                if (PartData.Trim().EndsWith(","))
                {
                    PartData = PartData.Trim().Substring(0, PartData.Trim().Length - 1);
                }
                string Command = "SET DATEFORMAT ymd INSERT INTO " + YTabloAd + " " + kolonListesi + ") VALUES " + PartData;
                DataLayer.SQLCalistir(Command, EzLocal);
                sb.Clear();
            }
        }

        /// <summary>
        /// Checks both connections and that the table exists on both sides, then passes the table
        /// name and server connection to DataLayer.IdList. PBar is not used here.
        /// </summary>
        public void TabloGuncelle2(string TabloAd, ref ToolStripProgressBar PBar)
        {
            if (!DataLayer.BaglantiTest(EzLocal))
            {
                Ls.Items.Add("Yerel Veritabanı Bağlantısı Sağlanamadı..!");
                return;
            }

            Ls.Items.Add("Yerel Veritabanı Bağlantısı Sağlandı..!");

            // Unlike the local check, a failed server check only adds a message, and the method
            // goes on to the table lookups.
            if (!DataLayer.BaglantiTest(EzServer))
            {
                Ls.Items.Add("Sunucu Veritabanı Bağlantısı Sağlanamadı..!");
            }
            else
            {
                Ls.Items.Add("Sunucu Veritabanı Bağlantısı Sağlandı..!");
            }

            if (DataLayer.SQLInt32("select object_id From sys.tables where name='" + SqlMetin(TabloAd) + "'", -1, EzServer) == -1)
            {
                Ls.Items.Add("Sunucu Veritabanında " + TabloAd + " tablosu bulunamadı..!");
                return;
            }

            if (DataLayer.SQLInt32("select object_id From sys.tables where name='" + SqlMetin(TabloAd) + "'", -1, EzLocal) == -1)
            {
                Ls.Items.Add("Yerel Veritabanında " + TabloAd + " tablosu bulunamadı..!");
                return;
            }

            Application.DoEvents();
            DataLayer.IdList(TabloAd, EzServer);
        }

        /// <summary>
        /// Loads closed receipts (KAPANDI=1) that are not yet processed (ANA_DATAYA_ISLENDI=0) from
        /// the local POS_GECICI, with joined names, into the grid. The aliases PC_ID, PC_KOD,
        /// PC_AD, CARI, CARI_AD, PERSONEL, PERSONEL_AD, MASA and MASA_AD are the columns that
        /// problemliEvrakDuzelt reads from TB.
        /// </summary>
        public void problemliEvrakListe(ref DataGridView GRD)
        {
            string listSql = @"SELECT 
PG.ID,L.AD LOKASYON,PG.TARIH,PG.BELGE_NUMARASI
,C.AD CARI_AD,PG.CARI_ADRES
,PG.MASA,MASA.AD MASA_AD
,PG.PERSONEL,P.AD PERSONEL_AD
,PG.PC_ID,PC.KOD PC_KOD,PC.AD PC_AD
,PG.LOKASYON LOKASYON_ID,PG.CARI
FROM POS_GECICI PG
LEFT JOIN LOKASYON L ON PG.LOKASYON=L.ID 
LEFT JOIN CARI C ON C.ID=PG.CARI
LEFT JOIN POS_MASA MASA ON MASA.ID=PG.MASA
LEFT JOIN PC_AD PC ON PC.ID=PG.PC_ID
LEFT JOIN CARI P ON P.ID=PG.PERSONEL
WHERE KAPANDI=1 AND ANA_DATAYA_ISLENDI=0";
            DataTable tbPos = new DataTable();
            DataLayer.TabloDoldur(ref tbPos, listSql, EzLocal);
            GRD.DataSource = tbPos;
            tbPos.Dispose();
        }

        /// <summary>
        /// Makes the server able to accept pending receipts. For each distinct terminal, account,
        /// staff member, table, unit, product and barcode they use, it creates the missing record
        /// on the server or remaps the local reference. Each section uses the distinct values from
        /// TB. Every write to TX is null-checked, so TX may be null.
        /// </summary>
        public void problemliEvrakDuzelt(ref DataTable TB, ref TextBox TX)
        {
            //Yerli tarafında ID çatışması varsa
            DataTable tbPcAd = TB.DefaultView.ToTable(true, "PC_ID", "PC_KOD", "PC_AD");
            if (TX != null) TX.Text = "PC Ad & Id Kontrol\r\n";
            // Problem counts the issues found in the current section. It is reset for each
            // section, and zero produces a "no problem" line.
            int Problem = 0;
            foreach (DataRow dr in tbPcAd.Rows)
            {
                // A terminal matches only when both KOD and ID agree with the server. Otherwise
                // the local terminal is re-keyed to the server ID for the same KOD: the new row is
                // inserted first, then the receipts are pointed at it, and only then is the old ID
                // deleted. If no server row has that KOD, the terminal is left as it is.
                int pcId = DataLayer.SQLInt32("SELECT TOP 1 ID FROM PC_AD WHERE KOD='" + SqlMetin(dr["PC_KOD"].ToString()) + "' AND ID=" + dr["PC_ID"].ToString(), -1, this.EzServer);
                if (pcId == -1)
                {
                    Problem++;
                    pcId = DataLayer.SQLInt32("SELECT TOP 1 ID FROM PC_AD WHERE KOD='" + SqlMetin(dr["PC_KOD"].ToString()) + "'", -1, this.EzServer);
                    if (pcId == -1)
                    {
                        if (TX != null) TX.Text += "PC Merkezde Bulunamadı [" + dr["PC_AD"].ToString() + "]...!\r\n";
                        continue;
                    }
                    // Insert first and delete last, so that while the receipts are repointed both
                    // terminal IDs exist locally.
                    DataLayer.SQLCalistir("INSERT INTO PC_AD (ID,AD,KOD) VALUES (" + pcId.ToString() + ",'" + SqlMetin(dr["PC_AD"].ToString()) + "','" + SqlMetin(dr["PC_KOD"]?.ToString()) + "')", this.EzLocal);
                    DataLayer.SQLCalistir("UPDATE POS_GECICI SET PC_ID=" + pcId.ToString() + " WHERE PC_ID=" + dr["PC_ID"].ToString(), this.EzLocal);
                    DataLayer.SQLCalistir("DELETE FROM PC_AD WHERE ID=" + dr["PC_ID"].ToString(), this.EzLocal);
                    if (TX != null) TX.Text += "PC ID Düzeltildi [" + dr["PC_AD"].ToString() + "]...!\r\n";
                }
            }
            if (Problem == 0)
            {
                if (TX != null) TX.Text += "PC ID Problemi Bulunamadı...!";
            }
            // ToTable(true, ...) gives one row per distinct account and name, so each account ID
            // is checked once even if many receipts use it.
            DataTable tbCARI = TB.DefaultView.ToTable(true, "CARI", "CARI_AD");
            if (TX != null) TX.Text += "Cari Kart Kontrol\r\n";
            Problem = 0;
            foreach (DataRow dr in tbCARI.Rows)
            {
                // Only the server is checked for the account. A missing one is created there with
                // the same ID, from a CARI_TUR 1 template.
                if (DataLayer.SQLInt32("SELECT TOP 1 ID FROM CARI WHERE ID=" + dr["CARI"].ToString(), -1, this.EzServer) == -1)
                {
                    Problem++;
                    // A missing name is replaced in the distinct copy only, so account 45 becomes
                    // "45 Id li Cari". TB itself is not changed.
                    if (dr["CARI_AD"].Equals(DBNull.Value)) dr["CARI_AD"] = dr["CARI"].ToString() + " Id li Cari";
                    int cariId;
                    if (!int.TryParse(dr["CARI"].ToString(), out cariId))
                        cariId = 0;
                    // A null or non-numeric account parses to 0 and is never created.
                    if (cariId > 0)
                        cariEkle(cariId, dr["CARI_AD"].ToString(), 1);
                    if (TX != null) TX.Text += "Server'a Cari Eklendi \r\n";
                }
            }
            if (Problem == 0)
            {
                if (TX != null) TX.Text += "Cari Problemi Bulunamadı...!";
            }
            // Staff are stored in CARI as well, so this section mirrors the account one but passes
            // tur 2 to pick a CARI_TUR 2 template.
            DataTable tbPersonel = TB.DefaultView.ToTable(true, "PERSONEL", "PERSONEL_AD");
            if (TX != null) TX.Text += "Personel Kart Kontrol\r\n";
            Problem = 0;
            foreach (DataRow dr in tbPersonel.Rows)
            {
                if (DataLayer.SQLInt32("SELECT TOP 1 ID FROM CARI WHERE ID=" + dr["PERSONEL"].ToString(), -1, this.EzServer) == -1)
                {
                    Problem++;
                    if (dr["PERSONEL_AD"].Equals(DBNull.Value)) dr["PERSONEL_AD"] = dr["PERSONEL"].ToString() + " Id li Personel";
                    int prsId;
                    if (!int.TryParse(dr["PERSONEL"].ToString(), out prsId))
                        prsId = 0;
                    if (prsId > 0)
                        cariEkle(prsId, dr["PERSONEL_AD"].ToString(), 2);
                    if (TX != null) TX.Text += "Server'a Personel Eklendi \r\n";
                }
            }
            if (Problem == 0)
            {
                if (TX != null) TX.Text += "Personel Problemi Bulunamadı...!\r\n";
            }
            //MASA
            DataTable tbMASA = TB.DefaultView.ToTable(true, "MASA", "MASA_AD");
            if (TX != null) TX.Text += "Masa Kart Kontrol\r\n";
            Problem = 0;
            // Tables missing on the server are created with the same ID by copying a template
            // table row. Non-positive or unparsable IDs are skipped.
            foreach (DataRow dr in tbMASA.Rows)
            {
                if (DataLayer.SQLInt32("SELECT TOP 1 ID FROM POS_MASA WHERE ID=" + dr["MASA"].ToString(), -1, this.EzServer) == -1)
                {
                    Problem++;
                    if (dr["MASA_AD"].Equals(DBNull.Value)) dr["MASA_AD"] = dr["MASA"].ToString() + " ID Masa";
                    int masaId;
                    if (!int.TryParse(dr["MASA"].ToString(), out masaId))
                        masaId = 0;
                    if (masaId > 0)
                        masaEkle(masaId, dr["MASA_AD"].ToString());
                    if (TX != null) TX.Text += "Server'a Masa Eklendi \r\n";
                }
            }
            if (Problem == 0)
            {
                if (TX != null) TX.Text += "Masa Problemi Bulunamadı...!";
            }

            //STOK Birim
            if (TX != null) TX.Text += "Stok ve Birim Kontrol\r\n";
            // One row per distinct product, barcode, unit and multiplier used by closed,
            // unprocessed receipt lines. The INNER JOIN to STOK drops lines whose product is
            // missing locally.
            string birimSql = @"SELECT 
DISTINCT D.STOK,D.BARKOD,D.STOK_BIRIM,D.CARPAN,D.GARSON,S.KOD,S.AD,SB.AD STOK_BIRIM_AD
FROM POS_GECICI_DETAY D
INNER JOIN POS_GECICI G ON G.ID=D.POS_GECICI
INNER JOIN STOK S ON S.ID=D.STOK
LEFT JOIN STOK_BIRIM SB ON SB.ID=D.STOK_BIRIM
WHERE G.KAPANDI=1 AND G.ANA_DATAYA_ISLENDI=0";
            DataTable dtBirim = new DataTable();
            DataLayer.TabloDoldur(ref dtBirim, birimSql, this.EzLocal);
            foreach (DataRow dr in dtBirim.Rows)
            {
                string barkod = dr["BARKOD"].ToString();
                string stokAd = dr["AD"].ToString();
                int stokId;
                if (!int.TryParse(dr["STOK"].ToString(), out stokId))
                    stokId = 0;
                int stokBirimId;
                if (!int.TryParse(dr["STOK_BIRIM"].ToString(), out stokBirimId))
                    stokBirimId = 0;
                string stokBirimAd = dr["STOK_BIRIM_AD"].ToString();
                decimal carpan;
                // A multiplier that cannot be parsed is taken as 1.
                if (!decimal.TryParse(dr["CARPAN"].ToString(), out carpan))
                    carpan = 1;

                // A new unit is created only when the server has neither this ID nor a name that
                // matches case-insensitively. When only the name matches, the local unit and lines
                // take the server's ID for it. The unit ID from the server sequence is reused
                // locally so both sides agree. If the server insert fails, the row is skipped.
                int adBirim = -1;
                // adBirim is set only when the ID lookup fails, because of short-circuit
                // evaluation. Example: local unit 7 "KOLI", and the server lacks ID 7 but has
                // "Koli" as 3. Unit 3 is then added locally, lines move from 7 to 3, and
                // stokBirimId becomes 3. If the server already has ID 7, neither branch runs.
                if (DataLayer.SQLInt32("SELECT TOP 1 ID FROM STOK_BIRIM WHERE ID=" + stokBirimId.ToString(), -1, this.EzServer) == -1 &&
                    (adBirim = DataLayer.SQLInt32("SELECT TOP 1 ID FROM STOK_BIRIM WHERE UPPER(AD)='" + SqlMetin(stokBirimAd.ToUpper()) + "'", -1, this.EzServer)) == -1)
                {
                    int id = yeniBirimSunucu(stokBirimAd);
                    if (id == -1)
                    {
                        MessageBox.Show(DataLayer.HataMesaj.Message);
                        continue;
                    }
                    yeniBirimLocal(id, stokBirimAd);
                    DataLayer.SQLCalistir("UPDATE POS_GECICI_DETAY SET STOK_BIRIM=" + id.ToString() + " WHERE STOK_BIRIM=" + stokBirimId.ToString(), this.EzLocal);
                    stokBirimId = id;
                }
                else if (adBirim > 0)
                {
                    yeniBirimLocal(adBirim, stokBirimAd);
                    DataLayer.SQLCalistir("UPDATE POS_GECICI_DETAY SET STOK_BIRIM=" + adBirim.ToString() + " WHERE STOK_BIRIM=" + stokBirimId.ToString(), this.EzLocal);
                    stokBirimId = adBirim;
                }

                // Four server lookups: the barcode anywhere, the product by local ID, the
                // product-unit link for that pair, and the barcode on that link. Each gives -1
                // when absent, and a missing product makes the last two -1 as well.
                int barkod_id = DataLayer.SQLInt32("SELECT TOP 1 ID FROM STOK_BARKOD WHERE BARKOD='" + SqlMetin(barkod) + "'", -1, this.EzServer);
                int sunucuStokId = DataLayer.SQLInt32("SELECT TOP 1 ID FROM STOK WHERE ID=" + stokId.ToString(), -1, this.EzServer);
                int stokStokbirim_id = DataLayer.SQLInt32("SELECT TOP 1 ID FROM STOK_STOK_BIRIM WHERE STOK=" + sunucuStokId.ToString() + " AND STOK_BIRIM=" + stokBirimId.ToString(), -1, this.EzServer);
                int barkodStok_id = DataLayer.SQLInt32("SELECT TOP 1 ID FROM STOK_BARKOD WHERE STOK_STOK_BIRIM=" + stokStokbirim_id.ToString() + " AND BARKOD='" + SqlMetin(barkod) + "'", -1, this.EzServer);
                // The barcode is unknown on the server, so server-side records are built from
                // local data.
                if (barkod_id == -1)
                {
                    if (sunucuStokId == -1)
                    {
                        // The product is missing, so stokEkle creates it on the server with the
                        // local ID, plus its unit link and the barcode. There is no continue, so
                        // the section below the checks still runs: with barkod_id still -1 and
                        // barkodStok_id -1, local lines are then repointed to whatever the server
                        // now holds for the barcode.
                        this.stokEkle(stokId, stokAd, barkod, stokBirimId, EzServer);
                    }
                    else
                    {
                        // The product exists but lacks a link to this unit, so one is created with
                        // a fresh ID from DataLayer.SQLSequences and the line's multiplier as
                        // CARPAN. The new link ID is kept only if the insert succeeds.
                        if ((sunucuStokId > 0) && (stokStokbirim_id == -1))
                        {
                            int Seqid = DataLayer.SQLSequences("STOK_STOK_BIRIM", this.EzServer);
                            string Command = "INSERT INTO STOK_STOK_BIRIM (ID,STOK,STOK_BIRIM,CARPAN,VARSAYILAN,AGIRLIK,HACIM,EN,BOY,YUKSEKLIK) VALUES (";
                            // A multiplier of 12 is written as 12.00000. The comma replace guards
                            // against cultures that use a decimal comma.
                            Command = Command + Seqid.ToString() + "," + sunucuStokId.ToString() + "," + stokBirimId.ToString() + "," + carpan.ToString("#0.#00000").Replace(",", ".") + ",1,0,0,0,0,0)";
                            if (DataLayer.SQLCalistir(Command, this.EzServer, 30))
                            {
                                stokStokbirim_id = Seqid;
                            }
                            else
                            {
                                MessageBox.Show(DataLayer.HataMesaj.Message);
                            }
                        }
                        if ((sunucuStokId > 0) && (stokStokbirim_id > 0))
                        {
                            barkod_id = DataLayer.SQLSequences("STOK_BARKOD", this.EzServer);
                            string Command = "INSERT INTO STOK_BARKOD (ID,STOK_STOK_BIRIM,BARKOD,KISAYOL,AKTIF) VALUES (";
                            Command = Command + barkod_id.ToString() + "," + stokStokbirim_id.ToString() + ",'" + SqlMetin(barkod) + "',1,1)";
                            if (DataLayer.SQLCalistir(Command, this.EzServer, 30))
                            {
                                // The barcode now exists on the server for this product and unit,
                                // so the remaining checks for this row are skipped.
                                continue;
                            }
                        }
                    }
                }
                // The barcode exists and its first row is the one on this product-unit link. The
                // server's product, unit and multiplier for the barcode are then compared with the
                // local ones.
                if ((barkod_id > 0) && (barkod_id == barkodStok_id))
                {
                    DataTable barkodTable = new DataTable();
                    DataLayer.TabloDoldur(ref barkodTable, "SELECT TOP 1 SSB.STOK,SSB.STOK_BIRIM,SSB.CARPAN,B.BARKOD FROM STOK_STOK_BIRIM SSB LEFT JOIN STOK_BARKOD B ON B.STOK_STOK_BIRIM= SSB.ID WHERE B.BARKOD='" + SqlMetin(barkod) + "'", this.EzServer);
                    if ((barkodTable != null) && (barkodTable.Rows.Count > 0))
                    {
                        DataRow drSunucu = barkodTable.Rows[0];
                        int sunucuStok;
                        if (!int.TryParse(drSunucu["STOK"].ToString(), out sunucuStok))
                            sunucuStok = 0;
                        int sunucuStokBirim;
                        if (!int.TryParse(drSunucu["STOK_BIRIM"].ToString(), out sunucuStokBirim))
                            sunucuStokBirim = 0;
                        decimal sunucuCarpan;
                        if (!decimal.TryParse(drSunucu["CARPAN"].ToString(), out sunucuCarpan))
                            sunucuCarpan = 0m;
                        // If the server ties the barcode to a different product, that product is
                        // created locally under the server ID and matching lines are moved to it
                        // and to the server's unit.
                        if (stokId != sunucuStok)
                        {
                            this.stokEkle(sunucuStok, stokAd, barkod, sunucuStokBirim, EzLocal);
                            DataLayer.SQLCalistir("UPDATE POS_GECICI_DETAY SET STOK=" + sunucuStok.ToString() + ", STOK_BIRIM=" + sunucuStokBirim.ToString() + " WHERE STOK=" + sunucuStokId.ToString() + " AND STOK_BIRIM=" + stokBirimId.ToString(), EzLocal, 30);
                        }
                        else if ((stokBirimId != sunucuStokBirim) && DataLayer.SQLCalistir("UPDATE STOK_STOK_BIRIM SET STOK_BIRIM=" + sunucuStokBirim.ToString() + ",CARPAN=" + sunucuCarpan.ToString("#0.#00000").Replace(",", ".") + " WHERE STOK=" + sunucuStokId.ToString() + " AND STOK_BIRIM=" + stokBirimId.ToString(), this.EzLocal, 30))
                        {
                            DataLayer.SQLCalistir("UPDATE POS_GECICI_DETAY SET STOK_BIRIM=" + sunucuStokBirim.ToString() + " WHERE STOK=" + sunucuStokId.ToString() + " AND STOK_BIRIM=" + stokBirimId.ToString(), this.EzLocal, 30);
                        }
                    }
                }
                // The barcode is not linked to this product-unit on the server. Local lines for
                // this product with this barcode take whatever product and unit the server has for
                // the barcode, with both required to be positive.
                if (barkodStok_id == -1)
                {
                    DataTable barkodTable = new DataTable();
                    DataLayer.TabloDoldur(ref barkodTable, "SELECT SSB.STOK_BIRIM,SSB.STOK FROM STOK_STOK_BIRIM SSB LEFT JOIN STOK_BARKOD B ON B.STOK_STOK_BIRIM=SSB.ID WHERE B.BARKOD='" + SqlMetin(barkod) + "'", this.EzServer);
                    if ((barkodTable != null) && (barkodTable.Rows.Count > 0))
                    {
                        int sunucuStok;
                        if (!int.TryParse(barkodTable.Rows[0]["STOK"].ToString(), out sunucuStok))
                            sunucuStok = 0;
                        int sunucuStokBirim;
                        if (!int.TryParse(barkodTable.Rows[0]["STOK_BIRIM"].ToString(), out sunucuStokBirim))
                            sunucuStokBirim = 0;
                        if ((sunucuStok > 0) && (sunucuStokBirim > 0))
                        {
                            // Moves only lines with this local product and barcode, and only when
                            // the server gives a positive product and unit. A failed update is
                            // shown in a message box.
                            if (!DataLayer.SQLCalistir("UPDATE POS_GECICI_DETAY SET STOK=" + sunucuStok.ToString() + " , STOK_BIRIM=" + sunucuStokBirim.ToString() + " WHERE STOK=" + stokId.ToString() + " AND BARKOD='" + SqlMetin(barkod) + "'", EzLocal, 30))
                            {
                                MessageBox.Show(DataLayer.HataMesaj.ToString());
                            }
                        }
                    }
                }
            }
            if (TX != null) TX.Text += "TÜM KONTROLLER TAMAMLANDI.\r\nListedeki fişler ilk veri gönderiminde Merkez server'a gönderilecektir.\r\nAksi durumda RALVANOR bayi veya destek ekibi ile görüşünüz. \r\n";
        }

        /// <summary>
        /// Creates a unit on the server with an ID from DataLayer.SQLSequences, multiplier 1,
        /// NOKTALI 1 and zero weight and volume. It returns that ID, or -1 when the insert fails.
        /// </summary>
        private int yeniBirimSunucu(string stokBirimAd)
        {
            int Seqid = DataLayer.SQLSequences("STOK_BIRIM", EzServer);
            if (DataLayer.SQLCalistir("INSERT INTO STOK_BIRIM (ID,AD,CARPAN,NOKTALI,AGIRLIK,HACIM) VALUES (" + Seqid.ToString() + ",'" + SqlMetin(stokBirimAd) + "',1,1,0,0)", EzServer))
                return Seqid;
            else
                return -1;
        }
        /// <summary>
        /// Inserts the same unit defaults locally under the given ID, so local and server units
        /// share IDs. It returns the ID, or -1 on failure.
        /// </summary>
        private int yeniBirimLocal(int id, string stokBirimAd)
        {
            if (DataLayer.SQLCalistir("INSERT INTO STOK_BIRIM (ID,AD,CARPAN,NOKTALI,AGIRLIK,HACIM) VALUES (" + id.ToString() + ",'" + SqlMetin(stokBirimAd) + "',1,1,0,0)", EzLocal))
                return id;
            else
                return -1;
        }

        /// <summary>
        /// Creates a table on the server by copying the first row with positive ID and USTID. Only
        /// ID and AD are replaced. It returns false when no such template exists or the insert
        /// fails.
        /// </summary>
        bool masaEkle(int Id, string Ad)
        {
            DataTable tbSablon = new DataTable();
            DataLayer.TabloDoldur(ref tbSablon, "SELECT TOP 1 * FROM POS_MASA WHERE ID>0 AND USTID>0", this.EzServer);
            string Command = "INSERT INTO POS_MASA (";
            string degerListesi = "";

            if ((tbSablon != null) && (tbSablon.Rows.Count > 0))
            {
                foreach (DataColumn col in tbSablon.Columns)
                {
                    Command = Command + col.ColumnName + ",";
                    if (col.ColumnName.Equals("ID"))
                    {
                        degerListesi = degerListesi + Id.ToString() + ",";
                        continue;
                    }
                    if (col.ColumnName.Equals("AD"))
                    {
                        degerListesi = degerListesi + "'" + SqlMetin(Ad.ToString()) + "',";
                        continue;
                    }
                    // Any other column is copied by naming it in the SELECT, so its value comes
                    // from the template row.
                    degerListesi = degerListesi + col.ColumnName + ",";
                }
                // Builds INSERT INTO POS_MASA (cols) SELECT values FROM POS_MASA WHERE
                // ID=<template>, with TrimEnd removing the trailing commas from both lists.
                Command = Command.TrimEnd(new[] { ',' }) + ") SELECT " + degerListesi.TrimEnd(new[] { ',' }) + " FROM POS_MASA WHERE ID=" + tbSablon.Rows[0]["ID"].ToString();
                if (DataLayer.SQLCalistir(Command, this.EzServer, 30))
                {
                    return true;
                }
                return false;
            }
            return false;
        }

        /// <summary>
        /// Creates an account on the server by copying the first CARI row of type tur. ID, AD and
        /// KOD are replaced, and KOD becomes "XCari-" plus the ID, so ID 45 gives "XCari-45". It
        /// returns false when no template exists or the insert fails.
        /// </summary>
        public bool cariEkle(int cariId, string cariAd, int tur = 1)
        {
            DataTable tbSablon = new DataTable();
            DataLayer.TabloDoldur(ref tbSablon, "SELECT TOP 1 * FROM CARI WHERE CARI_TUR=" + tur.ToString(), this.EzServer);
            string Command = "INSERT INTO CARI (";
            string degerListesi = "";

            if ((tbSablon != null) && (tbSablon.Rows.Count > 0))
            {
                foreach (DataColumn col in tbSablon.Columns)
                {
                    Command = Command + col.ColumnName + ",";
                    if (col.ColumnName.Equals("ID"))
                    {
                        degerListesi = degerListesi + cariId.ToString() + ",";
                        continue;
                    }
                    if (col.ColumnName.Equals("AD"))
                    {
                        degerListesi = degerListesi + "'" + SqlMetin(cariAd.ToString()) + "',";
                        continue;
                    }
                    if (col.ColumnName.Equals("KOD"))
                    {
                        degerListesi = degerListesi + "'XCari-" + cariId.ToString() + "',";
                        continue;
                    }
                    degerListesi = degerListesi + col.ColumnName + ",";
                }
                // Column order follows the template's columns, and ID, AD and KOD sit at the same
                // positions in both lists, so each value lines up with its column.
                Command = Command.TrimEnd(new[] { ',' }) + ") SELECT " + degerListesi.TrimEnd(new[] { ',' }) + " FROM CARI WHERE ID=" + tbSablon.Rows[0]["ID"].ToString();
                if (DataLayer.SQLCalistir(Command, this.EzServer, 30))
                {
                    return true;
                }
                return false;
            }
            return false;
        }

        /// <summary>
        /// Creates a product on skDBI, which may be either side, by copying the first STOK row with
        /// STOK_CINSI=1. KOD becomes "STKX-" plus the ID, so 152 gives "STKX-152". It then adds a
        /// default unit link with multiplier 1 and attaches the barcode. It returns true only if
        /// all three writes succeed, and false with no writes when there is no template.
        /// </summary>
        public bool stokEkle(int Id, string ad, string barkod, int stokBirim, DatabaseInfo skDBI)
        {
            DataTable tbSablon = new DataTable();
            DataLayer.TabloDoldur(ref tbSablon, "SELECT TOP 1 * FROM STOK WHERE STOK_CINSI=1", skDBI);
            string Command = "INSERT INTO STOK (";
            string degerListesi = "";

            if ((tbSablon != null) && (tbSablon.Rows.Count > 0))
            {
                foreach (DataColumn col in tbSablon.Columns)
                {
                    Command = Command + col.ColumnName + ",";
                    if (col.ColumnName.Equals("ID"))
                    {
                        degerListesi = degerListesi + Id.ToString() + ",";
                        continue;
                    }
                    if (col.ColumnName.Equals("AD"))
                    {
                        degerListesi = degerListesi + "'" + SqlMetin(ad.ToString()) + "',";
                        continue;
                    }
                    if (col.ColumnName.Equals("KOD"))
                    {
                        degerListesi = degerListesi + "'STKX-" + Id.ToString() + "',";
                        continue;
                    }
                    degerListesi = degerListesi + col.ColumnName + ",";
                }
                Command = Command.TrimEnd(new[] { ',' }) + ") SELECT " + degerListesi.TrimEnd(new[] { ',' }) + " FROM STOK WHERE ID=" + tbSablon.Rows[0]["ID"].ToString();
                if (DataLayer.SQLCalistir(Command, skDBI, 30))
                {
                    // The new link gets a fresh ID from DataLayer.SQLSequences on the same
                    // database as the product.
                    int stkStkBirimId = DataLayer.SQLSequences("STOK_STOK_BIRIM", skDBI);
                    string Command2 = "INSERT INTO STOK_STOK_BIRIM (ID,STOK,STOK_BIRIM,CARPAN,VARSAYILAN,AGIRLIK,HACIM,EN,BOY,YUKSEKLIK) VALUES (";
                    Command2 = Command2 + stkStkBirimId.ToString() + "," + Id.ToString() + "," + stokBirim.ToString() + ",1,1,0,0,0,0,0)";
                    if (DataLayer.SQLCalistir(Command2, skDBI, 30))
                    {
                        int barkodID = DataLayer.SQLInt32("SELECT TOP 1 ID FROM STOK_BARKOD WHERE BARKOD='" + SqlMetin(barkod) + "'", -1, skDBI);
                        string Command3 = "";
                        // An existing barcode is moved onto the new link instead of being
                        // duplicated. A missing one is inserted as active with KISAYOL 1.
                        if (barkodID == -1)
                        {
                            barkodID = DataLayer.SQLSequences("STOK_BARKOD", skDBI);
                            Command3 = "INSERT INTO STOK_BARKOD (ID,STOK_STOK_BIRIM,BARKOD,KISAYOL,AKTIF) VALUES (";
                            Command3 = Command3 + barkodID.ToString() + "," + stkStkBirimId.ToString() + ",'" + SqlMetin(barkod) + "',1,1)";
                        }
                        else
                        {
                            Command3 = "UPDATE STOK_BARKOD SET STOK_STOK_BIRIM=" + stkStkBirimId.ToString() + " WHERE ID=" + barkodID.ToString();
                        }
                        if (DataLayer.SQLCalistir(Command3, skDBI, 30))
                        {
                            return true;
                        }
                        return false;
                    }
                    return false;
                }
                return false;
            }
            return false;
        }

        /// <summary>
        /// Doubles single quotes so a value can sit inside a quoted SQL literal, and turns null
        /// into an empty string. O'Neil becomes O''Neil.
        /// </summary>
        static string SqlMetin(string metin)
        {
            return (metin ?? "").Replace("'", "''");
        }

        #region values

        /// <summary>
        /// Target of every progress and error message. It is a private ListBox until the
        /// three-argument constructor replaces it with the caller's.
        /// </summary>
        ListBox Ls;

        #endregion values
    }
}
