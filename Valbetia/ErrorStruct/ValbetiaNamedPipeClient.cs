using System.Globalization;
using System.IO;
using System.IO.Pipes;
using System.Text;

namespace ValbetiaErrorStructLibrary
{
    /// <summary>
    /// Client of RalneVia's pipe. One request a connection, one text line each way:
    ///   "EI,ei,code,targetType,target,recovery(0/1),yyyyMMddHHmmss"  error/info notification
    ///   "LED,bay,on(0/1)"                                             HDD error LED
    ///   "ACP"                                                         last-error query
    /// The server answers one line (the last error for ACP, else empty) and disconnects.
    /// </summary>
    public class ValbetiaNamedPipeClient
    {
        private const int ConnectTimeout = 5000;   // ms

        public void EINotification(ValbetiaErrorStructDetailSerializable ei, string pipeName)
        {
            Request(string.Join(",", "EI", ei.ei, ei.code, (int)ei.targetType, ei.target, ei.errorRecovery ? 1 : 0,
                ei.occurrenceDateTime.ToString("yyyyMMddHHmmss", CultureInfo.InvariantCulture)), pipeName);
        }

        public void HddErrorLedOnOff(int bay, bool on, string pipeName)
        {
            Request(string.Join(",", "LED", bay, on ? 1 : 0), pipeName);
        }

        public string ACP_Requet(string pipeName)
        {
            return Request("ACP", pipeName);
        }

        private string Request(string request, string pipeName)
        {
            using (NamedPipeClientStream pipe = new NamedPipeClientStream(".", pipeName, PipeDirection.InOut))
            {
                pipe.Connect(ConnectTimeout);
                StreamWriter writer = new StreamWriter(pipe, new UTF8Encoding(false), 1024, true);
                writer.WriteLine(request);
                writer.Flush();
                return new StreamReader(pipe, new UTF8Encoding(false), false, 1024, true).ReadLine() ?? "";
            }
        }
    }
}
