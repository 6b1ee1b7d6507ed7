/*
 * Builds an unprocessed POS slip, number 15030, in ERP12 whose references are partly missing or
 * mismatched in ERP12_MERKEZ. It then runs the mnuProblemliEvrak fix and checks both databases.
 * The slip's customer, waiter, table, stock, unit and barcode are removed from merkez. Extra slip
 * lines cover a unit missing there, a unit existing there under another ID, a barcode owned by
 * another stock, and a till PC merkez does not know.
 */
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace ErpKurulumArac.Tests
{
    public class J17ProblemliEvrakTest
    {
        [Fact]
        public void IslenmemisFislerListelenirEksikKartlarMerkezeEklenir()
        {
            using (NMain m = Ortam.Ac())
            {
                DatabaseInfo merkez = Ortam.Db("ERP12_MERKEZ");
                // Fişin carisi, garsonu, masası ve stoğu (birimi, barkoduyla) merkezde henüz yok.
                Assert.True(DataLayer.SQLCalistir("DELETE FROM CARI WHERE ID IN (15023, 15024) DELETE FROM POS_MASA WHERE ID=15022 DELETE FROM STOK WHERE ID=15025 DELETE FROM STOK_STOK_BIRIM WHERE ID=15027 DELETE FROM STOK_BARKOD WHERE ID=15028 DELETE FROM STOK_BIRIM WHERE ID=15026", merkez));
                // Fişin ikinci satırı merkezde olan bir stoğu, merkezde olmayan 24'lük bir birimle satar.
                Assert.True(DataLayer.SQLCalistir("INSERT INTO STOK_BIRIM (ID, AD) VALUES (15034, N'Koli-24') INSERT INTO POS_GECICI_DETAY (ID, POS_GECICI, STOK, BARKOD, STOK_BIRIM, CARPAN, GARSON) VALUES (15035, 15030, 101, '8690000150349', 15034, 24, 15024)", Ortam.Db("ERP12")));
                // Fişin kasası merkezde yok; 'Kasa' birimi merkezde başka ID'yle var; stok 101'in bir satırındaki barkod merkezde stok 102'nindir.
                Assert.True(DataLayer.SQLCalistir(@"INSERT INTO PC_AD (ID, AD, KOD) VALUES (15036, N'KASA 9', 'PC-KASA-9') UPDATE POS_GECICI SET PC_ID=15036 WHERE ID=15030
INSERT INTO STOK_BIRIM (ID, AD) VALUES (15037, N'Kasa')
INSERT INTO POS_GECICI_DETAY (ID, POS_GECICI, STOK, BARKOD, STOK_BIRIM, CARPAN, GARSON) VALUES (15039, 15030, 101, '8690000150370', 15037, 6, 15024), (15040, 15030, 101, '8690000000020', 1, 1, 15024), (15041, 15030, 101, '8690000000013', 1, 1, 15024)", Ortam.Db("ERP12")));
                // In merkez, 'Kasa' now exists with ID 15038, unlike ERP12's 15037, so the fix
                // must match the unit by name.
                Assert.True(DataLayer.SQLCalistir("INSERT INTO STOK_BIRIM (ID, AD) VALUES (15038, N'Kasa')", merkez));
                Ortam.Menu(m, "mnuProblemliEvrak");
                DataGridView grd = (DataGridView)Ortam.Bul(m, "grdEvrak");
                // Only slip 15030 is listed as problematic.
                Assert.Equal(new object[] { 15030L }, grd.Rows.Cast<DataGridViewRow>().Select(r => r.Cells["ID"].Value));
                Assert.Equal("Bahçe 3", grd.Rows[0].Cells["MASA_AD"].Value);
                ((Button)Ortam.Bul(m, "btDuzelt")).PerformClick();
                // The status box must report that all checks completed, even though the unknown PC
                // is reported as well.
                Assert.Contains("TÜM KONTROLLER TAMAMLANDI.", Ortam.Bul(m, "txDurum").Text);
                // Both missing cari records are recreated in merkez with their ERP12 IDs and an
                // XCari-ID code; the customer gets CARI_TUR 1 and the waiter 2.
                Assert.Equal(new[] { "15023 XCari-15023 Ayşe Yılmaz 1", "15024 XCari-15024 Garson Mehmet 2" }, DataLayer.stringList(
                    "SELECT CAST(ID AS NVARCHAR(20)) + ' ' + KOD + ' ' + AD + ' ' + CAST(CARI_TUR AS NVARCHAR(2)) FROM CARI WHERE ID IN (15023, 15024) ORDER BY ID", merkez));
                Assert.Equal("Bahçe 3", DataLayer.SQLString("SELECT AD FROM POS_MASA WHERE ID=15022", "", merkez));
                // Merkezde yeni ID'yle açılan birim, stok birimine ve barkoduna bağlanır.
                Assert.Equal("STKX-15025 Kars Kaşarı 500 g Paket", DataLayer.SQLString("SELECT S.KOD + ' ' + S.AD + ' ' + U.AD FROM STOK_BARKOD B INNER JOIN STOK_STOK_BIRIM SSB ON SSB.ID=B.STOK_STOK_BIRIM INNER JOIN STOK S ON S.ID=SSB.STOK INNER JOIN STOK_BIRIM U ON U.ID=SSB.STOK_BIRIM WHERE B.BARKOD='8690000150256' AND U.ID<>15026", "", merkez));
                DatabaseInfo sube = Ortam.Db("ERP12");
                // A PC missing from merkez is only reported, and the slip keeps its PC_ID of 15036
                // in ERP12.
                Assert.Contains("PC Merkezde Bulunamadı [KASA 9]", Ortam.Bul(m, "txDurum").Text);
                Assert.Equal(15036, DataLayer.SQLInt32("SELECT PC_ID FROM POS_GECICI WHERE ID=15030", -1, sube));
                // Adı merkezde olan birim merkezin ID'sini alır: satırda da, merkezdeki yeni barkodda da 15038.
                Assert.Equal(15038, DataLayer.SQLInt32("SELECT STOK_BIRIM FROM POS_GECICI_DETAY WHERE ID=15039", -1, sube));
                Assert.Equal(15038, DataLayer.SQLInt32("SELECT SSB.STOK_BIRIM FROM STOK_BARKOD B INNER JOIN STOK_STOK_BIRIM SSB ON SSB.ID=B.STOK_STOK_BIRIM WHERE B.BARKOD='8690000150370'", -1, merkez));
                // Yalnız merkezde başka stoğa bağlı barkodun satırı o stoğa geçer.
                Assert.Equal(new[] { "15040:102", "15041:101" }, DataLayer.stringList("SELECT CAST(ID AS NVARCHAR(20)) + ':' + CAST(STOK AS NVARCHAR(20)) FROM POS_GECICI_DETAY WHERE ID IN (15040, 15041) ORDER BY ID", sube));
                // The Koli-24 unit is created in merkez for stock 101, with the line's factor of
                // 24 and its barcode.
                Assert.Equal(24, DataLayer.SQLInt32("SELECT CAST(SSB.CARPAN AS INT) FROM STOK_BARKOD B INNER JOIN STOK_STOK_BIRIM SSB ON SSB.ID=B.STOK_STOK_BIRIM INNER JOIN STOK_BIRIM U ON U.ID=SSB.STOK_BIRIM WHERE B.BARKOD='8690000150349' AND SSB.STOK=101 AND U.AD='Koli-24'", -1, merkez));
            }
        }
    }
}
