/*
 * Static helpers that write Windows event-log entries. WriteEventLog registers the source under
 * the Application log when it is missing and then writes the entry with the given type and ID and
 * category 0. Any exception, including lack of rights to create a source, is swallowed, so a
 * failed log write is silent. Error, Warning, Info and Success only choose the entry type.
 */
using System;
using System.Diagnostics;

namespace RsyncModule
{
    public class EventUtil
    {
        public static void WriteEventLog(EventLogEntryType _type, string _source, string _msg, int _id)
        {
            try
            {
                if (!EventLog.SourceExists(_source))
                {
                    EventLog.CreateEventSource(_source, "Application");
                }

                EventLog.WriteEntry(_source, _msg, _type, _id, 0);
            }
            catch (Exception)
            {
            }
        }

        public static void Error(string _source, string _msg, int _id)
        {
            EventUtil.WriteEventLog(EventLogEntryType.Error, _source, _msg, _id);
        }

        public static void Warning(string _source, string _msg, int _id)
        {
            EventUtil.WriteEventLog(EventLogEntryType.Warning, _source, _msg, _id);
        }

        public static void Info(string _source, string _msg, int _id)
        {
            EventUtil.WriteEventLog(EventLogEntryType.Information, _source, _msg, _id);
        }

        public static void Success(string _source, string _msg, int _id)
        {
            EventUtil.WriteEventLog(EventLogEntryType.SuccessAudit, _source, _msg, _id);
        }
    }
}
