// Stand-in for the Windows task scheduler and its command-line program schtasks.exe, as TeraSync runs it:
//   schtasks /Create /TN name /TR "program args" /SC DAILY|WEEKLY|MONTHLY|ONCE [/MO n|FIRST..LAST] [/D days] [/M months]
//            /SD yyyy/MM/dd /ST HH:mm [/RU user] [/RP password] [/F]
//   schtasks /Query /TN name [/FO LIST /V]    schtasks /Delete /TN name /F    schtasks /Run /TN name
//   schtasks /Change /TN name /DISABLE|/ENABLE
// Each task is a file <ProgramFiles(x86)>/Tasks/<name>.task of key=value lines (the password is not kept).
// Two modes stand in for the scheduler service itself: "schtasks /Exec name" runs a task and records its
// result (what /Run starts), and "schtasks /Service" runs every task at its scheduled times until killed.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;

static class Schtasks
{
    static readonly string Folder = Path.Combine(Environment.GetEnvironmentVariable("ProgramFiles(x86)") ?? ".", "Tasks");
    static readonly string[] Days = { "SUN", "MON", "TUE", "WED", "THU", "FRI", "SAT" };
    static readonly string[] Weeks = { "FIRST", "SECOND", "THIRD", "FOURTH", "LAST" };
    const string NotRun = "267011";
    const string Time = "yyyy/MM/dd HH:mm:ss";

    static int Main(string[] args)
    {
        Dictionary<string, string> a = new Dictionary<string, string>();
        for (int i = 0; i < args.Length; i++)
        {
            a[args[i].ToUpperInvariant()] = i + 1 < args.Length && !args[i + 1].StartsWith("/") ? args[++i] : "";
        }
        string name = a.ContainsKey("/TN") ? a["/TN"] : a.ContainsKey("/EXEC") ? a["/EXEC"] : null;
        string file = name == null ? null : Path.Combine(Folder, name + ".task");
        Directory.CreateDirectory(Folder);
        if (a.ContainsKey("/SERVICE"))
        {
            return Service();
        }
        if (a.ContainsKey("/CREATE"))
        {
            if (File.Exists(file) && !a.ContainsKey("/F"))
            {
                return Fail("Cannot create a file when that file already exists.");
            }
            Dictionary<string, string> task = new Dictionary<string, string>();
            foreach (string[] k in new[] { new[] { "/TR", "Command" }, new[] { "/SC", "Schedule" }, new[] { "/MO", "Modifier" }, new[] { "/D", "Days" },
                new[] { "/M", "Months" }, new[] { "/SD", "StartDate" }, new[] { "/ST", "StartTime" }, new[] { "/RU", "RunAs" } })
            {
                // A missing /SD is stored as an empty value here, rather than defaulting to the
                // current date as schtasks does.
                task[k[1]] = a.ContainsKey(k[0]) ? a[k[0]] : "";
            }
            task["Created"] = DateTime.Now.ToString(Time);
            task["Status"] = "Ready";
            task["LastRun"] = "N/A";
            task["LastResult"] = NotRun;
            Save(file, task);
            Console.WriteLine("SUCCESS: The scheduled task \"" + name + "\" has successfully been created.");
            return 0;
        }
        if (file == null || !File.Exists(file))
        {
            return Fail("The system cannot find the file specified.");
        }
        Dictionary<string, string> t = Load(file);
        if (a.ContainsKey("/DELETE"))
        {
            // The task is deleted without asking even when /F is absent, whereas schtasks asks for
            // confirmation unless /F is given.
            File.Delete(file);
            Console.WriteLine("SUCCESS: The scheduled task \"" + name + "\" was successfully deleted.");
        }
        else if (a.ContainsKey("/CHANGE"))
        {
            // Only the enabled state changes here: /TR, /ST, /RU and the other /Change options
            // that schtasks accepts are ignored, and with neither /DISABLE nor /ENABLE the task
            // becomes Ready.
            t["Status"] = a.ContainsKey("/DISABLE") ? "Disabled" : "Ready";
            Save(file, t);
            Console.WriteLine("SUCCESS: The parameters of scheduled task \"" + name + "\" have been changed.");
        }
        else if (a.ContainsKey("/RUN"))
        {
            Start(name);
            Console.WriteLine("SUCCESS: Attempted to run the scheduled task \"" + name + "\".");
        }
        else if (a.ContainsKey("/EXEC"))
        {
            return Exec(file);
        }
        else
        {
            // The same fields are printed whatever /FO and /V say, unlike schtasks, whose default
            // output is a table and whose /V list has many more fields.
            DateTime? next = t["Status"] == "Disabled" ? null : Next(t, DateTime.Now);
            Console.WriteLine("TaskName:      \\" + name);
            Console.WriteLine("Next Run Time: " + (next.HasValue ? next.Value.ToString(Time) : "N/A"));
            Console.WriteLine("Status:        " + t["Status"]);
            Console.WriteLine("Last Run Time: " + t["LastRun"]);
            Console.WriteLine("Last Result:   " + t["LastResult"]);
            Console.WriteLine("Task To Run:   " + t["Command"]);
            Console.WriteLine("Run As User:   " + t["RunAs"]);
            Console.WriteLine("Schedule Type: " + t["Schedule"]);
        }
        return 0;
    }

    static int Fail(string message)
    {
        Console.Error.WriteLine("ERROR: " + message);
        return 1;
    }

    static Dictionary<string, string> Load(string file)
    {
        return File.ReadAllLines(file).Where(l => l.Contains("=")).ToDictionary(l => l.Substring(0, l.IndexOf('=')), l => l.Substring(l.IndexOf('=') + 1));
    }

    static void Save(string file, Dictionary<string, string> task)
    {
        File.WriteAllLines(file, task.Select(p => p.Key + "=" + p.Value).ToArray());
    }

    static void Start(string name)
    {
        Process p = new Process();
        p.StartInfo.FileName = Assembly.GetEntryAssembly().Location;
        p.StartInfo.Arguments = "/Exec \"" + name + "\"";
        p.StartInfo.UseShellExecute = false;
        p.Start();
    }

    /// <summary>Runs the task's command and records Running, then the time and exit code.</summary>
    static int Exec(string file)
    {
        Dictionary<string, string> t = Load(file);
        t["Status"] = "Running";
        t["LastRun"] = DateTime.Now.ToString(Time);
        Save(file, t);
        string command = t["Command"].Trim();
        int split = command.StartsWith("\"") ? command.IndexOf('"', 1) + 1 : command.IndexOf(' ');
        Process p = new Process();
        p.StartInfo.FileName = (split > 0 ? command.Substring(0, split) : command).Trim('"');
        p.StartInfo.Arguments = split > 0 ? command.Substring(split).Trim() : "";
        p.StartInfo.UseShellExecute = false;
        int result;
        try
        {
            p.Start();
            p.WaitForExit();
            result = p.ExitCode;
        }
        catch (Exception e)
        {
            Console.Error.WriteLine(e.Message);
            result = 2;
        }
        if (File.Exists(file))
        {
            t = Load(file);
            t["Status"] = t["Status"] == "Disabled" ? "Disabled" : "Ready";
            t["LastResult"] = result.ToString();
            Save(file, t);
        }
        return result;
    }

    /// <summary>Whether the schedule runs the task on this day.</summary>
    static bool Due(Dictionary<string, string> t, DateTime day)
    {
        DateTime start = DateTime.ParseExact(t["StartDate"], "yyyy/MM/dd", CultureInfo.InvariantCulture);
        int every = int.TryParse(t["Modifier"], out every) ? every : 1;
        string weekday = Days[(int)day.DayOfWeek];
        t["Days"] = t["Days"].ToUpperInvariant();
        t["Modifier"] = t["Modifier"].ToUpperInvariant();
        bool month = t["Months"].Split(',').Contains(CultureInfo.InvariantCulture.DateTimeFormat.GetAbbreviatedMonthName(day.Month).ToUpperInvariant(), StringComparer.OrdinalIgnoreCase);
        if (day < start)
        {
            return false;
        }
        switch (t["Schedule"].ToUpperInvariant())
        {
            case "ONCE":
                return day == start;
            case "DAILY":
                return (day - start).Days % every == 0;
            case "WEEKLY":
                return t["Days"].Split(',').Contains(weekday) && (day - start.AddDays(-(int)start.DayOfWeek)).Days / 7 % every == 0;
            case "MONTHLY":
                int week = Array.IndexOf(Weeks, t["Modifier"]);
                if (week < 0)
                {
                    return month && t["Days"].Split(',').Contains(day.Day.ToString());
                }
                return month && t["Days"].Split(',').Contains(weekday) && (week == 4 ? day.AddDays(7).Month != day.Month : (day.Day - 1) / 7 == week);
        }
        // MINUTE, HOURLY, ONSTART, ONLOGON, ONIDLE and the other schedule types are never due
        // here, though schtasks supports them.
        return false;
    }

    /// <summary>The first scheduled time after the given time, within a year and a month.</summary>
    static DateTime? Next(Dictionary<string, string> t, DateTime after)
    {
        TimeSpan at = TimeSpan.ParseExact(t["StartTime"], "hh\\:mm", CultureInfo.InvariantCulture);
        for (DateTime day = after.Date; day < after.Date.AddDays(400); day = day.AddDays(1))
        {
            if (day + at > after && Due(t, day))
            {
                return day + at;
            }
        }
        return null;
    }

    /// <summary>The scheduler service: each half minute, starts every enabled task whose time has come since its creation and last run.</summary>
    static int Service()
    {
        while (true)
        {
            foreach (string file in Directory.GetFiles(Folder, "*.task"))
            {
                Dictionary<string, string> t = Load(file);
                DateTime last = t["LastRun"] == "N/A" ? DateTime.ParseExact(t["Created"], Time, null) : DateTime.ParseExact(t["LastRun"], Time, null);
                DateTime? next = Next(t, last);
                // A start time missed while the service was not running still starts the task
                // once, late, here, whereas the Windows scheduler skips missed start times by
                // default.
                if (t["Status"] == "Ready" && next.HasValue && next.Value <= DateTime.Now)
                {
                    Start(Path.GetFileNameWithoutExtension(file));
                }
            }
            Thread.Sleep(30000);
        }
    }
}
