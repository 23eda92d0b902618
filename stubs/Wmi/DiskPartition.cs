// Part of the WMI stand-in (see Management.cs): Win32_DiskPartition from the diskpart stand-in's
// device/disks.txt, the disk whose diskN.path is the bay: one instance for the space its partitions
// and volumes take (DiskIndex, Index, Type "GPT: Basic Data" on a GPT disk, Size in bytes).
using System;
using System.Collections.Generic;
using Devices;

namespace System.Management
{
    internal static partial class Providers
    {
        private static List<Dictionary<string, object>> DiskPartition()
        {
            List<Dictionary<string, object>> partitions = new List<Dictionary<string, object>>();
            DeviceFile disks = new DeviceFile("disks.txt");
            foreach (Dictionary<string, object> disk in DiskDrive())
            {
                for (int n = 0; n < int.Parse(disks.Get("disks", "0")); n++)
                {
                    string d = "disk" + n + ".";
                    if (disks.Get(d + "path", n.ToString()) != disk["SCSIBus"].ToString())
                    {
                        continue;
                    }
                    string[] free = disks.Get(d + "free", "0 B").Split(' ');
                    ulong freeBytes = ulong.Parse(free[0]) << (free[1] == "TB" ? 40 : free[1] == "GB" ? 30 : free[1] == "MB" ? 20 : 0);
                    ulong used = (ulong)disk["Size"] > freeBytes ? (ulong)disk["Size"] - freeBytes : 0;
                    if (used > 0 || disks.Get(d + "gpt", "0") == "1")
                    {
                        Dictionary<string, object> partition = new Dictionary<string, object>();
                        partition["DiskIndex"] = disk["Index"];
                        partition["Index"] = 0u;
                        partition["Type"] = disks.Get(d + "gpt", "0") == "1" ? "GPT: Basic Data" : "Installable File System";
                        partition["Size"] = used;
                        partitions.Add(partition);
                    }
                }
            }
            return partitions;
        }
    }
}
