/*
 * Installs the kitchen printer procedures with two menu items. After each install it runs
 * POS_MUTFAK_YAZICILAR for temporary POS record 1 and checks which printer numbers come back.
 */
using System.Data;
using System.Linq;
using Xunit;

namespace ErpKurulumArac.Tests
{
    public class J22MutfakYaziciTest
    {
        /// <summary>
        /// Takes the first column of every returned row and joins the values after sorting them as
        /// strings, so the comparison does not depend on row order.
        /// </summary>
        static string Yazicilar()
        {
            DataTable t = new DataTable();
            DataLayer.TabloDoldur(ref t, "EXEC POS_MUTFAK_YAZICILAR 1", Ortam.Db("J22"));
            return string.Join(",", t.Rows.Cast<DataRow>().Select(r => r[0].ToString()).OrderBy(x => x));
        }

        [Fact]
        public void MutfakYaziciProsedurleri_TumVeYaziciliStoklarIcinKurulur()
        {
            using (NMain m = Ortam.Ac("J22"))
            {
                // Mutfağa gönderilmiş (YAZILDI) satırın yazıcısı 8 yeniden dönmez.
                Assert.True(DataLayer.SQLCalistir("INSERT INTO POS_GECICI_DETAY (ID, POS_GECICI, STOK, YAZICI, YAZICI_2, YAZICI_3, YAZILDI, MARS) VALUES (703, 1, 103, 8, 0, 0, 1, 0)", Ortam.Db("J22")));
                // İlk kurulumda DROP hata verir, CREATE yine çalışır.
                Ortam.Menu(m, "mnuYaziciTum");
                // After the full install, eight procedures whose names start with
                // POS_MUTFAK_YAZICILAR must exist.
                Assert.Equal(8, DataLayer.SQLInt32("SELECT COUNT(*) FROM sys.procedures WHERE name LIKE 'POS_MUTFAK_YAZICILAR%'", -1, Ortam.Db("J22")));
                // Printer 8 belongs only to the line already marked YAZILDI, so it is missing from
                // 4,5,7,9.
                Assert.Equal("4,5,7,9", Yazicilar());

                Ortam.Menu(m, "mnuYaziciYazicili");
                // The printer-only variant narrows the same call to 4 and 5.
                Assert.Equal("4,5", Yazicilar());
            }
        }
    }
}
