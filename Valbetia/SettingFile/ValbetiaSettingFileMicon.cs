using System;
using System.IO;
using System.Xml.Serialization;
using ValbetiaTranslationLibrary;

namespace ValbetiaSettingFileLibrary
{
    /// <summary>
    /// micon.xml: &lt;micon&gt;&lt;interval&gt;&lt;mainInterval&gt;10&lt;/mainInterval&gt;...&lt;/interval&gt;&lt;dashboard&gt;...
    /// &lt;fanspeed&gt;...&lt;lcdled&gt;...&lt;/micon&gt;, one element a field below. A field the file leaves out keeps
    /// the value written here, which is also what items holds while there is no file.
    /// </summary>
    public static class ValbetiaSettingFileMicon
    {
        public static string FilePath = Environment.GetEnvironmentVariable("ProgramFiles(x86)") + @"\ExampleVendor\WSUtil\micon\etc\micon.xml";

        private static SettingMiconItems loaded;

        public static SettingMiconItems items
        {
            get
            {
                if (loaded == null)
                {
                    loaded = new SettingMiconItems();
                    try
                    {
                        Reload();
                    }
                    catch (Exception)
                    {
                        // a missing or malformed file leaves the defaults; the callers' own Reload logs why
                    }
                }
                return loaded;
            }
        }

        /// <summary>
        /// Reads the file again; throws when it is missing or malformed, and items keeps what it held.
        /// </summary>
        public static void Reload()
        {
            using (FileStream stream = File.OpenRead(FilePath))
            {
                loaded = (SettingMiconItems)new XmlSerializer(typeof(SettingMiconItems)).Deserialize(stream);
            }
        }
    }

    [XmlRoot("micon")]
    public class SettingMiconItems
    {
        public SettingMiconInterval interval = new SettingMiconInterval();
        public SettingMiconDashboard dashboard = new SettingMiconDashboard();
        public SettingMiconFanSpeed fanspeed = new SettingMiconFanSpeed();
        public SettingMiconLcdLed lcdled = new SettingMiconLcdLed();
    }

    /// <summary>
    /// mainInterval and hddRecognitionWaitSleep are seconds, hddStatusSleep milliseconds; the
    /// retries are counts, and the rest count passes of the main loop.
    /// </summary>
    public class SettingMiconInterval
    {
        public int mainInterval = 10;
        public int shutdownDelay = 30;
        public int sleepMode = 6;
        public int lcdClock = 6;
        public int hddCapacity = 60;
        public int fanSpeedRetry = 3;
        public int hddRecognitionWaitSleep = 30;
        public int hddStatusRetry = 3;
        public int hddStatusSleep = 1000;
        public int temperature = 6;
        public int fanSpeed = 6;
        public int hddStatus = 1;
        public int hddConnection = 1;
        public int psu = 6;
    }

    public class SettingMiconDashboard
    {
        public bool enableShutdownOnTempError = false;
        public bool enableHddPoweroffOnHddError = false;
    }

    /// <summary>
    /// Drive temperatures (degrees C) at which the fan steps up; offs is the hysteresis.
    /// </summary>
    public class SettingMiconFanSpeed
    {
        public int slow = 40;
        public int fast = 45;
        public int full = 50;
        public int warn = 55;
        public int danger = 60;
        public int offs = 3;
    }

    /// <summary>
    /// imHereLEDSpeed is seconds a step of the locate sweep; sleepBegin and sleepEnd are hours (equal:
    /// no sleep).
    /// </summary>
    public class SettingMiconLcdLed
    {
        public int imHereLEDSpeed = 1;
        public int lcdLuminance = 3;
        public int ledLuminance = 3;
        public int sleepBegin = 0;
        public int sleepEnd = 0;
        public BT_LCD_CHANGE_MODE lcdChangeMode = BT_LCD_CHANGE_MODE.AUTO;
        public BT_LCD_ITEM lcdDisplayItem = BT_LCD_ITEM.HOSTNAME | BT_LCD_ITEM.IPADDRESS | BT_LCD_ITEM.DATE;
    }
}
