/*
 * Declares the COM-visible vocabulary for a NAS hardware-control layer: int-backed enums for
 * buzzer sounds and for fan, HDD, LED, LCD, power-supply, temperature and RAID states, small
 * structs that pair a location with a reading, and the IBufTranslation interface whose methods use
 * them. Apart from getPlatform, every interface method reports success as a bool and returns its
 * results through out parameters. Several readings come back as strings, including temperatures,
 * fans, HDDs, physical and logical drives, and volumes. COM callers see the numeric enum values
 * and the interface layout, so these declarations form a binary contract with both implementers
 * and callers.
 */
using System;
using System.Runtime.InteropServices;
using System.Security.Permissions;
using System.IO;							// for File

namespace IxmeRel
{
	////////////////////////////////////////////////////////////////////////
	// enum
	////////////////////////////////////////////////////////////////////////
	[ComVisibleAttribute(true)]
	public enum BT_BUZZER_SOUND : int
	{
		/// <summary>
		/// Members after STOP take implicit consecutive values, so BOOT is 1 and the last member is
		/// 7; inserting a member shifts every later value that COM callers pass.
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

	[ComVisibleAttribute(true)]
	public struct BT_FAN_INFORMATION
	{
		/// <summary>
		/// The speed is held as an unsigned number rather than as a BT_FAN_SPEED level, so it is
		/// not limited to that enum's 0 to 5 range.
		/// </summary>
		public BT_FAN_LOCATION location;
		public uint speed;
	}

	[ComVisibleAttribute(true)]
	public enum BT_FAN_LOCATION : int
	{
		FL_IGNORE = 0,
		FL_LEFT_REAR,
		FL_RIGHT_REAR,
		FL_BAY1,
		FL_BAY2,
		/// <summary>
		/// FL_NONE takes the value 5 between the bay entries and the system entries, so FL_SYSTEM1
		/// is 6 and FL_SYSTEM3 is 8.
		/// </summary>
		FL_NONE,
		FL_SYSTEM1,
		FL_SYSTEM2,
		FL_SYSTEM3,
	}

	[ComVisibleAttribute(true)]
	public enum BT_FAN_SPEED : int
	{
		/// <summary>
		/// Levels run from stopped (0) to full (5), and setFanSpeed takes one of them.
		/// </summary>
		FS_STOP = 0,
		FS_LOWEST,
		FS_SLOW,
		FS_MIDDLE,
		FS_HIGH,
		FS_FULL,
	}

	[ComVisibleAttribute(true)]
	public enum BT_HDD_ERR_LED : int
	{
		HEL_IGNORE = 0,
		HEL_OFF,
		HEL_ON,
	}

	[ComVisibleAttribute(true)]
	public enum BT_HDD_ERR_STTS : int
	{
		/// <summary>
		/// Like the other state enums, this one starts with an IGNORE member at 0, so an enum field
		/// of a default-initialized struct reads as IGNORE.
		/// </summary>
		HES_IGNORE = 0,
		HES_UNKNOW,			// コンセントを抜いている
		HES_NORMAL,			// 正常である
		HES_FAIL,
	}

	[ComVisibleAttribute(true)]
	public struct BT_HDD_INFORMATION
	{
		public BT_HDD_LOCATION location;	// HDDの位置
		public BT_HDD_POWER power;			// HDDの電源(computer)
		public BT_HDD_STATUS presence;		// HDDの有無
		public Int64 hd_Capacity;			// Capacity
		/// <summary>
		/// A default struct leaves string fields null, so readers must allow for a missing model
		/// name.
		/// </summary>
		public string hd_ModelName;			// 型番

		// EOSなら意味のある情報
		public BT_HDD_ERR_STTS errstatus;	// HDDエラー状態
	}

	[ComVisibleAttribute(true),FlagsAttribute]
	public enum BT_HDD_LED_ITEM : int
	{
		OFF = 0x0000,
		/// <summary>
		/// Each disk has its own bit, so DISK1 | DISK3 is 0x0005.
		/// </summary>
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
		/// All sets the low 16 bits, four more than DISK1 through DISK12 use, so it differs from
		/// OR-ing the twelve disk flags, which gives 0x0FFF.
		/// </summary>
		All = 0xFFFF,
	}

	[ComVisibleAttribute(true)]
	public enum BT_HDD_LOCATION : int
	{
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
		/// <summary>
		/// HL_HDD1 through HL_HDD12 take the values 1 to 12, so each member's value matches its
		/// disk number, and HL_ALL follows as 13.
		/// </summary>
		HL_ALL,
	}

	[ComVisibleAttribute(true)]
	public enum BT_HDD_POWER : int
	{
		HP_IGNORE = 0,
		HP_POWER_ON,
		HP_POWER_OFF,
	}

	[ComVisibleAttribute(true)]
	public enum BT_HDD_STATUS : int
	{
		HS_IGNORE = 0,
		HS_PRESENCE,
		HS_ABSENCE,
	}

	[ComVisibleAttribute(true)]
	public enum BT_LCD_CHANGE_MODE : int
	{
		AUTO = 0,		// 自動
		BUTTON,			// ボタン
	}

	[ComVisibleAttribute(true),FlagsAttribute]
	public enum BT_LCD_ITEM : int
	{
		OFF = 0,
		/// <summary>
		/// Items can be combined, so HOSTNAME | IPADDRESS is 0x06; setLcdBuffer, setLcdDisplayItem
		/// and setLcdDisplayBuffer all take this type.
		/// </summary>
		LINKSPEED = 0x01,
		HOSTNAME = 0x02,
		IPADDRESS = 0x04,
		RAIDMODE = 0x08,
		DATE = 0x10,
		DISKCAPACITY = 0x20,
		/// <summary>
		/// BUFFER0 through BUFFER7 occupy the bits 0x40 through 0x2000, one per buffer.
		/// </summary>
		BUFFER0 = 0x40,
		BUFFER1 = 0x80,
		BUFFER2 = 0x100,
		BUFFER3 = 0x200,
		BUFFER4 = 0x400,
		BUFFER5 = 0x800,
		BUFFER6 = 0x1000,
		BUFFER7 = 0x2000,
	}

	[ComVisibleAttribute(true),FlagsAttribute]
	public enum BT_LED_ITEM : int
	{
		OFF = 0x0000,
		/// <summary>
		/// This mask is passed to setLedMiconControl, setLedOnOff and setLedBlinkOnOff, so one call
		/// can address several LEDs at once.
		/// </summary>
		POWER = 0x0001,
		POWER2 = 0x0002,
		INFO = 0x0004,
		ERROR = 0x0008,
		LINK = 0x0010,		// HUB Port1-Link
		FUNC = 0x0020,
		/// <summary>
		/// The three LCD colour bits together are 0x01C0.
		/// </summary>
		LCDRED = 0x0040,
		LCDGREEN = 0x0080,
		LCDBLUE = 0x0100,
		HDDPOWER = 0x0200,
		HDDERROR = 0x0400,
	}

	[ComVisibleAttribute(true)]
	public struct BT_MCI_LD_INFORMATION
	{
		public BT_MCI_LD_STATE state;
		public bool initialize;				// 使用せず : EOSのみ
		public bool checkConsistency;		// 使用せず : EOSのみ
		public bool migration;				// 使用せず : EOSのみ
	}

	[ComVisibleAttribute(true)]
	public enum BT_MCI_LD_STATE : int
	{
		PLS_IGNORE = 0,
		PLS_UNKNOWN,
		PLS_OPTIMAL,
		PLS_DEGRADED,
		PLS_PARTIALDEGRADED,
		PLS_FAILED,
		PLS_OFFLINE,
	}

	[ComVisibleAttribute(true)]
	public struct BT_MCI_PD_INFORMATION
	{
		// [in/out]
		public string wwn;					// HDDのwwn番号 : 例 5000039985906410 
		public int temperature;				// 摂氏度(実数) 例 42 
		public uint mediaErrorCount;
		public uint otherErrorCount;

		public BT_MCI_PD_STATE state;

		public bool isLogicalDrive;			// LD flag
		public int logicalDriveDiskGroup;	// LD is Disk Group

		public string productName;			// Product Name
		public double rawSize;				// Raw Size
	}

	[ComVisibleAttribute(true)]
	public enum BT_MCI_PD_STATE : int
	{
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
	}

	[ComVisibleAttribute(true)]
	public enum BT_NAS_PLATFORM : int
	{
		/// <summary>
		/// UNKNOWN is 0, so an unset BT_NAS_PLATFORM variable holds it.
		/// </summary>
		UNKNOWN = 0,
		MATSU,
		KIRI,
		SUGI,
	}

	[ComVisibleAttribute(true)]
	public enum BT_PSU_STATUS : int
	{
		PS_IGNORE = 0,
		PS_UNKNOW,			// 常時BT_UNKNOW
		PS_FINE,			// 電源正常
		PS_BROKEN,			// 電源故障
	}

	[ComVisibleAttribute(true)]
	public enum BT_SYS_POWER_LED : int
	{
		SPL_IGNORE = 0,
		SPL_OFF,
		SPL_ON,
		SPL_BLINK,
	}

	[ComVisibleAttribute(true)]
	public struct BT_TEMP_INFORMATION
	{
		public BT_TEMP_LOCATION location;	// 温度センサの位置
		public int temp;					// 温度
	}

	[ComVisibleAttribute(true)]
	public enum BT_TEMP_LOCATION : int
	{
		TL_IGNORE = 0,
		TL_CPU1,
		TL_CPU2,
		TL_SYSTEM,
		TL_SYSTEM2,
		TL_HDD1,
		TL_HDD2,
	}

	////////////////////////////////////////////////////////////////////////
	// I/F
	////////////////////////////////////////////////////////////////////////
	[ComVisibleAttribute(true)]
	[GuidAttribute("FD73503F-FB8E-4b44-8D4C-AA676D7E9774")]
	public interface IBufTranslation
	{
		/// <summary>
		/// COM callers bound to this interface's GUID see its members in declaration order, so
		/// adding or reordering members changes the contract. This first member returns void, so
		/// there is no success flag to check, and the result comes only through _platform.
		/// </summary>
		void getPlatform(
			[OutAttribute] out BT_NAS_PLATFORM _platform);

		// System
		bool getProductID(
			[OutAttribute] out string _id);							// 製品の型番のエイリアス情報を返す

		bool getModelName(
			[OutAttribute] out string _name);

		bool getMaxHdd(
			[OutAttribute] out int _num);							// 最大HDD数を返す

		bool getNumberOfFan(
			[OutAttribute()] out int _num);							// ファンの数

		bool getMaxDriveTemperature(
			[OutAttribute] out int _temp);							// 最大HDD温度

		bool getMaxCpuTemperature(
			[OutAttribute] out int _temp);							// 最大CPU温度

		/// <summary>
		/// Temperature, fan and HDD details come back as single strings rather than as arrays of
		/// the matching information structs.
		/// </summary>
		bool getTemperatureInformation(
			[OutAttribute] out string _strTi);						// 温度情報

		bool getMinFanSpeed(
			[OutAttribute] out uint _speed);						// ファン最小制御速度

		bool getFanInformation(
			[OutAttribute] out string _strFi);						// ファン情報

		bool getFanSpeed(
			[OutAttribute] out string _strFs);						// ファン速度

		bool setFanSpeed(
			[InAttribute] BT_FAN_SPEED _fan_speed);					// ファンを指定の速度に設定する

		bool isFanSetStop(
			[OutAttribute] out bool _stop);							// ファンが停止しているか検知する

		bool getPsuStatus(
			[OutAttribute] out BT_PSU_STATUS _state);				// 電源の状態取得

		bool getHddInformation(
			[OutAttribute] out string _strHi);						// HDD有無、動作状態、故障情報等の取得

		bool getPDInformation(
			[OutAttribute] out string _strPdi);						// HDDのwwn、温度、エラーの情報等を取得する

		bool getLDInformation(
			[OutAttribute] out string _strLdi);						// MCでのLD状態を取得

		bool execMiconapl(
			[InAttribute] string _arg);								// 指定の引数でPLを呼出す

		bool initializeSerialPort();									// GPIO強制リセット後のシリアルポート初期化

		bool bootEnd();													// 起動シーケンスの終了

		bool setLedMiconControl(
			[InAttribute] BT_LED_ITEM _item);						// LEDのマイコン側制御設定

		bool setLedOnOff(
			[InAttribute] BT_LED_ITEM _item);						// 本体背面のLED設定

		bool setLedBlinkOnOff(
			[InAttribute] BT_LED_ITEM _item);						// 本体背面のLED点滅設定

		bool setLedLuminance(
			[InAttribute] int _luminance);							// LEDの輝度設定

		/// <summary>
		/// The two masks are independent, so a call can light power LEDs for DISK1 | DISK2 (0x0003)
		/// and an error LED for DISK2 (0x0002) at once.
		/// </summary>
		bool setHddLedOnOff(
			[InAttribute] BT_HDD_LED_ITEM _power,
			[InAttribute] BT_HDD_LED_ITEM _error);					// HDD LED表示制御

		bool setLcdBuffer(
			[InAttribute] BT_LCD_ITEM _item,
			[InAttribute] string _content);							// LCDのバッファ設定

		bool setLcdDisplayItem(
			[InAttribute] BT_LCD_ITEM _item);						// LCDの表示項目設定

		bool setLcdDisplayBuffer(
			[InAttribute] BT_LCD_ITEM _item);						// LCDの表示バッファ設定

		bool setLcdLuminance(
			[InAttribute] int _luminance);							// LCDの輝度設定

		bool setLcdChangeMode(
			[InAttribute] BT_LCD_CHANGE_MODE _mode);				// LCD画面切り替えを自動にするかボタン操作にするか

		/// <summary>
		/// Because _loc is a BT_HDD_LOCATION, a caller can pass HL_ALL (13) as well as a single
		/// disk, HL_HDD1 to HL_HDD12 (1 to 12).
		/// </summary>
		bool setHddPower(
			[InAttribute] BT_HDD_LOCATION _loc,
			[InAttribute] bool _on);								// HDD電源制御

		bool buzzerOn(
			[InAttribute] BT_BUZZER_SOUND _sound);					// ブザーON

		bool imHereStart();												// IMHEREを開始

		bool imHereStop();												// IMHEREを停止

		/// <summary>
		/// This takes the same string argument as execMiconapl and adds out parameters for the
		/// result, so callers that need the exit code or the output use this method.
		/// </summary>
		bool execMiconaplEx(
			[InAttribute] string _arg,
			[OutAttribute] out int _exitcode,								// MiconAPL終了コード
			[OutAttribute] out string _standardoutput);						// MiconAPL標準出力

		bool changePdUnconfiguredGood(
			[InAttribute] BT_HDD_LOCATION _loc);							// unconfigured goodに戻す

		bool rescanDisk();													// MiconでRescanを実施させる

		bool getVolumeStatus(
			[OutAttribute] out string _standardoutput);						// KiriにてVolume状況取得

		bool getListDisk(
			[OutAttribute] out string _standardoutput);						// KiriにてLO状況取得

		/// <summary>
		/// _diskNo is unsigned, so no negative disk number can be passed; like getVolumeStatus and
		/// getListDisk, the result comes back as text in _standardoutput.
		/// </summary>
		bool getDetailDisk(
			[InAttribute] uint _diskNo,										// KiriでのLO番号
			[OutAttribute] out string _standardoutput);						// KiriにてLO詳細状況取得
	}
}
