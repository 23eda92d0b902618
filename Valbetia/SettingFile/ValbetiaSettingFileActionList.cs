using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using ValbetiaErrorActionLibrary;
using ValbetiaErrorStructLibrary;

namespace ValbetiaSettingFileLibrary
{
    /// <summary>
    /// ErrorAction.xml: &lt;ErrorActionList&gt;&lt;action kind="Error" code="30" lcd="true" led="ERROR"
    /// buzzer="ON3OFF3" sendmail="true"&gt;&lt;sendmailScript forward="" backward=""/&gt;&lt;/action&gt;...
    /// </summary>
    public static class ValbetiaSettingFileActionList
    {
        public static string FilePath = Environment.GetEnvironmentVariable("ProgramFiles(x86)") + @"\ExampleVendor\WSUtil\micon\etc\ErrorAction.xml";

        [XmlRoot("ErrorActionList")]
        public class ActionListFile
        {
            [XmlElement("action")]
            public List<ErrorAction> actions = new List<ErrorAction>();
        }

        private static List<ErrorAction> actions = new List<ErrorAction>();

        public static void Reload()
        {
            using (FileStream stream = File.OpenRead(FilePath))
            {
                actions = ((ActionListFile)new XmlSerializer(typeof(ActionListFile)).Deserialize(stream)).actions;
            }
        }

        /// <summary>
        /// The action of the kind and code, else of the kind with code "*", else one that does nothing.
        /// </summary>
        public static ErrorAction GetErrorInfoAction(ValbetiaErrorStructDetail ei)
        {
            string kind = ((ErrorInfoKind)ei.kind).ToString();
            List<ErrorAction> list = actions;
            return list.Find(a => a.kind == kind && a.code == ei.code.ToString())
                ?? list.Find(a => a.kind == kind && a.code == "*")
                ?? new ErrorAction();
        }
    }
}
