/*
 * Lets the user pick an old and a new database, lists the new database's finance detail rows of
 * types 62 and 63 whose FINANS document number starts with DEVIR, and works out a new due date for
 * each row from the old database's open-account summary. Both combo boxes are filled with the same
 * database list when the form is built. Listing must run before applying: btnListele_Click fills
 * the grid, stores the listing database in grdListe.Tag and fills the GUN and VADEYENI columns.
 * btnUygula_Click then writes each filled VADEYENI back as VADE_TARIHI in that stored database.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;

namespace ErpKurulumArac.Diger
{
    public partial class FCariDevirVade : Form
    {
        public FCariDevirVade(ErpAyarlar EAyar)
        {
            InitializeComponent();
            // This call must come after InitializeComponent, because that is where the combo boxes
            // are created.
            loadObje(EAyar);
        }
        /// <summary>
        /// Both combos get the same list in the same order, so equal SelectedIndex values mean the
        /// same database; btnListele_Click relies on this to reject choosing the same database
        /// twice.
        /// </summary>
        private void loadObje (ErpAyarlar EAyar)
        {
            cmbDbEski.Items.AddRange(EAyar.DBList.ToArray());
            cmbDbYeni.Items.AddRange(EAyar.DBList.ToArray());
             
        }

        /// <summary>
        /// Each failed check only sets a status message and returns, leaving any earlier grid
        /// contents and Tag as they were.
        /// </summary>
        private void btnListele_Click(object sender, EventArgs e)
        {
            if (cmbDbEski.SelectedIndex < 0)
            {
                tsAciklama.Text = "Eski Veritabanı Seçilmemiş";
                return;
            }
            if (cmbDbYeni.SelectedIndex < 0)
            {
                tsAciklama.Text = "Yeni Veritabanı Seçilmemiş";
                return;
            }
            if (cmbDbEski.SelectedIndex == cmbDbYeni.SelectedIndex)
            {
                tsAciklama.Text = "Eski ve Yeni Aynı Seçilemez";
                return;
            }
            DataTable dtList = new DataTable();
            // GUN and VADEYENI are cast to INT and DATE so the DataTable gets typed columns that
            // the matching loop can fill later. Because CARI joins on either the debtor or the
            // creditor card, a detail row whose both cards are CARI records comes back twice, once
            // for each side.
            string SqlCmd = @"SELECT D.ID,D.FINANS_ISLEM_TURU,CARI.ID AS CARI,CARI.KOD,CARI.AD,D.TUTAR,DOVIZ_AD.AD AS DOVIZ_AD,D.VADE_TARIHI
,CAST(0 AS INT) GUN,CAST(NULL AS DATE) AS VADEYENI
FROM FINANS_DETAY D 
INNER JOIN FINANS F ON F.ID=D.FINANS
INNER JOIN DOVIZ_AD ON DOVIZ_AD.ID=D.DOVIZ_AD
INNER JOIN CARI ON CARI.ID=D.KART_BORCLU OR CARI.ID=D.KART_ALACAKLI
WHERE D.FINANS_ISLEM_TURU IN (62,63) AND F.BELGENO LIKE 'DEVIR%'";

            // The rows come from the new database; the due-date summary further down is read from
            // the old one.
            DataLayer.TabloDoldur(ref dtList, SqlCmd, (DatabaseInfo)cmbDbYeni.SelectedItem);
            if (dtList != null && dtList.Rows.Count > 0)
            {
                grdListe.DataSource = dtList;
                // Uygula writes to the database the rows were listed from, whatever cmbDbYeni
                // shows by then.
                grdListe.Tag = cmbDbYeni.SelectedItem;

                tsAciklama.Text = "Vadeler Okunuyor";
                // DoEvents lets the status strip repaint before the slower procedure check and
                // call block the UI thread.
                Application.DoEvents();
                // This must run before the EXEC below, since it creates RAP_ACIK_HESAPLAR_OZET in
                // the old database when it is missing.
                RaporProcedureKontrol();

                DataTable dt = new DataTable();
                // The procedure runs with all parameters at their defaults, so no cari, currency,
                // project or location filter applies.
                DataLayer.TabloDoldur(ref dt, "EXEC RAP_ACIK_HESAPLAR_OZET",(DatabaseInfo)cmbDbEski.SelectedItem);
                // On this path the grid still shows the listed rows with GUN 0 and an empty
                // VADEYENI, so Uygula would write nothing.
                if (dt==null || dt.Rows.Count==0)
                {
                    tsAciklama.Text = "Eski veritabanından vadeler alınamadı\r\nEXEC RAP_ACIK_HESAPLAR_OZET";
                    return;
                }
                tsAciklama.Text = "Vadeler Yükleniyor";
                foreach (DataRow row in dtList.Rows)
                {
                    // Rows are matched by cari ID and currency name, so a cari ID from the new
                    // database must identify the same cari in the old one. When several summary
                    // rows match, only the first is used.
                    DataRow[] rw = dt.Select("CARI=" + row["CARI"].ToString() + " AND DOVIZ_AD='" + row["DOVIZ_AD"].ToString() + "'");
                    if (rw.Length > 0)
                    {
                        int gun = Convert.ToInt32(rw[0]["ORT_GUN"]);
                        row["GUN"] = gun;
                        // The new due date lies ORT_GUN days before today: ORT_GUN 45 gives today
                        // minus 45 days, and a negative ORT_GUN gives a future date. Rows with no
                        // match keep GUN 0 and a null VADEYENI and are skipped by Uygula.
                        row["VADEYENI"] = DateTime.Now.Date.AddDays(gun * -1);
                    }
                }
                tsAciklama.Text = "Vadeler yüklendi. Kontrol ettiyseniz. UYGULAyabilirsiniz.";
            }
            else
            {
                tsAciklama.Text = "Bu veritabanına ait devir satırına rastlanmadı";
            }
        }
        /// <summary>
        /// A zero from SQLInt64 is taken to mean the procedure is not in sys.procedures of the old
        /// database; in that case it is created there.
        /// </summary>
        private void RaporProcedureKontrol ()
        {
            if (DataLayer.SQLInt64("SELECT object_id FROM SYS.procedures where name='RAP_ACIK_HESAPLAR_OZET'", 0, (DatabaseInfo)cmbDbEski.SelectedItem) == 0)
            {
                // ORT_GUN is the average of days past due over the open items of each cari and
                // currency, weighted by remaining amount: TVADE sums KALAN times VADE_GUN, and
                // DBO.BOL divides that by TOPLAM_KALAN. For example, 100 open for 30 days and 300
                // open for 10 days give (3000 + 3000) / 400 = 15. Only items with more than 0.009
                // left after closings count, and the firm's default cari is excluded.
                DataLayer.SQLCalistir(@"CREATE PROCEDURE RAP_ACIK_HESAPLAR_OZET ( @DovizId NVarChar(Max)='',
@BATip Bigint=0,
@MinBakiye Decimal=Null,
@MaxBakiye Decimal=Null,
@Gun NVarChar(max)=Null,
@VadesiGecenler Bit=0,
@Lokasyon NVarChar(Max)='',
@Cariler NVarChar(Max)='',
@CariTur NVarChar(Max)='',
@CariGrup NVarChar(Max)='',
@CariOzelKod1 NVarChar(Max)='',
@CariOzelKod2 NVarChar(Max)='',
@CariOzelKod3 NVarChar(Max)='',
@CariOzelKod4 NVarChar(Max)='',
@CariOzelKod5 NVarChar(Max)='',
@IlIlce NVarChar(Max)='',
@Temsilci NVarChar(Max)='',
@Personel NVarChar(Max)='',
@CariRut NVarChar(Max)='',
@Proje NVarChar(Max)='') As
Begin
		/*
			Etkilenen PROC
			[RAP_YONETICI_RAPORU]
		
		*/

       DECLARE @VCari Bigint=0
	   DECLARE @GunInt Bigint=-150000
	   if IsNumeric(@Gun)=1 And Cast(@Gun As int)>0 Set @GunInt=50000
	   Print @GunInt
	   SELECT TOP 1 @VCari=VARSAYILANCARI FROM FIRMASABITLERI
	   --EXEC FINANS_ISLEM_KAPAT 0,0,0,0
	   ;  

	    
	   With Rutlar As (
		SELECT 
		DISTINCT I.ID CARI,I.KOD,I.AD,I.CARI_TUR,I.CARI_GRUP,I.TEMSILCI
		,I.CARI_OZEL_KOD_1
		,I.CARI_OZEL_KOD_2
		,I.CARI_OZEL_KOD_3
		,I.CARI_OZEL_KOD_4
		,I.CARI_OZEL_KOD_5
		,I.DOVIZ_KUR_SECIMI
		FROM CARI I 
		LEFT JOIN CARI_ROOT_CARI C ON C.CARI=I.ID
		LEFT JOIN CARI_ROOT R ON R.ID=C.CARI_ROOT
		WHERE (@CariRut='' OR R.ID IN (select value From dbo.fn_Split(@CariRut,',')))
	   ), Cariler As (
			SELECT C.ID,C.KOD,C.AD,C.CARI_GRUP,C.CARI_TUR,CA.AD ADRES_AD,CA.ADRES,CA.TELEFON,CA.FAX,CA.YETKILI
			,SHR.AD SEHIR,ILC.AD ILCE,VADE_FARKI
			FROM Rutlar R
			INNER JOIN CARI C ON C.ID=R.CARI
			LEFT JOIN (SELECT *,ROW_NUMBER() OVER (PARTITION BY CARI ORDER BY VARSAYILAN,ID) SIRA FROM CARI_ADRES) CA ON CA.CARI=C.ID AND CA.SIRA=1
			LEFT JOIN ILILCE ILC ON ILC.ID=CA.ILILCE
			LEFT JOIN ILILCE SHR ON SHR.ID=ILC.USTID
			WHERE C.ID>0
			AND (@Cariler='' OR C.ID IN (SELECT value FROM dbo.fn_Split(@Cariler,',')))
			AND (@CariTur='' OR C.CARI_TUR IN (SELECT value FROM dbo.fn_Split(@CariTur,',')))
			AND (@CariGrup='' OR C.CARI_GRUP IN (SELECT value FROM dbo.fn_Split(@CariGrup,',')))
			AND (@CariOzelKod1='' OR C.CARI_OZEL_KOD_1 IN (SELECT value FROM dbo.fn_Split(@CariOzelKod1,',')))
			AND (@CariOzelKod2='' OR C.CARI_OZEL_KOD_2 IN (SELECT value FROM dbo.fn_Split(@CariOzelKod2,',')))
			AND (@CariOzelKod3='' OR C.CARI_OZEL_KOD_3 IN (SELECT value FROM dbo.fn_Split(@CariOzelKod3,',')))
			AND (@CariOzelKod4='' OR C.CARI_OZEL_KOD_4 IN (SELECT value FROM dbo.fn_Split(@CariOzelKod4,',')))
			AND (@CariOzelKod5='' OR C.CARI_OZEL_KOD_5 IN (SELECT value FROM dbo.fn_Split(@CariOzelKod5,',')))
			AND (@Temsilci='' OR C.TEMSILCI IN (SELECT value FROM dbo.fn_Split(@Temsilci,',')))
			AND (@IlIlce='' OR CA.ILILCE IN (SELECT value FROM dbo.fn_Split(@IlIlce,',')))
	  
	   )	   
	   ,Borclar As (SELECT D.ID,D.FINANS,D.FINANS_ISLEM_TURU,D.DOVIZ_AD,D.KUR,D.KART_BORCLU KART,D.TUTAR BORC,CAST(0 As Decimal(18,8)) ALACAK,D.TAHSILID,D.FIS,D.VADE_TARIHI,D.FK_PERSONEL,D.ACIKLAMA,D.TAKSIT_SAYISI,D.KART_ALACAKLI KARSI_KART 
						,F.LOKASYON
						FROM FINANS_DETAY D
						INNER JOIN FINANS F ON F.ID=D.FINANS
						JOIN Cariler C ON C.ID=D.KART_BORCLU
	   ), Alacaklar As (SELECT D.ID,D.FINANS,D.FINANS_ISLEM_TURU,D.DOVIZ_AD,KUR,D.KART_ALACAKLI KART,CAST(0 As Decimal(18,8)) BORC,D.TUTAR ALACAK,D.TAHSILID,D.FIS,D.VADE_TARIHI,D.FK_PERSONEL,D.ACIKLAMA,D.TAKSIT_SAYISI,D.KART_BORCLU KARSI_KART 
						,F.LOKASYON
						FROM FINANS_DETAY D
						INNER JOIN FINANS F ON F.ID=D.FINANS
						JOIN Cariler C ON C.ID=D.KART_ALACAKLI
       ), FinansDetay As (Select ID,FINANS,FINANS_ISLEM_TURU,DOVIZ_AD,KUR,KART,BORC,ALACAK,FIS,VADE_TARIHI,FK_PERSONEL,ACIKLAMA,TAKSIT_SAYISI,TAHSILID,KARSI_KART,LOKASYON From Borclar
					Union All 
					Select ID,FINANS,FINANS_ISLEM_TURU,DOVIZ_AD,KUR,KART,BORC,ALACAK,FIS,VADE_TARIHI,FK_PERSONEL,ACIKLAMA,TAKSIT_SAYISI,TAHSILID,KARSI_KART,LOKASYON From Alacaklar
	   ), Bakiye As (SELECT KART,DOVIZ_AD,SUM((BORC-ALACAK)) BAKIYE 
						FROM FinansDetay 
						INNER JOIN FINANS ON FINANS.ID=FinansDetay.FINANS
						WHERE (@Proje='' OR FINANS.PROJE IN (Select deger from DBO.fn_Split_bigint(@Proje,',')))
						GROUP BY KART,DOVIZ_AD
	   ), Kapatma As (Select K.FINANS_DETAY,CARI,SUM(K.TUTAR) TUTAR
					From FINANS_DETAY_KAPATMA K
					GROUP BY K.FINANS_DETAY,CARI
	   ), Liste As (
				   SELECT D.KART CARI,DV.AD DOVIZ_AD,C.KOD,C.AD,D.ID,D.FINANS,F.TARIH,F.BELGENO,T.AD FINANS_ISLEM_TURU
					   ,D.LOKASYON	
					   ,D.BORC-D.ALACAK TUTAR
					   ,C.VADE_FARKI
					   ,IIF(D.BORC>D.ALACAK,1,-1)*COALESCE(K.TUTAR,0) ODENEN
					   ,(D.BORC-D.ALACAK)-(IIF(D.BORC>D.ALACAK,1,-1)*COALESCE(K.TUTAR,0)) KALAN
					   ,D.VADE_TARIHI
					   ,DATEDIFF(DAY,D.VADE_TARIHI,CAST(GETDATE() AS DATE)) VADE_GUN
					   ,MIN(D.VADE_TARIHI) OVER (PARTITION BY D.KART,D.DOVIZ_AD) ILK_VADE
					   ,DATEDIFF(DAY,MIN(D.VADE_TARIHI) OVER (PARTITION BY D.KART,D.DOVIZ_AD),CAST(GETDATE() AS DATE)) ILK_VADE_GUN
					   ,SUM((D.BORC-D.ALACAK)-(IIF(D.BORC>D.ALACAK,1,-1)*COALESCE(K.TUTAR,0))) OVER (PARTITION BY D.KART,D.DOVIZ_AD) TOPLAM_KALAN
					   ,SUM(((D.BORC-D.ALACAK)-(IIF(D.BORC>D.ALACAK,1,-1)*COALESCE(K.TUTAR,0)))*DATEDIFF(DAY,D.VADE_TARIHI,CAST(GETDATE() AS DATE))) OVER (PARTITION BY D.KART,D.DOVIZ_AD) TVADE
					   ,COALESCE(DBO.BUL_DOVIZ_KUR(DV.ID,GETDATE()),1) SON_KUR
					   ,D.DOVIZ_AD DOVIZ_ID
				FROM FinansDetay D
				JOIN FINANS_ISLEM_TURU T ON T.ID=D.FINANS_ISLEM_TURU
				JOIN Cariler C ON C.ID=D.KART
				JOIN FINANS F ON F.ID=D.FINANS
				LEFT JOIN Kapatma K ON K.FINANS_DETAY=D.ID AND K.CARI=D.KART
				LEFT JOIN DOVIZ_AD DV ON DV.ID=D.DOVIZ_AD
				WHERE D.ID>0
				AND (@Proje='' OR F.PROJE IN (Select deger from DBO.fn_Split_bigint(@Proje,',')))
				AND (ABS(D.BORC-D.ALACAK)-COALESCE(K.TUTAR,0))>0.009
				And (@VadesiGecenler=0 OR D.VADE_TARIHI<CAST(GETDATE() AS date))
		)

		SELECT DISTINCT L.CARI,L.KOD,L.AD,DOVIZ_AD,L.TOPLAM_KALAN,ORT_GUN,ORT_VADE 
		FROM (
		SELECT L.CARI, L.DOVIZ_AD, L.KOD, L.AD, L.ID, L.FINANS, L.TARIH, L.BELGENO, L.FINANS_ISLEM_TURU, L.TUTAR, L.ODENEN
		, L.KALAN		
		, L.VADE_TARIHI, L.VADE_GUN, L.ILK_VADE, L.ILK_VADE_GUN
		,K.AD LOKASYON
		,L.TOPLAM_KALAN
		,L.SON_KUR
		,L.TOPLAM_KALAN*L.SON_KUR TOPLAM_KALAN_YEREL
		,CAST(DBO.BOL(L.TVADE,TOPLAM_KALAN) AS INT) ORT_GUN
		,CASE WHEN DBO.BOL(L.TVADE,TOPLAM_KALAN) BETWEEN 1 AND 90000 THEN CAST(DATEADD(DAY,-CAST(DBO.BOL(L.TVADE,L.TOPLAM_KALAN) AS INT),GETDATE()) AS DATE) ELSE CAST(GETDATE() AS DATE) END ORT_VADE
		,B.BAKIYE
		,B.BAKIYE*L.SON_KUR BAKIYE_YEREL
		,CASE WHEN BAKIYE>0 THEN '{B}' WHEN BAKIYE<0 THEN '{A}' ELSE '{}' END BA
		,IIF(@Lokasyon='','','Lokasyon Seçimli') UYARI
		,L.VADE_FARKI
		,(CASE WHEN L.VADE_GUN>0 THEN L.KALAN ELSE 0 END)/100*(L.VADE_FARKI*(DBO.BOL(L.VADE_GUN,30))) VADE_FARKI_TUTARI		
		FROM Liste L
		LEFT JOIN Bakiye B ON B.KART=L.CARI AND B.DOVIZ_AD=L.DOVIZ_ID
		LEFT JOIN LOKASYON K ON K.ID=L.LOKASYON
		WHERE CARI<>@VCari
		AND (@BATip=0 OR (@BATip=1 AND B.BAKIYE>0) OR (@BATip=2 AND B.BAKIYE<0))
		And (@MinBakiye Is Null Or ABS(ISNULL(B.BAKIYE,0))>=@MinBakiye)
		And (@MaxBakiye Is Null Or ABS(ISNULL(B.BAKIYE,0))<=@MaxBakiye)
		And (@Lokasyon='' OR L.LOKASYON IN (SELECT deger FROM dbo.fn_Split_bigint(@Lokasyon,',')))		
		and L.VADE_GUN>=@GunInt
		
		) AS L
		


End", (DatabaseInfo)cmbDbEski.SelectedItem,30);
            }
        }

        /// <summary>
        /// This handler is wired to Load by the designer and has no body.
        /// </summary>
        private void FCariDevirVade_Load(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Without a prior successful listing the grid has no DataSource and nothing is written.
        /// </summary>
        private void btnUygula_Click(object sender, EventArgs e)
        {
            if (grdListe.DataSource == null)
            {
                return;
            }
            // Any answer other than Yes leaves the database untouched.
            if (MessageBox.Show("Yeni vadeler uygulansınmı?", "UYARI", MessageBoxButtons.YesNo) == DialogResult.Yes)
            {
                // Each row is sent as its own SQLCalistir call, so if one call fails, rows already
                // sent stay updated.
                foreach (DataRow row in ((DataTable)grdListe.DataSource).Rows)
                {
                    if (row["VADEYENI"] != DBNull.Value)
                    {
                        // ID is the FINANS_DETAY key. When the same detail is listed twice, once
                        // per cari side, it is updated twice and the later row's date is the one
                        // that stays.
                        Int64 ID = Convert.ToInt64(row["ID"]);
                        DateTime vade = Convert.ToDateTime(row["VADEYENI"]);
                        // The yyyy-MM-dd format under SET DATEFORMAT ymd gives SQL Server a date
                        // that depends neither on the culture nor on the login's language.
                        DataLayer.SQLCalistir("SET DATEFORMAT ymd UPDATE FINANS_DETAY SET VADE_TARIHI='" + vade.ToString("yyyy-MM-dd") + "' WHERE ID=" + ID.ToString(), (DatabaseInfo)grdListe.Tag,30);
                    }
                }
                // The status strip shows the completion time, so a repeated run can be told apart
                // from an earlier one.
                tsAciklama.Text = "Tamamlandı... " + DateTime.Now.ToLongTimeString();
                MessageBox.Show("İşlem tamamlandı");
            }
        }
    }
}
