#region


#endregion

namespace MyLib.Configuration {
  /// <summary>
  /// 默认加密，不做转换
  /// </summary>
  public class DefaultEncrypt:IEncrypt {
    /// <summary>
    /// 加密
    /// </summary>
    public string Encrypt(string strText) {
      // Pass-through default, used when no IEncrypt service is registered. Values are read as
      // stored.
      return strText;
    }

    /// <summary>
    /// 解密
    /// </summary>
    public string Decrypt(string strText) {
      return strText;
    }
  }
}
