using System.Configuration;
using System.Data;
using MySql.Data.MySqlClient;

namespace POSMySQL.POSControl
{
    /// <summary>
    /// Database utility of the POS: connection and queries on MySQL.
    /// </summary>
    public class CDBUtil
    {
        /// <summary>
        /// Opens a connection with the "POS" connection string of the configuration.
        /// </summary>
        public MySqlConnection EstablishConnection()
        {
            // The caller owns the returned open connection and must close it.
            MySqlConnection objCon = new MySqlConnection(ConfigurationManager.ConnectionStrings["POS"].ConnectionString);
            objCon.Open();
            return objCon;
        }

        /// <summary>
        /// Returns the rows of the query.
        /// </summary>
        public DataTable List(string sql, MySqlConnection objCon)
        {
            DataTable dtb = new DataTable();
            // Load reads every row before the reader is disposed, so the table stays usable after
            // the connection closes.
            using (MySqlDataReader reader = new MySqlCommand(sql, objCon).ExecuteReader())
            {
                dtb.Load(reader);
            }
            return dtb;
        }
    }
}
