// Stand-in for the Windows shutdown program (micon\bin\shutdown.exe) that RalneVia runs after a
// cooling failure: instead of shutting the machine down it records that it was asked to, with its
// arguments, in <ProgramFiles(x86)>\ExampleVendor\WSUtil\device\shutdown.log.
using System;
using System.IO;

static class Shutdown
{
    static int Main(string[] args)
    {
        string device = Path.Combine(Environment.GetEnvironmentVariable("ProgramFiles(x86)") ?? ".", "ExampleVendor", "WSUtil", "device");
        Directory.CreateDirectory(device);
        File.AppendAllText(Path.Combine(device, "shutdown.log"),
            DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " shutdown " + string.Join(" ", args) + Environment.NewLine);
        return 0;
    }
}
