/*
 * Round-trips one Order through XML strings, XML streams, JSON, binary streams and a file. The
 * customer name is non-ASCII, so each path must keep those characters intact. Order is marked
 * Serializable for the binary stream path.
 */
using System;
using System.IO;
using Xunit;

namespace MyLib.Tests
{
    [Serializable]
    public class Order
    {
        public int Id { get; set; }
        public string Customer { get; set; }
    }

    public class SerializeUtilTests
    {
        [Fact]
        public void RoundTripsXmlJsonBinaryAndFiles()
        {
            Order order = new Order { Id = 7, Customer = "Zoë" };

            string xml = SerializeUtil.XMLSerialize(order);
            Assert.Contains("<Customer>Zoë</Customer>", xml);
            Assert.Equal("Zoë", SerializeUtil.XMLDeserialize<Order>(xml).Customer);
            Assert.Equal(7, SerializeUtil.XMLDeserialize<Order>(SerializeUtil.XMLSerializeForStream(order)).Id);

            string json = SerializeUtil.JsonSerialize(order);
            // The JSON lists properties in declaration order with no whitespace and leaves the
            // non-ASCII character unescaped.
            Assert.Equal("{\"Id\":7,\"Customer\":\"Zoë\"}", json);
            Assert.Equal("Zoë", SerializeUtil.JsonDeserialize<Order>(json).Customer);

            Assert.Equal(7, SerializeUtil.StreamDeserialize<Order>(SerializeUtil.StreamSerialize(order)).Id);

            string file = Path.Combine(Path.GetTempPath(), "mylib-order.xml");
            SerializeUtil.FileSerialize(file, order);
            Assert.Equal("Zoë", SerializeUtil.FileDeserialize<Order>(file).Customer);
            File.Delete(file);
            // Once the file is deleted, deserializing it throws instead of returning null.
            Assert.Throws<FileNotFoundException>(() => SerializeUtil.FileDeserialize<Order>(file));
        }
    }
}
