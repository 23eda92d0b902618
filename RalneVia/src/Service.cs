/**
* \file Service.cs
* \brief Implementation of Controller class.
*/

using System;
using System.ServiceProcess;
using System.Threading;
using System.Diagnostics;
using System.IO;
using System.Collections.Generic;
using System.IO.Pipes;
using System.Net.NetworkInformation;
using ValbetiaErrorStructLibrary;
using ValbetiaSettingFileLibrary;
using ValbetiaErrorActionLibrary;
using ValbetiaMiconLibrary;
using ValbetiaAppLogLibrary;
using LorreRio;

namespace RalneVia {
	public class Service : ServiceBase {
		/// <summary>
		/// Only the existence of this file is checked, once in the constructor, so creating or
		/// deleting it takes effect at the next service start.
		/// </summary>
		private static readonly string EnableRalneViaDebugLogPath = Environment.GetEnvironmentVariable("ProgramFiles(x86)") + "\\ExampleVendor\\WSUtil\\micon\\bin\\EnableRalneViaDebugLog.txt";
		/// <summary>
		/// These Win32 values are not exposed by ServiceBase: the accept flag goes into
		/// acceptedCommands, and the control code is compared in OnCustomCommand.
		/// </summary>
		private const int SERVICE_ACCEPT_PRESHUTDOWN = 0x100;
		private const int SERVICE_CONTROL_PRESHUTDOWN = 0xf;

		/// <summary>
		/// Shared by the static cooling-failure handler and the monitoring loop; it is ticked only
		/// while orderedToForceShutdown is set, so it counts main-loop passes since the failure,
		/// not seconds.
		/// </summary>
		private static TimeInterval shutdownDelay;
		private static bool orderedToForceShutdown = false;

		/// <summary>
		/// Cleared by OnStop; the loop checks it only between passes, so it exits after the current
		/// sleep finishes.
		/// </summary>
		private bool						doMonitoring			= true;
		private int							mainInterval;			// ms
		private FileSystemWatcher			settingFileWatcher		= null;
		private FileSystemWatcher			errorActionFileWatcher	= null;
		private FileSystemWatcher			lcdFreeMessageFileWatcher = null;
		private NamedPipeServerStream		pipeServer;
		/// <summary>
		/// The initializer already reads interval settings from ValbetiaSettingFileMicon.items;
		/// ReadSettingFiles replaces it after reloading.
		/// </summary>
		private ControllerIntervals			intervals				= new ControllerIntervals();
		private EventLog					eventLog;

		public Service(){
			InitializeComponent();
			// A failure to probe the flag file is only logged and leaves the default log level.
			try{
				if(File.Exists(EnableRalneViaDebugLogPath)){
					Logger.Instance.SetLogLevel(LogLevel.DEBUG);
				}
			}catch(Exception ex){
				Logger.ExceptionError(ex);
			}
			// allow service to hold shutdown
			var acceptedCommandsFieldInfo = typeof (ServiceBase).GetField("acceptedCommands" ,  System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
			// ServiceBase keeps its accepted controls in a private field; if the field is not
			// found, the service does not register for preshutdown and relies on OnShutdown.
			if(acceptedCommandsFieldInfo != null){
				var value = (int)acceptedCommandsFieldInfo.GetValue(this);
				// With the SERVICE_ACCEPT_PRESHUTDOWN bit (0x100) set, the SCM sends
				// control 0xf which arrives in OnCustomCommand.
				acceptedCommandsFieldInfo.SetValue(this, value | SERVICE_ACCEPT_PRESHUTDOWN);
			}
		}

		/// <summary>
		/// Startup runs on its own thread so OnStart returns to the SCM at once; that thread
		/// becomes the monitoring loop and lives until OnStop clears doMonitoring.
		/// </summary>
		protected override void OnStart(string[] args){
			Logger.Notice("Service launch.");
			Thread thread = new Thread(new ThreadStart(this.StartupThread));
			thread.Start();
		}

		/// <summary>
		/// Settings are read first because the micon setup, the intervals and shutdownDelay depend
		/// on them, and DoRegularMonitoringLoop must come last since it only returns after OnStop.
		/// Every step except the cooling handler registration catches its own errors, so one
		/// failing step does not stop the ones after it.
		/// </summary>
		private void StartupThread(){
			ReadSettingFiles();
			InitializeMicon();
			ShowFreeMsg();
			StartMonitoringFiles();
			StartMonitoringNetwork();
			WriteBootUpEventLog();
			SendBootupMail();
			SetCoolingFailureEventHandler();
			BootUpNamedPipeServer();
			DoRegularMonitoringLoop();
		}

		private void ReadSettingFiles(){
			try{
				ValbetiaSettingFileMicon.Reload();
				// The setting is in seconds; 10 becomes 10000 ms for Thread.Sleep in the loop.
				mainInterval = ValbetiaSettingFileMicon.items.interval.mainInterval * 1000;
				// The delay counts monitoring passes: with mainInterval 10 and shutdownDelay 6,
				// the shutdown starts about a minute after the cooling failure.
				shutdownDelay = new TimeInterval(ValbetiaSettingFileMicon.items.interval.shutdownDelay);
				// Rebuilt after the reload so the three counters pick up the just-read intervals.
				intervals = new ControllerIntervals();
				ValbetiaSettingFileActionList.Reload();
				LcdFreeMessageFile.Reload();
			}catch(Exception ex){
				Logger.ExceptionError(ex);
			}
		}

		private void InitializeMicon(){
			try{
				Micon.Initialize();
			}catch(Exception ex){
				Logger.ExceptionError(ex);
			}
		}

		private void ShowFreeMsg(){
			try{
				Micon.UpdateLcdFreeMessage();
			}catch(Exception ex){
				Logger.ExceptionError(ex);
			}
		}

		/// <summary>
		/// The event-log entry is written first, OnStop then ends the loop, tears down the watchers
		/// and calls Micon.Terminate, and only after that is the external shutdown program
		/// launched.
		/// </summary>
		private void ForceShutdown(){
			try{
				WriteShutdownEventLog();
				OnStop();
				CallShutdownExe();
			}catch(Exception ex){
				Logger.ExceptionError(ex);
			}
		}

		private void WriteShutdownEventLog(){
			try{
				WriteInfoEventLog(300 , "Shutting down start");
			}catch(Exception ex){
				Logger.ExceptionError(ex);
			}
		}

		/// <summary>
		/// Writes under the source name EventCreate in the Application log and registers the source
		/// first if it is missing; any failure is only logged.
		/// </summary>
		private void WriteInfoEventLog(int eventId , string description){
			string logSource = "EventCreate";

			try{
				if(!EventLog.SourceExists(logSource)){
					EventLog.CreateEventSource(logSource , "Application");
				}
				EventLog.WriteEntry(logSource , description , EventLogEntryType.Information , eventId);
			}catch(Exception ex){
				Logger.ExceptionError(ex);
			}
		}

		/// <summary>
		/// The program runs without a window and without shell execution, so FileName must be the
		/// executable itself; the service does not wait for it to exit.
		/// </summary>
		private void CallShutdownExe(){
			try{
				// Windowsのシャットダウン
				Process.Start(new ProcessStartInfo(){
					FileName = Environment.GetEnvironmentVariable("ProgramFiles(x86)") + "\\ExampleVendor\\WSUtil\\micon\\bin\\shutdown.exe",
					Arguments = "shutdown",
					CreateNoWindow = true,
					UseShellExecute = false
				});
			}catch(Exception ex){
				Logger.ExceptionError(ex);
			}
		}

		/// <summary>
		/// Each watcher is created once; if the first already exists, the method returns without
		/// touching the others. The two etc files reload on create or write, and the LCD message
		/// list also reacts to deletion.
		/// </summary>
		private void StartMonitoringFiles(){
			try{
				// File monitoring
				if(settingFileWatcher != null){
					return;
				}
				settingFileWatcher = new FileSystemWatcher();

				settingFileWatcher.Path = Environment.GetEnvironmentVariable("ProgramFiles(x86)") + "\\ExampleVendor\\WSUtil\\micon\\etc\\";
				settingFileWatcher.Filter = "micon.xml";
				// FileName catches a file created by rename and LastWrite catches saves; one save
				// can raise several Changed events, and each one reloads again.
				settingFileWatcher.NotifyFilter = (NotifyFilters.FileName | NotifyFilters.LastWrite);

				settingFileWatcher.Created += EditSettingFile;
				settingFileWatcher.Changed += EditSettingFile;
				settingFileWatcher.EnableRaisingEvents = true;

				if(errorActionFileWatcher != null){
					return;
				}
				errorActionFileWatcher = new FileSystemWatcher();

				errorActionFileWatcher.Path = Environment.GetEnvironmentVariable("ProgramFiles(x86)") + "\\ExampleVendor\\WSUtil\\micon\\etc\\";
				errorActionFileWatcher.Filter = "ErrorAction.xml";
				errorActionFileWatcher.NotifyFilter = (NotifyFilters.FileName | NotifyFilters.LastWrite);

				errorActionFileWatcher.Created += EditErrorActionFile;
				errorActionFileWatcher.Changed += EditErrorActionFile;
				errorActionFileWatcher.EnableRaisingEvents = true;

				if(lcdFreeMessageFileWatcher != null){
					return;
				}
				lcdFreeMessageFileWatcher = new FileSystemWatcher();

				lcdFreeMessageFileWatcher.Path = Environment.GetEnvironmentVariable("ProgramFiles(x86)") + "\\ExampleVendor\\WSUtil\\micon\\var\\";
				lcdFreeMessageFileWatcher.Filter = "lcdmsglist.txt";
				lcdFreeMessageFileWatcher.NotifyFilter = (NotifyFilters.FileName | NotifyFilters.LastWrite);

				lcdFreeMessageFileWatcher.Created += EditLcdFreeMessageFile;
				lcdFreeMessageFileWatcher.Deleted += EditLcdFreeMessageFile;
				lcdFreeMessageFileWatcher.Changed += EditLcdFreeMessageFile;
				lcdFreeMessageFileWatcher.EnableRaisingEvents = true;
			}catch(Exception ex){
				Logger.ExceptionError(ex);
			}
		}

		/// <summary>
		/// Runs on a watcher thread, concurrently with the monitoring loop. Only the settings and
		/// the micon are refreshed; mainInterval, shutdownDelay and the loop counters keep their
		/// startup values, while enableShutdownOnTempError is read anew on each cooling event.
		/// </summary>
		private void EditSettingFile(object source , FileSystemEventArgs e){
			try{
				ValbetiaSettingFileMicon.Reload();
				Micon.ReflectSettingFile();
			}catch(Exception ex){
				Logger.ExceptionError(ex);
			}
		}

		private void EditErrorActionFile(object source , FileSystemEventArgs e){
			try{
				ValbetiaSettingFileActionList.Reload();
			}catch(Exception ex){
				Logger.ExceptionError(ex);
			}
		}

		/// <summary>
		/// The reload must come before the LCD update so the display shows the new list.
		/// </summary>
		private void EditLcdFreeMessageFile(object source , FileSystemEventArgs e){
			try{
				LcdFreeMessageFile.Reload();
				Micon.UpdateLcdFreeMessage();
			}catch(Exception ex){
				Logger.ExceptionError(ex);
			}
		}

		private void StartMonitoringNetwork(){
			try{
				NetworkChange.NetworkAvailabilityChanged += NetworkChange_NetworkAvailabilityChanged;
				NetworkChange.NetworkAddressChanged += NetworkChange_NetworkAddressChanged;
			}catch(Exception ex){
				Logger.ExceptionError(ex);
			}
		}

		/// <summary>
		/// Both network events lead to the same LCD status refresh.
		/// </summary>
		private void NetworkChange_NetworkAddressChanged(object sender , EventArgs e){
			try{
				Micon.UpdateLcdNetworkStatus();
			}catch(Exception ex){
				Logger.ExceptionError(ex);
			}
		}
		private void NetworkChange_NetworkAvailabilityChanged(object sender , NetworkAvailabilityEventArgs e){
			try{
				Micon.UpdateLcdNetworkStatus();
			}catch(Exception ex){
				Logger.ExceptionError(ex);
			}
		}

		private void WriteBootUpEventLog(){
			try{
				WriteInfoEventLog(1 , "Starting Tera");
				Logger.Debug("Starting Tera");
			}catch(Exception ex){
				Logger.ExceptionError(ex);
			}
		}

		/// <summary>
		/// Looks up the configured action for a startup event (code 0, kind StartUp); when mail is
		/// enabled, it passes the script's forward and backward parts, joined by an asterisk, to
		/// ActionSendMail.
		/// </summary>
		private void SendBootupMail(){
			try{
				ValbetiaErrorStructDetail	error = new ValbetiaErrorStructDetail(0 , (Byte)ErrorInfoKind.StartUp);
				ErrorAction action = ValbetiaSettingFileActionList.GetErrorInfoAction(error);
				if(action.sendmail){
					ActionSendMail sendMailAction = new ActionSendMail();
					sendMailAction.DoAction(action.sendmailScript.forward + "*" + action.sendmailScript.backward);
				}
			}catch(Exception ex){
				Logger.ExceptionError(ex);
			}
		}

		private void SetCoolingFailureEventHandler(){
			ErrorActionList.CoolingFailureOccured += CoolingFanFailureOccured;
		}

		/// <summary>
		/// Static so it can reach the static shutdown state. A failure with the setting enabled
		/// sets the flag without resetting the countdown, so repeated failure events do not extend
		/// the delay; a recovery, or the setting turned off, cancels it and refills shutdownDelay
		/// so the next failure waits the full delay.
		/// </summary>
		public static void CoolingFanFailureOccured(object sender , CoolingFailureEventArgs e){
			var enableShutdown = ValbetiaSettingFileMicon.items.dashboard.enableShutdownOnTempError;
			if(enableShutdown && !e.Recovery){
				orderedToForceShutdown = true;
			}else{
				orderedToForceShutdown = false;
				shutdownDelay.Reset();
			}
		}

		/// <summary>
		/// BeginWaitForConnection needs the asynchronous option; 254 caps the server instances for
		/// the pipe name, though only this one stream is created.
		/// </summary>
		private void BootUpNamedPipeServer(){
			try{
				pipeServer = new NamedPipeServerStream(
					"RALNEVIA",
					PipeDirection.InOut,
					254,
					PipeTransmissionMode.Byte,
					PipeOptions.Asynchronous
				);
				pipeServer.BeginWaitForConnection(ConnectionCallback , this);
			}catch(Exception ex){
				Logger.ExceptionError(ex);
			}
		}

		/// <summary>
		/// The two try blocks are separate, so even when accepting or serving a client fails, the
		/// wait for the next client is re-armed on the same stream.
		/// </summary>
		private void ConnectionCallback(IAsyncResult ar){
			try{
				pipeServer.EndWaitForConnection(ar);
				var listener = new ValbetiaNamedPipeServer();
				listener.Listen(pipeServer);
			}catch(Exception ex){
				Logger.ExceptionError(ex);
			}
			try{
				pipeServer.BeginWaitForConnection(ConnectionCallback , this);
			}catch(Exception ex){
				Logger.ExceptionError(ex);
			}
		}

		/// <summary>
		/// An exception in a pass skips that pass's sleep, so the loop tries again at once.
		/// </summary>
		private void DoRegularMonitoringLoop(){
			while(doMonitoring){
				try{
					DoRegularMonitoring();
					Thread.Sleep(mainInterval);
				}catch(Exception ex){
					Logger.ExceptionError(ex);
				}
			}
		}

		/// <summary>
		/// Runs once per loop pass. All three counters tick together; each action fires on the pass
		/// where its counter reaches zero and then refills that counter.
		/// </summary>
		private void DoRegularMonitoring(){
			intervals.Tick();
			if(intervals.SleepModeCheck.Elapsed()){
				intervals.SleepModeCheck.Reset();
				// The check runs only if the counter elapses during the first minute of an hour;
				// with 1 s passes and an interval of 60, that is usually once an hour.
				if(DateTime.Now.Minute == 0){
					Micon.CheckSleepMode();
				}
			}
			if(intervals.UpdateDate.Elapsed()){
				intervals.UpdateDate.Reset();
				Micon.UpdateLcdDateTime();
			}
			if(intervals.UpdateDiskCapacity.Elapsed()){
				intervals.UpdateDiskCapacity.Reset();
				Micon.UpdateLcdDiskCapacity();
			}
			// When the countdown elapses, the flag is cleared before ForceShutdown so the shutdown
			// is launched once.
			if(orderedToForceShutdown){
				shutdownDelay.Tick();
				if(shutdownDelay.Elapsed()){
					orderedToForceShutdown = false;
					ForceShutdown();
				}
			}
		}

		/// <summary>
		/// Reached from a normal stop, OnShutdown, the preshutdown control and ForceShutdown, so it
		/// can run more than once. StopMonitoringFile is wrapped so that its failure does not skip
		/// the network, cooling and micon teardown.
		/// </summary>
		protected override void OnStop(){
			doMonitoring = false;
			try{
				StopMonitoringFile();
			}catch(Exception ex){
				Logger.ExceptionError(ex);
			}
			StopMonitoringNetwork();
			UnsetCoolingFailureEventHandler();
			Micon.Terminate();
			Logger.Notice("Service exit.");
		}

		/// <summary>
		/// Assumes StartMonitoringFiles created all three watchers; a null watcher makes this throw,
		/// which OnStop logs before it goes on.
		/// </summary>
		private void StopMonitoringFile(){
			settingFileWatcher.EnableRaisingEvents = false;
			settingFileWatcher.Created -= EditSettingFile;
			settingFileWatcher.Changed -= EditSettingFile;
			settingFileWatcher.Dispose();

			errorActionFileWatcher.EnableRaisingEvents = false;
			errorActionFileWatcher.Created -= EditErrorActionFile;
			errorActionFileWatcher.Changed -= EditErrorActionFile;
			errorActionFileWatcher.Dispose();

			lcdFreeMessageFileWatcher.EnableRaisingEvents = false;
			lcdFreeMessageFileWatcher.Created -= EditLcdFreeMessageFile;
			lcdFreeMessageFileWatcher.Deleted -= EditLcdFreeMessageFile;
			lcdFreeMessageFileWatcher.Changed -= EditLcdFreeMessageFile;
			lcdFreeMessageFileWatcher.Dispose();
		}

		private void StopMonitoringNetwork(){
			NetworkChange.NetworkAvailabilityChanged -= NetworkChange_NetworkAvailabilityChanged;
			NetworkChange.NetworkAddressChanged -= NetworkChange_NetworkAddressChanged;
		}

		private void UnsetCoolingFailureEventHandler(){
			ErrorActionList.CoolingFailureOccured -= CoolingFanFailureOccured;
		}

		protected override void OnShutdown(){
			OnStop();
		}

		/// <summary>
		/// With the preshutdown bit set in the constructor, control 0xf arrives here and stops the
		/// service early in a system shutdown.
		/// </summary>
		protected override void OnCustomCommand(int command){
			if(command == SERVICE_CONTROL_PRESHUTDOWN){
				OnStop();
			}else{
				base.OnCustomCommand(command);
			}
		}

		protected override void Dispose(bool disposing){
			if(disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}
		private System.ComponentModel.IContainer components = null;

		#region Component Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() 
		{
			// 
			// eventLog
			// 
			this.eventLog = new System.Diagnostics.EventLog();
			((System.ComponentModel.ISupportInitialize)(this.eventLog)).BeginInit();
			// 
			// Service
			// 
			this.CanShutdown = true;
			this.ServiceName = "RalneVia";
			((System.ComponentModel.ISupportInitialize)(this.eventLog)).EndInit();
		}
		#endregion
	}

	// 各種監視動作のタイミングのインターバルです。
	public class ControllerIntervals {
		/// <summary>
		/// Holds the same objects as the three public fields, so Tick and ResetAll on the list act
		/// on them.
		/// </summary>
		List<TimeInterval> intervals = new List<TimeInterval>();
		public TimeInterval SleepModeCheck;
		public TimeInterval UpdateDate;
		public TimeInterval UpdateDiskCapacity;

		/// <summary>
		/// The values come straight from the loaded settings and count main-loop passes.
		/// </summary>
		public ControllerIntervals(){
			SleepModeCheck = new TimeInterval(ValbetiaSettingFileMicon.items.interval.sleepMode);
			UpdateDate = new TimeInterval(ValbetiaSettingFileMicon.items.interval.lcdClock);
			UpdateDiskCapacity = new TimeInterval(ValbetiaSettingFileMicon.items.interval.hddCapacity);

			this.intervals.Add(SleepModeCheck);
			this.intervals.Add(UpdateDate);
			this.intervals.Add(UpdateDiskCapacity);
		}
		public void ResetAll(){
			this.intervals.ForEach(i => i.Reset());
		}

		public void Tick(){
			this.intervals.ForEach(i => i.Tick());
		}
	}

	// 時間のインターバル型
	public class TimeInterval {
		int interval;
		int current;

		/// <summary>
		/// Counts down from value: with 3, Elapsed turns true after the third Tick; with 0 or less,
		/// it is true right after construction or Reset.
		/// </summary>
		public TimeInterval(int value){
			this.interval = value;
			Reset();
		}

		public void Reset(){
			this.current = this.interval;
		}

		public void Tick(){
			// There is no floor at zero, so further ticks go negative until Reset refills the
			// counter.
			--this.current;
		}

		public bool Elapsed(){
			return this.current <= 0;
		}
	}
}
