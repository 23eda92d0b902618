/*
 * Holds one event notification trigger: its category, a free name, the event log type, source and
 * event ID it reacts to, the command to run, and a TriggerId. IncludesTrigger treats this object
 * as a filter in which a None log type, an empty source or a negative ID match anything.
 * EqualsTrigger compares those three keys exactly. Neither method looks at category, name, command
 * or TriggerId. The Types class gathers the enumerations used by the library's mail and trigger
 * settings.
 */
using System;

namespace BUG.NorvaTor.Buffalo.Nas.BMailLib
{
    /// <summary>Event 発生時の設定情報</summary>
    public class EventTriggerInfo
    {
        /// <summary>トリガのカテゴリ ( 初期値: ユーザ定義 )</summary>
        private Types.EventCategory m_Category = Types.EventCategory.UserCustom;

        /// <summary>トリガの登録名 ( 初期値: 空文字 )</summary>
        private string m_TriggerName = string.Empty;

        /// <summary>イベントログの種類を指定 ( 初期値: Application )</summary>
        private Types.EventLogType m_EventLogType = Types.EventLogType.Application;

        /// <summary>event が発生した対象を指定 ( 初期値: 空文字 )</summary>
        private string m_Source = string.Empty;

        /// <summary>イベント ID を指定 ( 初期値: -1 )</summary>
        /// <remarks>
        /// イベント ID が 未入力のまま保存されれば -1 とする
        /// -1 は判定項目から除外する
        /// </remarks>
        private int m_EventId = -1;

        /// <summary>コマンドパス ( 初期値: 空文字 )</summary>
        private string m_CommandPath = string.Empty;

        /// <summary>
        ///  イベント発生時のヘッグアップを確認するための、ユニークな Id ( 初期値: -1 )
        /// </summary>
        private int m_TriggerId = -1;


        public EventTriggerInfo()
        {
        }

        
        /// <summary>
        /// TriggerId is not set here and stays -1; only the copy constructor or the setter give it
        /// a value.
        /// </summary>
        public EventTriggerInfo(Types.EventCategory inCategory, string inTriggerName, Types.EventLogType inEventLogType, string inSource, int inEventId, string inCommandPath)
        {
            m_Category = inCategory;
            m_TriggerName = inTriggerName;
            m_EventLogType = inEventLogType;
            m_Source = inSource;
            m_EventId = inEventId;
            m_CommandPath = inCommandPath;
        }

        /// <remarks>イベントログ種類・ソース・IDは初期値のまま</remarks>
        public EventTriggerInfo(Types.EventCategory inCategory, string inTriggerName, string inCommandPath)
        {
            // The log type stays Application, the source empty and the ID -1, so as a filter this
            // matches any Application event; set EventLogType to None to match every log.
            m_Category = inCategory;
            m_TriggerName = inTriggerName;
            m_CommandPath = inCommandPath;
        }

        /// <summary>Copy Constructor</summary>
        public EventTriggerInfo(EventTriggerInfo inTriggerInfo)
        {
            // Copies every field including TriggerId; the strings are immutable, so the copy is
            // independent of the source object.
            m_Category = inTriggerInfo.Category;
            m_TriggerName = inTriggerInfo.TriggerName;
            m_EventLogType = inTriggerInfo.EventLogType;
            m_Source = inTriggerInfo.Source;
            m_EventId = inTriggerInfo.EventId;
            m_CommandPath = inTriggerInfo.CommandPath;
            m_TriggerId = inTriggerInfo.TriggerId;
        }

        /// <summary>トリガの登録名</summary>
        /// <remarks>任意に付与出来る</remarks>
        public string TriggerName
        {
            get
            {
                return m_TriggerName;
            }
            set
            {
                m_TriggerName = value;
            }
        }

        /// <summary>イベントログの種類を指定</summary>
        /// <remarks>アプリケーション・システム・セキュリティ</remarks>
        public Types.EventLogType EventLogType
        {
            get
            {
                return m_EventLogType;
            }
            set
            {
                m_EventLogType = value;
            }
        }

        /// <summary>event が発生した対象を指定</summary>
        public string Source
        {
            get
            {
                return m_Source;
            }
            set
            {
                m_Source = value;
            }
        }

        /// <summary>イベント ID を指定</summary>
        /// <remarks>
        /// 未入力・範囲を超えている場合は -1 とする
        /// -1 は判定項目から除外する
        /// </remarks>
        public int EventId
        {
            get
            {
                return m_EventId;
            }
            set
            {
                // No range check is made; any negative value, not only -1, is treated as no ID by
                // IncludesTrigger and EventIdDisplayString.
                m_EventId = value;
            }
        }

        /// <summary>コマンドパス</summary>
        public string CommandPath
        {
            get
            {
                return m_CommandPath;
            }
            set
            {
                m_CommandPath = value;
            }
        }

        /// <summary>
        /// イベント発生時のヘッグアップを確認するための、ユニークな Id
        /// </summary>
        public int TriggerId
        {
            get
            {
                return m_TriggerId;
            }
            set
            {
                m_TriggerId = value;
            }
        }

        public Types.EventCategory Category
        {
            get
            {
                return m_Category;
            }
            set
            {
                m_Category = value;
            }
        }

        /// <summary>イベントログの種類を文字列で返す</summary>
        public string EventLogTypeDisplayString
        {
            get
            {
                // None is shown as blank; other values print their enum name, e.g. Application.
                if (m_EventLogType == Types.EventLogType.None)  // 無
                    return String.Empty;
                return m_EventLogType.ToString();
            }
        }

        public string EventIdDisplayString
        {
            get
            {
                // Any negative ID prints as blank, so -1 gives an empty string while 100 gives
                // "100".
                if (m_EventId < 0)   // なし（-1）
                    return String.Empty;
                return m_EventId.ToString();
            }
        }


        /// <summary>引数に与えたトリガの設定が判定に含まれる</summary>
        /// <param name="inTriggerInfo">調べる対象のトリガー設定</param>
        /// <returns>含まれればtrue、なければfalse</returns>
        public bool IncludesTrigger(EventTriggerInfo inTriggerInfo)
        {
            // Example: a trigger {System, empty source, ID 7} includes {System, Disk, 7} but not
            // {Application, Disk, 7} nor {System, Disk, 8}; wildcards in the argument are not
            // considered.
            if (m_EventLogType  != Types.EventLogType.None &&       // None は照合対象外
                m_EventLogType  != inTriggerInfo.EventLogType)
                return false;

            // A null or empty source on this trigger matches any source; otherwise the comparison
            // is ordinal and case-sensitive.
            if (   !String.IsNullOrEmpty(m_Source)
                && m_Source     != inTriggerInfo.Source)
                return false;

            // Only IDs of 0 or more are compared, so -1 and other negatives act as wildcards.
            if (m_EventId > -1 &&       // 負の値（-1）は照合対象外
                m_EventId       != inTriggerInfo.EventId)
                return false;

            return true;
        }


        /// <summary>引数に与えたトリガの設定と、完全一致するかどうか判定する</summary>
        /// <param name="inTriggerInfo">調べる対象のトリガー設定</param>
        /// <returns>完全一致すればtrue、しなければfalse</returns>
        public bool EqualsTrigger(EventTriggerInfo inTriggerInfo)
        {
            // Unlike IncludesTrigger, wildcard values must match literally here: a None,
            // empty-source, -1 trigger equals only another with those same values, and a null
            // source does not equal an empty one.
            if (m_EventLogType  != inTriggerInfo.EventLogType)
                return false;

            if (m_Source        != inTriggerInfo.Source)
                return false;

            if (m_EventId       != inTriggerInfo.EventId)
                return false;

            return true;
        }
    }

    /// <summary>メールに関する値の列挙集合</summary>
    public class Types
    {
        /// <summary>イベントログの種類</summary>
        /// <remarks>イベントビューアで見られる通りにしてある</remarks>
        public enum EventLogType
        {
            None = 0,   // 無効

            Application,

            System,

            Security,
        }

        /// <summary>イベント発生を通知するカテゴリ</summary>
        public enum EventCategory
        {
            /// <summary>
            /// Values are single bits from 0x01 to 0x80 so categories can be combined in a mask,
            /// and All sets every bit up to 0x0FFFFFFF; without a Flags attribute, ToString of a
            /// combination such as 0x03 prints 3.
            /// </summary>
            None            = 0x00000000,

            UserCustom      = 0x00000001,

            HddError        = 0x00000002,

            FanError        = 0x00000004,

            Bootup          = 0x00000008,

            BackupError     = 0x00000010,

            ReplicationError= 0x00000020,

            TempError       = 0x00000040,

            PSUError        = 0x00000080,

            All             = 0x0FFFFFFF,
        }


        /// <summary>通知設定のマスク</summary>
        [Flags]
        public enum NotifyMask
        {
            /// <summary>
            /// These bits do not line up with EventCategory: BackupError is 0x20 here but 0x10
            /// there, and PeriodicReport and EventID have no category, so casting between the two
            /// enums maps to the wrong item.
            /// </summary>
            PeriodicReport       = 0x00000001,
            HddError             = 0x00000002,
            FanError             = 0x00000004,
            BootReboot           = 0x00000008,
            EventID              = 0x00000010,
            BackupError          = 0x00000020,
            ReplicationError     = 0x00000040,
            TempError            = 0x00000080,
            PSUError             = 0x00000100
        }


        /// <summary>ＳＳＬ/ＴＬＳ の通信モード</summary>
        /// <remarks>Data values are '0','1','2'.</remarks>
        public enum SslTlsMode
        {
            /// <summary>
            /// Stored data relies on these numbers, so renumbering would change what saved settings
            /// mean when read back.
            /// </summary>
            None = 0,
            WrapperMode = 1,
            StartTls = 2,
        }


        /// <summary>ＳＭＴＰ／ＰＯＰ の認証方法</summary>
        /// <remarks>Data values are '0','1','2','3'.</remarks>
        public enum AuthMethod
        {
            /// <summary>
            /// These values are sequential, not bits like the MailSendParams.AuthMethod that
            /// EsmtpServices combines, so they cannot be OR-ed together or tested with &amp;.
            /// </summary>
            None = 0,
            PopBeforeSmtp = 1,
            Login = 2,
            CramMd5 = 3,
        }
    }
}
