/*
 * Reads resources embedded in an assembly, either as a raw Stream or decoded into a
 * System.Drawing.Image. The Type overload finds the assembly through the type. The string overload
 * loads the assembly by name and returns null on any load failure. A resource name that matches
 * nothing gives a null stream, which GetResourceImage passes on as a null image.
 */
using System;
using System.IO;
using System.Reflection;
using System.Drawing;

namespace MyLib
{
    /// <summary>
    /// 资源工具
    /// </summary>
    public class ResourceUtil
    {
        /// <summary>
        /// 获取资源的Image
        /// </summary>
        /// <param name="type">类型</param>
        /// <param name="resourceName">资源名</param>
        /// <returns>Image</returns>
        public static System.Drawing.Image GetResourceImage(System.Type type, string resourceName)
        {
            Stream stream = GetResourceStream(type, resourceName);
            if (stream != null)
            {

                // Image.FromStream needs its stream to stay open for the image's lifetime, so the
                // stream is not disposed here.
                return Image.FromStream(stream);
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// 获取资源的Stream
        /// </summary>
        /// <param name="type">类型</param>
        /// <param name="resourceName">资源名</param>
        /// <returns>Stream</returns>
        public static Stream GetResourceStream(System.Type type, string resourceName)
        {
            Assembly assembly = Assembly.Load(type.Assembly.FullName);
            // Resource names must match exactly, including case; an unknown name gives null.
            Stream stream = assembly.GetManifestResourceStream(resourceName);

            return stream;
        }

        /// <summary>
        /// 获取资源的Stream
        /// </summary>
        /// <param name="assemblyName">程序集名称</param>
        /// <param name="resourceName">资源名</param>
        /// <returns>Stream</returns>
        public static Stream GetResourceStream(string assemblyName, string resourceName)
        {
            try
            {
                // Any load failure, such as an unknown assembly name, is swallowed by the catch
                // below, and null is returned.
                Assembly assembly = Assembly.Load(assemblyName);

                if (assembly != null)
                {
                    Stream stream = assembly.GetManifestResourceStream(resourceName);
                    return stream;
                }
            }
            catch { }

            return null;
        }
    }
}
