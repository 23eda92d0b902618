/*
 * Sends one plain-text mail described by a subject*body script. DoAction loads the mail settings,
 * builds the message and calls Send, turning any exception into a logged false. Send runs a full
 * SMTP session through the mail library's connection, with optional POP-before-SMTP, implicit TLS
 * or STARTTLS, and LOGIN, PLAIN or CRAM-MD5 authentication. Every step goes through Command, which
 * throws when a reply code differs from the one expected, so the first unexpected reply ends the
 * session.
 */
using System;
using System.IO;
using System.Net;
using System.Security.Authentication;
using System.Security.Cryptography;
using System.Text;
using BUG.NorvaTor.Buffalo.Nas.BMailLib;
using ValbetiaAppLogLibrary;

namespace ValbetiaErrorActionLibrary
{
    /// <summary>
    /// The mail action: sends one mail over SMTP through BMailLib, with the settings of
    /// &lt;ProgramFiles(x86)&gt;\ExampleVendor\WSUtil\micon\etc\mail.xml.
    /// </summary>
    public class ActionSendMail
    {
        /// <param name="script">the subject and the body, joined by '*' (ErrorAction.xml's sendmailScript forward*backward)</param>
        /// <returns>true when the server took the mail; a failure is logged with the server's reply</returns>
        public bool DoAction(string script)
        {
            try
            {
                MailSendParams settings = MailSendParams.Load(Path.Combine(Environment.GetEnvironmentVariable("ProgramFiles(x86)"),
                    "ExampleVendor", "WSUtil", "micon", "etc", "mail.xml"));
                // Split at the first '*': "Disk full*Drive 2" gives subject "Disk full" and body
                // "Drive 2"; with no '*' the whole script is the subject and the body is empty.
                int star = script.IndexOf('*');
                MailMessage message = new MailMessage(settings.From, settings.To,
                    star < 0 ? script : script.Substring(0, star), star < 0 ? "" : script.Substring(star + 1));
                Send(settings, message);
                Logger.Information("Mail sent to " + message.To);
                return true;
            }
            catch (Exception e)
            {
                Logger.Error("Mail not sent: " + e.Message);
                return false;
            }
        }

        private static void Send(MailSendParams settings, MailMessage message)
        {
            // POP-before-SMTP logs in on its own connection before the SMTP connection is opened.
            if (settings.AuthenticationMethod == Types.AuthMethod.PopBeforeSmtp)
                PopBeforeSmtp(settings.PopInfo);
            using (MailSendConnection connection = new MailSendConnection(settings.ServerAddress, settings.ServerPort, Encoding.UTF8))
            {
                connection.Connect();
                // Wrapper mode starts TLS right after connecting, before the greeting is read.
                if (settings.SslTlsMode == Types.SslTlsMode.WrapperMode)
                    connection.AuthSslTls(SslProtocols.Tls12, settings.AcceptUntrustedRoot);
                Command(connection, null, 220);
                EsmtpServices services = new EsmtpServices(Command(connection, "EHLO " + Dns.GetHostName(), 250));
                if (settings.SslTlsMode == Types.SslTlsMode.StartTls)
                {
                    Command(connection, "STARTTLS", 220);
                    connection.AuthSslTls(SslProtocols.Tls12, settings.AcceptUntrustedRoot);
                    // EHLO is sent again after STARTTLS because the capabilities offered before
                    // TLS no longer apply.
                    services = new EsmtpServices(Command(connection, "EHLO " + Dns.GetHostName(), 250));
                }
                switch (settings.AuthenticationMethod)
                {
                case Types.AuthMethod.Login:    // LOGIN, or PLAIN where the server offers no LOGIN
                    if (services.IsAuthEnabled(MailSendParams.AuthMethod.Login))
                    {
                        Command(connection, "AUTH LOGIN", 334);
                        Command(connection, Base64(settings.Account), 334, true);
                        Command(connection, Base64(settings.Password), 235, true);
                    }
                    else
                        Command(connection, "AUTH PLAIN " + Base64("\0" + settings.Account + "\0" + settings.Password), 235, true);
                    break;
                case Types.AuthMethod.CramMd5:
                    // Substring(4) drops the "334 " code and leaves the Base64 challenge. The
                    // reply is the account, a space, and the lowercase hex HMAC-MD5 of the decoded
                    // challenge, keyed with the password.
                    string challenge = Command(connection, "AUTH CRAM-MD5", 334).Substring(4).Trim();
                    byte[] digest = new HMACMD5(Encoding.UTF8.GetBytes(settings.Password)).ComputeHash(Convert.FromBase64String(challenge));
                    Command(connection, Base64(settings.Account + " " + BitConverter.ToString(digest).Replace("-", "").ToLower()), 235, true);
                    break;
                }
                Command(connection, "MAIL FROM:<" + message.From + ">", 250);
                Command(connection, "RCPT TO:<" + message.To + ">", 250);
                Command(connection, "DATA", 354);
                // Lone LFs and CRLFs both end up as CRLF: each CRLF is first folded to LF, then
                // every LF is widened.
                string body = message.Body.Replace("\r\n", "\n").Replace("\n", "\r\n");
                // The subject is UTF-8 Base64 in an encoded word, and the Date header is UTC in
                // the "r" format. Lines starting with a dot get a second dot, the first line
                // included. The closing \r\n., plus the CRLF that Command adds, ends the data.
                Command(connection, "From: " + message.From + "\r\nTo: " + message.To + "\r\nSubject: =?utf-8?B?" + Base64(message.Subject)
                    + "?=\r\nDate: " + DateTime.UtcNow.ToString("r") + "\r\nMIME-Version: 1.0\r\nContent-Type: text/plain; charset=utf-8\r\n\r\n"
                    + (body.StartsWith(".") ? "." : "") + body.Replace("\r\n.", "\r\n..") + "\r\n.", 250);
                Command(connection, "QUIT", 221);
            }
        }

        /// <summary>Sends a command (none: only reads the greeting) and reads the reply, which must carry the code given.</summary>
        private static string Command(MailSendConnection connection, string command, int code, bool hide = false)
        {
            if (command != null)
                connection.Send(command + "\r\n", hide);
            string reply = connection.Receive();
            // The exception carries the code and the reply; DoAction catches it and logs its
            // message.
            if (connection.ReplyCode != code)
                throw new ApplicationException("SMTP server replied " + connection.ReplyCode + ": " + reply.Trim());
            return reply;
        }

        private static void PopBeforeSmtp(PopInfo pop)
        {
            using (MailSendConnection connection = new MailSendConnection(pop.ServerAddress, pop.ServerPort, Encoding.UTF8))
            {
                connection.Connect();
                // The null entry reads the greeting. Every reply, the greeting included, must
                // start with +OK, or the send stops before SMTP is tried. Only the PASS line is
                // sent with hide set.
                foreach (string command in new string[] { null, "USER " + pop.UserName, "PASS " + pop.Password, "QUIT" })
                {
                    if (command != null)
                        connection.Send(command + "\r\n", command.StartsWith("PASS"));
                    string reply = connection.Receive();
                    if (!reply.StartsWith("+OK"))
                        throw new ApplicationException("POP server replied: " + reply.Trim());
                }
            }
        }

        private static string Base64(string text)
        {
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(text));
        }
    }
}
