/*
 * Declares the contract shared over COM: integer-backed enums, flag enums that are combined with
 * bitwise OR, result structs that the decoder fills from strings, and the IBufTranslation
 * interface identified by its GUID. Members without an explicit value continue from the previous
 * one. Inserting or reordering a member therefore shifts every later number the other side
 * receives. The BT_-prefixed members are extra names for existing values, not new values.
 */
using System;
using System.Runtime.InteropServices;

namespace ValbetiaTranslationLibrary
{
    ////////////////////////////////////////////////////////////////////////
    // enum : IxmeRel の BT_* と同じ値 (COM では整数で渡る)
    // ZenriTec の名前は同じ意味の IxmeRel のメンバーを指す
    ////////////////////////////////////////////////////////////////////////
    public enum BT_BUZZER_SOUND : int
    {
        /// <summary>
        /// STOP is 0 and the rest count up in order, so ON3OFF3 is 4 and FINEPIX is 7.
        /// </summary>
        STOP = 0,
        BOOT,
        BUTTON,
        ON,
        ON3OFF3,
        ON5OFF3,
        MUSIC,
        FINEPIX,
    }

    public enum BT_FAN_SPEED : int
    {
        /// <summary>
        /// FS_STOP through FS_FULL take the values 0 to 5.
        /// </summary>
        FS_STOP = 0,
        FS_LOWEST,
        FS_SLOW,
        FS_MIDDLE,
        FS_HIGH,
        FS_FULL,

        // ZenriTec : micon.xml の温度帯 slow / fast / full の速度
        BT_FAN_SPEED_STOP = FS_STOP,
        /// <summary>
        /// LOW is FS_SLOW (2), HALF is FS_MIDDLE (3) and FAST is FS_FULL (5). FS_LOWEST (1) and
        /// FS_HIGH (4) have no alias.
        /// </summary>
        BT_FAN_SPEED_LOW = FS_SLOW,
        BT_FAN_SPEED_HALF = FS_MIDDLE,
        BT_FAN_SPEED_FAST = FS_FULL,
    }

    /// <summary>
    /// One bit per bay, from DISK1 = 0x0001 to DISK12 = 0x0800. For example, bays 1 and 3 together
    /// are DISK1 | DISK3 = 0x0005.
    /// </summary>
    [FlagsAttribute]
    public enum BT_HDD_LED_ITEM : int
    {
        OFF = 0x0000,
        DISK1 = 0x0001,
        DISK2 = 0x0002,
        DISK3 = 0x0004,
        DISK4 = 0x0008,
        DISK5 = 0x0010,
        DISK6 = 0x0020,
        DISK7 = 0x0040,
        DISK8 = 0x0080,
        DISK9 = 0x0100,
        DISK10 = 0x0200,
        DISK11 = 0x0400,
        DISK12 = 0x0800,
        /// <summary>
        /// 0xFFFF sets sixteen bits, so All also includes 0x1000 to 0x8000, which have no named
        /// bay.
        /// </summary>
        All = 0xFFFF,
    }

    public enum BT_HDD_LOCATION : int
    {
        /// <summary>
        /// HL_HDD1 to HL_HDD12 are 1 to 12, matching the bay number. HL_ALL is 13, a separate value
        /// and not a mask.
        /// </summary>
        HL_IGNORE = 0,
        HL_HDD1,
        HL_HDD2,
        HL_HDD3,
        HL_HDD4,
        HL_HDD5,
        HL_HDD6,
        HL_HDD7,
        HL_HDD8,
        HL_HDD9,
        HL_HDD10,
        HL_HDD11,
        HL_HDD12,
        HL_ALL,
    }

    public enum BT_HDD_POWER : int
    {
        HP_IGNORE = 0,
        HP_POWER_ON,
        HP_POWER_OFF,

        /// <summary>
        /// An alias for 1; HP_POWER_OFF has none.
        /// </summary>
        BT_HDD_POWER_ON = HP_POWER_ON,
    }

    public enum BT_HDD_STATUS : int
    {
        HS_IGNORE = 0,
        HS_PRESENCE,
        HS_ABSENCE,

        /// <summary>
        /// An alias for 1; HS_ABSENCE has none.
        /// </summary>
        BT_HDD_PLUGGED = HS_PRESENCE,
    }

    public enum BT_LCD_CHANGE_MODE : int
    {
        AUTO = 0,       // 自動
        BUTTON,         // ボタン
    }

    /// <summary>
    /// The six built-in items use the low bits. Buffer n is 0x40 shifted left by n, so BUFFER3 =
    /// 0x40 &lt;&lt; 3 = 0x200.
    /// </summary>
    [FlagsAttribute]
    public enum BT_LCD_ITEM : int
    {
        OFF = 0,
        LINKSPEED = 0x01,
        HOSTNAME = 0x02,
        IPADDRESS = 0x04,
        RAIDMODE = 0x08,
        DATE = 0x10,
        DISKCAPACITY = 0x20,
        BUFFER0 = 0x40,
        BUFFER1 = 0x80,
        BUFFER2 = 0x100,
        BUFFER3 = 0x200,
        BUFFER4 = 0x400,
        BUFFER5 = 0x800,
        BUFFER6 = 0x1000,
        BUFFER7 = 0x2000,
    }

    [FlagsAttribute]
    public enum BT_LED_ITEM : int
    {
        /// <summary>
        /// Each LED is one bit, and several are set together by OR. For example, POWER | ERROR is
        /// 0x0009.
        /// </summary>
        OFF = 0x0000,
        POWER = 0x0001,
        POWER2 = 0x0002,
        INFO = 0x0004,
        ERROR = 0x0008,
        LINK = 0x0010,      // HUB Port1-Link
        FUNC = 0x0020,
        LCDRED = 0x0040,
        LCDGREEN = 0x0080,
        LCDBLUE = 0x0100,
        HDDPOWER = 0x0200,
        HDDERROR = 0x0400,
    }

    /// <summary>
    /// States run from 0 to 6. The decoder parses member names, so "PLS_OPTIMAL" and
    /// "BT_MCI_LD_STATE_OPTIMAL" both give 2.
    /// </summary>
    public enum BT_MCI_LD_STATE : int
    {
        PLS_IGNORE = 0,
        PLS_UNKNOWN,
        PLS_OPTIMAL,
        PLS_DEGRADED,
        PLS_PARTIALDEGRADED,
        PLS_FAILED,
        PLS_OFFLINE,

        BT_MCI_LD_STATE_OPTIMAL = PLS_OPTIMAL,
        BT_MCI_LD_STATE_DEGRADED = PLS_DEGRADED,
        BT_MCI_LD_STATE_FAIL = PLS_FAILED,
    }

    public enum BT_MCI_PD_STATE : int
    {
        /// <summary>
        /// States run from 0 to 9. Five of them carry BT_ aliases that parse to the same numbers.
        /// </summary>
        PDS_IGNORE = 0,
        PDS_UNKNOWN,
        PDS_ONLINE,
        PDS_UNCONFIGUREDGOOD,
        PDS_HOTSPARE,
        PDS_FAILED,
        PDS_REBUILD,
        PDS_UNCONFIGUREDBAD,
        PDS_MISSING,
        PDS_OFFLINE,

        BT_MCI_PD_STATE_ONLINE = PDS_ONLINE,
        BT_MCI_PD_STATE_UNCONFIGURED_GOOD = PDS_UNCONFIGUREDGOOD,
        BT_MCI_PD_STATE_FAILED = PDS_FAILED,
        BT_MCI_PD_STATE_REBUILD = PDS_REBUILD,
        BT_MCI_PD_STATE_OFFLINE = PDS_OFFLINE,
    }

    public enum BT_NAS_PLATFORM : int
    {
        /// <summary>
        /// UNKNOWN is also the default value of an unassigned BT_NAS_PLATFORM.
        /// </summary>
        UNKNOWN = 0,
        MATSU,
        KIRI,
        SUGI,
    }

    public enum BT_PSU_STATUS : int
    {
        /// <summary>
        /// PS_UNKNOW is spelled this way, and the decoder must receive that exact name.
        /// </summary>
        PS_IGNORE = 0,
        PS_UNKNOW,          // 常時BT_UNKNOW
        PS_FINE,            // 電源正常
        PS_BROKEN,          // 電源故障

        BT_PSU_STATUS_BROKEN = PS_BROKEN,
    }

    ////////////////////////////////////////////////////////////////////////
    // struct : ValbetiaTranslationWrapper が文字列から戻す
    ////////////////////////////////////////////////////////////////////////
    public struct BT_HDD_INFORMATION
    {
        /// <summary>
        /// Only these two of the six HDD record fields are kept by Decode_HddInformation.
        /// </summary>
        public BT_HDD_POWER power;          // HDDの電源(computer)
        public BT_HDD_STATUS presence;      // HDDの有無
    }

    public struct BT_MCI_LD_INFORMATION
    {
        /// <summary>
        /// The fields follow the order of the fields in each LD record.
        /// </summary>
        public BT_MCI_LD_STATE state;
        public bool initialize;
        public bool checkConsistency;
        public bool migration;
    }

    public struct BT_MCI_PD_INFORMATION
    {
        /// <summary>
        /// The fields follow the PD record order. The decoder fills productName from every field
        /// between logicalDriveDiskGroup and the last field, so the name may contain commas.
        /// </summary>
        public string wwn;                  // HDDのwwn番号
        public int temperature;             // 摂氏度
        public uint mediaErrorCount;
        public uint otherErrorCount;
        public BT_MCI_PD_STATE state;
        public bool isLogicalDrive;         // LD flag
        public int logicalDriveDiskGroup;   // LD is Disk Group
        public string productName;          // Product Name
        public double rawSize;              // Raw Size
    }

    ////////////////////////////////////////////////////////////////////////
    // I/F : IxmeRel.IBufTranslation と同じ GUID、同じメンバー
    ////////////////////////////////////////////////////////////////////////
    [GuidAttribute("FD73503F-FB8E-4b44-8D4C-AA676D7E9774")]
    public interface IBufTranslation
    {
        /// <summary>
        /// getPlatform returns nothing. Every other member reports success as a bool and delivers
        /// its data through out parameters.
        /// </summary>
        void getPlatform(out BT_NAS_PLATFORM _platform);
        bool getProductID(out string _id);                          // 製品の型番のエイリアス情報を返す
        bool getModelName(out string _name);
        bool getMaxHdd(out int _num);                               // 最大HDD数を返す
        bool getNumberOfFan(out int _num);                          // ファンの数
        bool getMaxDriveTemperature(out int _temp);                 // 最大HDD温度
        bool getMaxCpuTemperature(out int _temp);                   // 最大CPU温度
        bool getTemperatureInformation(out string _strTi);          // 温度情報
        bool getMinFanSpeed(out uint _speed);                       // ファン最小制御速度
        bool getFanInformation(out string _strFi);                  // ファン情報
        bool getFanSpeed(out string _strFs);                        // ファン速度
        /// <summary>
        /// An alias and its base member are the same number here, so BT_FAN_SPEED_FAST and FS_FULL
        /// send the same value.
        /// </summary>
        bool setFanSpeed(BT_FAN_SPEED _fan_speed);                  // ファンを指定の速度に設定する
        bool isFanSetStop(out bool _stop);                          // ファンが停止しているか検知する
        bool getPsuStatus(out BT_PSU_STATUS _state);                // 電源の状態取得
        /// <summary>
        /// The result is a record string that ValbetiaTranslationDecode.Decode_HddInformation
        /// splits. getPDInformation and getLDInformation likewise feed the PD and LD decoders.
        /// </summary>
        bool getHddInformation(out string _strHi);                  // HDD有無、動作状態、故障情報等の取得
        bool getPDInformation(out string _strPdi);                  // HDDのwwn、温度、エラーの情報等を取得する
        bool getLDInformation(out string _strLdi);                  // MCでのLD状態を取得
        bool execMiconapl(string _arg);                             // 指定の引数でPLを呼出す
        bool initializeSerialPort();                                // GPIO強制リセット後のシリアルポート初期化
        bool bootEnd();                                             // 起動シーケンスの終了
        bool setLedMiconControl(BT_LED_ITEM _item);                 // LEDのマイコン側制御設定
        bool setLedOnOff(BT_LED_ITEM _item);                        // 本体背面のLED設定
        bool setLedBlinkOnOff(BT_LED_ITEM _item);                   // 本体背面のLED点滅設定
        bool setLedLuminance(int _luminance);                       // LEDの輝度設定
        /// <summary>
        /// Both are bay masks: bit n - 1 stands for bay n.
        /// </summary>
        bool setHddLedOnOff(BT_HDD_LED_ITEM _power, BT_HDD_LED_ITEM _error);   // HDD LED表示制御
        bool setLcdBuffer(BT_LCD_ITEM _item, string _content);      // LCDのバッファ設定
        bool setLcdDisplayItem(BT_LCD_ITEM _item);                  // LCDの表示項目設定
        bool setLcdDisplayBuffer(BT_LCD_ITEM _item);                // LCDの表示バッファ設定
        bool setLcdLuminance(int _luminance);                       // LCDの輝度設定
        bool setLcdChangeMode(BT_LCD_CHANGE_MODE _mode);            // LCD画面切り替えを自動にするかボタン操作にするか
        /// <summary>
        /// _loc is a BT_HDD_LOCATION, where HL_HDDn equals n.
        /// </summary>
        bool setHddPower(BT_HDD_LOCATION _loc, bool _on);           // HDD電源制御
        bool buzzerOn(BT_BUZZER_SOUND _sound);                      // ブザーON
        bool imHereStart();                                         // IMHEREを開始
        bool imHereStop();                                          // IMHEREを停止
        /// <summary>
        /// Adds the exit code and captured output to the success flag that execMiconapl gives.
        /// </summary>
        bool execMiconaplEx(string _arg, out int _exitcode, out string _standardoutput);  // MiconAPL終了コード、標準出力
        bool changePdUnconfiguredGood(BT_HDD_LOCATION _loc);        // unconfigured goodに戻す
        bool rescanDisk();                                          // MiconでRescanを実施させる
        /// <summary>
        /// These three return text that the wrapper passes through without decoding.
        /// </summary>
        bool getVolumeStatus(out string _standardoutput);           // KiriにてVolume状況取得
        bool getListDisk(out string _standardoutput);               // KiriにてLO状況取得
        bool getDetailDisk(uint _diskNo, out string _standardoutput);   // KiriにてLO詳細状況取得
    }
}
