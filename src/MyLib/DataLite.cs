/*
 * Runs one SQL query on its own short-lived ADO.NET connection, separate from the iBATIS mapper,
 * and returns the rows as a DataTable. The provider is looked up through DbProviderFactories by
 * invariant name, with SqlClient when none is given.
 */
using System.Data.Common;
using System.Data;
namespace MyLib
{
    class DataLite
    {
        private string _connectionString;
        private string _providerName;
        public DataLite(string connectionString, string providerName)
        {
            _connectionString = connectionString;
            _providerName = providerName;
        }

        public DataTable ExecuteDataTable(string sql)
        {
            DataTable dataTable = new DataTable();
            string providerName = _providerName;
            if (string.IsNullOrEmpty(providerName))
            {
                providerName = "System.Data.SqlClient";
            }
            // GetFactory throws when the invariant name is not registered.
            DbProviderFactory dbProviderFactory = DbProviderFactories.GetFactory(providerName);
            DbConnection dbConnection = dbProviderFactory.CreateConnection();
            dbConnection.ConnectionString = _connectionString;
            try
            {
                DbCommand dbCommand = dbConnection.CreateCommand();
                dbCommand.CommandText = sql;
                DbDataAdapter dbDataAdapter = dbProviderFactory.CreateDataAdapter();
                dbDataAdapter.SelectCommand = dbCommand;
                // The connection is not opened here; DbDataAdapter.Fill opens a closed connection
                // itself and closes it again afterwards.
                dbDataAdapter.Fill(dataTable);
            }
            catch
            {
                throw;
            }
            finally
            {
                // Closes the connection if it is still open, whatever Fill did; the catch only
                // rethrows the original exception.
                if (dbConnection.State != ConnectionState.Closed)
                {
                    dbConnection.Close();
                }
            }
            return dataTable;
        }
    }
}
