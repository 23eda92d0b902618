/*
 * Turns arrays of hardware status records into flat strings. Fields inside a record are joined by
 * SEPARATE and records by PERIOD. Each method builds every record with a trailing PERIOD, appends
 * it, then removes the final character, so the result has no trailing separator; an empty array
 * gives an empty string. Values are written by string concatenation with no quoting or escaping,
 * and each call logs a debug line first.
 */
using System.Collections.Generic;

namespace IxmeRel
{
    /*=========================================================================
     Encode class
     ========================================================================*/
    public class ValbetiaTranslationEncode
    {
        /// <summary>
        /// Record separator; any reader of these strings has to split on the same characters.
        /// </summary>
        private const string PERIOD = ":";
        /// <summary>
        /// Field separator inside one record.
        /// </summary>
        private const string SEPARATE = ",";
        /*=====================================================================
            T_TEMP_INFORMATION encode
            <IN>
                BT_TEMP_INFORMATION[] _ti
            <OUT>
                string result
        ====================================================================*/
        public static string Encode_TempInformation(BT_TEMP_INFORMATION[] _ti)
        {
            //Debug
            ValbetiaAppLogLibrary.Logger.Debug("Encode_TempInformation()");
            // result collects the records; temp holds one record, with its trailing PERIOD, until
            // it is appended.
            string result = "";
            string temp;

            // For entries (location 1, temp 40) and (location 2, temp 35) this builds
            // "1,40:2,35:", which is trimmed below to "1,40:2,35".
            foreach (BT_TEMP_INFORMATION ti in _ti)
            {
                temp = "";
                temp += ti.location;
                temp += SEPARATE;
                temp += ti.temp;
                temp += PERIOD;

                result += temp;
            }

            // A non-empty result always ends with the PERIOD of its last record, so removing one
            // character drops exactly that separator. The check skips the empty-array case, where
            // Remove(-1) would throw.
            if (result != "")
            {
                result = result.Remove(result.Length - 1);
            }

            return result;
        }


        /*=====================================================================
            T_FAN_INFORMATION encode
            <IN>
                BT_FAN_INFORMATION[] _fi
            <OUT>
                string result
        ====================================================================*/
        public static string Encode_FanInformation(BT_FAN_INFORMATION[] _fi)
        {
            //Debug
            ValbetiaAppLogLibrary.Logger.Debug("Encode_FanInformation()");
            string result = "";
            string temp;

            // Same layout as the temperature records: location, then speed.
            foreach (BT_FAN_INFORMATION fi in _fi)
            {
                temp = "";
                temp += fi.location;
                temp += SEPARATE;
                temp += fi.speed;
                temp += PERIOD;

                result += temp;
            }
            if (result != "")
            {
                result = result.Remove(result.Length - 1);
            }

            return result;
        }


        /*=====================================================================
            T_FAN_SPEED encode
            <IN>
                uint[] _fs
            <OUT>
                string result
        ====================================================================*/
        public static string Encode_FanSpeed(uint[] _fs)
        {
            //Debug
            ValbetiaAppLogLibrary.Logger.Debug("Encode_FanSpeed()");
            string result = "";
            // A uint plus a string is concatenation, so [1200, 1350] becomes "1200:1350" after
            // trimming. Each record here has one field and no SEPARATE.
            foreach (uint fs in _fs)
            {
                result += fs + PERIOD;
            }

            if (result != "")
            {
                result = result.Remove(result.Length - 1);
            }

            return result;
        }

        /*=====================================================================
           T_HDD_INFORMATION encode
           <IN>
               BT_HDD_INFORMATION[] _hi
           <OUT>
               string result
       ====================================================================*/
        public static string Encode_HddInformation(BT_HDD_INFORMATION[] _hi)
        {
            //Debug
            ValbetiaAppLogLibrary.Logger.Debug("Encode_HddInformation()");
            string result = "";
            string temp;

            // Six fields per drive, in this order: location, power, presence, hd_Capacity,
            // hd_ModelName, errstatus. A reader has to rely on this order.
            foreach (BT_HDD_INFORMATION hi in _hi)
            {
                temp = "";
                temp += hi.location;
                temp += SEPARATE;
                temp += hi.power;
                temp += SEPARATE;
                temp += hi.presence;
                temp += SEPARATE;
                temp += hi.hd_Capacity;
                temp += SEPARATE;
                temp += hi.hd_ModelName;
                temp += SEPARATE;
                temp += hi.errstatus;
                temp += PERIOD;

                result += temp;
            }
            if (result != "")
            {
                result = result.Remove(result.Length - 1);
            }

            return result;
        }


        /*=====================================================================
            T_MCI_PD_INFORMATION encode
            <IN>
                BT_MCI_PD_INFORMATION[] _pi
            <OUT>
                string result
        ====================================================================*/
        public static string Encode_PDInformation(BT_MCI_PD_INFORMATION[] _pi)
        {
            //Debug
            ValbetiaAppLogLibrary.Logger.Debug("Encode_PDInformation()");
            string result = "";
            string temp;

            // There are nine fields per physical drive, in this order. productName is free text
            // and sits between fixed fields; the decoder takes rawSize from the end, so a comma inside it stays in the name.
            foreach (BT_MCI_PD_INFORMATION pi in _pi)
            {
                temp = "";
                temp += pi.wwn;
                temp += SEPARATE;
                temp += pi.temperature;
                temp += SEPARATE;
                temp += pi.mediaErrorCount;
                temp += SEPARATE;
                temp += pi.otherErrorCount;
                temp += SEPARATE;
                temp += pi.state;
                temp += SEPARATE;
                temp += pi.isLogicalDrive;
                temp += SEPARATE;
                temp += pi.logicalDriveDiskGroup;
                temp += SEPARATE;
                temp += pi.productName;
                temp += SEPARATE;
                // rawSize closes the record, so it is the field that sits right before each
                // PERIOD.
                temp += pi.rawSize;
                temp += PERIOD;

                result += temp;
            }
            if (result != "")
            {
                result = result.Remove(result.Length - 1);
            }

            return result;
        }


        /*=====================================================================
            T_MCI_LD_INFORMATION encode
            <IN>
                BT_MCI_LD_INFORMATION[] _li
            <OUT>
                string result
        ====================================================================*/
        public static string Encode_LDInformation(BT_MCI_LD_INFORMATION[] _li)
        {
            //Debug
            ValbetiaAppLogLibrary.Logger.Debug("Encode_LDInformation()");
            string result = "";
            string temp;

            // Four fields per logical drive: state, initialize, checkConsistency, migration. The
            // output holds no index, so records are told apart only by their order in the string.
            foreach (BT_MCI_LD_INFORMATION li in _li)
            {
                temp = "";
                temp += li.state;
                temp += SEPARATE;
                temp += li.initialize;
                temp += SEPARATE;
                temp += li.checkConsistency;
                temp += SEPARATE;
                temp += li.migration;
                temp += PERIOD;

                result += temp;
            }
            if (result != "")
            {
                result = result.Remove(result.Length - 1);
            }

            return result;
        }

    }
}
