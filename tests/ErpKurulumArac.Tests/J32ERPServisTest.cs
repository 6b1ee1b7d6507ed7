/*
 * Runs every Windows service menu item on a platform without service control. Each must end in
 * exactly one message containing the not-implemented text. The main form must stay open
 * afterwards, and the plugins grid must still load, showing that a failure in one action does not
 * stop the program.
 */
using System.Linq;
using Xunit;

namespace ErpKurulumArac.Tests
{
    public class J32ERPServisTest
    {
        [Fact]
        public void WindowsServisiOlmayincaHerIsMesajlaBiterProgramCalismayaDevamEder()
        {
            using (NMain m = Ortam.Ac())
            {
                // Mono'da ServiceController.GetServices desteklenmez: ERPServis kurulamaz, hata gösterilir.
                foreach (string mnu in new[] { "mnuServisDurum", "mnuServisKur", "mnuServisKaldir", "mnuServisBaslat", "mnuServisDurdur" })
                    using (var c = new Ortam.Cevaplayici(Ortam.Tamam))
                    {
                        Ortam.Menu(m, mnu);
                        Assert.Contains("not implemented", c.Gorulen.Single());
                    }
                Assert.False(m.IsDisposed);
                Ortam.Menu(m, "mnuEklentiler");
                Assert.NotNull(Ortam.Bul(m, "grdEklenti"));
            }
        }
    }
}
