/*
 * Turns the strings written by the encoder back into arrays of structs. Split breaks the input on
 * ':' into records, dropping empty ones, then splits each record on ',' while keeping empty
 * fields. Each Decode_ method builds one array element per record and reads fields by position.
 * Enums are parsed by member name. A missing field or a value that cannot be parsed throws, so no
 * partial array is returned. A null input throws inside Split.
 */
using System;

namespace ValbetiaTranslationLibrary
{
    /*=========================================================================
     Decode class : IxmeRel の ValbetiaTranslationEncode が書いた文字列を戻す
     (レコードは ":"、フィールドは "," 区切り、enum はメンバー名)
     ========================================================================*/
    public class ValbetiaTranslationDecode
    {
        private static readonly char[] PERIOD = { ':' };
        private static readonly char[] SEPARATE = { ',' };

        private static string[][] Split(string _str)
        {
            // For example, "1200:1300:" gives two records, and "" gives none, which yields an
            // empty result array.
            string[] records = _str.Split(PERIOD, StringSplitOptions.RemoveEmptyEntries);
            string[][] result = new string[records.Length][];
            for (int i = 0; i < records.Length; i++)
            {
                // Empty fields are kept so positions stay fixed: "a,,b" splits into three fields.
                result[i] = records[i].Split(SEPARATE);
            }
            return result;
        }

        private static T ToEnum<T>(string _name)
        {
            // Enum.Parse is case-sensitive here and accepts aliases and numeric text. An unknown
            // name throws ArgumentException.
            return (T)Enum.Parse(typeof(T), _name);
        }

        // "1200:1300"
        public static uint[] Decode_FanSpeed(string _strFs)
        {
            string[][] records = Split(_strFs);
            uint[] result = new uint[records.Length];
            for (int i = 0; i < records.Length; i++)
            {
                // Only the first field of each record is used, so "1200:1300" gives {1200, 1300}.
                result[i] = uint.Parse(records[i][0]);
            }
            return result;
        }

        // location,power,presence,capacity,model name,errstatus
        public static BT_HDD_INFORMATION[] Decode_HddInformation(string _strHi)
        {
            string[][] records = Split(_strHi);
            BT_HDD_INFORMATION[] result = new BT_HDD_INFORMATION[records.Length];
            for (int i = 0; i < records.Length; i++)
            {
                // Fields 1 and 2 are read, and location, capacity, model name and errstatus are
                // skipped. Element i follows record order, not the location field.
                result[i].power = ToEnum<BT_HDD_POWER>(records[i][1]);
                result[i].presence = ToEnum<BT_HDD_STATUS>(records[i][2]);
            }
            return result;
        }

        // wwn,temperature,mediaErrorCount,otherErrorCount,state,isLogicalDrive,logicalDriveDiskGroup,productName,rawSize
        public static BT_MCI_PD_INFORMATION[] Decode_PDInformation(string _strPdi)
        {
            string[][] records = Split(_strPdi);
            BT_MCI_PD_INFORMATION[] result = new BT_MCI_PD_INFORMATION[records.Length];
            for (int i = 0; i < records.Length; i++)
            {
                string[] f = records[i];
                result[i].wwn = f[0];
                result[i].temperature = int.Parse(f[1]);
                result[i].mediaErrorCount = uint.Parse(f[2]);
                result[i].otherErrorCount = uint.Parse(f[3]);
                result[i].state = ToEnum<BT_MCI_PD_STATE>(f[4]);
                // bool.Parse accepts "True" or "False" in any case; "1" or "0" throws.
                result[i].isLogicalDrive = bool.Parse(f[5]);
                result[i].logicalDriveDiskGroup = int.Parse(f[6]);
                // With f = {w,35,0,0,PDS_ONLINE,True,0,A,B,100}, the count is 10 - 8 = 2 and the
                // name is "A,B". Nine fields give a one-field name, and fewer than nine throw.
                result[i].productName = String.Join(",", f, 7, f.Length - 8);   // a comma in the name adds fields
                // rawSize is always the last field, wherever the name ends. double.Parse uses the
                // current culture.
                result[i].rawSize = double.Parse(f[f.Length - 1]);
            }
            return result;
        }

        // state,initialize,checkConsistency,migration
        public static BT_MCI_LD_INFORMATION[] Decode_LDInformation(string _strLdi)
        {
            string[][] records = Split(_strLdi);
            BT_MCI_LD_INFORMATION[] result = new BT_MCI_LD_INFORMATION[records.Length];
            for (int i = 0; i < records.Length; i++)
            {
                result[i].state = ToEnum<BT_MCI_LD_STATE>(records[i][0]);
                result[i].initialize = bool.Parse(records[i][1]);
                result[i].checkConsistency = bool.Parse(records[i][2]);
                // Every LD record needs at least four fields.
                result[i].migration = bool.Parse(records[i][3]);
            }
            return result;
        }
    }
}
