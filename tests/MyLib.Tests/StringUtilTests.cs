/*
 * Checks EncryptUtil and StringUtil. Encryption must round-trip non-ASCII text, and the stream
 * helpers must return whole texts whatever buffer they use. The HTTP helpers run against a local
 * HttpListener that echoes each request's method, path and body.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Xunit;

namespace MyLib.Tests
{
    public class StringUtilTests
    {
        [Fact]
        public void EncryptsAndDecryptsWithDes()
        {
            string cipher = EncryptUtil.Encrypt("Grüße, 世界");
            Assert.NotEqual("Grüße, 世界", cipher);
            Assert.Equal("Grüße, 世界", EncryptUtil.Decrypt(cipher));
            // The same text encrypts to the same cipher every time, so no per-call random value is
            // mixed in.
            Assert.Equal(cipher, EncryptUtil.Encrypt("Grüße, 世界"));
            // Text that was never encrypted fails with FormatException rather than coming back
            // unchanged.
            Assert.Throws<FormatException>(() => EncryptUtil.Decrypt("plain text"));
        }

        [Fact]
        public void HandlesStreamsBase64HashesAndSubstrings()
        {
            MemoryStream stream = StringUtil.GetStream("héllo");
            Assert.Equal("héllo", StringUtil.GetString(stream));
            // Both reads of the same stream must return the whole text, even though one read came
            // before the other.
            Assert.Equal("héllo", StringUtil.GetString((Stream)stream));
            Assert.Equal("", StringUtil.GetString((Stream)new BufferedStream(new MemoryStream())));
            MemoryStream copy = new MemoryStream();
            // A 4-byte buffer forces several read and write rounds for the 13-byte text.
            StringUtil.CopyStream(StringUtil.GetStream("a longer text"), copy, new byte[4]);
            Assert.Equal("a longer text", StringUtil.GetString(copy));

            Assert.Equal("aMOpbGxv", StringUtil.ToBase64String("héllo"));
            // Encoding the stream gives the same base64 as encoding the string it was built from.
            Assert.Equal("aMOpbGxv", StringUtil.ToBase64String(stream));
            Assert.Equal("héllo", StringUtil.FromBase64String("aMOpbGxv"));
            Assert.Equal("5D41402ABC4B2A76B9719D911017C592", StringUtil.MD5Encrypt("hello"));
            Assert.Equal("ab", StringUtil.Left("abc", 2));
            Assert.Equal("bc", StringUtil.Right("abc", 2));
            // The comparison ignores case and surrounding spaces, and treats null and empty as
            // equal.
            Assert.True(StringUtil.AreEquals(" Abc", "aBC "));
            Assert.True(StringUtil.AreEquals(null, ""));
            Assert.False(StringUtil.AreEquals("a", "b"));
        }

        [Fact]
        public void GetsAndPostsOverHttp()
        {
            // Binding to port 0 lets the OS choose a free port. The probe then releases it for
            // HttpListener.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            string prefix = "http://127.0.0.1:" + port + "/echo/";
            using (HttpListener listener = new HttpListener())
            {
                listener.Prefixes.Add(prefix);
                listener.Start();
                // Serves exactly three requests, one for each helper call below, and then ends;
                // Join waits up to 5 seconds for that.
                Thread server = new Thread(() =>
                {
                    for (int i = 0; i < 3; i++)
                    {
                        HttpListenerContext context = listener.GetContext();
                        string body = new StreamReader(context.Request.InputStream, Encoding.UTF8).ReadToEnd();
                        byte[] answer = Encoding.UTF8.GetBytes(context.Request.HttpMethod + " " + context.Request.Url.PathAndQuery + " " + body);
                        context.Response.OutputStream.Write(answer, 0, answer.Length);
                        context.Response.Close();
                    }
                });
                server.Start();
                // The query is appended after '?'. With an empty query, a URL that already has one
                // is sent as given, and the GET body is empty.
                Assert.Equal("GET /echo/?id=7 ", StringUtil.XmlHttpGet(prefix, "id=7"));
                Assert.Equal("GET /echo/?a=1 ", StringUtil.XmlHttpGet(prefix + "?a=1", ""));
                Assert.Equal("POST /echo/ <x>é</x>", StringUtil.XmlHttpPost(prefix, "<x>é</x>"));
                Assert.True(server.Join(5000));
            }
        }
    }
}
