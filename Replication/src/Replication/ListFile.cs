/*
 * Every path is built by appending the file name directly to DataList.Folder, so that folder
 * string must end with a separator. The status writers serialize through one static lock. Every
 * method except the log check turns exceptions into a false result instead of letting them
 * propagate.
 */
using System;
using System.IO;
using System.Text;

namespace RsyncModule
{
    ///<remarks>
    /// Replication サービスが読み書きするファイル（Backup_Replication フォルダ、TeraSync と共通）<br/>
    ///　ReplicationList.txt：同期の組。n 行目が番号 n-1 の「同期元フォルダ[TAB]同期先」、空行は未使用（32 行まで）<br/>
    ///　ReplicationStatus.txt：エラーの記録。1 行に「キー=状態」（番号3桁=TaskError、Error=SystemError）<br/>
    ///　Replication.log：rsync のログ（Rsync クラスが出力）<br/>
    ///</remarks>
    public class ListFile
    {
        ///<remarks>
        /// 状態ファイルに記録するエラーの種類
        ///</remarks>
        public enum ReplicationStatus
        {
            TaskError,
            SystemError
        }

        /// <summary>
        /// Static, so all ListFile instances share the same lock; it serializes writers only within
        /// this process.
        /// </summary>
        private static readonly object Status_Lock = new object();

        ///<summary>
        /// 状態ファイルを空にします
        ///</summary>
        public bool Replication_Status_Clear()
        {
            try
            {
                lock (Status_Lock)
                    File.WriteAllText(DataList.Folder + "ReplicationStatus.txt", "");
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        ///<summary>
        /// 状態ファイルにエラーを 1 行追記します
        ///</summary>
        ///<param name="key">同期の組の番号（3桁）、システムエラーは "Error"</param>
        ///<param name="status">エラーの種類</param>
        public bool Replication_Status_Add(string key, ReplicationStatus status)
        {
            try
            {
                lock (Status_Lock)
                    File.AppendAllText(DataList.Folder + "ReplicationStatus.txt", key + "=" + status.ToString() + "\r\n");
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        ///<summary>
        /// 同期の組を読み込みます
        ///</summary>
        ///<param name="data">同期の組の格納先</param>
        ///<param name="EventStr">イベントログメッセージ格納用構造体</param>
        ///<returns>正常時：true<br/>
        ///　　　　ファイルがない・形式が違う：false<br/>
        ///</returns>
        public bool Replication_List_Read(ref DataList data, ErrorString EventStr)
        {
            try
            {
                string[] lines = File.ReadAllLines(DataList.Folder + "ReplicationList.txt", Encoding.UTF8);
                // Lines past 32 are ignored, and line index i is always pair number i. An empty
                // line leaves slot i as it was without shifting later pairs.
                for (int i = 0; i < lines.Length && i < 32; i++)
                {
                    if (lines[i].Length == 0)
                        continue;
                    string[] pair = lines[i].Split('\t');
                    // A non-empty line without exactly one tab, such as "a\tb\tc", stops reading
                    // and returns false, leaving the earlier slots already filled.
                    if (pair.Length != 2)
                        return false;
                    data.Replication_List[i].My_Folder_Path = pair[0];
                    data.Replication_List[i].Send_Host_Name = pair[1];
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        ///<summary>
        /// rsync のログの最後の見出し（[Start]/[Retry]/[End] の /W:待ちフラグ）から、前回停止時に同期が終わっていなかった組を調べます<br/>
        /// 待ちフラグのビット i が番号 i。最後が [Start]/[Retry] の場合は実行中だった TaskNo の組も加えます
        ///</summary>
        ///<param name="check">終わっていなかった組のビット</param>
        ///<param name="EventStr">イベントログメッセージ格納用構造体</param>
        ///<returns>すべて終わっていた：true<br/>
        ///　　　　終わっていない組あり：false<br/>
        ///</returns>
        public bool Replication_Log_check(ref uint check, ErrorString EventStr)
        {
            // A missing log counts as everything finished.
            check = 0;
            if (!File.Exists(DataList.Folder + "Replication.log"))
                return true;
            try
            {
                string[] lines = File.ReadAllLines(DataList.Folder + "Replication.log");
                // Scans backwards and stops at the last line that starts with "[" and contains
                // "]/W:". The text after "]/W:" is parsed as hexadecimal: "[Retry]/W:5" gives
                // pairs 0 and 2. If the header is not "[End]" and is followed by "TaskNo:3", bit 2
                // is added as well, because TaskNo is 1-based.
                for (int i = lines.Length - 1; i >= 0; i--)
                {
                    int w = lines[i].IndexOf("]/W:");
                    if (!lines[i].StartsWith("[") || w < 0)
                        continue;
                    check = Convert.ToUInt32(lines[i].Substring(w + 4), 16);
                    if (!lines[i].StartsWith("[End]") && i + 1 < lines.Length && lines[i + 1].StartsWith("TaskNo:"))
                        check |= 1u << (int.Parse(lines[i + 1].Substring(7)) - 1);
                    break;
                }
            }
            catch (Exception)
            {
                EventUtil.Error(EventStr.Error_Source_Names, EventStr.EventID_1000[18] + "\r\nReplication.log", 1018);
            }
            // True only when no unfinished pair bits are set.
            return check == 0;
        }
    }
}
