/*
 * Checks paging. With no paging service configured, DataAccess applies skip and max to the query's
 * results itself. Once the database configuration registers an IPagedService in the castle
 * section, DataAccess hands the command, skip and max to that service instead.
 */
using System.Collections.Generic;
using System.Data;
using Xunit;

namespace MyLib.Tests
{
    public class PagingTests
    {
        [Fact]
        public void PagesOnTheClient()
        {
            DataAccess db = TestDb.People();
            // Skipping 1 of the Id-ordered rows and taking 1 leaves only Bob. Id comes back as a
            // long from the INTEGER column.
            DataTable page = db.ExecutePagedDataTable("SELECT Id, Name FROM Person ORDER BY Id", 1, 1);
            Assert.Equal(new[] { "Id", "Name" }, new[] { page.Columns[0].ColumnName, page.Columns[1].ColumnName });
            Assert.Equal(2L, ((DataRow)Assert.Single(page.Rows))["Id"]);
            // A max of -1 means no limit and a max of 0 returns no rows. A skip past the end
            // returns an empty table rather than failing.
            Assert.Equal(3, db.ExecutePagedDataTable("SELECT * FROM Person", 0, -1).Rows.Count);
            Assert.Empty(db.ExecutePagedDataTable("SELECT * FROM Person", 0, 0).Rows);
            Assert.Empty(db.ExecutePagedDataTable("SELECT * FROM Person", 5, 2).Rows);

            // The trailing 0 binds to @Id, so all three rows match. Skipping 1 with no limit
            // leaves Ids 2 and 3.
            List<Person> people = db.ExecutePagedList<Person>("SELECT * FROM Person WHERE Id > @Id ORDER BY Id", 1, -1, 0);
            Assert.Equal(new[] { 2, 3 }, people.ConvertAll(p => p.Id));
            Assert.Equal("Ann", Assert.Single(db.ExecutePagedList<Person>("SELECT * FROM Person ORDER BY Id", 0, 1)).Name);
        }

        [Fact]
        public void RegisteredPagedServiceTakesOver()
        {
            DataAccess db = TestDb.ConfigTables();
            db.ExecuteNonQuery("INSERT INTO COM_SECTIONS (SECTIONNAME, INNERXML, ISACTIVE) VALUES (@Name, @Xml, '1')", "castle",
                "<components><component id=\"pager\" service=\"MyLib.Data.IPagedService, MyLib\" type=\"MyLib.Tests.PageReporter, MyLib.Tests\" /></components>");
            // Reset drops the cached configuration so the new castle section is read. It runs
            // again in finally, after the row is deleted, so later tests get no pager.
            ConfigurationManager.Reset();
            try
            {
                DataTable page = DataAccess.Instance().ExecutePagedDataTable("SELECT * FROM Person", 10, 5);
                // PageReporter echoes the command text together with the skip and max it received,
                // showing they were passed through unchanged.
                Assert.Equal("SELECT * FROM Person skip 10 max 5", page.Rows[0]["Page"]);
            }
            finally
            {
                db.ExecuteNonQuery("DELETE FROM COM_SECTIONS");
                ConfigurationManager.Reset();
            }
        }
    }
}
