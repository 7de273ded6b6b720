/*
 * A pair of string methods for encrypting and decrypting text.
 */
namespace MyLib {
  /// <summary>
  /// 配置值的加密解密
  /// </summary>
  public interface IEncrypt {
    string Encrypt(string strText);

    string Decrypt(string strText);
  }
}
