// Stand-in for bcdedit.exe as RAIDBuilder's batch files run it: /import FILE [/clean], /enum all /v,
// /delete {id} [/f], /copy {id} /d "text", /set {id} element value..., /export FILE.
// The system store is the text file <ProgramFiles(x86)>\ExampleVendor\WSUtil\device\bcdstore, kept in
// the form /enum prints; a store file on a volume (P:\EFI\Microsoft\Boot\BCD) has the same form. A drive
// letter X: is the folder device\drives\X, which the diskpart stand-in assigns to a partition.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

static class Bcdedit
{
    const string Done = "The operation completed successfully.";

    static int Main(string[] args)
    {
        string command = args[0].ToLowerInvariant();
        try
        {
            if (command == "/import")
            {
                File.WriteAllText(BcdStore.SystemStore, BcdStore.Print(BcdStore.Load(BcdStore.Resolve(args[1]))));
                Console.WriteLine(Done);
                return 0;
            }
            List<BcdEntry> store = BcdStore.Load(BcdStore.SystemStore);
            if (command == "/enum")
            {
                Console.Write(BcdStore.Print(store));
                return 0;
            }
            if (command == "/export")
            {
                File.WriteAllText(BcdStore.Resolve(args[1]), BcdStore.Print(store));
                Console.WriteLine(Done);
                return 0;
            }
            BcdEntry entry = BcdStore.Find(store, args[1]);
            if (entry == null)
            {
                Console.WriteLine("The specified entry identifier is invalid.");
                Console.WriteLine("The parameter is incorrect.");
                return 1;
            }
            string guid = entry.Get("identifier");
            if (command == "/delete")
            {
                // Like bcdedit's default /cleanup: the entry also leaves every display order.
                store.Remove(entry);
                foreach (BcdEntry other in store)
                {
                    foreach (string[] e in other.Elements)
                    {
                        e[1] = string.Join(" ", e[1].Split(' ').Where(v => !string.Equals(v, guid, StringComparison.OrdinalIgnoreCase)));
                    }
                }
            }
            else if (command == "/copy" && args.Length > 3 && args[2].ToLowerInvariant() == "/d")
            {
                BcdEntry copy = BcdStore.Copy(store, entry, args[3]);
                File.WriteAllText(BcdStore.SystemStore, BcdStore.Print(store));
                Console.WriteLine("The entry was successfully copied to " + copy.Get("identifier") + ".");
                return 0;
            }
            else if (command == "/set" && args.Length > 3)
            {
                entry.Set(args[2].ToLowerInvariant(), string.Join(" ", args.Skip(3)));
            }
            else
            {
                Console.WriteLine("The parameter is incorrect.");
                return 1;
            }
            File.WriteAllText(BcdStore.SystemStore, BcdStore.Print(store));
            Console.WriteLine(Done);
            return 0;
        }
        catch (Exception e)
        {
            Console.WriteLine("The boot configuration data store could not be opened.");
            Console.WriteLine(e.Message);
            return 1;
        }
    }
}
