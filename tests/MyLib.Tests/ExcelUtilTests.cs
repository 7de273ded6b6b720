/*
 * Tests ExcelUtil inside a real ASP.NET pipeline hosted in a separate application domain.
 * CreateHost builds a throwaway site in the temp folder, with the test assemblies in bin and a
 * web.config that maps export.axd to ExportHandler and upload.axd to UploadPage, then creates an
 * ExportHost there. ExportHost feeds each request through HttpRuntime using a RecordingRequest and
 * waits for the request to end. It returns the status, headers and body as a serializable
 * RecordedResponse. The tests check the spreadsheet download that ExcelUtil writes and the
 * clean-up after an upload that cannot be read.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Text;
using System.Threading;
using System.Web;
using System.Web.Hosting;
using System.Web.UI;
using System.Web.UI.WebControls;
using Xunit;

namespace MyLib.Tests
{
    /// <summary>Calls ExcelUtil.Export inside a request; ?fields=1 names the fields and their header texts.</summary>
    public class ExportHandler : IHttpHandler
    {
        public bool IsReusable { get { return false; } }

        public void ProcessRequest(HttpContext context)
        {
            DataTable table = new DataTable();
            table.Columns.Add("Id", typeof(int));
            table.Columns.Add("Name");
            table.Rows.Add(1, "张三");
            table.Rows.Add(2, "Bob");
            // Without the fields query, all columns are exported under their column names; with
            // it, only Name is exported, under the given header text and with the given file name.
            if (context.Request.QueryString["fields"] == null)
                ExcelUtil.Export(table);
            else
                ExcelUtil.Export(table, new[] { "Name" }, new[] { "姓名" }, "名单");
        }
    }

    /// <summary>Reads the posted file "book" through ExcelUtil and writes the type of any failure.</summary>
    public class UploadPage : Page
    {
        protected override void OnLoad(EventArgs e)
        {
            // The hidden control is registered under the posted field name "book", so it picks up
            // the posted file.
            FileUpload book = new FileUpload { ID = "book", Visible = false };
            Controls.Add(book);
            try
            {
                ExcelUtil.ExecuteDataTable(book);
            }
            catch (Exception ex)
            {
                // Only the exception's type name is written, so the test can compare the body as
                // plain text.
                Response.Write(ex.GetType().Name);
            }
        }
    }

    /// <summary>
    /// Serializable so that it is copied by value back across the application domain boundary.
    /// </summary>
    [Serializable]
    public class RecordedResponse
    {
        public int Status;
        public Dictionary<string, string> Headers = new Dictionary<string, string>();
        public byte[] Body;
    }

    /// <summary>The ASP.NET application, in its own domain: runs one request and records what it sends.</summary>
    public class ExportHost : MarshalByRefObject
    {
        /// <summary>
        /// A worker request that stands in for a web server: it supplies the verb, headers and body
        /// of one request and records everything the runtime sends back.
        /// </summary>
        private class RecordingRequest : SimpleWorkerRequest
        {
            public readonly RecordedResponse Response = new RecordedResponse();
            public readonly MemoryStream Body = new MemoryStream();
            public readonly ManualResetEvent Ended = new ManualResetEvent(false);

            private readonly string _contentType;
            private readonly byte[] _body;

            /// <summary>
            /// The StringWriter handed to the base class is bypassed, because the Send overrides
            /// below record the response instead.
            /// </summary>
            public RecordingRequest(string page, string query, string contentType, byte[] body) : base(page, query, new StringWriter())
            {
                _contentType = contentType;
                _body = body;
            }

            /// <summary>
            /// Having a body turns the request into a POST.
            /// </summary>
            public override string GetHttpVerbName() { return _body == null ? "GET" : "POST"; }

            public override string GetKnownRequestHeader(int index)
            {
                // Content type and length are reported only when there is a body; every other
                // header comes from the base class.
                if (_body != null && index == HeaderContentType) return _contentType;
                if (_body != null && index == HeaderContentLength) return _body.Length.ToString();
                return base.GetKnownRequestHeader(index);
            }

            public override byte[] GetPreloadedEntityBody() { return _body; }

            /// <summary>
            /// The whole body is preloaded, so the runtime has nothing further to read from a
            /// connection.
            /// </summary>
            public override bool IsEntireEntityBodyIsPreloaded() { return _body != null; }

            public override void SendStatus(int statusCode, string statusDescription) { Response.Status = statusCode; }

            public override void SendKnownResponseHeader(int index, string value) { Response.Headers[GetKnownResponseHeaderName(index)] = value; }

            public override void SendUnknownResponseHeader(string name, string value) { Response.Headers[name] = value; }

            public override void SendResponseFromMemory(byte[] data, int length) { Body.Write(data, 0, length); }

            /// <summary>
            /// Signals Send that the response is complete.
            /// </summary>
            public override void EndOfRequest() { Ended.Set(); }
        }

        public RecordedResponse Get(string page, string query)
        {
            return Send(page, query, null, null);
        }

        public RecordedResponse Send(string page, string query, string contentType, byte[] body)
        {
            RecordingRequest request = new RecordingRequest(page, query, contentType, body);
            // ProcessRequest can return before the request finishes, so completion is taken from
            // EndOfRequest, with a 30-second limit.
            HttpRuntime.ProcessRequest(request);
            Assert.True(request.Ended.WaitOne(30000));
            // The body is copied into the serializable response only after the request has ended.
            request.Response.Body = request.Body.ToArray();
            return request.Response;
        }
    }

    public class ExcelUtilTests
    {
        /// <summary>
        /// Each call creates a new site and host, then sends the queries to export.axd in order.
        /// </summary>
        private static RecordedResponse[] Get(params string[] queries)
        {
            string site;
            ExportHost host = CreateHost(out site);
            return Array.ConvertAll(queries, query => host.Get("export.axd", query));
        }

        private static ExportHost CreateHost(out string site)
        {
            site = Path.Combine(Path.GetTempPath(), "mylib-site-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(site, "bin"));
            Directory.CreateDirectory(Path.Combine(site, "tmp"));
            // The test assemblies, which hold the handler types, are copied into bin so the
            // ASP.NET domain can load them.
            foreach (string dll in Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory, "*.dll"))
                File.Copy(dll, Path.Combine(site, "bin", Path.GetFileName(dll)));
            File.WriteAllText(Path.Combine(site, "web.config"), "<?xml version=\"1.0\"?><configuration><system.web><httpHandlers>"
                + "<add verb=\"*\" path=\"export.axd\" type=\"MyLib.Tests.ExportHandler, MyLib.Tests\" />"
                + "<add verb=\"*\" path=\"upload.axd\" type=\"MyLib.Tests.UploadPage, MyLib.Tests\" /></httpHandlers></system.web></configuration>");
            // TMPDIR, which Path.GetTempPath reads on Unix, is pointed at the site's tmp folder
            // before the application domain is created.
            Environment.SetEnvironmentVariable("TMPDIR", Path.Combine(site, "tmp"));
            return (ExportHost)ApplicationHost.CreateApplicationHost(typeof(ExportHost), "/", site);
        }

        [Fact]
        public void ExportsAnHtmlTableAsAnXlsDownload()
        {
            // The first response uses the field list, and the second exports every column.
            RecordedResponse[] responses = Get("fields=1", "");
            // The response declares gb2312 as its charset, so the bodies are decoded with it.
            Encoding gb2312 = Encoding.GetEncoding("gb2312");

            RecordedResponse named = responses[0];
            Assert.Equal(200, named.Status);
            Assert.StartsWith("application/ms-excel", named.Headers["Content-Type"]);
            Assert.Contains("gb2312", named.Headers["Content-Type"]);
            // "名单", URL-encoded (HttpUtility is left alone here: it would hand this domain's configuration to System.Web).
            Assert.Matches(@"^attachment;filename=%e5%90%8d%e5%8d%95\d{4}-\d{2}-\d{2}_\d{2}_\d{2}\.xls$", named.Headers["Content-Disposition"]);
            // The body is an HTML table preceded by a meta tag that names the same charset.
            string body = gb2312.GetString(named.Body);
            Assert.StartsWith("<meta http-equiv=Content-Type content=\"text/html; charset=gb2312\" >", body);
            Assert.Contains("姓名", body);
            Assert.Contains("张三", body);
            // Id is not among the named fields, so its value 1 does not appear.
            Assert.DoesNotContain(">1<", body);

            string generated = gb2312.GetString(responses[1].Body);
            // Without names, the column names become the headers and every row is written.
            Assert.Contains(">Id<", generated);
            Assert.Contains(">Name<", generated);
            Assert.Contains(">张三<", generated);
            Assert.Contains(">2<", generated);
        }

        [Fact]
        public void RemovesAnUploadThatCannotBeRead()
        {
            string site;
            ExportHost host = CreateHost(out site);
            // __EVENTTARGET makes the request a postback, which the page needs to hand on the file.
            string body = "--b\r\nContent-Disposition: form-data; name=\"__EVENTTARGET\"\r\n\r\n\r\n"
                + "--b\r\nContent-Disposition: form-data; name=\"book\"; filename=\"people.aspx\"\r\n"
                + "Content-Type: application/octet-stream\r\n\r\nId,Name\r\n--b--\r\n";
            // The multipart body, with boundary b, posts a one-line file under the field name
            // book; the response body is the exception type name that UploadPage writes.
            RecordedResponse response = host.Send("upload.axd", "", "multipart/form-data; boundary=b", Encoding.ASCII.GetBytes(body));
            // Reading goes through the OLE DB driver, which Mono lacks.
            Assert.Equal("NotImplementedException", Encoding.UTF8.GetString(response.Body));
            // The site's File folder is expected to exist and to be empty once the failed read is
            // over; Directory.GetFiles would throw if the folder were missing.
            Assert.Empty(Directory.GetFiles(Path.Combine(site, "File")));
        }
    }
}
