// Part of the diskpart stand-in: the commands of RAIDBuilder's scripts over the same device/disks.txt.
// SELECT VOLUME/PARTITION, SELECT DISK M0 (the missing member of a mirror), CONVERT BASIC/MBR/GPT/
// DYNAMIC, CLEAN, CREATE VOLUME SIMPLE/RAID/STRIPE, CREATE PARTITION EFI/MSR, DELETE PARTITION, ADD,
// EXTEND, BREAK, DEL DISK, FORMAT, ASSIGN, REMOVE, DETAIL VOLUME. It adds the keys diskN.parts,
// diskN.partK.type/size (MB)/letter, volumeN.disks (e.g. "0,M0") and missing (1 while a disk M0 exists).
// A letter given to a partition is the folder device\drives\X, linked to device\volumes\hddB-partK;
// the letters on each disk go to device/board.txt (hddB.letters) as WMI reports them. Adding a mirror
// to the boot volume adds its secondary-plex entries to the BCD store, as Windows does.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Devices;

namespace Diskpart
{
    static class Raid
    {
        static int volume = -1;
        static int partition = -1;
        static bool onPartition;

        /// <summary>null when the command is not one of these; else "" done, or the error text.</summary>
        public static string Run(DeviceFile state, string command, ref int disk)
        {
            Match m;
            string d = "disk" + disk + ".";
            if (command == "SELECT DISK M0")
            {
                if (state.Get("missing", "0") != "1") return "The disk you specified is not valid.";
                disk = -2;
                Console.WriteLine("Disk M0 is now the selected disk.");
                return "";
            }
            if ((m = Regex.Match(command, "^SELECT VOLUME ([A-Z0-9]+):?$")).Success)
            {
                return SelectVolume(state, m.Groups[1].Value, ref disk);
            }
            if (!Regex.IsMatch(command, "^(SELECT PARTITION|CONVERT|CLEAN|CREATE|DELETE PARTITION|ADD|EXTEND|BREAK|DEL DISK|FORMAT|ASSIGN|REMOVE|DETAIL VOLUME)"))
            {
                return null;
            }
            if (command == "DEL DISK")
            {
                if (disk != -2) return "There is no disk selected.";
                if (Enumerable.Range(0, state.GetInt("volumes", 0)).Any(v => Disks(state, v).Contains("M0"))) return "The disk is in use by a volume.";
                state.Set("missing", 0);
                disk = -1;
                Console.WriteLine("DiskPart deleted the missing disk.");
                return "";
            }
            if ((m = Regex.Match(command, "^BREAK DISK=?\\s*(\\S+)")).Success)
            {
                if (volume < 0) return "There is no volume selected.";
                List<string> members = Disks(state, volume);
                if (state.Get("volume" + volume + ".type", "") != "Mirror" || !members.Remove(m.Groups[1].Value)) return "The volume is not a mirror on that disk.";
                SetVolume(state, volume, "Simple", members, "Healthy");
                Console.WriteLine("DiskPart successfully broke the mirror volume.");
                return "";
            }
            if (command == "DETAIL VOLUME")
            {
                if (volume < 0) return "There is no volume selected.";
                Console.WriteLine("  Disk ###  Status         Size     Free     Dyn  Gpt");
                Console.WriteLine("  --------  -------------  -------  -------  ---  ---");
                foreach (string member in Disks(state, volume))
                {
                    string md = "disk" + member + ".";
                    Console.WriteLine("* Disk {0,-3}  {1,-13}  {2,7}  {3,7}  {4,-3}  {5,-3}", member, member == "M0" ? "Missing" : state.Get(md + "status", "Online"),
                        state.Get(md + "size", "0 B"), state.Get(md + "free", "0 B"), " *", state.GetBool(md + "gpt", false) ? " *" : "");
                }
                Console.WriteLine();
                Console.WriteLine("Volume Capacity    : " + state.Get("volume" + volume + ".size", "0 B"));
                Console.WriteLine("File System        : " + state.Get("volume" + volume + ".fs", "RAW"));
                return "";
            }
            if ((m = Regex.Match(command, "^FORMAT FS=(\\S+)")).Success)
            {
                // On a partition the FS value is not recorded and only its folder is emptied, and
                // LABEL, QUICK and the other options are ignored in both cases, whereas diskpart
                // records the file system and label it is given.
                if (onPartition && disk >= 0)
                {
                    string folder = PartitionFolder(state, disk, partition);
                    if (Directory.Exists(folder)) Directory.Delete(folder, true);
                    Directory.CreateDirectory(folder);
                }
                else if (volume >= 0) state.Set("volume" + volume + ".fs", m.Groups[1].Value);
                else return "There is no volume selected.";
                Console.WriteLine("  100 percent completed");
                Console.WriteLine("DiskPart successfully formatted the volume.");
                return "";
            }
            if ((m = Regex.Match(command, "^ASSIGN(?: LETTER=([A-Z]))?$")).Success)
            {
                string letter = m.Groups[1].Success ? m.Groups[1].Value : FreeLetter(state);
                if (Letters(state).Contains(letter)) return "The specified drive letter is not free to be assigned.";
                if (onPartition && disk >= 0)
                {
                    state.Set(d + "part" + partition + ".letter", letter);
                    Directory.CreateDirectory(PartitionFolder(state, disk, partition));
                    Directory.CreateDirectory(Drive(""));
                    Symlink(PartitionFolder(state, disk, partition), Drive(letter));
                }
                else if (volume >= 0) state.Set("volume" + volume + ".letter", letter);
                else return "There is no volume selected.";
                SyncLetters(state);
                Console.WriteLine("DiskPart successfully assigned the drive letter or mount point.");
                return "";
            }
            if (command == "REMOVE")
            {
                if (onPartition && disk >= 0)
                {
                    File.Delete(Drive(state.Get(d + "part" + partition + ".letter", "")));
                    state.Set(d + "part" + partition + ".letter", "");
                }
                else if (volume >= 0) state.Set("volume" + volume + ".letter", "");
                else return "There is no volume selected.";
                SyncLetters(state);
                Console.WriteLine("DiskPart successfully removed the drive letter or mount point.");
                return "";
            }
            if ((m = Regex.Match(command, "^CREATE VOLUME (SIMPLE|RAID|STRIPE)(.*)$")).Success)
            {
                return CreateVolume(state, m.Groups[1].Value, m.Groups[2].Value, disk);
            }
            if ((m = Regex.Match(command, "^(ADD|EXTEND) DISK\\s*=?\\s*(\\d+)")).Success)
            {
                if (volume < 0) return "There is no volume selected.";
                int target = int.Parse(m.Groups[2].Value);
                List<string> members = Disks(state, volume);
                bool add = m.Groups[1].Value == "ADD";
                // SIZE= is ignored here: EXTEND always takes all of the target disk's free space
                // and ADD takes the volume's size, whereas diskpart's EXTEND uses SIZE when it is
                // given.
                long size = add ? MB(state.Get("volume" + volume + ".size", "0 B")) : MB(state.Get("disk" + target + ".free", "0 B"));
                if (!state.GetBool("disk" + target + ".dyn", false)) return "The disk is not dynamic.";
                if (add && state.Get("volume" + volume + ".type", "") != "Simple") return "The volume cannot be mirrored.";
                if (MB(state.Get("disk" + target + ".free", "0 B")) < size || size == 0) return "There is not enough usable free space on the disk.";
                Take(state, target, size);
                members.Add(target.ToString());
                if (add)
                {
                    // The mirror keeps the Rebuild status until BREAK DISK, because this stub
                    // never moves it to Healthy as Windows does once the new copy is
                    // resynchronized.
                    SetVolume(state, volume, "Mirror", members, "Rebuild");
                    if (state.Get("volume" + volume + ".info", "") != "")
                    {
                        BcdStore.AddSecondaryPlex(state.Get("volume" + volume + ".letter", "") + ":");
                    }
                    Console.WriteLine("DiskPart succeeded in creating a mirror.");
                }
                else
                {
                    SetVolume(state, volume, "Spanned", members, "Healthy");
                    state.Set("volume" + volume + ".size", Display(MB(state.Get("volume" + volume + ".size", "0 B")) + size));
                    Console.WriteLine("DiskPart successfully extended the volume.");
                }
                SyncLetters(state);
                return "";
            }
            if (disk < 0)
            {
                return "There is no disk selected to set the state.";
            }
            if ((m = Regex.Match(command, "^SELECT PARTITION (\\d+)$")).Success)
            {
                int k = int.Parse(m.Groups[1].Value);
                if (k < 1 || k > state.GetInt(d + "parts", 0)) return "The partition you specified is not valid.";
                partition = k;
                onPartition = true;
                Console.WriteLine("Partition {0} is now the selected partition.", k);
                return "";
            }
            if (command == "CLEAN")
            {
                for (int k = 1; k <= state.GetInt(d + "parts", 0); k++)
                {
                    string folder = PartitionFolder(state, disk, k);
                    if (Directory.Exists(folder)) Directory.Delete(folder, true);
                }
                state.Set(d + "parts", 0);
                state.Set(d + "gpt", 0);
                state.Set(d + "dyn", 0);
                state.Set(d + "free", state.Get(d + "size", "0 B"));
                SyncLetters(state);
                Console.WriteLine("DiskPart succeeded in cleaning the disk.");
                return "";
            }
            if ((m = Regex.Match(command, "^CONVERT (BASIC|MBR|GPT|DYNAMIC)")).Success)
            {
                string self = disk.ToString();
                bool used = Enumerable.Range(0, state.GetInt("volumes", 0)).Any(v => Disks(state, v).Contains(self));
                string style = m.Groups[1].Value;
                if (style == "DYNAMIC")
                {
                    state.Set(d + "dyn", 1);
                    // A basic partition on the disk becomes a simple volume.
                    for (int v = 0; v < state.GetInt("volumes", 0); v++)
                    {
                        if (Disks(state, v).Contains(self) && state.Get("volume" + v + ".type", "") == "Partition") state.Set("volume" + v + ".type", "Simple");
                    }
                }
                else if (used || state.GetInt(d + "parts", 0) > 0 && style != "BASIC")
                {
                    return "The specified disk is not convertible. CDROMs and DVDs are examples of disks that are not convertible.";
                }
                else if (style == "BASIC")
                {
                    state.Set(d + "dyn", 0);
                }
                else
                {
                    state.Set(d + "gpt", style == "GPT");
                    if (style == "GPT")
                    {
                        // Windows puts a reserved (MSR) partition on a disk it converts to GPT.
                        AddPartition(state, disk, "msr", 128);
                    }
                }
                Console.WriteLine("DiskPart successfully converted the selected disk to {0} format.", style.ToLower());
                return "";
            }
            if ((m = Regex.Match(command, "^CREATE PARTITION (EFI|MSR) SIZE=(\\d+)")).Success)
            {
                long size = long.Parse(m.Groups[2].Value);
                if (MB(state.Get(d + "free", "0 B")) < size) return "There is not enough usable free space on specified disk(s) to create the volume.";
                partition = AddPartition(state, disk, m.Groups[1].Value.ToLower(), size);
                onPartition = true;
                Console.WriteLine("DiskPart succeeded in creating the specified partition.");
                return "";
            }
            if (command.StartsWith("DELETE PARTITION"))
            {
                // Any partition is deleted here, EFI and MSR included, and a trailing OVERRIDE has
                // no effect, whereas diskpart refuses to delete such protected partitions unless
                // OVERRIDE is given.
                if (!onPartition) return "There is no partition selected.";
                int parts = state.GetInt(d + "parts", 0);
                state.Set(d + "free", Display(MB(state.Get(d + "free", "0 B")) + long.Parse(state.Get(d + "part" + partition + ".size", "0"))));
                for (int k = partition; k < parts; k++)
                {
                    foreach (string key in new[] { ".type", ".size", ".letter" })
                    {
                        state.Set(d + "part" + k + key, state.Get(d + "part" + (k + 1) + key, ""));
                    }
                }
                state.Set(d + "parts", parts - 1);
                onPartition = false;
                Console.WriteLine("DiskPart successfully deleted the selected partition.");
                return "";
            }
            return null;
        }

        static string SelectVolume(DeviceFile state, string name, ref int disk)
        {
            for (int v = 0; v < state.GetInt("volumes", 0); v++)
            {
                if (state.Get("volume" + v + ".letter", "") == name || v.ToString() == name)
                {
                    volume = v;
                    onPartition = false;
                    Console.WriteLine("Volume {0} is the selected volume.", v);
                    return "";
                }
            }
            // A partition with a letter is a volume too.
            for (int n = 0; n < state.GetInt("disks", 0); n++)
            {
                for (int k = 1; k <= state.GetInt("disk" + n + ".parts", 0); k++)
                {
                    if (state.Get("disk" + n + ".part" + k + ".letter", "") == name)
                    {
                        disk = n;
                        partition = k;
                        onPartition = true;
                        Console.WriteLine("Volume {0} is the selected volume.", name);
                        return "";
                    }
                }
            }
            return "The volume you selected is not valid or does not exist.";
        }

        static string CreateVolume(DeviceFile state, string type, string rest, int disk)
        {
            Match size = Regex.Match(rest, "SIZE\\s*=\\s*(\\d+)");
            Match list = Regex.Match(rest, "DISK\\s*=?\\s*([\\d,]+)");
            List<string> members = list.Success ? list.Groups[1].Value.Split(',').ToList() : new List<string> { disk.ToString() };
            // The number of disks is not checked here, so RAID with one or two disks and STRIPE
            // with one disk are accepted, unlike diskpart, which needs at least three disks for
            // RAID-5 and two for a striped volume.
            if (members.Any(n => int.Parse(n) < 0 || int.Parse(n) >= state.GetInt("disks", 0) || !state.GetBool("disk" + n + ".dyn", false)))
            {
                return "The disk is not dynamic or not valid.";
            }
            long each = size.Success ? long.Parse(size.Groups[1].Value) : MB(state.Get("disk" + members[0] + ".free", "0 B"));
            if (members.Any(n => MB(state.Get("disk" + n + ".free", "0 B")) < each) || each == 0)
            {
                return "There is not enough usable free space on specified disk(s) to create the volume.";
            }
            foreach (string n in members)
            {
                Take(state, int.Parse(n), each);
            }
            volume = state.GetInt("volumes", 0);
            onPartition = false;
            state.Set("volumes", volume + 1);
            SetVolume(state, volume, type == "RAID" ? "RAID-5" : type == "STRIPE" ? "Stripe" : "Simple", members, "Healthy");
            long total = type == "RAID" ? each * (members.Count - 1) : type == "STRIPE" ? each * members.Count : each;
            state.Set("volume" + volume + ".size", Display(total));
            state.Set("volume" + volume + ".fs", "RAW");
            Console.WriteLine("DiskPart successfully created the volume.");
            return "";
        }

        static void SetVolume(DeviceFile state, int v, string type, List<string> members, string status)
        {
            state.Set("volume" + v + ".type", type);
            state.Set("volume" + v + ".disks", string.Join(",", members));
            state.Set("volume" + v + ".status", status);
        }

        static List<string> Disks(DeviceFile state, int v)
        {
            return state.Get("volume" + v + ".disks", "").Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).ToList();
        }

        static int AddPartition(DeviceFile state, int disk, string type, long size)
        {
            string d = "disk" + disk + ".";
            int k = state.GetInt(d + "parts", 0) + 1;
            state.Set(d + "parts", k);
            state.Set(d + "part" + k + ".type", type);
            state.Set(d + "part" + k + ".size", size);
            state.Set(d + "part" + k + ".letter", "");
            Take(state, disk, size);
            return k;
        }

        static void Take(DeviceFile state, int disk, long size)
        {
            state.Set("disk" + disk + ".free", Display(MB(state.Get("disk" + disk + ".free", "0 B")) - size));
        }

        /// <summary>Sizes are kept as diskpart prints them: "1863 GB", "100 MB", "0 B".</summary>
        public static long MB(string size)
        {
            string[] parts = size.Split(' ');
            long value = long.Parse(parts[0]);
            return parts[1] == "TB" ? value * 1048576 : parts[1] == "GB" ? value * 1024 : parts[1] == "MB" ? value : 0;
        }

        static string Display(long mb)
        {
            return mb <= 0 ? "0 B" : mb >= 10240 ? (mb / 1024) + " GB" : mb + " MB";
        }

        static List<string> Letters(DeviceFile state)
        {
            List<string> letters = new List<string>();
            for (int v = 0; v < state.GetInt("volumes", 0); v++) letters.Add(state.Get("volume" + v + ".letter", ""));
            for (int n = 0; n < state.GetInt("disks", 0); n++)
                for (int k = 1; k <= state.GetInt("disk" + n + ".parts", 0); k++) letters.Add(state.Get("disk" + n + ".part" + k + ".letter", ""));
            return letters;
        }

        static string FreeLetter(DeviceFile state)
        {
            List<string> used = Letters(state);
            return "DEFGHIJKLMNOPQRSTUVWXYZ".Select(c => c.ToString()).First(l => !used.Contains(l));
        }

        /// <summary>Writes each disk's letters (its volumes' and partitions') to its bay in board.txt.</summary>
        static void SyncLetters(DeviceFile state)
        {
            DeviceFile board = new DeviceFile("board.txt");
            for (int n = 0; n < state.GetInt("disks", 0); n++)
            {
                List<string> letters = new List<string>();
                for (int v = 0; v < state.GetInt("volumes", 0); v++)
                {
                    if (Disks(state, v).Contains(n.ToString()) && state.Get("volume" + v + ".letter", "") != "") letters.Add(state.Get("volume" + v + ".letter", "") + ":");
                }
                for (int k = 1; k <= state.GetInt("disk" + n + ".parts", 0); k++)
                {
                    if (state.Get("disk" + n + ".part" + k + ".letter", "") != "") letters.Add(state.Get("disk" + n + ".part" + k + ".letter", "") + ":");
                }
                board.Set("hdd" + (state.GetInt("disk" + n + ".path", n) + 1) + ".letters", string.Join(",", letters));
            }
        }

        static string PartitionFolder(DeviceFile state, int disk, int k)
        {
            return Path.Combine(BcdStore.Device, "volumes", "hdd" + (state.GetInt("disk" + disk + ".path", disk) + 1) + "-part" + k);
        }

        static string Drive(string letter)
        {
            return Path.Combine(BcdStore.Device, "drives", letter);
        }

        static void Symlink(string target, string link)
        {
            System.Diagnostics.Process.Start("ln", "-sfn '" + target + "' '" + link + "'").WaitForExit();
        }
    }
}
