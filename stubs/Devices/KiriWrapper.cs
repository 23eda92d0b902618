// Stand-in for the Kiri board driver wrapper (KiriWrapperLibrary): board id, temperatures, fans, power
// supply, disk bays and the power, alarm and disk error LEDs, read from and written to
// device/board.txt. Returns 1 on success, like the driver.
using System;

namespace KiriWrapperLibrary
{
    public enum KIRI_TEMP_LOCATION { TL_IGNORE = 0, TL_CPU1, TL_SYSTEM, TL_SYSTEM2, TL_HDD1, TL_HDD2 }
    public enum KIRI_FAN_SPD_LOCATION { FL_IGNORE = 0, FL_SYSTEM1, FL_SYSTEM2, FL_SYSTEM3 }
    public enum KIRI_FAN_SPEED { FS_LOWEST = 0, FS_SLOW, FS_MIDDLE, FS_HIGH, FS_FULL }
    public enum KIRI_PSU_STATUS { PSS_UNKNOWN = 0, PSS_SUCCESS, PSS_FAIL }
    public enum KIRI_HDD_LOCATION { HL_IGNORE = 0, HL_HDD1, HL_HDD2, HL_HDD3, HL_HDD4, HL_HDD5, HL_HDD6, HL_HDD7, HL_HDD8, HL_HDD9, HL_HDD10, HL_HDD11, HL_HDD12 }
    public enum KIRI_HDD_POWER { HP_IGNORE = 0, HP_POWER_ON, HP_POWER_OFF }
    public enum KIRI_HDD_PLUG_STTS { HS_IGNORE = 0, HS_PRESENCE, HS_ABSENCE }
    public enum KIRI_HDD_ERR_STTS { HES_IGNORE = 0, HES_UNKNOWN, HES_NORMAL, HES_FAIL }
    public enum KIRI_HDD_ERR_LED { HEL_IGNORE = 0, HEL_OFF, HEL_ON }
    public enum KIRI_SYS_POWER_LED { PL_IGNORE = 0, PL_OFF, PL_KIRI_ON, PL_KIRI_BLINK }

    public struct KIRI_TEMP_INFORMATION
    {
        public KIRI_TEMP_LOCATION location;
        public int temp;
    }

    public struct KIRI_FAN_SPD_INFORMATION
    {
        public KIRI_FAN_SPD_LOCATION location;
        public uint speed;
    }

    public struct KIRI_HDD_INFORMATION
    {
        public KIRI_HDD_LOCATION hd_SlotNumber;
        public KIRI_HDD_POWER hd_PowerStatus;
        public KIRI_HDD_PLUG_STTS hd_PresenceStatus;
        public long hd_Capacity;
        public string hd_ModelName;
        public KIRI_HDD_ERR_STTS hd_ErrStatus;
    }

    public class KiriWrapper
    {
        public int getBoardId(ref int _id)
        {
            _id = new Devices.DeviceFile("board.txt").GetInt("boardId", 2);
            return 1;
        }

        public int getTemperatureInformation(ref KIRI_TEMP_INFORMATION[] _info)
        {
            Devices.DeviceFile board = new Devices.DeviceFile("board.txt");
            _info = new KIRI_TEMP_INFORMATION[5];
            for (int i = 0; i < _info.Length; i++)
            {
                _info[i].location = (KIRI_TEMP_LOCATION)(i + 1);
                _info[i].temp = board.GetInt(_info[i].location.ToString(), 40);
            }
            return 1;
        }

        public int getFanInformation(ref KIRI_FAN_SPD_INFORMATION[] _info)
        {
            Devices.DeviceFile board = new Devices.DeviceFile("board.txt");
            uint rpm = Devices.DeviceFile.FanRpm(board.Get("fanSpeed", "FS_SLOW"));
            _info = new KIRI_FAN_SPD_INFORMATION[3];
            for (int i = 0; i < _info.Length; i++)
            {
                _info[i].location = (KIRI_FAN_SPD_LOCATION)(i + 1);
                _info[i].speed = (uint)board.GetInt(_info[i].location.ToString(), (int)rpm);
            }
            return 1;
        }

        public int setFanSpeed(KIRI_FAN_SPEED _speed)
        {
            Devices.DeviceFile board = new Devices.DeviceFile("board.txt");
            board.Set("fanSpeed", _speed);
            for (KIRI_FAN_SPD_LOCATION loc = KIRI_FAN_SPD_LOCATION.FL_SYSTEM1; loc <= KIRI_FAN_SPD_LOCATION.FL_SYSTEM3; loc++)
            {
                board.Set(loc.ToString(), Devices.DeviceFile.FanRpm(_speed.ToString()));
            }
            return 1;
        }

        public int getPsuStatus(ref KIRI_PSU_STATUS _status)
        {
            _status = new Devices.DeviceFile("board.txt").GetEnum("psu", KIRI_PSU_STATUS.PSS_SUCCESS);
            return 1;
        }

        public int getHddInformation(ref KIRI_HDD_INFORMATION[] _info)
        {
            Devices.DeviceFile board = new Devices.DeviceFile("board.txt");
            _info = new KIRI_HDD_INFORMATION[12];
            for (int i = 0; i < _info.Length; i++)
            {
                string hdd = "hdd" + (i + 1);
                bool present = board.GetBool(hdd + ".present", true);
                _info[i].hd_SlotNumber = (KIRI_HDD_LOCATION)(i + 1);
                _info[i].hd_PowerStatus = board.GetBool(hdd + ".power", true) ? KIRI_HDD_POWER.HP_POWER_ON : KIRI_HDD_POWER.HP_POWER_OFF;
                _info[i].hd_PresenceStatus = present ? KIRI_HDD_PLUG_STTS.HS_PRESENCE : KIRI_HDD_PLUG_STTS.HS_ABSENCE;
                _info[i].hd_Capacity = present ? long.Parse(board.Get(hdd + ".capacity", "2000398934016")) : 0;
                _info[i].hd_ModelName = present ? board.Get(hdd + ".model", "HD-2000") : "";
                _info[i].hd_ErrStatus = !present ? KIRI_HDD_ERR_STTS.HES_UNKNOWN
                    : board.GetBool(hdd + ".failed", false) ? KIRI_HDD_ERR_STTS.HES_FAIL : KIRI_HDD_ERR_STTS.HES_NORMAL;
            }
            return 1;
        }

        public int setHddPower(KIRI_HDD_LOCATION _loc, KIRI_HDD_POWER _power)
        {
            if (_loc == KIRI_HDD_LOCATION.HL_IGNORE)
            {
                return 0;
            }
            new Devices.DeviceFile("board.txt").Set("hdd" + (int)_loc + ".power", _power == KIRI_HDD_POWER.HP_POWER_ON);
            return 1;
        }

        public int setPowerLED(KIRI_SYS_POWER_LED _led)
        {
            new Devices.DeviceFile("board.txt").Set("powerLed", _led);
            return 1;
        }

        public int setSYSAlarmLED(uint _flag)
        {
            new Devices.DeviceFile("board.txt").Set("alarmLed", "0x" + _flag.ToString("X"));
            return 1;
        }

        public int setHddErrLed(KIRI_HDD_LOCATION _loc, KIRI_HDD_ERR_LED _led)
        {
            if (_loc == KIRI_HDD_LOCATION.HL_IGNORE)
            {
                return 0;
            }
            new Devices.DeviceFile("board.txt").Set("hdd" + (int)_loc + ".errLed", _led == KIRI_HDD_ERR_LED.HEL_ON);
            return 1;
        }
    }
}
