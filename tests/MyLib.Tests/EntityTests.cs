/*
 * Tests the entity layer of DataAccess over the Person table from TestDb.People. Reads map result
 * columns onto Person objects. Writes go through SaveEntity and SaveList, with an object, a
 * DataRow, a DataTable, a list or a MappingEntity as the source. Keyed saves return -1 for an
 * insert and -2 for an update of an existing key. The last test also covers ExistEntity,
 * DeleteEntity and GetMaxNo.
 */
using System;
using System.Collections.Generic;
using System.Data;
using MyLib.Data;
using Xunit;

namespace MyLib.Tests
{
    public class EntityTests
    {
        [Fact]
        public void MapsRowsToEntities()
        {
            DataAccess db = TestDb.People();
            List<Person> people = db.ExecuteList<Person>("SELECT * FROM Person ORDER BY Id");
            Assert.Equal(new[] { 1, 2, 3 }, people.ConvertAll(p => p.Id));
            Assert.Equal(1.5m, people[0].Score);
            // A NULL Score maps to null, so Person's Score must be able to hold null.
            Assert.Null(people[1].Score);
            Assert.Equal(new DateTime(2024, 1, 3, 15, 0, 0), people[1].Born);

            Assert.Equal("O'Neil", db.ExecuteEntity<Person>("SELECT * FROM Person WHERE Id = @Id", 3).Name);
            // No matching row gives null rather than an exception.
            Assert.Null(db.ExecuteEntity<Person>("SELECT * FROM Person WHERE Id = @Id", 9));
            // A prepared command works too, and selecting only Id still yields one entity per row.
            Assert.Equal(3, db.ExecuteList<Person>(db.CreateCommand("SELECT Id FROM Person")).Count);
            Assert.Equal(3, db.ExecuteEntity<Person>(db.CreateCommand("SELECT Id FROM Person WHERE Id = 3")).Id);
        }

        [Fact]
        public void SavesObjectsInsertingThenUpdating()
        {
            DataAccess db = TestDb.People();
            Person dan = new Person { Id = 4, Name = "Dan", Score = 2.5m, Born = new DateTime(2000, 5, 6) };
            // SaveEntity checks the key column: the new Id 4 is inserted (-1), and saving the same
            // Id again updates it (-2).
            Assert.Equal(-1, db.SaveEntity("Person", "Id", new ObjectEntity<Person>(dan), null));
            dan.Name = "Daniel";
            Assert.Equal(-2, db.SaveEntity("Person", "Id", new ObjectEntity<Person>(dan), null));
            Person saved = db.ExecuteEntity<Person>("SELECT * FROM Person WHERE Id = @Id", 4);
            Assert.Equal("Daniel", saved.Name);
            Assert.Equal(2.5m, saved.Score);
            Assert.Equal(new DateTime(2000, 5, 6), saved.Born);

            // With SQL text, the entity's properties fill the matching @ parameters and the number
            // of changed rows is returned.
            Assert.Equal(1, db.SaveEntity("UPDATE Person SET Name = @Name WHERE Id = @Id", new ObjectEntity<Person>(new Person { Id = 4, Name = "Dee" })));
            Assert.Equal("Dee", db.ExecuteScalar("SELECT Name FROM Person WHERE Id = 4"));
        }

        [Fact]
        public void MappingEntityKeepsInsertOnlyFieldsOutOfTheUpdate()
        {
            DataAccess db = TestDb.People();
            MappingEntity eve = new MappingEntity();
            // The true flag marks a field that is kept out of the UPDATE; here that is Id and
            // Born.
            eve.Add(new MappingField("Id", DbType.Int32, 5, true));
            eve.Add(new MappingField("Name", DbType.String, "Eve"));
            eve.Add(new MappingField("Born", DbType.DateTime, new DateTime(1990, 1, 1), true));
            Assert.Equal(-1, db.SaveEntity("Person", "Id", eve, null));

            eve.InnerFields[1].Value = "Eva";
            eve.InnerFields[2].Value = new DateTime(2020, 1, 1);
            // The update writes the new Name but leaves Born at the 1990 value it was inserted
            // with.
            Assert.Equal(-2, db.SaveEntity("Person", "Id", eve, null));
            Person saved = db.ExecuteEntity<Person>("SELECT * FROM Person WHERE Id = @Id", 5);
            Assert.Equal("Eva", saved.Name);
            Assert.Equal(new DateTime(1990, 1, 1), saved.Born);
        }

        [Fact]
        public void SavesRowsAndListsAndMaintainsIds()
        {
            DataAccess db = TestDb.People();
            DataTable table = new DataTable();
            table.Columns.Add("Id", typeof(int));
            table.Columns.Add("Name", typeof(string));
            table.Rows.Add(1, "Annie");
            table.Rows.Add(6, "Fay");
            // Id 6 is new, so this row is inserted; SaveList then saves both rows again, renaming
            // Id 1 to Annie.
            Assert.Equal(-1, db.SaveEntity("Person", "Id", new DataRowEntity(table.Rows[1]), null));
            db.SaveList("Person", "Id", new DataTableList(table), null);
            Assert.Equal("Annie", db.ExecuteScalar("SELECT Name FROM Person WHERE Id = 1"));

            List<Person> people = new List<Person> { new Person { Id = 7, Name = "Gus" }, new Person { Id = 2, Name = "Bo" } };
            // With the field list, Id 7 is inserted and Id 2 updated; the rows are now 1, 2, 3, 6
            // and 7, hence a count of 5.
            db.SaveList("Person", "Id", new ObjectList<Person>(people), new List<MappingField> { new MappingField("Id"), new MappingField("Name", "Name") });
            Assert.Equal("Bo", db.ExecuteScalar("SELECT Name FROM Person WHERE Id = 2"));
            Assert.Equal(5L, db.ExecuteScalar("SELECT COUNT(*) FROM Person"));

            Assert.True(db.ExistEntity("Person", "Id", 7));
            db.DeleteEntity("Person", "Id", 7);
            Assert.False(db.ExistEntity("Person", "Id", 7));
            // GetMaxNo returns the largest Id plus one: 6 + 1 = 7 once Id 7 is deleted, and 1 on
            // an empty table.
            Assert.Equal(7, db.GetMaxNo("Person", "Id"));
            db.ExecuteNonQuery("DELETE FROM Person");
            Assert.Equal(1, db.GetMaxNo("Person", "Id"));
        }
    }
}
