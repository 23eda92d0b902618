using System.IO;
using System.Text;
using System.Xml;
using BUG.NorvaTor.Buffalo.Nas.BMailLib;
using LanguageXML;
using LorreRio;
using Xunit;

namespace WSUtil.Tests
{
    public class LibraryTests
    {
        [Fact]
        public void SetUpdatedIfChangedMarksOnlyChangedEntries()
        {
            DiskInfoCollection now = new DiskInfoCollection();
            now.Add(new DiskInfo { DiskName = "a", DiskCapacityInGB = 1 });
            now.Add(new DiskInfo { DiskName = "b", DiskCapacityInGB = 2 });
            DiskInfoCollection before = (DiskInfoCollection)now.DeepCopy();
            now[1].DiskCapacityInGB = 3;
            now.SetUpdatedIfChanged(before);
            Assert.False(now[0].IsUpdated);
            Assert.True(now[1].IsUpdated);
            Assert.Equal(2, before[1].DiskCapacityInGB);

            DiskInfoCollection shorter = new DiskInfoCollection();
            shorter.Add(new DiskInfo { DiskName = "a", DiskCapacityInGB = 1 });
            before.SetUpdatedIfChanged(shorter);
            Assert.True(before[0].IsUpdated);
            Assert.True(before[1].IsUpdated);
        }

        [Fact]
        public void EsmtpServicesFindsStartTlsAndAuthMethods()
        {
            EsmtpServices services = new EsmtpServices("250-mail.example\r\n250-STARTTLS\r\n250 AUTH PLAIN CRAM-MD5\r\n");
            Assert.True(services.StartTls);
            Assert.True(services.IsAuthEnabled(MailSendParams.AuthMethod.Plain));
            Assert.True(services.IsAuthEnabled(MailSendParams.AuthMethod.CRAMMD5));
            Assert.False(services.IsAuthEnabled(MailSendParams.AuthMethod.Login));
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
