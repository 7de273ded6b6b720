/*
 * Converts objects to and from XML with XmlSerializer, JSON with Json.NET, and binary with
 * BinaryFormatter. Results come as in-memory strings or streams, and XML can also go to and from
 * files. The XML string paths rely on StringUtil for the UTF-8 step: serializing writes to a
 * MemoryStream that GetString decodes, and deserializing wraps the string's UTF-8 bytes with
 * GetStream. Methods that return a stream rewind it to position 0 first, while methods that take a
 * stream read from its current position. Each generic overload calls the matching Type-based
 * method and casts the result to T.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.IO;
using System.Xml.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using Newtonsoft.Json;

namespace MyLib
{
    /// <summary>
    /// 序列化工具事
    /// 提供各种序列化工具。
    /// </summary>
    public class SerializeUtil
    {
        /// <summary>
        /// Xml序列化
        /// </summary>
        /// <param name="obj">需要序列化的对象</param>
        public static string XMLSerialize(object obj)
        {
            // XmlSerializer writes UTF-8 to the stream, the same encoding that
            // StringUtil.GetString decodes. The object's type must be one XmlSerializer accepts,
            // such as a public type with a parameterless constructor.
            XmlSerializer output = new XmlSerializer(obj.GetType());
            MemoryStream stream = new MemoryStream();
            output.Serialize(stream, obj);
            stream.Position = 0;
            return StringUtil.GetString(stream);
        }

        /// <summary>
        /// Xml反序列化
        /// </summary>
        /// <param name="xmlString">xml字符串</param>
        public static T XMLDeserialize<T>(string xmlString) where T : class
        {
            // The string becomes a UTF-8 MemoryStream at position 0. T decides which serializer is
            // built, so the XML root must match what XmlSerializer writes for T.
            Stream value = StringUtil.GetStream(xmlString);

            return (T)XMLDeserialize(value,typeof(T));
        }

        /// <summary>
        /// 把一个对象序列化成流
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static System.IO.Stream XMLSerializeForStream(object value)
        {
            XmlSerializer output = new XmlSerializer(value.GetType());
            MemoryStream stream = new MemoryStream();
            output.Serialize(stream, value);
            // The stream is rewound so that the caller can read it, or pass it to XMLDeserialize,
            // from the start.
            stream.Position = 0;

            return stream;
        }

        public static object XMLDeserialize(Stream value,Type type)
        {
            // A new serializer is built on every call. Deserialize throws an
            // InvalidOperationException when the XML does not fit the type.
            XmlSerializer input = new XmlSerializer(type);

            return input.Deserialize(value);
        }

        public static T XMLDeserialize<T>(Stream value) where T : class
        {
            return (T)XMLDeserialize(value, typeof(T));
        }

        /// <summary>
        /// JSon 序列化
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public static string JsonSerialize(object obj)
        {
            // Uses Json.NET's default settings; a null object is written as the text null.
            string jsonText = JsonConvert.SerializeObject(obj);
            return jsonText;
        }

        /// <summary>
        /// JSon反序列化
        /// </summary>
        /// <param name="json"></param>
        /// <returns></returns>
        public static T JsonDeserialize<T>(string json) where T : class
        {
            // Uses Json.NET's default settings; the JSON text null gives a null T.
            return JsonConvert.DeserializeObject<T>(json);
        }

        /// <summary>
        /// 流序列化
        /// </summary>
        /// <param name="value">值</param>
        public static System.IO.Stream StreamSerialize(object value)
        {
            // Every object in the graph must be serializable by BinaryFormatter, or Serialize
            // throws before anything is returned.
            BinaryFormatter formatter = new BinaryFormatter();
            MemoryStream stream = new MemoryStream();
            formatter.Serialize(stream, value);
            stream.Position = 0;

            return stream;
        }

        /// <summary>
        /// 流反序列化
        /// </summary>
        /// <param name="value">值</param>
        public static object StreamDeserialize(System.IO.Stream value)
        {
            BinaryFormatter formatter = new BinaryFormatter();

            // Reads one object graph from the stream's current position; the stream stays open for
            // the caller.
            return formatter.Deserialize(value);
        }

        /// <summary>
        /// 流反序列化
        /// </summary>
        /// <param name="value">值</param>
        public static T StreamDeserialize<T>(System.IO.Stream value) where T : class
        {
            BinaryFormatter formatter = new BinaryFormatter();

            // Throws an InvalidCastException when the stored object is not a T.
            return (T)formatter.Deserialize(value);
        }

        /// <summary>
        /// 序列化
        /// 注意：需要对象里的字段都是能序列化的。
        /// </summary>
        /// <param name="value">对象</param>
        /// <param name="fileName">文件名</param>
        public static void FileSerialize(string fileName, object value)
        {
            FileStream stream = null;        // 用于读取和写入操作的文件流

            try
            {
                // The serializer is built before the file is opened, so a type that cannot be
                // serialized fails without creating or truncating the file.
                XmlSerializer formatter = new XmlSerializer(value.GetType());
                // FileMode.Create truncates an existing file, so a failure during Serialize leaves
                // a partly written file behind.
                stream = new FileStream(fileName, FileMode.Create, FileAccess.Write);
                formatter.Serialize(stream, value);
            }
            catch
            {
                // Only rethrows, which keeps the stack trace; the finally block closes the file.
                throw;
            }
            finally
            {
                if (stream != null)
                {
                    stream.Close();
                }
            }
        }

        /// <summary>
        /// 反序列化对象
        /// 注意：需要对象里的字段都是能序列化的。
        /// </summary>
        /// <param name="fileName">文件名</param>
        /// <returns>返回序列化对象</returns>
        public static object FileDeserialize(string fileName,Type type)
        {
            FileStream stream = null;        // 用于读取和写入操作的文件流

            try
            {
                XmlSerializer formatter = new XmlSerializer(type);
                // FileMode.Open throws a FileNotFoundException when the file is missing. The
                // finally block closes the stream once Deserialize has returned or thrown.
                stream = new FileStream(fileName, FileMode.Open, FileAccess.Read);
                return formatter.Deserialize(stream);
            }
            catch
            {
                throw;
            }
            finally
            {
                if (stream != null)
                {
                    stream.Close();
                }
            }
        }

        public static T FileDeserialize<T>(string fileName) where T : class
        {
            // Throws an InvalidCastException when the XML was read as a type that is not T.
            return (T)FileDeserialize(fileName,typeof(T));
        }


    }
}
