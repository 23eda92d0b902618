// Stand-in for the network discovery program that TeraSync runs as "ls -sonar". The devices are rsync
// daemons, found with Debian's rsync (rsync rsync://address/ lists a daemon's modules):
//   ls -sonar               the devices of this machine's network, here its loopback address: "host<TAB>address"
//   ls -sonar ADDRESS       the device at ADDRESS, if an rsync daemon answers there: "host<TAB>address"
//   ls -sonar -share ADDRESS  the shared folders (rsync modules) of that device: "host/module<TAB>address"
// The host name is the address's name from the resolver (the address itself when it has none).
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net;

static class LsSonar
{
    static int Main(string[] args)
    {
        if (args.Length == 0 || args[0] != "-sonar")
        {
            Console.Error.WriteLine("usage: ls -sonar [-share] [address]");
            return 1;
        }
        bool share = args.Contains("-share");
        string address = args.Skip(1).FirstOrDefault(a => a != "-share") ?? IPAddress.Loopback.ToString();
        List<string> modules = Modules(address);
        if (modules == null)
        {
            return 0;
        }
        string host;
        try
        {
            host = Dns.GetHostEntry(address).HostName;
        }
        catch (Exception)
        {
            host = address;
        }
        foreach (string line in share ? modules.Select(m => host + "/" + m) : new[] { host })
        {
            Console.WriteLine(line + "\t" + address);
        }
        return 0;
    }

    /// <summary>The daemon's module names, or null when no rsync daemon answers at the address.</summary>
    static List<string> Modules(string address)
    {
        Process p = new Process();
        p.StartInfo.FileName = "rsync";
        p.StartInfo.Arguments = "--contimeout=3 rsync://" + address + "/";
        p.StartInfo.UseShellExecute = false;
        p.StartInfo.RedirectStandardOutput = true;
        p.StartInfo.RedirectStandardError = true;
        p.Start();
        string output = p.StandardOutput.ReadToEnd();
        p.StandardError.ReadToEnd();
        p.WaitForExit();
        if (p.ExitCode != 0)
        {
            return null;
        }
        return output.Split('\n').Where(l => l.Trim() != "").Select(l => l.Split('\t')[0].Trim()).ToList();
    }
}
