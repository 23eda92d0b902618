// Part of the bcdedit stand-in (see Bcdedit.cs): the store, kept as text in the form /enum prints.
// The diskpart stand-in uses it too, to add the secondary-plex entries when the boot volume is mirrored.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

public class BcdEntry
{
    public string Type;
    public List<string[]> Elements = new List<string[]>();

    public string Get(string name)
    {
        string[] e = Elements.Find(x => x[0] == name);
        return e == null ? null : e[1];
    }

    public void Set(string name, string value)
    {
        string[] e = Elements.Find(x => x[0] == name);
        if (e == null)
        {
            Elements.Add(new[] { name, value });
        }
        else
        {
            e[1] = value;
        }
    }
}

public static class BcdStore
{
    public static readonly string Device = Path.Combine(Environment.GetEnvironmentVariable("ProgramFiles(x86)") ?? ".", "ExampleVendor", "WSUtil", "device");
    public static readonly string SystemStore = Path.Combine(Device, "bcdstore");

    static readonly Dictionary<string, string> WellKnown = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
    {
        { "{fwbootmgr}", "{a5a30fa2-3d06-4e9f-b5f4-a01df9d1fcba}" },
        { "{bootmgr}", "{9dea862c-5cdd-4e70-acc1-f32b344d4795}" },
    };

    /// <summary>A Windows path on this machine: "X:\a\b" lies in the folder of drive X.</summary>
    public static string Resolve(string path)
    {
        if (path.Length > 1 && path[1] == ':')
        {
            path = Path.Combine(Device, "drives", path.Substring(0, 1).ToUpperInvariant()) + path.Substring(2);
        }
        return path.Replace('\\', '/');
    }

    public static List<BcdEntry> Load(string file)
    {
        List<BcdEntry> store = new List<BcdEntry>();
        BcdEntry entry = null;
        foreach (string line in File.ReadAllLines(file))
        {
            if (line.Trim() == "")
            {
                entry = null;
            }
            else if (entry == null)
            {
                entry = new BcdEntry { Type = line.Trim() };
                store.Add(entry);
            }
            else if (!line.StartsWith("---"))
            {
                int gap = line.IndexOf(' ');
                entry.Elements.Add(gap < 0 ? new[] { line, "" } : new[] { line.Substring(0, gap), line.Substring(gap).Trim() });
            }
        }
        return store;
    }

    public static string Print(List<BcdEntry> store)
    {
        StringBuilder sb = new StringBuilder();
        foreach (BcdEntry entry in store)
        {
            sb.AppendLine().AppendLine(entry.Type).AppendLine(new string('-', entry.Type.Length));
            foreach (string[] e in entry.Elements)
            {
                sb.AppendLine(e[0].PadRight(24) + e[1]);
            }
        }
        return sb.ToString();
    }

    public static BcdEntry Find(List<BcdEntry> store, string id)
    {
        string guid;
        // Only {fwbootmgr} and {bootmgr} are turned into GUIDs here; other well-known names that
        // bcdedit accepts, such as {current} and {default}, are not, so they match only an entry
        // whose identifier text is that same name.
        if (WellKnown.TryGetValue(id, out guid))
        {
            id = guid;
        }
        return store.Find(e => string.Equals(e.Get("identifier"), id, StringComparison.OrdinalIgnoreCase));
    }

    public static BcdEntry Copy(List<BcdEntry> store, BcdEntry source, string description)
    {
        BcdEntry copy = new BcdEntry { Type = source.Type };
        copy.Elements = source.Elements.ConvertAll(e => (string[])e.Clone());
        copy.Set("identifier", "{" + Guid.NewGuid() + "}");
        copy.Set("description", description);
        store.Add(copy);
        return copy;
    }

    /// <summary>
    /// What Windows does when a mirror is added to the boot volume: each loader and resume entry
    /// of that volume gets a copy named "... - secondary plex".
    /// </summary>
    public static void AddSecondaryPlex(string letter)
    {
        List<BcdEntry> store = Load(SystemStore);
        foreach (BcdEntry entry in store.ToArray())
        {
            if ((entry.Type == "Windows Boot Loader" || entry.Type == "Resume from Hibernate") &&
                string.Equals(entry.Get("device"), "partition=" + letter, StringComparison.OrdinalIgnoreCase))
            {
                Copy(store, entry, entry.Get("description") + " - secondary plex");
            }
        }
        File.WriteAllText(SystemStore, Print(store));
    }
}
