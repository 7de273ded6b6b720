/*
 * Data access layer that combines the SqlHelper base with an iBATIS.NET mapper. Each instance
 * resolves a connection string and provider, then reuses an ISqlMapper cached in a static table
 * keyed by the trimmed connection string and gives it a session store for the current web request
 * or thread. The mapped-statement methods go through that mapper, log any failure and rethrow it
 * as AppException with an ELIBA code. The Execute methods run SQL through SqlHelper and build
 * objects per row with ReflectUtil. The Save methods turn IMappingEntity sources into inserts or
 * updates on a destination table.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data.Common;
using System.Data;
using System.Configuration;
using System.Collections;
using System.IO;
using MyLib.Data;
using System.Web;


namespace MyLib
{
    public class DataAccess : MyLib.Data.SqlHelper
    {
        /// <summary>
        /// Mappers shared by every instance in the process, keyed by the trimmed connection string.
        /// Additions are made under SyncRoot.
        /// </summary>
        private static Hashtable _table = new Hashtable();
        private string _key;
        /// <summary>
        /// Each call creates a new instance; only the mapper behind it is shared.
        /// </summary>
        public static DataAccess Instance()
        {
            return new DataAccess("");
        }

        public static DataAccess Instance(string dbName)
        {
            return new DataAccess(dbName);
        }
        public DataAccess() : this("") { }
        /// <summary>
        /// An empty name is resolved through GetDbName. An unknown name throws AppException
        /// ELIBA001.
        /// </summary>
        public DataAccess(string dbName)
        {
            dbName = GetDbName(dbName);

            ConnectionStringSettings connectionInfo = ConfigurationManager.ConnectionStrings[dbName];
            if (connectionInfo == null)
            {
                throw new AppException("ELIBA001", "DB name {0} can not found in config!", dbName);
            }
            string providerName = connectionInfo.ProviderName;
            if (string.IsNullOrEmpty(providerName))//如果是sqlserver数据库，ProviderName是空
            {
                providerName = "System.Data.SqlClient";
            }
            string connectionString = connectionInfo.ConnectionString;

            Init(connectionString, providerName);
        }
        public DataAccess(string connectionString, string providerName)
        {
            Init(connectionString, providerName);
        }
        /// <summary>
        /// When a mapper for this connection string is already cached, it is reused, and
        /// providerName only sets ProviderName. The cached mapper keeps the provider it was built
        /// with.
        /// </summary>
        private void Init(string connectionString, string providerName)
        {
            IBatisNet.DataMapper.ISqlMapper sqlMapper;
            string mapID = connectionString.Trim();
            if (_table.ContainsKey(mapID))
            {
                sqlMapper = _table[mapID] as IBatisNet.DataMapper.ISqlMapper;
                // A store is assigned on every construction, so the shared mapper follows the
                // context of the most recent constructor: WebSessionStore inside a web request,
                // HybridWebThreadSessionStore otherwise.
                if (HttpContext.Current == null)
                {
                    sqlMapper.SessionStore = new IBatisNet.DataMapper.SessionStore.HybridWebThreadSessionStore(sqlMapper.Id);
                }
                else
                {
                    sqlMapper.SessionStore = new IBatisNet.DataMapper.SessionStore.WebSessionStore(sqlMapper.Id);
                }
                // A reused mapper may still hold a session left in this store. One whose connection
                // is no longer open is closed before the new instance uses it. An open one belongs to
                // work still going on in this request or thread, which the new instance joins.
                if (sqlMapper.LocalSession != null && sqlMapper.LocalSession.Connection.State != ConnectionState.Open)
                {
                    sqlMapper.CloseConnection();
                }
            }
            else
            {
                // The first use of a connection string builds a mapper, which rereads every sql
                // map.
                sqlMapper = SqlMapConfig.GetSqlMapper(connectionString, providerName);
                if (HttpContext.Current == null)
                {
                    sqlMapper.SessionStore = new IBatisNet.DataMapper.SessionStore.HybridWebThreadSessionStore(sqlMapper.Id);
                }
                else
                {
                    sqlMapper.SessionStore = new IBatisNet.DataMapper.SessionStore.WebSessionStore(sqlMapper.Id);
                }
                // Checked again before adding, because Hashtable.Add throws on a duplicate key. The
                // lock keeps two first constructions from adding at once.
                lock (_table.SyncRoot)
                {
                    if (!_table.ContainsKey(mapID))
                    {
                        _table.Add(mapID, sqlMapper);
                    }
                }
            }
            // The instance keeps the mapper it built here even when another thread added one for
            // the same key first; the table then holds the other one.
            _key = mapID;
            this.SqlMapper = sqlMapper;
            ProviderName = providerName;
            ParameterPrefix = sqlMapper.DataSource.DbProvider.ParameterPrefix;

        }
        /// <summary>
        /// The trimmed connection string that selected the cached mapper.
        /// </summary>
        public string Key
        {
            get { return _key; }

        }
        /// <summary>
        /// Examples with connection strings [A, B, C]: an empty name gives B if B's connection
        /// string is not blank, otherwise C. With only A it gives A. With none, the name stays
        /// empty and the constructor throws ELIBA001.
        /// </summary>
        private string GetDbName(string dbName)
        {
            //如果此值为空，则按default、custom的顺序找第一个不为空的连接字符串，找不到则找第一个

            if (string.IsNullOrEmpty(dbName))
            {
                // 第一个必须是default                
                if (ConfigurationManager.ConnectionStrings.Count > 0)
                {
                    dbName = ConfigurationManager.ConnectionStrings[0].Name;
                }
                // 第二个必须是custom
                if (ConfigurationManager.ConnectionStrings.Count > 1)
                {
                    if (string.IsNullOrEmpty(ConfigurationManager.ConnectionStrings[1].ConnectionString.Trim()))
                    {
                        if (ConfigurationManager.ConnectionStrings.Count > 2)
                        {
                            dbName = ConfigurationManager.ConnectionStrings[2].Name;
                        }
                    }
                    else
                    {
                        dbName = ConfigurationManager.ConnectionStrings[1].Name;
                    }
                }
            }
            return dbName;
        }

        /// <summary>
        /// Empties the cache, so the next construction for each connection string builds a new
        /// mapper and rereads the sql maps. Existing instances keep the mapper they hold.
        /// </summary>
        public static void ClearInstance()
        {
            _table.Clear();
        }
        /// <summary>
        /// Insert, Update, Delete, GetEntity, GetObject and both GetList overloads follow one
        /// pattern. Each runs the named mapped statement; on any exception it logs and throws
        /// AppException with its own code, the statement name and the cause, keeping the original
        /// as the inner exception.
        /// </summary>
        public object Insert(string statementName, object parameterObject)
        {
            IBatisNet.DataMapper.ISqlMapper sqlMapper = this.SqlMapper;
            try
            {
                return sqlMapper.Insert(statementName, parameterObject);
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
                throw new AppException("ELIBA002", "Error executing query '{0}' for insert.  Cause: {1}", ex, statementName, ex.Message);
            }
        }
        public int Update(string statementName, object parameterObject)
        {
            IBatisNet.DataMapper.ISqlMapper sqlMapper = this.SqlMapper;
            try
            {
                return sqlMapper.Update(statementName, parameterObject);
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
                throw new AppException("ELIBA003", "Error executing query '{0}' for update.  Cause: {1}", ex, statementName, ex.Message);
            }
        }

        public int Delete(string statementName, object parameterObject)
        {
            IBatisNet.DataMapper.ISqlMapper sqlMapper = this.SqlMapper;
            try
            {
                return sqlMapper.Delete(statementName, parameterObject);
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
                throw new AppException("ELIBA004", "Error executing query '{0}' for delete.  Cause: {1}", ex, statementName, ex.Message);
            }
        }
        public T GetEntity<T>(string statementName, object parameterObject)
        {
            IBatisNet.DataMapper.ISqlMapper sqlMapper = this.SqlMapper;
            try
            {



                return sqlMapper.QueryForObject<T>(statementName, parameterObject);
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
                throw new AppException("ELIBA005", "Error executing query '{0}' for query object.  Cause: {1}", ex, statementName, ex.Message);
            }
        }
        public object GetObject(string statementName, object parameterObject)
        {
            IBatisNet.DataMapper.ISqlMapper sqlMapper = this.SqlMapper;
            try
            {
                return sqlMapper.QueryForObject(statementName, parameterObject);
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
                throw new AppException("ELIBA006", "Error executing query '{0}' for query object.  Cause: {1}", ex, statementName, ex.Message);
            }
        }

        public List<T> GetList<T>(string statementName, object parameterObject)
        {
            IBatisNet.DataMapper.ISqlMapper sqlMapper = this.SqlMapper;
            try
            {
                // The cast requires QueryForList<T> to return a List<T>; any other list type
                // raises InvalidCastException, which surfaces as ELIBA007.
                return ((List<T>)sqlMapper.QueryForList<T>(statementName, parameterObject));
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
                throw new AppException("ELIBA007", "Error executing query '{0}' for query list.  Cause: {1}", ex, statementName, ex.Message);
            }
        }
        public List<T> GetList<T>(string statementName, object parameterObject, int skipResults, int maxResults)
        {
            IBatisNet.DataMapper.ISqlMapper sqlMapper = this.SqlMapper;
            try
            {
                // Skips skipResults rows and returns at most maxResults rows. For example, 20 and
                // 10 give the third page of ten.
                return ((List<T>)sqlMapper.QueryForList<T>(statementName, parameterObject, skipResults, maxResults));
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
                throw new AppException("ELIBA008", "Error executing query '{0}' for query list.  Cause: {1}", ex, statementName, ex.Message);
            }
        }

        /// <summary>
        /// Lets iBATIS prepare the mapped statement, copies the command it built onto a new command
        /// from the local session, and fills a DataSet through a data adapter, one table per result
        /// set.
        /// </summary>
        public DataSet GetDataSet(string statementName, object paramObject)
        {
            bool isSessionLocal = false;
            try
            {
                DataSet ds = new DataSet();

                IBatisNet.DataMapper.ISqlMapper sqlMapper = this.SqlMapper;
                IBatisNet.DataMapper.MappedStatements.IMappedStatement mappedStatement = sqlMapper.GetMappedStatement(statementName);
                // The local session is needed below to create the scope, the command and the
                // adapter. One is opened if none has started, and closed again at the end.
                if (!sqlMapper.IsSessionStarted)
                {
                    sqlMapper.OpenConnection();
                    isSessionLocal = true;
                }

                // These two calls fill scope.IDbCommand with the SQL text and the parameters bound
                // from paramObject.
                IBatisNet.DataMapper.Scope.RequestScope scope = mappedStatement.Statement.Sql.GetRequestScope(mappedStatement, paramObject, sqlMapper.LocalSession);
                mappedStatement.PreparedCommand.Create(scope, sqlMapper.LocalSession, mappedStatement.Statement, paramObject);
                System.Data.IDbCommand cmd = sqlMapper.LocalSession.CreateCommand(scope.IDbCommand.CommandType);
                cmd.CommandText = scope.IDbCommand.CommandText;

                // Each parameter is rebuilt on the new command, so values read back after Fill
                // come from cmd, not from scope.IDbCommand.
                foreach (IDbDataParameter parameter in scope.IDbCommand.Parameters)
                {
                    IDbDataParameter para = sqlMapper.LocalSession.CreateDataParameter();
                    para.DbType = parameter.DbType;
                    para.Direction = parameter.Direction;
                    para.ParameterName = parameter.ParameterName;
                    para.Precision = parameter.Precision;
                    para.Scale = parameter.Scale;
                    para.Size = parameter.Size;
                    para.SourceColumn = parameter.SourceColumn;
                    para.SourceVersion = parameter.SourceVersion;
                    para.Value = parameter.Value;
                    cmd.Parameters.Add(para);
                }
                IDbDataAdapter da = sqlMapper.LocalSession.CreateDataAdapter(cmd);

                da.Fill(ds);
                // Output values are written back only when paramObject is a Hashtable, under the
                // name without "@". For example, an output "@total" sets map["total"]; any other
                // parameter object gets no output values.
                foreach (IDbDataParameter parameter in scope.IDbCommand.Parameters)
                {
                    if (parameter.Direction== ParameterDirection.Output)
                    {
                        if (paramObject is Hashtable)
                        {
                            Hashtable map = (Hashtable)paramObject;
                            map[parameter.ParameterName.Replace("@", "")] = ((DbParameter)cmd.Parameters[parameter.ParameterName]).Value;
                        }
                    }
                }
                return ds;
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
                throw new AppException("ELIBA009", "Error executing query '{0}' for DataSet.  Cause: {1}", ex, statementName, ex.Message);
            }
            finally
            {
                // Closes only a session opened here; a session the caller started stays open.
                if (isSessionLocal)
                {
                    this.SqlMapper.CloseConnection();
                }
            }
        }

        /// <summary>
        /// Returns the prepared SQL text without running it. It opens a session when none is
        /// started and closes that session again, like GetDataSet, also when preparing fails.
        /// </summary>
        public string GetSqlString(string statementName, object paramObject)
        {
            IBatisNet.DataMapper.ISqlMapper sqlMapper = this.SqlMapper;
            IBatisNet.DataMapper.MappedStatements.IMappedStatement mappedStatement = sqlMapper.GetMappedStatement(statementName);
            bool isSessionLocal = !sqlMapper.IsSessionStarted;
            if (isSessionLocal)
            {
                sqlMapper.OpenConnection();
            }

            try
            {
                IBatisNet.DataMapper.Scope.RequestScope scope = mappedStatement.Statement.Sql.GetRequestScope(mappedStatement, paramObject, sqlMapper.LocalSession);
                return scope.PreparedStatement.PreparedSql;
            }
            finally
            {
                if (isSessionLocal)
                {
                    sqlMapper.CloseConnection();
                }
            }
        }

        /// <summary>
        /// Passes null as the params array itself, so no parameter values are supplied.
        /// </summary>
        public T ExecuteEntity<T>(string commandText)
        {
            return ExecuteEntity<T>(commandText, null);
        }
        /// <summary>
        /// Returns the first built row, or default(T) (null for reference types) when the query
        /// gives no rows. All rows are still read and built.
        /// </summary>
        public T ExecuteEntity<T>(string commandText, params object[] objects)
        {
            List<T> list = ExecuteList<T>(commandText, objects);
            if (list.Count > 0)
            {
                return list[0];
            }
            else
                return default(T);

        }
        public List<T> ExecuteList<T>(string commandText)
        {
            return ExecuteList<T>(commandText, null);
        }
        /// <summary>
        /// Runs the SQL through SqlHelper.ExecuteDataTable and builds one T per row from the
        /// table's columns, keeping row order.
        /// </summary>
        public List<T> ExecuteList<T>(string commandText, params object[] objects)
        {
            DataTable dt = ExecuteDataTable(commandText, objects);

            List<T> result = new List<T>();


            foreach (DataRow dr in dt.Rows)
            {


                T entity = ReflectUtil.Build<T>(dt.Columns, dr);

                result.Add(entity);

            }
            return result;
        }
        public List<T> ExecuteList<T>(DbCommand cmd)
        {

            DataTable dt = ExecuteDataTable(cmd);

            List<T> result = new List<T>();


            foreach (DataRow dr in dt.Rows)
            {
                T entity = ReflectUtil.Build<T>(dt.Columns, dr);
                result.Add(entity);

            }
            return result;

        }
        /// <summary>
        /// Same first-row-or-default rule as the text overload, applied to a prepared command.
        /// </summary>
        public T ExecuteEntity<T>(DbCommand cmd)
        {
            List<T> list = ExecuteList<T>(cmd);
            if (list.Count > 0)
            {
                return list[0];
            }
            else
                return default(T);
        }
        #region ExecutePagedList
        /// <summary>
        /// Builds a text command, then pages it through SqlHelper.ExecutePagedDataTable; rows are
        /// mapped as in ExecuteList.
        /// </summary>
        public List<T> ExecutePagedList<T>(string commandText, int skipResults, int maxResults, params object[] objects)
        {
            return ExecutePagedList<T>(CreateCommand(commandText, CommandType.Text, objects), skipResults, maxResults);
        }
        public List<T> ExecutePagedList<T>(string commandText, int skipResults, int maxResults)
        {
            return ExecutePagedList<T>(commandText, skipResults, maxResults, null);
        }
        public List<T> ExecutePagedList<T>(DbCommand cmd, int skipResults, int maxResults)
        {
            List<T> list = new List<T>();
            DataTable dt = ExecutePagedDataTable(cmd, skipResults, maxResults);

            foreach (DataRow dr in dt.Rows)
            {
                T entity = ReflectUtil.Build<T>(dt.Columns, dr);
                list.Add(entity);
            }
            return list;
        }
        #endregion


        /// <summary>
        /// Saves entities in list order through SaveEntity, each costing an existence query plus an
        /// insert or update. With fields null, the list is taken once from the first entity and
        /// reused for all. An empty source does nothing.
        /// </summary>
        public void SaveList(string destinationTable, string destinationIdField, IMappingList sourceList, List<MappingField> fields)
        {
            if (fields == null)
            {
                if (sourceList.Count > 0)
                {
                    fields = sourceList.GetEntity(0).GetAllFields();
                }
            }
            for (int j = 0; j < sourceList.Count; j++)
            {
                IMappingEntity dataEntity = sourceList.GetEntity(j);

                SaveEntity(destinationTable, destinationIdField, dataEntity, fields);
            }
        }

        /// <summary>
        /// Runs SQL supplied by the caller with one input parameter per field, named "@" plus the
        /// destination name. A non-null Value is converted to its DbType; otherwise the type and
        /// value are read from the entity by destination name.
        /// </summary>
        public int SaveEntity(string commandText, IMappingEntity entity)
        {
            DbCommand cmd = CreateCommand(commandText);
            List<MappingField> fields = entity.GetAllFields();
            foreach (MappingField mf in fields)
            {
                if (mf.Value != null)
                {
                    AddInParameter(cmd, "@" + mf.DestinationField, mf.DbType, ConvertUtil.ToDbValue(mf.DbType, mf.Value));
                }
                else
                {
                    AddInParameter(cmd, "@" + mf.DestinationField, entity.GetDbType(mf.DestinationField), entity.GetObjectValue(mf.DestinationField));
                }
            }
            return ExecuteNonQuery(cmd);
        }

        /// <summary>
        /// Upserts one entity: updates when a row with the id value exists, otherwise inserts. It
        /// returns -2 after an update and -1 after an insert, not a row count.
        /// </summary>
        public int SaveEntity(string destinationTable, string destinationIdField, IMappingEntity sourceEntity, List<MappingField> fields)
        {
            if (fields == null)
            {
                fields = sourceEntity.GetAllFields();
            }
            object idFieldValue;
            // The id value is the id field's fixed Value, or else the source value mapped to
            // destinationIdField. For example, destination "Id" from source "OrderId" reads
            // GetObjectValue("OrderId"). An id missing from fields gives an empty source name.
            MappingField idField = MappingField.GetField(fields, destinationIdField);
            if (idField.Value != null)
            {
                idFieldValue = idField.Value;
            }
            else
            {
                string idSourceField = MappingField.GetSourceField(destinationIdField, fields);
                idFieldValue = sourceEntity.GetObjectValue(idSourceField);
            }


            bool exist = this.ExistEntity(destinationTable, destinationIdField, idFieldValue);
            if (exist)
            {
                this.UpdateEntity(destinationTable, destinationIdField, sourceEntity, fields);
                return -2;
            }
            else
            {
                this.InsertEntity(destinationTable, sourceEntity, fields);
                return -1;
            }


        }

        public bool ExistEntity(string table, string idField, object idFieldValue)
        {
            string sql = "select 1 from " + table + " where " + idField + "=@" + idField;
            bool result = ConvertUtil.ToBoolean(this.ExecuteScalar(sql, idFieldValue));
            return result;
        }
        /// <summary>
        /// Same shape as ExistEntity, issuing a delete for the matching id.
        /// </summary>
        public void DeleteEntity(string table, string idField, object idFieldValue)
        {
            string sql = "delete from " + table + " where " + idField + "=@" + idField;
            this.ExecuteNonQuery(sql, idFieldValue);
        }
        /// <summary>
        /// Inserts every field in the list, including InsertOnly ones. Columns and placeholders use
        /// destination names; values come from Value when it is not null, else from the source
        /// entity by SourceField.
        /// </summary>
        public void InsertEntity(string destinationTable, IMappingEntity sourceEntity,List<MappingField> fields)
        {
            string sql = "";
            StringBuilder columns = new StringBuilder();
            StringBuilder placeholders = new StringBuilder();
            sql = @"insert into {0}({1}) values({2});";

            if (fields == null)
            {
                fields = sourceEntity.GetAllFields();
            }
            DbCommand cmd = CreateCommand();
            foreach (MappingField mf in fields)
            {
                columns.AppendFormat(" {0},", mf.DestinationField);
                placeholders.AppendFormat(" @{0},", mf.DestinationField);
                if (mf.Value != null)
                {
                    AddInParameter(cmd, "@" + mf.DestinationField, mf.DbType, ConvertUtil.ToDbValue(mf.DbType, mf.Value));
                }
                else
                {
                    AddInParameter(cmd, "@" + mf.DestinationField, sourceEntity.GetDbType(mf.SourceField), sourceEntity.GetObjectValue(mf.SourceField));

                }
            }
            // Each piece was appended as " name,", so trimming the last comma gives, for fields Id
            // and Name on table T, "insert into T( Id, Name) values( @Id, @Name);".
            sql = string.Format(sql, destinationTable, columns.ToString().TrimEnd(','), placeholders.ToString().TrimEnd(','));

            cmd.CommandText = sql;
            this.ExecuteNonQuery(cmd);
        }

        /// <summary>
        /// Updates by id, setting every field that is not InsertOnly from its Value or its source
        /// value; the id field itself is in the SET list unless it is InsertOnly.
        /// </summary>
        public void UpdateEntity(string destinationTable, string destinationIdField, IMappingEntity sourceEntity, List<MappingField> fields)
        {
            string sql = "";
            StringBuilder sb = new StringBuilder();
            // The id field gives "@id" in the WHERE clause its value, also when it is InsertOnly.
            sql = "UPDATE {0} SET {1} WHERE " + destinationIdField + "=@" + destinationIdField;


            if (fields == null)
            {
                fields = sourceEntity.GetAllFields();
            }
            DbCommand cmd = CreateCommand();
            foreach (MappingField mf in fields)
            {
                // InsertOnly fields are left out of the SET list, and out of the parameters unless
                // one is the id field.
                if (!mf.InsertOnly || StringUtil.AreEquals(mf.DestinationField, destinationIdField))
                {
                    if (!mf.InsertOnly) sb.AppendFormat(" {0} = @{0},", mf.DestinationField);

                    if (mf.Value != null)
                    {
                        AddInParameter(cmd, "@" + mf.DestinationField, mf.DbType, ConvertUtil.ToDbValue(mf.DbType, mf.Value));
                    }
                    else
                    {
                        AddInParameter(cmd, "@" + mf.DestinationField, sourceEntity.GetDbType(mf.SourceField), sourceEntity.GetObjectValue(mf.SourceField));

                    }
                }
            }
            // For example, fields Id, Name and Created (InsertOnly), with Id as the id, give
            // "UPDATE T SET  Id = @Id, Name = @Name WHERE Id=@Id".
            sql = string.Format(sql, destinationTable, sb.ToString().TrimEnd(new char[] { ',' }));
            cmd.CommandText = sql;
            this.ExecuteNonQuery(cmd);
        }




        /// <summary>
        /// Returns one more than the current maximum of the column, e.g. a maximum of 41 gives 42.
        /// </summary>
        public int GetMaxNo(string tableName, string fieldName)
        {
            int maxNo = ConvertUtil.ToInt32(this.ExecuteScalar("select max(" + fieldName + ") from " + tableName));
            return maxNo + 1;
        }
    }
}
