/*
 * Serves one request per connection on a named pipe. Listen reads a single UTF-8 line and hands it
 * to Dispatch, which splits it on commas and chooses an action by the first field. The answer goes
 * back as one line, and the connection is held until a byte arrives or the client closes. The
 * finally block always disconnects, even when parsing throws, so the same stream can wait for the
 * next client.
 */
using System;
using System.Globalization;
using System.IO;
using System.IO.Pipes;
using System.Text;
using ValbetiaAppLogLibrary;
using ValbetiaErrorStructLibrary;
using ValbetiaMiconLibrary;

namespace ValbetiaErrorActionLibrary
{
    /// <summary>
    /// Server end of RalneVia's pipe (the wire format is in ValbetiaNamedPipeClient): reads one
    /// request, dispatches it, answers one line and disconnects, so the caller can wait on the
    /// same stream again.
    /// </summary>
    public class ValbetiaNamedPipeServer
    {
        public void Listen(NamedPipeServerStream stream)
        {
            try
            {
                // Reader and writer are built with leaveOpen true, so the stream stays usable for
                // the read and Disconnect. ReadLine returns null if the client closes before
                // sending a line.
                string request = new StreamReader(stream, new UTF8Encoding(false), false, 1024, true).ReadLine();
                StreamWriter writer = new StreamWriter(stream, new UTF8Encoding(false), 1024, true);
                writer.WriteLine(Dispatch(request));
                writer.Flush();
                // クライアントが応答を読んで閉じるまで待つ
                stream.Read(new byte[1], 0, 1);
            }
            finally
            {
                stream.Disconnect();
            }
        }

        private string Dispatch(string request)
        {
            // A null request becomes "", so f[0] is empty and falls through to the unknown case.
            // For example, "LED,3,1" gives f = {"LED","3","1"}.
            string[] f = (request ?? "").Split(',');
            switch (f[0])
            {
                case "EI":
                    // Fields are parsed in order. f[5] is true only when it is exactly "1", and
                    // f[6] must be fourteen digits in yyyyMMddHHmmss form. A short or malformed
                    // request throws out of Listen.
                    ErrorActionList.Notify(new ValbetiaErrorStructDetailSerializable(int.Parse(f[1]), byte.Parse(f[2]),
                        (TargetType)int.Parse(f[3]), int.Parse(f[4]), f[5] == "1",
                        DateTime.ParseExact(f[6], "yyyyMMddHHmmss", CultureInfo.InvariantCulture)).ToDetail());
                    return "";
                case "LED":
                    // Any f[2] other than "1" turns the LED off.
                    Micon.SetHddErrorLed(int.Parse(f[1]), f[2] == "1");
                    return "";
                case "ACP":
                    // ACP is the only request with a non-empty reply.
                    return ErrorActionList.LastError;
            }
            Logger.Error("Unknown pipe request: " + request);
            return "";
        }
    }
}
