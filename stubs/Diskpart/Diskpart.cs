// Stand-in for diskpart.exe run as `diskpart /s <script>`: runs the script's RESCAN, LIST VOLUME,
// LIST DISK, SELECT DISK n, DETAIL DISK and EXIT over the disks and volumes kept in device/disks.txt
// (disks=N, diskN.status/size/free/dyn/gpt/path/model; volumes=N, volumeN.letter/label/fs/type/
// size/status/info), printing them as diskpart does. An unknown command stops the script with exit 1.
using System;
using System.IO;
using Devices;

namespace Diskpart
{
    static class Program
    {
        static int Main(string[] args)
        {
            if (args.Length != 2 || args[0].ToLower() != "/s")
            {
                Console.Error.WriteLine("usage: diskpart /s <script>");
                return 2;
            }
            DeviceFile state = new DeviceFile("disks.txt");
            int selected = -1;
            Console.WriteLine();
            Console.WriteLine("DiskPart (stand-in)");
            foreach (string line in File.ReadAllLines(args[1]))
            {
                string[] words = line.Trim().ToUpper().Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                string command = String.Join(" ", words);
                Console.WriteLine();
                // The commands of RAIDBuilder's scripts (DiskpartRaid.cs); NOERR goes on after an error.
                string raid = Raid.Run(state, command, ref selected);
                if (raid != null)
                {
                    Console.WriteLine(raid);
                    if (raid != "" && !command.EndsWith(" NOERR"))
                    {
                        return 1;
                    }
                }
                else if (command == "")
                {
                    continue;
                }
                else if (command == "EXIT")
                {
                    Console.WriteLine("Leaving DiskPart...");
                    return 0;
                }
                else if (command == "RESCAN")
                {
                    Console.WriteLine("DiskPart has finished scanning your configuration.");
                }
                else if (command == "LIST VOLUME")
                {
                    Console.WriteLine("  Volume ###  Ltr  Label        Fs     Type        Size     Status     Info");
                    Console.WriteLine("  ----------  ---  -----------  -----  ----------  -------  ---------  --------");
                    for (int n = 0; n < state.GetInt("volumes", 0); n++)
                    {
                        string v = "volume" + n + ".";
                        Console.WriteLine("  Volume {0,-3}  {1,-3}  {2,-11}  {3,-5}  {4,-10}  {5,7}  {6,-9}  {7,-8}", n, state.Get(v + "letter", ""),
                            state.Get(v + "label", ""), state.Get(v + "fs", "NTFS"), state.Get(v + "type", "Partition"), state.Get(v + "size", "0 B"),
                            state.Get(v + "status", "Healthy"), state.Get(v + "info", ""));
                    }
                }
                else if (command == "LIST DISK")
                {
                    Console.WriteLine("  Disk ###  Status         Size     Free     Dyn  Gpt");
                    Console.WriteLine("  --------  -------------  -------  -------  ---  ---");
                    for (int n = 0; n < state.GetInt("disks", 0); n++)
                    {
                        string d = "disk" + n + ".";
                        Console.WriteLine("  Disk {0,-3}  {1,-13}  {2,7}  {3,7}  {4,-3}  {5,-3}", n, state.Get(d + "status", "Online"),
                            state.Get(d + "size", "0 B"), state.Get(d + "free", "0 B"), state.GetBool(d + "dyn", false) ? " *" : "", state.GetBool(d + "gpt", false) ? " *" : "");
                    }
                }
                else if (words.Length == 3 && command.StartsWith("SELECT DISK "))
                {
                    int n;
                    if (!int.TryParse(words[2], out n) || n < 0 || n >= state.GetInt("disks", 0))
                    {
                        Console.WriteLine("The disk you specified is not valid.");
                        return 1;
                    }
                    selected = n;
                    Console.WriteLine("Disk {0} is now the selected disk.", n);
                }
                else if (command == "DETAIL DISK")
                {
                    if (selected < 0)
                    {
                        Console.WriteLine("There is no disk selected.");
                        return 1;
                    }
                    string d = "disk" + selected + ".";
                    Console.WriteLine(state.Get(d + "model", "HD-2000"));
                    // Disk ID here is the disk number plus one in eight hex digits (disk 1 gives
                    // 00000002), and Type, Target and LUN ID are fixed, whereas diskpart prints
                    // the disk's own signature or GUID, its bus type and its address.
                    Console.WriteLine("Disk ID : {0:X8}", selected + 1);
                    Console.WriteLine("Type    : SATA");
                    Console.WriteLine("Status  : " + state.Get(d + "status", "Online"));
                    Console.WriteLine("Path    : " + state.GetInt(d + "path", selected));
                    Console.WriteLine("Target  : 0");
                    Console.WriteLine("LUN ID  : 0");
                }
                else
                {
                    // Command words must be written in full and a REM line counts as unknown here,
                    // unlike diskpart, which accepts shortened words such as SEL DIS and skips REM
                    // comment lines.
                    Console.WriteLine("The command " + line.Trim() + " is not known.");
                    return 1;
                }
            }
            return 0;
        }
    }
}
