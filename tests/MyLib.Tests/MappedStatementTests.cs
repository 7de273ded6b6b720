/*
 * Drives DataAccess's named mapped statements against the freshly seeded Person table. The first
 * test takes one row through insert, read, update, listing, paging, data set, SQL text and delete.
 * The second test checks that every operation wraps its failure in an AppException whose message
 * starts with that operation's own code.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using Xunit;

namespace MyLib.Tests
{
    public class MappedStatementTests
    {
        [Fact]
        public void RunsStatementsFromFileAndAssemblyMaps()
        {
            DataAccess db = TestDb.People();
            // The Id is supplied by the caller, and Insert returns null for this statement.
            Assert.Null(db.Insert("InsertPerson", new Person { Id = 4, Name = "Dan", Score = 3m, Born = new DateTime(2001, 2, 3) }));
            Person dan = db.GetEntity<Person>("GetPerson", 4);
            Assert.Equal("Dan", dan.Name);
            Assert.Equal(new DateTime(2001, 2, 3), dan.Born);
            // A missing row yields null rather than an exception.
            Assert.Null(db.GetEntity<Person>("GetPerson", 99));

            Assert.Equal(1, db.Update("RenamePerson", new Hashtable { { "Id", 4 }, { "Name", "Daniel" } }));
            // Only Scores of 3 and above count here: O'Neil's 4 and Dan's 3. Ann's 1.5 and Bob's
            // null fall outside, which gives 2.
            Assert.Equal(2, db.GetObject("CountPeople", new Hashtable { { "min", 3 } }));

            List<Person> people = db.GetList<Person>("GetPeople", null);
            Assert.Equal(new[] { "Ann", "Bob", "O'Neil", "Daniel" }, people.ConvertAll(p => p.Name));
            Assert.Null(people[1].Score);
            // Skipping 1 of the four rows and taking 2 leaves Ids 2 and 3.
            Assert.Equal(new[] { 2, 3 }, db.GetList<Person>("GetPeople", null, 1, 2).ConvertAll(p => p.Id));
            Assert.Equal("Bob", db.GetList<Hashtable>("PeopleAsMaps", new Hashtable { { "pattern", "B%" } })[0]["Name"]);

            DataSet ds = db.GetDataSet("PeopleAsMaps", new Hashtable { { "pattern", "%an%" } });
            Assert.Equal(new object[] { "Ann", "Daniel" }, new[] { ds.Tables[0].Rows[0]["Name"], ds.Tables[0].Rows[1]["Name"] });
            // No session is left open after the calls above.
            Assert.False(db.SqlMapper.IsSessionStarted);
            // GetSqlString only renders the statement. It keeps the @value placeholder for the
            // simple parameter instead of inlining 4.
            Assert.Equal("SELECT Id, Name, Score, Born FROM Person WHERE Id = @value", db.GetSqlString("GetPerson", 4));

            Assert.Equal(1, db.Delete("DeletePerson", 4));
            Assert.Null(db.GetEntity<Person>("GetPerson", 4));
        }

        [Fact]
        public void FailuresBecomeAppExceptionsWithTheirCodes()
        {
            DataAccess db = TestDb.People();
            // Id 1 already exists, so this insert breaks the primary key and surfaces as ELIBA002.
            // The other operations report an unknown statement with their own codes, 003 to 009.
            Assert.StartsWith("ELIBA002:", Assert.Throws<AppException>(() => db.Insert("InsertPerson", new Person { Id = 1 })).Message);
            Assert.StartsWith("ELIBA003:", Assert.Throws<AppException>(() => db.Update("NoSuchStatement", null)).Message);
            Assert.StartsWith("ELIBA004:", Assert.Throws<AppException>(() => db.Delete("NoSuchStatement", null)).Message);
            Assert.StartsWith("ELIBA005:", Assert.Throws<AppException>(() => db.GetEntity<Person>("NoSuchStatement", null)).Message);
            Assert.StartsWith("ELIBA006:", Assert.Throws<AppException>(() => db.GetObject("NoSuchStatement", null)).Message);
            Assert.StartsWith("ELIBA007:", Assert.Throws<AppException>(() => db.GetList<Person>("NoSuchStatement", null)).Message);
            Assert.StartsWith("ELIBA008:", Assert.Throws<AppException>(() => db.GetList<Person>("NoSuchStatement", null, 0, 1)).Message);
            Assert.StartsWith("ELIBA009:", Assert.Throws<AppException>(() => db.GetDataSet("NoSuchStatement", null)).Message);
        }
    }
}
