/*
 * Opens the main form through the shared test environment, selects the second saved connection and
 * checks that the connection fields, the active database and the POS settings all follow that
 * selection.
 */
using Xunit;

namespace ErpKurulumArac.Tests
{
    public class J1BaglantiListeTest
    {
        [Fact]
        public void NMain_SeciliBaglantininParcalariniVePosBaglantilariniGosterir()
        {
            using (NMain m = Ortam.Ac())
            {
                // Index 1 is the second entry. Its connection string is split into host (port
                // after a comma), catalog, user and password.
                m.lstDatabase.SelectedIndex = 1;
                Assert.Equal(new[] { "127.0.0.1," + Ortam.Port, "ERP12_MERKEZ", "sa", "erp" }, new[] { m.txHost.Text, m.txCatalog.Text, m.txUser.Text, m.txPassword.Text });
                // Assert.Same checks the reference itself, so the selected list item has to become
                // DataLayer.AktifDB, not a copy of it.
                Assert.Same(m.lstDatabase.SelectedItem, DataLayer.AktifDB);
                // POS config: local şube, server merkez, eş zamanlama EVET.
                Assert.Equal("Data Source=127.0.0.1," + Ortam.Port + ";Initial Catalog=ERP12;User ID=sa;Password=erp", m.txPosLocal.Text);
                Assert.Equal("ERP12_MERKEZ", m.ErpAyar.DBPcPosServer.DataCatalog);
                Assert.True(m.chkEszamanlama.Checked);
            }
        }
    }
}
