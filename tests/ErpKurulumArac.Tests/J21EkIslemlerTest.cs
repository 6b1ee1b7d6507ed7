using Xunit;

namespace ErpKurulumArac.Tests
{
    public class J21EkIslemlerTest
    {
        static string Deger(string sql, string db)
        {
            return DataLayer.SQLString(sql, null, Ortam.Db(db));
        }

        [Fact]
        public void BakimMenusu_YediIsSeciliVeritabanindaCalisir()
        {
            using (NMain m = Ortam.Ac("J21"))
            using (var c = new Ortam.Cevaplayici())
            {
                Ortam.Menu(m, "mnuSigaraVergi");
                Assert.Equal("27183985", Deger("SELECT VERGI_MUAFIYET_KODU FROM STOK WHERE ID=103", "J21"));
                Assert.Null(Deger("SELECT VERGI_MUAFIYET_KODU FROM STOK WHERE ID=101", "J21"));

                Ortam.Menu(m, "mnuBarkodUret");
                Assert.Equal("8690000000036", Deger("SELECT BARKOD FROM STOK_BARKOD WHERE STOK_STOK_BIRIM=505", "J21"));

                Ortam.Menu(m, "mnuAracSatis");
                Assert.Equal("0", Deger("SELECT COUNT(KT_SASE_NO) FROM STOK", "J21"));

                Ortam.Menu(m, "mnuCariPerakende");
                Assert.Equal("9897000000000006", Deger("SELECT KARTNO FROM CARI_PERAKENDE WHERE CARI=200", "J21"));

                Ortam.Menu(m, "mnuTarimBarkod");
                Assert.Equal("8690000000456", Deger("SELECT BARKOD FROM STOK_BARKOD WHERE ID=604", "J21"));

                Ortam.Menu(m, "mnuIlIlce");
                Assert.Equal("İSTANBUL", Deger("SELECT AD FROM ILILCE WHERE ID=34", "J21"));
                Assert.Equal("ANKARA (ESKİ AD)", Deger("SELECT AD FROM ILILCE WHERE ID=6", "J21"));

                Ortam.Menu(m, "mnuUlke");
                Assert.Equal("Fransa", Deger("SELECT AD FROM ULKE WHERE ID=27194294", "J21"));
                Assert.Equal("TÜRKİYE", Deger("SELECT AD FROM ULKE WHERE ID=110392", "J21"));
            }
        }
    }
}
