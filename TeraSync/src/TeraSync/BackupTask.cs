/*
 * Holds the data for one backup task as edited in the settings dialog and saved with
 * XmlSerializer. It also defines the weekday enums that link dialog indexes to bit masks, the
 * dialog's error codes, and small pair classes for folder pairs and discovered hosts and shares.
 * Every public field is written to XML unless marked XmlIgnore.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace TeraSync
{
    /// <summary>
    /// バックアップタスク（設定ダイアログの値と、タスク一覧の表示用の値）
    /// </summary>
    public class BackupTask
    {
        /// <summary>実行単位（m_CboRunningUnitList の並び）</summary>
        public enum JOBUNIT { RUN_DAY, RUN_WEEK, RUN_MONTH, RUN_ONCE, RUN_NOW }
        /// <summary>動作モード（m_CobOpMode の並び）</summary>
        public enum OPMODE { OP_NORMAL, OP_INCREMENT, OP_DIFFERENT }
        /// <summary>Execute_Week の添字</summary>
        public enum WEEKXXX { WEEK_SUN, WEEK_MON, WEEK_TUES, WEEK_WED, WEEK_THURS, WEEK_FRI, WEEK_SAT }
        /// <summary>曜日のビット（タスクスケジューラの曜日指定と同じ）</summary>
        public enum WEEK_DAYFLAG { BIT_NONE = 0, BIT_SUN = 0x01, BIT_MON = 0x02, BIT_TUES = 0x04, BIT_WED = 0x08, BIT_THURS = 0x10, BIT_FRI = 0x20, BIT_SAT = 0x40 }
        /// <summary>月単位の曜日一覧の行</summary>
        public enum WEEK_IDX { WEEK_MON, WEEK_TUES, WEEK_WED, WEEK_THURS, WEEK_FRI, WEEK_SAT, WEEK_SUN }
        /// <summary>Week_Rows のビット位置</summary>
        public enum WEEK_MONTH_IDX { MONTH_SUN, MONTH_MON, MONTH_TUES, MONTH_WED, MONTH_THURS, MONTH_FRI, MONTH_SAT }

        public string TaskName;
        /// <summary>
        /// A new task defaults to the one-time unit.
        /// </summary>
        public int TaskMode = (int)JOBUNIT.RUN_ONCE;
        public short ExecuteHour;
        public short ExecuteMinute;
        public int Day_interval = 1;
        public int Week_interval = 1;
        /// <summary>
        /// Indexed in WEEKXXX order, Sunday first. WEEK_DAYFLAG bits line up with it, index i being
        /// bit 1 &lt;&lt; i: WEEK_FRI (5) is 0x20, and Monday plus Friday is 0x22.
        /// </summary>
        public bool[] Execute_Week = new bool[7];
        public int Execute_Week_bit;
        /// <summary>月単位：true=第N週の曜日、false=日にち</summary>
        public bool Month_Exe_interval;
        public int Month_Exe_Days;
        /// <summary>第何週（1 から、5=最終）</summary>
        public short Week_Index;
        /// <summary>
        /// Week_Rows holds a weekday. The dialog list uses the Monday-first WEEK_IDX order, while
        /// WEEK_MONTH_IDX runs Sunday first, so Monday is row 0 but position 1, and Sunday is row 6
        /// but position 0.
        /// </summary>
        public short Week_Rows;
        public bool[] Execute_Month = new bool[12];
        /// <summary>
        /// Twelve month flags fit in the 16 bits of a short.
        /// </summary>
        public short Execute_Month_bit;
        /// <summary>
        /// Both dates start as the construction time. Deserialization overwrites them with saved
        /// values when the file has them.
        /// </summary>
        public DateTime Start_Day = DateTime.Now;
        public DateTime Save_Day = DateTime.Now;
        public int RsyncMode = (int)OPMODE.OP_NORMAL;
        public bool Rsync_Fol;
        public bool Rsync_Log;
        public bool Rsync_SSL;
        public bool Rsync_ZIP;
        public bool Rsync_Err;
        public bool Rsync_Ins;
        public List<BackupFolderPare> tasklist = new List<BackupFolderPare>();
        public string userName;
        /// <summary>タスクの登録にだけ使い、一覧ファイルには書かない</summary>
        [XmlIgnore]
        public string passWord;

        // タスク一覧の表示用（TeraSyncCore.Set_BackupList が設定）
        public string Schedul_Mode;
        public string Save_Date;
        public string Execute_Time;
        public string Rsync_Mode;
        public bool Error_Retry;
    }

    /// <summary>
    /// バックアップ設定ダイアログの入力エラー
    /// </summary>
    public enum DlgError
    {
        ERROR_NO_ERROR = 0,
        ERROR_USER = 1001,
        ERROR_MODE = 1002,
        /// <summary>
        /// Later members count on from here, so ERROR_NAME_TASK is 1005 and ERROR_COMBO_SELECT is
        /// 1009. Inserting a member between them shifts the later codes.
        /// </summary>
        ERROR_NAME_NULL = 1004,
        ERROR_NAME_TASK,
        ERROR_WEEK_SELECT,
        ERROR_MONTH_SELECT,
        ERROR_MONTH_DAY_EX,
        ERROR_COMBO_SELECT
    }

    /// <summary>
    /// バックアップ元フォルダとバックアップ先（"ホスト名/共有フォルダ名"）の組
    /// </summary>
    public class BackupFolderPare
    {
        public string m_StrMyFolderPath;
        public string m_StrSendHostName;

        /// <summary>
        /// XmlSerializer needs this parameterless constructor to rebuild tasklist entries.
        /// </summary>
        public BackupFolderPare()
        {
        }

        public BackupFolderPare(string myFolderPath, string sendHostName)
        {
            m_StrMyFolderPath = myFolderPath;
            m_StrSendHostName = sendHostName;
        }
    }

    /// <summary>
    /// 探索で見つかった共有フォルダ（"ホスト名/共有フォルダ名"）
    /// </summary>
    public class HostIpAddressPare
    {
        /// <summary>
        /// Holds one "host/share" string, the same form used for a destination.
        /// </summary>
        public string m_StrHostFolder;
        public string m_StrIPaddress;

        public HostIpAddressPare(string hostFolder, string ipAddress)
        {
            m_StrHostFolder = hostFolder;
            m_StrIPaddress = ipAddress;
        }
    }

    /// <summary>
    /// 探索で見つかった機器（ホスト名と IP アドレス）
    /// </summary>
    public class IpAddressPare
    {
        public string m_StrHostName;
        public string m_StrIPaddress;

        public IpAddressPare(string hostName, string ipAddress)
        {
            m_StrHostName = hostName;
            m_StrIPaddress = ipAddress;
        }
    }
}
