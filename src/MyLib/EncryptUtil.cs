/*
 * Encrypts strings with DES in its default CBC mode under the first eight characters of the static
 * Key and a fixed IV, carrying the ciphertext as Base64. Decrypt reverses Encrypt only while Key
 * and the IV are the same for both calls, so changing Key leaves earlier ciphertext unreadable.
 */
using System;
using System.Text;
using System.IO;
using System.Security.Cryptography;

namespace MyLib
{

    /// <summary>
    /// 
    /// EncryptUtil ，提供得加密解没方法
    /// 
    /// </summary>
    public class EncryptUtil
    {
        /// <summary>
        /// Public and writable, and read at every call. It needs at least eight characters or
        /// Substring throws. Those eight must also encode to exactly eight UTF-8 bytes, the DES key
        /// size, or creating the encryptor fails.
        /// </summary>
        public static string Key = "PLACEHOLDER_KEY";
        /// <summary>
        /// To encrypt stars
        /// </summary>
        /// <param name="strText">To encrypt text </param>
        /// <returns>encrypted text</returns>
        public static string Encrypt(string strText)
        {
            byte[] byKey = new byte[0];
            byte[] iv = { 0x12, 0x34, 0x56, 0x78, 0x90, 0xAB, 0xCD, 0xEF };

            try
            {
                byKey = Encoding.UTF8.GetBytes(Key.Substring(0, 8));
                DESCryptoServiceProvider des = new DESCryptoServiceProvider();
                byte[] inputByteArray = Encoding.UTF8.GetBytes(strText);
                MemoryStream ms = new MemoryStream();
                CryptoStream cs = new CryptoStream(ms, des.CreateEncryptor(byKey, iv), CryptoStreamMode.Write);
                cs.Write(inputByteArray, 0, inputByteArray.Length);
                // FlushFinalBlock adds the default PKCS7 padding, so the output rounds up to the
                // next multiple of 8. A 5-byte input gives 8 bytes, and an 8-byte input gives 16
                // bytes, which is 24 Base64 characters.
                cs.FlushFinalBlock();
                string str = System.Convert.ToBase64String(ms.ToArray());
                return str;
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// To decrypt stars
        /// </summary>
        /// <param name="strText">To decrypt text</param>
        /// <returns>decrypted text</returns>
        public static string Decrypt(string strText)
        {
            byte[] byKey = new byte[0];
            byte[] iv = { 0x12, 0x34, 0x56, 0x78, 0x90, 0xAB, 0xCD, 0xEF };
            // A null strText throws here. The array is replaced by the decoded bytes below.
            byte[] inputByteArray = new byte[strText.Length];
            try
            {
                byKey = System.Text.Encoding.UTF8.GetBytes(Key.Substring(0, 8));
                DESCryptoServiceProvider des = new DESCryptoServiceProvider();
                // Text that is not Base64 throws FormatException. A wrong key or altered
                // ciphertext usually fails at FlushFinalBlock when the padding does not check out.
                inputByteArray = Convert.FromBase64String(strText);
                MemoryStream ms = new MemoryStream();
                CryptoStream cs = new CryptoStream(ms, des.CreateDecryptor(byKey, iv), CryptoStreamMode.Write);
                cs.Write(inputByteArray, 0, inputByteArray.Length);
                cs.FlushFinalBlock();
                Encoding encoding = Encoding.UTF8;
                return encoding.GetString(ms.ToArray());
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
