/*
 * Reads settings from the application's own config file through the framework's
 * ConfigurationManager. ReadConfig swaps in the framework's collections, which stay empty until it
 * runs. GetSection returns a section's contents as text. The fixed Name "AppConfig" is the key by
 * which MyLib.ConfigurationManager ignores a second source of the same name.
 */
#region

using System.Xml;
using System.Collections.Specialized;
using System.Configuration;

#endregion

namespace MyLib.Configuration {
  public class AppConfiguration:IConfiguration {

    #region 定义文件

    NameValueCollection _appSettings = new NameValueCollection();

    ConnectionStringSettingsCollection _connectionStrings = new ConnectionStringSettingsCollection();
    #endregion

    #region IConfiguration 成员

    public void ReadConfig() {
      _appSettings = System.Configuration.ConfigurationManager.AppSettings;
      _connectionStrings = System.Configuration.ConfigurationManager.ConnectionStrings;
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
      object section = System.Configuration.ConfigurationManager.GetSection(sectionName);
      // IBatisSectionHandler returns the raw XmlNode, so such sections land here and only their
      // inner XML is returned; MyLib.ConfigurationManager wraps it in the section element again.
      if (section is XmlNode) {
        XmlNode node = section as XmlNode;
        return node.InnerXml;
      }
      else
        return ConvertUtil.ToString(section);
    }

    public string Name {
      get {
        return "AppConfig";
      }
    }
    #endregion
  }
}
