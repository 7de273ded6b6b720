/*
 * Checks that ResourceUtil reads embedded resources, either from a type's assembly or from an
 * assembly given by name. A missing resource, or an assembly name that does not resolve, gives
 * null rather than an exception.
 */
using System.Drawing;
using System.IO;
using Xunit;

namespace MyLib.Tests
{
    public class ResourceUtilTests
    {
        [Fact]
        public void ReadsEmbeddedResourcesByTypeAndAssemblyName()
        {
            using (Image image = ResourceUtil.GetResourceImage(typeof(ResourceUtilTests), "MyLib.Tests.Dot.png"))
            {
                Assert.Equal(new Size(3, 2), image.Size);
            }
            Assert.Null(ResourceUtil.GetResourceImage(typeof(ResourceUtilTests), "MyLib.Tests.Missing.png"));

            using (StreamReader reader = new StreamReader(ResourceUtil.GetResourceStream("MyLib", "MyLib.providers.config")))
            {
                Assert.Contains("Mono.Data.Sqlite", reader.ReadToEnd());
            }
            Assert.Null(ResourceUtil.GetResourceStream("No.Such.Assembly", "MyLib.providers.config"));
        }
    }
}
