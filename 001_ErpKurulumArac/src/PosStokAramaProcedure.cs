/*
 * Adds or removes a MIKTAR column, computed by dbo.LOKASYON_STOK, in a fixed set of POS stock
 * search procedures by rewriting their stored definitions. SetMiktarli and SetMiktarsiz expand the
 * five base names into nine procedures: REST as it stands, the others with _ARAMALI and _ARAMASIZ.
 * ChangeProcedure reads each definition through PosDBI, edits the text and runs it as an ALTER.
 * PosDBI must be set before either method is called.
 */
using System;
using System.Linq;

namespace ErpKurulumArac
{
    public class PosStokAramaProcedure
    {

        public DatabaseInfo PosDBI { get; set; }

        string[] procedures = { "POS_STOK_ARAMA_TXT_REST"
                            ,"POS_STOK_ARAMA_TXT"
                            ,"POS_STOK_ARAMA_TXT_RENK_BEDEN"
                            ,"POS_STOK_ARAMA_TXT_ALIS_FIYATSIZ_RENK_BEDEN"
                            ,"POS_STOK_ARAMA_TXT_ALIS_FIYATSIZ"};

        public PosStokAramaProcedure()
        {

        }

        public bool SetMiktarli()
        {
            foreach (var item in procedures)
            {
                if (item == "POS_STOK_ARAMA_TXT_REST")
                    ChangeProcedure(item, true);
                else
                {
                    ChangeProcedure(item + "_ARAMALI", true);
                    ChangeProcedure(item + "_ARAMASIZ", true);
                }
            }


            // Returns true whatever happened to each procedure.
            return true;
        }

        void ChangeProcedure(string pName, bool Miktarli)
        {
            string miktarSatiri = " ,dbo.LOKASYON_STOK(@LOKASYON,dbo.STOK.ID) AS MIKTAR \r\n";
            string miktarKolonu = " ,dbo.LOKASYON_STOK(@LOKASYON,dbo.STOK.ID) AS MIKTAR ";


            string Sql = DataLayer.SQLString("select m.definition from sys.all_sql_modules m inner join sys.procedures p on p.object_id=m.object_id where p.name='" + pName + "'", "", PosDBI);

            // When the lookup yields an empty string, the procedure is left alone.
            if (Sql == "")
            {
                return;
            }

            if (Miktarli == false)
            {
                // The stored CREATE PROCEDURE becomes an ALTER. The column is removed in both its
                // line-ending and its inline form.
                DataLayer.SQLCalistir(DataLayer.ProcedureAlter(Sql).Replace(miktarSatiri, "").Replace(miktarKolonu, ""),PosDBI, 30);
            }
            else
            {
                // The column is removed first, so repeated calls never add it twice. It is then
                // put before every FROM dbo.STOK, in each of three spacings. The widest spacing is
                // rewritten to two spaces.
                DataLayer.SQLCalistir(DataLayer.ProcedureAlter(Sql).Replace(miktarSatiri, "").Replace(miktarKolonu, "")
                    .Replace("FROM dbo.STOK",miktarSatiri + "FROM dbo.STOK")
                    .Replace("FROM  dbo.STOK", miktarSatiri + "FROM  dbo.STOK")
                    .Replace("FROM            dbo.STOK", miktarSatiri + "FROM  dbo.STOK")

                    ,PosDBI, 30);
            }
        }

        public bool SetMiktarsiz()
        {
            foreach (var item in procedures)
            {
                if (item == "POS_STOK_ARAMA_TXT_REST")
                    ChangeProcedure(item, false);
                else
                {
                    ChangeProcedure(item + "_ARAMALI", false);
                    ChangeProcedure(item + "_ARAMASIZ", false);
                }
            }

            return true;           

        }

    }

}
