using System;
using System.IO;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using ValbetiaSettingFileLibrary;
using ValbetiaTranslationLibrary;

namespace ValbetiaMiconLibrary
{
    /// <summary>
    /// The front panel (LCD, LEDs, buzzer, disk LEDs), driven through IxmeRel's class. It keeps what
    /// the panel shows, since each call of the class sets a whole item: the LEDs lit, the disk error
    /// LEDs, the LCD items in turn. BUFFER0 holds the error shown, BUFFER1-7 the free messages.
    /// </summary>
    public static class Micon
    {
        private static readonly object sync = new object();
        private static IBufTranslation bt;
        private static BT_LED_ITEM errorLed = BT_LED_ITEM.OFF;
        private static BT_HDD_LED_ITEM hddErrorLed = BT_HDD_LED_ITEM.OFF;
        private static BT_LCD_ITEM freeMessageItems = BT_LCD_ITEM.OFF;
        private static bool errorShown;

        private static IBufTranslation Bt
        {
            get { return bt ?? (bt = new BufTranslationClass()); }
        }

        public static void Initialize()
        {
            lock (sync)
            {
                Bt.initializeSerialPort();
                Bt.setLedOnOff(BT_LED_ITEM.POWER);
                Bt.setHddLedOnOff(BT_HDD_LED_ITEM.All, BT_HDD_LED_ITEM.OFF);
                Bt.bootEnd();
            }
            ReflectSettingFile();
            UpdateLcdNetworkStatus();
            UpdateLcdDateTime();
        }

        /// <summary>
        /// Applies micon.xml's panel settings: luminance, change mode and the LCD items shown.
        /// </summary>
        public static void ReflectSettingFile()
        {
            lock (sync)
            {
                SettingMiconLcdLed lcdled = ValbetiaSettingFileMicon.items.lcdled;
                Bt.setLcdLuminance(lcdled.lcdLuminance);
                Bt.setLedLuminance(lcdled.ledLuminance);
                Bt.setLcdChangeMode(lcdled.lcdChangeMode);
                SetDisplayItem();
            }
        }

        public static void UpdateLcdFreeMessage()
        {
            lock (sync)
            {
                freeMessageItems = BT_LCD_ITEM.OFF;
                for (int i = 0; i < LcdFreeMessageFile.lines.Count && i < 7; i++)
                {
                    BT_LCD_ITEM buffer = (BT_LCD_ITEM)((int)BT_LCD_ITEM.BUFFER1 << i);
                    Bt.setLcdBuffer(buffer, LcdFreeMessageFile.lines[i]);
                    freeMessageItems |= buffer;
                }
                SetDisplayItem();
            }
        }

        public static void UpdateLcdNetworkStatus()
        {
            lock (sync)
            {
                Bt.setLcdBuffer(BT_LCD_ITEM.HOSTNAME, Dns.GetHostName());
                foreach (NetworkInterface nic in NetworkInterface.GetAllNetworkInterfaces())
                {
                    if (nic.OperationalStatus != OperationalStatus.Up || nic.NetworkInterfaceType == NetworkInterfaceType.Loopback)
                    {
                        continue;
                    }
                    foreach (UnicastIPAddressInformation address in nic.GetIPProperties().UnicastAddresses)
                    {
                        if (address.Address.AddressFamily == AddressFamily.InterNetwork)
                        {
                            Bt.setLcdBuffer(BT_LCD_ITEM.IPADDRESS, address.Address.ToString());
                            Bt.setLcdBuffer(BT_LCD_ITEM.LINKSPEED, (nic.Speed / 1000000) + "Mbps");
                            return;
                        }
                    }
                }
                Bt.setLcdBuffer(BT_LCD_ITEM.IPADDRESS, "0.0.0.0");
            }
        }

        /// <summary>
        /// Between sleepBegin and sleepEnd o'clock the LCD and LEDs go dark; equal hours never sleep.
        /// </summary>
        public static void CheckSleepMode()
        {
            lock (sync)
            {
                SettingMiconLcdLed lcdled = ValbetiaSettingFileMicon.items.lcdled;
                int hour = DateTime.Now.Hour;
                bool sleep = lcdled.sleepBegin <= lcdled.sleepEnd
                    ? lcdled.sleepBegin <= hour && hour < lcdled.sleepEnd
                    : lcdled.sleepBegin <= hour || hour < lcdled.sleepEnd;
                Bt.setLcdLuminance(sleep ? 0 : lcdled.lcdLuminance);
                Bt.setLedLuminance(sleep ? 0 : lcdled.ledLuminance);
            }
        }

        public static void UpdateLcdDateTime()
        {
            lock (sync)
            {
                Bt.setLcdBuffer(BT_LCD_ITEM.DATE, DateTime.Now.ToString("yyyy/MM/dd HH:mm"));
            }
        }

        /// <summary>
        /// Used and whole size of the drive the programs run from, e.g. "12GB/100GB".
        /// </summary>
        public static void UpdateLcdDiskCapacity()
        {
            lock (sync)
            {
                DriveInfo drive = new DriveInfo(Path.GetPathRoot(AppDomain.CurrentDomain.BaseDirectory));
                long gb = 1024L * 1024 * 1024;
                Bt.setLcdBuffer(BT_LCD_ITEM.DISKCAPACITY, (drive.TotalSize - drive.TotalFreeSpace) / gb + "GB/" + drive.TotalSize / gb + "GB");
            }
        }

        /// <summary>
        /// The error LEDs and the error text on the LCD (null: none) of what occurs now.
        /// </summary>
        public static void ShowErrorStatus(BT_LED_ITEM led, string lcdText)
        {
            lock (sync)
            {
                errorLed = led;
                Bt.setLedOnOff(BT_LED_ITEM.POWER | errorLed);
                errorShown = lcdText != null;
                if (errorShown)
                {
                    Bt.setLcdBuffer(BT_LCD_ITEM.BUFFER0, lcdText);
                }
                SetDisplayItem();
                if (errorShown)
                {
                    Bt.setLcdDisplayBuffer(BT_LCD_ITEM.BUFFER0);
                }
            }
        }

        public static void BuzzerOn(BT_BUZZER_SOUND sound)
        {
            lock (sync)
            {
                Bt.buzzerOn(sound);
            }
        }

        /// <summary>
        /// Switches the error LED of a bay (1-based); the power LEDs stay lit.
        /// </summary>
        public static void SetHddErrorLed(int bay, bool on)
        {
            lock (sync)
            {
                BT_HDD_LED_ITEM item = (BT_HDD_LED_ITEM)(1 << (bay - 1));
                hddErrorLed = on ? hddErrorLed | item : hddErrorLed & ~item;
                Bt.setHddLedOnOff(BT_HDD_LED_ITEM.All, hddErrorLed);
            }
        }

        public static void Terminate()
        {
            lock (sync)
            {
                bt = null;
            }
        }

        private static void SetDisplayItem()
        {
            Bt.setLcdDisplayItem(ValbetiaSettingFileMicon.items.lcdled.lcdDisplayItem | freeMessageItems
                | (errorShown ? BT_LCD_ITEM.BUFFER0 : BT_LCD_ITEM.OFF));
        }
    }
}
