/*
 * Builds the drive list for the RAID tool from three WMI classes. Win32_DiskDrive gives each
 * drive's bus, disk number, model and size, and a HardDrive is made for it. Win32_DiskPartition
 * then takes each partition off that drive's unpartitioned bytes and marks GPT drives.
 * Win32_LogicalDiskToPartition adds the volume letters. Each drive is held in two maps: one sorted
 * by (bus, disk number) for the result, and one keyed by disk number so the later two passes can
 * find it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Management;
using ValbetiaSettingFileLibrary;

namespace RAIDBuilder
{
    /// <summary>
    /// One drive of the list.
    /// </summary>
    class HardDrive
    {
        private int scsiBus;
        private int index;
        private bool isGPT;
        private ulong sizeGB;
        private ulong sectorSize;
        private ulong unLogicalSize;
        private string model;
        private List<string> driveLetter = new List<string>();

        public HardDrive(int scsiBus, int index, string model, ulong size, ulong sectorSize)
        {
            this.scsiBus = scsiBus;
            this.index = index;
            this.model = model;
            // Integer division by 2^30 truncates, so 500107862016 bytes gives 465.
            this.sizeGB = size / 1073741824;
            this.sectorSize = sectorSize;
            // Starts as the whole drive, and AddPartition takes each partition off it.
            this.unLogicalSize = size;
        }

        public int GetSCSIBus() { return scsiBus; }

        /// <summary>The disk number diskpart selects the drive by.</summary>
        public int GetIndex() { return index; }

        public bool GetIsGPT() { return isGPT; }

        public ulong GetSizeGB() { return sizeGB; }

        public ulong GetSectorSize() { return sectorSize; }

        /// <summary>The bytes no partition takes.</summary>
        public ulong GetUnLogicalSize() { return unLogicalSize; }

        public string GetModel() { return model; }

        /// <summary>The letters ("C:") of the volumes on the drive.</summary>
        public string[] GetDriveLetter() { return driveLetter.ToArray(); }

        internal void AddPartition(string type, ulong size)
        {
            if (type.StartsWith("GPT"))
            {
                isGPT = true;
            }
            // Clamped at 0 because ulong subtraction would wrap if the partitions add up to more
            // than the drive.
            unLogicalSize = unLogicalSize > size ? unLogicalSize - size : 0;
        }

        internal void AddDriveLetter(string letter)
        {
            // Duplicates are dropped, so each letter is listed once.
            if (!driveLetter.Contains(letter))
            {
                driveLetter.Add(letter);
            }
        }
    }

    /// <summary>
    /// The drives of the unit, from WMI.
    /// </summary>
    class DiskInfomation
    {
        /// <summary>
        /// Returns the HardDrive of every drive, in rising bus order, drives on one bus by disk
        /// number. With powerOnOnly the bays marked as switched off (micon\etc\hdoff-N) are left out.
        /// </summary>
        public ArrayList GetDiskinfomation(bool powerOnOnly)
        {
            SortedList<Tuple<int, int>, HardDrive> drives = new SortedList<Tuple<int, int>, HardDrive>();
            Dictionary<int, HardDrive> byIndex = new Dictionary<int, HardDrive>();

            foreach (ManagementObject disk in new ManagementClass("Win32_DiskDrive").GetInstances())
            {
                int bus = Convert.ToInt32(disk["SCSIBus"]);
                // The off marker is looked up by bus + 1, so bus 0 checks marker 1.
                if (powerOnOnly && HdOffFile.Exists(bus + 1))
                {
                    continue;
                }
                HardDrive hdd = new HardDrive(bus, Convert.ToInt32(disk["Index"]), (string)disk["Model"],
                    Convert.ToUInt64(disk["Size"]), Convert.ToUInt64(disk["BytesPerSector"]));
                // A repeated key replaces the earlier drive.
                drives[Tuple.Create(bus, hdd.GetIndex())] = hdd;
                byIndex[hdd.GetIndex()] = hdd;
            }

            HardDrive found;
            foreach (ManagementObject partition in new ManagementClass("Win32_DiskPartition").GetInstances())
            {
                // Partitions of drives skipped as powered off find no entry and are ignored.
                if (byIndex.TryGetValue(Convert.ToInt32(partition["DiskIndex"]), out found))
                {
                    found.AddPartition((string)partition["Type"], Convert.ToUInt64(partition["Size"]));
                }
            }

            // Antecedent names the partition ("...DeviceID=\"Disk #0, Partition #1\""), Dependent
            // the logical disk ("...DeviceID=\"C:\"").
            foreach (ManagementObject link in new ManagementClass("Win32_LogicalDiskToPartition").GetInstances())
            {
                string partition = (string)link["Antecedent"];
                string logical = (string)link["Dependent"];
                // From "Disk #0, Partition #1" the text after the first '#' is "0, Partition #1",
                // and the part before the comma parses to 0.
                int index = int.Parse(partition.Substring(partition.IndexOf('#') + 1).Split(',')[0]);
                if (byIndex.TryGetValue(index, out found))
                {
                    // 10 is the length of DeviceID=" so the two characters after it, such as "C:",
                    // are the letter.
                    found.AddDriveLetter(logical.Substring(logical.IndexOf("DeviceID=\"") + 10, 2));
                }
            }
            return new ArrayList(new List<HardDrive>(drives.Values));
        }
    }
}
