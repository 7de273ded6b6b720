/*
 * Shared fixtures for the test classes: greeter components for the service container, sample
 * IEncrypt and IPagedService implementations, a runner for code in a fresh AppDomain, and TestDb,
 * which recreates tables in the default database. Parallel runs are turned off for the assembly
 * because the tests share one database, the log files, the cached configuration and the container
 * instance.
 */
using System.Data;
using System.Data.Common;
using System.IO;
using Xunit;
using MyLib.Data;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace MyLib.Tests
{
    public interface IGreeter
    {
        string Greet(string name);
    }

    public class Greeter : IGreeter
    {
        public string Greet(string name) { return "Hello " + name; }
    }

    public class LoudGreeter : IGreeter
    {
        public string Greet(string name) { return "HELLO " + name.ToUpper(); }
    }

    /// <summary>An application's own encryption: values stored as "b64:" + base64.</summary>
    public class Base64Encrypt : IEncrypt
    {
        public string Encrypt(string strText) { return "b64:" + StringUtil.ToBase64String(strText); }

        public string Decrypt(string strText)
        {
            // Null values and values without the "b64:" prefix come back as given, so plain stored
            // values still read back.
            return strText != null && strText.StartsWith("b64:") ? StringUtil.FromBase64String(strText.Substring(4)) : strText;
        }
    }

    /// <summary>An application's own paging: it reports the page it was asked for.</summary>
    public class PageReporter : IPagedService
    {
        public DataTable ExecutePagedDataTable(DbCommand cmd, int skipResults, int maxResults)
        {
            DataTable table = new DataTable();
            table.Columns.Add("Page");
            // A single row holding the text, skip and max it was given, which PagingTests checks.
            table.Rows.Add(cmd.CommandText + " skip " + skipResults + " max " + maxResults);
            return table;
        }
    }

    internal static class FreshDomain
    {
        /// <summary>Runs the callback in a new domain with the tests' config, and returns what it stored under key.</summary>
        public static object Run(System.CrossAppDomainDelegate callback, string key)
        {
            // Reusing the current setup information gives the new domain the same base directory
            // and configuration file, so it reads the tests' configuration.
            System.AppDomain domain = System.AppDomain.CreateDomain("fresh", null, System.AppDomain.CurrentDomain.SetupInformation);
            try
            {
                domain.DoCallBack(callback);
                // The value is read before Unload in finally. The callback must store a value that
                // can cross domains.
                return domain.GetData(key);
            }
            finally
            {
                System.AppDomain.Unload(domain);
            }
        }
    }

    internal static class TestDb
    {
        /// <summary>A fresh Person table in the default database with three rows.</summary>
        public static DataAccess People()
        {
            DataAccess db = DataAccess.Instance();
            // Dropping first means every call starts from the same three rows, whatever earlier
            // tests changed.
            db.ExecuteNonQuery("DROP TABLE IF EXISTS Person");
            db.ExecuteNonQuery("CREATE TABLE Person (Id INTEGER PRIMARY KEY, Name TEXT, Score REAL, Born DATETIME)");
            db.ExecuteNonQuery("INSERT INTO Person VALUES (@Id, @Name, @Score, @Born)", 1, "Ann", 1.5, new System.DateTime(2024, 1, 2, 8, 0, 0));
            // A null Score stores NULL for Bob, which the filter, mapping and reflection tests
            // rely on.
            db.ExecuteNonQuery("INSERT INTO Person VALUES (@Id, @Name, @Score, @Born)", 2, "Bob", null, new System.DateTime(2024, 1, 3, 15, 0, 0));
            db.ExecuteNonQuery("INSERT INTO Person VALUES (@Id, @Name, @Score, @Born)", 3, "O'Neil", 4.0, new System.DateTime(2024, 1, 4, 0, 0, 0));
            return db;
        }

        /// <summary>The configuration tables from the schema MyLib ships, empty, in the default database.</summary>
        public static DataAccess ConfigTables()
        {
            // Uses the instance named "default".
            return ConfigTables(DataAccess.Instance("default"));
        }

        public static DataAccess ConfigTables(DataAccess db)
        {
            // The tables are dropped before the shipped script runs, so its CREATE statements do
            // not meet existing tables.
            foreach (string table in new[] { "COM_APPSETTINGS", "COM_CONNECTIONSTRINGS", "COM_SECTIONS" })
                db.ExecuteNonQuery("DROP TABLE IF EXISTS " + table);
            // The script runs one statement at a time: it is split on ';' and each piece is
            // trimmed.
            foreach (string sql in File.ReadAllText(Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "Configuration", "DatabaseConfiguration.sql")).Split(';'))
                db.ExecuteNonQuery(sql.Trim());
            return db;
        }
    }
}
