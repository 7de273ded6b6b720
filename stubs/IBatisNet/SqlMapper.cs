// Stand-in for iBATIS.NET's mapper: runs the mapped statements of its maps on its data source.
using System;
using System.Collections.Generic;
using System.Data;
using IBatisNet.Common;
using IBatisNet.DataMapper.MappedStatements;
using IBatisNet.DataMapper.Scope;
using IBatisNet.DataMapper.SessionStore;

namespace IBatisNet.DataMapper
{
    public interface ISqlMapper
    {
        string Id { get; }
        DataSource DataSource { get; }
        AbstractSessionStore SessionStore { get; set; }
        SqlMapSession LocalSession { get; }
        bool IsSessionStarted { get; }
        SqlMapSession OpenConnection();
        void CloseConnection();
        SqlMapSession BeginTransaction();
        void CommitTransaction();
        void RollBackTransaction();
        object Insert(string statementName, object parameterObject);
        int Update(string statementName, object parameterObject);
        int Delete(string statementName, object parameterObject);
        T QueryForObject<T>(string statementName, object parameterObject);
        object QueryForObject(string statementName, object parameterObject);
        IList<T> QueryForList<T>(string statementName, object parameterObject);
        IList<T> QueryForList<T>(string statementName, object parameterObject, int skipResults, int maxResults);
        IMappedStatement GetMappedStatement(string id);
    }

    public class SqlMapper : ISqlMapper
    {
        private readonly Dictionary<string, IMappedStatement> _statements;

        public SqlMapper(DataSource dataSource, Dictionary<string, IMappedStatement> statements)
        {
            Id = Guid.NewGuid().ToString();
            DataSource = dataSource;
            _statements = statements;
            // Always a HybridWebThreadSessionStore here; iBATIS.NET picks a WebSessionStore inside
            // an HTTP request and a CallContextSessionStore outside one.
            SessionStore = new HybridWebThreadSessionStore(Id);
        }

        public string Id { get; private set; }

        public DataSource DataSource { get; private set; }

        public AbstractSessionStore SessionStore { get; set; }

        public SqlMapSession LocalSession
        {
            get { return SessionStore.LocalSession; }
        }

        public bool IsSessionStarted
        {
            get { return LocalSession != null; }
        }

        public SqlMapSession OpenConnection()
        {
            SqlMapSession session = new SqlMapSession(DataSource);
            session.OpenConnection();
            SessionStore.Store(session);
            return session;
        }

        public void CloseConnection()
        {
            // With no started session this throws NullReferenceException; iBATIS.NET throws a
            // DataMapperException telling the caller to call OpenConnection first.
            LocalSession.CloseConnection();
            SessionStore.Dispose();
        }

        public SqlMapSession BeginTransaction()
        {
            // An already started session is reused here; iBATIS.NET throws instead when a session
            // is already started.
            SqlMapSession session = LocalSession ?? OpenConnection();
            session.BeginTransaction();
            return session;
        }

        public void CommitTransaction()
        {
            LocalSession.EndTransaction(true);
            SessionStore.Dispose();
        }

        public void RollBackTransaction()
        {
            LocalSession.EndTransaction(false);
            SessionStore.Dispose();
        }

        public IMappedStatement GetMappedStatement(string id)
        {
            IMappedStatement statement;
            if (!_statements.TryGetValue(id, out statement))
                throw new KeyNotFoundException("This SQL map does not contain a mapped statement named " + id + ".");
            return statement;
        }

        public object Insert(string statementName, object parameterObject)
        {
            Execute(statementName, parameterObject, command => command.ExecuteNonQuery());
            // Always null here, as this stub reads no selectKey; iBATIS.NET returns the selectKey
            // value when the insert statement has one.
            return null;
        }

        public int Update(string statementName, object parameterObject)
        {
            return Execute(statementName, parameterObject, command => command.ExecuteNonQuery());
        }

        public int Delete(string statementName, object parameterObject)
        {
            return Execute(statementName, parameterObject, command => command.ExecuteNonQuery());
        }

        public T QueryForObject<T>(string statementName, object parameterObject)
        {
            IList<T> list = QueryForList<T>(statementName, parameterObject, 0, 1);
            return list.Count > 0 ? list[0] : default(T);
        }

        public object QueryForObject(string statementName, object parameterObject)
        {
            return QueryForObject<object>(statementName, parameterObject);
        }

        public IList<T> QueryForList<T>(string statementName, object parameterObject)
        {
            return QueryForList<T>(statementName, parameterObject, 0, -1);
        }

        /// <summary>Skips skipResults rows, then keeps at most maxResults rows (-1: all).</summary>
        public IList<T> QueryForList<T>(string statementName, object parameterObject, int skipResults, int maxResults)
        {
            Type resultClass = GetMappedStatement(statementName).Statement.ResultClass ?? typeof(T);
            return Execute(statementName, parameterObject, command =>
            {
                List<T> list = new List<T>();
                using (IDataReader reader = command.ExecuteReader())
                {
                    for (int i = 0; i < skipResults && reader.Read(); i++) { }
                    while ((maxResults < 0 || list.Count < maxResults) && reader.Read())
                        list.Add((T)ResultMapper.Map(reader, resultClass));
                }
                return list;
            });
        }

        /// <summary>Runs on the started session, else on a session opened and closed for this call.</summary>
        private TResult Execute<TResult>(string statementName, object parameterObject, Func<IDbCommand, TResult> run)
        {
            IMappedStatement mappedStatement = GetMappedStatement(statementName);
            bool ownSession = !IsSessionStarted;
            SqlMapSession session = ownSession ? OpenConnection() : LocalSession;
            try
            {
                session.OpenConnection();
                RequestScope scope = mappedStatement.Statement.Sql.GetRequestScope(mappedStatement, parameterObject, session);
                mappedStatement.PreparedCommand.Create(scope, session, mappedStatement.Statement, parameterObject);
                log4net.ILog log = Common.Logging.LogManager.GetLogger(typeof(SqlMapper));
                if (log != null)
                    log.Debug(statementName + ": " + scope.IDbCommand.CommandText);
                return run(scope.IDbCommand);
            }
            finally
            {
                if (ownSession)
                    CloseConnection();
            }
        }
    }
}
