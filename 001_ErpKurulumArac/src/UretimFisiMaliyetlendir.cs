/*
 * Recosts type-24 slip lines in a date range. Each line that takes stock out is priced at its
 * stock's last purchase price. Each line that brings stock in gets the summed cost of the outgoing
 * lines after it, divided by its quantity. Show builds the date form, and Start confirms and calls
 * Maliyetlendir with the two dates. Maliyetlendir uses sonAlisFiyat per outgoing line and writes
 * prices, slip totals and SON_ALIS_FIYAT back through DataLayer, all on the db field.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.OleDb;
using System.Data.SqlClient;
using System.Windows.Forms;

namespace ErpKurulumArac
{
    class UretimFisiMaliyetlendir
    {
        public DatabaseInfo db = new DatabaseInfo();

        public UretimFisiMaliyetlendir()
        {
        }

        /// <summary>
        /// Returns the unit cost of StokId as of tarih, less the line's discount. The stock's
        /// SON_ALIS_FIYAT is used when the found price reads as 0 or no row comes back.
        /// </summary>
        public decimal sonAlisFiyat(long StokId, DateTime tarih)
        {
            // Only incoming, positive-price lines count, excluding types 13 and 14 and lines whose
            // FATRALANDIRILMIS_IRSALIYEMI is not 0. The CASE puts lines dated before tarih first,
            // each part newest first. Example: purchases on the 1st and 20th with tarih the 10th
            // pick the 1st; with only the 20th, that is used.
            string sql_sonAlis = @"SET DATEFORMAT ymd SELECT TOP 1 D.ID,D.STOK,D.MIKTAR_GIRIS,DBO.BOL(D.FIYAT,D.CARPAN) FIYAT,D.ISKONTO_HESAP,D.FIS_TARIHI 
FROM FIS_DETAY D
LEFT JOIN FIS_TURU T ON T.ID=D.FIS_TURU
WHERE D.FIS_TURU NOT IN (13,14) AND STOK=" + StokId.ToString() + @" AND MIKTAR_GIRIS>0 AND FIYAT>0 AND FATRALANDIRILMIS_IRSALIYEMI=0
ORDER BY CASE WHEN D.FIS_TARIHI<'" + tarih.ToString("yyyy-MM-dd HH:mm:ss") + "' THEN 0 ELSE 1 END,D.FIS_TARIHI DESC";

            Dictionary<string, object> stok = DataLayer.GetDict(db, sql_sonAlis);
            if (stok != null)
            {
                decimal fiyat = dbDecimal(stok["FIYAT"]);
                decimal iskonto = dbDecimal(stok["ISKONTO_HESAP"]);
                if (fiyat == 0)
                {
                    var stokSonAlisFiyat = DataLayer.SQLDecimal("SELECT SON_ALIS_FIYAT FROM STOK WHERE ID=" + StokId.ToString(), 0, db);
                    if (stokSonAlisFiyat > 0)
                    {
                        fiyat = stokSonAlisFiyat;
                    }
                }
                // ISKONTO_HESAP acts as a percentage off: a price of 50 with 10 gives 50 * 90 /
                // 100 = 45.
                return fiyat * ((100 - iskonto) / 100);

            }
            else
            {
                // grupKapat writes SON_ALIS_FIYAT for the stock an entry line brings in. So a
                // stock produced earlier in a run and consumed later can take its new cost through
                // this fallback.
                return DataLayer.SQLDecimal("SELECT SON_ALIS_FIYAT FROM STOK WHERE ID=" + StokId.ToString(), 0, db);

            }

        }

        /// <summary>
        /// Parses via ToString with the current culture. DBNull gives an empty string and so 0, as
        /// does non-numeric text; a null argument throws.
        /// </summary>
        public decimal dbDecimal(object obj)
        {
            decimal dec = 0;
            if (!decimal.TryParse(obj.ToString(), out dec)) dec = 0;
            return dec;
        }
        /// <summary>
        /// Formats a value as an SQL numeric literal, turning a comma decimal separator, as Turkish
        /// culture uses, into a dot.
        /// </summary>
        public string sqlDecimal(decimal dec)
        {
            return dec.ToString("#0.#0000000").Replace(",", ".");
        }
        /// <summary>
        /// Lines run in slip date, slip and line order. Outgoing lines add to a running total. Each
        /// entry line closes the open group, then opens its own with a zero total. Outgoing lines
        /// seen before the first entry line are summed, then reset away when it arrives.
        /// </summary>
        public void Maliyetlendir(DateTime Tarih1, DateTime Tarih2)
        {
            string sql_iscilikBilgiler = @"SET DATEFORMAT ymd SELECT D.ID,D.FIS,D.STOK,D.LOKASYON,D.MIKTAR_FIS,D.MIKTAR_GIRIS,D.MIKTAR_CIKIS ,D.FIS_TURU,D.FIS_TARIHI
FROM FIS_DETAY D
INNER JOIN FIS F ON F.ID=D.FIS
WHERE D.FIS_TURU=24 AND F.FIS_TARIHI>='" + Tarih1.ToString("yyyy-MM-dd HH:mm:ss") + @"' AND F.FIS_TARIHI<='" + Tarih2.ToString("yyyy-MM-dd HH:mm:ss") + @"' 
ORDER BY F.FIS_TARIHI,F.ID,D.ID
";
            DataTable dt = new DataTable();
            DataLayer.TabloDoldur(ref dt, sql_iscilikBilgiler, db);
            if (dt != null && dt.Rows.Count > 0)
            {
                // Open group state: the entry line's UPDATE template with {0} for the unit cost,
                // summed cost, entry quantity, slip id and stock id.
                string sql_topMaliyet = "";
                decimal topMaliyet = 0;
                decimal fisMiktar = 0;
                long girisFisId = 0;
                long girisStokId = 0;
                // Closes the open group: its product line's price, then the slip totals, then the
                // stock's SON_ALIS_FIYAT.
                void grupKapat()
                {
                    // Unit cost is total cost over entry quantity. Example: 10 units in, outgoing
                    // 4 × 2.5 and 2 × 10, gives 30 / 10 = 3. A template exists only after an entry
                    // line set fisMiktar above 0.
                    DataLayer.SQLCalistir(sql_topMaliyet.Replace("{0}", sqlDecimal(topMaliyet / fisMiktar)), db, 30);

                    if (girisFisId > 0)
                    {
                        // Recomputes tax-inclusive price and totals for every line of the entry
                        // slip from FIYAT and KDV_TOPTAN. It runs after the price update so the
                        // new FIYAT is included.
                        DataLayer.SQLCalistir("UPDATE FIS_DETAY SET DAHIL_FIYAT=FIYAT*((KDV_TOPTAN+100)/100) ,TUTAR=FIYAT*MIKTAR_FIS ,DAHIL_TUTAR=MIKTAR_FIS*(FIYAT*((KDV_TOPTAN+100)/100)) ,TOPLAM_KDV_MATRAHI=FIYAT*MIKTAR_FIS ,TOPLAM_KDV=(FIYAT*MIKTAR_FIS)/100*KDV_TOPTAN WHERE FIS=" + girisFisId.ToString(), db, 30);
                    }
                    if (girisStokId > 0)
                    {
                        DataLayer.SQLCalistir("UPDATE STOK SET SON_ALIS_FIYAT=" + sqlDecimal(topMaliyet / fisMiktar) + " WHERE ID=" + girisStokId.ToString(), db, 30);
                    }
                }
                foreach (DataRow dr in dt.Rows)
                {
                    long DetayId = long.Parse(dr["ID"].ToString());
                    long StokId = long.Parse(dr["STOK"].ToString());
                    long FisId = long.Parse(dr["FIS"].ToString());
                    decimal mikCikis = dbDecimal(dr["MIKTAR_CIKIS"]);
                    decimal mikGiris = dbDecimal(dr["MIKTAR_GIRIS"]);
                    DateTime tarih = DateTime.Parse(dr["FIS_TARIHI"].ToString());

                    // If a line has both quantities, its outgoing cost is added before the entry
                    // part closes the previous group, so it counts toward that group.
                    if (mikCikis > 0)
                    {
                        decimal alisFiyat = sonAlisFiyat(StokId, tarih);
                        // FIYAT is stored scaled by the line's CARPAN, while the running total
                        // uses the unscaled price times MIKTAR_CIKIS.
                        DataLayer.SQLCalistir("UPDATE FIS_DETAY SET FIYAT=CARPAN*" + sqlDecimal(alisFiyat) + " WHERE ID=" + DetayId.ToString(), db, 30);
                        topMaliyet = topMaliyet + (alisFiyat * mikCikis);
                    }
                    if (mikGiris > 0)
                    {
                        if (sql_topMaliyet != "")
                            grupKapat();

                        topMaliyet = 0;
                        girisFisId = FisId;
                        girisStokId = StokId;
                        fisMiktar = mikGiris;
                        sql_topMaliyet = "UPDATE FIS_DETAY SET FIYAT={0} WHERE ID=" + DetayId.ToString();
                    }


                }

                // The last group is closed after the loop as the others are; it is skipped if its
                // total is 0.
                if (topMaliyet > 0 && sql_topMaliyet != "")
                    grupKapat();
            }
        }
        /// <summary>
        /// Builds the date range form.
        /// </summary>
        internal void Show(ref SplitContainer SContainer)
        {
            SContainer.Tag = db;

            Label label1 = new Label();
            DateTimePicker dpTarih1 = new DateTimePicker();
            Label label2 = new Label();
            DateTimePicker dpTarih2 = new DateTimePicker();
            Button btnBaslat = new Button();

            label1.AutoSize = true;
            label1.Location = new System.Drawing.Point(33, 9);
            label1.Name = "label1";
            label1.Size = new System.Drawing.Size(87, 13);
            label1.TabIndex = 0;
            label1.Text = "İlk Tarih";
            // 
            // dpTarih1
            // 
            dpTarih1.Location = new System.Drawing.Point(126, 6);
            dpTarih1.Name = "dpTarih1";
            dpTarih1.Size = new System.Drawing.Size(237, 21);
            dpTarih1.TabIndex = 1;
            dpTarih1.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
            dpTarih1.CustomFormat = "dd.MM.yyyy HH:mm:ss";
            dpTarih1.Value = DateTime.Now;
            // 
            // label2
            // 
            label2.AutoSize = true;
            label2.Location = new System.Drawing.Point(39, 36);
            label2.Name = "label2";
            label2.Size = new System.Drawing.Size(81, 13);
            label2.TabIndex = 2;
            label2.Text = "Son Tarih";
            // 
            // dpTarih2
            // 
            dpTarih2.Location = new System.Drawing.Point(126, 33);
            dpTarih2.Name = "dpTarih2";
            dpTarih2.Size = new System.Drawing.Size(237, 21);
            dpTarih2.TabIndex = 3;
            dpTarih2.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
            dpTarih2.CustomFormat = "dd.MM.yyyy HH:mm:ss";
            dpTarih2.Value = DateTime.Now;
            // 
            // btnBaslat
            // 
            btnBaslat.Location = new System.Drawing.Point(126, 68);
            btnBaslat.Name = "btnBaslat";
            btnBaslat.Size = new System.Drawing.Size(237, 38);
            btnBaslat.TabIndex = 10;
            btnBaslat.Text = "Başlat";
            btnBaslat.UseVisualStyleBackColor = true;
            btnBaslat.Click += Start;

            SContainer.Panel2.Controls.Add(label1);
            SContainer.Panel2.Controls.Add(label2);
            SContainer.Panel2.Controls.Add(dpTarih1);
            SContainer.Panel2.Controls.Add(dpTarih2);
            SContainer.Panel2.Controls.Add(btnBaslat);

        }

        /// <summary>
        /// The pickers are found by the Names set in Show, through bt.Parent, which is Panel2. No
        /// is the default answer. The run is synchronous, so the button stays disabled until
        /// Maliyetlendir returns.
        /// </summary>
        private void Start(object sender, EventArgs e)
        {
            Button bt = (Button)sender;

            DateTimePicker dp1 = (DateTimePicker)Utility.nesneBul(bt.Parent, "dpTarih1");
            DateTimePicker dp2 = (DateTimePicker)Utility.nesneBul(bt.Parent, "dpTarih2");
            if (MessageBox.Show("Üretim Fişleri Yeniden Maliyetlendirilsin mi?", "UYARI", MessageBoxButtons.YesNo, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button2) == DialogResult.Yes)
            {
                bt.Text = "Bekleyiniz";
                bt.Enabled = false;
                Maliyetlendir(dp1.Value, dp2.Value);
                bt.Enabled = true;
                bt.Text = "İşlem Tamamlandı";
            }
        }

    }
}
