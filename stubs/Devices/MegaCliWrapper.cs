// Stand-in for the RAID controller wrapper (MegaCliWrapperLibrary): physical and logical drive
// states, read from and written to device/raid.txt (pdN.* for bay N, ldN.* for logical drive N).
// Like the wrapper, it signals failure by throwing (a bay out of range, a value that does not parse).
using System;
using System.Globalization;

namespace MegaCliWrapperLibrary
{
    public enum MCI_PD_STATE { PDS_IGNORE = 0, PDS_UNKNOWN, PDS_ONLINE, PDS_UNCONFIGUREDGOOD, PDS_HOTSPARE, PDS_FAILED, PDS_REBUILD, PDS_UNCONFIGUREDBAD, PDS_MISSING, PDS_OFFLINE }
    public enum MCI_LD_STATE { PLS_IGNORE = 0, PLS_UNKNOWN, PLS_OPTIMAL, PLS_DEGRADED, PLS_PARTIALDEGRADED, PLS_FAILED, PLS_OFFLINE }

    public struct MCI_PD_INFORMATION
    {
        public string wwn;
        public int temperature;
        public uint mediaErrorCount;
        public uint otherErrorCount;
        public MCI_PD_STATE state;
        public bool isLogicalDrive;
        public int logicalDriveDiskGroup;
        public string productName;
        public double rawSize;
    }

    public struct MCI_LD_INFORMATION
    {
        public MCI_LD_STATE state;
        public bool initialize;
        public bool checkConsistency;
        public bool migration;
    }

    public class MegaCliWrapper
    {
        private readonly int maxHdd;

        public MegaCliWrapper(int _maxHdd)
        {
            maxHdd = _maxHdd;
        }

        public void getPDInformation(ref MCI_PD_INFORMATION[] _info)
        {
            Devices.DeviceFile raid = new Devices.DeviceFile("raid.txt");
            _info = new MCI_PD_INFORMATION[maxHdd];
            for (int i = 0; i < maxHdd; i++)
            {
                string pd = "pd" + (i + 1);
                _info[i].wwn = raid.Get(pd + ".wwn", "5000039985906" + (i + 1).ToString("D3"));
                _info[i].temperature = raid.GetInt(pd + ".temperature", 35);
                _info[i].mediaErrorCount = (uint)raid.GetInt(pd + ".mediaErrors", 0);
                _info[i].otherErrorCount = (uint)raid.GetInt(pd + ".otherErrors", 0);
                _info[i].state = raid.GetEnum(pd + ".state", MCI_PD_STATE.PDS_ONLINE);
                _info[i].isLogicalDrive = raid.GetBool(pd + ".inLd", true);
                _info[i].logicalDriveDiskGroup = raid.GetInt(pd + ".diskGroup", 0);
                _info[i].productName = raid.Get(pd + ".product", "HD-2000");
                _info[i].rawSize = double.Parse(raid.Get(pd + ".rawSize", "1863.016"), CultureInfo.InvariantCulture);
            }
        }

        public void getLDInformation(ref MCI_LD_INFORMATION[] _info)
        {
            Devices.DeviceFile raid = new Devices.DeviceFile("raid.txt");
            _info = new MCI_LD_INFORMATION[raid.GetInt("ldCount", 1)];
            for (int i = 0; i < _info.Length; i++)
            {
                string ld = "ld" + (i + 1);
                _info[i].state = raid.GetEnum(ld + ".state", MCI_LD_STATE.PLS_OPTIMAL);
                _info[i].initialize = raid.GetBool(ld + ".initialize", false);
                _info[i].checkConsistency = raid.GetBool(ld + ".checkConsistency", false);
                _info[i].migration = raid.GetBool(ld + ".migration", false);
            }
        }

        /// <summary>
        /// Makes the drive at the 0-based bay unconfigured good (MegaCli -PDMakeGood): an
        /// unconfigured-bad drive always, with _force also one in any state outside a logical drive.
        /// Returns whether the drive is unconfigured good afterwards.
        /// </summary>
        public bool changePdUnconfiguredGood(int _index, bool _force)
        {
            if (_index < 0 || _index >= maxHdd)
            {
                throw new ArgumentOutOfRangeException("_index");
            }
            Devices.DeviceFile raid = new Devices.DeviceFile("raid.txt");
            string pd = "pd" + (_index + 1);
            MCI_PD_STATE state = raid.GetEnum(pd + ".state", MCI_PD_STATE.PDS_ONLINE);
            if (state == MCI_PD_STATE.PDS_UNCONFIGUREDBAD || (_force && !raid.GetBool(pd + ".inLd", true)))
            {
                state = MCI_PD_STATE.PDS_UNCONFIGUREDGOOD;
                raid.Set(pd + ".state", state);
            }
            return state == MCI_PD_STATE.PDS_UNCONFIGUREDGOOD;
        }
    }
}
