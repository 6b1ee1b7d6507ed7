using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace ErpKurulumArac.Tests
{
    public class J0BaslangicTest
    {
        [Fact]
        public void NMain_ConfigDosyasindakiVeritabanlariniVeSunuculariListeler()
        {
            using (NMain m = Ortam.Ac())
            {
                Assert.Equal(new[] { "ERP12", "ERP12_MERKEZ" }, m.lstDatabase.Items.Cast<DatabaseInfo>().Select(d => d.DataCatalog));
                // İki veritabanı aynı sunucuda: sunucu bir kez listelenir.
                Assert.Equal(new[] { "127.0.0.1," + Ortam.Port }, m.lstServer.Items.Cast<string>());
                Assert.Same(m.lstDatabase.SelectedItem, DataLayer.AktifDB);
            }
        }
    }
}
