/*
 * Configures log4net once per process. It reads a file named in the log4netFile app setting, or
 * else the config file's log4net section, or else the built-in XML. The _configed flag makes every
 * later Config call do nothing.
 */
using System;
using System.IO;
using System.Configuration;
using log4net.Config;

namespace MyLib
{
    /// <summary>
    /// log4net配置管理器。
    /// 
    /// 配置log4net有2种方法：
    /// 1、在Web或window配置文件中的<configSections></configSections>与<configuration></configuration>节点之后，添加<log4net></log4net>节点。
    ///    并在主程序AssemblyInfo.cs文件中，添加类似[assembly: XmlConfigurator(ConfigFileExtension="config",Watch=true)]程序集特性。
    /// 2、使用XmlConfigurator.Configure方法，有2种方法：
    /// 　　2.1、xml直接写在了项目里面，也可以放在外界的文件夹中, 效果一样。
    /// 　　2.2、Configure()方法有二个重载：
    /// 　　　　第一个使用默认web.config或exe.config文件中的<log4net></log4net>元素节点，
    /// 　　　　第二个使用日志配置文件路径的FileInfo对象。
    /// </summary>
    internal static class Log4netConfigurator
    {
        /// <summary>
        /// Set before any configuring, so a failed attempt, such as a missing file, is never
        /// retried by a later call.
        /// </summary>
        private static bool _configed = false;

        /// <summary>
        /// Root logs at DEBUG to the info and error appenders, but their range filters pass only
        /// INFO and only ERROR. DEBUG, WARN and FATAL from ordinary loggers are therefore written
        /// to neither file. IBatisNet and ExecuteQuery send only ERROR to the error file, and
        /// ExecuteNonQuery sends DEBUG and above, unfiltered, to the sql file. additivity='false'
        /// keeps these three out of root's appenders.
        /// </summary>
        private const string CONFIG_XML = @"<?xml version='1.0' encoding='utf-8' ?>
                                <configuration>
	                                <log4net>
                                        <root>
                                            <level value='DEBUG'/>
                                            <appender-ref ref='InfoLogFileAppender'/>
                                            <appender-ref ref='ErrorLogFileAppender'/>
                                        </root>
                                        <logger name='IBatisNet' additivity='false'>
                                            <level value='ERROR'/>
                                            <appender-ref ref='ErrorLogFileAppender'/>
                                        </logger>
                                        <logger name='ExecuteNonQuery' additivity='false'>
                                            <level value='DEBUG'/>
                                            <appender-ref ref='SqlLogFileAppender'/>
                                        </logger>
                                        <logger name='ExecuteQuery' additivity='false'>
                                            <level value='ERROR'/>
                                            <appender-ref ref='ErrorLogFileAppender'/>
                                        </logger>
                                        <appender name='InfoLogFileAppender' type='log4net.Appender.RollingFileAppender'>
                                            <param name='File' value='log\log.txt'/>
                                            <param name='AppendToFile' value='true'/>
                                            <param name='MaxSizeRollBackups' value='50'/>
                                            <param name='MaximumFileSize' value='1000KB'/>
                                            <param name='RollingStyle' value='Size'/>
                                            <param name='StaticLogFileName' value='true'/>
                                            <layout type='log4net.Layout.PatternLayout'>
                                                <param name='ConversionPattern' value='%d [%t] %-5p %c - %m%n'/>
                                            </layout>
                                            <filter type='log4net.Filter.LevelRangeFilter'>
                                                <param name='LevelMin' value='INFO'/>
                                                <param name='LevelMax' value='INFO'/>
                                            </filter>
                                        </appender>
                                        <appender name='SqlLogFileAppender' type='log4net.Appender.RollingFileAppender'>
                                            <param name='File' value='log\sql.txt'/>
                                            <param name='AppendToFile' value='true'/>
                                            <param name='MaxSizeRollBackups' value='50'/>
                                            <param name='MaximumFileSize' value='1000KB'/>
                                            <param name='RollingStyle' value='Size'/>
                                            <param name='StaticLogFileName' value='true'/>
                                            <layout type='log4net.Layout.PatternLayout'>
                                                <param name='ConversionPattern' value='%d [%t] %-5p %c - %m%n'/>
                                            </layout>
                                        </appender>
                                        <appender name='ErrorLogFileAppender' type='log4net.Appender.RollingFileAppender'>
                                            <param name='File' value='log\error.txt'/>
                                            <param name='AppendToFile' value='true'/>
                                            <param name='MaxSizeRollBackups' value='50'/>
                                            <param name='MaximumFileSize' value='1000KB'/>
                                            <param name='RollingStyle' value='Size'/>
                                            <param name='StaticLogFileName' value='true'/>
                                            <layout type='log4net.Layout.PatternLayout'>
                                                <param name='ConversionPattern' value='%d [%t] %-5p %c - %m%n'/>
                                            </layout>
                                            <filter type='log4net.Filter.LevelRangeFilter'>
                                                <param name='LevelMin' value='ERROR'/>
                                                <param name='LevelMax' value='ERROR'/>
                                            </filter>
                                        </appender>
                                    </log4net>
                                </configuration>";

        /// <summary>
        /// Every appender in the built-in XML rolls by size at 1000KB and keeps up to 50 backups.
        /// StaticLogFileName keeps the live file's name fixed under the log folder while older
        /// files get numbered suffixes.
        /// </summary>
        public static void Config()
        {
            //log4net只配置一次
            if (!_configed)
            {
                _configed = true;


                //1、从AppSettings配置节点读取log4netFile路径；
                //2、如果配置了，从指定文件初始化；
                //3、如果没有配置，从log4net配置节点初始化；
                //4、如果log4net节点也为空，读取默认配置；


                string log4netFile = ConfigurationManager.AppSettings["log4netFile"];

                // A missing or empty log4netFile setting falls through to the config file's
                // log4net section.
                if (string.IsNullOrEmpty(log4netFile))
                {
                    //从log4net节点读取配置
                    object configuration = ConfigurationManager.GetSection("log4net");

                    //如果没有读取log4net配置，读取默认配置
                    if (configuration == null || ConvertUtil.ToString(configuration) == "<log4net></log4net>")
                    {
                        MemoryStream logConfigStream = StringUtil.GetStream(CONFIG_XML);
                        XmlConfigurator.Configure(logConfigStream);
                    }
                    else
                    {
                        // The parameterless overload reads the log4net section of the
                        // application's own config file.
                        XmlConfigurator.Configure();
                    }
                }
                else
                {
                    // Given "/conf/log4net.config", the slashes become backslashes and the leading
                    // one is trimmed, giving "conf\log4net.config" under the base directory.
                    // Without the trim, Path.Combine would return the rooted second path and drop
                    // the base directory.
                    log4netFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, log4netFile.Replace('/', '\\').TrimStart('\\'));

                    FileInfo fileInfo = new FileInfo(log4netFile);
                    if (!File.Exists(log4netFile))
                    {
                        // The message is the full resolved path. Since _configed is already true,
                        // this exception is thrown only on the first call.
                        throw new FileNotFoundException(fileInfo.FullName);
                    }
                    // The file is read once. Later edits to it are not picked up by this call.
                    XmlConfigurator.Configure(fileInfo);
                }
            }
        }

    }
}
