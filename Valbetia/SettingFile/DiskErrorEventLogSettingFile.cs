using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;

namespace ValbetiaSettingFileLibrary
{
    /// <summary>
    /// One System event that tells of a broken disk. The drive number follows DriveNumberString
    /// in the message; ConvertLogicalDriveNumber says it is the Windows disk index (true) or the
    /// SCSI bus (false).
    /// </summary>
    public class DiskErrorEventLog
    {
        public int EventID;
        public string Source;
        public bool ConvertLogicalDriveNumber;
        public string DriveNumberString;
    }

    /// <summary>
    /// micon\etc\DiskErrorEventLog.xml: &lt;DiskErrorEventLogList&gt;&lt;DiskErrorEventLog&gt;&lt;EventID&gt;7&lt;/EventID&gt;...
    /// </summary>
    public class DiskErrorEventLogSettingFile
    {
        static readonly string FilePath = Environment.GetEnvironmentVariable("ProgramFiles(x86)") + @"\ExampleVendor\WSUtil\micon\etc\DiskErrorEventLog.xml";

        public void getList(out List<DiskErrorEventLog> list)
        {
            XmlSerializer serializer = new XmlSerializer(typeof(List<DiskErrorEventLog>), new XmlRootAttribute("DiskErrorEventLogList"));
            using (StreamReader reader = new StreamReader(FilePath))
            {
                list = (List<DiskErrorEventLog>)serializer.Deserialize(reader);
            }
        }
    }
}
