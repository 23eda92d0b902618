/*
 * Runs as a Windows service that polls NAS hardware through ValbetiaTranslationWrapper and Windows
 * queries (fans, drive and CPU temperature, power supply, disk presence, disk health and array
 * state), keeps the results in nasInfo and the per-bay hddStatus array, and sends error entries
 * through a named-pipe client. OnStart hands off to a startup thread that reads settings, clears
 * work files, sizes the info collections, seeds bay connection state, hooks file, network and
 * system-event-log watchers, runs one forced pass, opens the dashboard command pipe and then loops
 * DoRegularMonitoring. The loop and the event handlers share nasInfo and hddStatus and serialize
 * on the nasInfo lock, while forciblyMonitorLockObject guards the flag that makes the next pass a
 * forced one. Failed disks are marked with per-bay flags, marker files and a registry entry keyed
 * by model and signature, and may be powered off.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Pipes;
using System.Linq;
using System.Management;
using System.Net.NetworkInformation;
using System.ServiceProcess;
using System.Threading;
using System.Text.RegularExpressions;
using Microsoft.Win32;
using ValbetiaAppLogLibrary;
using ValbetiaErrorStructLibrary;
using LorreRio;
using ValbetiaSettingFileLibrary;
using ValbetiaTranslationLibrary;
using ValbetiaWinInfoLibrary;

namespace ZenriTec
{
    /// <summary>
    /// Every check writes into nasInfo or hddStatus and appends to errorInformation;
    /// DoRegularMonitoring clears that list at the start of each pass and ReportEIToController
    /// sends it at the end, so each pass re-reports the current state as errors or their recovery
    /// forms rather than only changes.
    /// </summary>
    public class Service : ServiceBase
    {
        /// <summary>
        /// Files directly in this folder are removed at startup by DeleteVarFolderFiles; the path
        /// is built from the ProgramFiles(x86) environment variable as seen by the service process.
        /// </summary>
        static readonly string VarFolderPath = Environment.GetEnvironmentVariable("ProgramFiles(x86)") + @"\ExampleVendor\WSUtil\micon\var\";
        static readonly string DisableCheckBrokenHddPath = Environment.GetEnvironmentVariable("ProgramFiles(x86)") + @"\ExampleVendor\WSUtil\micon\bin\DisableCheckBrokenHdd.txt";
        /// <summary>
        /// Checked once in the constructor, so creating or removing the file changes the log level
        /// only after a restart.
        /// </summary>
        static readonly string EnableZenriTecDebugLogPath = Environment.GetEnvironmentVariable("ProgramFiles(x86)") + @"\ExampleVendor\WSUtil\micon\bin\EnableZenriTecDebugLog.txt";
        /// <summary>
        /// Base path under which SetRegistoryBrokenHdd and GetRegistoryBrokenHdd build one subkey
        /// per disk, named productName_signature.
        /// </summary>
        const string REG_ENTORY_BROKENHDD = @"HKEY_LOCAL_MACHINE\SOFTWARE\BUFFALO\BUFSERVICE\BROKENHDD";

        /// <summary>
        /// Temperature thresholds (slow, fast, full, warn, danger) and the hysteresis margin offs
        /// read by DetermineFanSpeedFromDriveTemperature; the reference is captured by the static
        /// initializer.
        /// </summary>
        static readonly SettingMiconFanSpeed MiconFanSpeed = ValbetiaSettingFileMicon.items.fanspeed;

        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Cleared by OnStop; DoRegularMonitoringLoop tests it before each pass, so the loop ends
        /// only after its current pass and sleep.
        /// </summary>
        bool doMonitoring = true;
        
        /// <summary>
        /// Set and cleared by dashboard Start and End commands in ConnectionCallback; while false,
        /// DoRegularMonitoring still runs every check but sends nothing to the dashboard.
        /// </summary>
        bool dashboardIsRunning = false;

        /// <summary>
        /// Makes the next loop iteration call DoRegularMonitoring with force = true; set by a
        /// dashboard Start command and cleared by the loop right after that pass.
        /// </summary>
        bool forciblyMonitor = false;
        /// <summary>
        /// The loop holds this lock for the whole pass, so ConnectionCallback waits for a running
        /// pass to finish before it can set forciblyMonitor.
        /// </summary>
        object forciblyMonitorLockObject = new object();

        /// <summary>
        /// True only when PLATFORM_TYPE is exactly Kiri, which is also the default; selects
        /// RAID-card queries over SMART and soft-RAID scans in DoCheckHddStatus and turns off the
        /// system-drive lookup in CheckSystemDrive.
        /// </summary>
        bool hasRAIDCard = false;

        /// <summary>
        /// Defaults used until InitializeNasInfo replaces them from the hardware wrapper and the
        /// NIC list; those values then size hddStatus and the nasInfo collections.
        /// </summary>
        int maxHdd = 4;
        int numberOfFan = 1;
        int numberOfNetworkIF = 1;

        /// <summary>
        /// Copied from the micon settings in ReadSettingFiles; the main interval and the HDD
        /// recognition wait are converted from seconds to milliseconds there, while hddStatusSleep
        /// is passed to Thread.Sleep unchanged and so is read as milliseconds. EditSettingFile
        /// re-reads only miconEnableHddPowerOff.
        /// </summary>
        int miconMainInterval;
        int miconFanSpeedRetry;
        int miconHddRecognitionWaitSleep;
        int miconHddStatusRetry;
        int miconHddStatusSleep;
        bool miconEnableHddPowerOff;

        /// <summary>
        /// Read from the feature setting file with defaults true, true, 70, 700, true and Kiri; a
        /// value that fails to parse ends that block, leaving the later fields at their type
        /// defaults.
        /// </summary>
        bool featureSupportPsu;
        bool featureEnableCpuTempCheck;
        int featureCpuTempLimit;
        int featureFanSpeedLimit;
        bool featureAllowBlankBay;
        string featurePlatform;

        /// <summary>
        /// Countdown of consecutive low fan readings before a fan failure is raised; refilled from
        /// miconFanSpeedRetry at startup and on any good reading. fanSpeedError latches once the
        /// countdown runs out and stays set until a good reading.
        /// </summary>
        int fanSpeedRetryCount = 0;
        bool fanSpeedError = false;

        /// <summary>
        /// Gates only the registry lookup; RegistBrokenHdd still writes entries whenever a disk is
        /// judged broken.
        /// </summary>
        bool enableRecheckBrokenHdd = true;

        /// <summary>
        /// One entry per bay, index 0 for bay 1; holds state that must survive between passes
        /// (connected, powered, error flags, LD membership) and is what DoCheckHddConnection
        /// compares against to detect changes.
        /// </summary>
        HddStatus[] hddStatus;
        /// <summary>
        /// Rules from DiskErrorEventLogSettingFile that match system event log entries by ID and
        /// source; DoCheckDiskErrorEventLog uses them to pull a drive number out of the message
        /// text.
        /// </summary>
        List<DiskErrorEventLog> diskErrorEventLog = new List<DiskErrorEventLog>();
        NamedPipeServerStream dashboardPipe = null;
        FileSystemWatcher settingFileWatcher = null;

        /// <summary>
        /// Per-check timers: the loop wakes every miconMainInterval, but each check runs only when
        /// its own interval has elapsed, unless the pass is forced.
        /// </summary>
        MonitoringIntervals intervals = new MonitoringIntervals();
        NasInfo nasInfo = new NasInfo();
        /// <summary>
        /// Snapshot of the last nasInfo successfully sent to the dashboard; SetUpdatedIfChanged
        /// compares against it to flag only changed fields.
        /// </summary>
        NasInfo previousNasInfo = new NasInfo();
        /// <summary>
        /// Rebuilt on every monitoring pass: cleared at its start, filled by the checks with errors
        /// or their recovery forms, then sent by ReportEIToController.
        /// </summary>
        List<ValbetiaErrorStructDetail> errorInformation = new List<ValbetiaErrorStructDetail>();
        /// <summary>
        /// Last speed actually written to the fans; DetermineFanSpeedFromDriveTemperature uses it
        /// for hysteresis so a temperature near a threshold does not switch the fan step every
        /// pass.
        /// </summary>
        protected BT_FAN_SPEED previousSettingFanSpeed = BT_FAN_SPEED.BT_FAN_SPEED_STOP;

        /// <summary>
        /// Watches the local System log; entries arrive through EventLog_EventWrote on an event
        /// thread, not on the monitoring thread.
        /// </summary>
        EventLog systemEventLog = new EventLog();

        /// <summary>
        /// Both marker files are checked only here, so adding or removing them takes effect on the
        /// next service start; a failure while checking is logged and leaves the field defaults.
        /// </summary>
        public Service()
        {
            this.InitializeComponent();
            try
            {
                if(File.Exists(EnableZenriTecDebugLogPath)){
                    Logger.Instance.SetLogLevel(LogLevel.DEBUG);
                }
                if(File.Exists(DisableCheckBrokenHddPath)){
                    // The presence of this file alone turns off the registry lookup for broken
                    // disks in DoCheckHddStatus.
                    enableRecheckBrokenHdd = false;
                }
            }
            catch(Exception e)
            {
                Logger.ExceptionError(e);
            }
        }

        /// <summary>
        /// Returns at once: the whole startup sequence and the endless monitoring loop run on a new
        /// thread, so the service control manager sees the start complete while hardware queries
        /// are still in progress.
        /// </summary>
        protected override void OnStart(string[] args)
        {
            Logger.Notice("Service launch.");
            Thread startupThread = new Thread(new ThreadStart(StartupThread));
            startupThread.Start();
        }

        /// <summary>
        /// The order matters: settings must be loaded before anything reads intervals or feature
        /// flags; InitializeNasInfo sizes hddStatus and the collections every later step indexes;
        /// CheckHddConnectionOnStartup seeds hddStatus.Connected so disks already present are not
        /// treated as hot swaps; the forced pass fills nasInfo before a dashboard can connect; the
        /// loop does not return while doMonitoring is true.
        /// </summary>
        private void StartupThread()
        {
            // Settings - common
            ReadSettingFiles();

            // Workarea - common
            DeleteVarFolderFiles();
            // HdOff markers are cleared before CheckHddConnectionOnStartup recreates them for bays
            // that are empty now, so a marker left from the last run does not hide a disk that is
            // present.
            DeleteHdOffFiles();

            // Information
            InitializeNasInfo();
            CheckHddConnectionOnStartup();

            // Start monitoring
            StartMonitoringFiles();
            StartMonitoringNetwork();
            StartMonitoringEventLog();
            // One forced pass runs every check regardless of intervals and then resets all
            // intervals.
            DoRegularMonitoring(true);

            // Dashboard Command
            BootUpDashboardCommandServer();

            // Regular monitoring
            DoRegularMonitoringLoop();
        }

        /// <summary>
        /// Writes to the Application log under the source EventCreate, registering that source
        /// first if it does not exist; registering a source needs administrative rights, and any
        /// failure is logged rather than thrown.
        /// </summary>
        private void WriteInfoEventLog(int eventId, string description)
        {
            const string source = "EventCreate";
            try
            {
                if (!EventLog.SourceExists(source))
                {
                    EventLog.CreateEventSource(source, "Application");
                }
                EventLog.WriteEntry(source, description, EventLogEntryType.Information, eventId);
            }
            catch (Exception e)
            {
                Logger.ExceptionError(e);
            }
        }

        /// <summary>
        /// The three blocks fail independently: if Reload throws, values are still copied from
        /// whatever ValbetiaSettingFileMicon.items holds, and an error in the feature file or the
        /// disk-error rule file is logged without stopping the service start.
        /// </summary>
        private void ReadSettingFiles()
        {
            try
            {
                ValbetiaSettingFileMicon.Reload();
            }
            catch(Exception e)
            {
                Logger.ExceptionError(e);
            }
            {
                // Seconds to milliseconds: a setting of 30 gives a 30000 ms sleep between loop
                // passes.
                miconMainInterval = ValbetiaSettingFileMicon.items.interval.mainInterval * 1000;   // to ms
                miconFanSpeedRetry = ValbetiaSettingFileMicon.items.interval.fanSpeedRetry;
                miconHddRecognitionWaitSleep = ValbetiaSettingFileMicon.items.interval.hddRecognitionWaitSleep * 1000;   // to ms
                miconHddStatusRetry = ValbetiaSettingFileMicon.items.interval.hddStatusRetry;
                miconHddStatusSleep = ValbetiaSettingFileMicon.items.interval.hddStatusSleep;
                miconEnableHddPowerOff = ValbetiaSettingFileMicon.items.dashboard.enableHddPoweroffOnHddError;
                // Starts the fan-failure countdown full, so the first low readings are tolerated.
                fanSpeedRetryCount = miconFanSpeedRetry;
            }
            try
            {
                FeatureSettingFile file = new FeatureSettingFile();
                // bool.Parse accepts only true or false in any letter case; other text throws and
                // skips the remaining feature keys.
                featureSupportPsu = bool.Parse(file.getValue("SUPPORT_PSU", "true"));
                featureEnableCpuTempCheck = bool.Parse(file.getValue("ENABLE_CPUTEMP_CHECK", "true"));
                featureCpuTempLimit = int.Parse(file.getValue("CPUTEMP_LIMIT", "70"));
                featureFanSpeedLimit = int.Parse(file.getValue("FANSPEED_LIMIT", "700"));
                featureAllowBlankBay = bool.Parse(file.getValue("ALLOW_BLANK_BAY", "true"));
                featurePlatform = file.getValue("PLATFORM_TYPE", "Kiri");
                // Case-sensitive comparison: only the exact string Kiri enables the RAID-card
                // path; nothing here sets hasRAIDCard back to false.
                if(featurePlatform == "Kiri"){
                    hasRAIDCard = true;
                }
            }
            catch (Exception e)
            {
                Logger.ExceptionError(e);
            }
             try
            {
                DiskErrorEventLogSettingFile file = new DiskErrorEventLogSettingFile();
                file.getList(out diskErrorEventLog);
            }
            catch (Exception e)
            {
                Logger.ExceptionError(e);
            }
        }

        /// <summary>
        /// Deletes only files directly in the var folder, not subfolders; the first failing delete
        /// ends the loop, leaving later files in place, and is logged.
        /// </summary>
        private void DeleteVarFolderFiles()
        {
            try
            {
                string[] fileNames = Directory.GetFiles(VarFolderPath);
                foreach (string fileName in fileNames)
                {
                    File.Delete(fileName);
                }
            }
            catch (Exception e)
            {
                Logger.ExceptionError(e);
            }
        }

        // Delete the HD off file if the HDD is there
        private void DeleteHdOffFiles()
        {
            try
            {
                HdOffFile.DeleteAll();
            }
            catch (Exception e)
            {
                Logger.ExceptionError(e);
            }
        }

        /// <summary>
        /// Sizes every per-bay, per-fan and per-NIC collection once; later code indexes them by
        /// position and never resizes them, so counts that change while the service runs are not
        /// picked up. OS details come from the first Win32_OperatingSystem instance only.
        /// </summary>
        private void InitializeNasInfo()
        {
            try
            {
                using(ValbetiaTranslationWrapper wrapper = new ValbetiaTranslationWrapper())
                {
                    String modelName;
                    wrapper.GetModelName(out modelName);
                    this.nasInfo.SystemInfo.ProductName = modelName;

                    wrapper.GetNumberOfFan(out this.numberOfFan);

                    // The NIC count is taken once here; GetNetworkInfo later fills this many
                    // entries by position from a fresh NIC list.
                    this.numberOfNetworkIF = ValbetiaWinInfo.GetNicInfo().Count;

                    wrapper.GetMaxHdd(out this.maxHdd);
                    // hddStatus and DiskInfoCollection both get maxHdd entries, so index i refers
                    // to bay i + 1 in both.
                    hddStatus = new HddStatus[maxHdd];   // same as HDD max
                    for(int i=0; i<hddStatus.Length; i++)
                    {
                        hddStatus[i] = new HddStatus();
                    }
                    for (int i = 0; i < numberOfFan; i++)
                    {
                        nasInfo.FanInfoCollection.Add(new FanInfo());
                    }
                    for (int i = 0; i < numberOfNetworkIF; i++)
                    {
                        nasInfo.NetworkInfoCollection.Add(new NetworkInfo());
                    }
                    for (int i = 0; i < maxHdd; i++)
                    {
                        nasInfo.DiskInfoCollection.Add(new DiskInfo());
                    }

                    // The baseline copy is taken after every entry is added, so the first
                    // comparison in DoRegularMonitoring works on collections of the same size.
                    this.previousNasInfo = nasInfo.Clone();
                }
            }
            catch (Exception e)
            {
                Logger.ExceptionError(e);
            }
            try
            {
                nasInfo.SystemInfo.ComputerName = Environment.MachineName;
                nasInfo.SystemInfo.DomainName = Environment.UserDomainName;

                ManagementClass managementClass = new ManagementClass("Win32_OperatingSystem");
                ManagementObjectCollection managementObjectCollection = managementClass.GetInstances();
                foreach (ManagementObject managementObject in managementObjectCollection)
                {
                    string caption = managementObject["Caption"] as string;
                    // Missing WMI properties come back as null and are stored as empty strings.
                    nasInfo.SystemInfo.OsName = (caption != null) ? caption : "";

                    string version = managementObject["Version"] as string;
                    nasInfo.SystemInfo.OsVersion = (version != null) ? version : "";

                    string csdVersion = managementObject["CSDVersion"] as string;
                    nasInfo.SystemInfo.OsCSDVersion = (csdVersion != null) ? csdVersion : "";
                    // Only the first returned instance is used.
                    break;
                }
            }
            catch (Exception e)
            {
                Logger.ExceptionError(e);
            }
        }

        /// <summary>
        /// Records which bays hold a disk before monitoring starts; with featureAllowBlankBay, each
        /// empty bay gets an HdOff marker so DoCheckHddConnection does not report it as a missing
        /// disk. It returns early without seeding any bay if the query fails or reports fewer bays
        /// than maxHdd.
        /// </summary>
        private void CheckHddConnectionOnStartup()
        {
            try
            {
                using(ValbetiaTranslationWrapper wrapper = new ValbetiaTranslationWrapper())
                {
                    BT_HDD_INFORMATION[] hddInfo = { };
                    if (!wrapper.GetHddInformation(ref hddInfo))
                    {
                        Logger.Error("ValbetiaTranslationWrapper.GetHddInformation() failed.");
                        return;
                    }

                    if (this.maxHdd > hddInfo.Length)
                    {
                        Logger.Error("DoCheckHddConnection MaxHdd Error. (maxHdd > hddInfo.Length)");
                        return;
                    }

                    bool connected = false;
                    for (int i = 0; i < this.maxHdd; i++)
                    {
                        connected = (hddInfo[i].presence == BT_HDD_STATUS.BT_HDD_PLUGGED) ? true : false;
                        hddStatus[i].Connected = connected;
                        if (!connected)
                        {
                            if (featureAllowBlankBay)
                            {
                                // Marker files use 1-based bay numbers: index 0 creates the marker
                                // for bay 1.
                                HdOffFile.Create(i + 1);
                            }
                        }
                    }

                }
            }
            catch (Exception e)
            {
                Logger.ExceptionError(e);
            }
        }

        /// <summary>
        /// Calling it twice is harmless because an existing watcher is kept; only micon.xml in the
        /// etc folder is watched, for creation and for writes.
        /// </summary>
        private void StartMonitoringFiles()
        {
            try
            {
                if (settingFileWatcher != null)
                {
                    return;
                }
                settingFileWatcher = new FileSystemWatcher();
                settingFileWatcher.Path = Environment.GetEnvironmentVariable("ProgramFiles(x86)") + @"\ExampleVendor\WSUtil\micon\etc\";

                settingFileWatcher.Filter = "micon.xml";

                settingFileWatcher.NotifyFilter = NotifyFilters.FileName | NotifyFilters.LastWrite;
                settingFileWatcher.Created += new FileSystemEventHandler(EditSettingFile);
                settingFileWatcher.Changed += new FileSystemEventHandler(EditSettingFile);
                settingFileWatcher.EnableRaisingEvents = true;
            }
            catch (Exception e)
            {
                Logger.ExceptionError(e);
            }
        }

        /// <summary>
        /// Runs on a watcher thread without taking the nasInfo lock; only miconEnableHddPowerOff is
        /// refreshed, so interval and retry values copied in ReadSettingFiles keep their startup
        /// values. A single save can raise more than one event, each causing a reload.
        /// </summary>
        private void EditSettingFile(Object source, FileSystemEventArgs e)
        {
            try
            {
                ValbetiaSettingFileMicon.Reload();
                miconEnableHddPowerOff = ValbetiaSettingFileMicon.items.dashboard.enableHddPoweroffOnHddError;
            }
            catch (Exception ex)
            {
                Logger.ExceptionError(ex);
            }
        }


        /// <summary>
        /// Fills network info once, then keeps it current from the framework's address and
        /// availability change events; both handlers simply refetch everything.
        /// </summary>
        private void StartMonitoringNetwork()
        {
            try
            {
                GetNetworkInfo();
                NetworkChange.NetworkAvailabilityChanged += new NetworkAvailabilityChangedEventHandler(NetworkChange_NetworkAvailabilityChanged);
                NetworkChange.NetworkAddressChanged += new NetworkAddressChangedEventHandler(NetworkChange_NetworkAddressChanged);
            }
            catch (Exception e)
            {
                Logger.ExceptionError(e);
            }
        }

        private void NetworkChange_NetworkAddressChanged(object sender, EventArgs e)
        {
            GetNetworkInfo();
        }

        private void NetworkChange_NetworkAvailabilityChanged(object sender, NetworkAvailabilityEventArgs e)
        {
            GetNetworkInfo();
        }

        /// <summary>
        /// Copies NIC status, name, IPv4 address, mask and gateway into the fixed-size
        /// NetworkInfoCollection by position, under the nasInfo lock so a monitoring pass never
        /// sees a half-updated entry. If the fresh NIC list is shorter than the collection, the
        /// index throws and the error is logged.
        /// </summary>
        private void GetNetworkInfo()
        {
            try
            {
                List<WinNicInfo> nicInfo;
                int i;
                lock (this.nasInfo)
                {
                    nicInfo = ValbetiaWinInfo.GetNicInfo();
                    for (i = 0; i < this.nasInfo.NetworkInfoCollection.Count; i++)
                    {
                        // A link counts as up only for OperationalStatus.Up; any other state, such
                        // as Dormant or Testing, reads as not linked.
                        this.nasInfo.NetworkInfoCollection[i].NetworkLinked = nicInfo[i].operationalStatus == OperationalStatus.Up;
                        this.nasInfo.NetworkInfoCollection[i].ConnectionName = nicInfo[i].name;
                        this.nasInfo.NetworkInfoCollection[i].IpAddress = nicInfo[i].ipv4Address;
                        this.nasInfo.NetworkInfoCollection[i].SubnetAddress = nicInfo[i].ipv4Mask;
                        this.nasInfo.NetworkInfoCollection[i].DefaultGateway = nicInfo[i].gateway;
                    }
                }
            }
            catch (Exception e)
            {
                Logger.ExceptionError(e);
            }
        }

        /// <summary>
        /// MachineName "." selects the local computer; entries written to its System log from now
        /// on are passed to EventLog_EventWrote.
        /// </summary>
        private void StartMonitoringEventLog()
        {
            const string logName = "system";
            try
            {
                systemEventLog.MachineName = ".";
                systemEventLog.Log = logName;
                systemEventLog.EnableRaisingEvents = true;
                systemEventLog.EntryWritten += new EntryWrittenEventHandler(EventLog_EventWrote);
            }
            catch (Exception e)
            {
                Logger.ExceptionError(e);
            }
        }

        /// <summary>
        /// Takes the same nasInfo lock as DoRegularMonitoring, so a disk-error event is handled
        /// between passes, never in the middle of one; any exception from the handling is logged
        /// here.
        /// </summary>
        private void EventLog_EventWrote(object sender, EntryWrittenEventArgs e)
        {
            try
            {
                lock (this.nasInfo)
                {
                    DoCheckDiskErrorEventLog(e);
                }
            }
            catch (Exception ex)
            {
                Logger.ExceptionError(ex);
            }
        }

        // Main Monitoring Routine
        private void DoRegularMonitoring(bool force)
        {
            // Everything that reads or writes nasInfo, hddStatus and errorInformation during a
            // pass runs under this lock, shared with the network and event-log handlers.
            lock (nasInfo)
            {
                // Starting from an empty list means each pass reports only what this pass's checks
                // add.
                this.errorInformation.Clear();

                // And calculate time elapsed in Tick()
                if (!force)
                {
                    // A forced pass skips Tick, so the time since the previous pass is not added
                    // before ResetAll restarts every interval.
                    this.intervals.Tick();
                }

                // Do checks based on intervals
                if (force || this.intervals.FanSpeed.Elapsed())
                {
                    // The interval restarts before the check runs, so a check that fails still
                    // waits a full interval before its next try.
                    this.intervals.FanSpeed.Reset();
                    CheckFanSpeed();
                }
                if (force || this.intervals.Temperature.Elapsed())
                {
                    this.intervals.Temperature.Reset();
                    CheckTemperature();
                }
                if (force || this.intervals.HddConnection.Elapsed())
                {
                    this.intervals.HddConnection.Reset();
                    CheckHddConnection();
                }
                if (force || this.intervals.HddStatus.Elapsed())
                {
                    this.intervals.HddStatus.Reset();
                    CheckHddStatus();
                }
                // On models without a supported PSU the PSU interval is not consulted at all.
                if(featureSupportPsu){
                    if (force || this.intervals.Psu.Elapsed())
                    {
                        this.intervals.Psu.Reset();
                        CheckPsu();
                    }
                }
                // Runs after the HDD checks so each bay's status reflects the error flags set in
                // this pass.
                SetDiskInfoDiskStatus();
                // Sends this pass's errors and recoveries whether or not a dashboard is connected.
                ReportEIToController();

                // Dashboard
                if (dashboardIsRunning)
                {
                    // A forced pass (startup or a new dashboard Start) marks everything updated so
                    // the dashboard gets a full snapshot; otherwise only fields differing from
                    // previousNasInfo are flagged.
                    if (force)
                    {
                        nasInfo.SetAllUpdated();
                    }
                    else
                    {
                        nasInfo.SetUpdatedIfChanged(previousNasInfo);
                    }
                    if (nasInfo.IsUpdated)
                    {
                        // On success the flags are cleared and the baseline advances; on failure
                        // previousNasInfo stays the last snapshot that was sent, so the next pass
                        // compares against it again.
                        if (NasInfoUpdatedCommand.Send(nasInfo))
                        {
                            nasInfo.SetAllUnUpdated();
                            previousNasInfo = nasInfo.Clone();
                        }
                        else
                        {
                            Logger.Error("NasInfoUpdatedCommand.Send failed.");
                        }
                    }
                }
            }

            // Reset intervals
            if (force)
            {
                // Done after the lock is released; the forced pass ran every check, so every
                // interval restarts from zero.
                this.intervals.ResetAll();
            }
        }

        /// <summary>
        /// Wrapper that logs any exception so a failing sensor query does not stop the rest of the
        /// pass; CheckFanSpeed, CheckPsu and CheckHddConnection follow the same pattern.
        /// </summary>
        private void CheckTemperature()
        {
            try
            {
                DoCheckTemperature();
            }
            catch (Exception e)
            {
                Logger.ExceptionError(e);
            }
        }

        /// <summary>
        /// Reads the hottest drive and CPU temperatures, turns each into a fan speed, and writes
        /// the higher of the two to the fans only when both readings succeed; if either fails, the
        /// fans keep their current speed and previousSettingFanSpeed is unchanged. The CPU-based
        /// speed is considered only when featureEnableCpuTempCheck is set, but the CPU temperature
        /// and its status are recorded either way.
        /// </summary>
        private void DoCheckTemperature()
        {
            using (ValbetiaTranslationWrapper wrapper = new ValbetiaTranslationWrapper())
            {
                bool driveTempChecked = false;
                bool cpuTempChecked = false;
                BT_FAN_SPEED driveTempSetFanSpeed = BT_FAN_SPEED.BT_FAN_SPEED_STOP;
                BT_FAN_SPEED cpuTempSetFanSpeed = BT_FAN_SPEED.BT_FAN_SPEED_STOP;
                BT_FAN_SPEED setFanSpeed = BT_FAN_SPEED.BT_FAN_SPEED_STOP;

                int driveTemp = 0;
                driveTempChecked = GetMaxDriveTemperature(wrapper, out driveTemp);
                if (driveTempChecked)
                {
                    nasInfo.TemperatureInfo.SystemTemperature = driveTemp;
                    driveTempSetFanSpeed = DetermineFanSpeedFromDriveTemperature(driveTemp);
                }
                else
                {
                    // On failure the temperature value from the previous pass is kept; only the
                    // status changes to Unknown.
                    nasInfo.TemperatureInfo.SystemTemperatureStatus = SystemStatus.Unknown;
                }
                setFanSpeed = driveTempSetFanSpeed;

                int cpuTemp = 0;
                cpuTempChecked = GetMaxCpuTemperature(wrapper, out cpuTemp);
                if (cpuTempChecked)
                {
                    nasInfo.TemperatureInfo.CpuTemperature = cpuTemp;
                    cpuTempSetFanSpeed = DetermineFanSpeedFromCpuTemperature(cpuTemp);
                }
                else
                {
                    nasInfo.TemperatureInfo.CpuTemperatureStatus = SystemStatus.Unknown;
                }
                
                if(featureEnableCpuTempCheck)
                {
                    // Compares enum values by their numeric order, so a CPU-driven FAST wins over
                    // any drive-driven speed.
                    if(cpuTempSetFanSpeed > setFanSpeed)
                    {
                        setFanSpeed = cpuTempSetFanSpeed;
                    }
                }
                if (driveTempChecked)
                {
                    if (cpuTempChecked)
                    {
                        wrapper.SetFanSpeed(setFanSpeed);
                        this.previousSettingFanSpeed = setFanSpeed;
                    }
                }
            }
        }

        /// <summary>
        /// Tries once, then up to 5 more times with 100 ms between tries: at most 6 calls and about
        /// 500 ms of sleep before returning false. On success driveTemp holds the last successful
        /// reading.
        /// </summary>
        private bool GetMaxDriveTemperature(ValbetiaTranslationWrapper bt, out int driveTemp)
        {
            bool isSucceeded = false;
            int retryCount = 0;

            isSucceeded = bt.GetMaxDriveTemperature(out driveTemp);
            while (!isSucceeded)
            {
                Thread.Sleep(100);
                isSucceeded = bt.GetMaxDriveTemperature(out driveTemp);
                retryCount++;
                if (!isSucceeded && retryCount == 5)
                {
                    Logger.Error("ValbetiaTranslationWrapper.GetMaxDriveTemperature() failed 5times.");
                    return isSucceeded;
                }
            }
            return isSucceeded;
        }

        /// <summary>
        /// Maps a drive temperature to a fan speed and adds cooling and heat entries to
        /// errorInformation; the chain tests danger first, so it expects thresholds rising from
        /// slow to danger. At full and above the fan is FAST; at danger the cooling failure and
        /// too-hot info are raised with status Error, at warn the cooling failure is reported
        /// recovered, at full only the too-hot info is recovered. Below full the result also
        /// depends on previousSettingFanSpeed.
        /// </summary>
        private BT_FAN_SPEED DetermineFanSpeedFromDriveTemperature(int driveTemp)
        {
            BT_FAN_SPEED speed = BT_FAN_SPEED.BT_FAN_SPEED_STOP;

            if (driveTemp >= MiconFanSpeed.danger)
            {
                speed = BT_FAN_SPEED.BT_FAN_SPEED_FAST;
                errorInformation.Add(ValbetiaErrorStructDetail.CreateCoolingFailureError());
                errorInformation.Add(ValbetiaErrorStructDetail.CreateTooHotInfo());
                nasInfo.TemperatureInfo.SystemTemperatureStatus = SystemStatus.Error;
            }
            else if (driveTemp >= MiconFanSpeed.warn)
            {
                speed = BT_FAN_SPEED.BT_FAN_SPEED_FAST;
                errorInformation.Add(ValbetiaErrorStructDetail.CreateCoolingFailureError().CreateRecovery());
                errorInformation.Add(ValbetiaErrorStructDetail.CreateTooHotInfo());
                nasInfo.TemperatureInfo.SystemTemperatureStatus = SystemStatus.Warn;
            }
            else if (driveTemp >= MiconFanSpeed.full)
            {
                speed = BT_FAN_SPEED.BT_FAN_SPEED_FAST;
                errorInformation.Add(ValbetiaErrorStructDetail.CreateTooHotInfo().CreateRecovery());
                nasInfo.TemperatureInfo.SystemTemperatureStatus = SystemStatus.Warn;
            }
            else if (driveTemp >= MiconFanSpeed.fast)
            {
                // Hysteresis: a fan already above HALF stays FAST only while the temperature
                // exceeds fast + offs. With fast 45 and offs 3, 49 after a FAST setting keeps
                // FAST, while 47 drops to HALF.
                if ((previousSettingFanSpeed > BT_FAN_SPEED.BT_FAN_SPEED_HALF) &&
                     driveTemp > (MiconFanSpeed.fast + MiconFanSpeed.offs))
                {
                    speed = BT_FAN_SPEED.BT_FAN_SPEED_FAST;
                }
                else
                {
                    speed = BT_FAN_SPEED.BT_FAN_SPEED_HALF;
                }
            }
            else if (driveTemp >= MiconFanSpeed.slow)
            {
                // A fan already above LOW stays at HALF only above slow + offs: with slow 40 and
                // offs 3, 44 after HALF or FAST stays HALF, while 43 drops to LOW.
                if ((previousSettingFanSpeed > BT_FAN_SPEED.BT_FAN_SPEED_LOW) &&
                     driveTemp > (MiconFanSpeed.slow + MiconFanSpeed.offs))
                {
                    speed = BT_FAN_SPEED.BT_FAN_SPEED_HALF;
                }
                else
                {
                    speed = BT_FAN_SPEED.BT_FAN_SPEED_LOW;
                }
            }
            else
            {
                // Below slow, a running fan keeps LOW until the temperature falls to slow - offs
                // or lower: with slow 40 and offs 3, 38 keeps LOW and 37 stops the fan.
                if ((previousSettingFanSpeed > BT_FAN_SPEED.BT_FAN_SPEED_STOP) &&
                     driveTemp > (MiconFanSpeed.slow - MiconFanSpeed.offs))
                {
                    speed = BT_FAN_SPEED.BT_FAN_SPEED_LOW;
                }
                else
                {
                    speed = BT_FAN_SPEED.BT_FAN_SPEED_STOP;
                }
            }
            // For every result below FAST both cooling and too-hot entries are reported recovered
            // with status Warn. A FAST result from the fast-tier hysteresis adds no entries and
            // leaves SystemTemperatureStatus as it was.
            if(BT_FAN_SPEED.BT_FAN_SPEED_FAST > speed)
            {
                errorInformation.Add(ValbetiaErrorStructDetail.CreateCoolingFailureError().CreateRecovery());
                errorInformation.Add(ValbetiaErrorStructDetail.CreateTooHotInfo().CreateRecovery());
                nasInfo.TemperatureInfo.SystemTemperatureStatus = SystemStatus.Warn;
            }
            return speed;
        }

        /// <summary>
        /// Same retry scheme as GetMaxDriveTemperature: up to 6 calls, 100 ms apart.
        /// </summary>
        private bool GetMaxCpuTemperature(ValbetiaTranslationWrapper bt, out int cpuTemp)
        {
            bool isSucceeded = false;
            int retryCount = 0;

            isSucceeded = bt.GetMaxCpuTemperature(out cpuTemp);
            while (!isSucceeded)
            {
                Thread.Sleep(100);
                isSucceeded = bt.GetMaxCpuTemperature(out cpuTemp);
                retryCount++;
                if (!isSucceeded && retryCount == 5)
                {
                    Logger.Error("ValbetiaTranslationWrapper.GetCpuTemperature() failed 5times.");
                    return isSucceeded;
                }
            }
            return isSucceeded;
        }

        /// <summary>
        /// Above featureCpuTempLimit (default 70) the fan is asked for FAST and the status is
        /// Error; at exactly the limit, such as 70, the request is STOP, which leaves the
        /// drive-based speed to decide in DoCheckTemperature.
        /// </summary>
        private BT_FAN_SPEED DetermineFanSpeedFromCpuTemperature(int cpuTemp)
        {
            BT_FAN_SPEED speed = BT_FAN_SPEED.BT_FAN_SPEED_STOP;

            if (cpuTemp > featureCpuTempLimit)
            {
                speed = BT_FAN_SPEED.BT_FAN_SPEED_FAST;
                nasInfo.TemperatureInfo.CpuTemperatureStatus = SystemStatus.Error;
            }
            else
            {
                nasInfo.TemperatureInfo.CpuTemperatureStatus = SystemStatus.Warn;
            }
            return speed;
        }

        private void CheckFanSpeed()
        {
            try
            {
                DoCheckFanSpeed();
            }
            catch (Exception e)
            {
                Logger.ExceptionError(e);
            }
        }

        /// <summary>
        /// Takes the lowest sampled fan speed as the health signal. A low reading while the fans
        /// are not deliberately stopped consumes one step of fanSpeedRetryCount; when it reaches
        /// zero the failure latches in fanSpeedError until a good reading refills the count. With
        /// miconFanSpeedRetry 3, the first two low passes report recovery and the third raises the
        /// failure.
        /// </summary>
        private void DoCheckFanSpeed()
        {
            using (ValbetiaTranslationWrapper wrapper = new ValbetiaTranslationWrapper())
            {
                uint[] fanSpeed = { };
                bool isSucceeded = false;
                isSucceeded = GetFanSpeed(wrapper, out fanSpeed);
                if (!isSucceeded)
                {
                    return;
                }
                // Starts above any expected speed; when no fans are returned it stays 10000 and no
                // low-speed alarm is raised.
                uint minFanSpeed = 10000;
                for (int i = 0; i < fanSpeed.Length; i++)
                {
                    // Speeds are written by position, so the wrapper must return no more fans than
                    // FanInfoCollection holds.
                    nasInfo.FanInfoCollection[i].FanSpeed = (int)fanSpeed[i];
                    if (fanSpeed[i] < minFanSpeed)
                    {
                        minFanSpeed = fanSpeed[i];
                    }
                }

                bool isFanSetStop = false;
                // When the fans have been set to stop, a low speed is expected, so the failure
                // logic is skipped and the countdown refilled.
                wrapper.IsFanSetStop(ref isFanSetStop);
                if (!isFanSetStop && minFanSpeed < this.featureFanSpeedLimit)
                {
                    if ((fanSpeedError) || (!fanSpeedError && (--fanSpeedRetryCount <= 0)))
                    {
                        fanSpeedError = true;
                        errorInformation.Add(ValbetiaErrorStructDetail.CreateFanFailureError());
                        for (int i = 0; i < nasInfo.FanInfoCollection.Count; i++)
                        {
                            // Only fans below the limit get Error; the others show Warn. With
                            // limit 700 and speeds 650 and 900, fan 1 is Error and fan 2 Warn.
                            nasInfo.FanInfoCollection[i].FanStatus = (fanSpeed[i] < this.featureFanSpeedLimit) ? SystemStatus.Error : SystemStatus.Warn;
                        }
                    }
                    else
                    {
                        errorInformation.Add(ValbetiaErrorStructDetail.CreateFanFailureError().CreateRecovery());
                        foreach (FanInfo fanInfo in nasInfo.FanInfoCollection.Items)
                        {
                            fanInfo.FanStatus = SystemStatus.Warn;
                        }
                    }
                }
                else
                {
                    fanSpeedRetryCount = miconFanSpeedRetry;
                    fanSpeedError = false;
                    errorInformation.Add(ValbetiaErrorStructDetail.CreateFanFailureError().CreateRecovery());
                    foreach (FanInfo fanInfo in nasInfo.FanInfoCollection.Items)
                    {
                        fanInfo.FanStatus = SystemStatus.Warn;
                    }
                }
            }
        }

        /// <summary>
        /// Samples all fans twice, one second apart, and keeps the higher value of each, so a
        /// single low sample is not taken as a failure: [800, 650] then [780, 700] gives [800,
        /// 700]. Each sample gets the same 6-call retry; a sample that keeps failing marks every
        /// fan Unknown and returns false with an empty array.
        /// </summary>
        private bool GetFanSpeed(ValbetiaTranslationWrapper bt, out uint[] fanSpeed)
        {
            bool isSucceeded = false;
            int retryCount = 0;
            fanSpeed = new uint[0];
            
            uint[] fanSpeed1 = { };
            uint[] fanSpeed2 = { };

            isSucceeded = bt.GetFanSpeed(ref fanSpeed1);
            while (!isSucceeded)
            {
                Thread.Sleep(100);
                isSucceeded = bt.GetFanSpeed(ref fanSpeed1);
                retryCount++;
                if (!isSucceeded && retryCount == 5)
                {
                    foreach (FanInfo fanInfo in nasInfo.FanInfoCollection.Items)
                    {
                        fanInfo.FanStatus = SystemStatus.Unknown;
                    }
                    Logger.Error("ValbetiaTranslationWrapper.GetFanSpeed() failed 5times.");
                    return isSucceeded;
                }
            }
            Thread.Sleep(1000);
            isSucceeded = bt.GetFanSpeed(ref fanSpeed2);
            retryCount = 0;
            while (!isSucceeded)
            {
                Thread.Sleep(100);
                isSucceeded = bt.GetFanSpeed(ref fanSpeed2);
                retryCount++;
                if (!isSucceeded && retryCount == 5)
                {
                    foreach (FanInfo fanInfo in nasInfo.FanInfoCollection.Items)
                    {
                        fanInfo.FanStatus = SystemStatus.Unknown;
                    }
                    Logger.Error("ValbetiaTranslationWrapper.GetFanSpeed() failed 5times.");
                    return isSucceeded;
                }
            }

            // The result follows the length of the first sample; the second is read at the same
            // positions.
            fanSpeed = new uint[fanSpeed1.Length];
            for (int i = 0; i < fanSpeed1.Length; i++)
            {
                if(fanSpeed1[i] > fanSpeed2[i])
                {
                    fanSpeed[i] = fanSpeed1[i];
                }else{
                    fanSpeed[i] = fanSpeed2[i];
                }
            }

            return isSucceeded;
        }

        private void CheckPsu()
        {
            try
            {
                DoCheckPsu();
            }
            catch (Exception e)
            {
                Logger.ExceptionError(e);
            }
        }

        /// <summary>
        /// A broken PSU raises the failure with status Error; any other reported state reports
        /// recovery with Warn; a failed query only sets Unknown and adds no entry.
        /// </summary>
        private void DoCheckPsu()
        {
            using (ValbetiaTranslationWrapper wrapper = new ValbetiaTranslationWrapper())
            {
                BT_PSU_STATUS status = default(BT_PSU_STATUS);
                if (wrapper.GetPsuStatus(ref status))
                {
                    if (status == BT_PSU_STATUS.BT_PSU_STATUS_BROKEN)
                    {
                        errorInformation.Add(ValbetiaErrorStructDetail.CreatePsuFailureError());
                        nasInfo.PsuInfo.PsuStatus = SystemStatus.Error;
                    }
                    else
                    {
                        errorInformation.Add(ValbetiaErrorStructDetail.CreatePsuFailureError().CreateRecovery());
                        nasInfo.PsuInfo.PsuStatus = SystemStatus.Warn;
                    }
                }
                else
                {
                    nasInfo.PsuInfo.PsuStatus = SystemStatus.Unknown;
                }
            }
        }

        private void CheckHddConnection()
        {
            try
            {
                DoCheckHddConnection();
            }
            catch (Exception e)
            {
                Logger.ExceptionError(e);
            }
        }

        /// <summary>
        /// Compares each bay's current presence and power against hddStatus from the previous pass
        /// and reacts to changes: removal of a failed disk, power transitions, missing disks and
        /// hot insertion. hddStatus is updated at the end of each bay, so each transition is acted
        /// on once. hddInfo must hold at least maxHdd entries.
        /// </summary>
        private void DoCheckHddConnection()
        {
            Logger.Debug("DoCheckHddConnection");
            using(ValbetiaTranslationWrapper wrapper = new ValbetiaTranslationWrapper())
            {
                bool isSucceeded = false;
                BT_HDD_INFORMATION[] hddInfo = { };
                isSucceeded = wrapper.GetHddInformation(ref hddInfo);
                if (isSucceeded)
                {
                    bool connected = false;
                    bool power = false;
                    bool off = false;
                    for (int i = 0; i < this.maxHdd; i++)
                    {
                        connected = (hddInfo[i].presence == BT_HDD_STATUS.BT_HDD_PLUGGED) ? true : false;
                        nasInfo.DiskInfoCollection[i].DiskConnected = connected;
                        // A failed disk that has been pulled clears its error flags and reports
                        // recovery, so a replacement in the same bay starts without the old error.
                        if (!connected && hddStatus[i].StatusError)
                        {
                            hddStatus[i].StatusError = false;
                            hddStatus[i].E30Occurred = false;
                            hddStatus[i].E90Occurred = false;
                            errorInformation.Add(ValbetiaErrorStructDetail.CreateHddBrokenError(i + 1).CreateRecovery());
                            errorInformation.Add(ValbetiaErrorStructDetail.CreateHddSmartError(i + 1).CreateRecovery());
                        }
                        power = (hddInfo[i].power == BT_HDD_POWER.BT_HDD_POWER_ON) ? true : false;
                        nasInfo.DiskInfoCollection[i].DiskPowerOn = power;
                        // Power transitions drive the bay's error LED: off to on turns it off, on
                        // to off turns it on and blanks the disk name, capacity and sector size
                        // shown for the bay.
                        if (!hddStatus[i].PowerOn && power)
                        {
                            ValbetiaNamedPipeClient valbetiaNamedPipeClient = new ValbetiaNamedPipeClient();
                            valbetiaNamedPipeClient.HddErrorLedOnOff(i+1, false, "RALNEVIA");
                        }
                        else if (hddStatus[i].PowerOn && !power)
                        {
                            ValbetiaNamedPipeClient valbetiaNamedPipeClient = new ValbetiaNamedPipeClient();
                            valbetiaNamedPipeClient.HddErrorLedOnOff(i+1, true, "RALNEVIA");
                            nasInfo.DiskInfoCollection[i].DiskName = "";
                            nasInfo.DiskInfoCollection[i].DiskCapacityInGB = 0;
                            nasInfo.DiskInfoCollection[i].DiskSectorSize = 0;
                        }

                        // An HdOff marker suppresses the missing-disk error for an absent disk in
                        // that bay.
                        off = HdOffFile.Exists(i + 1);
                        if (!connected && !off)
                        {
                            errorInformation.Add(ValbetiaErrorStructDetail.CreateHddNotFoundError(i + 1));
                            hddStatus[i].ConnectionError = true;
                        }
                        else
                        {
                            errorInformation.Add(ValbetiaErrorStructDetail.CreateHddNotFoundError(i + 1).CreateRecovery());
                            hddStatus[i].ConnectionError = false;
                        }
                        // Actions in this block are executed only once 
                        if (!hddStatus[i].Connected)
                        {                          
                            // Hot swap: the bay was empty last pass and now holds a disk. Power is
                            // switched on, the HdOff marker removed so DoCheckHddStatus examines
                            // the bay again, MakeUnconfiguredGood is started in the background,
                            // and Windows rescans disks.
                            if (connected)
                            {
                                // The logged number is the 0-based index, one less than the bay
                                // number used elsewhere.
                                Logger.Notice("HDD" + i.ToString() + " was detected (HOT SWAP!)");
                               
                                // Power on
                                if (!wrapper.SetHddPower((BT_HDD_LOCATION)(i + 1), true))
                                {
                                    Logger.Error("ValbetiaTranslationWrapper.SetHddPower() failed.");
                                }

                                // Delete HdOff file
                                if (off)
                                {
                                    HdOffFile.Delete(i + 1);
                                }
                                // Make UG 
                                Action<BT_HDD_LOCATION> makeUGAction = MakeUnconfiguredGood;
                                // BeginInvoke queues the call on the thread pool, so its
                                // recognition wait neither holds the nasInfo lock nor delays this
                                // pass.
                                makeUGAction.BeginInvoke((BT_HDD_LOCATION)(i + 1), null, null);

                                // Rescan disk
                                if (!wrapper.RescanDisk())
                                {
                                    Logger.Error("ValbetiaTranslationWrapper.RescanDisk() failed.");
                                }
                            }
                        }
                        hddStatus[i].Connected = connected;
                        hddStatus[i].PowerOn = power;
                    }
                }
                else
                {
                    Logger.Error("ValbetiaTranslationWrapper.GetHddInformation() failed.");
                }
            }
        }

        /// <summary>
        /// This runs unobserved on the thread pool with no EndInvoke. Every exception is logged and
        /// caught here, so none can escape.
        /// </summary>
        private void MakeUnconfiguredGood(BT_HDD_LOCATION loc)
        {
            try
            {
                // The wait was converted from seconds to milliseconds in ReadSettingFiles.
                Thread.Sleep(miconHddRecognitionWaitSleep);
                using (ValbetiaTranslationWrapper wrapper = new ValbetiaTranslationWrapper())
                {
                    // Make UG 
                    wrapper.changePdUnconfiguredGood(loc);
                }
            }
            catch (Exception e)
            {
                Logger.ExceptionError(e);
            }
        }

        /// <summary>
        /// A ManagementException with status ShuttingDown is dropped without logging; WMI reports
        /// this while it is shutting down.
        /// </summary>
        private void CheckHddStatus()
        {
            try
            {
                DoCheckHddStatus();
            }
            catch (ManagementException e)
            {
                if (e.ErrorCode != ManagementStatus.ShuttingDown)
                {
                    Logger.ExceptionError(e);
                }
            }
            catch (Exception e)
            {
                Logger.ExceptionError(e);
            }
        }

        /// <summary>
        /// Builds per-bay physical-disk info and per-array logical-disk info, from the RAID card
        /// when hasRAIDCard is set or otherwise from WMI SMART data and a software-RAID scan, then
        /// walks each bay to raise or clear broken-disk errors, powers off failed disks when
        /// allowed, and finally reports array states. A failed RAID-card query ends the whole check
        /// for this pass.
        /// </summary>
        private void DoCheckHddStatus()
        {
            Logger.Debug("DoCheckHddStatus");
            using(ValbetiaTranslationWrapper wrapper = new ValbetiaTranslationWrapper())
            {
                SmartToolManager smartTool = new SmartToolManager();

                // Refreshes the SystemDrive flags first, because they decide below whether a
                // failed disk may be powered off.
                CheckSystemDrive();

                BT_MCI_PD_INFORMATION[] pdInfo = { };
                if(hasRAIDCard){
                    if (!wrapper.GetPDInformation(out pdInfo))
                    {
                        Logger.Error("ValbetiaTranslationWrapper.GetPDInformation() failed.");
                        return;
                    }
                }else{
                    // Tracks which bays got a SMART entry, used only for the notice logged after
                    // the loop.
                    bool[] smartInfoFound = new bool[this.maxHdd];
                    for (int i = 0; i < this.maxHdd; i++)
                    {
                        smartInfoFound[i] = false;
                    }
                    List<WinSmartInfo> pdInfoWin = ValbetiaWinInfo.GetSmartInfo();
                    int pdInfoWinCount = pdInfoWin.Count;
                    // When WMI lists fewer disks than bays, count the bays that should be visible
                    // (powered, connected, no errors); if even those exceed the list, rescan up to
                    // miconHddStatusRetry times. With 4 bays, 3 healthy disks and 2 SMART entries,
                    // it rescans until 3 or more appear or the retries run out.
                    if (pdInfoWinCount < this.maxHdd)
                    {
                        int retryCondition = 0;
                        for(int i = 0; i < hddStatus.Length; i++)
                        {
                            if (hddStatus[i].PowerOn && hddStatus[i].Connected
                                && !hddStatus[i].StatusError && !hddStatus[i].ConnectionError)
                            {
                                retryCondition++;
                            }
                        }
                        if (retryCondition > pdInfoWinCount)
                        {
                            for (int retryCount = 0; retryCount < miconHddStatusRetry; retryCount++)
                            {
                                if (!wrapper.RescanDisk())
                                {
                                    Logger.Error("ValbetiaTranslationWrapper.RescanDisk() failed.");
                                }
                                Thread.Sleep(miconHddStatusSleep);
                                pdInfoWin = ValbetiaWinInfo.GetSmartInfo();
                                pdInfoWinCount = pdInfoWin.Count;
                                if (pdInfoWinCount >= retryCondition)
                                {
                                    break;
                                }
                            }
                        }
                    }
                    if (pdInfoWinCount > 0)
                    {
                        // Every bay starts as an empty unconfigured-good entry outside any logical
                        // drive, so bays without SMART data still have a pdInfo entry; on this
                        // path CheckPD therefore never reports LD membership and the E30 recheck
                        // below does not run.
                        pdInfo = new BT_MCI_PD_INFORMATION[this.maxHdd];
                        for (int i = 0; i < this.maxHdd; i++)
                        {
                            pdInfo[i].wwn = "";
                            pdInfo[i].temperature = 0;
                            pdInfo[i].mediaErrorCount = 0;
                            pdInfo[i].otherErrorCount = 0;
                            pdInfo[i].state = BT_MCI_PD_STATE.BT_MCI_PD_STATE_UNCONFIGURED_GOOD;
                            pdInfo[i].isLogicalDrive = false;
                            pdInfo[i].logicalDriveDiskGroup = 0;
                            pdInfo[i].productName = "";
                            pdInfo[i].rawSize = 0;
                        }
                        for (int i = 0; i < pdInfoWinCount; i++)
                        {
                            WinSmartInfo wsi = pdInfoWin[i];
                            // SCSIBus serves as the 0-based bay index; entries at or beyond maxHdd
                            // are ignored.
                            int logNo = wsi.SCSIBus;
                            if (this.maxHdd > logNo)
                            {
                                if ((wsi.Model == "")&&(wsi.Signature == ""))
                                {
                                    // The logged number is the position in the SMART list, not the
                                    // bay.
                                    Logger.Notice("HDD" + i.ToString() + " SMART information could not be obtained (model empty)");
                                }
                                // A powered-off disk keeps the default entry, but is still counted
                                // as seen in smartInfoFound.
                                if (nasInfo.DiskInfoCollection[logNo].DiskPowerOn)
                                {
                                    pdInfo[logNo].productName = wsi.Model;
                                    pdInfo[logNo].rawSize = wsi.Size;
                                    pdInfo[logNo].wwn = wsi.Signature;
                                    pdInfo[logNo].state = BT_MCI_PD_STATE.BT_MCI_PD_STATE_ONLINE;
                                }
                                else
                                {
                                    Logger.Debug("HDD" + i.ToString() + " DiskPowerOn = false (SMART info does not copy to the PD info");
                                }
                                smartInfoFound[logNo] = true;
                            }
                        }
                    }
                    for (int i = 0; i < maxHdd; i++)
                    {
                        if (!smartInfoFound[i])
                        {
                            Logger.Notice("HDD" + i.ToString() + " SMART information could not be obtained");
                        }
                    }
                }

                // ldInfoRebuild is filled only on the software-RAID path; the RAID-card path
                // derives rebuilding from hddStatus instead.
                BT_MCI_LD_INFORMATION[] ldInfo = { };
                bool[] ldInfoRebuild = { };
                List<uint> errorSectorDrives = new List<uint>();
                if(hasRAIDCard){
                    if (!wrapper.GetLDInformation(out ldInfo))
                    {
                        Logger.Error("ValbetiaTranslationWrapper.GetLDInformation() failed.");
                        return;
                    }
                }else{
                    List<SoftRaidStatusInfomation> ldInfoSoft;
                    SoftRaidStatusChecker softStatus = new SoftRaidStatusChecker();
                    // Soft-RAID states map onto the card's states: DEGRADE becomes DEGRADED and
                    // anything else OPTIMAL, while REBUILDING is kept apart in ldInfoRebuild.
                    ldInfoSoft = softStatus.DoScan(wrapper);
                    int count = ldInfoSoft.Count;
                    if(count != 0) {
                        ldInfo = new BT_MCI_LD_INFORMATION[count];
                        ldInfoRebuild = new bool[count];
                        for(int ld = 0; ld < count; ld++){
                            ldInfo[ld].initialize = false;
                            ldInfo[ld].checkConsistency = false;
                            ldInfo[ld].migration = false;
                            if(ldInfoSoft[ld].status == SoftRaidStatus.SRS_DEGRADE){
                                ldInfo[ld].state = BT_MCI_LD_STATE.BT_MCI_LD_STATE_DEGRADED;
                            }else{
                                ldInfo[ld].state = BT_MCI_LD_STATE.BT_MCI_LD_STATE_OPTIMAL;
                            }
                            if(ldInfoSoft[ld].status == SoftRaidStatus.SRS_REBUILDING){
                                ldInfoRebuild[ld] = true;
                            }else{
                                ldInfoRebuild[ld] = false;
                            }
                        }
                    }
                    // 0-based bay indexes the soft-RAID error scan reports, handled in the SMART
                    // 400 block below; the list stays empty on the RAID-card path.
                    errorSectorDrives = softStatus.DoScanError(wrapper);
                }

                {
                    // Must run before the bay loop, which reads smartTool.driveData[i].sectorSize.
                    smartTool.DoScan((uint)maxHdd);
                }
                bool E30AlreadyExists = false, E30 = false;
                bool ErrHdIsRebuild = false;
                bool errHdLDIsAssigned = false;
                bool badSectors = false;
                int errHdLDNumber = 0;
                // An empty pdInfo, as when the software path finds no SMART entries at all, skips
                // the whole per-bay evaluation for this pass.
                if (pdInfo.Length > 0)
                {
                    for (int i = 0; i < maxHdd; i++)
                    {
                        Logger.Debug("HDD = " + i.ToString());
                        bool isHdOff = HdOffFile.Exists(i + 1);
                        // Bays with an HdOff marker or a connection error are skipped entirely, so
                        // their disk info and error flags stay as earlier steps left them.
                        if (isHdOff)
                        {
                            Logger.Notice("HDD" + i.ToString()+" isHdOff = true");
                            continue;
                        }
                        else if (hddStatus[i].ConnectionError)
                        {
                             Logger.Notice("HDD" + i.ToString()+" ConnectionError = true");
                            continue;
                        }
                        else
                        {
                            nasInfo.DiskInfoCollection[i].DiskName = pdInfo[i].productName;
                            nasInfo.DiskInfoCollection[i].DiskCapacityInGB = pdInfo[i].rawSize;
                            nasInfo.DiskInfoCollection[i].DiskSectorSize = smartTool.driveData[i].sectorSize;

                            // An hdfail marker for the bay is treated below like a broken-disk
                            // report.
                            E30AlreadyExists = HdFailFile.Exists(i + 1);

                            CheckPD(
                                i,
                                pdInfo[i],
                                out errHdLDIsAssigned,
                                out E30,
                                out ErrHdIsRebuild,
                                out errHdLDNumber
                                );
                            // The LD number and rebuild flag are stored per bay because the array
                            // loop at the end looks them up by LD number.
                            hddStatus[i].Rebuiding = ErrHdIsRebuild;
                            hddStatus[i].LdNumber = errHdLDNumber;
                            hddStatus[i].ProductName = pdInfo[i].productName;
                            hddStatus[i].Signature = pdInfo[i].wwn;
                            bool isBrokenHdd = false;
                            // The registry entry is keyed by model and signature, so a disk
                            // recorded as broken is flagged in whichever bay it sits.
                            if (enableRecheckBrokenHdd) {
                                isBrokenHdd = QueryBrokenHdd(hddStatus[i].ProductName, hddStatus[i].Signature);
                            }

                            bool systemDrive = nasInfo.DiskInfoCollection[i].SystemDrive;
                            // A failed disk is powered off only when the setting allows it and the
                            // disk does not hold the system drive; otherwise the error is still
                            // raised but the disk stays on.
                            bool powerOff = miconEnableHddPowerOff && (!systemDrive);

                            Logger.Debug("HDD:" + i.ToString() + " Err = " + hddStatus[i].StatusError.ToString());
                            Logger.Debug("HDD:" + i.ToString() + " E30 = " + hddStatus[i].E30Occurred.ToString());
                            Logger.Debug("HDD:" + i.ToString() + " E90 = " + hddStatus[i].E90Occurred.ToString());
                            Logger.Debug("HDD:" + i.ToString() + " Name = " + hddStatus[i].ProductName);
                            Logger.Debug("HDD:" + i.ToString() + " Sign = " + hddStatus[i].Signature);

                            // Because errorInformation is rebuilt every pass, existing E30/E90
                            // errors must be added again each pass to stay reported.
                            if (hddStatus[i].StatusError)
                            {
                                Logger.Debug("E30/E90 check");
                                if (hddStatus[i].E30Occurred)
                                {
                                    errorInformation.Add(ValbetiaErrorStructDetail.CreateHddBrokenError(i + 1));
                                }
                                if (hddStatus[i].E90Occurred)
                                {
                                    errorInformation.Add(ValbetiaErrorStructDetail.CreateHddSmartError(i + 1));
                                }

                            }

                            // E30
                            if (E30AlreadyExists && !hddStatus[i].StatusError)
                            {
                                // Runs once per failure: StatusError is set here, so later passes
                                // skip this block while the flag holds. When power-off is allowed
                                // the hdfail marker is swapped for an HdOff marker, which also
                                // makes later passes skip the bay; when it is not allowed, the
                                // hdfail marker stays.
                                Logger.Notice("*** HDD" + i.ToString() + " has 'hdfail#' file ***");
                                errorInformation.Add(ValbetiaErrorStructDetail.CreateHddBrokenError(i + 1));
                                hddStatus[i].StatusError = true;
                                hddStatus[i].E30Occurred = true;

                                // Change HDD power state to off
                                Logger.Notice("Power off the HDD" + i.ToString());
                                if (!powerOff)
                                {
                                    Logger.Notice("Cannot power off the drive(HDD" + i.ToString() + ")");
                                }
                                else
                                {
                                    if (!wrapper.SetHddPower((BT_HDD_LOCATION)(i + 1), false))
                                    {
                                        Logger.Error("ValbetiaTranslationWrapper.SetHddPower() failed.");
                                    }
                                    HdOffFile.Create(i + 1);
                                    if (HdFailFile.Exists(i + 1))
                                    {
                                        HdFailFile.Delete(i + 1);
                                    }
                                    if (!wrapper.RescanDisk())
                                    {
                                        Logger.Error("ValbetiaTranslationWrapper.RescanDisk() failed.");
                                    }
                                }
                            }
                            // broken Hdd check(For other HDD replace)
                            if (isBrokenHdd && !hddStatus[i].StatusError)
                            {
                                // Same handling as the hdfail case, but triggered by a registry
                                // entry written by RegistBrokenHdd on an earlier failure.
                                Logger.Notice("*** HDD" + i.ToString() + " is broken (recorded in the registry) ***");
                                errorInformation.Add(ValbetiaErrorStructDetail.CreateHddBrokenError(i + 1));
                                hddStatus[i].StatusError = true;
                                hddStatus[i].E30Occurred = true;

                                // Change HDD power state to off
                                Logger.Notice("Power off the HDD" + i.ToString());
                                if (!powerOff)
                                {
                                    Logger.Notice("Cannot power off the drive(HDD" + i.ToString() + ")");
                                }
                                else
                                {
                                    if (!wrapper.SetHddPower((BT_HDD_LOCATION)(i + 1), false))
                                    {
                                        Logger.Error("ValbetiaTranslationWrapper.SetHddPower() failed.");
                                    }
                                    HdOffFile.Create(i + 1);
                                    if (HdFailFile.Exists(i + 1))
                                    {
                                        HdFailFile.Delete(i + 1);
                                    }
                                    if (!wrapper.RescanDisk())
                                    {
                                        Logger.Error("ValbetiaTranslationWrapper.RescanDisk() failed.");
                                    }
                                }
                            }
                            // E30
                            if (errHdLDIsAssigned)
                            {
                                // A physical disk in an array that reads FAILED or OFFLINE is
                                // confirmed before being declared broken: after one wait of
                                // miconHddStatusSleep, the card is queried up to
                                // miconHddStatusRetry times with no further waits. Each failed
                                // reading counts down; at zero the disk is recorded in the
                                // registry, flagged and powered off if allowed. Any healthy
                                // reading reports recovery and stops. With a retry of 3, three
                                // failed readings in a row are needed.
                                if (E30 && !hddStatus[i].E30Occurred)
                                { // Notified by WMI monitoring
                                    Logger.Debug("E30 check");
                                    Thread.Sleep(miconHddStatusSleep);
                                    int retryCount = miconHddStatusRetry;
                                    BT_MCI_PD_INFORMATION[] recheckPdInfo;
                                    while (retryCount > 0)
                                    {
                                        if (!wrapper.GetPDInformation(out recheckPdInfo))
                                        {
                                            Logger.Error("ValbetiaTranslationWrapper.GetPDInformation() failed.");
                                            // A failed query here ends the whole check for this
                                            // pass, skipping the remaining bays and the array
                                            // report.
                                            return;
                                        }
                                        CheckPD(
                                            i,
                                            recheckPdInfo[i],
                                            out errHdLDIsAssigned,
                                            out E30,
                                            out ErrHdIsRebuild,
                                            out errHdLDNumber
                                            );

                                        if (errHdLDIsAssigned && E30 != false)
                                        {
                                            if (--retryCount == 0)
                                            {
                                                Logger.Notice("E30 error occurred!");
                                                RegistBrokenHdd(hddStatus[i].ProductName,hddStatus[i].Signature);
                                                errorInformation.Add(ValbetiaErrorStructDetail.CreateHddBrokenError(i + 1));
                                                hddStatus[i].StatusError = true;
                                                hddStatus[i].E30Occurred = true;

                                                // Power off
                                                Logger.Notice("Power off the HDD" + i.ToString());
                                                if (!powerOff)
                                                {
                                                    Logger.Notice("Cannot power off the drive(HDD" + i.ToString() + ")");
                                                }
                                                else
                                                {
                                                    if (!wrapper.SetHddPower((BT_HDD_LOCATION)(i + 1), false))
                                                    {
                                                        Logger.Error("ValbetiaTranslationWrapper.SetHddPower() failed.");
                                                    }
                                                    HdOffFile.Create(i + 1);
                                                    if (!wrapper.RescanDisk())
                                                    {
                                                        Logger.Error("ValbetiaTranslationWrapper.RescanDisk() failed.");
                                                    }
                                                }
                                            }
                                        }
                                        else
                                        {
                                            errorInformation.Add(ValbetiaErrorStructDetail.CreateHddBrokenError(i + 1).CreateRecovery());
                                            Logger.Debug("E30 recovered");
                                            break;
                                        }
                                    }
                                }
                            }
                            // Any bay without an E30 flag reports the broken-disk error as
                            // recovered on each pass.
                            if (!hddStatus[i].E30Occurred)
                            {
                                errorInformation.Add(ValbetiaErrorStructDetail.CreateHddBrokenError(i + 1).CreateRecovery());
                                Logger.Debug("E30 recovered");
                            }

                            // I11
                            if (badSectors)
                            {
                                errorInformation.Add(ValbetiaErrorStructDetail.CreateHddBadSectorsInfo(i + 1));
                                Logger.Notice("I11 occurred!");
                            }
                            else
                            {
                                errorInformation.Add(ValbetiaErrorStructDetail.CreateHddBadSectorsInfo(i + 1).CreateRecovery());
                                Logger.Debug("I11 recovered");
                            }
                        }

                    }
                }

                // SMART 400
                foreach (uint hddIndex in errorSectorDrives)
                {
                    // Handles bays the soft-RAID error scan flagged; a bay already flagged E30 or
                    // not connected is skipped, so each failure is acted on once. The LED is
                    // turned on whether or not the disk could be powered off.
                    if (!hddStatus[hddIndex].E30Occurred && hddStatus[hddIndex].Connected)
                    {
                        Logger.Notice("*** HDD" +hddIndex.ToString()+ " is broken (diskpart) ***");
                        errorInformation.Add(ValbetiaErrorStructDetail.CreateHddBrokenError((int)(hddIndex + 1)));
                        hddStatus[hddIndex].StatusError = true;
                        hddStatus[hddIndex].E30Occurred = true;

                        // Change HDD power state to off
                        Logger.Notice("Power off the HDD" + hddIndex.ToString());
                        bool systemDrive = nasInfo.DiskInfoCollection[(int)hddIndex].SystemDrive;
                        bool powerOff = miconEnableHddPowerOff && (!systemDrive);
                        if (!powerOff)
                        {
                            Logger.Notice("Cannot power off the drive(HDD" + hddIndex.ToString() + ")");
                        }
                        else
                        {
                            if (!wrapper.SetHddPower((BT_HDD_LOCATION)(hddIndex + 1), false))
                            {
                                Logger.Error("ValbetiaTranslationWrapper.SetHddPower() failed.");
                            }
                            HdOffFile.Create(((int)hddIndex + 1));
                            if (HdFailFile.Exists(((int)hddIndex + 1)))
                            {
                                HdFailFile.Delete(((int)hddIndex + 1));
                            }
                            nasInfo.DiskInfoCollection[(int)hddIndex].DiskName = "";
                            nasInfo.DiskInfoCollection[(int)hddIndex].DiskCapacityInGB = 0;
                            nasInfo.DiskInfoCollection[(int)hddIndex].DiskSectorSize = 0;
                            // Records the power-off directly so the stored state matches before
                            // the next DoCheckHddConnection pass.
                            hddStatus[(int)hddIndex].PowerOn = false;

                            if (!wrapper.RescanDisk())
                            {
                                Logger.Error("ValbetiaTranslationWrapper.RescanDisk() failed.");
                            }
                        }
                        ValbetiaNamedPipeClient valbetiaNamedPipeClient = new ValbetiaNamedPipeClient();
                        valbetiaNamedPipeClient.HddErrorLedOnOff((int)hddIndex+1, true, "RALNEVIA");
                    }
                }

                bool ArrayDegraded = false;
                bool ErrArrayIsBeingChecked = false;
                bool ErrLDIsMigrating = false;
                bool isRebuilding = false;
                if (ldInfo.Length > 0)
                {
                    // Evaluates each logical drive and reports degraded, checking, rebuilding and
                    // migrating states with 1-based array numbers, adding either the entry or its
                    // recovery on every pass.
                    for (int i = 0; i < ldInfo.Length; i++)
                    {
                        CheckLD(i, ldInfo[i], out ArrayDegraded, out ErrArrayIsBeingChecked, out ErrLDIsMigrating);

                        if (hasRAIDCard) {
                            isRebuilding = false;
                            // Rebuilding
                            for (int j = 0; j < hddStatus.Length; j++)
                            {
                                // On the RAID-card path an array counts as rebuilding if any of
                                // its bays rebuilds; LdNumber is the disk group plus one, so bays
                                // in disk group 0 match array index 0.
                                if ((hddStatus[j].LdNumber == i + 1) && hddStatus[j].Rebuiding)
                                {
                                    isRebuilding = true;
                                    break;
                                }
                            }
                        } else {
                            isRebuilding = ldInfoRebuild[i];
                        }
                        // I12
                        if (ArrayDegraded)
                        {
                            errorInformation.Add(ValbetiaErrorStructDetail.CreateDegradeModeInfo(i + 1));
                            Logger.Notice("I12 occurred!");
                        }
                        else
                        {
                            errorInformation.Add(ValbetiaErrorStructDetail.CreateDegradeModeInfo(i + 1).CreateRecovery());
                            Logger.Debug("I12 recovered");
                        }

                        // I14
                        if (ErrArrayIsBeingChecked)
                        {
                            errorInformation.Add(ValbetiaErrorStructDetail.CreateArrayCheckingInfo(i + 1));
                            Logger.Notice("I14 occurred!");
                        }
                        else
                        {
                            errorInformation.Add(ValbetiaErrorStructDetail.CreateArrayCheckingInfo(i + 1).CreateRecovery());
                            Logger.Debug("I14 recovered");
                        }

                        // I18
                        if (isRebuilding)
                        {
                            errorInformation.Add(ValbetiaErrorStructDetail.CreateArrayRebuildingInfo(i + 1));
                            Logger.Notice("I18 occurred!");
                        }
                        else
                        {
                            errorInformation.Add(ValbetiaErrorStructDetail.CreateArrayRebuildingInfo(i + 1).CreateRecovery());
                            Logger.Debug("I18 recovered");
                        }

                        // I46/47
                        if (ErrLDIsMigrating)
                        {
                            errorInformation.Add(ValbetiaErrorStructDetail.CreateRmmProcessingInfo(i + 1));
                            errorInformation.Add(ValbetiaErrorStructDetail.CreateDontPowerOffInfo(i + 1));
                            Logger.Notice("I46/47 occurred!");
                        }
                        else
                        {
                            errorInformation.Add(ValbetiaErrorStructDetail.CreateRmmProcessingInfo(i + 1).CreateRecovery());
                            errorInformation.Add(ValbetiaErrorStructDetail.CreateDontPowerOffInfo(i + 1).CreateRecovery());
                            Logger.Debug("I146/47 recovered");
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Reduces one physical-disk record to the flags DoCheckHddStatus needs: FAILED or OFFLINE
        /// counts as failed, and ldNumber is the 1-based disk group, such as 1 for group 0.
        /// </summary>
        private void CheckPD(
            int hddIndex,
            BT_MCI_PD_INFORMATION pdInfo,
            out bool pdBelongsToLD,
            out bool pdIsFailedOrOfflineOrMissing,
            out bool pdIsRebuild,
            out int ldNumber
            )
        {
            pdBelongsToLD = false;
            pdIsFailedOrOfflineOrMissing = false;
            pdIsRebuild = false;
            ldNumber = 0;

            pdIsFailedOrOfflineOrMissing = (pdInfo.state == BT_MCI_PD_STATE.BT_MCI_PD_STATE_FAILED) ||
                                           (pdInfo.state == BT_MCI_PD_STATE.BT_MCI_PD_STATE_OFFLINE);
            pdBelongsToLD = pdInfo.isLogicalDrive;
            pdIsRebuild   = (pdInfo.state == BT_MCI_PD_STATE.BT_MCI_PD_STATE_REBUILD);
            ldNumber = pdInfo.logicalDriveDiskGroup + 1; // Drive No
        }

        /// <summary>
        /// DEGRADED and FAIL both count as degraded; the consistency-check and migration flags are
        /// passed through unchanged.
        /// </summary>
        private void CheckLD(
            int hddIndex,
            BT_MCI_LD_INFORMATION ldInfo,
            out bool ldIsDegraded,
            out bool ldIsCheckingArray,
            out bool ldIsMigrating
            )
        {
            ldIsDegraded = false;
            ldIsCheckingArray = false;
            ldIsMigrating = false;

            ldIsDegraded = (ldInfo.state == BT_MCI_LD_STATE.BT_MCI_LD_STATE_DEGRADED) ||
                            (ldInfo.state == BT_MCI_LD_STATE.BT_MCI_LD_STATE_FAIL);
            ldIsCheckingArray = ldInfo.checkConsistency;
            ldIsMigrating = ldInfo.migration;
        }

        /// <summary>
        /// Derives each bay's displayed status from hddStatus: a connection or status error gives
        /// Error, anything else Warn. DiskInfoCollection and hddStatus both hold maxHdd entries, so
        /// the same index fits both.
        /// </summary>
        private void SetDiskInfoDiskStatus()
        {
            for (int i=0; i < nasInfo.DiskInfoCollection.Count; i++)
            {
                if (hddStatus[i].ConnectionError || hddStatus[i].StatusError)
                {
                    nasInfo.DiskInfoCollection[i].DiskStatus = SystemStatus.Error;
                }
                else
                {
                    nasInfo.DiskInfoCollection[i].DiskStatus = SystemStatus.Warn;
                }
            }
        }

        /// <summary>
        /// Clears every SystemDrive flag, then on the software path marks the bay whose SCSIBus
        /// carries the Windows system drive letter. On RAID-card models no bay is marked, so
        /// power-off depends only on the setting.
        /// </summary>
        private void CheckSystemDrive()
        {
            for (int i = 0; i < maxHdd; i++)
            {
                nasInfo.DiskInfoCollection[i].SystemDrive = false;
            }
            if (!hasRAIDCard)
            {
                List<DriveLetterInfo> driveLetterInfo = ValbetiaWinInfo.GetDriveLetterInfo();
                string systemDriveLetter = ValbetiaWinInfo.GetSystemDriveLetter();
                for (int i = 0; i < maxHdd; i++)
                {
                    foreach (DriveLetterInfo driveInfo in driveLetterInfo)
                    {
                        if(driveInfo.SCSIBus == i && driveInfo.letter == systemDriveLetter)
                        {
                            nasInfo.DiskInfoCollection[i].SystemDrive = true;
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Handles one System-log entry: finds the first configured rule whose ID and source match
        /// and whose drive pattern appears in the message, maps the drive number to a bay through
        /// WMI SMART data, and if the bay is not already failed records it as broken, reports at
        /// once and powers it off when allowed. Entries matching no rule are logged at information
        /// level and ignored.
        /// </summary>
        private void DoCheckDiskErrorEventLog(EntryWrittenEventArgs e)
        {
            // Only the low 16 bits of the ID are compared, so 0x0001000F is treated as 15.
            int eventId = e.Entry.EventID & 0xFFFF;
            string source = e.Entry.Source;
            bool convertLogicalDriveNumber = true;
            int drive = -1;

            // Get drive number from DiskErrorEventLog
            foreach (DiskErrorEventLog eventLog in diskErrorEventLog)
            {
                // Source names are compared without regard to letter case.
                if ((eventLog.EventID == eventId) && (string.Compare(eventLog.Source, source, true) == 0))
                {
                    convertLogicalDriveNumber = eventLog.ConvertLogicalDriveNumber;

                    // Get drive number from message.
                    string message = e.Entry.Message;
                    string driveString = eventLog.DriveNumberString;      // Drive4 or \Device\Harddisk0\DR2

                    // Make a regex expression for drive number.
                    string exp = driveString;
                    // Backslashes are doubled so the configured path matches literally; the
                    // appended \d+ then captures the number that follows.
                    exp = exp.Replace("\\", "\\\\");     // \Device\Harddisk0 to \\Device\\Harddisk0
                    exp = exp+@"\d+";                    // \\Device\\Harddisk0\d+ 
                    Match match = Regex.Match(message, exp);
                    if (match.Success)
                    {
                        string leftStr = match.Value;            // \Device\Harddisk0\DR2, Drive4
                        string rightStr = leftStr.Replace(driveString, "");
                        // Removing the configured prefix leaves only the digits: with prefix Drive
                        // and message text Drive12, the match is Drive12 and drive becomes 12.
                        drive = int.Parse(rightStr);
                        break;
                    }
                }
            }

            if (drive < 0)
            {
                Logger.Information("Event(" + source + ", " + eventId.ToString() + ") does not match the DiskErrorEventLog.xml");
                return;
            }

            Logger.Notice("*** Disk error event log (Drive" + drive.ToString() + ") is found! ***");

            int SCSIBus = -1;
            string model = "";
            string signature = "";
            // The bus-to-index pairs of every SMART entry are logged at notice level before
            // matching.
            List<WinSmartInfo> driveInfo = ValbetiaWinInfo.GetSmartInfo();
            foreach (WinSmartInfo wsi in driveInfo)
            {
                Logger.Notice("SCSIBus=" + wsi.SCSIBus.ToString() + ", Drive=" + wsi.Index.ToString());
            }
            foreach (WinSmartInfo wsi in driveInfo)
            {
                // With convertLogicalDriveNumber the event's number is a Windows disk index and is
                // mapped through the SMART entry with that Index; otherwise it is compared
                // directly with SCSIBus.
                if (convertLogicalDriveNumber)
                {
                    if (drive == wsi.Index)
                    {
                        SCSIBus = wsi.SCSIBus;
                        model = wsi.Model;
                        signature = wsi.Signature;
                        break;
                    }
                }
                else
                {
                    if (drive == wsi.SCSIBus)
                    {
                        SCSIBus = wsi.SCSIBus;
                        model = wsi.Model;
                        signature = wsi.Signature;
                        break;
                    }
                }
            }
            if (SCSIBus < 0)
            {
                Logger.Notice("Drive" + drive.ToString() + " is not found WMI(SMART) information");
                return;
            }

            // A bay already failed only re-adds its errors and returns, so repeated events neither
            // power it off again nor write the registry again.
            if (hddStatus[SCSIBus].StatusError)
            {
                if (hddStatus[SCSIBus].E30Occurred)
                {
                    errorInformation.Add(ValbetiaErrorStructDetail.CreateHddBrokenError(SCSIBus + 1));
                    Logger.Notice("Drive"+ drive.ToString() +" is already error state");
                }
                if (hddStatus[SCSIBus].E90Occurred)
                {
                    errorInformation.Add(ValbetiaErrorStructDetail.CreateHddSmartError(SCSIBus + 1));
                    Logger.Notice("Drive" + drive.ToString() + " is already error state");
                }
                return;
            }

            // Recorded before the power-off, so QueryBrokenHdd still recognizes the disk after a
            // restart or in another bay.
            RegistBrokenHdd(model,signature);

            // Change HDD power state to off
            Logger.Notice("Power off the Drive" + drive.ToString() + "(SCSIBus" + SCSIBus.ToString() + ")");
            bool systemDrive = nasInfo.DiskInfoCollection[SCSIBus].SystemDrive;
            bool powerOff = miconEnableHddPowerOff && (!systemDrive);
            if (!powerOff)
            {
                Logger.Notice("Cannnot power off the drive(Drive" + drive.ToString() + "(SCSIBus" + SCSIBus.ToString() + "))");
            }
            using (ValbetiaTranslationWrapper wrapper = new ValbetiaTranslationWrapper())
            {
                // The error is sent immediately rather than at the end of the next pass; the send
                // also includes whatever entries errorInformation already holds.
                errorInformation.Add(ValbetiaErrorStructDetail.CreateHddBrokenError(SCSIBus + 1));
                hddStatus[SCSIBus].StatusError = true;
                hddStatus[SCSIBus].E30Occurred = true;
                // Notify error information
                ReportEIToController();
                if (powerOff)
                {
                    if (!wrapper.SetHddPower((BT_HDD_LOCATION)(SCSIBus + 1), false))
                    {
                        Logger.Error("ValbetiaTranslationWrapper.SetHddPower() failed.");
                    }
                    HdOffFile.Create(SCSIBus + 1);
                }
                ValbetiaNamedPipeClient valbetiaNamedPipeClient = new ValbetiaNamedPipeClient();
                valbetiaNamedPipeClient.HddErrorLedOnOff(SCSIBus + 1, true, "RALNEVIA");

                if (powerOff)
                {
                    nasInfo.DiskInfoCollection[SCSIBus].DiskName = "";
                    nasInfo.DiskInfoCollection[SCSIBus].DiskCapacityInGB = 0;
                    nasInfo.DiskInfoCollection[SCSIBus].DiskSectorSize = 0;
                    hddStatus[SCSIBus].PowerOn = false;
                    if (!wrapper.RescanDisk())
                    {
                        Logger.Error("ValbetiaTranslationWrapper.RescanDisk() failed.");
                    }
                }
            }
        }

        void RegistBrokenHdd(string productName, string signature )
        {
            SetRegistoryBrokenHdd(productName, signature);
        }
        bool QueryBrokenHdd(string productName, string signature)
        {
            return GetRegistoryBrokenHdd(productName, signature);
        }

        /// <summary>
        /// Writes "1" to the default value of a subkey named productName_signature under the
        /// BROKENHDD path, creating the key if needed; product ModelX with signature 1234 gives a
        /// key ending in ModelX_1234. An empty product or signature skips the write, and write
        /// errors are logged.
        /// </summary>
        void SetRegistoryBrokenHdd(string productName, string signature)
        {
            if (productName == "")
            {
                Logger.Information("Not enough information to write registry(productname)");
                return;
            }
            if (signature == "")
            {
                Logger.Information("Not enough information to write registry(signature)");
                return;
            }
            string strKeyHddpath = REG_ENTORY_BROKENHDD + "\\" + productName + "_" + signature;
            try
            {
                Registry.SetValue(strKeyHddpath, "", "1");
            }
            catch (Exception e)
            {
                Logger.ExceptionError(e);
            }
        }

        /// <summary>
        /// Returns true when the disk's subkey exists and its default value is any string other
        /// than "0". A missing key gives null and a missing value gives the default "0", both
        /// false; a non-string value throws on the cast and is logged, also giving false.
        /// </summary>
        bool GetRegistoryBrokenHdd(string productName, string signature)
        {
            bool status = false;
            if (productName == "")
            {
                Logger.Information("Not enough information to read registry(productname)");
                return status;
            }
            if (signature == "")
            {
                Logger.Information("Not enough information to read registry(signature)");
                return status;
            }
            string strKeyHddpath = REG_ENTORY_BROKENHDD + "\\" + productName + "_" + signature;
            try
            {
                string regvalue = (string)Registry.GetValue(strKeyHddpath, "", "0");
                if (regvalue != null)
                {
                    if (regvalue != "0")
                    {
                        status = true;
                    }
                }
            }
            catch (Exception e)
            {
                Logger.ExceptionError(e);
            }
            return status;
        }


        /// <summary>
        /// Sends each entry as its own pipe message through one client; with an empty list nothing
        /// is sent.
        /// </summary>
        private void ReportEIToController()
        {
            if (errorInformation.Count == 0)
            {
                return;
            }
            ValbetiaNamedPipeClient valbetiaNamedPipeClient = new ValbetiaNamedPipeClient();
            foreach (ValbetiaErrorStructDetail ei in errorInformation)
            {
                valbetiaNamedPipeClient.EINotification(new ValbetiaErrorStructDetailSerializable(ei), "RALNEVIA");
            }
        }

        /// <summary>
        /// Starts an asynchronous wait for one dashboard client; ConnectionCallback re-arms the
        /// wait after each command.
        /// </summary>
        private void BootUpDashboardCommandServer()
        {
            try
            {
                this.dashboardPipe = DashboardCommand.CreatePipeServerStream();
                this.dashboardPipe.BeginWaitForConnection(
                    new AsyncCallback(ConnectionCallback),
                    this
                );
            }
            catch (Exception e)
            {
                Logger.ExceptionError(e);
            }
        }

        /// <summary>
        /// Reads one command per connection. Start turns on dashboard updates and requests a forced
        /// pass so the dashboard gets a full snapshot; End turns updates off. Setting
        /// forciblyMonitor waits for the monitoring loop's lock, so it lands between passes. The
        /// wait is re-armed even when handling the command failed.
        /// </summary>
        private void ConnectionCallback(IAsyncResult ar)
        {
            try
            {
                this.dashboardPipe.EndWaitForConnection(ar);
                DashboardCommandType type = DashboardCommand.Receive(this.dashboardPipe);
                if (type == DashboardCommandType.Start)
                {
                    this.dashboardIsRunning = true;
                    lock (forciblyMonitorLockObject)
                    {
                        this.forciblyMonitor = true;   // This makes a recheck forcibly to transfer NasInfo
                    }
                }
                else if (type == DashboardCommandType.End)
                {
                    this.dashboardIsRunning = false;
                }
            }
            catch (Exception e)
            {
                Logger.ExceptionError(e);
            }
            try
            {
                this.dashboardPipe.BeginWaitForConnection(
                    new AsyncCallback(ConnectionCallback),
                    this
                );
            }
            catch (Exception e)
            {
                Logger.ExceptionError(e);
            }
        }

        /// <summary>
        /// Each iteration runs one pass under forciblyMonitorLockObject, consumes any force
        /// request, then sleeps miconMainInterval milliseconds outside the lock so dashboard
        /// commands can get in.
        /// </summary>
        private void DoRegularMonitoringLoop()
        {
            while (this.doMonitoring)
            {
                lock (forciblyMonitorLockObject)
                {
                    DoRegularMonitoring(this.forciblyMonitor);
                    this.forciblyMonitor = false;
                }
                Thread.Sleep(miconMainInterval);
            }
        }

        /// <summary>
        /// Clears the loop flag and detaches the watchers; the loop thread sees the flag only after
        /// its current pass and sleep.
        /// </summary>
        protected override void OnStop()
        {
            this.doMonitoring = false;
            StopMonitoringFile();
            StopMonitoringNetwork();
            StopMonitoringEventLog();

            Logger.Notice("Service exit.");
        }

        private void StopMonitoringFile()
        {
            if (settingFileWatcher == null)
            {
                return;
            }
            settingFileWatcher.EnableRaisingEvents = false;
            // Removing a newly created delegate works because delegates for the same method and
            // target compare equal.
            settingFileWatcher.Created -= new FileSystemEventHandler(EditSettingFile);
            settingFileWatcher.Changed -= new FileSystemEventHandler(EditSettingFile);
            settingFileWatcher.Dispose();
        }

        private void StopMonitoringNetwork()
        {
            NetworkChange.NetworkAvailabilityChanged -= new NetworkAvailabilityChangedEventHandler(NetworkChange_NetworkAvailabilityChanged);
            NetworkChange.NetworkAddressChanged -= new NetworkAddressChangedEventHandler(NetworkChange_NetworkAddressChanged);
        }

        private void StopMonitoringEventLog()
        {
            systemEventLog.EntryWritten -= new EntryWrittenEventHandler(EventLog_EventWrote);
        }

        /// <summary>
        /// CanShutdown is set in InitializeComponent, which is what makes the service control
        /// manager call this at system shutdown.
        /// </summary>
        protected override void OnShutdown()
        {
            this.OnStop();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Sets the name the service control manager uses for this service and turns on shutdown
        /// notifications.
        /// </summary>
        private void InitializeComponent()
        {
            this.CanShutdown = true;
            this.ServiceName = "ZenriTec";
        }
    }
}
