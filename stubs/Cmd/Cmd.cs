// Stand-in for cmd.exe running a batch file (cmd /c "file.bat"), with the commands RAIDBuilder's
// batch files use: echo (and @echo off), exit /b, timeout, robocopy, rename and del; "a || b",
// "> file", %ERRORLEVEL% and %VAR%. Any other command runs the program of that name (or name.exe)
// found on PATH. A drive letter X: is the folder <ProgramFiles(x86)>\ExampleVendor\WSUtil\device\drives\X,
// which the diskpart stand-in assigns to a partition.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;

static class Cmd
{
    static readonly string Device = Path.Combine(Environment.GetEnvironmentVariable("ProgramFiles(x86)") ?? ".", "ExampleVendor", "WSUtil", "device");
    static int errorLevel;

    static int Main(string[] args)
    {
        if (args.Length < 2 || args[0].ToLowerInvariant() != "/c")
        {
            Console.Error.WriteLine("usage: cmd /c file.bat");
            return 1;
        }
        string file = Resolve(string.Join(" ", args.Skip(1)).Trim('"'));
        foreach (string raw in File.ReadAllLines(file, Encoding.GetEncoding("shift_jis")))
        {
            string line = Regex.Replace(raw.Trim(), "%([^%]+)%", m =>
                m.Groups[1].Value.ToUpperInvariant() == "ERRORLEVEL" ? errorLevel.ToString() : (Environment.GetEnvironmentVariable(m.Groups[1].Value) ?? ""));
            // Only the first " || " with a space on each side splits a line; cmd also splits on ||
            // without spaces and on &, && and |, which stay plain text here.
            int or = line.IndexOf(" || ");
            bool exit;
            Run(or < 0 ? line : line.Substring(0, or), out exit);
            if (!exit && or >= 0 && errorLevel != 0)
            {
                Run(line.Substring(or + 4), out exit);
            }
            if (exit)
            {
                break;
            }
        }
        return errorLevel;
    }

    static string Resolve(string path)
    {
        if (path.Length > 1 && path[1] == ':')
        {
            path = Path.Combine(Device, "drives", path.Substring(0, 1).ToUpperInvariant()) + path.Substring(2);
        }
        return path.Replace('\\', '/');
    }

    static List<string> Split(string line)
    {
        List<string> tokens = new List<string>();
        foreach (Match m in Regex.Matches(line, "\"([^\"]*)\"|[^ ]+"))
        {
            tokens.Add(m.Groups[1].Success ? m.Groups[1].Value : m.Value);
        }
        return tokens;
    }

    static void Run(string line, out bool exit)
    {
        exit = false;
        line = line.TrimStart('@');
        if (line == "" || line.StartsWith("::") || line.ToLowerInvariant().StartsWith("rem "))
        {
            return;
        }
        List<string> tokens = Split(line);
        string redirect = null;
        int r = tokens.FindIndex(t => t.StartsWith(">"));
        if (r >= 0)
        {
            redirect = tokens[r].Length > 1 ? tokens[r].Substring(1) : tokens[r + 1];
            tokens.RemoveRange(r, tokens.Count - r);
        }
        StringWriter output = new StringWriter();
        string name = tokens[0].ToLowerInvariant();
        string[] a = tokens.Skip(1).ToArray();
        switch (name)
        {
            case "echo":
                string text = line.Substring(4).Trim();
                if (redirect != null)
                {
                    text = text.Substring(0, text.IndexOf('>')).Trim();
                }
                // echo on and echo off change nothing here: no command line is ever echoed, while
                // cmd echoes each line as long as echo is on.
                if (text.ToLowerInvariant() != "off" && text.ToLowerInvariant() != "on")
                {
                    output.WriteLine(text);
                }
                break;
            case "exit":
                exit = true;
                if (a.Length > 1)
                {
                    errorLevel = int.Parse(a[1]);
                }
                return;
            case "timeout":
                output.WriteLine();
                output.WriteLine("Waiting for " + a[1] + " seconds, press a key to continue ...");
                // This always sleeps the full time; unlike timeout, no key press ends the wait.
                Thread.Sleep(int.Parse(a[1]) * 1000);
                errorLevel = 0;
                break;
            case "robocopy":
                // Options such as /e and /r:0 are ignored. The whole tree is always copied, and
                // files already in the destination are overwritten rather than skipped. A missing
                // destination gives 16, where robocopy would create it.
                errorLevel = Robocopy(Resolve(a[0]), Resolve(a[1]), output);
                break;
            case "rename":
            case "ren":
                errorLevel = FileCommand(a[0], () => File.Move(Resolve(a[0]), Path.Combine(Path.GetDirectoryName(Resolve(a[0])), a[1])));
                break;
            case "del":
            case "erase":
                errorLevel = FileCommand(a[0], () => File.Delete(Resolve(a[0])));
                break;
            default:
                errorLevel = External(tokens, output);
                break;
        }
        if (redirect == null)
        {
            Console.Write(output.ToString());
            Console.Out.Flush();
        }
        else if (redirect.ToLowerInvariant() != "nul")
        {
            File.WriteAllText(Resolve(redirect), output.ToString());
        }
    }

    static int FileCommand(string path, Action action)
    {
        if (!File.Exists(Resolve(path)))
        {
            Console.Error.WriteLine("Could Not Find " + path);
            return 1;
        }
        try
        {
            action();
        }
        catch (IOException)
        {
            Console.Error.WriteLine("A duplicate file name exists, or the file cannot be found.");
            return 1;
        }
        return 0;
    }

    /// <summary>
    /// robocopy SRC DST /e /r:0: the whole tree; exit code 1 when files were copied, 0 when none, plus 8
    /// when some could not be, 16 when a folder is missing. The system BCD store (device\bcdstore, a link
    /// to the BCD file of the system EFI partition) is held open by the system and cannot be copied.
    /// </summary>
    static int Robocopy(string source, string destination, StringWriter output)
    {
        if (!Directory.Exists(source) || !Directory.Exists(destination))
        {
            Console.Error.WriteLine("ERROR 2 (0x00000002) Accessing Directory " + (Directory.Exists(source) ? destination : source));
            return 16;
        }
        int copied = 0;
        int failed = 0;
        string store = RealPath(Path.Combine(Device, "bcdstore"));
        foreach (string file in Directory.GetFiles(source, "*", SearchOption.AllDirectories))
        {
            if (RealPath(file) == store)
            {
                output.WriteLine("ERROR 32 (0x00000020) Copying File " + file.Substring(source.TrimEnd('/').Length + 1));
                output.WriteLine("The process cannot access the file because it is being used by another process.");
                failed++;
                continue;
            }
            string target = Path.Combine(destination, file.Substring(source.TrimEnd('/').Length + 1));
            Directory.CreateDirectory(Path.GetDirectoryName(target));
            File.Copy(file, target, true);
            output.WriteLine("\t    New File\t\t" + new FileInfo(file).Length + "\t" + file.Substring(source.TrimEnd('/').Length + 1));
            copied++;
        }
        output.WriteLine("   Files :  " + (copied + failed) + "  Copied : " + copied + "  FAILED : " + failed);
        return (copied > 0 ? 1 : 0) + (failed > 0 ? 8 : 0);
    }

    static string RealPath(string path)
    {
        Process p = new Process();
        p.StartInfo.FileName = "readlink";
        p.StartInfo.Arguments = "-f '" + path + "'";
        p.StartInfo.UseShellExecute = false;
        p.StartInfo.RedirectStandardOutput = true;
        p.Start();
        string real = p.StandardOutput.ReadToEnd().Trim();
        p.WaitForExit();
        return real;
    }

    static int External(List<string> tokens, StringWriter output)
    {
        string program = null;
        // Only PATH, split on ':', is searched, and only the bare name and name.exe are tried; cmd
        // looks in the current folder first, splits PATH on ';' and tries every PATHEXT extension.
        foreach (string dir in (Environment.GetEnvironmentVariable("PATH") ?? "").Split(':'))
        {
            foreach (string candidate in new[] { tokens[0], tokens[0] + ".exe" })
            {
                if (program == null && dir != "" && File.Exists(Path.Combine(dir, candidate)))
                {
                    program = Path.Combine(dir, candidate);
                }
            }
        }
        if (program == null)
        {
            Console.Error.WriteLine("'" + tokens[0] + "' is not recognized as an internal or external command,");
            Console.Error.WriteLine("operable program or batch file.");
            return 9009;
        }
        Process p = new Process();
        p.StartInfo.FileName = program;
        // Mono splits the argument string as a shell does; single quotes keep each one as it is.
        p.StartInfo.Arguments = string.Join(" ", tokens.Skip(1).Select(t => "'" + t + "'"));
        p.StartInfo.UseShellExecute = false;
        p.StartInfo.RedirectStandardOutput = true;
        p.Start();
        output.Write(p.StandardOutput.ReadToEnd());
        p.WaitForExit();
        return p.ExitCode;
    }
}
