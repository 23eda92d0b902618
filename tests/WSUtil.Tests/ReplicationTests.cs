/*
 * Drives the Replication service and its rsync helpers end to end against a real rsync binary.
 * Install rebuilds a temp install tree from scratch and points ProgramFiles(x86) and the Mono
 * event log at it, so the components under test find their files and write their logs there. The
 * tree holds the shipped message file, rsync.ini, a replication list and an exclude pattern. Tests
 * that need a destination start an rsync daemon on a free loopback port. Others call private
 * checks by reflection or run a shell script in place of rsync. Assertions read back the status
 * file, Replication.log and the event log entries.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using Replication;
using RsyncModule;
using Xunit;

namespace WSUtil.Tests
{
    /// <summary>
    /// Each test works in a fresh install folder with the shipped message file; the destination is an
    /// rsync daemon on loopback. Needs MONO_IOMAP=all in the test process (README's test command).
    /// </summary>
    [Collection("Install")]
    public class ReplicationTests
    {
        /// <summary>
        /// Folder must match the layout the service builds from ProgramFiles(x86), which Install
        /// sets to Root.
        /// </summary>
        private static readonly string Root = Path.Combine(Path.GetTempPath(), "WSUtil.ReplicationTests");
        private static readonly string Folder = Root + "/ExampleVendor/WSUtil/Backup_Replication/";

        /// <summary>
        /// Exposes the protected OnStart and OnStop so a test can run the service's lifetime inside
        /// the test process.
        /// </summary>
        private class TestService : Service1
        {
            public void Start()
            {
                OnStart(new string[0]);
            }

            public void End()
            {
                OnStop();
            }
        }

        /// <summary>
        /// Root is deleted on each call, so files, logs and event entries from an earlier test
        /// never reach the next test's asserts.
        /// </summary>
        private static void Install(string list)
        {
            // without it the service finds no message file and ends the process
            Assert.Equal("all", Environment.GetEnvironmentVariable("MONO_IOMAP"));
            // the service made the last install folder current
            Directory.SetCurrentDirectory(Path.GetTempPath());
            if (Directory.Exists(Root))
            {
                Directory.Delete(Root, true);
            }
            Directory.CreateDirectory(Folder + "err");
            Directory.CreateDirectory(Folder + "exclude/Replication");
            Directory.CreateDirectory(Root + "/src");
            Directory.CreateDirectory(Root + "/dst");
            // The shipped Replication.xml is found five levels up from the test output folder, so
            // event messages use the same texts as an installed service.
            string install = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../../install/ExampleVendor/WSUtil/Backup_Replication/");
            File.Copy(install + "err/Replication.xml", Folder + "err/Replication.xml");
            // MaxRetry=1 and RetryInterval=1 keep the failing-rsync test short.
            File.WriteAllText(Folder + "rsync.ini", "[Rsync]\nPath=/usr/bin/rsync\nMaxRetry=1\nRetryInterval=1\n");
            File.WriteAllText(Folder + "ReplicationList.txt", list);
            // Slot 0's pattern file excludes *.tmp, and the first test checks that b.tmp never
            // reaches the destination.
            File.WriteAllText(Folder + "exclude/Replication/000.ptn", "*.tmp\n");
            Environment.SetEnvironmentVariable("ProgramFiles(x86)", Root);
            Environment.SetEnvironmentVariable("MONO_EVENTLOG_TYPE", "local:" + Root + "/eventlog");
        }

        /// <summary>
        /// Binding to port 0 makes the system choose an unused loopback port, which is read from
        /// the endpoint before the listener closes.
        /// </summary>
        private static int FreePort()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        private static Process Daemon(int port)
        {
            // The repl module maps to Root/dst and is writable without chroot, so a destination
            // such as localhost:port/repl/one lands in dst/one.
            File.WriteAllText(Root + "/rsyncd.conf", "log file = " + Root + "/rsyncd.log\nuse chroot = false\nuid = root\ngid = root\n[repl]\npath = " + Root + "/dst\nread only = false\n");
            // --no-detach keeps the daemon as this child process, so the caller's Kill stops it.
            Process daemon = Process.Start(new ProcessStartInfo("rsync", "--daemon --no-detach --config=" + Root + "/rsyncd.conf --address=127.0.0.1 --port=" + port) { UseShellExecute = false });
            Assert.True(WaitFor(() =>
            {
                try
                {
                    new TcpClient("127.0.0.1", port).Close();
                    return true;
                }
                catch (SocketException)
                {
                    return false;
                }
            }));
            return daemon;
        }

        private static bool WaitFor(Func<bool> done)
        {
            // The condition is polled up to 150 times at 100 ms, about 15 seconds. A final check
            // means a condition that turns true during the last sleep still counts.
            for (int i = 0; i < 150 && !done(); i++)
            {
                Thread.Sleep(100);
            }
            return done();
        }

        private static List<EventLogEntry> Events()
        {
            // Reads every entry of the Application log, which the MONO_EVENTLOG_TYPE set in
            // Install keeps under Root.
            return new EventLog("Application").Entries.Cast<EventLogEntry>().ToList();
        }

        [Fact]
        public void ServiceReplicatesChangesBetweenStartAndStop()
        {
            int port = FreePort();
            // The empty line keeps slot 1 free. Slot 0 copies src to path one. Slot 2 names a
            // source folder that does not exist, and the test expects an error event for it while
            // slot 0 keeps replicating.
            Install(Root + "/src\tlocalhost:" + port + "/repl/one\n\n" + Root + "/missing\tlocalhost:" + port + "/repl/two\n");
            Process daemon = Daemon(port);
            TestService service = new TestService();
            try
            {
                service.Start();
                File.WriteAllText(Root + "/src/a.txt", "one");
                File.WriteAllText(Root + "/src/b.tmp", "excluded");
                Assert.True(WaitFor(() => File.Exists(Root + "/dst/one/a.txt")));
                File.Move(Root + "/src/a.txt", Root + "/src/c.txt");
                // The rename shows up as c.txt appearing and a.txt being removed at the
                // destination, which relies on --delete in the rsync command.
                Assert.True(WaitFor(() => File.Exists(Root + "/dst/one/c.txt") && !File.Exists(Root + "/dst/one/a.txt")));
                service.End();
            }
            finally
            {
                // Kill runs even if an assert above fails, so no daemon outlives the test.
                daemon.Kill();
            }
            Assert.False(File.Exists(Root + "/dst/one/b.tmp"));
            // Replication.log lists transferred file names on their own CRLF-terminated lines.
            Assert.Contains("\r\na.txt\r\n", File.ReadAllText(Folder + "Replication.log"));
            List<EventLogEntry> events = Events();
            Assert.Contains(events, e => e.InstanceId == 3001 && e.EntryType == EventLogEntryType.Error && e.Message.Contains(Root + "/missing"));
            // The task header numbers slot 0 as No.01 and names both ends of the transfer.
            Assert.Contains(events, e => e.InstanceId == 10000 && e.Message.Contains("No.01[Original]" + Root + "/src -> [Destination]localhost:" + port + "/repl/one"));
            Assert.Contains(events, e => e.InstanceId == 10001);
        }

        [Fact]
        public void FailedRsyncIsRetriedThenRecordedAsTaskError()
        {
            // No daemon is started, so the free port refuses every rsync connection.
            Install(Root + "/src\tlocalhost:" + FreePort() + "/repl/one\n");
            TestService service = new TestService();
            service.Start();
            File.WriteAllText(Root + "/src/a.txt", "one");
            // After the retry that rsync.ini allows, the status file holds exactly one line
            // marking slot 000 as TaskError.
            Assert.True(WaitFor(() => File.ReadAllText(Folder + "ReplicationStatus.txt") == "000=TaskError\r\n"));
            service.End();
            Assert.Contains("[Retry]", File.ReadAllText(Folder + "Replication.log"));
            List<EventLogEntry> events = Events();
            Assert.Contains(events, e => e.InstanceId == 1003 && e.EntryType == EventLogEntryType.Error && e.Message.Contains("Connection refused"));
            Assert.Contains(events, e => e.InstanceId == 1008);
        }

        [Fact]
        public void StderrLinesAreClassifiedAsWarningsOrErrors()
        {
            Install("");
            ErrorString text = new ErrorString();
            Assert.True(text.XML_Reader(Folder + "err/Replication.xml"));
            DataList data = new DataList();
            // Only slot 0 is filled, and Error_Code_Check is passed that slot index.
            data.Replication_List[0].My_Folder_Path = Root + "/src";
            data.Replication_List[0].Send_Host_Name = "localhost/repl";
            Rsync rsync = new Rsync { EventStr = text, Rsync_Data = data };
            MethodInfo check = typeof(Rsync).GetMethod("Error_Code_Check", BindingFlags.NonPublic | BindingFlags.Instance);

            // Lines that only warn leave the check returning true, and the event asserts below
            // count exactly two warning entries.
            rsync.error_log = "file has vanished: \"/src/x\"\r\nrsync warning: some files vanished before they could be transferred (code 24)\r\n";
            Assert.True((bool)check.Invoke(rsync, new object[] { 0 }));
            // An @ERROR line makes the check return false and logs an error that names the module.
            rsync.error_log = "@ERROR: auth failed on module backup\r\n";
            Assert.False((bool)check.Invoke(rsync, new object[] { 0 }));
            // TeraSync's check of the same lines
            Assert.False(new ComCreate().Error_Code_Check("@ERROR: chdir failed\n", Root + "/src", "localhost/repl", text));

            // Event 1003, the id the refused-connection test expects, must not appear, so neither
            // @ERROR line is reported as a failed connection.
            List<EventLogEntry> events = Events();
            Assert.Equal(2, events.Count(e => e.InstanceId == 1001 && e.EntryType == EventLogEntryType.Warning));
            Assert.Contains(events, e => e.InstanceId == 1005 && e.EntryType == EventLogEntryType.Error && e.Message.Contains("module backup"));
            Assert.Contains(events, e => e.InstanceId == 1020 && e.Message.Contains("Destination:localhost/repl"));
            Assert.DoesNotContain(events, e => e.InstanceId == 1003);
        }

        [Fact]
        public void RunWhoseReadersAreAbortedParsesNoEarlierText()
        {
            Install("");
            Directory.SetCurrentDirectory(Folder);
            ErrorString text = new ErrorString();
            Assert.True(text.XML_Reader(Folder + "err/Replication.xml"));
            DataList data = new DataList();
            data.Replication_List[0].My_Folder_Path = Root + "/src";
            data.Replication_List[0].Send_Host_Name = "localhost/repl";
            // "ok" exits at once, but a child keeps both pipes open past the readers' 200 ms
            File.WriteAllText(Root + "/rsync", "#!/bin/sh\nif [ \"$1\" = ok ]; then sleep 1 & exit 0; fi\necho '@ERROR: chdir failed' >&2\nexit 5\n");
            // The script needs execute permission to be started in place of the rsync binary.
            Process.Start("chmod", "+x " + Root + "/rsync").WaitForExit();
            // The configured path is kept so it can be put back after the three runs.
            string path = RsyncSetting.Rsync_Path;
            RsyncSetting.Rsync_Path = Root + "/rsync";
            Rsync rsync = new Rsync { Rsync_flag = true };

            // The runs go ok, fail, ok. Exactly one 1020 event means the fail run's stderr was
            // parsed once and the following ok run did not pick that text up again.
            Assert.True(rsync.Rsync_Execute("ok", 0, 0, text, data));
            Assert.False(rsync.Rsync_Execute("fail", 0, 0, text, data));
            Assert.True(rsync.Rsync_Execute("ok", 0, 0, text, data));
            RsyncSetting.Rsync_Path = path;
            Assert.Equal(1, Events().Count(e => e.InstanceId == 1020));
        }

        [Fact]
        public void CommandNeedsThePatternFileAndAKnownHost()
        {
            Install("");
            ComCreate com = new ComCreate();
            ErrorString text = new ErrorString();
            // Each failure comes back as a token string rather than an exception. Each case breaks
            // one condition with the others met: the source folder exists, the slot has a pattern
            // file (slot 1 has none), and the host resolves.
            Assert.Equal("Not_Find_File", com.Rsync_command(Root + "/missing", "localhost/repl", 0, text));
            Assert.Equal("Not_Find_PutternFile", com.Rsync_command(Root + "/src", "localhost/repl", 1, text));
            Assert.Equal("Not_Find_HostIP", com.Rsync_command(Root + "/src", "no-such-host.invalid/repl", 0, text));
            Assert.Equal("-rltv --delete --exclude-from=\"" + Folder + "exclude/Replication/000.ptn\" \"" + Root + "/src/\" \"rsync://127.0.0.1:873/repl/sub/\"",
                com.Rsync_command(Root + "/src/", "localhost:873/repl/sub", 0, text));
        }

        [Fact]
        public void ListStatusAndLogFilesAreReadAndWritten()
        {
            // An empty line keeps its slot, so the entries land in slots 0 and 2 and slot 1 stays
            // null.
            Install("/a\thost/one\n\n/c\thost/three\n");
            ListFile list = new ListFile();
            DataList data = new DataList();
            Assert.True(list.Replication_List_Read(ref data, new ErrorString()));
            Assert.Equal("/a host/one - /c", data.Replication_List[0].My_Folder_Path + " " + data.Replication_List[0].Send_Host_Name + " - " + data.Replication_List[2].My_Folder_Path);
            Assert.Null(data.Replication_List[1].My_Folder_Path);
            // A pair separated by a space instead of a tab makes the read fail.
            File.WriteAllText(Folder + "ReplicationList.txt", "/a host/one\n");
            Assert.False(list.Replication_List_Read(ref data, new ErrorString()));

            File.WriteAllText(Folder + "ReplicationStatus.txt", "old");
            // Clear drops the old content, and each Add appends a key=status line ending in CRLF.
            Assert.True(list.Replication_Status_Clear());
            Assert.True(list.Replication_Status_Add("007", ListFile.ReplicationStatus.TaskError));
            Assert.True(list.Replication_Status_Add("Error", ListFile.ReplicationStatus.SystemError));
            Assert.Equal("007=TaskError\r\nError=SystemError\r\n", File.ReadAllText(Folder + "ReplicationStatus.txt"));

            // stopped while slot 0 ran, with slot 2 waiting
            uint check = 0;
            File.WriteAllText(Folder + "Replication.log", "[Start]/W:0\r\nTaskNo:2\r\nx\r\n[End]/W:0\r\n[Start]/W:4\r\nTaskNo:1\r\n12:00\r\n");
            // The last [Start] block has no [End], so the check returns false and writes 5 into
            // check. Appending the block's remaining sections and its [End] makes the check return
            // true.
            Assert.False(list.Replication_Log_check(ref check, new ErrorString()));
            Assert.Equal(5u, check);
            File.AppendAllText(Folder + "Replication.log", "rsync_log\r\n\r\nerror_log\r\n\r\n[End]/W:0\r\n");
            Assert.True(list.Replication_Log_check(ref check, new ErrorString()));
        }
    }
}
