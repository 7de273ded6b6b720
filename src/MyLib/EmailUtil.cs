/*
 * Sends HTML mail to comma- or semicolon-separated recipient lists and reports a failed send as
 * false instead of throwing. The two short SendMail overloads pass through to the full one with no
 * attachments and no client, so a new SmtpClient configured from the application's mail settings
 * does the send. An smtp.from app setting, when present, replaces the sender that a new
 * MailMessage takes from those settings. GetMailFrom returns that default sender address.
 */
using System;
using System.Net.Mail;
using System.Configuration;

namespace MyLib
{
    public class EmailUtil
    {
        public static string GetMailFrom()
        {
            MailMessage oMailMessage = new MailMessage();
            return oMailMessage.From.Address;
        }

        public static bool SendMail(string to, string subject, string body)
        {
            return SendMail(to, "", subject, body);
        }

        public static bool SendMail(string to, string cc, string subject, string body)
        {
            return SendMail(null, to, cc, subject, body, null);
        }

        public static bool SendMail(SmtpClient client ,string to, string cc, string subject, string body, AttachmentCollection attachments)
        {
            // A null or empty recipient list returns false before any message is built.
            if (string.IsNullOrEmpty(to))
            {
                //不发送
                return false;
            }

            MailMessage message = new MailMessage();

            try
            {
                //分别用两种分隔符
                to = to.Replace(",", ";");
                cc = ConvertUtil.ToString(cc);
                cc = cc.Replace(",", ";");

                string[] items = to.Split(';');

                // An empty entry, as a trailing separator leaves, is skipped.
                for (int i = 0; i < items.Length; i++)
                {
                    // A malformed address makes MailAddress throw. The outer try has only a
                    // finally, so that exception reaches the caller instead of becoming false.
                    if (items[i].Trim() != "") message.To.Add(new MailAddress(items[i].Trim()));
                }

                if (!string.IsNullOrEmpty(cc))
                {
                    items = cc.Split(';');

                    for (int i = 0; i < items.Length; i++)
                    {
                        if (items[i].Trim() != "") message.CC.Add(new MailAddress(items[i].Trim()));
                    }
                }

                //The subject line for the message. 
                message.Subject = subject;

                //body of the mail 
                message.Body = body;
                // The body is always sent as HTML, so plain text with line breaks shows them
                // collapsed.
                message.IsBodyHtml = true;

                //附件可能为空
                if (attachments != null && attachments.Count > 0)
                {
                    foreach (Attachment obj in attachments)
                    {
                        // The caller's Attachment objects go into the message, and disposing the
                        // message in the finally disposes them too.
                        message.Attachments.Add(obj);
                    }
                }

                string from = System.Configuration.ConfigurationManager.AppSettings["smtp.from"];
                //发件人显示名称
                string displayName = System.Configuration.ConfigurationManager.AppSettings["smtp.displayName"];
                
                // Without smtp.from the sender stays whatever the new MailMessage took from the
                // mail settings. The display name is used only together with smtp.from.
                if (!string.IsNullOrEmpty(from))
                {
                    message.From = new MailAddress(from, displayName);
                }

                try
                {
                    // A client passed in stays the caller's. One made here is disposed after the send.
                    using (SmtpClient oSmtpClient = client == null ? new SmtpClient() : null)
                    {
                        (oSmtpClient ?? client).Send(message);
                    }
                }
                catch (Exception ex)
                {
                    // Only errors from the send itself are logged and turned into false. The
                    // finally still disposes the message.
                    LogUtil.Error(ex);
                    return false;
                }


            }
            finally
            {
                if (message != null) message.Dispose();
            }
            // Reached only when Send returned without throwing.
            return true;
        }
    }


}
