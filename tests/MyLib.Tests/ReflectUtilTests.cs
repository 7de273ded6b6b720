/*
 * Person is the entity shared by several test classes. It has a private field, a private property
 * and a private method for the private accessors to reach, and Description attributes on the class
 * and on Name only. The tests check that ReflectUtil converts values to property types, ignores
 * columns without a property, picks methods by name or argument types, and resolves types,
 * instances and attributes.
 */
using System;
using System.ComponentModel;
using System.Data;
using Xunit;

namespace MyLib.Tests
{
    [Description("person")]
    public class Person
    {
        /// <summary>
        /// Read and written by name through ReflectUtil, and returned by Whisper.
        /// </summary>
        private string _secret = "hidden";
        private int Age { get; set; }
        public int Id { get; set; }
        [Description("name")]
        public string Name { get; set; }
        /// <summary>
        /// Nullable, so a NULL score from the database maps to null.
        /// </summary>
        public decimal? Score { get; set; }
        public DateTime Born { get; set; }
        public string Greet(string other) { return Name + " greets " + other; }
        private string Whisper() { return _secret; }
    }

    public class ReflectUtilTests
    {
        [Fact]
        public void BuildsEntitiesFromRowsAndRecords()
        {
            DataTable table = new DataTable();
            table.Columns.Add("Id", typeof(long));
            table.Columns.Add("Name", typeof(string));
            table.Columns.Add("Score", typeof(string));
            table.Columns.Add("Unknown", typeof(string));
            // The row holds Id as a long, Name as DBNull, Score as text, and a column Person
            // lacks. Build must narrow 3L to int, turn DBNull into null, parse "1.5" into a
            // decimal and ignore Unknown.
            table.Rows.Add(3L, DBNull.Value, "1.5", "x");

            Person fromRow = ReflectUtil.Build<Person>(table.Columns, table.Rows[0]);
            Assert.Equal(3, fromRow.Id);
            Assert.Null(fromRow.Name);
            Assert.Equal(1.5m, fromRow.Score);

            // Building from a reader over the same row must give the same values as building from
            // the DataRow.
            using (IDataReader reader = table.CreateDataReader())
            {
                reader.Read();
                Person fromRecord = ReflectUtil.Build<Person>(reader);
                Assert.Equal(3, fromRecord.Id);
                Assert.Equal(1.5m, fromRecord.Score);
            }
        }

        [Fact]
        public void FindsMembersAndReadsAndWritesValues()
        {
            Person person = new Person { Name = "Ann" };
            Assert.Equal("Ann greets Bob", ReflectUtil.InvokeMethod(person, ReflectUtil.GetPublicMethodInfo(typeof(Person), "Greet"), "Bob"));
            Assert.NotNull(ReflectUtil.GetPublicMethodInfo(typeof(Person), "Greet", new[] { typeof(string) }));
            // The argument -2.5 selects the Math.Abs overload whose parameter is double.
            Assert.Equal(typeof(double), ReflectUtil.GetPublicMethodInfo(typeof(Math), "Abs", -2.5).GetParameters()[0].ParameterType);
            Assert.Null(ReflectUtil.GetPublicMethodInfo(typeof(Person), "Missing"));
            Assert.Equal("hidden", ReflectUtil.GetPrivateMethodInfo(typeof(Person), "Whisper").Invoke(person, null));

            // Values given as strings are converted to the property's type: "12" becomes int 12,
            // and "2.5" becomes the decimal inside decimal?.
            ReflectUtil.SetPublicPropertyValue(person, "Id", "12");
            Assert.Equal(12, ReflectUtil.GetPublicPropertyValue(person, "Id"));
            ReflectUtil.SetPublicPropertyValue(person, "Score", "2.5");
            Assert.Equal(2.5m, person.Score);
            Assert.Null(ReflectUtil.GetPublicPropertyValue(person, "Missing"));
            // 40L is narrowed to the int Age. The int 7 is stored in the string field as "7".
            ReflectUtil.SetPrivatePropertyValue(person, "Age", 40L);
            Assert.Equal(40, ReflectUtil.GetPrivatePropertyValue(person, "Age"));
            ReflectUtil.SetPrivateFieldValue(person, "_secret", 7);
            Assert.Equal("7", ReflectUtil.GetPrivateFieldValue(person, "_secret"));
        }

        [Fact]
        public void ResolvesTypesInstancesAndAttributes()
        {
            Assert.Equal(typeof(Person), ReflectUtil.GetType("MyLib.Tests.Person"));
            // Generic names with assembly qualifiers resolve too. Unknown names return null
            // instead of throwing.
            Assert.Equal(typeof(int?), ReflectUtil.GetType("System.Nullable`1[[System.Int32, mscorlib]]"));
            Assert.Null(ReflectUtil.GetType("No.Such.Type"));
            Assert.Equal(typeof(int), ReflectUtil.GetNullableGenericType(typeof(int?)));
            // A type that is not Nullable comes back unchanged.
            Assert.Equal(typeof(string), ReflectUtil.GetNullableGenericType(typeof(string)));
            Assert.IsType<Person>(ReflectUtil.CreateInstance(typeof(Person)));
            Assert.IsType<Person>(ReflectUtil.CreateInstance<Person>());
            Assert.Equal("person", ReflectUtil.GetAttribute<DescriptionAttribute>(typeof(Person)).Description);
            Assert.Equal("name", ReflectUtil.GetAttribute<DescriptionAttribute>(typeof(Person), "Name").Description);
            // Id has no Description attribute, so the result is null.
            Assert.Null(ReflectUtil.GetAttribute<DescriptionAttribute>(typeof(Person), "Id"));
            // A null argument has no type to report, so the call throws.
            Assert.Throws<ArgumentNullException>(() => ReflectUtil.GetTypesOfParameters(new object[] { 1, null }));
        }
    }
}
