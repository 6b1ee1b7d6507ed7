/*
 * Holds a field's name, SQL Server column type, length and decimal length (the constructor leaves
 * the last two at zero); Tutar with Decimal prints as "Tutar [Decimal]".
 */
using System.Data;

namespace ErpKurulumArac
{
    public class KtAlanTip
    {
        public string Name { get; set; }

        public SqlDbType SqlType { get; set; }
        public int Length { get; set; }
        public int DecLength { get; set; }

        public KtAlanTip(string name, SqlDbType sqlType)
        {
            Name = name;
            SqlType = sqlType;
        }
        public override string ToString()
        {
            return Name + " [" + SqlType.ToString() + "]";
        }

    }
}
