/*
 * Builds a small export panel inside a SplitContainer and writes the result of a chosen SQL query
 * to a semicolon-separated file. raporExportPanel stores DBI in the container's Tag, fills CsvList
 * with four fixed queries, then adds a label, a combo box bound to that list and a button to
 * Panel2. Picking an entry sets ActiveExport. Clicking the button runs that entry's Code through
 * DataLayer.TabloDoldur with DBI and, if rows come back, asks for a file name and hands the table
 * to ToCSV. ActiveExport is the only state the two event handlers share.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;

namespace ErpKurulumArac.Diger
{
    public class CSVExport : IDisposable
    {
        /// <summary>
        /// Read when the panel is built, where it is copied into the container's Tag, and again on
        /// every export, so a value set later reaches exports but not the Tag.
        /// </summary>
        public DatabaseInfo DBI { get; set; }
        /// <summary>
        /// Rebuilt by every LoadList call, and the combo box binds to this same list instance.
        /// </summary>
        public List<CsvItem> CsvList;
        /// <summary>
        /// The entry last picked in the combo box; it stays null until the user picks one, and
        /// while it is null the export button does nothing.
        /// </summary>
        private CsvItem ActiveExport;
        public CSVExport() { }
        public void raporExportPanel(ref SplitContainer SContainer)
        {
            SContainer.Tag = this.DBI;
            // LoadList must run before CsvExportPanel, because the panel binds the combo box to
            // CsvList at that point.
            LoadList();
            CsvExportPanel(SContainer);
        }
        private void LoadList()
        {
            // The list is created once and cleared on later calls, so Id = CsvList.Count() gives
            // the four entries the Ids 0, 1, 2 and 3 in order.
            if (CsvList == null) CsvList = new List<CsvItem>();
            CsvList.Clear();
            // The BAK CTE sums BORC-ALACAK per CARI.ID and DOVIZ_AD. A missing balance shows as 0
            // and its DOVIZ_AD falls back to id 1. A CARI row repeats once per DOVIZ_AD balance
            // and once per CARI_ADRES row.
            CsvList.Add(new CsvItem { Id = CsvList.Count(), Name = "Cari Kart Listesi", Code = @"WITH BAK AS (
SELECT CARI.ID AS CARI,F.DOVIZ_AD,SUM(F.BORC-F.ALACAK) AS BAKIYE 
FROM FINANS_DETAY_W AS F
INNER JOIN CARI ON CARI.ID=F.KART
GROUP BY CARI.ID,F.DOVIZ_AD
)
SELECT
CARI.ID AS CARI,CARI.KOD, CARI.AD ,CARI_GRUP.AD AS CARI_GRUP
,CARI.VERGI_DAIRESI,CARI.VERGI_NUMARASI,CARI.KIMLIK_NO
,CA.AD AS ADRES_ADI,CA.ADRES,ULKE.AD AS ULKE,IL.AD AS SEHIR,REPLACE(REPLACE(ILC.AD,IL.AD,''),' ','') AS ILCE
,CARI.EMAIL,CA.TELEFON
,CAST(COALESCE(BAK.BAKIYE,0) AS nvarchar(MAX)) AS BAKIYE,DOVIZ_AD.AD AS DOVIZ_AD
FROM CARI
LEFT JOIN CARI_ADRES CA ON CA.CARI=CARI.ID
LEFT JOIN CARI_GRUP ON CARI_GRUP.ID=CARI.CARI_GRUP
LEFT JOIN ULKE ON ULKE.ID=CA.ULKE
LEFT JOIN ILILCE ILC ON ILC.ID=CA.ILILCE
LEFT JOIN ILILCE IL ON IL.ID=ILC.USTID
LEFT JOIN BAK ON BAK.CARI=CARI.ID
LEFT JOIN DOVIZ_AD ON DOVIZ_AD.ID=COALESCE(BAK.DOVIZ_AD,1)
" });
            // Same query, except that the year is read from the clock when LoadList runs and the
            // CTE keeps only rows whose F.TARIH is before January 1 of that year, compared as a
            // 'yyyy-01-01' string literal.
            CsvList.Add(new CsvItem { Id = CsvList.Count(), Name = $"Cari Kart Listesi 01.01.{DateTime.Now.Year}", Code = $@"WITH BAK AS (
SELECT CARI.ID AS CARI,F.DOVIZ_AD,SUM(F.BORC-F.ALACAK) AS BAKIYE 
FROM FINANS_DETAY_W AS F
INNER JOIN CARI ON CARI.ID=F.KART
WHERE F.TARIH<'{DateTime.Now.Year}-01-01'
GROUP BY CARI.ID,F.DOVIZ_AD
)
SELECT
CARI.ID AS CARI,CARI.KOD, CARI.AD ,CARI_GRUP.AD AS CARI_GRUP
,CARI.VERGI_DAIRESI,CARI.VERGI_NUMARASI,CARI.KIMLIK_NO
,CA.AD AS ADRES_ADI,CA.ADRES,ULKE.AD AS ULKE,IL.AD AS SEHIR,REPLACE(REPLACE(ILC.AD,IL.AD,''),' ','') AS ILCE
,CARI.EMAIL,CA.TELEFON
,CAST(COALESCE(BAK.BAKIYE,0) AS nvarchar(MAX)) AS BAKIYE,DOVIZ_AD.AD AS DOVIZ_AD
FROM CARI
LEFT JOIN CARI_ADRES CA ON CA.CARI=CARI.ID
LEFT JOIN CARI_GRUP ON CARI_GRUP.ID=CARI.CARI_GRUP
LEFT JOIN ULKE ON ULKE.ID=CA.ULKE
LEFT JOIN ILILCE ILC ON ILC.ID=CA.ILILCE
LEFT JOIN ILILCE IL ON IL.ID=ILC.USTID
LEFT JOIN BAK ON BAK.CARI=CARI.ID
LEFT JOIN DOVIZ_AD ON DOVIZ_AD.ID=COALESCE(BAK.DOVIZ_AD,1)
" });
            // The inner joins keep a STOK row only if it has a unit, a barcode and a STOK_VERGI
            // row, and it repeats once per barcode and per price row. KDV_TOPTAN is cast to INT,
            // so any fraction is dropped.
            CsvList.Add(new CsvItem { Id = CsvList.Count(), Name = "Stok Kart Listesi", Code = @"SELECT S.KOD,BAR.BARKOD,S.AD,COALESCE(S.SON_DOVIZ_FIYAT,0) AS SON_DOVIZ_FIYAT,ADV.AD AS SON_DOVIZ,BRM.AD AS BIRIM,SSB.CARPAN,CAST(V.KDV_TOPTAN AS INT) AS KDV,FA.AD AS FIYAT_AD,COALESCE(FYT.FIYAT,0) AS FIYAT,FDV.AD AS DOVIZ_AD,FYT.KDV_DAHILMI
,dbo.STOK_GRUP_ADI(S.STOK_GRUP) GRUPLAR
FROM STOK S
INNER JOIN STOK_STOK_BIRIM SSB ON SSB.STOK=S.ID
INNER JOIN STOK_BARKOD BAR ON BAR.STOK_STOK_BIRIM=SSB.ID
INNER JOIN STOK_BIRIM BRM ON BRM.ID=SSB.STOK_BIRIM
INNER JOIN STOK_VERGI V ON V.ID=S.STOK_VERGI
LEFT JOIN STOK_STOK_BIRIM_FIYAT FYT ON FYT.STOK_STOK_BIRIM=SSB.ID 
LEFT JOIN STOK_FIYAT_AD FA ON FA.ID=FYT.STOK_FIYAT_AD
LEFT JOIN DOVIZ_AD FDV ON FDV.ID=FYT.DOVIZ_AD
LEFT JOIN DOVIZ_AD ADV ON ADV.ID=S.SON_DOVIZ
" });

            // Each CARI_ANLASMA_DETAY line yields one row, and the inner join drops agreements
            // without a matching CARI_GRUP row.
            CsvList.Add(new CsvItem { Id = CsvList.Count(), Name = "Cari Anlaşma Listesi", Code = @"SELECT A.ID,T.AD AS CARI_ANLASMA_TURU,A.CARI,A.BASLANGIC_TARIHI,A.BITIS_TARIHI,A.ACIKLAMA,CARI_GRUP.AD AS CARI_GRUP,A.GRUP_ANLASMASI
,D.STOK,STOK.KOD,STOK.AD,D.BARKOD,BRM.AD AS STOK_BIRIM,D.CARPAN,DV.AD DOVIZ_AD,D.FIYAT,D.DAHIL_FIYAT,D.ISKONTO,D.ANLASMA_FIYAT,D.ONERILEN_FIYAT,D.KDV_TOPTAN
FROM CARI_ANLASMA A
INNER JOIN CARI_ANLASMA_DETAY D ON D.CARI_ANLASMA=A.ID
INNER JOIN CARI_ANLASMA_TUR T ON T.ID=A.CARI_ANLASMA_TUR
INNER JOIN CARI_GRUP ON CARI_GRUP.ID=A.CARI_GRUP
LEFT JOIN STOK ON STOK.ID=D.STOK
LEFT JOIN STOK_BIRIM BRM ON BRM.ID=D.STOK_BIRIM
LEFT JOIN DOVIZ_AD DV ON DV.ID=D.DOVIZ_AD

" });
        }
        /// <summary>
        /// Creates new controls on every call and places them in Panel2 at fixed positions; the
        /// button is anchored top-right so that it follows the panel's width.
        /// </summary>
        private void CsvExportPanel(SplitContainer SContainer)
        {
            Label labelRaporlar = new Label();
            ComboBox cmbExportList = new ComboBox();
            Button btExport = new Button();
            // 
            // lbRapor
            // 
            labelRaporlar.AutoSize = true;
            labelRaporlar.Location = new Point(14, 16);
            labelRaporlar.Name = "lbRapor";
            labelRaporlar.Size = new Size(54, 13);
            labelRaporlar.TabIndex = 0;
            labelRaporlar.Text = "Aktarım Seç";
            // 
            // cmbExportList
            // 
            cmbExportList.DropDownStyle = ComboBoxStyle.DropDownList;
            cmbExportList.FormattingEnabled = true;
            cmbExportList.Location = new Point(74, 13);
            cmbExportList.Name = "cmbExportList";
            cmbExportList.Size = new Size(258, 21);
            cmbExportList.TabIndex = 4;
            // 
            // btExport
            // 
            btExport.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            btExport.Location = new Point(338, 12);
            btExport.Name = "btExport";
            btExport.Size = new Size(96, 22);
            btExport.TabIndex = 2;
            btExport.Text = "CSV Export";
            btExport.UseVisualStyleBackColor = true;
            SContainer.Panel2.Controls.Add(cmbExportList);
            SContainer.Panel2.Controls.Add(labelRaporlar);
            SContainer.Panel2.Controls.Add(btExport);
            // With no DisplayMember set, each entry shows CsvItem.ToString, which is its Name.
            // Binding selects the first item, so SelectedIndex is reset to -1 to start with
            // nothing chosen. The handler is attached afterwards, so neither step fires
            // exportSecildi.
            cmbExportList.DataSource = CsvList;
            cmbExportList.SelectedIndex = -1;
            cmbExportList.SelectedIndexChanged += exportSecildi;
            btExport.Click += btExportEt;
        }
        private void btExportEt(object sender, EventArgs e)
        {
            if (ActiveExport != null)
            {
                DataTable dtExport = new DataTable();
                // TabloDoldur gets the table by ref, so the null test below covers it being
                // replaced with null.
                DataLayer.TabloDoldur(ref dtExport, this.ActiveExport.Code, this.DBI);
                // An empty result shows no save dialog and writes no file.
                if (dtExport != null && dtExport.Rows.Count > 0)
                {
                    using (SaveFileDialog dialog = new SaveFileDialog())
                    {
                        dialog.Filter = "Csv File|*.Csv";
                        // Spaces are stripped from the entry name, so "Stok Kart Listesi" suggests
                        // "StokKartListesi.Csv".
                        dialog.FileName = ActiveExport.Name.Replace(" ", "") + ".Csv";
                        if (dialog.ShowDialog() == DialogResult.OK)
                        {
                            ToCSV(dtExport, dialog.FileName, ";");
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Writes a header row from each column's string form, then one line per row. It uses
        /// Windows code page 1254 and overwrites any existing file, because append is false.
        /// </summary>
        public static void ToCSV(DataTable dtDataTable, string strFilePath, string separator = ";")
        {
            StreamWriter sw = new StreamWriter(strFilePath, false, Encoding.GetEncoding(1254));
            //headers    
            for (int i = 0; i < dtDataTable.Columns.Count; i++)
            {
                sw.Write(dtDataTable.Columns[i]);
                if (i < dtDataTable.Columns.Count - 1)
                {
                    sw.Write(separator);
                }
            }
            sw.Write(sw.NewLine);
            foreach (DataRow dr in dtDataTable.Rows)
            {
                for (int i = 0; i < dtDataTable.Columns.Count; i++)
                {
                    // A DBNull cell writes nothing, but the separator after it is still written,
                    // so every line has the same number of fields.
                    if (!Convert.IsDBNull(dr[i]))
                    {
                        // The writer's NewLine sequence is replaced first and any remaining '\n'
                        // after it, so a multi-line value stays on one CSV line.
                        string value = dr[i].ToString().Replace(sw.NewLine," ").Replace('\n',' ');
                        // Only values that contain the separator are wrapped in double quotes, with
                        // inner quotes doubled. For example, "x;y" becomes "\"x;y\"", while "xy" is
                        // written bare.
                        if (value.Contains(separator))
                        {
                            value = String.Format("\"{0}\"", value.Replace("\"", "\"\""));
                            sw.Write(value);
                        }
                        else
                        {
                            sw.Write(value);
                        }
                    }
                    if (i < dtDataTable.Columns.Count - 1)
                    {
                        sw.Write(separator);
                    }
                }
                sw.Write(sw.NewLine);
            }
            sw.Close();
        }
        private void exportSecildi(object sender, EventArgs e)
        {
            ComboBox cmbExp = (ComboBox)sender;
            // A reset to -1 leaves ActiveExport unchanged, so the previous choice stays active.
            if (cmbExp.SelectedIndex > -1)
            {
                CsvItem item = (CsvItem)cmbExp.SelectedItem;
                if (item != null)
                {
                    this.ActiveExport = item;
                }
            }
        }
        public void Dispose()
        {
        }
    }

    public class CsvItem
    {
        public long Id { get; set; }
        public string Name { get; set; }
        public string Code { get; set; }
        /// <summary>
        /// Supplies the text the bound combo box shows for each entry.
        /// </summary>
        public override string ToString()
        {
            return Name;
        }
        public CsvItem()
        {
        }
    }
}
