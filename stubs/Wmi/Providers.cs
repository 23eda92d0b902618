// Stand-in for WMI: where each class's instances come from (see Management.cs).
// Disks are the bays of the device stand-in (device/board.txt: hddN.present, hddN.power, hddN.model,
// hddN.capacity; this stand-in also reads hddN.serial, hddN.signature and hddN.letters, e.g.
// "C:,D:"), as many as the feature settings give the board (<PLATFORM_TYPE><boardId>MaxHdd). The device
// stand-in's DeviceFile reads these KEY=value files, the feature settings and /etc/os-release by their full path.
using System;
using System.Collections.Generic;
using System.IO;
using Devices;

namespace System.Management
{
    internal static partial class Providers
    {
        internal static readonly Dictionary<string, Func<List<Dictionary<string, object>>>> Classes =
            new Dictionary<string, Func<List<Dictionary<string, object>>>>(StringComparer.OrdinalIgnoreCase)
        {
            { "Win32_OperatingSystem", OperatingSystem },
            { "Win32_DiskDrive", DiskDrive },
            { "Win32_LogicalDiskToPartition", LogicalDiskToPartition },
            { "Win32_DiskPartition", DiskPartition },
        };

        /// <summary>Caption from /etc/os-release, Version the kernel release; no service pack.
        /// The root file system is the system drive C:.</summary>
        private static List<Dictionary<string, object>> OperatingSystem()
        {
            Dictionary<string, object> os = new Dictionary<string, object>();
            os["Caption"] = new DeviceFile("/etc/os-release").Get("PRETTY_NAME", "").Trim('"');
            os["Version"] = File.ReadAllText("/proc/sys/kernel/osrelease").Trim();
            os["SystemDrive"] = "C:";
            return new List<Dictionary<string, object>> { os };
        }

        /// <summary>The disks present and powered; the disk number (Index) is the 0-based bay, as the
        /// diskpart stand-in numbers them.</summary>
        private static List<Dictionary<string, object>> DiskDrive()
        {
            List<Dictionary<string, object>> disks = new List<Dictionary<string, object>>();
            DeviceFile board = new DeviceFile("board.txt");
            for (int bay = 1; bay <= MaxHdd(board); bay++)
            {
                string hdd = "hdd" + bay + ".";
                if (board.Get(hdd + "present", "1") != "1" || board.Get(hdd + "power", "1") != "1")
                {
                    continue;
                }
                Dictionary<string, object> disk = new Dictionary<string, object>();
                disk["Index"] = (uint)(bay - 1);
                disk["SCSIBus"] = (uint)(bay - 1);
                disk["Model"] = board.Get(hdd + "model", "HD-2000");
                disk["Size"] = ulong.Parse(board.Get(hdd + "capacity", "2000398934016"));
                disk["BytesPerSector"] = uint.Parse(board.Get(hdd + "sector", "512"));
                disk["SerialNumber"] = board.Get(hdd + "serial", "SN" + bay.ToString("D6"));
                disk["Signature"] = uint.Parse(board.Get(hdd + "signature", (0x5EED0000 + bay).ToString()));
                disk["Letters"] = board.Get(hdd + "letters", "");
                disks.Add(disk);
            }
            return disks;
        }

        /// <summary>One link a drive letter: partition "Disk #Index, Partition #n" to logical disk.</summary>
        private static List<Dictionary<string, object>> LogicalDiskToPartition()
        {
            List<Dictionary<string, object>> links = new List<Dictionary<string, object>>();
            foreach (Dictionary<string, object> disk in DiskDrive())
            {
                string[] letters = ((string)disk["Letters"]).Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                for (int i = 0; i < letters.Length; i++)
                {
                    Dictionary<string, object> link = new Dictionary<string, object>();
                    link["Antecedent"] = "\\\\.\\root\\cimv2:Win32_DiskPartition.DeviceID=\"Disk #" + disk["Index"] + ", Partition #" + i + "\"";
                    link["Dependent"] = "\\\\.\\root\\cimv2:Win32_LogicalDisk.DeviceID=\"" + letters[i].Trim() + "\"";
                    links.Add(link);
                }
            }
            return links;
        }

        private static int MaxHdd(DeviceFile board)
        {
            DeviceFile feature = new DeviceFile(Root("micon", "etc", "feature.txt"));
            return int.Parse(feature.Get(feature.Get("PLATFORM_TYPE", "Kiri") + board.Get("boardId", "2") + "MaxHdd", "12"));
        }

        private static string Root(params string[] names)
        {
            return Path.Combine(Environment.GetEnvironmentVariable("ProgramFiles(x86)") ?? "", Path.Combine("ExampleVendor", "WSUtil", Path.Combine(names)));
        }
    }
}
