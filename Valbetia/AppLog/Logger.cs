/*
 * Provides one process-wide logger. The static methods forward to a single instance, which drops
 * messages above the current level. It appends the rest, timestamped and tagged, to a log file
 * whose path is worked out once on first use.
 */
using System;
using System.IO;

namespace ValbetiaAppLogLibrary
{
    /// <summary>
    /// Log levels; a message is written when its level is at or under the level set.
    /// </summary>
    public static class LogLevel
    {
        public const int ERROR = 3;
        public const int NOTICE = 5;
        public const int INFORMATION = 6;
        public const int DEBUG = 8;
    }

    /// <summary>
    /// The one application log: timestamped lines with their level, appended to
    /// &lt;ProgramFiles(x86)&gt;\ExampleVendor\WSUtil\log\&lt;program&gt;.log.
    /// </summary>
    public class Logger
    {
        private static readonly Logger instance = new Logger();
        private readonly object sync = new object();
        /// <summary>
        /// The default is INFORMATION (6), so ERROR, NOTICE and INFO lines are written and DEBUG
        /// (8) is skipped; SetLogLevel(3) would keep only errors.
        /// </summary>
        private int level = LogLevel.INFORMATION;
        private string path;

        public static Logger Instance { get { return instance; } }

        public string LogFilePath
        {
            get
            {
                if (path == null)
                {
                    // Where ProgramFiles(x86) is not set, the log goes beside the program. The
                    // file is named after the program, so App.exe logs to App.log.
                    string root = Environment.GetEnvironmentVariable("ProgramFiles(x86)");
                    string dir = root == null ? AppDomain.CurrentDomain.BaseDirectory
                        : Path.Combine(root, "ExampleVendor", "WSUtil", "log");
                    path = Path.Combine(dir, Path.GetFileNameWithoutExtension(AppDomain.CurrentDomain.FriendlyName) + ".log");
                }
                return path;
            }
        }

        public void SetLogLevel(int logLevel)
        {
            level = logLevel;
        }

        public static void Error(string message) { instance.Write(LogLevel.ERROR, "ERROR", message); }
        public static void Notice(string message) { instance.Write(LogLevel.NOTICE, "NOTICE", message); }
        public static void Information(string message) { instance.Write(LogLevel.INFORMATION, "INFO", message); }
        public static void Debug(string message) { instance.Write(LogLevel.DEBUG, "DEBUG", message); }
        public static void ExceptionError(Exception e) { instance.Write(LogLevel.ERROR, "ERROR", e.ToString()); }

        private void Write(int messageLevel, string name, string message)
        {
            if (messageLevel > level)
            {
                return;
            }
            // Keeps lines from different threads of this process from interleaving in the file.
            lock (sync)
            {
                try
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(LogFilePath));
                    // Each line starts with the local time to milliseconds, then the tag in
                    // brackets. IO and access errors are swallowed so that a failed write never
                    // reaches the caller; other exceptions still propagate.
                    File.AppendAllText(LogFilePath, DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss.fff") + " [" + name + "] " + message + Environment.NewLine);
                }
                catch (IOException) { }
                catch (UnauthorizedAccessException) { }
            }
        }
    }
}
