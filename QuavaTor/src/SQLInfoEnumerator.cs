using System.Collections.Generic;
using System.Data;
using System.Data.Sql;

namespace QuavaTor
{
    /// <summary>
    /// The SQL Server instances the network announces (SQL Server Browser), for the server list of
    /// WndConnection.
    /// </summary>
    public class SQLInfoEnumerator
    {
        /// <summary>
        /// "server" for a default instance, "server\instance" for a named one.
        /// </summary>
        public IEnumerable<string> EnumerateSQLServersDatabases()
        {
            List<string> servers = new List<string>();
            DataTable sources = SqlDataSourceEnumerator.Instance.GetDataSources();
            foreach (DataRow row in sources.Rows)
            {
                string server = row["ServerName"].ToString();
                string instance = row["InstanceName"].ToString();
                servers.Add(string.IsNullOrEmpty(instance) ? server : server + "\\" + instance);
            }
            return servers;
        }
    }
}
