#region

using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Collections.Specialized;
using System.Configuration;

#endregion

namespace MyLib.Configuration {
  /// <summary>
  /// 文件配置
  /// </summary>
  public class FileConfiguration: IConfiguration {
    /// <summary>
    /// 配置文件
    /// </summary>
    static System.Configuration.Configuration _conf = null;

    /// <summary>
    /// A single watcher shared by every instance. Watching a second file repoints it, so only the
    /// last file added is watched.
    /// </summary>
    static FileSystemWatcher _watcher = new FileSystemWatcher();

    static List<string> _hasWatch = new List<string>();

    string _fileName;

    NameValueCollection _appSettings = new NameValueCollection();

    ConnectionStringSettingsCollection _connectionStrings = new ConnectionStringSettingsCollection();

    /// <summary>
    /// 增加文件配置文件
    /// </summary>
    public FileConfiguration(string fileName) {
      _fileName = fileName;
    }

    #region IConfiguration 成员
    public void ReadConfig() {
      // A missing file leaves this source empty and unwatched. It is picked up only if it exists
      // at the next Reset.
      if (!File.Exists(_fileName))
        return;
      AddWatch();
      _appSettings = new NameValueCollection();
      _connectionStrings = new ConnectionStringSettingsCollection();
      System.Configuration.ExeConfigurationFileMap exeConfigurationFileMap = new System.Configuration.ExeConfigurationFileMap();
      exeConfigurationFileMap.ExeConfigFilename = _fileName;
      _conf = System.Configuration.ConfigurationManager.OpenMappedExeConfiguration(exeConfigurationFileMap, ConfigurationUserLevel.None);
      if (_conf != null) {
        foreach (KeyValueConfigurationElement element in _conf.AppSettings.Settings) {
          _appSettings.Add(element.Key, element.Value);
        }
        // Uses the file's collection directly rather than a copy.
        _connectionStrings = _conf.ConnectionStrings.ConnectionStrings;
      }
    }

    private void AddWatch() {
      // The watcher is hooked up once per file name, so repeated reloads do not attach the Changed
      // handler again.
      if (!_hasWatch.Contains(_fileName)) {
        _hasWatch.Add(_fileName);
        FileInfo file = new FileInfo(_fileName);
        _watcher.Path = file.DirectoryName;
        _watcher.NotifyFilter = NotifyFilters.LastWrite;
        _watcher.Filter = file.Name;
        _watcher.EnableRaisingEvents = true;
        _watcher.Changed += new FileSystemEventHandler(_watcher_Changed);
      }
    }

    /// <summary>
    /// Any write to the file reloads all sources. One save can raise several events, which causes
    /// several reloads. A reload that fails, say on a file still being written, is logged: nothing
    /// else on this thread would catch it, and the next event reloads again.
    /// </summary>
    void _watcher_Changed(object sender, FileSystemEventArgs e) {
      try {
        ConfigurationManager.Reset();
      }
      catch (Exception ex) {
        LogUtil.Error(ex);
      }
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
      // _conf is static, so this returns sections from whichever file was read most recently.
      if (_conf != null) {
        ConfigurationSection section = _conf.GetSection(sectionName);
        if (section != null) {
          // Mono keeps no raw XML for a section handled by an IConfigurationSectionHandler, so the
          // section is read from the file itself. Like the other sources, only its inner XML is
          // handed on, for ConfigurationManager to wrap in one element.
          XmlDocument xdoc = new XmlDocument();
          xdoc.Load(_conf.FilePath);
          XmlNode node = xdoc.DocumentElement.SelectSingleNode(sectionName);
          if (node != null) {
            return node.InnerXml;
          }
        }
      }
      return null;
    }

    public string Name {
      get {
        return _fileName;
      }
    }
    #endregion
  }
}
