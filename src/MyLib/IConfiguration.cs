/*
 * A configuration source with a name, a ReadConfig call to load it, its app settings and
 * connection strings, and the XML of any section by name.
 */
#region

using System.Collections.Specialized;
using System.Configuration;

#endregion

namespace MyLib {
  /// <summary>
  /// 配置源
  /// </summary>
  public interface IConfiguration {
    /// <summary>
    /// 读取配置
    /// </summary>
    void ReadConfig();

    NameValueCollection AppSettings { get; set; }

    ConnectionStringSettingsCollection ConnectionStrings { get; set; }

    /// <summary>
    /// 获得指定配置段的XML
    /// </summary>
    string GetSection(string sectionName);

    string Name { get; }
  }
}
