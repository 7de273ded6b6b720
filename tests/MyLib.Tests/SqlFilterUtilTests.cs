/*
 * Checks SqlFilterUtil's WHERE-clause building. In the default mode each condition gets a named
 * parameter, GetValues returns the values in order, and the text runs against the seeded Person
 * table. With false passed to the constructor, values are inlined as N'...' literals with quotes
 * doubled, and GetValues is empty.
 */
using System;
using System.Collections;
using System.Data;
using Xunit;

namespace MyLib.Tests
{
    public class SqlFilterUtilTests
    {
        private static DataTable Run(DataAccess db, SqlFilterUtil filter)
        {
            // The where string opens with " WHERE 1=1 ", so every condition can start with AND and
            // an empty filter is still valid SQL.
            return db.ExecuteDataTable("SELECT Id FROM Person" + filter.ToWhereString() + " ORDER BY Id", filter.GetValues());
        }

        private static int[] Ids(DataTable table)
        {
            int[] ids = new int[table.Rows.Count];
            for (int i = 0; i < ids.Length; i++)
                ids[i] = Convert.ToInt32(table.Rows[i]["Id"]);
            return ids;
        }

        [Fact]
        public void ParameterisedFiltersRunAgainstTheTable()
        {
            DataAccess db = TestDb.People();
            SqlFilterUtil filter = new SqlFilterUtil();
            filter.AddEqual("Name", "O'Neil");
            // The empty string adds no condition, leaving only @Name0. The apostrophe in O'Neil
            // travels as a parameter value and matches row 3.
            filter.AddEqual("Name", "");
            Assert.Equal(" WHERE 1=1  AND Name = @Name0 ", filter.ToWhereString());
            Assert.Equal(new[] { 3 }, Ids(Run(db, filter)));

            filter = new SqlFilterUtil();
            filter.AddNotEqual("Id", 1);
            filter.AddNotEqual("Id", 2);
            // The second condition on the same column gets @Id1, so repeated columns do not share
            // a parameter name.
            Assert.Contains("@Id1", filter.ToString());
            Assert.Equal(new[] { 3 }, Ids(Run(db, filter)));

            filter = new SqlFilterUtil();
            filter.AddIn("Id", new object[] { 1, 3 });
            Assert.Equal(new[] { 1, 3 }, Ids(Run(db, filter)));
            // An empty IN list adds a condition that matches no rows; it is not skipped.
            filter.AddIn("Id", new object[0]);
            Assert.Empty(Run(db, filter).Rows);

            filter = new SqlFilterUtil();
            // Born values carry times, yet a range from 2024-01-03 to 2024-01-03 matches Bob's
            // 15:00 row, so the bounds cover that whole day.
            filter.AddScope("Born", "2024-01-03", "2024-01-03");
            Assert.Equal(new[] { 2 }, Ids(Run(db, filter)));
            filter = new SqlFilterUtil();
            filter.AddScope("Born", null, "2024-01-03");
            Assert.Equal(new[] { 1, 2 }, Ids(Run(db, filter)));
            filter = new SqlFilterUtil();
            // A lower bound of 2 alone keeps only the 4.0 score. Both 1.5 and the null fall out.
            filter.AddScope("Score", 2, null);
            Assert.Equal(new[] { 3 }, Ids(Run(db, filter)));

            filter = new SqlFilterUtil();
            filter.AddEqual("Score", DBNull.Value);
            filter.AddScope("Score", null, null);
            // DBNull adds an IS NULL test and a range with both bounds null adds nothing, so no
            // values are collected and only Bob matches.
            Assert.Equal(new[] { 2 }, Ids(Run(db, filter)));
            Assert.Empty(filter.GetValues());
        }

        [Fact]
        public void WritesSqlServerTextForLikeAndUnparameterisedFilters()
        {
            SqlFilterUtil filter = new SqlFilterUtil();
            filter.AddLike("Name", "an");
            // LIKE wraps the parameter in '%' using SQL Server's + concatenation, so this text is
            // only compared here, never run.
            Assert.Equal(" AND Name like N'%'+@Name0+'%'", filter.ToAndString());
            Assert.Equal(new object[] { "an" }, filter.GetValues());

            filter = new SqlFilterUtil(false);
            filter.AddLike("Name", "O'N");
            filter.AddEqual("Active", true);
            filter.AddNotEqual("Name", DBNull.Value);
            filter.AddIn("Id", new object[] { 1, "x'y" });
            filter.AddScope("Born", new DateTime(2024, 1, 2, 10, 0, 0), "2024-01-05");
            filter.AddScope("Score", 1, null);
            // true becomes N'1', a DateTime keeps only its date, numbers are quoted as text, and
            // every quote inside a value is doubled.
            Assert.Equal(" AND Name like N'%O''N%' AND Active = N'1' AND Name IS NOT NULL AND Id in (N'1',N'x''y')"
                + " AND Born BETWEEN N'2024-01-02' AND N'2024-01-05' AND Score >= N'1' ", filter.ToString());
            Assert.Empty(filter.GetValues());
        }

        [Fact]
        public void FilterColumnsKeepsOnlyTheDisplayedFields()
        {
            DataTable table = new DataTable();
            table.Columns.Add("Id");
            table.Columns.Add("Name");
            table.Columns.Add("Secret");
            SqlFilterUtil.FilterColumns(table, new ArrayList { "Name", "Id" });
            // The listed columns keep the table's own order, Id then Name, not the order of the
            // list.
            Assert.Equal(new[] { "Id", "Name" }, new[] { table.Columns[0].ColumnName, table.Columns[1].ColumnName });
            Assert.Equal(2, table.Columns.Count);
        }
    }
}
