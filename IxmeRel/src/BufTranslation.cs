/*
 * Connects a COM-visible hardware interface to one of three board driver wrappers (Matsu, Kiri or
 * Sugi). The static constructor picks that wrapper once from a feature setting, so every instance
 * shares the same static state. Each public call branches on the platform. Sensor reads go through
 * the wrapper under a shared lock, are copied into the BT_ enums and arrays, and are then usually
 * turned into a string by BufTranslationEncode. On Matsu and Sugi, LED, LCD and buzzer requests
 * become command lines for miconapl.exe, and disk queries run diskpart.exe scripts. On Kiri a
 * timer scrolls a pattern across the drive error LEDs; changeImhereState starts and stops it, and
 * getHddInformation also stops it when it sees a drive pulled.
 */
using System.IO;
using System.Net.NetworkInformation;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Security.Principal;
using System.Diagnostics;
using System.Text;
using System.Linq;
using System;
using System.ServiceProcess;
using System.Configuration.Install;
using System.Threading;
using System.Runtime.InteropServices;
using BufAppLogLibrary = ValbetiaAppLogLibrary;
using BufSettingFileLibrary = ValbetiaSettingFileLibrary;
using BufTranslationEncode = IxmeRel.ValbetiaTranslationEncode;


namespace IxmeRel
{
    /// <summary>
    /// ClassInterfaceType.None exposes no automatic class interface, so COM clients reach these
    /// members only through IBufTranslation. All state below is static, so every COM instance sees
    /// the same platform, drivers and animation.
    /// </summary>
    [ClassInterface(ClassInterfaceType.None)]
    [Guid("089B6FF8-D7F0-4af5-9E8F-D5E697795588")]
    [ComVisible(true)]
    public class BufTranslation : IBufTranslation
	{
        #region [ 静的フィールド ]
        /// <summary>
        /// Serializes every call into the Matsu, Kiri and Sugi driver wrappers. One lock covers all
        /// three because the constructor creates only one of them per process.
        /// </summary>
        private static object syncDriver;
        /// <summary>
        /// Held while miconapl.exe starts, and in execMiconaplEx for the whole wait and output
        /// read, so LED, LCD and buzzer commands from different callers never overlap there.
        /// </summary>
        private static object syncMiconapl;
        /// <summary>
        /// Guards the MegaCli wrapper on its own, so RAID controller queries and driver calls under
        /// syncDriver can proceed at the same time.
        /// </summary>
        private static object syncMegaCli;
        /// <summary>
        /// Guards nowImHere, imHereCount, timerImHere and the LED pattern buffer shared between
        /// changeImhereState and the timer callback imhereControlThread.
        /// </summary>
        private static object syncImHere;
        /// <summary>
        /// Lets only one diskpart run at a time; each run can hold it for up to TIMEOUT_DISKPART.
        /// </summary>
        private static object syncDiskpart;
        /// <summary>
        /// Set once by the static constructor from the PLATFORM_TYPE setting. It stays UNKNOWN when
        /// that value is not recognised, which sends every method into its unsupported branch.
        /// </summary>
        private static BT_NAS_PLATFORM platformType;
        /// <summary>
        /// Only the wrapper matching platformType is created; the other two stay null, which is why
        /// every driver call sits inside its own platform branch.
        /// </summary>
        private static MatsuWrapperLibrary.MatsuWrapper matsuDriver;
        private static KiriWrapperLibrary.KiriWrapper kiriDriver;
        /// <summary>
        /// Created only on Kiri, sized with maxHddCount, and used under syncMegaCli for physical
        /// and logical drive queries.
        /// </summary>
        private static MegaCliWrapperLibrary.MegaCliWrapper megaCli;
        private static SugiWrapperLibrary.SugiWrapper sugiDriver;
        /// <summary>
        /// Board number read from the platform driver. getNumberOfFan, getMinFanSpeed and
        /// getFanSpeed use it to decide which fans exist, and it is appended to the platform name
        /// to form setting keys.
        /// </summary>
        private static int boardId;
        private static string productId;
        private static string modelName;
        /// <summary>
        /// Number of drive bays from the "&lt;platform&gt;&lt;board&gt;MaxHdd" setting. It sizes
        /// the LED buffer, the Kiri presence arrays and every per-drive loop.
        /// </summary>
        private static int maxHddCount;
        /// <summary>
        /// Records whether the last setFanSpeed asked Matsu or Sugi to stop the fans; isFanSetStop
        /// returns it.
        /// </summary>
        private static bool fanSetStop;
        /// <summary>
        /// Number of times the imhere pattern is multiplied into the tick limit before the
        /// animation ends itself.
        /// </summary>
        private static int ini_imhere_loop_count;
        /// <summary>
        /// Milliseconds per unit of ini_imhere_interval; the timer period is the product of the
        /// two.
        /// </summary>
        private static int ini_imhere_interval_base;
        /// <summary>
        /// LED speed taken from the micon settings file; negative values are replaced by 1 in the
        /// constructor.
        /// </summary>
        private static int ini_imhere_interval;
        /// <summary>
        /// True while the Kiri imhere animation runs. It is read without the lock as a quick exit
        /// in changeImhereState and the timer callback.
        /// </summary>
        private static bool nowImHere;
        /// <summary>
        /// Ticks completed by the current animation; reset to 0 on every start.
        /// </summary>
        private static int imHereCount;
        /// <summary>
        /// Periodic timer that drives imhereControlThread; null whenever no animation is running.
        /// </summary>
        private static Timer timerImHere;
        /// <summary>
        /// Holds, per drive, the normal error LED state and the scrolling imhere pattern, so the
        /// normal state can be put back when the animation ends.
        /// </summary>
        private static HddLedStatusBuffer hddLedBuffer;
        /// <summary>
        /// Presence per Kiri bay from the previous and the latest getHddInformation call. Only
        /// allocated on Kiri, where both start at HS_IGNORE.
        /// </summary>
        private static BT_HDD_STATUS[] oldHddPresence;
        private static BT_HDD_STATUS[] nowHddPresence;
        #endregion
        #region [ 定数 ]
        /// <summary>
        /// Only the existence of this file matters; the constructor raises the log level when it is
        /// present and never reads its content.
        /// </summary>
        static readonly string EnableBufTranslationDebugLogPath = Environment.GetEnvironmentVariable("ProgramFiles(x86)") + @"\ExampleVendor\WSUtil\micon\bin\EnableBufTranslationDebugLog.txt";
        static readonly string miconaplPath = Environment.GetEnvironmentVariable("ProgramFiles(x86)") + @"\ExampleVendor\WSUtil\micon\bin\";
        static readonly string miconaplExeFile = miconaplPath + @"miconapl.exe";
        /// <summary>
        /// execMiconaplEx polls every TIMEOUT_MICONAPL_CHECK_CYCLE ms, so 5000 / 100 gives 50
        /// checks, about five seconds, before it gives up waiting.
        /// </summary>
        const int TIMEOUT_MICONAPL = 5000;
        const int TIMEOUT_MICONAPL_CHECK_CYCLE = 100;
        /// <summary>
        /// Script run by rescanDisk. Its content is not written here, unlike the detail disk
        /// scripts.
        /// </summary>
        static readonly string diskpartScriptFile = Environment.GetEnvironmentVariable("ProgramFiles(x86)") + @"\ExampleVendor\WSUtil\RAIDBuilder\scripts\rescan.txt";
        static readonly string diskpartListVolumeScriptFile = Environment.GetEnvironmentVariable("ProgramFiles(x86)") + @"\ExampleVendor\WSUtil\micon\bin\listvolume.txt";
        static readonly string diskpartListDiskScriptFile = Environment.GetEnvironmentVariable("ProgramFiles(x86)") + @"\ExampleVendor\WSUtil\micon\bin\listdisk.txt";
        /// <summary>
        /// Format string with the disk number in {0}; getDetailDisk creates one such script per
        /// disk number and reuses it afterwards.
        /// </summary>
        static readonly string diskpartDetailDiskScriptFile = Environment.GetEnvironmentVariable("ProgramFiles(x86)") + @"\ExampleVendor\WSUtil\micon\bin\detaildisk{0}.txt";
        /// <summary>
        /// 60000 / 100 gives up to 600 polls, about one minute per diskpart run.
        /// </summary>
        const int TIMEOUT_DISKPART = 60000;
        const int TIMEOUT_DISKPART_CHECK_CYCLE = 100;
        #endregion

		/// <summary>
		/// Runs once before the class is first used, and the order of steps matters. The platform
		/// must be known before its wrapper can report the board id. Platform name plus board id
		/// form the keys for product id, model name and drive count. The drive count then sizes the
		/// LED buffer and the Kiri arrays.
		/// </summary>
		static BufTranslation()
		{
			syncDriver = new object();
			syncMiconapl = new object();
			syncMegaCli = new object();
			syncImHere = new object();
			syncDiskpart = new object();

            platformType = BT_NAS_PLATFORM.UNKNOWN;
            matsuDriver = null;
            kiriDriver = null;
            megaCli = null;
            sugiDriver = null;
            boardId = -1;
            productId = "";
            modelName = "";
            maxHddCount = -1;
            fanSetStop = false;
            ini_imhere_loop_count = 10;
            ini_imhere_interval_base = 1000;
            ini_imhere_interval = 0;
            nowImHere = false;
            imHereCount = 0;
            timerImHere = null;
            hddLedBuffer = null;
            oldHddPresence = null;
            nowHddPresence = null;

            try
            {
                // Logging is raised to level 8 only when the marker file exists. A failing check
                // is logged and ignored, so construction continues.
                if (File.Exists(EnableBufTranslationDebugLogPath))
                {
                    BufAppLogLibrary.Logger.Instance.SetLogLevel(8);
                }
            }
            catch (Exception e)
            {
                BufAppLogLibrary.Logger.ExceptionError(e);
            }

            string str;

            string boardStr = "";

            ini_imhere_interval = BufSettingFileLibrary.ValbetiaSettingFileMicon.items.lcdled.imHereLEDSpeed;
            // Only negative values are replaced; 0 passes through and gives a timer period of 0 in
            // changeImhereState.
            if (ini_imhere_interval < 0)
            {
                ini_imhere_interval = 1;
            }
            BufSettingFileLibrary.FeatureSettingFile featureSetting = new BufSettingFileLibrary.FeatureSettingFile();

            string key = "PLATFORM_TYPE";
            // A missing PLATFORM_TYPE key defaults to "Kiri". The comparisons below are exact, so
            // any other spelling or case falls to the unsupported branch.
            string value = featureSetting.getValue(key, "Kiri");
            if (value == "Kiri")
            {
                platformType = BT_NAS_PLATFORM.KIRI;
                boardStr += "Kiri";
            }
            else if (value == "Matsu")
            {
                platformType = BT_NAS_PLATFORM.MATSU;
                boardStr += "Matsu";
            }else if(value == "Sugi")
            {
                platformType = BT_NAS_PLATFORM.SUGI;
                boardStr += "Sugi";
            }
            else
            {
                BufAppLogLibrary.Logger.Error("Unsupport platform!");
                // Returning here leaves platformType UNKNOWN, no wrapper, hddLedBuffer null and
                // maxHddCount at -1. Every later call then logs "Unsupport platform!" or returns
                // its default.
                return;
            }

            str = "PLATFORM = " + platformType.ToString();
            BufAppLogLibrary.Logger.Notice(str);

            // boardId is reset from -1 to 0 before the driver call, so a wrapper that leaves the
            // ref value untouched yields board 0.
            boardId = 0;
            productId = "";
            modelName = "";
            maxHddCount = 0;

            if (platformType == BT_NAS_PLATFORM.MATSU)
            {
                matsuDriver = new MatsuWrapperLibrary.MatsuWrapper();
                matsuDriver.getBoardId(ref boardId);
                boardStr += boardId.ToString();
            }
            else if (platformType == BT_NAS_PLATFORM.KIRI)
            {
                kiriDriver = new KiriWrapperLibrary.KiriWrapper();
                kiriDriver.getBoardId(ref boardId);
                boardStr += boardId.ToString();
            }else if(platformType == BT_NAS_PLATFORM.SUGI)
            {
                sugiDriver = new SugiWrapperLibrary.SugiWrapper();
                sugiDriver.getBoardId(ref boardId);
                boardStr += boardId.ToString();
            }
            str = "BOARD ID = " + boardId.ToString();
            BufAppLogLibrary.Logger.Notice(str);

            // Example key: platform Kiri with board 2 gives "Kiri2ProductId", "Kiri2ModelName" and
            // "Kiri2MaxHdd". Missing keys fall back to the placeholder defaults given here.
            key = boardStr + "ProductId";
            productId = featureSetting.getValue(key, "0xXXXXXXXX");
            key = boardStr + "ModelName";
            modelName = featureSetting.getValue(key, "WS-XX/XX");
            key = boardStr + "MaxHdd";
            value = featureSetting.getValue(key, "12");
            // int.Parse throws on a non-numeric setting. Thrown from a static constructor, the
            // exception surfaces as a TypeInitializationException on the first use of the class.
            maxHddCount = int.Parse(value);

            hddLedBuffer = new HddLedStatusBuffer();
            // The buffer is sized by maxHddCount; setHddLedOnOff and the imhere code index it from
            // 0 to maxHddCount - 1.
            hddLedBuffer.init(maxHddCount);

            nowImHere = false;
            imHereCount = 0;
            timerImHere = null;

            // Only Kiri uses MegaCli and tracks presence changes; on Matsu and Sugi these fields
            // stay null.
            if (platformType == BT_NAS_PLATFORM.KIRI)
            {
                megaCli = new MegaCliWrapperLibrary.MegaCliWrapper(maxHddCount);
                oldHddPresence = new BT_HDD_STATUS[maxHddCount];
                // With both arrays at HS_IGNORE, the first getHddInformation can never report a
                // removal, because checkHddAbsence needs a previous HS_PRESENCE.
                for (int i = 0; i < oldHddPresence.Count(); i++)
                {
                    oldHddPresence[i] = BT_HDD_STATUS.HS_IGNORE;
                }

                nowHddPresence = new BT_HDD_STATUS[maxHddCount];
                for (int i = 0; i < nowHddPresence.Count(); i++)
                {
                    nowHddPresence[i] = BT_HDD_STATUS.HS_IGNORE;
                }
            }
        }

		/// <summary>
		/// Returns the platform chosen at startup, or UNKNOWN if the setting was not recognised.
		/// </summary>
		public void getPlatform(out BT_NAS_PLATFORM _platform)
		{
			BufAppLogLibrary.Logger.Debug("BufTranslation::getPlatform()");

			_platform = platformType;
        }

        /// <summary>
        /// Always true. The string is the setting's value or its placeholder default, and it is
        /// empty when the platform was unsupported.
        /// </summary>
        public bool getProductID(out string _id)
        {
            BufAppLogLibrary.Logger.Debug("BufTranslation::getProductID()");

            _id = productId;

            return true;
        }

        public bool getModelName(out string _name)
        {
            BufAppLogLibrary.Logger.Debug("BufTranslation::getModelName()");

            _name = modelName;

            return true;
        }

        /// <summary>
        /// Always true. The value is -1 only when the constructor returned early on an unsupported
        /// platform.
        /// </summary>
        public bool getMaxHdd(out int _num)
        {
            BufAppLogLibrary.Logger.Debug("BufTranslation::getMaxHdd()");

            _num = maxHddCount;

            return true;
        }

        /// <summary>
        /// The fan count depends only on platform and board. Matsu boards 0 and 1 have 1 fan and
        /// other Matsu boards 2. Kiri has 3. Sugi boards 1 and 2 have 1, boards 3 and 5 have 2, and
        /// any other Sugi board 0. Returns true even on an unsupported platform, with 0.
        /// </summary>
        public bool getNumberOfFan(out int _num)
        {
            BufAppLogLibrary.Logger.Debug("BufTranslation::getNumberOfFan()");

            _num = 0;

            if (platformType == BT_NAS_PLATFORM.MATSU)
            {
                if (boardId == 0 || boardId == 1)
                {
                    _num = 1;
                }
                else {
                    _num = 2;
                }
            }else if(platformType == BT_NAS_PLATFORM.KIRI){
                _num = 3;
            }else if(platformType == BT_NAS_PLATFORM.SUGI)
            {
                if(boardId == 1 || boardId == 2)
                {
                    _num = 1;
                }else if(boardId == 3 || boardId == 5)
                {
                    _num = 2;
                }
            }
            else
            {
                BufAppLogLibrary.Logger.Error("Unsupport platform!");
            }

            return true;
        }

        /// <summary>
        /// On Matsu and Sugi the value is the first TL_SYSTEM board sensor found. On Kiri it is the
        /// hottest physical drive reported by the RAID controller. maxTemp starts at 0, so readings
        /// at or below 0 report 0.
        /// </summary>
        public bool getMaxDriveTemperature(out int _temp)
        {
            BufAppLogLibrary.Logger.Debug("BufTranslation::getMaxDriveTemperature()");

            bool result = false;

            _temp = 0;
            int maxTemp = 0;

            if (platformType == BT_NAS_PLATFORM.MATSU)
            {
                BT_TEMP_INFORMATION[] ti;
                result = getTemperatureInformation_NoEncode(out ti);
                if (!result)
                {
                    return result;
                }

                // If no TL_SYSTEM entry exists, the method still returns true, with 0.
                foreach (BT_TEMP_INFORMATION info in ti)
                {
                    if (info.location == BT_TEMP_LOCATION.TL_SYSTEM)
                    {
                        maxTemp = info.temp;
                        break;
                    }
                }

            }
            else if (platformType == BT_NAS_PLATFORM.KIRI)
            {
                BT_MCI_PD_INFORMATION[] pdi;
                // Kiri reads drive temperatures from MegaCli physical drive data, not from the
                // board sensors.
                result = getPDInformation_NoEncode(out pdi);
                if (!result)
                {
                    return result;
                }

                foreach (BT_MCI_PD_INFORMATION info in pdi)
                {
                    if (maxTemp < info.temperature)
                    {
                        maxTemp = info.temperature;
                    }
                }
            }
            else if (platformType == BT_NAS_PLATFORM.SUGI)
            {
                BT_TEMP_INFORMATION[] ti;
                result = getTemperatureInformation_NoEncode(out ti);
                if (!result)
                {
                    return result;
                }

                foreach (BT_TEMP_INFORMATION info in ti)
                {
                    if (info.location == BT_TEMP_LOCATION.TL_SYSTEM)
                    {
                        maxTemp = info.temp;
                        break;
                    }
                }
            }
            else
            {
                BufAppLogLibrary.Logger.Error("Unsupport platform!");
            }

            // On an unsupported platform, result stays false and _temp is 0.
            _temp = maxTemp;

            return result;
        }

        /// <summary>
        /// Matsu and Sugi report the higher of CPU1 and CPU2; for example, CPU1 at 52 and CPU2 at
        /// 58 give 58. Kiri has one CPU sensor and takes the first TL_CPU1 entry.
        /// </summary>
        public bool getMaxCpuTemperature(out int _temp)
        {
            BufAppLogLibrary.Logger.Debug("BufTranslation::getMaxCpuTemperature()");

            bool result = false;

            _temp = 0;
            int maxTemp = 0;

            if (platformType == BT_NAS_PLATFORM.MATSU || platformType == BT_NAS_PLATFORM.SUGI)
            {
                BT_TEMP_INFORMATION[] ti;
                result = getTemperatureInformation_NoEncode(out ti);
                if (!result)
                {
                    return result;
                }
                foreach (BT_TEMP_INFORMATION info in ti)
                {
                    // Sensors with other locations, including TL_IGNORE entries from an unmapped
                    // driver location, are skipped.
                    if (info.location == BT_TEMP_LOCATION.TL_CPU1 || info.location == BT_TEMP_LOCATION.TL_CPU2)
                    {
                        if (maxTemp < info.temp)
                        {
                            maxTemp = info.temp;
                        }
                    }
                }
            }
            else if (platformType == BT_NAS_PLATFORM.KIRI)
            {
                BT_TEMP_INFORMATION[] ti;
                result = getTemperatureInformation_NoEncode(out ti);
                if (!result)
                {
                    return result;
                }

                foreach (BT_TEMP_INFORMATION info in ti)
                {
                    if (info.location == BT_TEMP_LOCATION.TL_CPU1)
                    {
                        maxTemp = info.temp;
                        break;
                    }
                }
            }
            else
            {
                BufAppLogLibrary.Logger.Error("Unsupport platform!");
            }

            _temp = maxTemp;

            return result;
        }

        /// <summary>
        /// Reads through the shared NoEncode helper and then encodes. On failure it returns false
        /// with an empty string and encodes nothing.
        /// </summary>
        public bool getTemperatureInformation(out string _strTi)
        {
            BufAppLogLibrary.Logger.Debug("BufTranslation::getTemperatureInformation()");

            _strTi = "";

            BT_TEMP_INFORMATION[] ti;
            if (!getTemperatureInformation_NoEncode(out ti))
            {
                return false;
            }

            _strTi = BufTranslationEncode.Encode_TempInformation(ti);

            BufAppLogLibrary.Logger.Debug(_strTi);

            return true;
        }

		/// <summary>
		/// Copies a fixed number of entries from the driver: 3 on Matsu and Sugi, 5 on Kiri, so the
		/// driver array must hold at least that many. Matsu signals success with 0, while Kiri and
		/// Sugi use 1. Any other code, or an empty array, is logged and gives false with an empty
		/// _tempInfo.
		/// </summary>
		private bool getTemperatureInformation_NoEncode(out BT_TEMP_INFORMATION[] _tempInfo)
		{
			BufAppLogLibrary.Logger.Debug("BufTranslation::getTemperatureInformation_NoDecode()");

            bool result = false;

			// Callers always get an empty array, never null, on every failure path.
			_tempInfo = new BT_TEMP_INFORMATION[0];

            if (platformType == BT_NAS_PLATFORM.MATSU)
            {
                int num = 3;

                BT_TEMP_INFORMATION[] tempInfo = new BT_TEMP_INFORMATION[num];

                MatsuWrapperLibrary.TEMP_INFORMATION[] tempInfo_matsu = new MatsuWrapperLibrary.TEMP_INFORMATION[0];

                int retParam;
                lock (syncDriver)
                {
                    retParam = matsuDriver.getTemperatureInformation(ref tempInfo_matsu);
                }
                // Matsu's wrapper reports success as 0, unlike the Kiri and Sugi wrappers below.
                if ((retParam == 0) && (tempInfo_matsu.Count() != 0))
                {
                    for (int i = 0; i < num; i++)
                    {
                        // A driver location with no case below keeps TL_IGNORE, but its
                        // temperature is still copied.
                        tempInfo[i].temp = 0;
                        tempInfo[i].location = BT_TEMP_LOCATION.TL_IGNORE;

                        tempInfo[i].temp = tempInfo_matsu[i].temp;
                        switch (tempInfo_matsu[i].location)
                        {
                            case MatsuWrapperLibrary.TEMP_LOCATION.TL_CPU1:
                                tempInfo[i].location = BT_TEMP_LOCATION.TL_CPU1;
                                break;
                            case MatsuWrapperLibrary.TEMP_LOCATION.TL_CPU2:
                                tempInfo[i].location = BT_TEMP_LOCATION.TL_CPU2;
                                break;
                            case MatsuWrapperLibrary.TEMP_LOCATION.TL_SYSTEM:
                                tempInfo[i].location = BT_TEMP_LOCATION.TL_SYSTEM;
                                break;
                        }
                    }
                    _tempInfo = tempInfo;

                    result = true;
                }
                else
                {
                    string msg = "getTemperatureInformation_NoDecode failed. (" + retParam.ToString() + ")";
                    BufAppLogLibrary.Logger.Error(msg);
                }
            }
			else if (platformType == BT_NAS_PLATFORM.KIRI)
			{
                int num = 5;

				BT_TEMP_INFORMATION[] tempInfo = new BT_TEMP_INFORMATION[num];

				KiriWrapperLibrary.KIRI_TEMP_INFORMATION[] tempInfo_kiri = new KiriWrapperLibrary.KIRI_TEMP_INFORMATION[0];
				int retParam;
                lock (syncDriver)
                {
                    retParam = kiriDriver.getTemperatureInformation(ref tempInfo_kiri);
                }
                // The Kiri wrapper reports success as 1.
                if ((retParam == 1) && (tempInfo_kiri.Count() != 0))
				{

                    for (int i = 0; i < num; i++)
					{
						tempInfo[i].temp = 0;
						tempInfo[i].location = BT_TEMP_LOCATION.TL_IGNORE;

						tempInfo[i].temp = tempInfo_kiri[i].temp;
						// Kiri maps five locations, including a second system sensor and two drive
						// sensors that the Matsu and Sugi branches lack.
						switch (tempInfo_kiri[i].location)
						{
                            case KiriWrapperLibrary.KIRI_TEMP_LOCATION.TL_CPU1:
								tempInfo[i].location = BT_TEMP_LOCATION.TL_CPU1;
								break;
                            case KiriWrapperLibrary.KIRI_TEMP_LOCATION.TL_SYSTEM:
								tempInfo[i].location = BT_TEMP_LOCATION.TL_SYSTEM;
								break;
                            case KiriWrapperLibrary.KIRI_TEMP_LOCATION.TL_SYSTEM2:
								tempInfo[i].location = BT_TEMP_LOCATION.TL_SYSTEM2;
								break;
                            case KiriWrapperLibrary.KIRI_TEMP_LOCATION.TL_HDD1:
                                tempInfo[i].location = BT_TEMP_LOCATION.TL_HDD1;
								break;
                            case KiriWrapperLibrary.KIRI_TEMP_LOCATION.TL_HDD2:
                                tempInfo[i].location = BT_TEMP_LOCATION.TL_HDD2;
								break;
						}
					}
					_tempInfo = tempInfo;

                    result = true;
                }
                else
                {
                    string eMsg = "getTemperatureInformation_NoDecode failed. (" + retParam.ToString() + ")";
                    BufAppLogLibrary.Logger.Error(eMsg);
                }
            }
            else if (platformType == BT_NAS_PLATFORM.SUGI)
            {
                int num = 3;

                BT_TEMP_INFORMATION[] tempInfo = new BT_TEMP_INFORMATION[num];

                SugiWrapperLibrary.SUGI_TEMP_INFORMATION[] tempInfo_sugi = new SugiWrapperLibrary.SUGI_TEMP_INFORMATION[0];
                int retParam;
                lock (syncDriver)
                {
                    retParam = sugiDriver.getTemperatureInformation(ref tempInfo_sugi);
                }
                // Sugi follows the Matsu layout of three sensors but the Kiri success code of 1.
                if ((retParam == 1) && (tempInfo_sugi.Count() != 0))
                {

                    for (int i = 0; i < num; i++)
                    {
                        tempInfo[i].temp = 0;
                        tempInfo[i].location = BT_TEMP_LOCATION.TL_IGNORE;

                        tempInfo[i].temp = tempInfo_sugi[i].temp;
                        switch (tempInfo_sugi[i].location)
                        {
                            case SugiWrapperLibrary.SUGI_TEMP_LOCATION.TL_CPU1:
                                tempInfo[i].location = BT_TEMP_LOCATION.TL_CPU1;
                                break;
                            case SugiWrapperLibrary.SUGI_TEMP_LOCATION.TL_CPU2:
                                tempInfo[i].location = BT_TEMP_LOCATION.TL_CPU2;
                                break;
                            case SugiWrapperLibrary.SUGI_TEMP_LOCATION.TL_SYSTEM:
                                tempInfo[i].location = BT_TEMP_LOCATION.TL_SYSTEM;
                                break;
                        }
                    }
                    _tempInfo = tempInfo;

                    result = true;
                }
                else
                {
                    string eMsg = "getTemperatureInformation_NoDecode failed. (" + retParam.ToString() + ")";
                    BufAppLogLibrary.Logger.Error(eMsg);
                }
            }
            else
			{
				BufAppLogLibrary.Logger.Error("Unsupport platform!");
			}

            return result;
		}

        /// <summary>
        /// Returns the lowest speed among the fans this board actually has. On Matsu boards 0/1 and
        /// Sugi boards 1/2 the single fan is taken directly, without comparison. If no fan matches,
        /// for example on Matsu board 3, the start value 10000 is returned with true.
        /// </summary>
        public bool getMinFanSpeed(out UInt32 _speed)
        {
            _speed = 0;
            UInt32 min = 10000; // min != 0 なのでとりあえずすごいデカイ数値を入れておく

            BT_FAN_INFORMATION[] fanInfo;
            if (!getFanInformation_NoEncode(out fanInfo))
            {
                return false;
            }

            foreach (BT_FAN_INFORMATION info in fanInfo)
            {
                if (platformType == BT_NAS_PLATFORM.MATSU)
                {
                    if (boardId == 0 || boardId == 1)
                    {
                        if (info.location == BT_FAN_LOCATION.FL_BAY1)
                        {
                            min = info.speed;
                        }
                    }
                    else if (boardId == 2)
                    {
                        // Example on Matsu board 2: BAY1 at 1200 and BAY2 at 1100 give 1100.
                        if (info.location == BT_FAN_LOCATION.FL_BAY1 || info.location == BT_FAN_LOCATION.FL_BAY2)
                        {
                            if (info.speed < min)
                            {
                                min = info.speed;
                            }
                        }
                    }
                    else if (boardId == 4)
                    {
                        // Matsu board 4 uses the two rear fans instead of the bay fans.
                        if (info.location == BT_FAN_LOCATION.FL_LEFT_REAR || info.location == BT_FAN_LOCATION.FL_RIGHT_REAR)
                        {
                            if (info.speed < min)
                            {
                                min = info.speed;
                            }
                        }
                    }
                }
                else if (platformType == BT_NAS_PLATFORM.KIRI)
                {
                    if (info.location == BT_FAN_LOCATION.FL_SYSTEM1 ||
                        info.location == BT_FAN_LOCATION.FL_SYSTEM2 ||
                        info.location == BT_FAN_LOCATION.FL_SYSTEM3)
                    {
                        if (info.speed < min)
                        {
                            min = info.speed;
                        }
                    }
                }else if (platformType == BT_NAS_PLATFORM.SUGI)
                {
                    if(boardId == 1 || boardId == 2)
                    {
                        if(info.location == BT_FAN_LOCATION.FL_SYSTEM1)
                        {
                            min = info.speed;
                        }
                    }
                    else if(boardId == 3 || boardId == 5)
                    {
                        if(info.location == BT_FAN_LOCATION.FL_SYSTEM1 || info.location == BT_FAN_LOCATION.FL_SYSTEM2)
                        {
                            if(info.speed < min)
                            {
                                min = info.speed;
                            }
                        }
                    }
                }
                else
                {
                    BufAppLogLibrary.Logger.Error("Unsupport platform!");
                    return false;
                }
            }

            _speed = min;

            return true;
        }

        /// <summary>
        /// Encodes every fan the driver reports, including ones getFanSpeed would skip for this
        /// board. On failure it returns false with an empty string.
        /// </summary>
        public bool getFanInformation(out string _strFi)
		{
			BufAppLogLibrary.Logger.Debug("BufTranslation::getFanInformation()");

			_strFi = "";

            BT_FAN_INFORMATION[] fanInfo;
            if (!getFanInformation_NoEncode(out fanInfo))
            {
                return false;
            }

            _strFi = BufTranslationEncode.Encode_FanInformation(fanInfo);

            BufAppLogLibrary.Logger.Debug(_strFi);

			return true;
		}

        /// <summary>
        /// Fixed fan counts regardless of board: 4 on Matsu, 3 on Kiri, 2 on Sugi. The driver array
        /// must hold at least that many entries. getMinFanSpeed and getFanSpeed then pick the fans
        /// a given board has.
        /// </summary>
        private bool getFanInformation_NoEncode(out BT_FAN_INFORMATION[] _fanInfo)
		{
			BufAppLogLibrary.Logger.Debug("BufTranslation::getFanInformation_NoEncode()");

            bool result = false;

			_fanInfo = new BT_FAN_INFORMATION[0];

			if (platformType == BT_NAS_PLATFORM.MATSU)
			{
                int num = 4;
                BT_FAN_INFORMATION[] fanInfo = new BT_FAN_INFORMATION[num];

                MatsuWrapperLibrary.FAN_INFORMATION[] fanInfo_matsu = new MatsuWrapperLibrary.FAN_INFORMATION[0];
				int retParam;
                lock (syncDriver)
                {
                    retParam = matsuDriver.getFanInformation(ref fanInfo_matsu);
                }
                // Success is 0 for Matsu and 1 for the other two wrappers, as in the temperature
                // reader.
                if ((retParam == 0) && (fanInfo_matsu.Count() != 0))
				{
					for (int i = 0; i < num; i++)
					{
						// A driver location with no case below stays FL_IGNORE, which every
						// consumer in this class skips.
						fanInfo[i].speed = 0;
						fanInfo[i].location = BT_FAN_LOCATION.FL_IGNORE;

						fanInfo[i].speed = fanInfo_matsu[i].speed;
						switch (fanInfo_matsu[i].location)
						{
							case MatsuWrapperLibrary.FAN_LOCATION.FL_LEFT_REAR:
								fanInfo[i].location = BT_FAN_LOCATION.FL_LEFT_REAR;
								break;
							case MatsuWrapperLibrary.FAN_LOCATION.FL_RIGHT_REAR:
								fanInfo[i].location = BT_FAN_LOCATION.FL_RIGHT_REAR;
								break;
							case MatsuWrapperLibrary.FAN_LOCATION.FL_BAY1:
								fanInfo[i].location = BT_FAN_LOCATION.FL_BAY1;
								break;
							case MatsuWrapperLibrary.FAN_LOCATION.FL_BAY2:
								fanInfo[i].location = BT_FAN_LOCATION.FL_BAY2;
								break;
						}
					}
					_fanInfo = fanInfo;

                    result = true;
                }
                else
                {
                    string msg = "getFanInformation_NoEncode failed. (" + retParam.ToString() + ")";
                    BufAppLogLibrary.Logger.Error(msg);
                }
            }
			else if (platformType == BT_NAS_PLATFORM.KIRI)
			{
                int num = 3;

				BT_FAN_INFORMATION[] fanInfo = new BT_FAN_INFORMATION[num];

				KiriWrapperLibrary.KIRI_FAN_SPD_INFORMATION[] fanInfo_kiri = new KiriWrapperLibrary.KIRI_FAN_SPD_INFORMATION[0];
				int retParam;
                lock (syncDriver)
                {
                    retParam = kiriDriver.getFanInformation(ref fanInfo_kiri);
                }
                if ((retParam == 1) && (fanInfo_kiri.Count() != 0))
				{
					for (int i = 0; i < num; i++)
					{
						fanInfo[i].speed = 0;
						fanInfo[i].location = BT_FAN_LOCATION.FL_IGNORE;

						fanInfo[i].speed = fanInfo_kiri[i].speed;
						switch (fanInfo_kiri[i].location)
						{
							case KiriWrapperLibrary.KIRI_FAN_SPD_LOCATION.FL_SYSTEM1:
								fanInfo[i].location = BT_FAN_LOCATION.FL_SYSTEM1;
								break;
							case KiriWrapperLibrary.KIRI_FAN_SPD_LOCATION.FL_SYSTEM2:
								fanInfo[i].location = BT_FAN_LOCATION.FL_SYSTEM2;
								break;
							case KiriWrapperLibrary.KIRI_FAN_SPD_LOCATION.FL_SYSTEM3:
								fanInfo[i].location = BT_FAN_LOCATION.FL_SYSTEM3;
								break;
						}
					}
					_fanInfo = fanInfo;

                    result = true;                    
				}
                else
                {
                    string eMsg = "getFanInformation failed. (" + retParam.ToString() + ")";
                    BufAppLogLibrary.Logger.Error(eMsg);
                }
            }
            else if (platformType == BT_NAS_PLATFORM.SUGI)
            {
                int num = 2;

                BT_FAN_INFORMATION[] fanInfo = new BT_FAN_INFORMATION[num];

                SugiWrapperLibrary.SUGI_FAN_SPD_INFORMATION[] fanInfo_sugi = new SugiWrapperLibrary.SUGI_FAN_SPD_INFORMATION[0];
                int retParam;
                lock (syncDriver)
                {
                    retParam = sugiDriver.getFanInformation(ref fanInfo_sugi);
                }
                if ((retParam == 1) && (fanInfo_sugi.Count() != 0))
                {
                    for (int i = 0; i < num; i++)
                    {
                        fanInfo[i].speed = 0;
                        fanInfo[i].location = BT_FAN_LOCATION.FL_IGNORE;

                        fanInfo[i].speed = fanInfo_sugi[i].speed;
                        switch (fanInfo_sugi[i].location)
                        {
                            case SugiWrapperLibrary.SUGI_FAN_LOCATION.FL_SYSTEM1:
                                fanInfo[i].location = BT_FAN_LOCATION.FL_SYSTEM1;
                                break;
                            case SugiWrapperLibrary.SUGI_FAN_LOCATION.FL_SYSTEM2:
                                fanInfo[i].location = BT_FAN_LOCATION.FL_SYSTEM2;
                                break;
                        }
                    }
                    _fanInfo = fanInfo;

                    result = true;
                }
                else
                {
                    string msg = "getFanInformation_NoEncode failed. (" + retParam.ToString() + ")";
                    BufAppLogLibrary.Logger.Error(msg);
                }
            }
            else
			{
				BufAppLogLibrary.Logger.Error("Unsupport platform!");
			}

            return result;
		}

        /// <summary>
        /// Produces one speed per fan the board has, in a fixed slot order, so callers can index by
        /// fan number. The array length comes from getNumberOfFan. Fans not fitted to the board are
        /// skipped, and slots with no reading stay 0. Example on Matsu board 4: LEFT_REAR at 1500
        /// and RIGHT_REAR at 1450 give [1500, 1450].
        /// </summary>
        public bool getFanSpeed(out string _strFs)
        {
            BufAppLogLibrary.Logger.Debug("BufTranslation::getFanSpeed()");

            _strFs = "";

            bool result = false;
            int max;
            // The return value is ignored because getNumberOfFan always returns true.
            getNumberOfFan(out max);
            BT_FAN_INFORMATION[] info = new BT_FAN_INFORMATION[0];
            result = getFanInformation_NoEncode(out info);
            if (!result)
            {
                BufAppLogLibrary.Logger.Error("getFanInformation_NoEncode failed.");
                return result;
            }

            UInt32[] fanSpeeds = new UInt32[max];

            foreach (BT_FAN_INFORMATION i in info)
            {
                int index = -1;

                if (platformType == BT_NAS_PLATFORM.MATSU)
                {
                    // Slot assignment must stay in step with getNumberOfFan: a board given 1 fan
                    // may only write slot 0, or the fanSpeeds array is overrun.
                    if(boardId == 0 || boardId == 1)
                    {
                        if (i.location != BT_FAN_LOCATION.FL_BAY1) continue;
                        index = 0;
                    }
                    else if(boardId == 2)
                    {
                        switch (i.location)
                        {
                            case BT_FAN_LOCATION.FL_BAY1:
                                index = 0;
                                break;
                            case BT_FAN_LOCATION.FL_BAY2:
                                index = 1;
                                break;
                            default:
                                continue;
                        }
                    }
                    else if(boardId == 4)
                    {
                        switch (i.location)
                        {
                            case BT_FAN_LOCATION.FL_LEFT_REAR:
                                index = 0;
                                break;
                            case BT_FAN_LOCATION.FL_RIGHT_REAR:
                                index = 1;
                                break;
                            default:
                                continue;
                        }
                    }
                    else
                    {
                        // Matsu boards other than 0, 1, 2 and 4 write no slot, so their fans all
                        // read 0.
                        continue;
                    }
                }
                else if (platformType == BT_NAS_PLATFORM.KIRI)
                {
                    switch (i.location)
                    {
                        case BT_FAN_LOCATION.FL_SYSTEM1:
                            index = 0;
                            break;
                        case BT_FAN_LOCATION.FL_SYSTEM2:
                            index = 1;
                            break;
                        case BT_FAN_LOCATION.FL_SYSTEM3:
                            index = 2;
                            break;
                        default:
                            continue;
                    }
                }else if (platformType == BT_NAS_PLATFORM.SUGI)
                {
                    if(boardId == 1 || boardId == 2)
                    {
                        if (i.location != BT_FAN_LOCATION.FL_SYSTEM1) continue;
                        index = 0;
                    }
                    else if(boardId == 3 || boardId == 5)
                    {
                        switch (i.location)
                        {
                            case BT_FAN_LOCATION.FL_SYSTEM1:
                                index = 0;
                                break;
                            case BT_FAN_LOCATION.FL_SYSTEM2:
                                index = 1;
                                break;
                            default:
                                continue;
                        }
                    }
                    else
                    {
                        // Sugi boards outside 1, 2, 3 and 5 have a zero-length array, so every fan
                        // is skipped.
                        continue;
                    }
                }
                else
                {
                    BufAppLogLibrary.Logger.Error("Unsupport platform!");
                    return false;
                }

                if (index != -1)
                {
                    fanSpeeds[index] = i.speed;
                }
            }

            _strFs = BufTranslationEncode.Encode_FanSpeed(fanSpeeds);

            BufAppLogLibrary.Logger.Debug(_strFs);

            return result;
        }

		/// <summary>
		/// Maps the common speed onto each driver's steps. Matsu and Sugi have fewer steps, so
		/// MIDDLE and LOWEST both become SLOW. Kiri has no stop, so STOP becomes LOWEST and
		/// fanSetStop stays false.
		/// </summary>
		public bool setFanSpeed(BT_FAN_SPEED _fan_speed)
		{
			BufAppLogLibrary.Logger.Debug("BufTranslation::setFanSpeed()");

			bool result = false;

			if (platformType == BT_NAS_PLATFORM.MATSU)
			{
				MatsuWrapperLibrary.FAN_SPEED speed = MatsuWrapperLibrary.FAN_SPEED.FS_SLOW;
				// fanSetStop is cleared before the switch and set only for a Matsu or Sugi stop
				// request, before the driver call. It therefore reflects the request even when
				// that call fails, and an invalid value still clears it.
				fanSetStop = false;
				switch (_fan_speed)
				{
					case BT_FAN_SPEED.FS_FULL:
						speed = MatsuWrapperLibrary.FAN_SPEED.FS_FULL;
						break;
					case BT_FAN_SPEED.FS_HIGH:
						speed = MatsuWrapperLibrary.FAN_SPEED.FS_HIGH;
						break;
					case BT_FAN_SPEED.FS_MIDDLE:
						speed = MatsuWrapperLibrary.FAN_SPEED.FS_SLOW;
						break;
					case BT_FAN_SPEED.FS_SLOW:
						speed = MatsuWrapperLibrary.FAN_SPEED.FS_SLOW;
						break;
					case BT_FAN_SPEED.FS_LOWEST:
						speed = MatsuWrapperLibrary.FAN_SPEED.FS_SLOW;
						break;
					case BT_FAN_SPEED.FS_STOP:
						speed = MatsuWrapperLibrary.FAN_SPEED.FS_STOP;
						fanSetStop = true;
						break;
					default:
						string msg = "invalid paramater! (" + _fan_speed.ToString() + ")";
						BufAppLogLibrary.Logger.Error(msg);
						return false;
				}
				int retParam;
                lock (syncDriver)
                {
                    retParam = matsuDriver.setFanSpeed(speed);
                }
                // Matsu reports success as 0.
                if (retParam == 0)
				{
					result = true;
				}
				else
				{
					string msg = "setFanSpeed failed. (" + retParam.ToString() + ")";
					BufAppLogLibrary.Logger.Error(msg);
				}
			}
			else if (platformType == BT_NAS_PLATFORM.KIRI)
			{
				KiriWrapperLibrary.KIRI_FAN_SPEED speed = KiriWrapperLibrary.KIRI_FAN_SPEED.FS_SLOW;
				fanSetStop = false;
				switch (_fan_speed)
				{
					case BT_FAN_SPEED.FS_FULL:
						speed = KiriWrapperLibrary.KIRI_FAN_SPEED.FS_FULL;
						break;
					case BT_FAN_SPEED.FS_HIGH:
						speed = KiriWrapperLibrary.KIRI_FAN_SPEED.FS_HIGH;
						break;
					case BT_FAN_SPEED.FS_MIDDLE:
						speed = KiriWrapperLibrary.KIRI_FAN_SPEED.FS_MIDDLE;
						break;
					case BT_FAN_SPEED.FS_SLOW:
                        speed = KiriWrapperLibrary.KIRI_FAN_SPEED.FS_SLOW;
						break;
					case BT_FAN_SPEED.FS_LOWEST:
						speed = KiriWrapperLibrary.KIRI_FAN_SPEED.FS_LOWEST;
						break;
					case BT_FAN_SPEED.FS_STOP:
                        speed = KiriWrapperLibrary.KIRI_FAN_SPEED.FS_LOWEST;
						break;
					default:
						string msg = "invalid paramater! (" + _fan_speed.ToString() + ")";
						BufAppLogLibrary.Logger.Error(msg);
						return false;
				}
				int retParam;
                lock (syncDriver)
                {
                    retParam = kiriDriver.setFanSpeed(speed);
                }
                // Kiri and Sugi report success as 1.
                if (retParam == 1)
				{
                    result = true;
                }
                else
                {
                    string eMsg = "setFanSpeed failed. (" + retParam.ToString() + ")";
                    BufAppLogLibrary.Logger.Error(eMsg);
                }
            }
			else if (platformType == BT_NAS_PLATFORM.SUGI)
			{
				SugiWrapperLibrary.SUGI_FAN_SPEED speed = SugiWrapperLibrary.SUGI_FAN_SPEED.FS_SLOW;
				fanSetStop = false;
				switch (_fan_speed)
				{
					case BT_FAN_SPEED.FS_FULL:
						speed = SugiWrapperLibrary.SUGI_FAN_SPEED.FS_FULL;
						break;
					case BT_FAN_SPEED.FS_HIGH:
						speed = SugiWrapperLibrary.SUGI_FAN_SPEED.FS_HIGH;
						break;
					case BT_FAN_SPEED.FS_MIDDLE:
						speed = SugiWrapperLibrary.SUGI_FAN_SPEED.FS_SLOW;
						break;
					case BT_FAN_SPEED.FS_SLOW:
						speed = SugiWrapperLibrary.SUGI_FAN_SPEED.FS_SLOW;
						break;
					case BT_FAN_SPEED.FS_LOWEST:
						speed = SugiWrapperLibrary.SUGI_FAN_SPEED.FS_SLOW;
						break;
					case BT_FAN_SPEED.FS_STOP:
						speed = SugiWrapperLibrary.SUGI_FAN_SPEED.FS_STOP;
						fanSetStop = true;
						break;
					default:
						string msg = "invalid paramater! (" + _fan_speed.ToString() + ")";
						BufAppLogLibrary.Logger.Error(msg);
						return false;
				}
				int retParam;
                lock (syncDriver)
                {
                    retParam = sugiDriver.setFanSpeed(speed);
                }
                if (retParam == 1)
				{
					result = true;
				}
				else
				{
					string msg = "setFanSpeed failed. (" + retParam.ToString() + ")";
					BufAppLogLibrary.Logger.Error(msg);
				}
			}
			else
			{
				BufAppLogLibrary.Logger.Error("Unsupport platform!");
			}

			return result;
		}

        /// <summary>
        /// Reports the flag from the last setFanSpeed; always returns true.
        /// </summary>
        public bool isFanSetStop(out bool _stop)
        {
            _stop = fanSetStop;

            return true;
        }

        /// <summary>
        /// Only Kiri reads a power supply state. Matsu and Sugi return true with PS_IGNORE, which
        /// callers must treat as "no data".
        /// </summary>
        public bool getPsuStatus(out BT_PSU_STATUS _state)
        {
            BufAppLogLibrary.Logger.Debug("BufTranslation::getPsuStatus()");

            bool result = false;

            _state = BT_PSU_STATUS.PS_IGNORE;

            if (platformType == BT_NAS_PLATFORM.MATSU)
            {
                result = true;
            }
            else if (platformType == BT_NAS_PLATFORM.KIRI)
            {
                KiriWrapperLibrary.KIRI_PSU_STATUS state = KiriWrapperLibrary.KIRI_PSU_STATUS.PSS_UNKNOWN;
                int retParam;
                lock (syncDriver)
                {
                    retParam = kiriDriver.getPsuStatus(ref state);
                }
                if (retParam == 1)
                {
                    // A Kiri state outside the three mapped values keeps PS_IGNORE while still
                    // returning true.
                    switch (state)
                    {
                        case KiriWrapperLibrary.KIRI_PSU_STATUS.PSS_UNKNOWN:
                            _state = BT_PSU_STATUS.PS_UNKNOW;
                            break;
                        case KiriWrapperLibrary.KIRI_PSU_STATUS.PSS_SUCCESS:
                            _state = BT_PSU_STATUS.PS_FINE;
                            break;
                        case KiriWrapperLibrary.KIRI_PSU_STATUS.PSS_FAIL:
                            _state = BT_PSU_STATUS.PS_BROKEN;
                            break;
                    }
                    result = true;
                }
                else
                {
                    string msg = "getPsuStatus failed. (" + retParam.ToString() + ")";
                    BufAppLogLibrary.Logger.Error(msg);
                }
            }
            else if (platformType == BT_NAS_PLATFORM.SUGI)
            {
                result = true;
            }
            else
            {
                BufAppLogLibrary.Logger.Error("Unsupport platform!");
            }

            return result;
        }

		/// <summary>
		/// Reads presence and power for a fixed number of bays, 8 on Matsu and Sugi and 12 on Kiri,
		/// and encodes them. The driver array must hold at least that many entries. Capacity, model
		/// name and error status are filled only on Kiri; on the other platforms they stay 0, empty
		/// and HES_IGNORE.
		/// </summary>
		public bool getHddInformation(out string _strHi)
		{
			BufAppLogLibrary.Logger.Debug("BufTranslation::getHddInformation()");

			_strHi = "";

            bool result = false;

			if (platformType == BT_NAS_PLATFORM.MATSU)
			{
                int num = 8;

                BT_HDD_INFORMATION[] hi = new BT_HDD_INFORMATION[num];

                MatsuWrapperLibrary.HDD_INFORMATION[] hi_matsu = new MatsuWrapperLibrary.HDD_INFORMATION[0];
				int retParam;

                lock (syncDriver)
                {
                    retParam = matsuDriver.getHddInformation(ref hi_matsu);
                }
                if ((retParam == 0) && (hi_matsu.Count() != 0))
				{
					for (int i = 0; i < num; i++)
					{
						// Each entry starts at the IGNORE and empty values, so any driver value
						// without a case below is reported as IGNORE.
						hi[i].location = BT_HDD_LOCATION.HL_IGNORE;
						hi[i].power = BT_HDD_POWER.HP_IGNORE;
						hi[i].presence = BT_HDD_STATUS.HS_IGNORE;
                        hi[i].hd_Capacity = 0;
                        hi[i].hd_ModelName = "";
                        hi[i].errstatus = BT_HDD_ERR_STTS.HES_IGNORE;

						switch (hi_matsu[i].location)
						{
							case MatsuWrapperLibrary.HDD_LOCATION.HL_HDD1:
								hi[i].location = BT_HDD_LOCATION.HL_HDD1;
								break;
							case MatsuWrapperLibrary.HDD_LOCATION.HL_HDD2:
								hi[i].location = BT_HDD_LOCATION.HL_HDD2;
								break;
							case MatsuWrapperLibrary.HDD_LOCATION.HL_HDD3:
								hi[i].location = BT_HDD_LOCATION.HL_HDD3;
								break;
							case MatsuWrapperLibrary.HDD_LOCATION.HL_HDD4:
								hi[i].location = BT_HDD_LOCATION.HL_HDD4;
								break;
							case MatsuWrapperLibrary.HDD_LOCATION.HL_HDD5:
								hi[i].location = BT_HDD_LOCATION.HL_HDD5;
								break;
							case MatsuWrapperLibrary.HDD_LOCATION.HL_HDD6:
								hi[i].location = BT_HDD_LOCATION.HL_HDD6;
								break;
							case MatsuWrapperLibrary.HDD_LOCATION.HL_HDD7:
								hi[i].location = BT_HDD_LOCATION.HL_HDD7;
								break;
							case MatsuWrapperLibrary.HDD_LOCATION.HL_HDD8:
								hi[i].location = BT_HDD_LOCATION.HL_HDD8;
								break;
						}

						switch (hi_matsu[i].power)
						{
							case MatsuWrapperLibrary.HDD_POWER.HP_POWER_ON:
								hi[i].power = BT_HDD_POWER.HP_POWER_ON;
								break;
							case MatsuWrapperLibrary.HDD_POWER.HP_POWER_OFF:
								hi[i].power = BT_HDD_POWER.HP_POWER_OFF;
								break;
						}

						switch (hi_matsu[i].presence)
						{
							case MatsuWrapperLibrary.HDD_STATUS.HS_PRESENCE:
								hi[i].presence = BT_HDD_STATUS.HS_PRESENCE;
								break;
							case MatsuWrapperLibrary.HDD_STATUS.HS_ABSENCE:
								hi[i].presence = BT_HDD_STATUS.HS_ABSENCE;
								break;
						}
					}
					_strHi = BufTranslationEncode.Encode_HddInformation(hi);

					BufAppLogLibrary.Logger.Debug(_strHi);

					result = true;
				}
				else
				{
                    string msg = "getHDDPresence failed. (" + retParam.ToString() + ")";
                    BufAppLogLibrary.Logger.Error(msg);
                }
            }
			else if (platformType == BT_NAS_PLATFORM.KIRI)
			{
                int num = 12;

                BT_HDD_INFORMATION[] hi = new BT_HDD_INFORMATION[num];

                KiriWrapperLibrary.KIRI_HDD_INFORMATION[] hi_kiri = new KiriWrapperLibrary.KIRI_HDD_INFORMATION[0];
				int retParam;

                lock (syncDriver)
                {
                    retParam = kiriDriver.getHddInformation(ref hi_kiri);
                }
                // Kiri reports success as 1, Matsu as 0.
                if ((retParam == 1) && (hi_kiri.Count() != 0))
				{
                    for(int i=0; i<num; i++)
					{
						hi[i].location = BT_HDD_LOCATION.HL_IGNORE;
						hi[i].power = BT_HDD_POWER.HP_IGNORE;
						hi[i].presence = BT_HDD_STATUS.HS_IGNORE;
                        hi[i].hd_Capacity = 0;
                        hi[i].hd_ModelName = "";
                        hi[i].errstatus = BT_HDD_ERR_STTS.HES_IGNORE;

						switch (hi_kiri[i].hd_SlotNumber)
						{
							case KiriWrapperLibrary.KIRI_HDD_LOCATION.HL_HDD1:
								hi[i].location = BT_HDD_LOCATION.HL_HDD1;
								break;
							case KiriWrapperLibrary.KIRI_HDD_LOCATION.HL_HDD2:
								hi[i].location = BT_HDD_LOCATION.HL_HDD2;
								break;
							case KiriWrapperLibrary.KIRI_HDD_LOCATION.HL_HDD3:
								hi[i].location = BT_HDD_LOCATION.HL_HDD3;
								break;
							case KiriWrapperLibrary.KIRI_HDD_LOCATION.HL_HDD4:
								hi[i].location = BT_HDD_LOCATION.HL_HDD4;
								break;
							case KiriWrapperLibrary.KIRI_HDD_LOCATION.HL_HDD5:
								hi[i].location = BT_HDD_LOCATION.HL_HDD5;
								break;
							case KiriWrapperLibrary.KIRI_HDD_LOCATION.HL_HDD6:
								hi[i].location = BT_HDD_LOCATION.HL_HDD6;
								break;
							case KiriWrapperLibrary.KIRI_HDD_LOCATION.HL_HDD7:
								hi[i].location = BT_HDD_LOCATION.HL_HDD7;
								break;
							case KiriWrapperLibrary.KIRI_HDD_LOCATION.HL_HDD8:
								hi[i].location = BT_HDD_LOCATION.HL_HDD8;
								break;
							case KiriWrapperLibrary.KIRI_HDD_LOCATION.HL_HDD9:
								hi[i].location = BT_HDD_LOCATION.HL_HDD9;
								break;
							case KiriWrapperLibrary.KIRI_HDD_LOCATION.HL_HDD10:
								hi[i].location = BT_HDD_LOCATION.HL_HDD10;
								break;
							case KiriWrapperLibrary.KIRI_HDD_LOCATION.HL_HDD11:
								hi[i].location = BT_HDD_LOCATION.HL_HDD11;
								break;
							case KiriWrapperLibrary.KIRI_HDD_LOCATION.HL_HDD12:
								hi[i].location = BT_HDD_LOCATION.HL_HDD12;
								break;
						}

						switch (hi_kiri[i].hd_PowerStatus)
						{
                            case KiriWrapperLibrary.KIRI_HDD_POWER.HP_POWER_ON:
								hi[i].power = BT_HDD_POWER.HP_POWER_ON;
								break;
                            case KiriWrapperLibrary.KIRI_HDD_POWER.HP_POWER_OFF:
								hi[i].power = BT_HDD_POWER.HP_POWER_OFF;
								break;
						}

						switch (hi_kiri[i].hd_PresenceStatus)
						{
                            case KiriWrapperLibrary.KIRI_HDD_PLUG_STTS.HS_PRESENCE:
								hi[i].presence = BT_HDD_STATUS.HS_PRESENCE;
								break;
                            case KiriWrapperLibrary.KIRI_HDD_PLUG_STTS.HS_ABSENCE:
								hi[i].presence = BT_HDD_STATUS.HS_ABSENCE;
								break;
						}

                        // Capacity and model name are copied as given; only Kiri's wrapper
                        // supplies them.
                        hi[i].hd_Capacity = hi_kiri[i].hd_Capacity;

                        hi[i].hd_ModelName = hi_kiri[i].hd_ModelName;

                        switch (hi_kiri[i].hd_ErrStatus)
                        {
                            case KiriWrapperLibrary.KIRI_HDD_ERR_STTS.HES_UNKNOWN:
                                hi[i].errstatus = BT_HDD_ERR_STTS.HES_UNKNOW;
                                break;
                            case KiriWrapperLibrary.KIRI_HDD_ERR_STTS.HES_NORMAL:
                                hi[i].errstatus = BT_HDD_ERR_STTS.HES_NORMAL;
                                break;
                            case KiriWrapperLibrary.KIRI_HDD_ERR_STTS.HES_FAIL:
                                hi[i].errstatus = BT_HDD_ERR_STTS.HES_FAIL;
                                break;
                        }
					}
					_strHi = BufTranslationEncode.Encode_HddInformation(hi);

					BufAppLogLibrary.Logger.Debug(_strHi);

					result = true;

                    // Each successful Kiri read advances the presence history. If any slot went
                    // from present to absent since the previous read, a running imhere animation
                    // is stopped; changeImhereState returns at once if none is running.
                    // checkHddAbsence reads maxHddCount entries of this 12-entry array, so
                    // maxHddCount must not exceed 12.
                    bool status = checkHddAbsence(maxHddCount, hi, ref oldHddPresence, ref nowHddPresence);
                    if(status)
                    {
                        imHereStop();
                    }
                }
                else
                {
                    string eMsg = "getHDDPresence failed. (" + retParam.ToString() + ")";
                    BufAppLogLibrary.Logger.Error(eMsg);
                }
			}
            else if (platformType == BT_NAS_PLATFORM.SUGI)
            {
                int num = 8;

                BT_HDD_INFORMATION[] hi = new BT_HDD_INFORMATION[num];

                SugiWrapperLibrary.SUGI_HDD_INFORMATION[] hi_sugi = new SugiWrapperLibrary.SUGI_HDD_INFORMATION[0];
                int retParam;

                lock (syncDriver)
                {
                    retParam = sugiDriver.getHddInformation(ref hi_sugi);
                }
                if ((retParam == 1) && (hi_sugi.Count() != 0))
                {
                    for (int i = 0; i < num; i++)
                    {
                        hi[i].location = BT_HDD_LOCATION.HL_IGNORE;
                        hi[i].power = BT_HDD_POWER.HP_IGNORE;
                        hi[i].presence = BT_HDD_STATUS.HS_IGNORE;
                        hi[i].hd_Capacity = 0;
                        hi[i].hd_ModelName = "";
                        hi[i].errstatus = BT_HDD_ERR_STTS.HES_IGNORE;

                        switch (hi_sugi[i].hd_LocNumber)
                        {
                            case SugiWrapperLibrary.SUGI_HDD_LOCATION.HL_HDD1:
                                hi[i].location = BT_HDD_LOCATION.HL_HDD1;
                                break;
                            case SugiWrapperLibrary.SUGI_HDD_LOCATION.HL_HDD2:
                                hi[i].location = BT_HDD_LOCATION.HL_HDD2;
                                break;
                            case SugiWrapperLibrary.SUGI_HDD_LOCATION.HL_HDD3:
                                hi[i].location = BT_HDD_LOCATION.HL_HDD3;
                                break;
                            case SugiWrapperLibrary.SUGI_HDD_LOCATION.HL_HDD4:
                                hi[i].location = BT_HDD_LOCATION.HL_HDD4;
                                break;
                            case SugiWrapperLibrary.SUGI_HDD_LOCATION.HL_HDD5:
                                hi[i].location = BT_HDD_LOCATION.HL_HDD5;
                                break;
                            case SugiWrapperLibrary.SUGI_HDD_LOCATION.HL_HDD6:
                                hi[i].location = BT_HDD_LOCATION.HL_HDD6;
                                break;
                            case SugiWrapperLibrary.SUGI_HDD_LOCATION.HL_HDD7:
                                hi[i].location = BT_HDD_LOCATION.HL_HDD7;
                                break;
                            case SugiWrapperLibrary.SUGI_HDD_LOCATION.HL_HDD8:
                                hi[i].location = BT_HDD_LOCATION.HL_HDD8;
                                break;
                        }

                        switch (hi_sugi[i].hd_PowerStatus)
                        {
                            case SugiWrapperLibrary.SUGI_HDD_POWER.HP_POWER_ON:
                                hi[i].power = BT_HDD_POWER.HP_POWER_ON;
                                break;
                            case SugiWrapperLibrary.SUGI_HDD_POWER.HP_POWER_OFF:
                                hi[i].power = BT_HDD_POWER.HP_POWER_OFF;
                                break;
                        }

                        switch (hi_sugi[i].hd_PresenceStatus)
                        {
                            case SugiWrapperLibrary.SUGI_HDD_PLUG_STTS.HS_PRESENCE:
                                hi[i].presence = BT_HDD_STATUS.HS_PRESENCE;
                                break;
                            case SugiWrapperLibrary.SUGI_HDD_PLUG_STTS.HS_ABSENCE:
                                hi[i].presence = BT_HDD_STATUS.HS_ABSENCE;
                                break;
                        }
                    }
                    _strHi = BufTranslationEncode.Encode_HddInformation(hi);

                    BufAppLogLibrary.Logger.Debug(_strHi);

                    result = true;
                }
                else
                {
                    string eMsg = "getHDDPresence failed. (" + retParam.ToString() + ")";
                    BufAppLogLibrary.Logger.Error(eMsg);
                }
            }
			else
			{
				BufAppLogLibrary.Logger.Error("Unsupport platform!");
			}

            return result;
		}

		/// <summary>
		/// Kiri-only in practice. Matsu and Sugi get false and an empty string from the helper.
		/// </summary>
		public bool getPDInformation(out string _strPdi)
		{
			BufAppLogLibrary.Logger.Debug("BufTranslation::getPDInformation()");

			_strPdi = "";

            BT_MCI_PD_INFORMATION[] pdi;
            if (!getPDInformation_NoEncode(out pdi))
            {
                return false;
            }

			_strPdi = BufTranslationEncode.Encode_PDInformation(pdi);

			BufAppLogLibrary.Logger.Debug(_strPdi);

            return true;
		}

        /// <summary>
        /// Only Kiri has physical drive data; Matsu and Sugi return false with an empty array. Kiri
        /// copies 12 entries, so the controller array must hold at least 12. Failure is detected
        /// only through an exception from the wrapper, which is logged and leaves result false.
        /// </summary>
        private bool getPDInformation_NoEncode(out BT_MCI_PD_INFORMATION[] _pdInfo)
        {
            BufAppLogLibrary.Logger.Debug("BufTranslation::getPDInformation_NoEncode()");

            bool result = false;

            _pdInfo = new BT_MCI_PD_INFORMATION[0];

            if (platformType == BT_NAS_PLATFORM.MATSU)
            {
            }
            else if (platformType == BT_NAS_PLATFORM.KIRI)
            {
                int num = 12;

                BT_MCI_PD_INFORMATION[] pdInfo = new BT_MCI_PD_INFORMATION[num];

                MegaCliWrapperLibrary.MCI_PD_INFORMATION[] pdInfo_mci = new MegaCliWrapperLibrary.MCI_PD_INFORMATION[0];
                // The MegaCli lock, not syncDriver, guards this call, so it does not wait on board
                // driver traffic.
                lock (syncMegaCli)
                {
                    try
                    {
                        megaCli.getPDInformation(ref pdInfo_mci);
                        result = true;
                    }catch(Exception e)
                    {
                        BufAppLogLibrary.Logger.ExceptionError(e);
                    }
                }
                if (result)
                {
                    for (int i = 0; i < num; i++)
                    {
                        pdInfo[i].wwn = "";
                        pdInfo[i].temperature = 0;
                        pdInfo[i].mediaErrorCount = 0;
                        pdInfo[i].otherErrorCount = 0;
                        pdInfo[i].state = BT_MCI_PD_STATE.PDS_IGNORE;
                        pdInfo[i].isLogicalDrive = false;
                        pdInfo[i].logicalDriveDiskGroup = 0;
                        pdInfo[i].productName = "";
                        pdInfo[i].rawSize = 0;

                        // A controller state with no case below keeps PDS_IGNORE.
                        switch (pdInfo_mci[i].state)
                        {
                            case MegaCliWrapperLibrary.MCI_PD_STATE.PDS_UNKNOWN:
                                pdInfo[i].state = BT_MCI_PD_STATE.PDS_UNKNOWN;
                                break;
                            case MegaCliWrapperLibrary.MCI_PD_STATE.PDS_ONLINE:
                                pdInfo[i].state = BT_MCI_PD_STATE.PDS_ONLINE;
                                break;
                            case MegaCliWrapperLibrary.MCI_PD_STATE.PDS_UNCONFIGUREDGOOD:
                                pdInfo[i].state = BT_MCI_PD_STATE.PDS_UNCONFIGUREDGOOD;
                                break;
                            case MegaCliWrapperLibrary.MCI_PD_STATE.PDS_HOTSPARE:
                                pdInfo[i].state = BT_MCI_PD_STATE.PDS_HOTSPARE;
                                break;
                            case MegaCliWrapperLibrary.MCI_PD_STATE.PDS_FAILED:
                                pdInfo[i].state = BT_MCI_PD_STATE.PDS_FAILED;
                                break;
                            case MegaCliWrapperLibrary.MCI_PD_STATE.PDS_REBUILD:
                                pdInfo[i].state = BT_MCI_PD_STATE.PDS_REBUILD;
                                break;
                            case MegaCliWrapperLibrary.MCI_PD_STATE.PDS_UNCONFIGUREDBAD:
                                pdInfo[i].state = BT_MCI_PD_STATE.PDS_UNCONFIGUREDBAD;
                                break;
                            case MegaCliWrapperLibrary.MCI_PD_STATE.PDS_MISSING:
                                pdInfo[i].state = BT_MCI_PD_STATE.PDS_MISSING;
                                break;
                            case MegaCliWrapperLibrary.MCI_PD_STATE.PDS_OFFLINE:
                                pdInfo[i].state = BT_MCI_PD_STATE.PDS_OFFLINE;
                                break;
                        }
                        pdInfo[i].wwn = pdInfo_mci[i].wwn;
                        pdInfo[i].temperature = pdInfo_mci[i].temperature;
                        pdInfo[i].mediaErrorCount = pdInfo_mci[i].mediaErrorCount;
                        pdInfo[i].otherErrorCount = pdInfo_mci[i].otherErrorCount;
                        pdInfo[i].isLogicalDrive = pdInfo_mci[i].isLogicalDrive;
                        pdInfo[i].logicalDriveDiskGroup = pdInfo_mci[i].logicalDriveDiskGroup;
                        pdInfo[i].productName = pdInfo_mci[i].productName;
                        pdInfo[i].rawSize = pdInfo_mci[i].rawSize;
                    }
                }
                // This assignment runs even after an exception, so _pdInfo then holds 12 default
                // entries; callers rely on the false result rather than on the array.
                _pdInfo = pdInfo;
            }

            return result;
        }

        /// <summary>
        /// Only Kiri reports logical drives; Matsu and Sugi return false with an empty string and
        /// no log. The count follows whatever the controller returns, so zero logical drives gives
        /// an encoded empty list and true.
        /// </summary>
        public bool getLDInformation(out string _strLdi)
        {
            BufAppLogLibrary.Logger.Debug("BufTranslation::getLDInformation()");

            _strLdi = "";

            bool result = false;

            if (platformType == BT_NAS_PLATFORM.MATSU)
            {
            }else if(platformType == BT_NAS_PLATFORM.SUGI)
            {
            }
            else if (platformType == BT_NAS_PLATFORM.KIRI)
            {
                MegaCliWrapperLibrary.MCI_LD_INFORMATION[] ldInfo_mci = new MegaCliWrapperLibrary.MCI_LD_INFORMATION[0];
                lock (syncMegaCli)
                {
                    try
                    {
                        megaCli.getLDInformation(ref ldInfo_mci);
                        result = true;
                    }
                    catch (Exception e)
                    {
                        BufAppLogLibrary.Logger.ExceptionError(e);
                    }
                }

                if (result)
                {
                    int num = ldInfo_mci.Count();
                    BT_MCI_LD_INFORMATION[] ldInfo_bt = new BT_MCI_LD_INFORMATION[num];
                    for (int i = 0; i < num; i++)
                    {
                        // Defaults first, so an unmapped controller state encodes as PLS_IGNORE.
                        ldInfo_bt[i].state = BT_MCI_LD_STATE.PLS_IGNORE;
                        ldInfo_bt[i].initialize = false;
                        ldInfo_bt[i].checkConsistency = false;
                        ldInfo_bt[i].migration = false;

                        switch (ldInfo_mci[i].state)
                        {
                            case MegaCliWrapperLibrary.MCI_LD_STATE.PLS_UNKNOWN:
                                ldInfo_bt[i].state = BT_MCI_LD_STATE.PLS_UNKNOWN;
                                break;
                            case MegaCliWrapperLibrary.MCI_LD_STATE.PLS_OPTIMAL:
                                ldInfo_bt[i].state = BT_MCI_LD_STATE.PLS_OPTIMAL;
                                break;
                            case MegaCliWrapperLibrary.MCI_LD_STATE.PLS_DEGRADED:
                                ldInfo_bt[i].state = BT_MCI_LD_STATE.PLS_DEGRADED;
                                break;
                            case MegaCliWrapperLibrary.MCI_LD_STATE.PLS_PARTIALDEGRADED:
                                ldInfo_bt[i].state = BT_MCI_LD_STATE.PLS_PARTIALDEGRADED;
                                break;
                            case MegaCliWrapperLibrary.MCI_LD_STATE.PLS_FAILED:
                                ldInfo_bt[i].state = BT_MCI_LD_STATE.PLS_FAILED;
                                break;
                            case MegaCliWrapperLibrary.MCI_LD_STATE.PLS_OFFLINE:
                                ldInfo_bt[i].state = BT_MCI_LD_STATE.PLS_OFFLINE;
                                break;
                        }
                        ldInfo_bt[i].initialize = ldInfo_mci[i].initialize;
                        ldInfo_bt[i].checkConsistency = ldInfo_mci[i].checkConsistency;
                        ldInfo_bt[i].migration = ldInfo_mci[i].migration;
                    }

                    _strLdi = BufTranslationEncode.Encode_LDInformation(ldInfo_bt);

                    BufAppLogLibrary.Logger.Debug(_strLdi);
                }
            }else
            {
                BufAppLogLibrary.Logger.Error("Unsupport platform!");
            }

            return result;
        }

		/// <summary>
		/// Kiri only; Matsu and Sugi return false without a log. The location becomes a 0-based
		/// slot index, and the wrapper's result is returned as is. An exception is logged and gives
		/// false.
		/// </summary>
		public bool changePdUnconfiguredGood(BT_HDD_LOCATION _loc)
		{
			BufAppLogLibrary.Logger.Debug("BufTranslation::changePdUnconfiguredGood()");

			bool result = false;

            if (platformType == BT_NAS_PLATFORM.MATSU)
            {
            }else if(platformType == BT_NAS_PLATFORM.SUGI)
            {
            }
            else if (platformType == BT_NAS_PLATFORM.KIRI)
            {
                // Any location outside HDD1..HDD12 maps to 0, so it acts on the first slot.
                int index = BT_HDD_LOCATION2Index(_loc);

                lock (syncMegaCli)
                {
                    try
                    {
                        result = megaCli.changePdUnconfiguredGood(index, true);
                    }
                    catch (Exception e)
                    {
                        BufAppLogLibrary.Logger.ExceptionError(e);
                    }
                }
            }
            else
            {
                BufAppLogLibrary.Logger.Error("Unsupport platform!");
            }

            return result;
		}

        /// <summary>
        /// Starts miconapl with the argument and returns without waiting. A true result therefore
        /// only means the process was started; the exit code and output are never seen. Kiri
        /// returns false without a log, since it has no miconapl.
        /// </summary>
        public bool execMiconapl(string _arg)
        {
            BufAppLogLibrary.Logger.Debug("BufTranslation::execMiconapl()");

            bool result = false;

            if (platformType == BT_NAS_PLATFORM.MATSU || platformType == BT_NAS_PLATFORM.SUGI)
            {
                Process p = new Process();
                p.StartInfo.FileName = miconaplExeFile;
                p.StartInfo.CreateNoWindow = true;
                p.StartInfo.UseShellExecute = false;
                p.StartInfo.Arguments = _arg;

                // The lock covers only the start, so this command may still be running when the
                // next miconapl call begins.
                lock (syncMiconapl)
                {
                    p.Start();
                }
                // Close releases this object's handle only; the child process keeps running.
                p.Close();
                result = true;
            }else if(platformType != BT_NAS_PLATFORM.KIRI)
            {
                BufAppLogLibrary.Logger.Error("Unsupport platform!");
            }

            return result;
        }

        /// <summary>
        /// Runs miconapl and waits up to TIMEOUT_MICONAPL, polling HasExited every 100 ms. result
        /// is true only if the process exits in time; the exit code is then returned and stdout is
        /// read. Every LED, LCD and buzzer setter on Matsu and Sugi goes through here and judges
        /// success by _exitcode == 0, so a timeout counts as a failure there.
        /// </summary>
        public bool execMiconaplEx(string _arg, out int _exitcode, out string _standardoutput)
        {
            BufAppLogLibrary.Logger.Debug("BufTranslation::execMiconaplEx()");

            bool result = false;

            _exitcode = 0;
            _standardoutput = "";

            if (platformType == BT_NAS_PLATFORM.MATSU || platformType == BT_NAS_PLATFORM.SUGI)
            {
                Process p = new Process();
                p.StartInfo.FileName = miconaplExeFile;
                p.StartInfo.CreateNoWindow = true;
                p.StartInfo.UseShellExecute = false;
                p.StartInfo.Arguments = _arg;
                p.StartInfo.RedirectStandardOutput = true;

                int i;
                _exitcode = -1;      // kept when miconapl does not exit within TIMEOUT_MICONAPL
                // The lock spans start, wait and output read, so concurrent callers queue behind
                // each other, each for up to about five seconds.
                lock (syncMiconapl)
                {
                    p.Start();
                    for (i = 0; i < (TIMEOUT_MICONAPL / TIMEOUT_MICONAPL_CHECK_CYCLE); i++)
                    {
                        if (p.HasExited == false)
                        {
                            // Refresh discards cached process information before the next
                            // HasExited check.
                            p.Refresh();
                            Thread.Sleep(TIMEOUT_MICONAPL_CHECK_CYCLE);
                        }
                        else
                        {
                            _exitcode = p.ExitCode;
                            result = true;
                            break;
                        }
                    }

                    if (result)
                    {
                        // Output is read only after an exit in time; on a timeout _standardoutput
                        // stays empty.
                        _standardoutput = p.StandardOutput.ReadToEnd();
                        // Carriage returns become newlines before trimming, so "a\r\nb\r\n" turns
                        // into "a\n\nb".
                        _standardoutput = _standardoutput.Replace("\r", "\n");
                        _standardoutput = _standardoutput.Trim();
                    }
                    p.Close();
                }
            }
            else if (platformType != BT_NAS_PLATFORM.KIRI)
            {
                BufAppLogLibrary.Logger.Error("Unsupport platform!");
            }

            return result;
        }

		/// <summary>
		/// Matsu and Sugi run the fixed rescan script through diskpart and return true only if it
		/// exits within about a minute; its output is not captured. Kiri returns true without doing
		/// anything. Start or wait errors are logged and give false.
		/// </summary>
		public bool rescanDisk()
		{
			BufAppLogLibrary.Logger.Debug("BufTranslation::rescanDisk()");

			bool result = false;

            if (platformType == BT_NAS_PLATFORM.MATSU || platformType == BT_NAS_PLATFORM.SUGI)
            {
                using (Process p = new Process())
                {
                    p.StartInfo.FileName = "diskpart.exe";
                    p.StartInfo.CreateNoWindow = true;
                    p.StartInfo.UseShellExecute = false;
                    // The script path is wrapped in quotes because it sits under Program Files and
                    // so contains spaces.
                    p.StartInfo.Arguments = "/s \"" + diskpartScriptFile + "\"";
                    p.StartInfo.RedirectStandardOutput = false;

                    int i;
                    lock (syncDiskpart)
                    {
                        try
                        {
                            p.Start();
                            for (i = 0; i < (TIMEOUT_DISKPART / TIMEOUT_DISKPART_CHECK_CYCLE); i++)
                            {
                                if (p.HasExited == false)
                                {
                                    p.Refresh();
                                    Thread.Sleep(TIMEOUT_DISKPART_CHECK_CYCLE);
                                }
                                else
                                {
                                    result = true;
                                    break;
                                }
                            }
                        }
                        catch (Exception e)
                        {
                            BufAppLogLibrary.Logger.ExceptionError(e);
                        }
                        finally
                        {
                            // The finally block frees the handle on every path, including a failed
                            // start.
                            p.Close();
                        }
                    }

                }
            }
            else if (platformType == BT_NAS_PLATFORM.KIRI)
            {
                result = true;
            }
            else
            {
                BufAppLogLibrary.Logger.Error("Unsupport platform!");
            }

            return result;
		}

        /// <summary>
        /// Runs the fixed list volume script through execDiskPart and passes back its cleaned
        /// output and result.
        /// </summary>
        public bool getVolumeStatus(out string _standardoutput)
        {
            BufAppLogLibrary.Logger.Debug("BufTranslation::getVolumeStatus()");

            return execDiskPart(diskpartListVolumeScriptFile, out _standardoutput);
        }

        /// <summary>
        /// Shared diskpart runner with the same wait and timeout rules as rescanDisk, but stdout is
        /// captured, each CR turned into LF, and the text trimmed. On a timeout or exception the
        /// output stays empty and the result is false. On Kiri it returns true with empty output,
        /// so callers cannot tell that apart from an empty listing.
        /// </summary>
        public bool execDiskPart(string scriptPath, out string _standardoutput)
        {
            bool result = false;
            _standardoutput = "";

            if (platformType == BT_NAS_PLATFORM.MATSU || platformType == BT_NAS_PLATFORM.SUGI)
            {
                using (Process p = new Process())
                {

                    p.StartInfo.FileName = "diskpart.exe";
                    p.StartInfo.CreateNoWindow = true;
                    p.StartInfo.UseShellExecute = false;
                    p.StartInfo.Arguments = "/s \"" + scriptPath + "\"";
                    p.StartInfo.RedirectStandardOutput = true;

                    int i;
                    lock (syncDiskpart)
                    {
                        try
                        {
                            p.Start();
                            for (i = 0; i < (TIMEOUT_DISKPART / TIMEOUT_DISKPART_CHECK_CYCLE); i++)
                            {
                                if (p.HasExited == false)
                                {
                                    p.Refresh();
                                    Thread.Sleep(TIMEOUT_DISKPART_CHECK_CYCLE);
                                }
                                else
                                {
                                    result = true;
                                    break;
                                }
                            }

                            if (result)
                            {
                                // Reading after the exit check means output is taken only from
                                // runs that finished in time.
                                _standardoutput = p.StandardOutput.ReadToEnd();
                                _standardoutput = _standardoutput.Replace("\r", "\n");
                                _standardoutput = _standardoutput.Trim();
                            }
                        }
                        catch (Exception e)
                        {
                            BufAppLogLibrary.Logger.ExceptionError(e);
                        }
                        finally
                        {
                            p.Close();
                        }
                    }

                }
            }
            else if (platformType == BT_NAS_PLATFORM.KIRI)
            {
                result = true;
            }
            else
            {
                BufAppLogLibrary.Logger.Error("Unsupport platform!");
            }

            return result;
        }

        /// <summary>
        /// Runs the fixed list disk script; same results as execDiskPart.
        /// </summary>
        public bool getListDisk(out string _standardoutput)
        {
            BufAppLogLibrary.Logger.Debug("BufTranslation::getListDisk()");
            return execDiskPart(diskpartListDiskScriptFile, out _standardoutput);
        }

        /// <summary>
        /// Writes a three-line ASCII script the first time a disk number is requested and reuses it
        /// afterwards; an existing file is never rewritten. Example: disk 3 gives detaildisk3.txt
        /// containing "SELECT DISK 3", "DETAIL DISK" and "EXIT". The file is written on every
        /// platform, though only Matsu and Sugi run it.
        /// </summary>
        public bool getDetailDisk(UInt32 _diskNo, out string _standardoutput)
        {
            BufAppLogLibrary.Logger.Debug("BufTranslation::getDetailDisk()");

            if (!System.IO.File.Exists(String.Format(diskpartDetailDiskScriptFile, _diskNo)))
            {
                System.IO.StreamWriter sw = new System.IO.StreamWriter(
                            String.Format(diskpartDetailDiskScriptFile, _diskNo),
                            false,
                            System.Text.Encoding.GetEncoding("ASCII"));
                sw.WriteLine(String.Format("SELECT DISK {0}", _diskNo));
                sw.WriteLine("DETAIL DISK");
                sw.WriteLine("EXIT");
                sw.Close();
            }

            return execDiskPart(String.Format(diskpartDetailDiskScriptFile, _diskNo), out _standardoutput);
        }

        /// <summary>
        /// Sends a version request through miconapl and treats exit code 0 as a working connection.
        /// A timeout leaves the exit code at -1 and gives false. Kiri returns false without a log.
        /// </summary>
        public bool initializeSerialPort()
        {
            BufAppLogLibrary.Logger.Debug("BufTranslation::initialize()");

            bool result = false;

            if (platformType == BT_NAS_PLATFORM.MATSU || platformType == BT_NAS_PLATFORM.SUGI)
            {
                string arg = "-b -a mcon_get_version";
                int exitcode;
                string standardoutput;
                execMiconaplEx(arg, out exitcode, out standardoutput);
                result = (exitcode == 0) ? true : false;
            }else if(platformType != BT_NAS_PLATFORM.KIRI)
            {
                BufAppLogLibrary.Logger.Error("Unsupport platform!");
            }

            return result;
        }

        /// <summary>
        /// Sends boot_end and, only if that exits with 0, a second lcd_drive_letter command. The
        /// result is that of the last command run, so a failing second command makes the whole call
        /// false.
        /// </summary>
        public bool bootEnd()
        {
            BufAppLogLibrary.Logger.Debug("BufTranslation::bootEnd()");

            bool result = false;

            if (platformType == BT_NAS_PLATFORM.MATSU || platformType == BT_NAS_PLATFORM.SUGI)
            {
                string arg = "-a boot_end";
                int exitcode;
                string standardoutput;
                execMiconaplEx(arg, out exitcode, out standardoutput);
                result = (exitcode == 0) ? true : false;
                if (result)
                {
                    arg = "-a lcd_drive_letter";
                    execMiconaplEx(arg, out exitcode, out standardoutput);
                    result = (exitcode == 0) ? true : false;
                }
            }else if(platformType != BT_NAS_PLATFORM.KIRI)
            {
                BufAppLogLibrary.Logger.Error("Unsupport platform!");
            }

            return result;
        }

        /// <summary>
        /// Hands the listed LEDs to the microcontroller. The LED list comes from
        /// BT_LED_ITEM2STRING; for example, POWER|INFO gives "-a led_set_cpu_mcon power info". Kiri
        /// returns false without a log.
        /// </summary>
        public bool setLedMiconControl(BT_LED_ITEM _item)
        {
            BufAppLogLibrary.Logger.Debug("BufTranslation::setLedMiconControl()");

            bool result = false;

            if (platformType == BT_NAS_PLATFORM.MATSU || platformType == BT_NAS_PLATFORM.SUGI)
            {
                string arg = "-a led_set_cpu_mcon";
                arg += BT_LED_ITEM2STRING(_item);
                int exitcode;
                string standardoutput;
                execMiconaplEx(arg, out exitcode, out standardoutput);
                result = (exitcode == 0) ? true : false;
            }else if(platformType != BT_NAS_PLATFORM.KIRI)
            {
                BufAppLogLibrary.Logger.Error("Unsupport platform!");
            }

            return result;
        }

        /// <summary>
        /// Matsu and Sugi pass the LED list to miconapl. Kiri has no general LED command: only the
        /// POWER and ERROR bits are used, setting the power LED on or off and writing the alarm LED
        /// with one of two fixed flag values. All other bits are ignored on Kiri.
        /// </summary>
        public bool setLedOnOff(BT_LED_ITEM _item)
        {
            BufAppLogLibrary.Logger.Debug("BufTranslation::setLedOnOff()");

            bool result = false;

            if (platformType == BT_NAS_PLATFORM.MATSU || platformType == BT_NAS_PLATFORM.SUGI)
            {
                string arg = "-a led_set_on_off";
                arg += BT_LED_ITEM2STRING(_item);
                int exitcode;
                string standardoutput;
                execMiconaplEx(arg, out exitcode, out standardoutput);
                result = (exitcode == 0) ? true : false;
            }
            else if (platformType == BT_NAS_PLATFORM.KIRI)
            {
                int retParam;
                if ((_item & BT_LED_ITEM.POWER) != 0)
                {
                    KiriWrapperLibrary.KIRI_SYS_POWER_LED flag = KiriWrapperLibrary.KIRI_SYS_POWER_LED.PL_KIRI_ON;
                    // Both the driver call and the check of its result sit inside the lock here,
                    // unlike the reads above.
                    lock (syncDriver)
                    {
                        retParam = kiriDriver.setPowerLED(flag);
                        if (retParam == 1)
                        {
                            result = true;
                        }
                        else
                        {
                            string msg = "setPowerLED failed. (" + retParam.ToString() + ")";
                            BufAppLogLibrary.Logger.Error(msg);
                        }
                    }
                }
                else
                {
                    KiriWrapperLibrary.KIRI_SYS_POWER_LED flag = KiriWrapperLibrary.KIRI_SYS_POWER_LED.PL_OFF;
                    lock (syncDriver)
                    {
                        retParam = kiriDriver.setPowerLED(flag);
                        if (retParam == 1)
                        {
                            result = true;
                        }
                        else
                        {
                            string msg = "setPowerLED failed. (" + retParam.ToString() + ")";
                            BufAppLogLibrary.Logger.Error(msg);
                        }
                    }
                }

                // The alarm LED call always runs, whatever the power LED outcome. result keeps the
                // power LED outcome and is cleared if this call fails, so true needs both calls to
                // succeed.
                if ((_item & BT_LED_ITEM.ERROR) != 0)
                {
                    UInt32 flag = 0;
                    lock (syncDriver)
                    {
                        retParam = kiriDriver.setSYSAlarmLED(flag);
                        if (retParam == 1)
                        {
                            // result keeps the power LED's
                        }
                        else
                        {
                            result = false;
                            string msg = "setSYSAlarmLED failed. (" + retParam.ToString() + ")";
                            BufAppLogLibrary.Logger.Error(msg);
                        }
                    }
                }
                else
                {
                    UInt32 flag = 0x100;
                    lock (syncDriver)
                    {
                        retParam = kiriDriver.setSYSAlarmLED(flag);
                        if (retParam == 1)
                        {
                            // result keeps the power LED's
                        }
                        else
                        {
                            result = false;
                            string msg = "setSYSAlarmLED failed. (" + retParam.ToString() + ")";
                            BufAppLogLibrary.Logger.Error(msg);
                        }
                    }
                }
            }
            else
            {
                BufAppLogLibrary.Logger.Error("Unsupport platform!");
            }

            return result;
        }

        /// <summary>
        /// Same structure as setLedOnOff, but a requested power LED blinks, and a requested error
        /// LED gets flag 0x200 instead of 0. LEDs not requested get the same values as in
        /// setLedOnOff: power off and flag 0x100.
        /// </summary>
        public bool setLedBlinkOnOff(BT_LED_ITEM _item)
        {
            BufAppLogLibrary.Logger.Debug("BufTranslation::setLedBlinkOnOff()");

            bool result = false;

            if (platformType == BT_NAS_PLATFORM.MATSU || platformType == BT_NAS_PLATFORM.SUGI)
            {

                string arg = "-a led_set_brink";
                // The LED words are the same ones setLedOnOff uses; only the action name differs.
                arg += BT_LED_ITEM2STRING(_item);
                int exitcode;
                string standardoutput;
                execMiconaplEx(arg, out exitcode, out standardoutput);
                result = (exitcode == 0) ? true : false;
            }
            else if (platformType == BT_NAS_PLATFORM.KIRI)
            {
                int retParam;
                if ((_item & BT_LED_ITEM.POWER) != 0)
                {
                    KiriWrapperLibrary.KIRI_SYS_POWER_LED flag = KiriWrapperLibrary.KIRI_SYS_POWER_LED.PL_KIRI_BLINK;
                    lock (syncDriver)
                    {
                        retParam = kiriDriver.setPowerLED(flag);
                        if (retParam == 1)
                        {
                            result = true;
                        }
                        else
                        {
                            string msg = "setPowerLED failed. (" + retParam.ToString() + ")";
                            BufAppLogLibrary.Logger.Error(msg);
                        }
                    }
                }
                else
                {
                    KiriWrapperLibrary.KIRI_SYS_POWER_LED flag = KiriWrapperLibrary.KIRI_SYS_POWER_LED.PL_OFF;
                    lock (syncDriver)
                    {
                        retParam = kiriDriver.setPowerLED(flag);
                        if (retParam == 1)
                        {
                            result = true;
                        }
                        else
                        {
                            string msg = "setPowerLED failed. (" + retParam.ToString() + ")";
                            BufAppLogLibrary.Logger.Error(msg);
                        }
                    }
                }

                if ((_item & BT_LED_ITEM.ERROR) != 0)
                {
                    UInt32 flag = 0x200;
                    lock (syncDriver)
                    {
                        retParam = kiriDriver.setSYSAlarmLED(flag);
                        if (retParam == 1)
                        {
                            // result keeps the power LED's
                        }
                        else
                        {
                            result = false;
                            string msg = "setSYSAlarmLED failed. (" + retParam.ToString() + ")";
                            BufAppLogLibrary.Logger.Error(msg);
                        }
                    }
                }
                else
                {
                    UInt32 flag = 0x100;
                    lock (syncDriver)
                    {
                        retParam = kiriDriver.setSYSAlarmLED(flag);
                        if (retParam == 1)
                        {
                            // result keeps the power LED's
                        }
                        else
                        {
                            result = false;
                            string msg = "setSYSAlarmLED failed. (" + retParam.ToString() + ")";
                            BufAppLogLibrary.Logger.Error(msg);
                        }
                    }
                }
            }
            else
            {
                BufAppLogLibrary.Logger.Error("Unsupport platform!");
            }

            return result;
        }

        /// <summary>
        /// No range check happens here; the number is sent to miconapl as text. Kiri returns false
        /// without a log.
        /// </summary>
        public bool setLedLuminance(int _luminance)
        {
            BufAppLogLibrary.Logger.Debug("BufTranslation::setLedLuminance()");

            bool result = false;

            if (platformType == BT_NAS_PLATFORM.MATSU || platformType == BT_NAS_PLATFORM.SUGI)
            {

                string arg = "-a led_set_bright " + _luminance.ToString();
                int exitcode;
                string standardoutput;
                execMiconaplEx(arg, out exitcode, out standardoutput);
                result = (exitcode == 0) ? true : false;
            }else if(platformType != BT_NAS_PLATFORM.KIRI)
            {
                BufAppLogLibrary.Logger.Error("Unsupport platform!");
            }

            return result;
        }

        /// <summary>
        /// Sets drive LEDs from two bit masks, where bit n-1 stands for drive n up to maxHddCount.
        /// Matsu and Sugi build a single miconapl command, and with both masks zero they send "
        /// off". Kiri ignores _power and sets each drive's error LED separately.
        /// </summary>
        public bool setHddLedOnOff(BT_HDD_LED_ITEM _power, BT_HDD_LED_ITEM _error)
        {
            BufAppLogLibrary.Logger.Debug("BufTranslation::setHddLedOnOff()");

            bool result = false;

            int maxnum;
            getMaxHdd(out maxnum);

            if (platformType == BT_NAS_PLATFORM.MATSU || platformType == BT_NAS_PLATFORM.SUGI)
            {
                string arg = "-a sata_led_set_on_off";
                if ((_power == 0) && (_error == 0))
                {
                    arg += " off";
                }
                else
                {
                    // Example with 4 drives, _power 5 and _error 2: the argument becomes "-a
                    // sata_led_set_on_off sata1 sata2_error sata3".
                    for (int i = 1; i <= maxnum; i++)
                    {
                        int shift = i - 1;
                        if (((int)_power & (1 << shift)) != 0)
                        {
                            arg += String.Format(" sata{0}", i);
                        }
                        if (((int)_error & (1 << shift)) != 0)
                        {
                            arg += String.Format(" sata{0}_error", i);
                        }
                    }
                }

                int exitcode;
                string standardoutput;
                execMiconaplEx(arg, out exitcode, out standardoutput);
                result = (exitcode == 0) ? true : false;
            }
            else if (platformType == BT_NAS_PLATFORM.KIRI)
            {
                // failed collects any miss, so one failed drive makes the whole call false while
                // the remaining drives are still set.
                bool failed = false;
                for (int i = 1; i <= maxnum; i++)
                {
                    int shift = i - 1;
                    bool val = ((((int)_error & (1 << shift)) != 0) ? true : false);
                    // i is cast straight to BT_HDD_LOCATION; a value that is none of
                    // HL_HDD1..HL_HDD12 maps to HL_IGNORE in setHddErrLed and fails that drive.
                    result = setHddErrLed((BT_HDD_LOCATION)i, val);

                    if (result)
                    {
                        // Only confirmed writes are stored as the normal state, which is what the
                        // imhere animation restores when it ends.
                        hddLedBuffer.setError(i - 1, val);
                    }
                    failed = failed || !result;
                }
                result = result && !failed;
            }
            else
            {
                BufAppLogLibrary.Logger.Error("Unsupport platform!");
            }

            return result;
        }

        /// <summary>
        /// Kiri only; Matsu and Sugi fall through to false without a log. A location that does not
        /// map is rejected before the driver call. Both setHddLedOnOff and updateAllLed rely on the
        /// false result to count or stop on failures.
        /// </summary>
        private bool setHddErrLed(BT_HDD_LOCATION _loc, bool _on)
        {
            BufAppLogLibrary.Logger.Debug("BufTranslation::setHddErrLed()");

            bool result = false;

            if (platformType == BT_NAS_PLATFORM.MATSU || platformType == BT_NAS_PLATFORM.SUGI)
            {
            }
            else if (platformType == BT_NAS_PLATFORM.KIRI)
            {
                KiriWrapperLibrary.KIRI_HDD_LOCATION loc = BT2KIRI_HDD_LOCATION(_loc);
                if (loc == KiriWrapperLibrary.KIRI_HDD_LOCATION.HL_IGNORE)
                {
                    string msg = "invalid paramater! (" + _loc.ToString() + ")";
                    BufAppLogLibrary.Logger.Error(msg);
                    return false;
                }
                KiriWrapperLibrary.KIRI_HDD_ERR_LED sw = KiriWrapperLibrary.KIRI_HDD_ERR_LED.HEL_OFF;
                if (_on)
                {
                    sw = KiriWrapperLibrary.KIRI_HDD_ERR_LED.HEL_ON;
                }

                int retParam;
                lock (syncDriver)
                {
                    retParam = kiriDriver.setHddErrLed(loc, sw);
                }

                if (retParam == 1)
                {
                    result = true;
                }
                else
                {
                    string msg = "setHddErrLed failed. (" + retParam.ToString() + ")";
                    BufAppLogLibrary.Logger.Error(msg);
                }
            }
            else
            {
                BufAppLogLibrary.Logger.Error("Unsupport platform!");
            }

            return result;
        }

        /// <summary>
        /// Builds "-a lcd_set_&lt;item&gt;" plus the content. Only single items are accepted: a
        /// combination of flags matches no case and returns false. Buffer content is quoted, so
        /// BUFFER2 with Hello gives -a lcd_set_buffer2 "Hello". Other items append the content
        /// after one space without quotes.
        /// </summary>
        public bool setLcdBuffer(BT_LCD_ITEM _item, string _content)
        {
            BufAppLogLibrary.Logger.Debug("BufTranslation::setLcdBuffer()");

            bool result = false;

            if (platformType == BT_NAS_PLATFORM.MATSU || platformType == BT_NAS_PLATFORM.SUGI)
            {
            string arg = "-a lcd_set_";

                string item;
                switch (_item)
                {
                    case BT_LCD_ITEM.LINKSPEED:
                        item = "linkspeed";
                        break;
                    case BT_LCD_ITEM.DISKCAPACITY:
                        item = "disk_capacity";
                        break;
                    case BT_LCD_ITEM.DATE:
                        item = "date";
                        break;
                    case BT_LCD_ITEM.HOSTNAME:
                        item = "hostname";
                        break;
                    case BT_LCD_ITEM.IPADDRESS:
                        item = "ipaddress";
                        break;
                    case BT_LCD_ITEM.RAIDMODE:
                        item = "raidmode";
                        break;
                    case BT_LCD_ITEM.BUFFER0:
                        item = "buffer0";
                        break;
                    case BT_LCD_ITEM.BUFFER1:
                        item = "buffer1";
                        break;
                    case BT_LCD_ITEM.BUFFER2:
                        item = "buffer2";
                        break;
                    case BT_LCD_ITEM.BUFFER3:
                        item = "buffer3";
                        break;
                    case BT_LCD_ITEM.BUFFER4:
                        item = "buffer4";
                        break;
                    case BT_LCD_ITEM.BUFFER5:
                        item = "buffer5";
                        break;
                    case BT_LCD_ITEM.BUFFER6:
                        item = "buffer6";
                        break;
                    case BT_LCD_ITEM.BUFFER7:
                        item = "buffer7";
                        break;
                    default:
                        BufAppLogLibrary.Logger.Error("Unsupport BT_LCD_ITEM!");
                        return false;
                }
                // The range test treats every value between BUFFER0 and BUFFER7 in enum order as a
                // buffer that needs quoting.
                if ((BT_LCD_ITEM.BUFFER0 <= _item) && (_item <= BT_LCD_ITEM.BUFFER7))
                {
                    arg += item + " \"" + _content + "\"";
                }
                else
                {
                    arg += item + " " + _content;
                }

                int exitcode;
                string standardoutput;
                execMiconaplEx(arg, out exitcode, out standardoutput);
                result = (exitcode == 0) ? true : false;
            }
            else if (platformType != BT_NAS_PLATFORM.KIRI)
            {
                BufAppLogLibrary.Logger.Error("Unsupport platform!");
            }

            return result;
        }

        /// <summary>
        /// Unlike setLcdBuffer, this takes a flag set. Each set bit adds its name in a fixed order,
        /// and zero sends " off". For example, HOSTNAME|DATE gives "-a lcd_set_dispitem hostname
        /// date".
        /// </summary>
        public bool setLcdDisplayItem(BT_LCD_ITEM _item)
        {
            BufAppLogLibrary.Logger.Debug("BufTranslation::setLcdDisplayItem()");

            bool result = false;

            if (platformType == BT_NAS_PLATFORM.MATSU || platformType == BT_NAS_PLATFORM.SUGI)
            {
                string arg = "-a lcd_set_dispitem";
                if (_item == 0)
                {
                    arg += " off";
                }
                else
                {
                    if ((_item & BT_LCD_ITEM.LINKSPEED) != 0)
                    {
                        arg += " linkspeed";
                    }
                    if ((_item & BT_LCD_ITEM.HOSTNAME) != 0)
                    {
                        arg += " hostname";
                    }
                    if ((_item & BT_LCD_ITEM.IPADDRESS) != 0)
                    {
                        arg += " ipaddress";
                    }
                    if ((_item & BT_LCD_ITEM.RAIDMODE) != 0)
                    {
                        arg += " raidmode";
                    }
                    if ((_item & BT_LCD_ITEM.DATE) != 0)
                    {
                        arg += " date";
                    }
                    if ((_item & BT_LCD_ITEM.DISKCAPACITY) != 0)
                    {
                        arg += " disk_capacity";
                    }
                    if ((_item & BT_LCD_ITEM.BUFFER0) != 0)
                    {
                        arg += " buffer0";
                    }
                    if ((_item & BT_LCD_ITEM.BUFFER1) != 0)
                    {
                        arg += " buffer1";
                    }
                    if ((_item & BT_LCD_ITEM.BUFFER2) != 0)
                    {
                        arg += " buffer2";
                    }
                    if ((_item & BT_LCD_ITEM.BUFFER3) != 0)
                    {
                        arg += " buffer3";
                    }
                    if ((_item & BT_LCD_ITEM.BUFFER4) != 0)
                    {
                        arg += " buffer4";
                    }
                    if ((_item & BT_LCD_ITEM.BUFFER5) != 0)
                    {
                        arg += " buffer5";
                    }
                    if ((_item & BT_LCD_ITEM.BUFFER6) != 0)
                    {
                        arg += " buffer6";
                    }
                    if ((_item & BT_LCD_ITEM.BUFFER7) != 0)
                    {
                        arg += " buffer7";
                    }
                }

                int exitcode;
                string standardoutput;
                execMiconaplEx(arg, out exitcode, out standardoutput);
                result = (exitcode == 0) ? true : false;
            }
            else if (platformType != BT_NAS_PLATFORM.KIRI)
            {
                BufAppLogLibrary.Logger.Error("Unsupport platform!");
            }

            return result;
        }

        /// <summary>
        /// Switches the display to one item immediately. As in setLcdBuffer, only a single flag
        /// matches a case; any combination is rejected before miconapl runs.
        /// </summary>
        public bool setLcdDisplayBuffer(BT_LCD_ITEM _item)
        {
            BufAppLogLibrary.Logger.Debug("BufTranslation::setLcdDisplayBuffer()");

            bool result = false;

            if (platformType == BT_NAS_PLATFORM.MATSU || platformType == BT_NAS_PLATFORM.SUGI)
            {
                string arg = "-a lcd_disp_";

                string item;
                switch (_item)
                {
                    case BT_LCD_ITEM.LINKSPEED:
                        item = "linkspeed";
                        break;
                    case BT_LCD_ITEM.HOSTNAME:
                        item = "hostname";
                        break;
                    case BT_LCD_ITEM.IPADDRESS:
                        item = "ipaddress";
                        break;
                    case BT_LCD_ITEM.RAIDMODE:
                        item = "raidmode";
                        break;
                    case BT_LCD_ITEM.DATE:
                        item = "date";
                        break;
                    case BT_LCD_ITEM.DISKCAPACITY:
                        item = "disk_capacity";
                        break;
                    case BT_LCD_ITEM.BUFFER0:
                        item = "buffer0";
                        break;
                    case BT_LCD_ITEM.BUFFER1:
                        item = "buffer1";
                        break;
                    case BT_LCD_ITEM.BUFFER2:
                        item = "buffer2";
                        break;
                    case BT_LCD_ITEM.BUFFER3:
                        item = "buffer3";
                        break;
                    case BT_LCD_ITEM.BUFFER4:
                        item = "buffer4";
                        break;
                    case BT_LCD_ITEM.BUFFER5:
                        item = "buffer5";
                        break;
                    case BT_LCD_ITEM.BUFFER6:
                        item = "buffer6";
                        break;
                    case BT_LCD_ITEM.BUFFER7:
                        item = "buffer7";
                        break;
                    default:
                        BufAppLogLibrary.Logger.Error("Unsupport BT_LCD_ITEM!");
                        return false;
                }
                arg += item;

                int exitcode;
                string standardoutput;
                execMiconaplEx(arg, out exitcode, out standardoutput);
                result = (exitcode == 0) ? true : false;
            }
            else if (platformType != BT_NAS_PLATFORM.KIRI)
            {
                BufAppLogLibrary.Logger.Error("Unsupport platform!");
            }

            return result;
        }

        /// <summary>
        /// Same pattern as setLedLuminance: the value is passed unchecked and success means exit
        /// code 0. Kiri returns false without a log.
        /// </summary>
        public bool setLcdLuminance(int _luminance)
        {
            BufAppLogLibrary.Logger.Debug("BufTranslation::setLcdLuminance()");

            bool result = false;

            if (platformType == BT_NAS_PLATFORM.MATSU || platformType == BT_NAS_PLATFORM.SUGI)
            {
                string arg = "-a lcd_set_bright " + _luminance.ToString();
                int exitcode;
                string standardoutput;
                execMiconaplEx(arg, out exitcode, out standardoutput);
                result = (exitcode == 0) ? true : false;
            }
            else if (platformType != BT_NAS_PLATFORM.KIRI)
            {
                BufAppLogLibrary.Logger.Error("Unsupport platform!");
            }

            return result;
        }

        /// <summary>
        /// Only AUTO and BUTTON produce a command. Any other mode leaves arg empty and returns
        /// false without calling miconapl or logging.
        /// </summary>
        public bool setLcdChangeMode(BT_LCD_CHANGE_MODE _mode)
        {
            BufAppLogLibrary.Logger.Debug("BufTranslation::setLcdChangeMode()");

            bool result = false;

            if (platformType == BT_NAS_PLATFORM.MATSU || platformType == BT_NAS_PLATFORM.SUGI)
            {
                string arg = "";

                if (_mode == BT_LCD_CHANGE_MODE.AUTO)
                {
                    arg = "-a lcd_changemode_auto";
                }
                else if (_mode == BT_LCD_CHANGE_MODE.BUTTON)
                {
                    arg = "-a lcd_changemode_button";
                }

                if (!String.IsNullOrEmpty(arg))
                {
                    int exitcode;
                    string standardoutput;
                    execMiconaplEx(arg, out exitcode, out standardoutput);
                    result = (exitcode == 0) ? true : false;
                }
            }else if(platformType != BT_NAS_PLATFORM.KIRI)
            {
                BufAppLogLibrary.Logger.Error("Unsupport platform!");
            }

            return result;
        }

		/// <summary>
		/// Each platform converts the location through its own mapper, which gives HL_IGNORE for
		/// bays the wrapper lacks, such as HDD9..HDD12 on Matsu and Sugi. Such requests are
		/// rejected before reaching the driver. Success codes follow the wrappers: 0 for Matsu, 1
		/// for Kiri and Sugi.
		/// </summary>
		public bool setHddPower(BT_HDD_LOCATION _loc, bool _on)
		{
			BufAppLogLibrary.Logger.Debug("BufTranslation::setHddPower()");

			bool result = false;

			if (platformType == BT_NAS_PLATFORM.MATSU)
			{
				MatsuWrapperLibrary.HDD_LOCATION loc = BT2MATSU_HDD_LOCATION(_loc);
				if (loc == MatsuWrapperLibrary.HDD_LOCATION.HL_IGNORE)
				{
					string msg = "invalid paramater! (" + _loc.ToString() + ")";
					BufAppLogLibrary.Logger.Error(msg);
					return false;
				}
                MatsuWrapperLibrary.HDD_POWER sw = MatsuWrapperLibrary.HDD_POWER.HP_POWER_OFF;
				if (_on)
				{
                    sw = MatsuWrapperLibrary.HDD_POWER.HP_POWER_ON;
				}

				int retParam;

                lock (syncDriver)
                {
                    retParam = matsuDriver.setHddPower(loc, sw);
                }
                if (retParam == 0)
				{
					result = true;
				}
				else
				{
					string msg = "setHDDPower failed. (" + retParam.ToString() + ")";
					BufAppLogLibrary.Logger.Error(msg);
				}
			}
			else if (platformType == BT_NAS_PLATFORM.KIRI)
			{
				KiriWrapperLibrary.KIRI_HDD_LOCATION loc = BT2KIRI_HDD_LOCATION(_loc);
				if (loc == KiriWrapperLibrary.KIRI_HDD_LOCATION.HL_IGNORE)
				{
					string msg = "invalid paramater! (" + _loc.ToString() + ")";
					BufAppLogLibrary.Logger.Error(msg);
					return false;
				}
				KiriWrapperLibrary.KIRI_HDD_POWER sw = KiriWrapperLibrary.KIRI_HDD_POWER.HP_POWER_OFF;
				if (_on)
				{
                    sw = KiriWrapperLibrary.KIRI_HDD_POWER.HP_POWER_ON;
				}

				int retParam;

                lock (syncDriver)
                {
                    retParam = kiriDriver.setHddPower(loc, sw);
                }
                if (retParam == 1)
				{
					result = true;
				}
				else
				{
                    string msg = "setHDDPower failed. (" + retParam.ToString() + ")";
                    BufAppLogLibrary.Logger.Error(msg);
                }
            }
            else if (platformType == BT_NAS_PLATFORM.SUGI)
            {
                SugiWrapperLibrary.SUGI_HDD_LOCATION loc = BT2SUGI_HDD_LOCATION(_loc);
                if (loc == SugiWrapperLibrary.SUGI_HDD_LOCATION.HL_IGNORE)
                {
                    string msg = "invalid paramater! (" + _loc.ToString() + ")";
                    BufAppLogLibrary.Logger.Error(msg);
                    return false;
                }
                SugiWrapperLibrary.SUGI_HDD_POWER sw = SugiWrapperLibrary.SUGI_HDD_POWER.HP_POWER_OFF;
                if (_on)
                {
                    sw = SugiWrapperLibrary.SUGI_HDD_POWER.HP_POWER_ON;
                }

                int retParam;

                lock (syncDriver)
                {
                    retParam = sugiDriver.setHddPower(loc, sw);
                }
                if (retParam == 1)
                {
                    result = true;
                }
                else
                {
                    string msg = "setHDDPower failed. (" + retParam.ToString() + ")";
                    BufAppLogLibrary.Logger.Error(msg);
                }
            }
            else
			{
				BufAppLogLibrary.Logger.Error("Unsupport platform!");
			}

            return result;
		}

        /// <summary>
        /// Translates the sound into its miconapl word; unknown sounds return false before anything
        /// runs. Kiri has no buzzer path and returns false without a log.
        /// </summary>
        public bool buzzerOn(BT_BUZZER_SOUND _sound)
        {
            BufAppLogLibrary.Logger.Debug("BufTranslation::buzzerOn()");

            bool result = false;

            if (platformType == BT_NAS_PLATFORM.MATSU || platformType == BT_NAS_PLATFORM.SUGI)
            {
                string arg = "-a bz_on ";

                string item;
                switch (_sound)
                {
                    case BT_BUZZER_SOUND.STOP:
                        item = "stop";
                        break;
                    case BT_BUZZER_SOUND.BOOT:
                        item = "boot";
                        break;
                    case BT_BUZZER_SOUND.BUTTON:
                        item = "button";
                        break;
                    case BT_BUZZER_SOUND.ON:
                        item = "on";
                        break;
                    case BT_BUZZER_SOUND.ON3OFF3:
                        item = "on3off3";
                        break;
                    case BT_BUZZER_SOUND.ON5OFF3:
                        item = "on5off3";
                        break;
                    case BT_BUZZER_SOUND.MUSIC:
                        item = "music";
                        break;
                    case BT_BUZZER_SOUND.FINEPIX:
                        item = "finepix";
                        break;
                    default:
                        BufAppLogLibrary.Logger.Error("Unsupport BT_BUZZER_SOUND");
                        return false;
                }
                arg += item;

                int exitcode;
                string standardoutput;
                execMiconaplEx(arg, out exitcode, out standardoutput);
                result = (exitcode == 0) ? true : false;
            }
            else if (platformType != BT_NAS_PLATFORM.KIRI)
            {
                BufAppLogLibrary.Logger.Error("Unsupport platform!");
            }

            return result;
        }

        public bool imHereStart()
		{
			BufAppLogLibrary.Logger.Debug("BufTranslation::imHereStart()");

			bool result = false;

            if (platformType == BT_NAS_PLATFORM.MATSU || platformType == BT_NAS_PLATFORM.SUGI)
            {
				// Matsu and Sugi send one fixed argument string to bz_imhere; success means exit
				// code 0.
				string arg = "-a bz_imhere 120 am4 d4 f4 am4 d4 f4 dm4 dm4 f4 a4 am4";
                int exitcode;
                string standardoutput;
                execMiconaplEx(arg, out exitcode, out standardoutput);
				result = (exitcode == 0) ? true : false;
			}else if(platformType == BT_NAS_PLATFORM.KIRI)
			{
                // On Kiri this starts the error LED animation and returns true even when it was
                // already running.
                changeImhereState(true);

                result = true;
            }
            else
            {
                BufAppLogLibrary.Logger.Error("Unsupport platform!");
            }

			return result;
        }

        /// <summary>
        /// Only Kiri's LED animation can be stopped. Matsu and Sugi return false and send nothing.
        /// getHddInformation also calls this when it detects a pulled drive.
        /// </summary>
        public bool imHereStop()
        {
            BufAppLogLibrary.Logger.Debug("BufTranslation::imHereStop()");

            bool result = false;

            if (platformType == BT_NAS_PLATFORM.MATSU || platformType == BT_NAS_PLATFORM.SUGI)
            {
            }
            else if (platformType == BT_NAS_PLATFORM.KIRI)
            {
                changeImhereState(false);

                result = true;
            }
            else
            {
                BufAppLogLibrary.Logger.Error("Unsupport platform!");
            }

            return result;
        }

        /// <summary>
        /// Writes each drive's error LED from the array in index order and stops at the first
        /// failure, leaving later drives unchanged; only setHddErrLed logs it. _array must hold at
        /// least _max entries.
        /// </summary>
        private void updateAllLed(int _max, HddLedInfo[] _array)
        {
            bool result = false;

            for (int i = 0; i < _max; i++)
            {
                result = setHddErrLed(Index2BT_HDD_LOCATION(i), _array[i].error);
                if (!result)
                {
                    return;
                }
            }
        }


        /// <summary>
        /// Any value without a case, including HL_IGNORE itself, gives the wrapper's HL_IGNORE,
        /// which callers treat as invalid.
        /// </summary>
        private KiriWrapperLibrary.KIRI_HDD_LOCATION BT2KIRI_HDD_LOCATION(BT_HDD_LOCATION _loc)
        {
            KiriWrapperLibrary.KIRI_HDD_LOCATION loc = KiriWrapperLibrary.KIRI_HDD_LOCATION.HL_IGNORE;
            switch (_loc)
            {
                case BT_HDD_LOCATION.HL_HDD1:
                    loc = KiriWrapperLibrary.KIRI_HDD_LOCATION.HL_HDD1;
                    break;
                case BT_HDD_LOCATION.HL_HDD2:
                    loc = KiriWrapperLibrary.KIRI_HDD_LOCATION.HL_HDD2;
                    break;
                case BT_HDD_LOCATION.HL_HDD3:
                    loc = KiriWrapperLibrary.KIRI_HDD_LOCATION.HL_HDD3;
                    break;
                case BT_HDD_LOCATION.HL_HDD4:
                    loc = KiriWrapperLibrary.KIRI_HDD_LOCATION.HL_HDD4;
                    break;
                case BT_HDD_LOCATION.HL_HDD5:
                    loc = KiriWrapperLibrary.KIRI_HDD_LOCATION.HL_HDD5;
                    break;
                case BT_HDD_LOCATION.HL_HDD6:
                    loc = KiriWrapperLibrary.KIRI_HDD_LOCATION.HL_HDD6;
                    break;
                case BT_HDD_LOCATION.HL_HDD7:
                    loc = KiriWrapperLibrary.KIRI_HDD_LOCATION.HL_HDD7;
                    break;
                case BT_HDD_LOCATION.HL_HDD8:
                    loc = KiriWrapperLibrary.KIRI_HDD_LOCATION.HL_HDD8;
                    break;
                case BT_HDD_LOCATION.HL_HDD9:
                    loc = KiriWrapperLibrary.KIRI_HDD_LOCATION.HL_HDD9;
                    break;
                case BT_HDD_LOCATION.HL_HDD10:
                    loc = KiriWrapperLibrary.KIRI_HDD_LOCATION.HL_HDD10;
                    break;
                case BT_HDD_LOCATION.HL_HDD11:
                    loc = KiriWrapperLibrary.KIRI_HDD_LOCATION.HL_HDD11;
                    break;
                case BT_HDD_LOCATION.HL_HDD12:
                    loc = KiriWrapperLibrary.KIRI_HDD_LOCATION.HL_HDD12;
                    break;
            }

            return loc;
        }

        /// <summary>
        /// Matsu's mapping stops at HDD8, so HDD9..HDD12 give HL_IGNORE and setHddPower rejects
        /// them.
        /// </summary>
        private MatsuWrapperLibrary.HDD_LOCATION BT2MATSU_HDD_LOCATION(BT_HDD_LOCATION _loc)
        {
            MatsuWrapperLibrary.HDD_LOCATION loc = MatsuWrapperLibrary.HDD_LOCATION.HL_IGNORE;
            switch (_loc)
            {
                case BT_HDD_LOCATION.HL_HDD1:
                    loc = MatsuWrapperLibrary.HDD_LOCATION.HL_HDD1;
                    break;
                case BT_HDD_LOCATION.HL_HDD2:
                    loc = MatsuWrapperLibrary.HDD_LOCATION.HL_HDD2;
                    break;
                case BT_HDD_LOCATION.HL_HDD3:
                    loc = MatsuWrapperLibrary.HDD_LOCATION.HL_HDD3;
                    break;
                case BT_HDD_LOCATION.HL_HDD4:
                    loc = MatsuWrapperLibrary.HDD_LOCATION.HL_HDD4;
                    break;
                case BT_HDD_LOCATION.HL_HDD5:
                    loc = MatsuWrapperLibrary.HDD_LOCATION.HL_HDD5;
                    break;
                case BT_HDD_LOCATION.HL_HDD6:
                    loc = MatsuWrapperLibrary.HDD_LOCATION.HL_HDD6;
                    break;
                case BT_HDD_LOCATION.HL_HDD7:
                    loc = MatsuWrapperLibrary.HDD_LOCATION.HL_HDD7;
                    break;
                case BT_HDD_LOCATION.HL_HDD8:
                    loc = MatsuWrapperLibrary.HDD_LOCATION.HL_HDD8;
                    break;
            }

            return loc;
        }

        /// <summary>
        /// Like the Matsu mapper, this covers only HDD1..HDD8.
        /// </summary>
        private SugiWrapperLibrary.SUGI_HDD_LOCATION BT2SUGI_HDD_LOCATION(BT_HDD_LOCATION _loc)
        {
            SugiWrapperLibrary.SUGI_HDD_LOCATION loc = SugiWrapperLibrary.SUGI_HDD_LOCATION.HL_IGNORE;
            switch (_loc)
            {
                case BT_HDD_LOCATION.HL_HDD1:
                    loc = SugiWrapperLibrary.SUGI_HDD_LOCATION.HL_HDD1;
                    break;
                case BT_HDD_LOCATION.HL_HDD2:
                    loc = SugiWrapperLibrary.SUGI_HDD_LOCATION.HL_HDD2;
                    break;
                case BT_HDD_LOCATION.HL_HDD3:
                    loc = SugiWrapperLibrary.SUGI_HDD_LOCATION.HL_HDD3;
                    break;
                case BT_HDD_LOCATION.HL_HDD4:
                    loc = SugiWrapperLibrary.SUGI_HDD_LOCATION.HL_HDD4;
                    break;
                case BT_HDD_LOCATION.HL_HDD5:
                    loc = SugiWrapperLibrary.SUGI_HDD_LOCATION.HL_HDD5;
                    break;
                case BT_HDD_LOCATION.HL_HDD6:
                    loc = SugiWrapperLibrary.SUGI_HDD_LOCATION.HL_HDD6;
                    break;
                case BT_HDD_LOCATION.HL_HDD7:
                    loc = SugiWrapperLibrary.SUGI_HDD_LOCATION.HL_HDD7;
                    break;
                case BT_HDD_LOCATION.HL_HDD8:
                    loc = SugiWrapperLibrary.SUGI_HDD_LOCATION.HL_HDD8;
                    break;
            }

            return loc;
        }

        /// <summary>
        /// Gives the 0-based slot for HDD1..HDD12; for example, HL_HDD5 gives 4. Any other value
        /// gives 0, which cannot be told apart from HDD1.
        /// </summary>
        private int BT_HDD_LOCATION2Index(BT_HDD_LOCATION _loc)
        {
            int i = 0;

            switch (_loc)
            {
                case BT_HDD_LOCATION.HL_HDD1:
                    i = 0;
                    break;
                case BT_HDD_LOCATION.HL_HDD2:
                    i = 1;
                    break;
                case BT_HDD_LOCATION.HL_HDD3:
                    i = 2;
                    break;
                case BT_HDD_LOCATION.HL_HDD4:
                    i = 3;
                    break;
                case BT_HDD_LOCATION.HL_HDD5:
                    i = 4;
                    break;
                case BT_HDD_LOCATION.HL_HDD6:
                    i = 5;
                    break;
                case BT_HDD_LOCATION.HL_HDD7:
                    i = 6;
                    break;
                case BT_HDD_LOCATION.HL_HDD8:
                    i = 7;
                    break;
                case BT_HDD_LOCATION.HL_HDD9:
                    i = 8;
                    break;
                case BT_HDD_LOCATION.HL_HDD10:
                    i = 9;
                    break;
                case BT_HDD_LOCATION.HL_HDD11:
                    i = 10;
                    break;
                case BT_HDD_LOCATION.HL_HDD12:
                    i = 11;
                    break;
            }

            return i;
        }

        /// <summary>
        /// Inverse of BT_HDD_LOCATION2Index for 0..11. Indexes outside that range give HL_IGNORE,
        /// which setHddErrLed rejects, so updateAllLed stops there.
        /// </summary>
        private BT_HDD_LOCATION Index2BT_HDD_LOCATION(int _index)
        {
            BT_HDD_LOCATION loc = BT_HDD_LOCATION.HL_IGNORE;

            switch (_index)
            {
                case 0:
                    loc = BT_HDD_LOCATION.HL_HDD1;
                    break;
                case 1:
                    loc = BT_HDD_LOCATION.HL_HDD2;
                    break;
                case 2:
                    loc = BT_HDD_LOCATION.HL_HDD3;
                    break;
                case 3:
                    loc = BT_HDD_LOCATION.HL_HDD4;
                    break;
                case 4:
                    loc = BT_HDD_LOCATION.HL_HDD5;
                    break;
                case 5:
                    loc = BT_HDD_LOCATION.HL_HDD6;
                    break;
                case 6:
                    loc = BT_HDD_LOCATION.HL_HDD7;
                    break;
                case 7:
                    loc = BT_HDD_LOCATION.HL_HDD8;
                    break;
                case 8:
                    loc = BT_HDD_LOCATION.HL_HDD9;
                    break;
                case 9:
                    loc = BT_HDD_LOCATION.HL_HDD10;
                    break;
                case 10:
                    loc = BT_HDD_LOCATION.HL_HDD11;
                    break;
                case 11:
                    loc = BT_HDD_LOCATION.HL_HDD12;
                    break;
            }

            return loc;
        }

        /// <summary>
        /// Turns an LED flag set into miconapl words, each with a leading space so the result can
        /// be appended to a command. Zero gives " off" alone.
        /// </summary>
        private string BT_LED_ITEM2STRING(BT_LED_ITEM _item)
        {
            string arg = "";

            if (_item == 0)
            {
                arg += " off";
                return arg;
            }

            if ((_item & BT_LED_ITEM.POWER) != 0)
            {
                arg += " power";
            }
            if ((_item & BT_LED_ITEM.POWER2) != 0)
            {
                arg += " power2";
            }
            if ((_item & BT_LED_ITEM.INFO) != 0)
            {
                arg += " info";
            }
            if ((_item & BT_LED_ITEM.ERROR) != 0)
            {
                // The ERROR flag is sent under the word "diag".
                arg += " diag";
            }
            if ((_item & BT_LED_ITEM.LINK) != 0)
            {
                arg += " link";
            }
            if ((_item & BT_LED_ITEM.FUNC) != 0)
            {
                arg += " func";
            }
            if ((_item & BT_LED_ITEM.LCDRED) != 0)
            {
                arg += " lcd_r";
            }
            if ((_item & BT_LED_ITEM.LCDGREEN) != 0)
            {
                arg += " lcd_g";
            }
            if ((_item & BT_LED_ITEM.LCDBLUE) != 0)
            {
                arg += " lcd_b";
            }
            int maxnum;
            getMaxHdd(out maxnum);
            // HDDPOWER and HDDERROR apply to every drive. With 2 drives, HDDPOWER|HDDERROR gives "
            // sata1 sata1_error sata2 sata2_error".
            for (int i = 1; i <= maxnum; i++)
            {
                if ((_item & BT_LED_ITEM.HDDPOWER) != 0)
                {
                    arg += String.Format(" sata{0}", i);
                }
                if ((_item & BT_LED_ITEM.HDDERROR) != 0)
                {
                    arg += String.Format(" sata{0}_error", i);
                }
            }

            return arg;
        }

        /// <summary>
        /// Shifts the history by one read: each slot's previous value moves to _old and the new
        /// presence goes to _now. It returns true if any slot changed from HS_PRESENCE to
        /// HS_ABSENCE. For example, slot 2 present on the last call and absent now gives true,
        /// while a drive being inserted never does. The arrays are updated in place, so the static
        /// fields see the change.
        /// </summary>
        private bool checkHddAbsence(int _max, BT_HDD_INFORMATION[] _hi, ref BT_HDD_STATUS[] _old, ref BT_HDD_STATUS[] _now)
        {
            bool status = false;

            for (int i = 0; i < _max; i++)
            {
                // Both loops run to _max, so _hi, _old and _now must all hold at least _max
                // entries.
                _old[i] = _now[i];
                _now[i] = _hi[i].presence;
            }

            for (int i = 0; i < _max; i++)
            {
                if ((_old[i] == BT_HDD_STATUS.HS_PRESENCE) && (_now[i] == BT_HDD_STATUS.HS_ABSENCE))
                {
                    status = true;
                    break;
                }
            }

            return status;
        }

        /// <summary>
        /// Starts or stops the Kiri animation. The no-change test runs before the lock is taken, so
        /// a repeated start or stop returns at once. Starting resets the pattern, shows its first
        /// frame, zeroes the tick count and creates the timer. Stopping disposes the timer and puts
        /// back the normal LED state recorded by setHddLedOnOff.
        /// </summary>
        private void changeImhereState(bool _start)
        {
            if (nowImHere == _start) return;

            lock (syncImHere)
            {
                nowImHere = _start;
                if (nowImHere)
                {
                    hddLedBuffer.reset_imhere_pattern();
                    updateAllLed(maxHddCount, hddLedBuffer.ImhereStatus);
                    imHereCount = 0;

                    TimerCallback cb = this.imhereControlThread;
                    // The first tick and the period are both ini_imhere_interval × 1000 ms; for
                    // example, a setting of 2 gives a tick every 2000 ms.
                    timerImHere = new Timer(cb, this, (ini_imhere_interval * ini_imhere_interval_base), (ini_imhere_interval * ini_imhere_interval_base));
                }
                else
                {
                    // The timer may already be gone if imhereControlThread ended the animation
                    // itself, hence the null check.
                    if (timerImHere != null)
                    {
                        timerImHere.Dispose();
                        timerImHere = null;
                    }
                    updateAllLed(maxHddCount, hddLedBuffer.NormalStatus);
                }
            }
        }

        /// <summary>
        /// Timer callback for the Kiri animation. Each tick scrolls the pattern one step and
        /// redraws every error LED. After IMHERE_PATTERN_COUNT × ini_imhere_loop_count ticks it
        /// restores the normal LEDs, clears nowImHere and disposes its own timer. The unlocked
        /// nowImHere check lets ticks that fire after a stop return without touching the LEDs.
        /// </summary>
        public void imhereControlThread(Object _obj)
        {
            if (nowImHere == false) return;

            lock (syncImHere)
            {
                // With the default loop count of 10, the limit is ten times IMHERE_PATTERN_COUNT
                // ticks.
                if (imHereCount < (HddLedStatusBuffer.IMHERE_PATTERN_COUNT * ini_imhere_loop_count))
                {
                    hddLedBuffer.scroll_imhere_pattern();
                    updateAllLed(maxHddCount, hddLedBuffer.ImhereStatus);
                    imHereCount++;
                }
                else
                {
                    // The normal state is restored before nowImHere is cleared, all under the
                    // lock, so a concurrent start waits until the LEDs are settled.
                    updateAllLed(maxHddCount, hddLedBuffer.NormalStatus);
                    nowImHere = false;
                    if (timerImHere != null)
                    {
                        timerImHere.Dispose();
                        timerImHere = null;
                    }
                }
            }
        }
	}
}
