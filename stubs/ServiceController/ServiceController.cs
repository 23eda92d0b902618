// Stand-in for System.ServiceProcess.ServiceController (not implemented in Mono), for the services that
// Debian's mono-service runs. A service <Name> has two files in <ProgramFiles(x86)>/ExampleVendor/WSUtil/service:
// <Name>.sh, the shell command that starts it (mono-service -l:<that folder>/<Name>.lock ...), and <Name>.lock,
// mono-service's lock file, which holds the process id. Status is Running while that process lives, Stop sends
// it SIGTERM (mono-service then calls OnStop), Start runs <Name>.sh. TeraSync uses it for the Replication service.
using System;
using System.Diagnostics;
using System.IO;
using System.ServiceProcess;

namespace ServiceManager
{
    public class ServiceController
    {
        private readonly string name;
        private bool starting;
        private bool stopping;

        public ServiceController(string name)
        {
            this.name = name;
            Refresh();
        }

        public ServiceControllerStatus Status { get; private set; }

        private string File_Path(string extension)
        {
            return Path.Combine(Environment.GetEnvironmentVariable("ProgramFiles(x86)") ?? "", "ExampleVendor", "WSUtil", "service", name + extension);
        }

        private int Pid()
        {
            int pid;
            string lockFile = File_Path(".lock");
            if (File.Exists(lockFile) && int.TryParse(File.ReadAllText(lockFile).Trim(), out pid) && Directory.Exists("/proc/" + pid))
                return pid;
            return 0;
        }

        public void Refresh()
        {
            bool alive = Pid() != 0;
            if (alive)
                starting = false;
            else
                stopping = false;
            Status = alive ? (stopping ? ServiceControllerStatus.StopPending : ServiceControllerStatus.Running)
                : (starting ? ServiceControllerStatus.StartPending : ServiceControllerStatus.Stopped);
        }

        public void Start()
        {
            Refresh();
            if (Status != ServiceControllerStatus.Stopped || !File.Exists(File_Path(".sh")))
                throw new InvalidOperationException("Cannot start service " + name + " on computer '.'.");
            Process.Start("/bin/sh", "\"" + File_Path(".sh") + "\"").WaitForExit();
            starting = true;
            Refresh();
        }

        public void Stop()
        {
            int pid = Pid();
            if (pid == 0)
                throw new InvalidOperationException("Cannot stop " + name + " service on computer '.'.");
            Process.Start("kill", "-TERM " + pid).WaitForExit();
            stopping = true;
            Refresh();
        }
    }
}
