/*
 * Checks ListUtil's property-name helpers against a three-person list in which Name "b" repeats
 * and one Score is null. Each test builds its own list from People because Sort and Distinct
 * change the list in place, and a shared list would leak one test's reordering into the other.
 */
using System.Collections.Generic;
using Xunit;

namespace MyLib.Tests
{
    public class ListUtilTests
    {
        private static List<Person> People()
        {
            return new List<Person>
            {
                new Person { Id = 1, Name = "b", Score = 2 },
                new Person { Id = 2, Name = "a", Score = null },
                new Person { Id = 3, Name = "b", Score = 4 },
            };
        }

        [Fact]
        public void FindsSumsAndSortsByProperty()
        {
            List<Person> people = People();
            Assert.Equal(1, ListUtil.First(people).Id);
            Assert.Equal(3, ListUtil.Last(people).Id);
            Assert.Null(ListUtil.First(new List<Person>()));
            Assert.Equal(6m, ListUtil.Sum(people, "Score"));
            // The sum of 6 is 2 + 4 with the null Score skipped, yet the average of 2 is 6 / 3, so
            // the null row still counts in the divisor. An empty list averages to 0 instead of
            // dividing by zero.
            Assert.Equal(2m, ListUtil.Average(people, "Score"));
            Assert.Equal(0m, ListUtil.Average(new List<Person>(), "Score"));
            // Find returns the first match in list order, which is Id 1 rather than Id 3.
            // FindIndex returns -1 when nothing matches.
            Assert.Equal(1, ListUtil.Find(people, "Name", "b").Id);
            Assert.Equal(2, ListUtil.FindAll(people, "Name", "b").Count);
            Assert.Equal(1, ListUtil.FindIndex(people, "Name", "a"));
            Assert.Equal(-1, ListUtil.FindIndex(people, "Name", "z"));

            ListUtil.Sort<Person, string>(people, "Name");
            Assert.Equal("a", people[0].Name);
            // Sorting by Id descending after the Name sort must give 3, 2, 1 whatever order the
            // Name sort left.
            ListUtil.Sort<Person, int>(people, "Id", ListUtil.SortingDirection.Descending);
            Assert.Equal(new[] { 3, 2, 1 }, people.ConvertAll(p => p.Id));
        }

        [Fact]
        public void DistinctKeepsTheFirstOfEachValue()
        {
            List<Person> people = People();
            ListUtil.Distinct(people, "Name");
            // Of the two "b" rows, Id 1 stays because it comes first. The later duplicate, Id 3,
            // is removed from the list itself.
            Assert.Equal(new[] { 1, 2 }, people.ConvertAll(p => p.Id));
        }
    }
}
