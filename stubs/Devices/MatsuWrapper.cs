// Stand-in for the Matsu board driver wrapper (MatsuWrapperLibrary): board id, temperatures, fans and
// disk bays, read from and written to device/board.txt. Returns 0 on success, like the driver.
using System;

namespace MatsuWrapperLibrary
{
    public enum TEMP_LOCATION { TL_IGNORE = 0, TL_CPU1, TL_CPU2, TL_SYSTEM }
    public enum FAN_LOCATION { FL_IGNORE = 0, FL_LEFT_REAR, FL_RIGHT_REAR, FL_BAY1, FL_BAY2 }
    public enum FAN_SPEED { FS_STOP = 0, FS_SLOW, FS_HIGH, FS_FULL }
    public enum HDD_LOCATION { HL_IGNORE = 0, HL_HDD1, HL_HDD2, HL_HDD3, HL_HDD4, HL_HDD5, HL_HDD6, HL_HDD7, HL_HDD8 }
    public enum HDD_POWER { HP_IGNORE = 0, HP_POWER_ON, HP_POWER_OFF }
    public enum HDD_STATUS { HS_IGNORE = 0, HS_PRESENCE, HS_ABSENCE }

    public struct TEMP_INFORMATION
    {
        public TEMP_LOCATION location;
        public int temp;
    }

    public struct FAN_INFORMATION
    {
        public FAN_LOCATION location;
        public uint speed;
    }

    public struct HDD_INFORMATION
    {
        public HDD_LOCATION location;
        public HDD_POWER power;
        public HDD_STATUS presence;
    }

    public class MatsuWrapper
    {
        public int getBoardId(ref int _id)
        {
            _id = new Devices.DeviceFile("board.txt").GetInt("boardId", 2);
            return 0;
        }

        public int getTemperatureInformation(ref TEMP_INFORMATION[] _info)
        {
            Devices.DeviceFile board = new Devices.DeviceFile("board.txt");
            _info = new TEMP_INFORMATION[3];
            for (int i = 0; i < _info.Length; i++)
            {
                _info[i].location = (TEMP_LOCATION)(i + 1);
                _info[i].temp = board.GetInt(_info[i].location.ToString(), 40);
            }
            return 0;
        }

        public int getFanInformation(ref FAN_INFORMATION[] _info)
        {
            Devices.DeviceFile board = new Devices.DeviceFile("board.txt");
            uint rpm = Devices.DeviceFile.FanRpm(board.Get("fanSpeed", "FS_SLOW"));
            _info = new FAN_INFORMATION[4];
            for (int i = 0; i < _info.Length; i++)
            {
                _info[i].location = (FAN_LOCATION)(i + 1);
                _info[i].speed = (uint)board.GetInt(_info[i].location.ToString(), (int)rpm);
            }
            return 0;
        }

        public int setFanSpeed(FAN_SPEED _speed)
        {
            Devices.DeviceFile board = new Devices.DeviceFile("board.txt");
            board.Set("fanSpeed", _speed);
            for (FAN_LOCATION loc = FAN_LOCATION.FL_LEFT_REAR; loc <= FAN_LOCATION.FL_BAY2; loc++)
            {
                board.Set(loc.ToString(), Devices.DeviceFile.FanRpm(_speed.ToString()));
            }
            return 0;
        }

        public int getHddInformation(ref HDD_INFORMATION[] _info)
        {
            Devices.DeviceFile board = new Devices.DeviceFile("board.txt");
            _info = new HDD_INFORMATION[8];
            for (int i = 0; i < _info.Length; i++)
            {
                _info[i].location = (HDD_LOCATION)(i + 1);
                _info[i].power = board.GetBool("hdd" + (i + 1) + ".power", true) ? HDD_POWER.HP_POWER_ON : HDD_POWER.HP_POWER_OFF;
                _info[i].presence = board.GetBool("hdd" + (i + 1) + ".present", true) ? HDD_STATUS.HS_PRESENCE : HDD_STATUS.HS_ABSENCE;
            }
            return 0;
        }

        public int setHddPower(HDD_LOCATION _loc, HDD_POWER _power)
        {
            if (_loc == HDD_LOCATION.HL_IGNORE)
            {
                return -1;
            }
            new Devices.DeviceFile("board.txt").Set("hdd" + (int)_loc + ".power", _power == HDD_POWER.HP_POWER_ON);
            return 0;
        }
    }
}
