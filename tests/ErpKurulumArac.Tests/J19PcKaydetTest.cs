/*
 * Runs mnuPcKaydet twice on the J19PC database. The first run must add exactly one PC_AD row with
 * this machine's code and name, registered in SEQUNCES. After the name is changed to 'ESKI', the
 * second run must restore it and log an update. The change log then holds ISLEM 1 and 2.
 */
using System.Data;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace ErpKurulumArac.Tests
{
    public class J19PcKaydetTest
    {
        [Fact]
        public void BuPcKoduylaKaydedilirAdiDegisinceGuncellenir()
        {
            using (NMain m = Ortam.Ac("J19PC"))
            using (var c = new Ortam.Cevaplayici())
            {
                DatabaseInfo db = Ortam.Db("J19PC");
                Ortam.Menu(m, "mnuPcKaydet");
                Assert.Contains("PC Kaydedildi", c.Gorulen[0]);
                DataTable pc = new DataTable();
                DataLayer.TabloDoldur(ref pc, "SELECT ID, AD, KOD FROM PC_AD", db);
                // Single fails if this machine's code is missing or appears more than once.
                DataRow r = pc.Rows.Cast<DataRow>().Single(x => (string)x["KOD"] == new PcControl().PcKod());
                Assert.Equal(SystemInformation.ComputerName, r["AD"]);
                long id = (long)r["ID"];
                Assert.Equal("PC_AD", DataLayer.SQLString("SELECT TABLO FROM SEQUNCES WHERE ID=" + id, "", db));
                // Bilgisayarın adı değişmişse yalnız adı güncellenir (ISLEM 2).
                DataLayer.SQLCalistir("UPDATE PC_AD SET AD='ESKI' WHERE ID=" + id, db);
                Ortam.Menu(m, "mnuPcKaydet");
                Assert.Equal(SystemInformation.ComputerName, DataLayer.SQLString("SELECT AD FROM PC_AD WHERE ID=" + id, "", db));
                Assert.Equal(new[] { "1", "2" }, DataLayer.stringList("SELECT ISLEM FROM SEQUNCES_DEGISIKLIK WHERE TABLO='PC_AD' AND SEQUNCES=" + id + " ORDER BY ISLEM", db));
            }
        }
    }
}
