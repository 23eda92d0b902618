using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Authentication;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using BUG.NorvaTor.Buffalo.Nas.BMailLib;
using LanguageXML;
using Microsoft.Win32;
using ValbetiaErrorActionLibrary;
using Xunit;

namespace WSUtil.Tests
{
    [Collection("Install")]
    public class MailTests
    {
        private static readonly string Root = Path.Combine(Path.GetTempPath(), "WSUtil.MailTests");

        private static string Run(string command)
        {
            Directory.CreateDirectory(Root);
            Process p = Process.Start(new ProcessStartInfo("sh", "-c \"" + command + "\"") { WorkingDirectory = Root, UseShellExecute = false, RedirectStandardOutput = true });
            string output = p.StandardOutput.ReadToEnd();
            p.WaitForExit();
            return output.Trim();
        }

        /// <summary>A self-signed certificate for localhost, made by openssl in a form Mono imports.</summary>
        private static X509Certificate2 Certificate()
        {
            Run("openssl req -x509 -newkey rsa:2048 -nodes -keyout key.pem -out cert.pem -subj /CN=localhost -days 1 2>/dev/null"
                + " && openssl pkcs12 -export -out cert.pfx -inkey key.pem -in cert.pem -passout pass: -keypbe PBE-SHA1-3DES -certpbe PBE-SHA1-3DES -macalg sha1");
            return new X509Certificate2(Path.Combine(Root, "cert.pfx"), "");
        }

        /// <summary>
        /// One SMTP session on a listener of the test: the EHLO reply comes in two packets, the first ending on a
        /// whole continuation line; AUTH takes user "nas" with password "secret". Returns the lines received.
        /// </summary>
        private static List<string> Serve(TcpListener listener, string ehlo, X509Certificate2 certificate, bool wrapper)
        {
            List<string> lines = new List<string>();
            using (TcpClient client = listener.AcceptTcpClient())
            {
                client.NoDelay = true;
                Stream stream = client.GetStream();
                if (wrapper)
                {
                    SslStream ssl = new SslStream(stream);
                    ssl.AuthenticateAsServer(certificate);
                    stream = ssl;
                }
                StreamReader reader = new StreamReader(stream);
                Action<string> write = s => { byte[] b = Encoding.ASCII.GetBytes(s); stream.Write(b, 0, b.Length); stream.Flush(); };
                Func<string, bool> valid = s => s == "nas" || s == "\0nas\0secret";
                write("220 localhost ESMTP\r\n");
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    lines.Add(line);
                    string[] part = line.Split(' ');
                    if (part[0] == "EHLO")
                    {
                        write("250-localhost\r\n250-" + ehlo + "\r\n");
                        Thread.Sleep(200);
                        write("250 SIZE 100000\r\n");
                    }
                    else if (line == "STARTTLS")
                    {
                        write("220 go ahead\r\n");
                        SslStream ssl = new SslStream(stream);
                        ssl.AuthenticateAsServer(certificate);
                        stream = ssl;
                        reader = new StreamReader(stream);
                    }
                    else if (line == "AUTH LOGIN")
                    {
                        write("334 VXNlcm5hbWU6\r\n");
                        string user = Encoding.UTF8.GetString(Convert.FromBase64String(reader.ReadLine()));
                        write("334 UGFzc3dvcmQ6\r\n");
                        string password = Encoding.UTF8.GetString(Convert.FromBase64String(reader.ReadLine()));
                        write(user == "nas" && password == "secret" ? "235 ok\r\n" : "535 refused\r\n");
                    }
                    else if (line.StartsWith("AUTH PLAIN "))
                        write(valid(Encoding.UTF8.GetString(Convert.FromBase64String(part[2]))) ? "235 ok\r\n" : "535 refused\r\n");
                    else if (line == "AUTH CRAM-MD5")
                    {
                        write("334 " + Convert.ToBase64String(Encoding.ASCII.GetBytes("<1.2@localhost>")) + "\r\n");
                        string[] answer = Encoding.UTF8.GetString(Convert.FromBase64String(reader.ReadLine())).Split(' ');
                        byte[] digest = new HMACMD5(Encoding.UTF8.GetBytes("secret")).ComputeHash(Encoding.ASCII.GetBytes("<1.2@localhost>"));
                        write(answer[0] == "nas" && answer[1] == BitConverter.ToString(digest).Replace("-", "").ToLower() ? "235 ok\r\n" : "535 refused\r\n");
                    }
                    else if (line == "DATA")
                    {
                        write("354 go on\r\n");
                        while ((line = reader.ReadLine()) != ".")
                            lines.Add(line);
                        write("250 queued\r\n");
                    }
                    else if (line == "QUIT")
                    {
                        write("221 bye\r\n");
                        break;
                    }
                    else
                        write("250 ok\r\n");
                }
            }
            return lines;
        }

        /// <summary>Writes the mail settings for the listener and runs the mail action while the listener serves one session.</summary>
        private static List<string> SendMail(string ehlo, int sslTlsMode, int authMethod, string password, bool acceptUntrustedRoot, out bool sent)
        {
            X509Certificate2 certificate = sslTlsMode == 0 ? null : Certificate();
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            string etc = Path.Combine(Root, "ExampleVendor", "WSUtil", "micon", "etc");
            Directory.CreateDirectory(etc);
            File.WriteAllText(Path.Combine(etc, "mail.xml"), "<mail><server>localhost</server><port>" + ((IPEndPoint)listener.LocalEndpoint).Port
                + "</port><sslTlsMode>" + sslTlsMode + "</sslTlsMode><acceptUntrustedRoot>" + acceptUntrustedRoot.ToString().ToLower()
                + "</acceptUntrustedRoot><authMethod>" + authMethod + "</authMethod><account>nas</account><password>" + password
                + "</password><from>nas@localhost</from><to>admin@localhost</to><popServer></popServer><popPort>110</popPort></mail>");
            Environment.SetEnvironmentVariable("ProgramFiles(x86)", Root);
            List<string> lines = null;
            Thread server = new Thread(() => { try { lines = Serve(listener, ehlo, certificate, sslTlsMode == 1); } catch (Exception) { } });
            server.Start();
            sent = new ActionSendMail().DoAction("Boot*The NAS has started.\n.hidden line");
            server.Join(10000);
            listener.Stop();
            return lines;
        }

        [Fact]
        public void ActionSendMailSendsWithLoginAfterSplitMultiLineEhlo()
        {
            bool sent;
            List<string> lines = SendMail("AUTH PLAIN LOGIN", 0, 2, "secret", false, out sent);
            Assert.True(sent);
            Assert.Equal("AUTH LOGIN", lines[1]);
            Assert.Contains("MAIL FROM:<nas@localhost>", lines);
            Assert.Contains("RCPT TO:<admin@localhost>", lines);
            Assert.Contains("Subject: =?utf-8?B?" + Convert.ToBase64String(Encoding.UTF8.GetBytes("Boot")) + "?=", lines);
            Assert.Equal("..hidden line", lines[lines.Count - 2]);
            Assert.Equal("The NAS has started.", lines[lines.Count - 3]);
            Assert.Equal("QUIT", lines[lines.Count - 1]);
        }

        [Fact]
        public void LoginSettingFallsBackToPlainAndReportsRefusal()
        {
            bool sent;
            List<string> lines = SendMail("AUTH PLAIN CRAM-MD5", 0, 2, "wrong", false, out sent);
            Assert.False(sent);
            Assert.StartsWith("AUTH PLAIN ", lines[1]);
            Assert.DoesNotContain(lines, l => l.StartsWith("MAIL FROM"));
        }

        [Fact]
        public void CramMd5AnswersTheChallenge()
        {
            bool sent;
            List<string> lines = SendMail("AUTH PLAIN LOGIN CRAM-MD5", 0, 3, "secret", false, out sent);
            Assert.True(sent);
            Assert.Equal("AUTH CRAM-MD5", lines[1]);
        }

        [Fact]
        public void StartTlsUpgradesAndGreetsAgain()
        {
            bool sent;
            List<string> lines = SendMail("STARTTLS", 2, 0, "", true, out sent);
            Assert.True(sent);
            Assert.Equal("STARTTLS", lines[1]);
            Assert.StartsWith("EHLO ", lines[2]);
        }

        [Fact]
        public void UntrustedRootIsAcceptedOnlyWhenAsked()
        {
            X509Certificate2 certificate = Certificate();
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            Thread server = new Thread(() => { try { Serve(listener, "", certificate, true); } catch (Exception) { } });
            server.Start();
            MailSendConnection connection = new MailSendConnection("localhost", ((IPEndPoint)listener.LocalEndpoint).Port, Encoding.ASCII);
            connection.Connect();
            Assert.Throws<AuthenticationException>(() => connection.AuthSslTls(SslProtocols.Tls12, false));
            Assert.False(connection.IsConnected);
            server.Join(10000);
            listener.Stop();
            bool sent;
            SendMail("AUTH LOGIN", 1, 0, "", true, out sent);
            Assert.True(sent);
            Assert.Equal("SSL/TLS authentication failed.", LanguageXMLUtil.GetText("RES_MailSendErr_SslTlsFailedAuthentication"));
        }

        [Fact]
        public void EqualsTriggerDoesNotTreatEmptyValuesAsAnything()
        {
            EventTriggerInfo any = new EventTriggerInfo(Types.EventCategory.UserCustom, "any", Types.EventLogType.None, "", -1, "");
            EventTriggerInfo disk = new EventTriggerInfo(Types.EventCategory.HddError, "disk", Types.EventLogType.System, "disk", 7, "a");
            Assert.False(any.EqualsTrigger(disk));
            Assert.True(disk.EqualsTrigger(new EventTriggerInfo(Types.EventCategory.UserCustom, "other", Types.EventLogType.System, "disk", 7, "b")));
            Assert.False(disk.EqualsTrigger(new EventTriggerInfo(Types.EventCategory.HddError, "disk", Types.EventLogType.System, "Disk", 7, "a")));
        }

        [Fact]
        public void BootRunEntryIsRegisteredReadBackAndDeleted()
        {
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Path.Combine(Root, "registry"));
            Registry.LocalMachine.CreateSubKey(@"Software\Microsoft\Windows\CurrentVersion\Run").Close();
            BootRunRegistMgr.RegisterBootRun(@"C:\Program Files (x86)\ExampleVendor\WSUtil\notify.exe");
            Assert.True(BootRunRegistMgr.ExistsBootRun());
            Assert.Equal(@"C:\Program Files (x86)\ExampleVendor\WSUtil\notify.exe", BootRunRegistMgr.GetBootRunCommandPath());
            BootRunRegistMgr.DeleteBootRun();
            Assert.False(BootRunRegistMgr.ExistsBootRun());
            Assert.Equal("", BootRunRegistMgr.GetBootRunCommandPath());
        }

        [Fact]
        public void QueryLogonUserChecksThePassword()
        {
            File.WriteAllText(Path.Combine(Root, "shadow"), "mailtest:" + Run("openssl passwd -6 right") + ":19000:0:99999:7:::\n");
            Environment.SetEnvironmentVariable("LOGONUSER_SHADOW", Path.Combine(Root, "shadow"));
            Assert.True(LogonUserUtils.QueryLogonUser("mailtest", "right"));
            Assert.False(LogonUserUtils.QueryLogonUser("mailtest", "wrong"));
            Assert.False(LogonUserUtils.QueryLogonUser("nobody", "right"));
        }

        [Fact]
        public void ListViewComparerSortsByColumnAndReversesOnTheSameColumn()
        {
            ArrayList rows = new ArrayList();
            foreach (string[] row in new[] { new[] { "b", "2" }, new[] { "a", "3" }, new[] { "c", "1" } })
                rows.Add(new ListViewItem(row));
            SimpleListViewComparer comparer = new SimpleListViewComparer();
            comparer.Column = 1;
            rows.Sort(comparer);
            Assert.Equal("c", ((ListViewItem)rows[0]).Text);
            comparer.Column = 1;
            rows.Sort(comparer);
            Assert.Equal("a", ((ListViewItem)rows[0]).Text);
            comparer.Column = 0;
            rows.Sort(comparer);
            Assert.Equal("a", ((ListViewItem)rows[0]).Text);
            Assert.Equal("c", ((ListViewItem)rows[2]).Text);
        }

        [Fact]
        public void MailMessageWrittenAsXmlReadsBack()
        {
            StringBuilder xml = new StringBuilder();
            using (XmlWriter writer = XmlWriter.Create(xml))
                new MailMessage("a@example.org", "b@example.org", "Subject <1>", "Body\r\nline").Write(writer);
            MailMessage read = new MailMessage();
            read.Read(XmlReader.Create(new StringReader(xml.ToString())));
            Assert.Equal("a@example.org", read.From);
            Assert.Equal("b@example.org", read.To);
            Assert.Equal("Subject <1>", read.Subject);
            Assert.Equal("Body\nline", read.Body.Replace("\r", ""));
        }

        [Fact]
        public void IncludesTriggerSkipsMatchAnythingValues()
        {
            EventTriggerInfo any = new EventTriggerInfo(Types.EventCategory.UserCustom, "any", Types.EventLogType.None, "", -1, "");
            EventTriggerInfo disk = new EventTriggerInfo(Types.EventCategory.UserCustom, "disk", Types.EventLogType.System, "disk", 7, "");
            Assert.True(any.IncludesTrigger(disk));
            Assert.True(disk.IncludesTrigger(new EventTriggerInfo(disk)));
            Assert.False(disk.IncludesTrigger(new EventTriggerInfo(Types.EventCategory.UserCustom, "x", Types.EventLogType.System, "disk", 11, "")));
            Assert.False(disk.IncludesTrigger(new EventTriggerInfo(Types.EventCategory.UserCustom, "x", Types.EventLogType.Application, "disk", 7, "")));
        }

        [Fact]
        public void CLanguageOpenReportsMissingAndMalformedFiles()
        {
            string good = Path.GetTempFileName();
            File.WriteAllText(good, "<language>\n<text key=\"A\" id=\"3\" top=\"1\" left=\"2\" width=\"30\" height=\"4\">Alpha</text>\n</language>");
            string bad = Path.GetTempFileName();
            File.WriteAllText(bad, "<language>\n<text key=\"A\">\n</language>");
            CLanguage language = new CLanguage();
            Assert.Equal(0, language.Open(good));
            Assert.Equal("Alpha", language.GetLangText("A"));
            Assert.Equal("", language.GetLangText("B"));
            Assert.Equal(30, language.GetLangRectWidthByID(language.GetLangTextID("A")));
            Assert.True(language.Open(good + ".missing") < 0);
            Assert.Equal(3, language.Open(bad));
        }
    }
}
