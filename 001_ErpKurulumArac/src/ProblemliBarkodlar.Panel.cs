using System.Data;
using System.Windows.Forms;

namespace ErpKurulumArac
{
    partial class ProblemliBarkodlar
    {
        /// <summary>
        /// Panel2 üzerine rapor seçimi ve export düğmesini, rapor konsolide paneliyle aynı biçimde kurar.
        /// </summary>
        void ExportObjeCreate(SplitContainer SContainer, DataTable TBL)
        {
            new RaporKonsolide() { DBI = DBI }.RaporExportObjeCreate(SContainer, TBL);
        }
    }
}
