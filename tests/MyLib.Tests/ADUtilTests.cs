/*
 * Tests ADUtil against a live slapd. SlapdFixture fills a temporary folder with a slapd.conf and
 * an LDIF, loads the entries with slapadd, starts slapd on a free loopback port and polls an admin
 * bind up to 50 times, 100 ms apart. xUnit builds the fixture once for ADUtilTests and disposes it
 * afterwards, which kills slapd and deletes the folder.
 */
using System;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Xunit;

namespace MyLib.Tests
{
    /// <summary>Debian's slapd on 127.0.0.1 and a free port, from a private slapd.conf, with two users of AD's class user, only the first with a mail.</summary>
    public sealed class SlapdFixture : IDisposable
    {
        private readonly string _dir = Path.Combine(Path.GetTempPath(), "mylib-slapd-" + Guid.NewGuid().ToString("N"));
        public readonly string Url;

        public SlapdFixture()
        {
            Directory.CreateDirectory(Path.Combine(_dir, "db"));
            string schemas = "";
            // Each name becomes an include line for a schema under /etc/ldap/schema; msuser must
            // be present there, since the other four define no user class for the LDIF's entries.
            foreach (string schema in new[] { "core", "cosine", "inetorgperson", "nis", "msuser" })
                schemas += "include /etc/ldap/schema/" + schema + ".schema\n";
            // Dispose later reads the pidfile path given here; rootdn and rootpw are the admin
            // bind used by the fixture and GetUsers.
            File.WriteAllText(Path.Combine(_dir, "slapd.conf"), schemas + "pidfile " + _dir + "/slapd.pid\nmodulepath /usr/lib/ldap\nmoduleload back_mdb\n"
                + "database mdb\nsuffix \"dc=example,dc=com\"\nrootdn \"cn=admin,dc=example,dc=com\"\nrootpw secret\ndirectory " + _dir + "/db\n");
            string users = "dn: dc=example,dc=com\nobjectClass: dcObject\nobjectClass: organization\ndc: example\no: Example\n\n"
                + "dn: ou=people,dc=example,dc=com\nobjectClass: organizationalUnit\nou: people\n\n";
            // Each array holds cn, sn and an optional mail line; the password is cn plus pass, so
            // ann binds with annpass, and bob gets no mail attribute.
            foreach (string[] user in new[] { new[] { "ann", "Smith", "mail: ann@example.com\n" }, new[] { "bob", "Jones", "" } })
                users += "dn: cn=" + user[0] + ",ou=people,dc=example,dc=com\nobjectClass: user\ncn: " + user[0] + "\nsn: " + user[1]
                    + "\n" + user[2] + "userPassword: " + user[0] + "pass\ninstanceType: 4\nobjectCategory: cn=Person,dc=example,dc=com\nnTSecurityDescriptor:: AQ==\n\n";
            File.WriteAllText(Path.Combine(_dir, "users.ldif"), users);
            // slapadd writes the entries straight into the database files, so it runs before slapd
            // starts.
            Run("/usr/sbin/slapadd", "-f " + _dir + "/slapd.conf -l " + _dir + "/users.ldif");

            // Binding to port 0 lets the system choose a free port, which is read and then
            // released for slapd to take.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            // slapd without -d detaches, so Run sees the launching process exit with 0 while the
            // server keeps running.
            Run("/usr/sbin/slapd", "-f " + _dir + "/slapd.conf -h ldap://127.0.0.1:" + port + "/");
            Url = "LDAP://127.0.0.1:" + port + "/ou=people,dc=example,dc=com";
            for (int i = 0; i < 50 && !ADUtil.TryAuthenticate(Url, "cn=admin,dc=example,dc=com", "secret"); i++)
                Thread.Sleep(100);
        }

        private static void Run(string file, string arguments)
        {
            using (Process process = Process.Start(new ProcessStartInfo(file, arguments) { UseShellExecute = false }))
            {
                process.WaitForExit();
                Assert.Equal(0, process.ExitCode);
            }
        }

        public void Dispose()
        {
            // The Process from Run was only the launcher, so the running server is found through
            // the pid slapd wrote.
            Process.GetProcessById(int.Parse(File.ReadAllText(Path.Combine(_dir, "slapd.pid")).Trim())).Kill();
            Directory.Delete(_dir, true);
        }
    }

    public class ADUtilTests : IClassFixture<SlapdFixture>
    {
        private readonly SlapdFixture _slapd;

        public ADUtilTests(SlapdFixture slapd)
        {
            _slapd = slapd;
        }

        [Fact]
        public void AuthenticatesOnlyWithTheRightPassword()
        {
            Assert.True(ADUtil.TryAuthenticate(_slapd.Url, "cn=ann,ou=people,dc=example,dc=com", "annpass"));
            Assert.False(ADUtil.TryAuthenticate(_slapd.Url, "cn=ann,ou=people,dc=example,dc=com", "wrong"));
        }

        [Fact]
        public void ListsTheUsersUnderThePath()
        {
            DataTable users = ADUtil.GetUsers(_slapd.Url, "cn=admin,dc=example,dc=com", "secret");
            // Both users are listed, and with no ou column no attribute of the ou=people base
            // entry reached the table.
            Assert.Equal(2, users.Rows.Count);
            Assert.True(users.Columns.Contains("sn"));
            Assert.False(users.Columns.Contains("ou"));
            Assert.Equal(new[] { "ann", "bob" }, new[] { users.Rows[0]["cn"], users.Rows[1]["cn"] });
            Assert.Equal("Jones", users.Rows[1]["sn"]);
            // bob has no mail attribute; his cell is expected as an empty string, not DBNull.
            Assert.Equal(new[] { "ann@example.com", "" }, new[] { users.Rows[0]["mail"], users.Rows[1]["mail"] });
        }
    }
}
