/*
 * Exercises MyLib's ConfigurationManager, which layers the app config, Second.config and database
 * sources, and the ServiceContainer fed by the merged castle section. Tests change sources by
 * writing Second.config or rows of the COM_APPSETTINGS, COM_CONNECTIONSTRINGS and COM_SECTIONS
 * tables, then call ConfigurationManager.Reset so values are read again. Tests that write the file
 * restore it in finally to a bare cleared connectionStrings. The assertions fix the precedence:
 * for a setting, the app config beats the file and the file beats the database.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Xunit;

namespace MyLib.Tests
{
    /// <summary>
    /// The tests' config names Second.config (absent until written here) as FileConfig and its own
    /// "default" database as DatabaseConfig.
    /// </summary>
    public class ConfigurationTests
    {
        /// <summary>
        /// Lets Second.config hold a castle section, handled by MyLib.IBatisSectionHandler.
        /// </summary>
        private const string Sections = "<configSections><section name=\"castle\" type=\"MyLib.IBatisSectionHandler, MyLib\" /></configSections>";

        /// <summary>A castle section that only the second file holds.</summary>
        private const string LoudCastle = "<castle><components><component id=\"loud\" service=\"MyLib.Tests.IGreeter, MyLib.Tests\" type=\"MyLib.Tests.LoudGreeter, MyLib.Tests\" /></components></castle>";

        /// <summary>Lets a reload that the file watcher started finish (it reads the file), then writes the file.</summary>
        private static void WriteSecondConfig(string body)
        {
            Thread.Sleep(1000);
            File.WriteAllText("Second.config", "<?xml version=\"1.0\" encoding=\"utf-8\"?><configuration>" + body + "</configuration>");
        }

        /// <summary>Writes the file, lets the reload that a watched file starts finish, then resets.</summary>
        private static void ResetWithSecondConfig(string body)
        {
            WriteSecondConfig(body);
            Thread.Sleep(1000);
            ConfigurationManager.Reset();
        }

        [Fact]
        public void LayersAppFileAndDatabaseSources()
        {
            Assert.Equal("from app config", ConfigurationManager.AppSettings["Shared"]);
            Assert.Null(ConfigurationManager.AppSettings["FileOnly"]);

            DataAccess db = TestDb.ConfigTables();
            // Shared is now in all three sources and FileAndDb in file and database, so their
            // values after the reset show which source wins; DbOnly holds a value that only an
            // IEncrypt turns plain.
            foreach (string[] row in new[] { new[] { "Shared", "from database" }, new[] { "FileAndDb", "from database" }, new[] { "DbOnly", "b64:c2VjcmV0" } })
                db.ExecuteNonQuery("INSERT INTO COM_APPSETTINGS (NAME, VALUE) VALUES (@Name, @Value)", row[0], row[1]);
            // reports exists only in the database, together with its provider name.
            db.ExecuteNonQuery("INSERT INTO COM_CONNECTIONSTRINGS (NAME, CONNECTIONSTRING, PROVIDERNAME) VALUES (@Name, @Cs, @Provider)",
                "reports", "Data Source=/tmp/mylib-reports.db", "Mono.Data.Sqlite");
            // The file's connectionStrings starts with <clear />, redefines default and adds
            // fileDb; it also carries LoudCastle.
            ResetWithSecondConfig(Sections + "<appSettings><add key=\"Shared\" value=\"from file\" /><add key=\"FileOnly\" value=\"from file\" />"
                + "<add key=\"FileAndDb\" value=\"from file\" /></appSettings><connectionStrings><clear />"
                + "<add name=\"default\" connectionString=\"Data Source=/tmp/other.db\" /><add name=\"fileDb\" connectionString=\"Data Source=/tmp/file.db\" /></connectionStrings>"
                + LoudCastle);
            try
            {
                // The app config outranks file and database for Shared, while the file outranks
                // the database for FileAndDb.
                Assert.Equal("from app config", ConfigurationManager.AppSettings["Shared"]);
                Assert.Equal("from file", ConfigurationManager.AppSettings["FileOnly"]);
                Assert.Equal("from file", ConfigurationManager.AppSettings["FileAndDb"]);
                // No IEncrypt is registered yet, so DbOnly comes back exactly as stored.
                Assert.Equal("b64:c2VjcmV0", ConfigurationManager.AppSettings["DbOnly"]);
                // default keeps the app config's value even though the file clears the list and
                // defines its own default.
                Assert.Equal("Data Source=/tmp/mylib-tests.db", ConfigurationManager.ConnectionStrings["default"].ConnectionString);
                Assert.Equal("Data Source=/tmp/file.db", ConfigurationManager.ConnectionStrings["fileDb"].ConnectionString);
                Assert.Equal("Mono.Data.Sqlite", ConfigurationManager.ConnectionStrings["reports"].ProviderName);
                // The upper-case greeting shows that the component came from the file's castle
                // section.
                Assert.Equal("HELLO ANN", ((IGreeter)ServiceContainer.Instance().Resolve("loud")).Greet("Ann"));

                // Values pass through the IEncrypt that a castle section registers.
                string component = "<components><component id=\"{0}\" service=\"{1}\" type=\"{2}\" /></components>";
                string insert = "INSERT INTO COM_SECTIONS (SECTIONNAME, INNERXML, ISACTIVE) VALUES (@Name, @Xml, @Active)";
                db.ExecuteNonQuery(insert, "castle", string.Format(component, "encrypt", "MyLib.IEncrypt, MyLib", "MyLib.Tests.Base64Encrypt, MyLib.Tests"), "1");
                db.ExecuteNonQuery(insert, "castle", string.Format(component, "off", "MyLib.Tests.IGreeter, MyLib.Tests", "MyLib.Tests.LoudGreeter, MyLib.Tests"), "0");
                // This row names the type MyLib.Tests.Missing; the asserts below expect gone to be
                // left out of the merged section, as is the inactive off row above.
                db.ExecuteNonQuery(insert, "castle", string.Format(component, "gone", "MyLib.Tests.IGreeter, MyLib.Tests", "MyLib.Tests.Missing, MyLib.Tests"), "1");
                // This fragment has no service attribute and is still expected in the merged
                // section.
                db.ExecuteNonQuery(insert, "castle", "<components><component id=\"plain\" type=\"MyLib.Tests.LoudGreeter, MyLib.Tests\" /></components>", "1");
                // Reset is needed for the database fragments, and the IEncrypt among them, to take
                // part.
                ConfigurationManager.Reset();
                // The encrypt component registered Base64Encrypt as IEncrypt, so DbOnly now reads
                // back decrypted.
                Assert.Equal("secret", ConfigurationManager.AppSettings["DbOnly"]);
                // greeter is in none of the sources written here, loud comes from the file and
                // encrypt and plain from active database rows, so fragments from several sources
                // end up in one castle element.
                string castle = ConfigurationManager.GetSection("castle");
                Assert.StartsWith("<castle><components>", castle);
                Assert.Contains("\"greeter\"", castle);
                Assert.Contains("\"loud\"", castle);
                Assert.Contains("\"encrypt\"", castle);
                Assert.Contains("\"plain\"", castle);
                Assert.DoesNotContain("\"off\"", castle);
                Assert.DoesNotContain("\"gone\"", castle);
                // With no id, the IGreeter lookup gives the plain greeting, not the loud
                // component.
                Assert.Equal("Hello Ann", ServiceContainer.Instance().GetService<IGreeter>().Greet("Ann"));

                // A change to the file is picked up without a Reset call.
                WriteSecondConfig("<appSettings><add key=\"FileOnly\" value=\"changed\" /></appSettings>");
                Stopwatch watch = Stopwatch.StartNew();
                // Polls every 100 ms for up to 10 s while the file watcher reloads.
                while (ConfigurationManager.AppSettings["FileOnly"] != "changed" && watch.ElapsedMilliseconds < 10000)
                    Thread.Sleep(100);
                Assert.Equal("changed", ConfigurationManager.AppSettings["FileOnly"]);
            }
            finally
            {
                foreach (string table in new[] { "COM_APPSETTINGS", "COM_CONNECTIONSTRINGS", "COM_SECTIONS" })
                    db.ExecuteNonQuery("DELETE FROM " + table);
                ResetWithSecondConfig("<connectionStrings><clear /></connectionStrings>");
            }
            // After the cleanup the file no longer has FileOnly, and the reset dropped the old
            // value.
            Assert.Null(ConfigurationManager.AppSettings["FileOnly"]);
        }

        [Fact]
        public void AFirstCallToTheContainerServesTheSecondFilesComponents()
        {
            // The process's first call is spent, so a fresh domain with the tests' config makes it.
            WriteSecondConfig(Sections + LoudCastle);
            try
            {
                // GreetThroughTheContainer stores its result under greeting, the key passed to
                // Run.
                Assert.Equal("HELLO ANN", FreshDomain.Run(GreetThroughTheContainer, "greeting"));
            }
            finally
            {
                ResetWithSecondConfig("<connectionStrings><clear /></connectionStrings>");
            }
        }

        private static void GreetThroughTheContainer()
        {
            // Runs in the fresh domain, where this is the container's first call, so it must
            // already see the file's loud component.
            AppDomain.CurrentDomain.SetData("greeting", ServiceContainer.Instance().GetService<IGreeter>("loud").Greet("Ann"));
        }

        [Fact]
        public void AddedSourcesTakePartAfterReset()
        {
            string connectionString = "Data Source=/tmp/mylib-extra.db";
            DataAccess extra = TestDb.ConfigTables(new DataAccess(connectionString, "Mono.Data.Sqlite"));
            extra.ExecuteNonQuery("INSERT INTO COM_APPSETTINGS (NAME, VALUE) VALUES (@Name, @Value)", "ExtraOnly", "from extra database");
            ConfigurationManager.AddConfiguration(new MyLib.Configuration.DatabaseConfiguration(connectionString, "Mono.Data.Sqlite"));
            // Adding a source alone changes nothing; only the Reset below makes it take part.
            Assert.Null(ConfigurationManager.AppSettings["ExtraOnly"]);
            ConfigurationManager.Reset();
            Assert.Equal("from extra database", ConfigurationManager.AppSettings["ExtraOnly"]);
        }

        [Fact]
        public void SectionHandlerHandsOnTheRawXml()
        {
            // Line breaks and pairs of spaces are removed so the comparison ignores the file's
            // indentation; four spaces of indent, for example, vanish as two pairs.
            Assert.Equal("<ibatis><include uri=\"file://Maps/SqlMap.config\" /><include uri=\"assembly://MyLib.Tests/MyLib.Tests.Maps.Embedded.config\" /></ibatis>",
                ConfigurationManager.GetSection("ibatis").Replace(Environment.NewLine, "").Replace("  ", ""));
            // A section no source defines comes back as an empty element named after it, not null.
            Assert.Equal("<missing></missing>", ConfigurationManager.GetSection("missing"));
        }
    }
}
