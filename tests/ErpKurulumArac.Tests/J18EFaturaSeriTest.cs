/*
 * Binds this computer to PC_AD row 1 in ERP12 by writing its PcKod there. The test then advances
 * EFS three times, drops EAS locally and restarts merkez's EAS at 7. Finally it runs
 * mnuEFaturaSeri, and two OK answers cover the confirmation and result dialogs.
 */
using System.Data.SqlClient;
using Xunit;

namespace ErpKurulumArac.Tests
{
    public class J18EFaturaSeriTest
    {
        [Fact]
        public void BuPcninSerileriMerkezdeKaldigiYerdenDevamEder()
        {
            using (NMain m = Ortam.Ac())
            using (var c = new Ortam.Cevaplayici(Ortam.Tamam, Ortam.Tamam))
            {
                DatabaseInfo sube = Ortam.Db("ERP12"), merkez = Ortam.Db("ERP12_MERKEZ");
                // Bu bilgisayar şubedeki KASA 1 (seriler EFS, EAS); EFS'den 3 e-fatura kesilmiş.
                Assert.True(DataLayer.SQLCalistir("UPDATE PC_AD SET KOD=@KOD WHERE ID=1", new SqlParameter("@KOD", new PcControl().PcKod()), sube, 30));
                // After three reads the local EFS has issued 1 to 3, so the value carried to
                // merkez is 4.
                for (int i = 0; i < 3; i++)
                    DataLayer.SQLInt64("SELECT NEXT VALUE FOR EFS", 0, sube);
                // EAS'ın bu bilgisayarda sırası yok: merkezdeki EAS (7'de) olduğu gibi kalır.
                Assert.True(DataLayer.SQLCalistir("DROP SEQUENCE EAS", sube));
                Assert.True(DataLayer.SQLCalistir("ALTER SEQUENCE EAS RESTART WITH 7", merkez));
                Ortam.Menu(m, "mnuEFaturaSeri");
                Assert.Contains("Merkez Bilgisayara gönderilsin mi?", c.Gorulen[0]);
                Assert.Contains("EFS (4) > Tamam", c.Gorulen[1]);
                // Merkez now continues EFS from 4.
                Assert.Equal(4, DataLayer.SQLInt64("SELECT NEXT VALUE FOR EFS", 0, merkez));
                Assert.DoesNotContain("EAS", c.Gorulen[1]);
                // EAS in merkez still starts from 7, because the local sequence was dropped.
                Assert.Equal(7, DataLayer.SQLInt64("SELECT NEXT VALUE FOR EAS", 0, merkez));
            }
        }
    }
}
