/*
 * Shows the distinct values of one grid column as checkboxes and, when the button is clicked,
 * turns the checked ones into a filter expression. The expression is written to a status-strip
 * label that arrives through Tag: Name and Text get the column header, Tag gets the expression and
 * ToolTipText the checked values. With no box checked, nothing is written and the dialog stays
 * open.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;

namespace ErpKurulumArac.Arsiv
{
    public partial class NArsivFiltre : Form
    {
        public NArsivFiltre(DataGridViewColumn column, ref ToolStripStatusLabel tsl)
        {
            ColName = column.HeaderText;
            InitializeComponent();
            
            // The cast needs the grid's DataSource to be a DataView. Cells are read by column.Name
            // and compared as text, so a null cell shows up as an empty entry.
            var distinctValues = ((System.Data.DataView)column.DataGridView.DataSource).Table
                .AsEnumerable()
                .Select(x => x[column.Name].ToString())
                .Distinct()
                .ToList();

            ChkValues.Items.Clear();
            ChkValues.Items.AddRange(distinctValues.ToArray());

            Tag = tsl;
            label1.Text = column.HeaderText;
            // Holds the CLR type name, such as "Int32" or "String", which GetValue matches
            // against.
            ColType = column.ValueType.Name;
        }

        /// <summary>
        /// The header text, which the expression also uses as the column name.
        /// </summary>
        string ColName;
        string ColType;

        private void btKapat_Click(object sender, EventArgs e)
        {
            var tslFiltre = (ToolStripStatusLabel)Tag;
            if (ChkValues.CheckedIndices.Count > 0)
            {
                tslFiltre.Name = ColName;
                List<string> whereValues = new List<string>();
                foreach (var item in ChkValues.CheckedItems)
                {
                    whereValues.Add(GetValue(item));
                }

                if (ColType != "DateTime")
                {
                    // For a String column "Ad" with A and O'K checked, this gives Ad IN
                    // ('A','O''K').
                    tslFiltre.Tag = ColName + " IN (" + string.Join(",", whereValues.ToArray()) + ")";
                }
                else
                {
                    // Dates become joined equalities, such as C=#a# OR C=#b#.
                    tslFiltre.Tag = ColName + "=" + string.Join(" OR " + ColName + "=", whereValues.ToArray());
                }

                tslFiltre.ToolTipText = string.Join(",", whereValues.ToArray());
                tslFiltre.Text = ColName;
                Close();
            }
        }

        /// <summary>
        /// Turns one checked text back into a literal. Strings are quoted with quotes doubled,
        /// dates are wrapped in #, and floating types use invariant-culture numbers. An empty text
        /// becomes null for dates and numbers.
        /// </summary>
        private string GetValue(object item)
        {
            if (ColType == "String")
            {
                return "'" + item.ToString().Replace("'", "''") + "'";
            }
            // An empty date or number comes from a null cell, so it becomes the null literal, as
            // for Int below.
            if (ColType == "DateTime")
            {
                if (item.ToString() == "")
                    return "null";
                return "#" + DateTime.Parse(item.ToString()).ToString("yyyy-MM-dd HH:mm:ss") + "#";
            }
            if (ColType == "Decimal" || ColType == "Double" || ColType == "Single")
            {
                if (item.ToString() == "")
                    return "null";
                // Decimal, FLOAT and REAL values are written in the invariant culture, so 12,5 under tr-TR becomes 12.5.
                return decimal.Parse(item.ToString()).ToString(System.Globalization.CultureInfo.InvariantCulture);
            }
            if (ColType.StartsWith("Int"))
            {
                if (item.ToString() == "")
                {
                    return "null";
                }
            }
            // Other types, including non-empty Int values, pass through as plain text.
            return item.ToString();
        }
    }
}
