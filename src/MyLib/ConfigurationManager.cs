#region

using System;
using System.Collections.Generic;
using System.Collections;
using System.Collections.Specialized;
using System.Configuration;

#endregion

namespace MyLib {
  /// <summary>
  ///  读取配置文件
  /// </summary>
  public static class ConfigurationManager {
    #region 静态变量
    static NameValueCollection _appSettings = new NameValueCollection();

    static ConnectionStringSettingsCollection _connectionStrings = new ConnectionStringSettingsCollection();

    static List<IConfiguration> _list = new List<IConfiguration>();

    static Hashtable _sections = new Hashtable();

    static bool _hasReset = false;

    static bool _hasRead = false;

    static object _lockobj = new object();

    #endregion

    #region 构造函数
    /// <summary>
    ///  初始化配置集合
    /// </summary>
    static ConfigurationManager() {

      #region 设置应用程序配置文件为默认配置
      // Source order decides precedence: the app config, then the external file, then the
      // database. The first source to supply an app setting keeps it.
      IConfiguration configuration = new Configuration.AppConfiguration();

      AddConfiguration(configuration);
      #endregion

      #region 增加文件配置文件
      string myconfig = System.Configuration.ConfigurationManager.AppSettings["FileConfig"];
      // With no FileConfig key, a fixed default path is used. FileConfiguration skips it quietly
      // if the file does not exist.
      if (string.IsNullOrEmpty(myconfig)) {
        myconfig = @"C:\App.config";
      }
      configuration = new Configuration.FileConfiguration(myconfig);

      AddConfiguration(configuration);
      #endregion

      #region 添加数据库配置
      string database = System.Configuration.ConfigurationManager.AppSettings["DatabaseConfig"];
      if (!string.IsNullOrEmpty(database)) {
        string connectionString = null;
        // The database source is added only when DatabaseConfig names a connection string in the
        // app config. An unknown name adds nothing.
        if (System.Configuration.ConfigurationManager.ConnectionStrings[database] != null) {
          connectionString = System.Configuration.ConfigurationManager.ConnectionStrings[database].ConnectionString;
          string providerName = System.Configuration.ConfigurationManager.ConnectionStrings[database].ProviderName;
          configuration = new Configuration.DatabaseConfiguration(connectionString, providerName);
          AddConfiguration(configuration);
        }
      }
      #endregion
    }
    #endregion

    public static void AddConfiguration(IConfiguration configuration) {
      // Sources are unique by Name, compared case-insensitively. A second file or database with
      // the same name is silently dropped.
      if (!_list.Exists(delegate(IConfiguration p) { return p.Name.ToUpper() == configuration.Name.ToUpper(); })) {
        _list.Add(configuration);
      }
    }

    /// <summary>
    /// 重新加载系统配置结合
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
    public static void Reset() {
      // Rebuilds into fresh collections, so values removed from a source vanish on reload. They are
      // filled first and then published, so readers on other threads see the old or the new values,
      // never a part. It also runs from the file watcher's thread, which raises several events for
      // one save: one reload runs at a time.
      ClearCache();
      NameValueCollection appSettings = new NameValueCollection();
      ConnectionStringSettingsCollection connectionStrings = new ConnectionStringSettingsCollection();
      // 依次读取各配置源
      // All sources are read before the container is built, so that it sees their current sections.
      foreach (IConfiguration root in _list) {
        root.ReadConfig();
      }
      // Set once the sources are read, so that the container's GetSection("castle") below does not
      // start another Reset.
      _hasRead = true;
      IEncrypt encrypt = ServiceContainer.Instance().GetService<IEncrypt>(new Configuration.DefaultEncrypt());
      foreach (IConfiguration root in _list) {
        // 增加应用程序配置
        foreach (string name in root.AppSettings.Keys) {
          // Keeps only the first value seen for a key, so earlier sources override later ones.
          if (appSettings.GetValues(name) == null || appSettings.GetValues(name).Length == 0) {
            appSettings.Add(name, encrypt.Decrypt(root.AppSettings[name]));
          }
        }
        // 增加连接字符串配置
        foreach (ConnectionStringSettings connection in root.ConnectionStrings) {
          ConnectionStringSettings cs = new ConnectionStringSettings();
          cs.ConnectionString = encrypt.Decrypt(connection.ConnectionString);
          cs.Name = connection.Name;
          cs.ProviderName = connection.ProviderName;
          // As with app settings, the first source to supply a name keeps it.
          if (connectionStrings[cs.Name] == null) {
            connectionStrings.Add(cs);
          }
        }
      }
      _appSettings = appSettings;
      _connectionStrings = connectionStrings;
      // Set once the settings are published: a first read on another thread until then waits for
      // this reload.
      _hasReset = true;
    }

    private static void ClearCache() {
      CacheUtil.ClearCache();
      _sections = new Hashtable();
    }

    #region 对外属性
    public static NameValueCollection AppSettings {
      get {
        // The first read triggers the merge. Later reads return the cached result until Reset runs
        // again.
        if (!_hasReset) {
          Reset();
        }
        return ConfigurationManager._appSettings;
      }
      set { ConfigurationManager._appSettings = value; }
    }

    public static ConnectionStringSettingsCollection ConnectionStrings {
      get {
        if (!_hasReset) {
          Reset();
        }
        return ConfigurationManager._connectionStrings;
      }
      set { ConfigurationManager._connectionStrings = value; }
    }
    #endregion

    /// <summary>
    /// 获得指定配置段
    /// </summary>
    public static string GetSection(string sectionName) {
      // As with the settings, the first call triggers the merge, so every source's part is read.
      if (!_hasRead) {
        Reset();
      }
      // Section lookup is locked, and Reset runs one at a time. The settings getters are not locked.
      lock (_lockobj) {
        string returnvalue = "";
        // Each section is cached by name until the next Reset. Every source's XML is concatenated
        // and wrapped in a single element, e.g. "<ibatis>...</ibatis>".
        if (!_sections.ContainsKey(sectionName)) {
          foreach (IConfiguration root in _list) {
            returnvalue += root.GetSection(sectionName);
          }
          returnvalue = "<" + sectionName + ">" + returnvalue + "</" + sectionName + ">";
          _sections.Add(sectionName, returnvalue);
        }
        return ConvertUtil.ToString(_sections[sectionName]);
      }
    }
  }
}
