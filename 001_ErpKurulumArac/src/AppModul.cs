using System.Linq;
using System.Windows.Forms;

namespace ErpKurulumArac
{
    /// <summary>
    /// Panellerin ortak yardımcıları; nesneBul Utility.nesneBul ile aynıdır.
    /// </summary>
    public static class AppModul
    {
        /// <summary>Resim panelinde gösterilen satırın sırası</summary>
        public static int resimSatirIndex;

        public static Control nesneBul(Control Parent, string Name)
        {
            return Utility.nesneBul(Parent, Name);
        }

        /// <summary>Panelin kontrollerini serbest bırakıp panelden kaldırır.</summary>
        public static void PanelBosalt(Control panel)
        {
            foreach (Control c in panel.Controls.Cast<Control>().ToList())
                c.Dispose();
            panel.Controls.Clear();
        }
    }
}
