/*
 * Changes one colour and adds another in the ERP12_MERKEZ database, then takes the STOK_RENK table
 * into the ERP12 database through mnuEzTabloAl. It checks the resulting rows, the sequence
 * registration of the new row, the change log entries and the last status line.
 */
using System.Linq;
using Xunit;

namespace ErpKurulumArac.Tests
{
    public class J15EzTabloAlTest
    {
        [Fact]
        public void SorulanTabloMerkezdenSubeyeAlinir()
        {
            using (NMain m = Ortam.Ac())
            {
                DatabaseInfo sube = Ortam.Db("ERP12"), merkez = Ortam.Db("ERP12_MERKEZ");
                // Merkezde bir renk değişti, bir renk eklendi.
                Assert.True(DataLayer.SQLCalistir("UPDATE STOK_RENK SET AD=N'LACİVERT' WHERE ID=15051 INSERT INTO STOK_RENK (ID, AD) VALUES (15052, N'YEŞİL')", merkez));
                // Ortam.Gir answers the program's table-name prompt with "STOK_RENK".
                using (new Ortam.Cevaplayici(Ortam.Gir("STOK_RENK")))
                    Ortam.Menu(m, "mnuEzTabloAl");
                Assert.Equal(new[] { "KIRMIZI", "LACİVERT", "YEŞİL" }, DataLayer.stringList("SELECT AD FROM STOK_RENK ORDER BY ID", sube));
                // The new row is also registered in SEQUNCES under its table name.
                Assert.Equal("STOK_RENK", DataLayer.SQLString("SELECT TABLO FROM SEQUNCES WHERE ID=15052", "", sube));
                // Güncellenen satırlar 2, eklenen satır 1 ile, şubenin ilk kullanıcısı ve PC'siyle loglanır.
                Assert.Equal(new[] { "15050:2:10:1", "15051:2:10:1", "15052:1:10:1" },
                    DataLayer.stringList("SELECT CAST(SEQUNCES AS NVARCHAR(20)) + ':' + CAST(ISLEM AS NVARCHAR(2)) + ':' + CAST(KULLANICI AS NVARCHAR(20)) + ':' + CAST(KOD_PC AS NVARCHAR(20)) FROM SEQUNCES_DEGISIKLIK WHERE TABLO='STOK_RENK' ORDER BY SEQUNCES, ISLEM", sube));
                // Only the last entry of the sync log is checked.
                Assert.Contains("STOK_RENK Tamamlandı.", m.lstEsZaman.Items.Cast<string>().Last());
            }
        }
    }
}
