// Stand-in for iBATIS.NET's logging entry points: the adapter MyLib sets hands the mapper's loggers to log4net.
using System;
using System.Collections.Specialized;

namespace IBatisNet.Common.Logging
{
    public interface ILoggerFactoryAdapter
    {
        log4net.ILog GetLogger(Type type);
    }

    public static class LogManager
    {
        public static ILoggerFactoryAdapter Adapter { get; set; }

        /// <summary>Null while no adapter is set: the mapper then logs nothing.</summary>
        public static log4net.ILog GetLogger(Type type)
        {
            return Adapter == null ? null : Adapter.GetLogger(type);
        }
    }
}

namespace IBatisNet.Common.Logging.Impl
{
    /// <summary>Loggers from log4net, configured by the application itself (configType EXTERNAL).</summary>
    public class Log4NetLoggerFA : ILoggerFactoryAdapter
    {
        public Log4NetLoggerFA(NameValueCollection properties)
        {
        }

        public log4net.ILog GetLogger(Type type)
        {
            return log4net.LogManager.GetLogger(type);
        }
    }
}
