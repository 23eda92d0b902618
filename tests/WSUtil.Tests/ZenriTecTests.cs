/*
 * Drives ZenriTec's Service through its private monitoring steps by reflection and checks the
 * notifications it queues, the fan setting it writes and the status it records. A test calls Start
 * first, which copies the install for a platform and registers the class. It then edits DeviceFile
 * entries, calls one private Do method and reads the errorInformation queue through Queued. Queued
 * also empties the queue, so each later step sees only its own notifications. The Install
 * collection keeps these tests from running in parallel with other tests that use the same install
 * copy.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Pipes;
using System.Linq;
using System.Reflection;
using System.Text;
using Devices;
using LorreRio;
using ValbetiaErrorStructLibrary;
using ValbetiaSettingFileLibrary;
using ValbetiaTranslationLibrary;
using Xunit;
using ZenriTec;
using BT_FAN_SPEED = ValbetiaTranslationLibrary.BT_FAN_SPEED;

namespace WSUtil.Tests
{
    /// <summary>
    /// ZenriTec's Service as StartupThread sets it up (ReadSettingFiles, InitializeNasInfo) over a fresh
    /// copy of install/, with IxmeRel's class registered in this process (TestInstall) and the device
    /// stand-ins behind it.
    /// </summary>
    [Collection("Install")]
    public class ZenriTecTests
    {
        /// <summary>
        /// MONO_REGISTRY_PATH is pointed at the copied install before Register runs, so the
        /// registry used is the copy's. ReadSettingFiles runs before InitializeNasInfo.
        /// </summary>
        private static Service Start(string platform)
        {
            TestInstall.Copy(platform);
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Path.Combine(TestInstall.Root, "registry"));
            TestInstall.Register();
            Service service = new Service();
            Call(service, "ReadSettingFiles");
            Call(service, "InitializeNasInfo");
            return service;
        }

        private static object Call(Service service, string name, params object[] args)
        {
            // This looks up a private instance method by name. A misspelt name gives a null
            // MethodInfo and a NullReferenceException, and an exception thrown inside the method
            // comes back wrapped in a TargetInvocationException.
            return typeof(Service).GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(service, args);
        }

        private static T Field<T>(Service service, string name)
        {
            // This uses the same lookup for private instance fields; the cast throws if T does not
            // match the field's type.
            return (T)typeof(Service).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(service);
        }

        private static void SetField(Service service, string name, object value)
        {
            typeof(Service).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(service, value);
        }

        /// <summary>The queued notifications, as RalneVia names them, a recovery with a leading '-'; then the queue is emptied.</summary>
        private static string Queued(Service service)
        {
            List<ValbetiaErrorStructDetail> queue = Field<List<ValbetiaErrorStructDetail>>(service, "errorInformation");
            // Each entry is formatted by its ToString, so the queue reads like "E16 HDD3,-E30
            // HDD4".
            string text = String.Join(",", queue.Select(e => (e.errorRecovery ? "-" : "") + e));
            queue.Clear();
            return text;
        }

        [Fact]
        public void FanSpeedFollowsTheBandsWithHysteresis()
        {
            // Start is not called here; the test sets the static MiconFanSpeed bands and
            // previousSettingFanSpeed itself.
            Service service = new Service();
            // The bands object is static and changed in place, so these values stay set for the
            // rest of the process.
            SettingMiconFanSpeed bands = (SettingMiconFanSpeed)typeof(Service).GetField("MiconFanSpeed", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
            bands.slow = 40; bands.fast = 45; bands.full = 50; bands.warn = 55; bands.danger = 60; bands.offs = 3;
            // Each call stores the previous speed first, because the same temperature can give
            // different speeds depending on where the fan came from.
            Func<BT_FAN_SPEED, int, BT_FAN_SPEED> speed = (previous, temp) =>
            {
                SetField(service, "previousSettingFanSpeed", previous);
                return (BT_FAN_SPEED)Call(service, "DetermineFanSpeedFromDriveTemperature", temp);
            };

            // A reading of 60 reaches danger, which gives FAST and raises E12 and I10. A reading
            // of 55 is still at warn, so it gives FAST, recovers E12 and leaves I10 raised.
            Assert.Equal(BT_FAN_SPEED.BT_FAN_SPEED_FAST, speed(BT_FAN_SPEED.BT_FAN_SPEED_STOP, 60));
            Assert.Equal("E12,I10", Queued(service));
            Assert.Equal(BT_FAN_SPEED.BT_FAN_SPEED_FAST, speed(BT_FAN_SPEED.BT_FAN_SPEED_STOP, 55));
            Assert.Equal("-E12,I10", Queued(service));
            // From FAST, 49 keeps FAST and 48 drops to HALF. From LOW, 49 rises to HALF.
            Assert.Equal(BT_FAN_SPEED.BT_FAN_SPEED_FAST, speed(BT_FAN_SPEED.BT_FAN_SPEED_FAST, 49));
            Assert.Equal(BT_FAN_SPEED.BT_FAN_SPEED_HALF, speed(BT_FAN_SPEED.BT_FAN_SPEED_FAST, 48));
            Assert.Equal(BT_FAN_SPEED.BT_FAN_SPEED_HALF, speed(BT_FAN_SPEED.BT_FAN_SPEED_LOW, 49));
            // At 44, below fast 45, HALF stays HALF and LOW stays LOW.
            Assert.Equal(BT_FAN_SPEED.BT_FAN_SPEED_HALF, speed(BT_FAN_SPEED.BT_FAN_SPEED_HALF, 44));
            Assert.Equal(BT_FAN_SPEED.BT_FAN_SPEED_LOW, speed(BT_FAN_SPEED.BT_FAN_SPEED_LOW, 44));
            // From LOW, 38 holds and 37 stops the fan. From STOP, 39 stays stopped because it is
            // still below slow 40.
            Assert.Equal(BT_FAN_SPEED.BT_FAN_SPEED_LOW, speed(BT_FAN_SPEED.BT_FAN_SPEED_LOW, 38));
            Assert.Equal(BT_FAN_SPEED.BT_FAN_SPEED_STOP, speed(BT_FAN_SPEED.BT_FAN_SPEED_LOW, 37));
            Assert.Equal(BT_FAN_SPEED.BT_FAN_SPEED_STOP, speed(BT_FAN_SPEED.BT_FAN_SPEED_STOP, 39));
            // This discards whatever the earlier steps queued, so the last check sees only its own
            // entries.
            Queued(service);
            // A reading of 50, equal to full, gives FAST and recovers the I10 raised at 60.
            Assert.Equal(BT_FAN_SPEED.BT_FAN_SPEED_FAST, speed(BT_FAN_SPEED.BT_FAN_SPEED_STOP, 50));
            Assert.Equal("-I10", Queued(service));
        }

        [Fact]
        public void DangerTemperatureSetsTheFanFullAndRaisesCoolingFailureUntilItFalls()
        {
            Service service = Start("Kiri");
            // The system temperature is taken from this drive reading, so pd2's 61 shows up in
            // nasInfo.
            new DeviceFile("raid.txt").Set("pd2.temperature", 61);
            Call(service, "DoCheckTemperature");
            Assert.Equal("E12,I10", Queued(service));
            Assert.Equal("FS_FULL", new DeviceFile("board.txt").Get("fanSpeed", ""));
            Assert.Equal(61, Field<NasInfo>(service, "nasInfo").TemperatureInfo.SystemTemperature);

            new DeviceFile("raid.txt").Set("pd2.temperature", 36);
            Call(service, "DoCheckTemperature");
            // At 36 both conditions recover and the board fan falls back to FS_LOWEST.
            Assert.Equal("-E12,-I10", Queued(service));
            Assert.Equal("FS_LOWEST", new DeviceFile("board.txt").Get("fanSpeed", ""));
        }

        [Fact]
        public void SlowFanFailsOnlyAfterFanSpeedRetryPassesAndAGoodReadingReArmsTheCount()
        {
            Service service = Start("Kiri");
            // With the second fan at 300, the first two checks queue only E10 recoveries while the
            // retry count runs down; the third check raises E10.
            new DeviceFile("board.txt").Set("FL_SYSTEM2", 300);
            Call(service, "DoCheckFanSpeed");
            Call(service, "DoCheckFanSpeed");
            Assert.Equal("-E10,-E10", Queued(service));
            Call(service, "DoCheckFanSpeed");
            Assert.Equal("E10", Queued(service));
            // FanInfoCollection[1] is the failing fan, while fan [0] is expected at Warn.
            Assert.Equal(SystemStatus.Error, Field<NasInfo>(service, "nasInfo").FanInfoCollection[1].FanStatus);
            Assert.Equal(SystemStatus.Warn, Field<NasInfo>(service, "nasInfo").FanInfoCollection[0].FanStatus);

            // A good reading recovers E10 and sets fanSpeedRetryCount back to 3.
            new DeviceFile("board.txt").Set("FL_SYSTEM2", 1200);
            Call(service, "DoCheckFanSpeed");
            Assert.Equal("-E10", Queued(service));
            Assert.Equal(3, Field<int>(service, "fanSpeedRetryCount"));
        }

        [Fact]
        public void PulledDiskIsNotFoundUnlessItsBayIsMarkedOff()
        {
            Service service = Start("Kiri");
            foreach (HddStatus bay in Field<HddStatus[]>(service, "hddStatus"))
            {
                bay.Connected = true;   // as after the first pass, which switches every bay's LED
                bay.PowerOn = true;
            }
            // With every bay marked connected and powered, unplugging bay 3 raises E16 for HDD3,
            // and the other bays queue recovery entries.
            new DeviceFile("board.txt").Set("hdd3.present", false);
            Call(service, "DoCheckHddConnection");
            string queued = Queued(service);
            // The commas on both sides make sure the raised E16 HDD3 is matched and not the tail
            // of a recovery entry.
            Assert.Contains(",E16 HDD3,", queued);
            Assert.Contains("-E16 HDD2,", queued);
            Assert.True(Field<HddStatus[]>(service, "hddStatus")[2].ConnectionError);

            // Marking bay 3 off turns its connection error into a recovery. The finally removes
            // the mark so later tests do not inherit it.
            HdOffFile.Create(3);
            try
            {
                Call(service, "DoCheckHddConnection");
                Assert.Contains("-E16 HDD3,", Queued(service));
                Assert.False(Field<HddStatus[]>(service, "hddStatus")[2].ConnectionError);
            }
            finally
            {
                HdOffFile.Delete(3);
            }
        }

        [Fact]
        public void FailedDriveOnTheRaidCardBecomesE30AfterTheRereads()
        {
            Service service = Start("Kiri");
            SetField(service, "miconHddStatusSleep", 10);
            // A failed pd5 and a degraded ld1 are set on the RAID card, and a 4096-byte sector is
            // set for hdd1 on the board.
            new DeviceFile("raid.txt").Set("pd5.state", "PDS_FAILED");
            new DeviceFile("raid.txt").Set("ld1.state", "PLS_DEGRADED");
            new DeviceFile("board.txt").Set("hdd1.sector", 4096);
            // A smartctl.exe is copied into the install's micon/bin, relative to the test
            // binaries, before the check runs.
            File.Copy(Path.Combine(TestInstall.Bin, "../../../../../stubs/Smartctl/smartctl.exe"), Path.Combine(TestInstall.Root, "ExampleVendor/WSUtil/micon/bin/smartctl.exe"));
            Call(service, "DoCheckHddStatus");
            string queued = Queued(service);
            Assert.Contains(",E30 HDD5,", queued);
            Assert.Contains("-E30 HDD4,", queued);
            // HDD5 must not get a recovery in the same pass. I12 for Array1 is checked only among
            // the raised entries.
            Assert.DoesNotContain("-E30 HDD5", queued);
            Assert.Contains("I12 Array1", queued.Split(',').Where(e => !e.StartsWith("-")));
            Assert.True(Field<HddStatus[]>(service, "hddStatus")[4].E30Occurred);
            // The board's hdd1.sector value appears as the first disk's sector size.
            Assert.Equal(4096u, Field<NasInfo>(service, "nasInfo").DiskInfoCollection[0].DiskSectorSize);
        }

        [Fact]
        public void SmartctlThatStallsIsKilledAfterItsTimeout()
        {
            Start("Kiri");
            string smartctl = Path.Combine(TestInstall.Root, "ExampleVendor/WSUtil/micon/bin/smartctl.exe");
            // smartctl is replaced by a shell script that sleeps 20 seconds. DoScan has to return
            // within 10 seconds, so the process must be ended at its timeout.
            File.WriteAllText(smartctl, "#!/bin/sh\nexec sleep 20\n");
            Process.Start("chmod", "+x " + smartctl).WaitForExit();
            Stopwatch watch = Stopwatch.StartNew();
            new SmartToolManager().DoScan(1);
            Assert.InRange(watch.ElapsedMilliseconds, 0, 10000);
        }

        [Fact]
        public void SoftwareRaidStatesAndErrorDisksAreReadFromDiskpart()
        {
            Start("Sugi");
            DeviceFile disks = new DeviceFile("disks.txt");
            // The two volumes are expected to read as SRS_DEGRADE and SRS_REBUILDING. disk2, with
            // status Errors and path 3, yields the error list {3}.
            disks.Set("volume0.status", "Failed Rd");
            disks.Set("volumes", 2);
            disks.Set("volume1.status", "Rebuild");
            disks.Set("disk2.status", "Errors");
            disks.Set("disk2.path", 3);
            // the script BufTranslation writes beside the others, where diskpart (under MONO_IOMAP) looks for it
            File.WriteAllText(Path.Combine(TestInstall.Root, "ExampleVendor", "WSUtil", "micon", "bin", "detaildisk2.txt"), "SELECT DISK 2\nDETAIL DISK\nEXIT\n");
            // The wrapper is disposed when the using block ends, after both scans.
            using (ValbetiaTranslationWrapper wrapper = new ValbetiaTranslationWrapper())
            {
                SoftRaidStatusChecker checker = new SoftRaidStatusChecker();
                Assert.Equal(new[] { SoftRaidStatus.SRS_DEGRADE, SoftRaidStatus.SRS_REBUILDING }, checker.DoScan(wrapper).Select(v => v.status).ToArray());
                Assert.Equal(new uint[] { 3 }, checker.DoScanError(wrapper));
            }
        }

        [Fact]
        public void DiskErrorEventMatchesIdSourceAndTheDriveNumberOfItsMessage()
        {
            Service service = Start("Kiri");
            // This sets a single rule: id 7 and source "disk", with the drive number read from the
            // message after \Device\Harddisk.
            SetField(service, "diskErrorEventLog", new List<DiskErrorEventLog> {
                new DiskErrorEventLog { EventID = 7, Source = "disk", ConvertLogicalDriveNumber = true, DriveNumberString = @"\Device\Harddisk" } });
            HddStatus bay2 = Field<HddStatus[]>(service, "hddStatus")[1];
            bay2.StatusError = true;   // already broken: only re-reported
            bay2.E30Occurred = true;
            // EventLogEntry is built through its non-public 14-parameter constructor; only the id,
            // the source and the message vary.
            Func<int, string, string, EntryWrittenEventArgs> entry = (id, source, message) => new EntryWrittenEventArgs((EventLogEntry)typeof(EventLogEntry)
                .GetConstructors(BindingFlags.Instance | BindingFlags.NonPublic).First(c => c.GetParameters().Length == 14)
                .Invoke(new object[] { "", (short)0, 1, id, source, message, "", ".", EventLogEntryType.Error, DateTime.Now, DateTime.Now, new byte[0], new string[0], (long)id }));

            // An entry with the wrong id (11) and one with the wrong source (Ntfs) must both be
            // ignored.
            Call(service, "EventLog_EventWrote", null, entry(11, "disk", @"The driver detected a controller error on \Device\Harddisk1\DR1."));
            Call(service, "EventLog_EventWrote", null, entry(7, "Ntfs", @"The device, \Device\Harddisk1\DR1, has a bad block."));
            Assert.Equal("", Queued(service));
            // The full 32-bit id and the capitalised "Disk" are still expected to match the rule.
            // Harddisk1 in the message is reported as HDD2, the bay set up above.
            Call(service, "EventLog_EventWrote", null, entry(unchecked((int)0xC0040007), "Disk", @"The device, \Device\Harddisk1\DR1, has a bad block."));
            Assert.Equal("E30 HDD2", Queued(service));
        }

        [Fact]
        public void DashboardCommandsAreReadOneAConnectionOnTheSameServer()
        {
            // One server stream serves both commands, so Receive must leave it ready to accept the
            // next connection.
            using (NamedPipeServerStream server = DashboardCommand.CreatePipeServerStream())
            {
                foreach (string command in new[] { "Start", "End" })
                {
                    // The wait starts before the client connects, so Connect finds a listening
                    // server within its 5000 ms. The client writes one line and closes before
                    // EndWaitForConnection and Receive run.
                    IAsyncResult wait = server.BeginWaitForConnection(null, null);
                    using (NamedPipeClientStream client = new NamedPipeClientStream(".", DashboardCommand.PipeName, PipeDirection.Out))
                    {
                        client.Connect(5000);
                        byte[] line = Encoding.UTF8.GetBytes(command + "\n");
                        client.Write(line, 0, line.Length);
                    }
                    server.EndWaitForConnection(wait);
                    Assert.Equal(command == "Start" ? DashboardCommandType.Start : DashboardCommandType.End, DashboardCommand.Receive(server));
                }
            }
        }
    }
}
