// Stand-in for the Sugi board driver wrapper (SugiWrapperLibrary): board id, temperatures, fans and
// disk bays, read from and written to device/board.txt. Returns 1 on success, like the driver.
using System;

namespace SugiWrapperLibrary
{
    public enum SUGI_TEMP_LOCATION { TL_IGNORE = 0, TL_CPU1, TL_CPU2, TL_SYSTEM }
    public enum SUGI_FAN_LOCATION { FL_IGNORE = 0, FL_SYSTEM1, FL_SYSTEM2 }
    public enum SUGI_FAN_SPEED { FS_STOP = 0, FS_SLOW, FS_HIGH, FS_FULL }
    public enum SUGI_HDD_LOCATION { HL_IGNORE = 0, HL_HDD1, HL_HDD2, HL_HDD3, HL_HDD4, HL_HDD5, HL_HDD6, HL_HDD7, HL_HDD8 }
    public enum SUGI_HDD_POWER { HP_IGNORE = 0, HP_POWER_ON, HP_POWER_OFF }
    public enum SUGI_HDD_PLUG_STTS { HS_IGNORE = 0, HS_PRESENCE, HS_ABSENCE }

    public struct SUGI_TEMP_INFORMATION
    {
        public SUGI_TEMP_LOCATION location;
        public int temp;
    }

    public struct SUGI_FAN_SPD_INFORMATION
    {
        public SUGI_FAN_LOCATION location;
        public uint speed;
    }

    public struct SUGI_HDD_INFORMATION
    {
        public SUGI_HDD_LOCATION hd_LocNumber;
        public SUGI_HDD_POWER hd_PowerStatus;
        public SUGI_HDD_PLUG_STTS hd_PresenceStatus;
    }

    public class SugiWrapper
    {
        public int getBoardId(ref int _id)
        {
            _id = new Devices.DeviceFile("board.txt").GetInt("boardId", 2);
            return 1;
        }

        public int getTemperatureInformation(ref SUGI_TEMP_INFORMATION[] _info)
        {
            Devices.DeviceFile board = new Devices.DeviceFile("board.txt");
            _info = new SUGI_TEMP_INFORMATION[3];
            for (int i = 0; i < _info.Length; i++)
            {
                _info[i].location = (SUGI_TEMP_LOCATION)(i + 1);
                _info[i].temp = board.GetInt(_info[i].location.ToString(), 40);
            }
            return 1;
        }

        public int getFanInformation(ref SUGI_FAN_SPD_INFORMATION[] _info)
        {
            Devices.DeviceFile board = new Devices.DeviceFile("board.txt");
            uint rpm = Devices.DeviceFile.FanRpm(board.Get("fanSpeed", "FS_SLOW"));
            _info = new SUGI_FAN_SPD_INFORMATION[2];
            for (int i = 0; i < _info.Length; i++)
            {
                _info[i].location = (SUGI_FAN_LOCATION)(i + 1);
                _info[i].speed = (uint)board.GetInt(_info[i].location.ToString(), (int)rpm);
            }
            return 1;
        }

        public int setFanSpeed(SUGI_FAN_SPEED _speed)
        {
            Devices.DeviceFile board = new Devices.DeviceFile("board.txt");
            board.Set("fanSpeed", _speed);
            for (SUGI_FAN_LOCATION loc = SUGI_FAN_LOCATION.FL_SYSTEM1; loc <= SUGI_FAN_LOCATION.FL_SYSTEM2; loc++)
            {
                board.Set(loc.ToString(), Devices.DeviceFile.FanRpm(_speed.ToString()));
            }
            return 1;
        }

        public int getHddInformation(ref SUGI_HDD_INFORMATION[] _info)
        {
            Devices.DeviceFile board = new Devices.DeviceFile("board.txt");
            _info = new SUGI_HDD_INFORMATION[8];
            for (int i = 0; i < _info.Length; i++)
            {
                _info[i].hd_LocNumber = (SUGI_HDD_LOCATION)(i + 1);
                _info[i].hd_PowerStatus = board.GetBool("hdd" + (i + 1) + ".power", true) ? SUGI_HDD_POWER.HP_POWER_ON : SUGI_HDD_POWER.HP_POWER_OFF;
                _info[i].hd_PresenceStatus = board.GetBool("hdd" + (i + 1) + ".present", true) ? SUGI_HDD_PLUG_STTS.HS_PRESENCE : SUGI_HDD_PLUG_STTS.HS_ABSENCE;
            }
            return 1;
        }

        public int setHddPower(SUGI_HDD_LOCATION _loc, SUGI_HDD_POWER _power)
        {
            if (_loc == SUGI_HDD_LOCATION.HL_IGNORE)
            {
                return 0;
            }
            new Devices.DeviceFile("board.txt").Set("hdd" + (int)_loc + ".power", _power == SUGI_HDD_POWER.HP_POWER_ON);
            return 1;
        }
    }
}
