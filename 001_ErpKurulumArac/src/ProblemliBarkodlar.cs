/*
 * Loads the report list from RAPOR_LISTE and hands it to ExportObjeCreate, with the database info
 * stored in the container's Tag.
 */
using System.Windows.Forms;

namespace ErpKurulumArac
{
    partial class ProblemliBarkodlar
    {

        public DatabaseInfo DBI { get; set; }
        public ProblemliBarkodlar()
        {
        }

        public void ExportPanel(ref SplitContainer SContainer)
        {
            System.Data.DataTable tbRaporList = new System.Data.DataTable();
            // The 1=0 join yields one all-null row per FIRMASABITLERI row. The ORDER BY sorts the
            // whole union, and SQL Server puts nulls first.
            DataLayer.TabloDoldur(ref tbRaporList,
                "SELECT R.* FROM FIRMASABITLERI F LEFT JOIN RAPOR_LISTE R ON 1=0 UNION ALL " +
                "SELECT * FROM RAPOR_LISTE  ORDER BY RAPOR_ADI",DBI);

            SContainer.Tag = DBI;
            ExportObjeCreate(SContainer, tbRaporList);
            
        }
    }
}
