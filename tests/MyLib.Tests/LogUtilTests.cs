/*
 * Checks LogUtil end to end. Messages go through the built-in log4net configuration into log.txt,
 * error.txt and sql.txt in the base directory's log folder, and the tests read those files back. A
 * MemoryAppender attached to the root logger captures events for exact checks of logger name,
 * level and rendered text. Each message carries a fresh GUID, so text left in the files by earlier
 * runs cannot satisfy an assertion.
 */
using System;
using System.IO;
using log4net.Appender;
using log4net.Core;
using log4net.Repository.Hierarchy;
using Xunit;

namespace MyLib.Tests
{
    /// <summary>The tests' config has no log4net section and no log4netFile, so the built-in configuration is used.</summary>
    public class LogUtilTests
    {
        /// <summary>
        /// FileShare.ReadWrite lets this read share the file with the appender, which may still
        /// hold it open for writing.
        /// </summary>
        internal static string Read(string name)
        {
            string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "log", name);
            using (StreamReader reader = new StreamReader(new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
                return reader.ReadToEnd();
        }

        [Fact]
        public void WritesLevelsToTheBuiltInFiles()
        {
            string mark = Guid.NewGuid().ToString("N");
            LogUtil.Info("info " + mark);
            LogUtil.InfoFormat("format {0} " + mark, 42);
            LogUtil.Info(typeof(LogUtilTests), "typed " + mark);
            LogUtil.Debug("debug " + mark);
            LogUtil.Warn("warn " + mark);
            LogUtil.ErrorFormat("errorformat {0} " + mark, 7);
            try
            {
                throw new InvalidOperationException("failed " + mark);
            }
            catch (Exception e)
            {
                LogUtil.Error(e);
            }

            // The info file holds the INFO events but neither the DEBUG nor the WARN one. Untyped
            // calls log under the "MyLib" logger, and the typed call logs under the type's full
            // name.
            string info = Read("log.txt");
            Assert.Contains("INFO  MyLib -  [(null)] info " + mark, info);
            Assert.Contains(" [(null)] format 42 " + mark, info);
            Assert.Contains("INFO  MyLib.Tests.LogUtilTests -  [(null)] typed " + mark, info);
            Assert.DoesNotContain("debug " + mark, info);
            Assert.DoesNotContain("warn " + mark, info);

            string error = Read("error.txt");
            // A logged exception goes to error.txt with the marker characters before its message
            // and the stack trace after it. ErrorFormat writes the same level without the marker.
            Assert.Contains("ERROR MyLib - \u00a1\u00ef [(null)] failed " + mark, error);
            Assert.Contains("at MyLib.Tests.LogUtilTests.WritesLevelsToTheBuiltInFiles", error);
            Assert.Contains("ERROR MyLib -  [(null)] errorformat 7 " + mark, error);

            // A failing statement still writes its SQL to sql.txt with the parameter value inlined
            // in quotes, and the DbException still reaches the caller.
            Assert.ThrowsAny<System.Data.Common.DbException>(() => DataAccess.Instance().ExecuteNonQuery("DELETE FROM NoSuchTable WHERE Id = @Id", mark));
            Assert.Contains("CommandSQL:DELETE FROM NoSuchTable WHERE Id = '" + mark + "'", Read("sql.txt"));
        }

        [Fact]
        public void NamedLoggersAndErrorMarkers()
        {
            MemoryAppender memory = new MemoryAppender();
            // Every logger in this repository passes its events to the root, so an appender on the
            // root also sees the named "audit" logger. The appender is removed in finally so later
            // tests do not collect into it.
            Hierarchy hierarchy = (Hierarchy)LogUtil.InnerLog.Logger.Repository;
            hierarchy.Root.AddAppender(memory);
            try
            {
                LogUtil.Warn("audit", "named");
                LogUtil.Fatal(typeof(LogUtilTests), "fatal");
                LogUtil.Error("audit", new ArgumentException("bad"));
                LoggingEvent[] events = memory.GetEvents();
                Assert.Equal(new[] { "audit", "MyLib.Tests.LogUtilTests", "audit" }, Array.ConvertAll(events, e => e.LoggerName));
                Assert.Equal(" [(null)] named", events[0].RenderedMessage);
                Assert.Equal(Level.Fatal, events[1].Level);
                // Fatal messages carry the same marker as logged exceptions, while the Warn
                // message has only the user slot.
                Assert.Equal("\u00a1\u00ef [(null)] fatal", events[1].RenderedMessage);
                Assert.IsType<ArgumentException>(events[2].ExceptionObject);
            }
            finally
            {
                hierarchy.Root.RemoveAppender(memory);
            }
        }

        [Fact]
        public void LogsInARequestBeforeItsUserIsSet()
        {
            // A fresh domain, so that this one's System.Web keeps no request.
            Assert.Equal(" [(null)] early", FreshDomain.Run(LogInARequestWithNoUser, "message"));
        }

        /// <summary>
        /// Runs inside the fresh domain. It sets an HttpContext whose request has no user, logs
        /// once, then stores the rendered text under "message" for FreshDomain.Run to return. The
        /// user slot must still render as "(null)" there.
        /// </summary>
        private static void LogInARequestWithNoUser()
        {
            MemoryAppender memory = new MemoryAppender();
            ((Hierarchy)LogUtil.InnerLog.Logger.Repository).Root.AddAppender(memory);
            System.Web.HttpContext.Current = new System.Web.HttpContext(new System.Web.HttpRequest("", "http://localhost/", ""), new System.Web.HttpResponse(TextWriter.Null));
            LogUtil.Warn("audit", "early");
            AppDomain.CurrentDomain.SetData("message", memory.GetEvents()[0].RenderedMessage);
        }
    }
}
