/*
 * Stands in for the COM class with the GUID in its attribute. Each instance asks
 * ComRuntime.ComActivator for an IBufTranslation with that GUID when it is constructed, and keeps
 * it for its lifetime. Every member forwards its arguments to that inner object unchanged. Out
 * parameters and the returned flag come back as the inner object set them. Strings that carry
 * records are not decoded here; that is left to ValbetiaTranslationDecode.
 */
using System.Runtime.InteropServices;

namespace ValbetiaTranslationLibrary
{
    /// <summary>
    /// IxmeRel の BufTranslation (同じ CLSID) を COM ランタイムから起動し、呼出しをそのまま渡す。
    /// </summary>
    [GuidAttribute("089B6FF8-D7F0-4af5-9E8F-D5E697795588")]
    public class BufTranslationClass : IBufTranslation
    {
        /// <summary>
        /// typeof(...).GUID reads the Guid attribute on this class, so the identifier requested is
        /// always the one declared above; changing the attribute changes what is created. Being a
        /// field initializer, this runs on every construction, and anything thrown here surfaces
        /// from the constructor.
        /// </summary>
        private readonly IBufTranslation com =
            ComRuntime.ComActivator.CreateInstance<IBufTranslation>(typeof(BufTranslationClass).GUID);

        /// <summary>
        /// The only member with no success flag, so the platform arrives solely through the out
        /// parameter.
        /// </summary>
        public void getPlatform(out BT_NAS_PLATFORM _platform) { com.getPlatform(out _platform); }
        public bool getProductID(out string _id) { return com.getProductID(out _id); }
        public bool getModelName(out string _name) { return com.getModelName(out _name); }
        public bool getMaxHdd(out int _num) { return com.getMaxHdd(out _num); }
        public bool getNumberOfFan(out int _num) { return com.getNumberOfFan(out _num); }
        public bool getMaxDriveTemperature(out int _temp) { return com.getMaxDriveTemperature(out _temp); }
        public bool getMaxCpuTemperature(out int _temp) { return com.getMaxCpuTemperature(out _temp); }
        /// <summary>
        /// Temperature and fan information are passed on as raw text. ValbetiaTranslationDecode has
        /// no decoder for them, unlike fan speed, HDD, PD and LD information.
        /// </summary>
        public bool getTemperatureInformation(out string _strTi) { return com.getTemperatureInformation(out _strTi); }
        public bool getMinFanSpeed(out uint _speed) { return com.getMinFanSpeed(out _speed); }
        public bool getFanInformation(out string _strFi) { return com.getFanInformation(out _strFi); }
        public bool getFanSpeed(out string _strFs) { return com.getFanSpeed(out _strFs); }
        public bool setFanSpeed(BT_FAN_SPEED _fan_speed) { return com.setFanSpeed(_fan_speed); }
        public bool isFanSetStop(out bool _stop) { return com.isFanSetStop(out _stop); }
        public bool getPsuStatus(out BT_PSU_STATUS _state) { return com.getPsuStatus(out _state); }
        public bool getHddInformation(out string _strHi) { return com.getHddInformation(out _strHi); }
        public bool getPDInformation(out string _strPdi) { return com.getPDInformation(out _strPdi); }
        public bool getLDInformation(out string _strLdi) { return com.getLDInformation(out _strLdi); }
        /// <summary>
        /// Reports success only; execMiconaplEx takes the same argument and also returns the exit
        /// code and standard output.
        /// </summary>
        public bool execMiconapl(string _arg) { return com.execMiconapl(_arg); }
        public bool initializeSerialPort() { return com.initializeSerialPort(); }
        public bool bootEnd() { return com.bootEnd(); }
        public bool setLedMiconControl(BT_LED_ITEM _item) { return com.setLedMiconControl(_item); }
        public bool setLedOnOff(BT_LED_ITEM _item) { return com.setLedOnOff(_item); }
        public bool setLedBlinkOnOff(BT_LED_ITEM _item) { return com.setLedBlinkOnOff(_item); }
        public bool setLedLuminance(int _luminance) { return com.setLedLuminance(_luminance); }
        /// <summary>
        /// Both arguments are BT_HDD_LED_ITEM masks, with one DISK bit per bay: the first for power
        /// LEDs, the second for error LEDs.
        /// </summary>
        public bool setHddLedOnOff(BT_HDD_LED_ITEM _power, BT_HDD_LED_ITEM _error) { return com.setHddLedOnOff(_power, _error); }
        public bool setLcdBuffer(BT_LCD_ITEM _item, string _content) { return com.setLcdBuffer(_item, _content); }
        public bool setLcdDisplayItem(BT_LCD_ITEM _item) { return com.setLcdDisplayItem(_item); }
        public bool setLcdDisplayBuffer(BT_LCD_ITEM _item) { return com.setLcdDisplayBuffer(_item); }
        public bool setLcdLuminance(int _luminance) { return com.setLcdLuminance(_luminance); }
        public bool setLcdChangeMode(BT_LCD_CHANGE_MODE _mode) { return com.setLcdChangeMode(_mode); }
        /// <summary>
        /// Locations count from HL_HDD1 = 1, so the value equals the bay number.
        /// </summary>
        public bool setHddPower(BT_HDD_LOCATION _loc, bool _on) { return com.setHddPower(_loc, _on); }
        public bool buzzerOn(BT_BUZZER_SOUND _sound) { return com.buzzerOn(_sound); }
        public bool imHereStart() { return com.imHereStart(); }
        public bool imHereStop() { return com.imHereStop(); }
        /// <summary>
        /// All three results come back through this one call: the flag, the exit code and the
        /// captured output.
        /// </summary>
        public bool execMiconaplEx(string _arg, out int _exitcode, out string _standardoutput) { return com.execMiconaplEx(_arg, out _exitcode, out _standardoutput); }
        public bool changePdUnconfiguredGood(BT_HDD_LOCATION _loc) { return com.changePdUnconfiguredGood(_loc); }
        public bool rescanDisk() { return com.rescanDisk(); }
        public bool getVolumeStatus(out string _standardoutput) { return com.getVolumeStatus(out _standardoutput); }
        public bool getListDisk(out string _standardoutput) { return com.getListDisk(out _standardoutput); }
        /// <summary>
        /// The disk number is passed as an unsigned value.
        /// </summary>
        public bool getDetailDisk(uint _diskNo, out string _standardoutput) { return com.getDetailDisk(_diskNo, out _standardoutput); }
    }
}
