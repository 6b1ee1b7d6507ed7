/*
 * Holds one connection's parts and keeps them in step with a SQL Server connection string. Setting
 * ConnectionString parses it and overwrites Host, DataCatalog, UserId and Password. Changing those
 * parts later leaves the string as it was until ConnectionStringCreate or ConnectionStringCreate2
 * rebuilds it.
 */
using System.Data.SqlClient;

namespace ErpKurulumArac
{
    /// <summary>
    /// Bir bağlantının parçaları: ConnectionString okunurken ayrılır, ConnectionStringCreate ile
    /// yeniden kurulur. Listelerde Text ile görünür.
    /// </summary>
    public class DatabaseInfo
    {
        string connectionString = string.Empty;
        public string Text { get; set; }
        public int Type { get; set; }
        public string Host { get; set; }
        public string DataCatalog { get; set; }
        public string UserId { get; set; }
        public string Password { get; set; }
        public long ErpUserId { get; set; }
        public long ErpKodPc { get; set; }

        public string ConnectionString
        {
            get { return connectionString; }
            set
            {
                // Null is stored as an empty string; a string the builder cannot parse throws here
                // after the field has already been set.
                connectionString = value ?? string.Empty;
                SqlConnectionStringBuilder sb = new SqlConnectionStringBuilder(connectionString);
                Host = sb.DataSource;
                DataCatalog = sb.InitialCatalog;
                UserId = sb.UserID;
                Password = sb.Password;
            }
        }

        /// <summary>
        /// Parçaları bağlantı dizgisine yazar; dizgideki diğer ayarlar kalır.
        /// </summary>
        public void ConnectionStringCreate()
        {
            // Starting from the current string keeps settings the parts do not cover, such as
            // Integrated Security.
            connectionString = Build(new SqlConnectionStringBuilder(connectionString));
        }

        /// <summary>
        /// Yalnız sunucu, veritabanı, kullanıcı ve parola ile yeni bir dizgi kurar.
        /// </summary>
        public void ConnectionStringCreate2()
        {
            // Any other settings from the old string are dropped.
            connectionString = Build(new SqlConnectionStringBuilder());
        }

        string Build(SqlConnectionStringBuilder sb)
        {
            sb.DataSource = Host ?? "";
            sb.InitialCatalog = DataCatalog ?? "";
            // An empty user or password leaves what the builder already holds, so with
            // ConnectionStringCreate clearing UserId leaves the old user in the string.
            if (!string.IsNullOrEmpty(UserId)) sb.UserID = UserId;
            if (!string.IsNullOrEmpty(Password)) sb.Password = Password;
            return sb.ConnectionString;
        }

        public override string ToString()
        {
            return Text;
        }
    }

    public class DataServer
    {
        public string ServerName { get; set; }
    }
}
