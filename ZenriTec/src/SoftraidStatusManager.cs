/*
 * Reads text reports on volumes and disks through the wrapper passed in, lowercases them and picks
 * out lines by keywords loaded from a language file. The static constructor fills those keywords
 * before any scan. When the file sets its ASCII flag, reports go through the same ASCII conversion
 * as the keywords, so both still compare. DoScan turns volume lines into a number and a status.
 * DoScanError finds disks marked with the error keyword, asks for each one's details and collects
 * the number read from its path line.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using ValbetiaTranslationLibrary;
using LorreRio;
using System.Management;
using ValbetiaSettingFileLibrary;
using ValbetiaAppLogLibrary;
using LanguageXML;
using System.Text.RegularExpressions;

namespace ZenriTec
{
    #region enum

    /// <summary>
    /// Status per volume; DoScan picks degrade over rebuilding when a line holds both keywords, and
    /// normal when it holds neither.
    /// </summary>
    public enum SoftRaidStatus
    {
        SRS_NORMAL = 0,
        SRS_DEGRADE,
        SRS_REBUILDING,
    }

    #endregion

    #region class

    /// <summary>
    /// One result row from DoScan; a new instance starts as normal with volume number zero until
    /// DoScan fills it.
    /// </summary>
    public class SoftRaidStatusInfomation
    {
        public SoftRaidStatus status;
        public uint volumeNo;

        public SoftRaidStatusInfomation()
        {
            status = SoftRaidStatus.SRS_NORMAL;
            volumeNo = 0;
        }
    };

    #endregion

    public class SoftRaidStatusChecker
    {
        /// <summary>
        /// Keyword defaults; the static constructor overwrites each one with the lowercased text
        /// from the language file before any scan runs.
        /// </summary>
        static string str_Volume = "Volume";
        static string str_Removable = "Removable";
        static string str_Degrade = "Failed Rd";
        static string str_Rebuild = "Rebuild";
        static string str_Disk = "Disk";
        static string str_Error = "Error";
        static string str_Path = "Path";
        /// <summary>
        /// Set by the static constructor from the ASCII_CONV entry; tells the scan methods to
        /// convert report text the same way the keywords were converted.
        /// </summary>
        static bool m_bAsciiConv = false;

        /// <summary>
        /// Encodes src as UTF-16 bytes, converts them to destEnc and decodes them back. Characters
        /// destEnc cannot hold come back as its fallback replacement, which for Encoding.ASCII is a
        /// question mark.
        /// </summary>
        public static string ConvertEncoding(string src, System.Text.Encoding destEnc)
        {
            byte[] unicodeBytes = System.Text.Encoding.Unicode.GetBytes(src);
            byte[] destBytes = System.Text.Encoding.Convert(System.Text.Encoding.Unicode, destEnc, unicodeBytes);

            string dest = destEnc.GetString(destBytes);

            return dest;
        }

        /// <summary>
        /// Each non-ASCII character becomes a question mark and then X, as does any question mark
        /// already in src; for example "é1?" becomes "X1X". Running both keywords and report text
        /// through it keeps them matching.
        /// </summary>
        public static string ConvertASCIIWildCard(string src)
        {
            string dest = ConvertEncoding(src, System.Text.Encoding.ASCII);
            dest = dest.Replace("?", "X");

            return dest;
        }

        /// <summary>
        /// Runs once before the class is first used. It loads each keyword by its key, lowercases
        /// it, ASCII-converts it if the flag is set, and then closes the language file.
        /// </summary>
        static SoftRaidStatusChecker()
        {
            CLanguage lang = new CLanguage();
            lang.Open("LanguageZenriTec.xml_");
            str_Volume = lang.GetLangText("STR_VOLUME");
            str_Removable = lang.GetLangText("STR_REMOVABLE");
            str_Degrade = lang.GetLangText("STR_DEGRADE");
            str_Rebuild = lang.GetLangText("STR_REBUILD");
            str_Disk = lang.GetLangText("STR_DISK");
            str_Error = lang.GetLangText("STR_ERROR");
            str_Path = lang.GetLangText("STR_PATH");

            // Every report is lowercased before matching, so lowercasing the keywords here makes
            // the search case-insensitive.
            str_Volume = str_Volume.ToLower();
            str_Removable = str_Removable.ToLower();
            str_Degrade = str_Degrade.ToLower();
            str_Rebuild = str_Rebuild.ToLower();
            str_Disk = str_Disk.ToLower();
            str_Error = str_Error.ToLower();
            str_Path = str_Path.ToLower();

            // Compared after lowercasing, so any casing of true turns on the conversion; any other
            // value leaves m_bAsciiConv false.
            string asciiFlag = lang.GetLangText("ASCII_CONV");
            if (asciiFlag.ToLower() == "true")
            {
                m_bAsciiConv = true;
                str_Volume = ConvertASCIIWildCard(str_Volume);
                str_Removable = ConvertASCIIWildCard(str_Removable);
                str_Degrade = ConvertASCIIWildCard(str_Degrade);
                str_Rebuild = ConvertASCIIWildCard(str_Rebuild);
                str_Disk = ConvertASCIIWildCard(str_Disk);
                str_Error = ConvertASCIIWildCard(str_Error);
                str_Path = ConvertASCIIWildCard(str_Path);
            }

            lang.Close();
        }

        /**
		 * HDDの状態をスキャン
		 **/
        public List<SoftRaidStatusInfomation> DoScan(ValbetiaTranslationWrapper bt)
        {
            // Returns an empty list when the wrapper gives an empty string or no volume line
            // qualifies; otherwise it returns one entry per qualifying line, in report order.
            List<SoftRaidStatusInfomation> infoList = new List<SoftRaidStatusInfomation>();

            // VOLUMEの状態を取得
            string sResult;
            bt.GetVolumeStatus(out sResult);
            if (sResult == "")
            {
                Logger.Notice("To skip the processing DoScan (stdoutput == null)");
                return infoList;
            }
            // Lowercasing, then ASCII conversion when enabled, puts the report into the same form
            // as the keywords.
            sResult = sResult.ToLower();
            if (m_bAsciiConv)
            {
                sResult = ConvertASCIIWildCard(sResult);
            }

            List<string> datas = extractVolumeData(sResult);
            if (datas.Count == 0)
            {
                return infoList;
            }

            foreach (string s in datas)
            {
                SoftRaidStatusInfomation info = new SoftRaidStatusInfomation();

                // Drops the volume keyword and the spaces after it, then reads the next two
                // characters as the number: "volume 3 ..." gives "3 ", trimmed to 3, and "volume
                // 12 ..." gives 12.
                string tmpS = s.Substring(str_Volume.Length);
                tmpS = tmpS.Trim();

                string tmpNo = tmpS.Substring(0, 2);
                tmpNo = tmpNo.Trim();
                info.volumeNo = uint.Parse(tmpNo);

                // Degrade is tested first, so a line containing both the degrade and rebuild
                // keywords is reported as degraded.
                if (tmpS.Contains(str_Degrade))
                {
                    info.status = SoftRaidStatus.SRS_DEGRADE;
                }
                else if (tmpS.Contains(str_Rebuild))
                {
                    info.status = SoftRaidStatus.SRS_REBUILDING;
                }
                else
                {
                    info.status = SoftRaidStatus.SRS_NORMAL;
                }

                infoList.Add(info);
            }

            return infoList;
        }

        /// <summary>
        /// Keeps trimmed lines that start with the volume keyword, lack the removable keyword, and
        /// contain the keyword followed by digits once spaces are removed. So "volume 2 raid"
        /// passes as "volume2raid", while a header line with no number is skipped.
        /// </summary>
        private List<string> extractVolumeData(string _result)
        {
            List<string> datas = new List<string>();
            string result = _result.Trim();

            if (result == "")
            {
                return datas;
            }

            // Splitting on newline alone leaves any carriage return at the end of a line; the Trim
            // below removes it.
            string[] lines = result.Split(new char[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);
            foreach (string s in lines)
            {
                string data = s;

                data = data.Trim();
                if (data.StartsWith(str_Volume) == false)
                {
                    continue;
                }

                if (data.Contains(str_Removable) == true)
                {
                    continue;
                }

                string vstr = data.Replace(" ", "");
                string pattern = str_Volume + "\\d+";
                Match match = Regex.Match(vstr, pattern);
                if (match.Success == false)
                {
                    continue;
                }

                datas.Add(data);
            }

            return datas;
        }

        /**
		 * HDDの状態(e??)を取得する
		 **/
        public List<uint> DoScanError(ValbetiaTranslationWrapper bt)
        {
            // Returns the numbers read from the path lines of disks whose list line contains the
            // error keyword. Disks whose detail query returns empty or has no path line are
            // skipped, and an empty list report gives an empty list.
            List<uint> infoList = new List<uint>();
            
            // DISKの一覧を取得
            string sResult;
            bt.GetListDisk(out sResult);
            if (sResult == "")
            {
                Logger.Notice("DISKPART LIST DISK fail");
                return infoList;
            }
            sResult = sResult.ToLower();
            if (m_bAsciiConv)
            {
                sResult = ConvertASCIIWildCard(sResult);
            }

            List<string> datas = extractListDiskData(sResult);
            if (datas.Count == 0)
            {
                Logger.Notice("DISKPART LIST DISK invalid");
                return infoList;
            }
            foreach (string s in datas)
            {
                string tmpS = s;

                tmpS = tmpS.Trim();
                if (tmpS.Contains(str_Error) == false)
                {
                    continue;
                }

                // Finds the disk keyword, one space and digits, such as "disk 12", within the
                // line.
                Match match = Regex.Match(tmpS, str_Disk + " "+"\\d+");
                if (match.Success == false)
                {
                    continue;
                }

                string tmpNoStr = match.Value;
                int index;
                // Walks back from the end of the match while the characters are digits; for "disk
                // 12" the index stops at 4 on the space, so Substring(5) gives "12".
                for (index = tmpNoStr.Length - 1; index >= 0; index--)
                {
                    int dummy;
                    if (int.TryParse(tmpNoStr.Substring(index, 1), out dummy) == false)
                    {
                        break;
                    }
                }
                // Reuses sResult to hold the detail report for that disk number.
                bt.GetDetailDisk(uint.Parse(tmpNoStr.Substring(index + 1)), out sResult);
                if (sResult == "")
                {
                    Logger.Notice("DISKPART DETAIL DISK fail");
                    continue;
                }

                sResult = sResult.ToLower();
                if (m_bAsciiConv)
                {
                    sResult = ConvertASCIIWildCard(sResult);
                }

                // A negative value means the detail report had no path line.
                int hddno = this.extractDetailDiskPath(sResult);
                if (hddno < 0)
                {
                    Logger.Notice("DISKPART DETAIL DISK invalid");
                    continue;
                }
                infoList.Add((uint)hddno);
            }

            return infoList;
        }

        /// <summary>
        /// Keeps trimmed lines that start with the disk keyword and contain it followed by a space
        /// and digits, so column headers without a number drop out.
        /// </summary>
        private List<string> extractListDiskData(string _result)
        {
            List<string> datas = new List<string>();
            string result = _result.Trim();
            if (result == "")
            {
                return datas;
            }

            string[] lines = result.Split(new char[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);
            foreach (string s in lines)
            {
                string data = s;

                data = data.Trim();
                if (data.StartsWith(str_Disk) == false)
                {
                    continue;
                }

                Match match = Regex.Match(data, str_Disk + " \\d+");
                if (match.Success == false)
                {
                    continue;
                }

                datas.Add(data);
            }

            return datas;
        }

        /// <summary>
        /// Reads the integer after the first colon on the first line that starts with the path
        /// keyword, with quotes removed. Returns -1 if the text is empty or has no such line.
        /// int.Parse allows surrounding spaces, so "path : 2" yields 2, but it throws on
        /// non-numeric text and nothing here catches that.
        /// </summary>
        private int extractDetailDiskPath(string _result)
        {
            int ldNo = -1;
            string result = _result.Trim();
            if (result == "")
            {
                return ldNo;
            }
            string[] lines = result.Split(new char[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);
            foreach (string s in lines)
            {
                string data = s;

                data = data.Trim();
                if (data.StartsWith(str_Path) == false)
                {
                    continue;
                }

                string tmpS = data.Replace("\"", "");
                tmpS = tmpS.Substring(data.IndexOf(':') + 1);
                tmpS.Trim();

                ldNo = int.Parse(tmpS);
                break;
            }

            return ldNo;
        }

    }
}
