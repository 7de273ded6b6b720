/*
 * String and stream helpers built on UTF-8. They convert between text, byte streams and Base64,
 * compute an MD5 hex digest, take left and right substrings, copy streams, and compare strings
 * ignoring case and surrounding whitespace. They also make simple HTTP GET and POST calls that
 * return the response body as text. SerializeUtil uses GetString and GetStream to turn its
 * MemoryStream output into strings and back. The class holds no state; each call creates its own
 * hash object or request.
 */
using System;
using System.Data;
using System.IO;
using System.Text;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

namespace MyLib
{
    /// <summary>
    /// 字符串工具类
    /// </summary>
    public static class  StringUtil
    {
        /// <summary>
        /// 获得字符串
        /// </summary>
        /// <param name="stream"></param>
        /// <returns></returns>
        public static string GetString(MemoryStream stream)
        {
            // ToArray copies the whole buffer whatever the Position, so a stream that has already
            // been read to its end still returns all its text.
            return Encoding.UTF8.GetString(stream.ToArray());
        }

        public static System.IO.MemoryStream GetStream(string value)
        {
            // Wraps the UTF-8 bytes in a MemoryStream at position 0. A stream built over an array
            // this way cannot grow.
            byte[] buffer = System.Text.Encoding.UTF8.GetBytes(value);
            MemoryStream stream = new MemoryStream(buffer);

            return stream; 
        }

        /// <summary>
        /// BASE64字符串转为字符串
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static string FromBase64String(string value)
        {
            // value must be valid Base64 of UTF-8 text, and malformed Base64 throws a
            // FormatException. For example, "YWJj" gives "abc".
            return System.Text.Encoding.UTF8.GetString(System.Convert.FromBase64String(value));
        }

        /// <summary>
        /// 加密字符串
        /// MD5.
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static string MD5Encrypt(string value)
        {
            System.Security.Cryptography.MD5 md5 = new System.Security.Cryptography.MD5CryptoServiceProvider();

            // The hash is taken over the UTF-8 bytes. BitConverter writes them as "XX-XX-…", and
            // removing the dashes leaves 32 uppercase hex characters. This is a one-way digest, so
            // the original text cannot be recovered from it.
            string txt = System.BitConverter.ToString(md5.ComputeHash(System.Text.Encoding.UTF8.GetBytes(value)));
            txt = txt.Replace("-", "");
            return txt;
        }

        /// <summary>
        /// 字符串转为BASE64字符串
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static string ToBase64String(string value)
        {
            byte[] buffer = System.Text.Encoding.UTF8.GetBytes(value);
            // For example, "abc" encodes to "YWJj".
            return System.Convert.ToBase64String(buffer);
        }

        public static string ToBase64String(System.IO.MemoryStream stream)
        {
            // Encodes the whole buffer, whatever the stream's Position.
            return System.Convert.ToBase64String(stream.ToArray());
        }

        public static void CopyStream(Stream from, Stream to, Byte[] buffer)
        {
            // Copies until Read returns 0, which marks the end of the stream. Short reads are
            // written as they come, and to is flushed once at the end. buffer must not be empty:
            // with a zero-length buffer, Read returns 0 at once and nothing is copied.
            bool reading = true;

            while (reading)
            {
                Int32 count = from.Read(buffer, 0, buffer.Length);
                if (count > 0)
                {
                    to.Write(buffer, 0, count);
                }
                else
                {
                    to.Flush();
                    reading = false;
                }
            }
        }

        ///<summary>
        ///取字符串左字符串
        ///</summary>
        ///<param name ="value ">字符串 </param>
        ///<param name ="length">左子符串长度</param>
        ///<returns> 返回用户选择的字符串的左子串</returns>
        public static string Left(string value, int length)
        {
            // For example, Left("hello", 2) gives "he". A length that is negative or greater than
            // value.Length throws an ArgumentOutOfRangeException.
            return value.Substring(0, length);
        }

        ///<summary>
        ///取字符串右字符串
        ///</summary>
        ///<param name ="value ">字符串 </param>
        ///<param name ="length">右子符串长度</param>
        ///<returns> 返回用户选择的字符串的右子串</returns>
        public static string Right(string value, int length)
        {
            // For example, Right("hello", 2) starts at index 5 − 2 = 3 and gives "lo". A length
            // greater than value.Length makes the start negative, which throws.
            return value.Substring(value.Length - length);
        }

        public static string GetString(System.IO.Stream stream)
        {
            // Only MemoryStream content is decoded; any other kind of stream, and null, gives an
            // empty string. An argument declared as MemoryStream binds to the other overload
            // instead.
            if (stream is System.IO.MemoryStream)
            {
                return Encoding.UTF8.GetString(((System.IO.MemoryStream)stream).ToArray());
            }
            else
            {
                return "";
            }
        }

        public static bool AreEquals(string source, string dest)
        {
            // Both sides are trimmed and upper-cased before an ordinal comparison, so " Hello"
            // equals "HELLO ".
            return ConvertUtil.ToString(source).Trim().ToUpper() == ConvertUtil.ToString(dest).Trim().ToUpper();
        }

        /// <summary>
        /// 通过Http通讯获取字符串
        /// </summary>
        /// <param name="url">访问的URL</param>
        /// <param name="paras">要发送的字符串</param>
        /// <returns>从URL返回的字符串</returns>
        public static System.String XmlHttpGet(System.String url, System.String paras)
        {
            // A GET carries its data in the URL: paras is sent as the query string.
            if (!string.IsNullOrEmpty(paras))
            {
                // For example, "page?a=1" with "b=2" becomes "page?a=1&b=2", and "page" becomes
                // "page?b=2". paras is appended without escaping.
                url += (url.Contains("?") ? "&" : "?") + paras;
            }
            System.Net.HttpWebRequest myRequest = (System.Net.HttpWebRequest)System.Net.WebRequest.Create(url);
            myRequest.Method = "GET";
            myRequest.ContentType = "text/xml; charset=utf-8";

            // GetResponse throws a WebException for error statuses such as 404, so only successful
            // responses reach the reader.
            System.Net.WebResponse aspxResponse = myRequest.GetResponse();
            // The body is always decoded as UTF-8, whatever charset the server declares.
            System.IO.StreamReader asString = new System.IO.StreamReader(aspxResponse.GetResponseStream(), System.Text.Encoding.UTF8);

            // Closing the reader closes the response, also when the read fails.
            try
            {
                return asString.ReadToEnd();
            }
            finally
            {
                asString.Close();
            }
        }

        /// <summary>
        /// 发送XMLHTTP -> POST
        /// </summary>
        /// <param name="url">访问的URL</param>
        /// <param name="paras">要发送的字符串</param>
        /// <returns>URL返回的字符串</returns>
        public static System.String XmlHttpPost(System.String url, System.String paras)
        {
            System.Net.HttpWebRequest myRequest = (System.Net.HttpWebRequest)System.Net.WebRequest.Create(url);
            myRequest.Method = "POST";
            myRequest.ContentType = "text/xml; charset=utf-8";
            // ContentLength counts UTF-8 bytes, not characters; for example, "é" is 2 bytes. It
            // must be set before the request stream is opened.
            byte[] b = System.Text.Encoding.UTF8.GetBytes(paras);
            myRequest.ContentLength = b.Length;

            System.IO.Stream ps = myRequest.GetRequestStream();
            ps.Write(b, 0, b.Length);
            // The request stream is closed after the body is written and before GetResponse, which
            // finishes the request and waits for the reply.
            ps.Close();

            System.Net.WebResponse aspxResponse = myRequest.GetResponse();
            // As with GET, the response must have a success status and is decoded as UTF-8.
            System.IO.StreamReader asString = new System.IO.StreamReader(aspxResponse.GetResponseStream(), System.Text.Encoding.UTF8);

            // Closing the reader closes the response, also when the read fails.
            try
            {
                return asString.ReadToEnd();
            }
            finally
            {
                asString.Close();
            }
        }
    }
}
