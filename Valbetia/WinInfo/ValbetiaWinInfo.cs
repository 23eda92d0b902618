using System;
using System.Collections.Generic;
using System.Management;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Text.RegularExpressions;

namespace ValbetiaWinInfoLibrary
{
    /// <summary>
    /// One network adapter; the addresses are the first IPv4 ones, "" when it has none.
    /// </summary>
    public class WinNicInfo
    {
        public OperationalStatus operationalStatus;
        public string name = "";
        public string ipv4Address = "";
        public string ipv4Mask = "";
        public string gateway = "";
    }

    /// <summary>
    /// One disk as Windows sees it (Win32_DiskDrive): SCSIBus is the 0-based bay, Index the
    /// Windows disk number, Size in GB.
    /// </summary>
    public class WinSmartInfo
    {
        public int SCSIBus;
        public int Index;
        public string Model = "";
        public string Signature = "";
        public double Size;
        public string SerialNumber = "";
    }

    /// <summary>
    /// A drive letter ("C:") and the bay of the disk it lies on.
    /// </summary>
    public class DriveLetterInfo
    {
        public int SCSIBus;
        public string letter = "";
    }

    public static class ValbetiaWinInfo
    {
        /// <summary>
        /// The network adapters, loopback and tunnels left out, in the system's order.
        /// </summary>
        public static List<WinNicInfo> GetNicInfo()
        {
            List<WinNicInfo> list = new List<WinNicInfo>();
            foreach (NetworkInterface nic in NetworkInterface.GetAllNetworkInterfaces())
            {
                if (nic.NetworkInterfaceType == NetworkInterfaceType.Loopback || nic.NetworkInterfaceType == NetworkInterfaceType.Tunnel)
                {
                    continue;
                }
                WinNicInfo info = new WinNicInfo();
                info.operationalStatus = nic.OperationalStatus;
                info.name = nic.Name;
                IPInterfaceProperties properties = nic.GetIPProperties();
                foreach (UnicastIPAddressInformation address in properties.UnicastAddresses)
                {
                    if (address.Address.AddressFamily == AddressFamily.InterNetwork)
                    {
                        info.ipv4Address = address.Address.ToString();
                        info.ipv4Mask = address.IPv4Mask.ToString();
                        break;
                    }
                }
                foreach (GatewayIPAddressInformation gateway in properties.GatewayAddresses)
                {
                    if (gateway.Address.AddressFamily == AddressFamily.InterNetwork)
                    {
                        info.gateway = gateway.Address.ToString();
                        break;
                    }
                }
                list.Add(info);
            }
            return list;
        }

        /// <summary>
        /// The disks Windows sees now (Win32_DiskDrive).
        /// </summary>
        public static List<WinSmartInfo> GetSmartInfo()
        {
            List<WinSmartInfo> list = new List<WinSmartInfo>();
            foreach (ManagementObject disk in new ManagementClass("Win32_DiskDrive").GetInstances())
            {
                WinSmartInfo info = new WinSmartInfo();
                info.SCSIBus = Convert.ToInt32(disk["SCSIBus"]);
                info.Index = Convert.ToInt32(disk["Index"]);
                info.Model = Convert.ToString(disk["Model"]);
                info.Signature = Convert.ToString(disk["Signature"]);
                info.Size = Convert.ToUInt64(disk["Size"]) / (1024.0 * 1024 * 1024);
                info.SerialNumber = Convert.ToString(disk["SerialNumber"]);
                list.Add(info);
            }
            return list;
        }

        /// <summary>
        /// Every drive letter and the bay of its disk, from the partition each logical disk lies
        /// on (Win32_LogicalDiskToPartition: "Disk #N, Partition #M" to "C:").
        /// </summary>
        public static List<DriveLetterInfo> GetDriveLetterInfo()
        {
            Dictionary<int, int> indexToBus = new Dictionary<int, int>();
            foreach (WinSmartInfo disk in GetSmartInfo())
            {
                indexToBus[disk.Index] = disk.SCSIBus;
            }
            List<DriveLetterInfo> list = new List<DriveLetterInfo>();
            foreach (ManagementObject link in new ManagementClass("Win32_LogicalDiskToPartition").GetInstances())
            {
                Match disk = Regex.Match(Convert.ToString(link["Antecedent"]), "Disk #(\\d+)");
                Match letter = Regex.Match(Convert.ToString(link["Dependent"]), "DeviceID=\"([A-Z]:)\"");
                int bus;
                if (disk.Success && letter.Success && indexToBus.TryGetValue(int.Parse(disk.Groups[1].Value), out bus))
                {
                    DriveLetterInfo info = new DriveLetterInfo();
                    info.SCSIBus = bus;
                    info.letter = letter.Groups[1].Value;
                    list.Add(info);
                }
            }
            return list;
        }

        /// <summary>
        /// The letter of the drive Windows runs from, e.g. "C:".
        /// </summary>
        public static string GetSystemDriveLetter()
        {
            foreach (ManagementObject os in new ManagementClass("Win32_OperatingSystem").GetInstances())
            {
                return Convert.ToString(os["SystemDrive"]);
            }
            return "";
        }
    }
}
