/*
 * Describes one table for a transfer: its name, its order, an optional filter string, its counts
 * and status, and whether it starts selected.
 */
using System;
using System.Linq;

namespace ErpKurulumArac.EZ
{
    public class TransferTable
    {
        public int Id { get; set; }
        public string TableName { get; set; }
        public Int64 RowCount { get; set; }
        public string Status { get; set; }
        public Int64 Transfer { get; set; }
        public bool Select { get; set; }
        public string WhereStr { get; set; }
        public TransferTable() { }
        public TransferTable(string tableName, int sira, string whereStr = "")
        {
            TableName = tableName;
            WhereStr = whereStr;
            Id = sira;
            // The five listed names start unselected and every other name starts selected, using
            // exact, case-sensitive matching.
            Select = !new string[] { "EFATURA_KULLANICI_LISTESI", "FINANS", "FINANS_DETAY", "FIS", "RESIM" }.Contains(tableName);
        }
    }
}
