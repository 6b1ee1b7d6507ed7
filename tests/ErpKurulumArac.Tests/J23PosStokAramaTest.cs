/*
 * Uses two menu items to add, and then remove, a MIKTAR column in two POS stock search procedures.
 * Each procedure's stored definition is read back from the catalog views to count the column.
 */
using System.Text.RegularExpressions;
using Xunit;

namespace ErpKurulumArac.Tests
{
    public class J23PosStokAramaTest
    {
        /// <summary>
        /// Fetches the procedure body from sys.sql_modules by name and counts how often the literal
        /// text "AS MIKTAR" occurs in it.
        /// </summary>
        static int MiktarSayisi(string prosedur)
        {
            string tanim = DataLayer.SQLString("SELECT m.definition FROM sys.sql_modules m INNER JOIN sys.procedures p ON p.object_id=m.object_id WHERE p.name='" + prosedur + "'", "", Ortam.Db("J23"));
            return Regex.Matches(tanim, "AS MIKTAR").Count;
        }

        [Fact]
        public void StokAramaProsedurleri_MiktarSutunuEklenirVeKaldirilir()
        {
            using (NMain m = Ortam.Ac("J23"))
            using (var c = new Ortam.Cevaplayici())
            {
                Ortam.Menu(m, "mnuStokAramaMiktarli");
                // FROM tek boşlukla da geniş boşlukla da yazılmış olsa sütun bir kez eklenir.
                Assert.Equal(1, MiktarSayisi("POS_STOK_ARAMA_TXT_REST"));
                Assert.Equal(1, MiktarSayisi("POS_STOK_ARAMA_TXT_ARAMALI"));

                Ortam.Menu(m, "mnuStokAramaMiktarsiz");
                Assert.Equal(0, MiktarSayisi("POS_STOK_ARAMA_TXT_REST"));
                Assert.Equal(0, MiktarSayisi("POS_STOK_ARAMA_TXT_ARAMALI"));
                // The second message collected by the Cevaplayici must contain Tamam.
                Assert.Contains("Tamam", c.Gorulen[1]);
            }
        }
    }
}
