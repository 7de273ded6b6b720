#region

using System;
using System.Text.RegularExpressions;
using System.Data;
using System.Data.Common;
using System.Collections.Generic;
using System.Text;
using IBatisNet.DataMapper;

#if NET35
using System.Linq;
#endif

#endregion

namespace MyLib.Data {
  #region DataBase类
  /// <summary>
  /// DataBase类
  /// </summary>
  public abstract partial class SqlHelper:IDisposable {

    /// <summary>
    /// 前缀
    /// </summary>
    string _parameterPrefix = "";

    /// <summary>
    /// 数据提供程序
    /// </summary>
    string _providerName = "";

    /// <summary>
    /// 参数前缀
    /// </summary>
    public string ParameterPrefix {
      get {
        if (string.IsNullOrEmpty(_parameterPrefix)) {
          _parameterPrefix = "@";
        }
        return _parameterPrefix;
      }
      set {
        _parameterPrefix = value;
      }
    }

    /// <summary>
    /// 数据访问层
    /// </summary>
    ISqlMapper _sqlMap;

    /// <summary>
    /// 数据访问层
    /// </summary>
    public ISqlMapper SqlMapper {
      get {
        return _sqlMap;
      }
      set {
        _sqlMap = value;
      }
    }

    /// <summary>
    /// 数据提供程序
    /// </summary>
    public string ProviderName {
      get {
        if (string.IsNullOrEmpty(_providerName)) {
          _providerName = "System.Data.SqlClient";
        }
        return _providerName;
      }
      set {
        _providerName = value;
      }
    }

    /// <summary>
    /// 数据访问接口
    /// </summary>
    DbProviderFactory _factory;

    /// <summary>
    /// 数据访问接口
    /// </summary>
    public DbProviderFactory Factory {
      get {
        if (_factory == null) {
          _factory = System.Data.Common.DbProviderFactories.GetFactory(ProviderName);
        }
        return _factory;
      }
      set {
        _factory = value;
      }
    }

    /// <summary>
    /// 连接
    /// </summary>
    DbConnection _connection = null;

    /// <summary>
    /// 获取链接
    /// </summary>
    public DbConnection Connection {
      get {
        if (_connection == null || _connection.State == ConnectionState.Closed) {
          if (!SqlMapper.IsSessionStarted) {
            SqlMapper.OpenConnection();
          }
          _connection = SqlMapper.LocalSession.Connection as DbConnection;
        }
        return _connection;
      }
      set {
        _connection = value;
      }
    }

    public void CloseConnection() {
      try {
        if (SqlMapper.LocalSession != null) {
          SqlMapper.CloseConnection();
        }
      }
      catch (Exception ex) {
        throw ex;
      }
    }

    /// <summary>
    /// 事务对象
    /// </summary>
    public DbTransaction Transaction {
      get {
        if (!SqlMapper.IsSessionStarted) {
          SqlMapper.OpenConnection();
        }
        return SqlMapper.LocalSession.Transaction as DbTransaction; 
      }
    }

    public DbCommand CreateCommand() {
      return CreateCommand("");
    }

    /// <summary>
    /// 创建一个命令
    /// </summary>
    public DbCommand CreateCommand(string commandText) {
      return CreateCommand(commandText, CommandType.Text, null);
    }

    /// <summary>
    /// 创建命令
    /// </summary>
    public DbCommand CreateCommand(string commandText, CommandType commandType) {
      return CreateCommand(commandText, commandType, null);
    }

    /// <summary>
    /// 创建一个命令
    /// </summary>
    public DbCommand CreateCommand(string commandText, CommandType commandType, params object[] objects) {
      DbCommand cmd = Connection.CreateCommand();
      cmd.CommandText = commandText;
      cmd.CommandType = commandType;
      if (Transaction!=null) {
        cmd.Transaction = Transaction;
      }
      if (objects != null && objects.Length > 0) {
        AddInParameter(cmd, objects);
      }
      return cmd;
    }

    /// <summary>
    /// 启动本地事务
    /// </summary>
    public void BeginTransaction() {
      try {
        SqlMapper.BeginTransaction();
      }
      catch (Exception ex) {
        throw ex;
      }
    }

    /// <summary>
    /// 提交本地事务
    /// </summary>
    public void CommitTransaction() {
      try {
        if (SqlMapper.LocalSession != null && SqlMapper.LocalSession.Transaction != null) {
          SqlMapper.CommitTransaction();
        }
      }
      catch (Exception ex) {
        throw ex;
      }
    }

    /// <summary>
    /// 回滚本地事务
    /// </summary>
    public void RollBackTransaction() {
      try {
        if (SqlMapper.LocalSession != null && SqlMapper.LocalSession.Transaction != null) {
          SqlMapper.RollBackTransaction();
        }
      }
      catch(Exception ex) {
        throw ex;
      }
    }

    #region 公共函数
    /// <summary>
    /// 添加一组参数
    /// </summary>
    public void AddParameterCollection(DbCommand cmd, DbParameterCollection dbParameterCollection) {
      if (cmd != null) {
        foreach (DbParameter dp in dbParameterCollection) {
          dp.ParameterName = dp.ParameterName.Replace("@", ParameterPrefix);
          if (dp.Value == null) {
            dp.Value = DBNull.Value;
          }
          cmd.Parameters.Add(dp);
        }
      }
    }

    /// <summary>
    /// 添加入参
    /// </summary>
    public void AddInParameter(DbCommand cmd, string parameterName, DbType dbType, object value) {
      if (cmd != null) {
        DbParameter dbParameter = cmd.CreateParameter();
        dbParameter.DbType = dbType;
        dbParameter.ParameterName = parameterName.Replace("@", ParameterPrefix);
        dbParameter.Value = value;
        if (dbParameter.Value == null) {
          dbParameter.Value = DBNull.Value;
        }
        dbParameter.Direction = ParameterDirection.Input;
        cmd.Parameters.Add(dbParameter);
      }
    }

    /// <summary>
    /// 添加入参 
    /// </summary>
    /// <param name="cmd"></param>
    /// <param name="objects">1，input参数必须按照顺序传进来，objects中不能包含output参数和return参数。 </param>
    private void AddInParameter(DbCommand cmd, params object[] objects) {
      List<string> listParameter = ParseParameters(cmd.CommandText);
      if (objects.Length > 0 && objects[0] is IDataParameter[]) {
        IDataParameter[] dataparameters = (IDataParameter[])objects[0];
        for (int j = 0; j < dataparameters.Length; j++) {
          IDataParameter item = dataparameters[j];
          AddInParameter(cmd, item.ParameterName, item.DbType, item.Value);
        }
      }
      else {
        for (int i = 0; i < listParameter.Count; i++) {
          string p = listParameter[i];
          if (objects.Length - 1 < i)
            continue;
          object obj = objects[i];
          if (obj is IDataParameter) {
            IDataParameter item = obj as IDataParameter;
            AddInParameter(cmd, p, item.DbType, item.Value);
          }
          else {
            DbType dbType = ConvertUtil.ToDbType(obj);
            AddInParameter(cmd, p, dbType, ConvertUtil.ToDbValue(objects[i]));
          }
        }
      }
    }

    private List<string> ParseParameters(string sql) {
      List<string> list = new List<string>();
      Regex regex = new Regex(@"[^@@](?<p>@\w+)");
      MatchCollection matches = regex.Matches(sql + " ");
      foreach (Match item in matches) {
        string p = item.Groups["p"].Value;
        if (!list.Contains(p)) {
          list.Add(p);
        }
      }
      return list;
    }


    /// <summary>
    /// 添加出参
    /// </summary>
    public void AddOutParameter(DbCommand cmd, string parameterName, DbType dbType, int size) {
      if (cmd != null) {
        DbParameter dbParameter = cmd.CreateParameter();
        dbParameter.DbType = dbType;
        dbParameter.ParameterName = parameterName.Replace("@", ParameterPrefix);
        dbParameter.Size = size;
        dbParameter.Direction = ParameterDirection.Output;
        cmd.Parameters.Add(dbParameter);
      }
    }

    /// <summary>
    /// 添加ReturnValue
    /// </summary>
    public void AddReturnParameter(DbCommand cmd, string parameterName, DbType dbType) {
      if (cmd != null) {
        DbParameter dbParameter = cmd.CreateParameter();
        dbParameter.DbType = dbType;
        dbParameter.ParameterName = parameterName.Replace("@", ParameterPrefix);
        dbParameter.Direction = ParameterDirection.ReturnValue;
        cmd.Parameters.Add(dbParameter);
      }
    }

    /// <summary>
    /// 获取参数
    /// </summary>
    public DbParameter GetParameter(DbCommand cmd, string parameterName) {
      if (cmd != null && cmd.Parameters.Contains(parameterName)) {
        DbParameter dbp = cmd.Parameters[parameterName];
        return dbp;
      }
      return null;
    }
    #endregion

    #region  公共函数 ExecuteDataTable重载
    /// <summary>
    /// 执行SQL，返回表
    /// </summary>
    public DataSet ExecuteDataSet(string commandText) {
      DataSet ds = new DataSet();
      if (!string.IsNullOrEmpty(commandText)) {
        DbCommand cmd = CreateCommand(commandText);
        ds = ExecuteDataSet(cmd);
      }
      return ds;
    }

    /// <summary>
    /// 执行sql语句，返回表
    /// </summary>
    public DataSet ExecuteDataSet(string commandText, params object[] objects) {
      DataSet ds = new DataSet();
      if (!string.IsNullOrEmpty(commandText)) {
        DbCommand cmd = CreateCommand(commandText, CommandType.Text, objects);
        ds = ExecuteDataSet(cmd);
      }
      return ds;
    }

    /// <summary>
    /// 执行SQL语句返回DataTable对象
    /// </summary>
    public DataTable ExecuteDataTable(string commandText) {
      DataTable table = new DataTable();
      if (!string.IsNullOrEmpty(commandText)) {
        DbCommand cmd = CreateCommand(commandText);
        table = ExecuteDataTable(cmd);
      }
      return table;
    }

    /// <summary>
    /// 执行SQL语句并返回一个DataTable对象
    /// </summary>
    public DataTable ExecuteDataTable(string commandText, params object[] objects) {
      DataTable table = new DataTable();
      if (!string.IsNullOrEmpty(commandText)) {
        DbCommand cmd = CreateCommand(commandText, CommandType.Text, objects);
        table = ExecuteDataTable(cmd);
      }
      return table;
    }

    /// <summary>
    /// 执行SQL语句返回表,
    /// </summary>
    public DataTable ExecutePagedDataTable(string commandText, int skipResults, int maxResults) {
      DbCommand cmd = CreateCommand(commandText);
      return ExecutePagedDataTable(cmd, skipResults, maxResults);
    }

    /// <summary>
    /// 执行sql语句，返回表
    /// </summary>
    public DataTable ExecutePagedDataTable(string commandText, int skipResults, int maxResults, params object[] objects) {
      DbCommand cmd = CreateCommand(commandText, CommandType.Text, objects);
      return ExecutePagedDataTable(cmd, skipResults, maxResults);
    }


    /// <summary>
    /// 执行命令并返回DataReader对象
    /// </summary>
    public DbDataReader ExecuteReader(string commandText) {
      if (!string.IsNullOrEmpty(commandText)) {
        DbCommand cmd = CreateCommand(commandText);
        DbDataReader reader = ExecuteReader(cmd);
        return reader;
      }
      return null;
    }

    /// <summary>
    /// 执行sql语句并返回一个DataReader对象
    /// </summary>
    public DbDataReader ExecuteReader(string commandText, params object[] objects) {
      if (!string.IsNullOrEmpty(commandText)) {
        DbCommand cmd = CreateCommand(commandText, CommandType.Text, objects);
        DbDataReader reader = ExecuteReader(cmd);
        return reader;
      }
      return null;
    }

    /// <summary>
    /// 执行命令修改数据并返回受影响的行数
    /// </summary>
    public int ExecuteNonQuery(string commandText) {
      if (!string.IsNullOrEmpty(commandText)) {
        DbCommand cmd = CreateCommand(commandText);
        int value = ExecuteNonQuery(cmd);
        return value;
      }
      return -1;
    }

    /// <summary>
    /// 执行sql语句并返回影响的行数
    /// </summary>
    public int ExecuteNonQuery(string commandText, params object[] objects) {
      if (!string.IsNullOrEmpty(commandText)) {
        DbCommand cmd = CreateCommand(commandText, CommandType.Text, objects);
        int value = ExecuteNonQuery(cmd);
        return value;
      }
      return -1;
    }

    /// <summary>
    /// 执行SQL查询，返回结果的第一行第一列
    /// </summary>
    public object ExecuteScalar(string commandText) {
      if (!string.IsNullOrEmpty(commandText)) {
        DbCommand cmd = CreateCommand(commandText);
        object value = ExecuteScalar(cmd);
        return value;
      }
      return null;
    }

    /// <summary>
    /// 执行一条SQL语句，并返回结果的第一行第一列。
    /// </summary>
    public object ExecuteScalar(string commandText, params object[] objects) {
      if (!string.IsNullOrEmpty(commandText)) {
        DbCommand cmd = CreateCommand(commandText, CommandType.Text, objects);
        object value = ExecuteScalar(cmd);
        return value;
      }
      return null;
    }
    #endregion

    #region 公共函数 ExecuteDataTable重载
    /// <summary>
    /// 执行命令并返回DataSet对象
    /// </summary>
    public DataSet ExecuteDataSet(DbCommand cmd) {
      try {
        DataSet ds = new DataSet();
        if (cmd != null) {
          DbDataAdapter adapter = Factory.CreateDataAdapter();
          cmd.CommandText = GetCommandText(cmd.CommandText);
          adapter.SelectCommand = cmd;
          adapter.Fill(ds);
        }
        return ds;
      }
      catch {
        LogCommand("ExecuteDataSet", cmd);
        throw;
      }
      finally {
        if (Transaction == null) {
          CloseConnection();
        }
      }
    }

    /// <summary>
    /// 执行命令并返回DataTable对象
    /// </summary>
    public DataTable ExecuteDataTable(DbCommand cmd) {
      try {
        DataTable dt = new DataTable();
        if (cmd != null) {
          DbDataAdapter adapter = Factory.CreateDataAdapter();
          cmd.CommandText = GetCommandText(cmd.CommandText);
          adapter.SelectCommand = cmd;
          adapter.Fill(dt);
        }
        return dt;
      }
      catch {
        LogCommand("ExecuteDataTable", cmd);
        throw;
      }
      finally {
        if (Transaction == null) {
          CloseConnection();
        }
      }
    }

    /// <summary>
    /// 执行命令并且返回DataReader对象
    /// </summary>
    public DbDataReader ExecuteReader(DbCommand cmd) {
      try {
        if (cmd != null && cmd.Connection != null) {
          if (cmd.Connection.State != ConnectionState.Open) cmd.Connection.Open();
          cmd.CommandText = GetCommandText(cmd.CommandText);
          DbDataReader reader = cmd.ExecuteReader(CommandBehavior.CloseConnection);
          return reader;
        }
        return null;
      }
      catch {
        LogCommand("ExecuteReader", cmd);
        throw;
      }
    }

    /// <summary>
    /// 执行命令并返回影响的行数
    /// </summary>
    public int ExecuteNonQuery(DbCommand cmd) {
      try {
        if (cmd != null && cmd.Connection != null) {
          if (cmd.Connection.State != ConnectionState.Open) cmd.Connection.Open();
          cmd.CommandText = GetCommandText(cmd.CommandText);
          int value = cmd.ExecuteNonQuery();
          return value;
        }
      }
      catch {
        LogCommand("ExecuteNonQuery", cmd);
        throw;
      }
      finally {
        if (Transaction == null) {
          CloseConnection();
        }
      }
      return -1;
    }

    /// <summary>
    /// 执行命令，并返回第一行第一列的值
    /// </summary>
    public object ExecuteScalar(DbCommand cmd) {
      try {
        if (cmd != null && cmd.Connection != null) {
          if (cmd.Connection.State != ConnectionState.Open) cmd.Connection.Open();
          cmd.CommandText = GetCommandText(cmd.CommandText);
          object value = cmd.ExecuteScalar();
          return value;
        }
      }
      catch {
        LogCommand("ExecuteScalar", cmd);
        throw;
      }
      finally {
        if (Transaction == null) {
          CloseConnection();
        }
      }
      return null;
    }

    /// <summary>
    /// 返回请求。。
    /// </summary>
    private string GetCommandText(string commandText) {
      if (ProviderName.ToUpper().IndexOf("SQLCLIENT")>=0) {
      }
      else {
        commandText = commandText.Replace("@", ParameterPrefix);
        commandText = commandText.Replace("WITH(NOLOCK)", "");
      }
      return commandText;

    }

    public string GetSqlString(DbCommand cmd) {
      string mySql = cmd.CommandText;
      foreach (DbParameter p in cmd.Parameters) {
        mySql = mySql.Replace(p.ParameterName, "'" + ConvertUtil.ToString(p.Value).Replace("'", "''") + "'");
      }
      return mySql;
    }

    /// <summary>
    /// 记录命令操作
    /// </summary>
    private string LogCommand(string type, DbCommand cmd) {
      string mySql = GetSqlString(cmd);
      StringBuilder sb = new StringBuilder();
      sb.Append("CommandSQL:" + mySql);
      sb.Append(" CommandText:" + cmd.CommandText);
      string sql = sb.ToString();
      if (type == "ExecuteNonQuery") {
        LogUtil.Debug("ExecuteNonQuery",sql);
      }
      else {
        LogUtil.Debug("ExecuteQuery",sql);
      }
      return sql;
    }


    #endregion

    #region IDisposable 成员
    /// <summary>
    /// 清理对象，主要是回滚未提交的事务。
    /// </summary>
    public void Dispose() {
      RollBackTransaction();
    }
    #endregion
  }
  #endregion

}
