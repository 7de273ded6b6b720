/*
 * Loads settings, connection strings and config sections from database tables through DataLite,
 * using the connection string and provider given to the constructor. Each ReadConfig starts from
 * empty collections, so rows deleted from the tables disappear on the next read. GetSection
 * queries on every call and joins the inner XML of all active rows for the name, skipping castle
 * and ibatis rows whose types cannot be loaded. The connection string doubles as Name, so
 * MyLib.ConfigurationManager registers one source per connection string.
 */
#region

using System;
using System.Xml;
using System.Collections.Specialized;
using System.Configuration;
using System.Data;

#endregion

namespace MyLib.Configuration {
  /// <summary>
  /// 数据库配置
  /// </summary>
  public class DatabaseConfiguration: IConfiguration {
    #region 定义变量

    string _connectionString;

    string _providerName;

    NameValueCollection _appSettings = new NameValueCollection();

    ConnectionStringSettingsCollection _connectionStrings = new ConnectionStringSettingsCollection();

    #endregion

    #region 构造函数
    public DatabaseConfiguration(string connectionString,string providerName) {
      _connectionString = connectionString;
      _providerName = providerName;
    }
    #endregion

    #region IConfiguration 成员

    public void ReadConfig() {
      _appSettings = new NameValueCollection();
      _connectionStrings = new ConnectionStringSettingsCollection();
      DataLite data = new DataLite(_connectionString, _providerName);
      DataTable table;
      string name;

      #region 取应用程序配置
      // If this query fails, app settings stay empty and the connection-string query below still
      // runs.
      try {
        table = data.ExecuteDataTable("SELECT NAME,VALUE FROM COM_APPSETTINGS");
        foreach (DataRow row in table.Rows) {
          name = ConvertUtil.ToString(row["NAME"]);
          // Only the first row for a name is kept; a later row with the same NAME is ignored.
          if (_appSettings.GetValues(name) == null || _appSettings.GetValues(name).Length == 0) {
            _appSettings.Add(name, ConvertUtil.ToString(row["VALUE"]));
          }
        }
      }
      catch {
      }
      #endregion

      #region 增加连接字符串配置
      try {
        table = data.ExecuteDataTable("SELECT * FROM COM_CONNECTIONSTRINGS");
        foreach (DataRow row in table.Rows) {
          ConnectionStringSettings cs = new ConnectionStringSettings();
          cs.ConnectionString = ConvertUtil.ToString(row["CONNECTIONSTRING"]);
          cs.Name = ConvertUtil.ToString(row["NAME"]);
          cs.ProviderName = ConvertUtil.ToString(row["PROVIDERNAME"]);
          // As with app settings, the first row with a given NAME wins.
          if (_connectionStrings[cs.Name] == null) {
            _connectionStrings.Add(cs);
          }
        }
      }
      catch {
      }
      #endregion
    }

    public NameValueCollection AppSettings {
      get {
        return _appSettings;
      }
      set {
        _appSettings = value;
      }
    }

    public ConnectionStringSettingsCollection ConnectionStrings {
      get {
        return _connectionStrings;
      }
      set {
        _connectionStrings = value;
      }
    }

    public string GetSection(string sectionName) {
      try {
        string value = "";
        DataLite data = new DataLite(_connectionString, _providerName);
        // Single quotes in the name are doubled so it stays inside the SQL literal; only rows with
        // ISACTIVE '1' are read.
        DataTable table = data.ExecuteDataTable("select INNERXML from COM_SECTIONS WHERE ISACTIVE='1' AND SECTIONNAME='" + sectionName.Replace("'", "''") + "'");
        foreach (DataRow row in table.Rows) {
          string xml = ConvertUtil.ToString(row["INNERXML"]);
          // A castle row is skipped when its first component's service or type cannot be resolved
          // in the current process. A component without a service serves its own type.
          if (sectionName.ToLower() == "castle") {
            XmlDocument xdoc = new XmlDocument();
            xdoc.LoadXml(xml);
            XmlNode xnode = xdoc.SelectSingleNode("//component");
            if (xnode != null) {
              Type typeService = Type.GetType((xnode.Attributes["service"] ?? xnode.Attributes["type"]).InnerText);
              if (typeService == null)
                continue;
              // The implementing type must also load, even when a service type was found.
              typeService = Type.GetType(xnode.Attributes["type"].InnerText);
              if (typeService == null)
                continue;
            }
          }
          if (sectionName.ToLower() == "ibatis") {
            XmlDocument xdoc = new XmlDocument();
            xdoc.LoadXml(xml);
            XmlNode xnode = xdoc.SelectSingleNode("//include");
            if (xnode != null) {
              string uristr = xnode.Attributes["uri"].InnerText;
              uristr = uristr.Replace("assembly://", "");
              Type typeService = Type.GetType(uristr.Split('/')[0]);
              if (typeService == null) {
                continue;
              }
            }
          }
          value += xml;
        }
        return value;
      }
      catch {
        // Any failure, including malformed XML, yields null; MyLib.ConfigurationManager appends
        // the result to a string, where null adds nothing.
        return null;
      }
    }

    public string Name {
      get {
        return _connectionString;
      }
    }

    #endregion


  }
}
