/*
 * Runs SQL text against a SQLite database and returns the outcome as a result object instead of
 * throwing. mobilSorgu holds a named command, and its Run skips a blank command. Otherwise Run
 * hands the text to DLSqlLite.GetTable, which opens its own connection and fills a DataTable. The
 * dbResponse it returns carries a success flag, the table or the caught exception.
 */
using System.Data;
using System.Data.SQLite;

namespace ErpKurulumArac.Diger
{
    internal class MobilData
    {
        public string dbFileName { get; set; }


    }
    internal class mobilSorgu
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string CommandText { get; set; }

        /// <summary>
        /// List controls show the query by its Name.
        /// </summary>
        public override string ToString()
        {
            return this.Name;
        }

        public DataTable table { get; set; }
        public mobilSorgu()
        {
        }

        public mobilSorgu(string name, string commandText)
        {
            Name = name;
            CommandText = commandText;
        }


        public mobilException Run(string sqliteConnectionString )
        {
            // A command of only whitespace returns result false, with both the exception and the
            // object left null.
            if (CommandText.Trim().Length == 0)
            {
                return new mobilException() { result = false, resultException = null, resultObje = null };
            }
            // Here result is true for any non-blank command, even when the query fails. Whether
            // the query succeeded is in the dbResponse stored as resultObje.
            return new mobilException()
            {
                result = true,
                resultObje = ErpKurulumArac.Data.DLSqlLite.GetTable(
                    CommandText, sqliteConnectionString),
                resultException = null
            };

        }
    }
    internal class mobilException
    {
        public bool result { get; set; }
        public System.Exception resultException { get; set; }
        public object resultObje { get; set; }

    }
}

namespace ErpKurulumArac.Data
{
    public static class DLSqlLite
    {
        public static dbResponse GetTable(string commandText, string sqliteConnectionString)
        {
            DataTable table = new DataTable();
            try
            {
                // The using blocks dispose the connection and command on both the return path and
                // the exception path.
                using (SQLiteConnection cn = new SQLiteConnection(sqliteConnectionString))
                {
                    cn.Open();
                    using (SQLiteCommand cmd = new SQLiteCommand(commandText, cn))
                    {
                        // On success the filled table is returned with result true. An exception
                        // from opening, from the SQL text or from filling is caught below and
                        // returned with result false and no table.
                        SQLiteDataAdapter da = new SQLiteDataAdapter(cmd);
                        da.Fill(table);
                        return new dbResponse() { result = true, resultObje = table, resultException = null };
                    }
                }
            }
            catch (System.Exception exc)
            {
                return new dbResponse() { result = false, resultException = exc, resultObje = null };
            }
        }
    }

    public class dbResponse
    {
        public bool result { get; set; }
        public object resultObje { get; set; }
        public System.Exception resultException { get; set; }
    }
}
