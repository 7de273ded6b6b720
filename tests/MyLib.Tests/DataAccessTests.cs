/*
 * Integration tests for DataAccess against the Person table that TestDb.People fills with Ids 1 to
 * 3. They cover running SQL with values bound by position or with ready-made parameter objects,
 * and building commands and rendering them as SQL text. They also cover transaction scope: commit,
 * rollback, discard on Dispose, and sharing by later instances on the same thread. The last test
 * checks how Instance picks a configured connection.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using Xunit;

namespace MyLib.Tests
{
    public class DataAccessTests
    {
        [Fact]
        public void ExecutesSqlWithPositionalAndArrayParameters()
        {
            DataAccess db = TestDb.People();
            // Extra values bind to parameters in the order those appear in the SQL, "Bobby" to
            // @Name and 2 to @Id, and one row changes.
            Assert.Equal(1, db.ExecuteNonQuery("UPDATE Person SET Name = @Name WHERE Id = @Id", "Bobby", 2));
            // The provider returns COUNT(*) as a long, hence 2L; two of the three rows score above
            // 1.
            Assert.Equal(2L, db.ExecuteScalar("SELECT COUNT(*) FROM Person WHERE Score > @Score", 1));
            Assert.Equal("Bobby", db.ExecuteDataTable("SELECT Name FROM Person WHERE Id = @Id", 2).Rows[0]["Name"]);
            Assert.Equal(3, db.ExecuteDataSet("SELECT * FROM Person").Tables[0].Rows.Count);

            IDataParameter[] parameters = { new SqlParameter("@Id", 3) };
            // An IDataParameter array passed as the single value is taken as the parameter list
            // itself, not bound as one value.
            Assert.Equal("O'Neil", db.ExecuteDataTable("SELECT Name FROM Person WHERE Id = @Id", new object[] { parameters }).Rows[0][0]);
            Assert.Equal("Ann", db.ExecuteScalar("SELECT Name FROM Person WHERE Id = @Id", new SqlParameter("@Id", 1)));
            using (DbDataReader reader = db.ExecuteReader("SELECT Id FROM Person WHERE Id >= @Id ORDER BY Id", 2))
            {
                Assert.True(reader.Read());
                Assert.Equal(2L, reader["Id"]);
            }

            // Empty SQL runs nothing and gives -1, null, null and a table with no columns.
            Assert.Equal(-1, db.ExecuteNonQuery(""));
            Assert.Null(db.ExecuteScalar(""));
            Assert.Null(db.ExecuteReader(""));
            Assert.Empty(db.ExecuteDataTable("").Columns);
        }

        [Fact]
        public void BuildsCommandsAndShowsTheirSql()
        {
            DataAccess db = TestDb.People();
            DbCommand cmd = db.CreateCommand("SELECT Id FROM Person WHERE Name = @Name AND Score > @Score");
            db.AddInParameter(cmd, "@Name", DbType.String, "O'Neil");
            db.AddInParameter(cmd, "@Score", DbType.Double, null);
            // The rendered text puts each parameter's value in place of its name, with single
            // quotes doubled.
            Assert.Equal("SELECT Id FROM Person WHERE Name = 'O''Neil' AND Score > ''", db.GetSqlString(cmd));
            // A null value is stored on the parameter as DBNull.Value.
            Assert.Equal(DBNull.Value, db.GetParameter(cmd, "@Score").Value);

            // SQLite has no output parameters: a SQL Server command takes them.
            DbCommand procedure = new SqlCommand("CountPeople");
            db.AddOutParameter(procedure, "@Total", DbType.Int32, 4);
            db.AddReturnParameter(procedure, "@Return", DbType.Int32);
            Assert.Equal(ParameterDirection.Output, db.GetParameter(procedure, "@Total").Direction);
            Assert.Equal(ParameterDirection.ReturnValue, db.GetParameter(procedure, "@Return").Direction);
            // A name the command does not have gives null, not an exception.
            Assert.Null(db.GetParameter(db.CreateCommand(), "@Name"));
        }

        [Fact]
        public void CommitsKeepAndRollbacksDiscard()
        {
            DataAccess db = TestDb.People();
            db.BeginTransaction();
            db.ExecuteNonQuery("DELETE FROM Person WHERE Id = @Id", 1);
            db.CommitTransaction();
            // Committing clears the Transaction property.
            Assert.Null(db.Transaction);

            db.BeginTransaction();
            db.ExecuteNonQuery("DELETE FROM Person WHERE Id = @Id", 2);
            // Inside the open transaction Id 1 is already gone and Id 2 has just been deleted, so
            // one row remains; the rollback brings Id 2 back.
            Assert.Equal(1L, db.ExecuteScalar("SELECT COUNT(*) FROM Person"));
            db.RollBackTransaction();

            // Disposing an instance while its transaction is still open discards its work, so Ids
            // 2 and 3 survive.
            using (DataAccess scoped = DataAccess.Instance())
            {
                scoped.BeginTransaction();
                scoped.ExecuteNonQuery("DELETE FROM Person");
            }
            Assert.Equal(2L, DataAccess.Instance().ExecuteScalar("SELECT COUNT(*) FROM Person"));

            // A second instance on the same thread joins the open transaction.
            db.BeginTransaction();
            db.ExecuteNonQuery("DELETE FROM Person WHERE Id = @Id", 2);
            // Instance() on this thread sees the uncommitted delete, so it runs inside db's
            // transaction; after the commit the count stays at 1.
            Assert.Equal(1L, DataAccess.Instance().ExecuteScalar("SELECT COUNT(*) FROM Person"));
            db.CommitTransaction();
            Assert.Equal(1L, DataAccess.Instance().ExecuteScalar("SELECT COUNT(*) FROM Person"));
        }

        [Fact]
        public void InstanceTakesTheFirstEntryOrTheNamedOne()
        {
            // With no name, Instance takes the first configured entry, which here is the one named
            // default.
            Assert.Equal(DataAccess.Instance("default").Key, DataAccess.Instance().Key);
            // An unknown name throws AppException, and its message starts with the ELIBA001 code.
            AppException e = Assert.Throws<AppException>(() => DataAccess.Instance("missing"));
            Assert.StartsWith("ELIBA001:", e.Message);
        }
    }
}
