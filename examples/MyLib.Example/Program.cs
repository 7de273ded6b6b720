/*
 * Every call goes through the one DataAccess from Instance; each save names the table and key
 * column and wraps a Person in ObjectEntity.
 */
using System;
using MyLib.Data;

namespace MyLib.Example
{
    public class Person
    {
        public int Id { get; set; }
        public string Name { get; set; }
    }

    /// <summary>Saves two people to SQLite, then reads them back with SQL and with a mapped statement.</summary>
    class Program
    {
        static void Main()
        {
            DataAccess db = DataAccess.Instance();
            // Dropping the table first means each run starts with an empty Person table.
            db.ExecuteNonQuery("DROP TABLE IF EXISTS Person");
            db.ExecuteNonQuery("CREATE TABLE Person (Id INTEGER PRIMARY KEY, Name TEXT)");
            db.SaveEntity("Person", "Id", new ObjectEntity<Person>(new Person { Id = 1, Name = "Ann" }), null);
            db.SaveEntity("Person", "Id", new ObjectEntity<Person>(new Person { Id = 2, Name = "Bob" }), null);

            // The selected column names match Person's properties Id and Name, and ORDER BY Id
            // fixes the print order: 1 Ann, then 2 Bob.
            foreach (Person person in db.ExecuteList<Person>("SELECT Id, Name FROM Person ORDER BY Id"))
            {
                Console.WriteLine(person.Id + " " + person.Name);
            }

            Person bob = db.GetEntity<Person>("GetPerson", 2);
            LogUtil.Info("Read " + bob.Name + " through the mapped statement GetPerson.");
            Console.WriteLine("GetPerson 2: " + bob.Name);
        }
    }
}
