/*
 * Tests EmailUtil.SendMail against SmtpReceiver, a minimal in-process SMTP server that accepts one
 * connection, answers every command and records the envelope sender, each recipient and the
 * message data. Each test creates the receiver before calling SendMail, so something is listening
 * when SendMail connects. It calls Wait so the serving task has finished before its public fields
 * are read. It then disposes the receiver to free the port for the next test. The failure test
 * uses a port with nothing listening and checks the logged exception.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Mail;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Xunit;

namespace MyLib.Tests
{
    /// <summary>An SMTP receiver on 127.0.0.1:25250, the port the tests' mailSettings name: it keeps each message's envelope and data.</summary>
    internal sealed class SmtpReceiver : IDisposable
    {
        /// <summary>
        /// The port is fixed, so only one receiver can listen at a time, and the tests create them
        /// one after another.
        /// </summary>
        private readonly TcpListener _listener = new TcpListener(IPAddress.Loopback, 25250);
        public readonly List<string> Recipients = new List<string>();
        public readonly StringBuilder Data = new StringBuilder();
        public string Sender;
        /// <summary>
        /// Serves a single connection; the public fields are written on this task and read by the
        /// test thread only after Wait.
        /// </summary>
        private readonly Task _serving;

        public SmtpReceiver()
        {
            _listener.Start();
            _serving = Task.Run(() =>
            {
                using (TcpClient client = _listener.AcceptTcpClient())
                using (StreamReader reader = new StreamReader(client.GetStream()))
                using (StreamWriter writer = new StreamWriter(client.GetStream()) { AutoFlush = true, NewLine = "\r\n" })
                {
                    writer.WriteLine("220 localhost");
                    // Every line gets "250 OK" except QUIT, which gets "221 bye" and ends the
                    // session; ReadLine returning null also ends the loop once the client closes.
                    for (string line = reader.ReadLine(); line != null; line = reader.ReadLine())
                    {
                        if (line.StartsWith("MAIL FROM:")) Sender = line.Substring(10);
                        if (line.StartsWith("RCPT TO:")) Recipients.Add(line.Substring(8));
                        if (line == "DATA")
                        {
                            writer.WriteLine("354 go on");
                            // After the 354 reply, lines are stored until the lone "." terminator,
                            // which then receives the 250 reply below.
                            for (line = reader.ReadLine(); line != "."; line = reader.ReadLine())
                                Data.AppendLine(line);
                        }
                        writer.WriteLine(line == "QUIT" ? "221 bye" : "250 OK");
                        if (line == "QUIT") break;
                    }
                }
            });
        }

        public void Wait()
        {
            // Fails the test if the client has not sent QUIT or closed the connection within five
            // seconds.
            Assert.True(_serving.Wait(5000));
        }

        public void Dispose()
        {
            _listener.Stop();
        }
    }

    public class EmailUtilTests
    {
        [Fact]
        public void SendsToAllRecipientsWithTheConfiguredSender()
        {
            using (SmtpReceiver receiver = new SmtpReceiver())
            {
                // Addresses are split on semicolons and commas with spaces trimmed, so all four
                // reach RCPT TO; the envelope sender and the From header are expected to carry the
                // configured address.
                Assert.True(EmailUtil.SendMail("a@example.com; b@example.com", "c@example.com,d@example.com", "Report", "<b>done</b>"));
                receiver.Wait();
                Assert.Equal("<mylib@localhost>", receiver.Sender);
                Assert.Equal(new[] { "<a@example.com>", "<b@example.com>", "<c@example.com>", "<d@example.com>" }, receiver.Recipients);
                string data = receiver.Data.ToString();
                Assert.Contains("From: \"MyLib Tests\" <mylib@localhost>", data);
                Assert.Contains("Subject: Report", data);
                // The body is sent as HTML.
                Assert.Contains("text/html", data);
            }

            using (SmtpReceiver receiver = new SmtpReceiver())
            {
                // A trailing separator adds no empty address.
                Assert.True(EmailUtil.SendMail("a@example.com;", "Plain", "body"));
                receiver.Wait();
                Assert.Equal(new[] { "<a@example.com>" }, receiver.Recipients);
            }
        }

        [Fact]
        public void SendsAttachmentsThroughTheGivenClient()
        {
            using (SmtpReceiver receiver = new SmtpReceiver())
            {
                // An AttachmentCollection taken from a spare MailMessage carries one small CSV
                // attachment.
                AttachmentCollection attachments = new MailMessage().Attachments;
                attachments.Add(new Attachment(new MemoryStream(Encoding.UTF8.GetBytes("col1,col2")), "report.csv"));
                Assert.True(EmailUtil.SendMail(new SmtpClient("127.0.0.1", 25250), "a@example.com", null, "With file", "see file", attachments));
                receiver.Wait();
                Assert.Contains("report.csv", receiver.Data.ToString());
                // The attachment's content appears Base64-encoded in the message data.
                Assert.Contains(Convert.ToBase64String(Encoding.UTF8.GetBytes("col1,col2")), receiver.Data.ToString());
            }
        }

        [Fact]
        public void SendsNothingWithoutRecipientsAndReportsFailures()
        {
            // With no recipients, SendMail returns false and sends nothing.
            Assert.False(EmailUtil.SendMail("", "Nobody", "body"));
            // Binding to port 0 gets a free port from the system, and stopping the listener
            // straight away means a connection to that port is refused.
            TcpListener closed = new TcpListener(IPAddress.Loopback, 0);
            closed.Start();
            int port = ((IPEndPoint)closed.LocalEndpoint).Port;
            closed.Stop();
            Assert.False(EmailUtil.SendMail(new SmtpClient("127.0.0.1", port), "a@example.com", "", "Lost", "body", null));
            // The refused connection surfaces as SmtpException, which SendMail writes to error.txt
            // while returning false.
            Assert.Contains("System.Net.Mail.SmtpException", LogUtilTests.Read("error.txt"));
        }
    }
}
