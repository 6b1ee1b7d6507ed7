/*
 * Runs seven maintenance menu items in turn against the J21 database and, after each one, reads
 * values back through Deger to confirm its effect. A single Cevaplayici stays active for the whole
 * run, so message boxes are answered and their texts are collected in Gorulen.
 */
using Xunit;

namespace ErpKurulumArac.Tests
{
    public class J21EkIslemlerTest
    {
        /// <summary>
        /// Returns the first value of the query from the J21 database, with null as the fallback
        /// passed in.
        /// </summary>
        static string Deger(string sql)
        {
            return DataLayer.SQLString(sql, null, Ortam.Db("J21"));
        }

        [Fact]
        public void BakimMenusu_YediIsSeciliVeritabanindaCalisir()
        {
            using (NMain m = Ortam.Ac("J21"))
            using (var c = new Ortam.Cevaplayici())
            {
                Ortam.Menu(m, "mnuSigaraVergi");
                Assert.Equal("27183985", Deger("SELECT VERGI_MUAFIYET_KODU FROM STOK WHERE ID=103"));
                // Stock 101 must stay without an exemption code, so the job changes only some
                // stocks.
                Assert.Null(Deger("SELECT VERGI_MUAFIYET_KODU FROM STOK WHERE ID=101"));

                // The expected koli barcode ends in an EAN-13 check digit. For 869000000003 the
                // odd positions sum to 17 and the even positions to 9, and 17 + 3 × 9 = 44, which
                // gives 6.
                Ortam.Menu(m, "mnuBarkodUret");
                // Koli birimi barkodsuzdu: 869000000002'nin ardılı, kontrol hanesiyle.
                Assert.Equal("8690000000036", Deger("SELECT BARKOD FROM STOK_BARKOD WHERE STOK_STOK_BIRIM=505"));
                // Koli'nin iç barkodu stoğun 1'lik biriminin barkodudur.
                Assert.Equal("8690000000020", Deger("SELECT IC_BARKOD FROM STOK_BARKOD WHERE STOK_STOK_BIRIM=505"));
                // The job's completion message must be among the texts collected by the
                // Cevaplayici.
                Assert.Contains(c.Gorulen, g => g.Contains("Barkod Üretildi"));

                Ortam.Menu(m, "mnuAracSatis");
                // Counts STOK columns whose names start with KT after the vehicle sales job; 16
                // are expected.
                Assert.Equal("16", Deger("SELECT COUNT(*) FROM sys.columns WHERE object_id=OBJECT_ID('STOK') AND name LIKE 'KT%'"));

                Ortam.Menu(m, "mnuCariPerakende");
                // Accounts 200 and 100 receive different card numbers, ending in 6 and 5.
                Assert.Equal("9897000000000006", Deger("SELECT KARTNO FROM CARI_PERAKENDE WHERE CARI=200"));
                Assert.Equal("9897000000000005", Deger("SELECT KARTNO FROM CARI_PERAKENDE WHERE CARI=100"));

                Ortam.Menu(m, "mnuTarimBarkod");
                Assert.Equal("8690000000456", Deger("SELECT BARKOD FROM STOK_BARKOD WHERE ID=604"));

                Ortam.Menu(m, "mnuIlIlce");
                Assert.Equal("İSTANBUL", Deger("SELECT AD FROM ILILCE WHERE ID=34"));
                Assert.Equal("ANKARA (ESKİ AD)", Deger("SELECT AD FROM ILILCE WHERE ID=6"));

                Ortam.Menu(m, "mnuUlke");
                Assert.Equal("Fransa", Deger("SELECT AD FROM ULKE WHERE ID=27194294"));
                Assert.Equal("TÜRKİYE", Deger("SELECT AD FROM ULKE WHERE ID=110392"));
            }
        }
    }
}
