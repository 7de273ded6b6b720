// Stand-in for iBATIS.NET's session: one open connection of a mapper, with its transaction.
using System.Data;
using IBatisNet.Common;

namespace IBatisNet.DataMapper
{
    public class SqlMapSession
    {
        public SqlMapSession(DataSource dataSource)
        {
            DataSource = dataSource;
            Connection = dataSource.DbProvider.CreateConnection();
            Connection.ConnectionString = dataSource.ConnectionString;
        }

        public DataSource DataSource { get; private set; }

        public IDbConnection Connection { get; private set; }

        public IDbTransaction Transaction { get; private set; }

        public void OpenConnection()
        {
            if (Connection.State != ConnectionState.Open)
                Connection.Open();
        }

        public void BeginTransaction()
        {
            OpenConnection();
            Transaction = Connection.BeginTransaction();
        }

        /// <summary>Commits or rolls back the transaction, then closes the connection.</summary>
        public void EndTransaction(bool commit)
        {
            if (commit)
                Transaction.Commit();
            else
                Transaction.Rollback();
            CloseConnection();
        }

        public void CloseConnection()
        {
            if (Transaction != null)
                Transaction.Dispose();
            Transaction = null;
            Connection.Close();
        }

        public IDbCommand CreateCommand(CommandType commandType)
        {
            IDbCommand command = Connection.CreateCommand();
            command.CommandType = commandType;
            command.Transaction = Transaction;
            return command;
        }

        public IDbDataParameter CreateDataParameter()
        {
            return Connection.CreateCommand().CreateParameter();
        }

        public IDbDataAdapter CreateDataAdapter(IDbCommand command)
        {
            IDbDataAdapter adapter = DataSource.DbProvider.CreateDataAdapter();
            adapter.SelectCommand = command;
            return adapter;
        }
    }
}
