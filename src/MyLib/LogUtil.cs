/*
 * Wraps log4net behind static methods. Each call writes either to a shared logger named "MyLib" or
 * to a logger fetched by name or type for that call. GetMessage prefixes every message with the
 * current web user's name, or "(null)" outside a request. Error and Fatal messages get an extra
 * marker in front of that prefix, except for ErrorFormat. The static constructor fetches the
 * shared logger and runs Log4netConfigurator.Config once, before any logging method body executes.
 */
using System;
using log4net;
using log4net.Config;
using log4net.Repository;
using log4net.Appender;
using System.Web;

namespace MyLib
{
    /// <summary>
    /// 日志工具
    /// <remarks>系统预定义使用MyLib命名空间，在业务逻辑使用自定义名称</remarks>
    /// </summary>
    public static class LogUtil
    {
        private static ILog _log;

        static LogUtil()
        {
            if (_log == null)
            {
                _log = LogManager.GetLogger("MyLib");
            }

            // As part of the static constructor, this configuration step runs once per application
            // domain.
            Log4netConfigurator.Config();
        }

        /// <summary>
        /// 内部使用日志记录器
        /// </summary>
        public static ILog InnerLog
        {
            get
            {
                return _log;
            }
        }

        #region Debug
        public static void Debug(string message)
        {

            // Debug, Info and Warn add only the user prefix, while Error and Fatal use
            // GetExceptionMessage to add the marker as well.
            _log.Debug(GetMessage(message));

        }

        public static void Debug(string name, String message)
        {
            // A new logger lookup is made on every call with this name; nothing is cached in this
            // class.
            ILog log = LogManager.GetLogger(name);
            log.Debug(GetMessage(message));
        }

        public static void Debug(Type type, String message)
        {
            ILog log = LogManager.GetLogger(type);
            log.Debug(GetMessage(message));
        }
        #endregion

        #region Info
        public static void Info(string message)
        {

            _log.Info(GetMessage(message));

        }

        public static void Info(Type type, String message)
        {
            ILog log = LogManager.GetLogger(type);
            log.Info(GetMessage(message));
        }

        public static void Info(string name, String message)
        {
            ILog log = LogManager.GetLogger(name);
            log.Info(GetMessage(message));
        }


        public static void InfoFormat(string message, params object[] objs)
        {
            // The user prefix is added before string.Format, so placeholders such as {0} in
            // message are filled from objs.
            message = string.Format(GetMessage(message), objs);
            _log.Info(message);
        }
        #endregion

        #region Warn
        public static void Warn(string message)
        {
            _log.Warn(GetMessage(message));
        }

        public static void Warn(Type type, String message)
        {
            ILog log = LogManager.GetLogger(type);
            log.Warn(GetMessage(message));
        }

        public static void Warn(string name, String message)
        {
            ILog log = LogManager.GetLogger(name);
            log.Warn(GetMessage(message));
        }

        #endregion

        #region Error
        public static void Error(string message)
        {
            // Plain-text errors also get the marker, even though no exception is involved.
            _log.Error(GetExceptionMessage(message));
        }

        public static void ErrorFormat(string message, params object[] objs)
        {
            message = string.Format(GetMessage(message), objs);
            // Unlike the other Error overloads, ErrorFormat uses GetMessage, so its output carries
            // no marker.
            _log.Error(message);
        }

        public static void Error(Type type, String message)
        {
            ILog log = LogManager.GetLogger(type);
            log.Error(GetExceptionMessage(message));
        }

        public static void Error(string name, String message)
        {
            ILog log = LogManager.GetLogger(name);
            log.Error(GetExceptionMessage(message));
        }

        public static void Error(Exception e)
        {
            // Passing e lets appenders render the exception and its stack trace, while the message
            // text is e.Message with the prefixes.
            _log.Error(GetExceptionMessage(e.Message), e);
        }

        public static void Error(Type type, Exception e)
        {
            ILog log = LogManager.GetLogger(type);
            log.Error(GetExceptionMessage(e.Message), e);
        }

        public static void Error(string name, Exception e)
        {
            ILog log = LogManager.GetLogger(name);
            log.Error(GetExceptionMessage(e.Message), e);
        }
        #endregion

        #region Fatal
        public static void Fatal(String message)
        {
            _log.Fatal(GetExceptionMessage(message));
        }

        public static void Fatal(Exception e)
        {
            _log.Fatal(GetExceptionMessage(e.Message), e);
        }

        public static void Fatal(Type type, String message)
        {
            ILog log = LogManager.GetLogger(type);
            log.Fatal(GetExceptionMessage(message));
        }

        public static void Fatal(string name, String message)
        {
            ILog log = LogManager.GetLogger(name);
            log.Fatal(GetExceptionMessage(message));
        }

        public static void Fatal(Type type, Exception e)
        {
            ILog log = LogManager.GetLogger(type);
            log.Fatal(GetExceptionMessage(e.Message), e);
        }

        public static void Fatal(string name, Exception e)
        {
            ILog log = LogManager.GetLogger(name);
            log.Fatal(GetExceptionMessage(e.Message), e);
        }
        #endregion


        /// <summary>
        /// 在消息前加上当前用户名
        /// </summary>
        /// <returns></returns>
        private static string GetMessage(string message)
        {
            // "(null)" is kept when there is no HttpContext, such as on a background thread or in
            // a non-web host.
            string name = "(null)";
            // Early in a request no user is set yet, which also gives "(null)".
            if (System.Web.HttpContext.Current != null && System.Web.HttpContext.Current.User != null)
            {
                // An anonymous request has an empty Identity.Name, which produces " [] " as the
                // prefix.
                name = System.Web.HttpContext.Current.User.Identity.Name;
            }

            // Outside a request, the message "saved" becomes " [(null)] saved".
            return " [" + name + "] " + message;
        }

        /// <summary>
        /// 添加一个标识，表示此消息是由未处理异常引发的，可能是错误。
        /// </summary>
        /// <param name="message"></param>
        /// <returns></returns>
        private static string GetExceptionMessage(string message)
        {
            // The marker goes in front of the user prefix, so it leads the logged text.
            return "¡ï" + GetMessage(message);
        }
    }
}
