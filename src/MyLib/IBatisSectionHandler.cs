/*
 * Hands a section's XmlNode back unchanged, so AppConfiguration.GetSection can return its inner
 * XML.
 */
#region

using System.Xml;
using System.Configuration;
using MyLib;

#endregion

namespace MyLib {
  /// <summary>
  ///配置节处理程序
  /// </summary>
  public class IBatisSectionHandler: IConfigurationSectionHandler {
    /// <summary>
    /// 创建配置节
    /// </summary>
    public object Create(object parent, object configContext, System.Xml.XmlNode section) {
      return section;
    }
  }
}
