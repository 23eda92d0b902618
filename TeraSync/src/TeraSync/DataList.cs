/*
 * Reads and writes the text and XML files in the Backup_Replication folder: the backup tasks,
 * folder pairs, replication status, IP addresses, discovered devices and shares, and stopped task
 * names. Every path is Folder plus a name, so Folder must end in a separator. Lines reads a
 * missing text file as an empty list, and most methods show a language-table message box or return
 * false instead of throwing. ls_sonar_drive runs ls.exe and merges its tab-separated results into
 * LsList.txt or the two share files. dstlist_read then filters those shares by the devices in the
 * device list.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Windows.Forms;
using System.Xml.Serialization;
using LanguageXML;
using TeraSync;

namespace RsyncModule
{
    ///<remarks>
    /// DataList の TeraSync のメンバ。Backup_Replication フォルダのファイル：<br/>
    ///　ReplicationList.txt / ReplicationStatus.txt：Replication サービスと共通（ListFile を参照）<br/>
    ///　BackupList.xml：バックアップタスク（32 個）<br/>
    ///　IpAddress.txt：探索する IP アドレス（1 行に 1 つ）<br/>
    ///　LsList.txt：探索で見つかった機器「ホスト名[TAB]IP アドレス」<br/>
    ///　BackupShare.txt / ReplicationShare.txt：機器の共有フォルダ「ホスト名/共有フォルダ名[TAB]IP アドレス」<br/>
    ///　ErrorList.txt：エラーで停止したバックアップタスク名<br/>
    ///　exclude\Exclude.ptn：すべてのパターンファイルに入れる除外パターン<br/>
    ///</remarks>
    public partial class DataList
    {
        ///<remarks>
        /// 状態ファイルのエラーの種類（ListFile.ReplicationStatus と同じ）
        ///</remarks>
        public enum ReplicationStatus
        {
            TaskError,
            SystemError
        }

        /// <value>バックアップタスク（TaskName が null の番号は未使用）</value>
        public BackupTask[] BackupTask_List = new BackupTask[32];

        private CLanguage cLanguage;

        /// <summary>
        /// Runs the parameterless constructor first, then fills all 32 slots so no entry is null
        /// before a list is read.
        /// </summary>
        public DataList(CLanguage m_cLanguage) : this()
        {
            cLanguage = m_cLanguage;
            for (int i = 0; i < 32; i++)
                BackupTask_List[i] = new BackupTask();
        }

        private void Error(string key, string text)
        {
            // The message is the language text for the key followed by the detail text, shown
            // under the localized error title.
            MessageBox.Show(cLanguage.GetLangText(key) + text, cLanguage.GetLangText("Msg_Title_Error"), MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        private static List<string> Lines(string name)
        {
            // A missing file gives an empty list; files are read as UTF-8.
            return File.Exists(Folder + name) ? new List<string>(File.ReadAllLines(Folder + name, Encoding.UTF8)) : new List<string>();
        }

        ///<summary>
        /// フォルダとファイルがなければ作成します
        ///</summary>
        public void FileCheck()
        {
            // CreateDirectory does nothing for an existing folder, and existing files are not
            // rewritten, so this can run on every start.
            Directory.CreateDirectory(Folder + "bat");
            Directory.CreateDirectory(Folder + "exclude");
            foreach (string name in new string[] { "ReplicationList.txt", "IpAddress.txt", "LsList.txt" })
                if (!File.Exists(Folder + name))
                    File.WriteAllText(Folder + name, "");
        }

        ///<summary>
        /// フォルダのパスを、末尾の区切りを除き、ディスク上の大文字・小文字の名前にします
        ///</summary>
        public static string GetExactPathName(string pathName)
        {
            pathName = pathName.Trim();
            DirectoryInfo info = new DirectoryInfo(pathName);
            // A path that does not exist, or a root, is returned as typed with trailing separators
            // removed, unless it is one character long. A nonexistent "D:\new\" comes back as
            // "D:\new".
            if (!info.Exists || info.Parent == null)
                return pathName.Length > 1 ? pathName.TrimEnd('\\', '/') : pathName;
            // For an existing folder, the parent is resolved recursively and the last name is
            // replaced by the entry GetDirectories finds. Windows matching ignores case, so the
            // name comes back as stored on disk.
            DirectoryInfo[] found = info.Parent.GetDirectories(info.Name);
            return Path.Combine(GetExactPathName(info.Parent.FullName), found.Length > 0 ? found[0].Name : info.Name);
        }

        ///<summary>
        /// バックアップタスクを読み込みます
        ///</summary>
        ///<param name="message">読めないときにメッセージを表示する</param>
        public bool Backup_List_Read(bool message)
        {
            // No file yet is not an error: the current list is kept and true returned.
            if (!File.Exists(Folder + "BackupList.xml"))
                return true;
            try
            {
                using (StreamReader reader = new StreamReader(Folder + "BackupList.xml", Encoding.UTF8))
                    BackupTask_List = (BackupTask[])new XmlSerializer(typeof(BackupTask[])).Deserialize(reader);
                return true;
            }
            catch (Exception)
            {
                if (message)
                    Error("Msg_Error_12", "");
                return false;
            }
        }

        public bool Backup_List_Write(DataList list)
        {
            try
            {
                // Overwrites the whole file with the argument's task array; passWord is left out
                // by XmlIgnore.
                using (StreamWriter writer = new StreamWriter(Folder + "BackupList.xml", false, Encoding.UTF8))
                    new XmlSerializer(typeof(BackupTask[])).Serialize(writer, list.BackupTask_List);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public void IpAddress_read(ref List<string> IpAddress)
        {
            // Blank lines are dropped, and the caller's list is replaced, not appended to.
            IpAddress = Lines("IpAddress.txt").FindAll(s => s.Length > 0);
        }

        public bool IpAddress_write(List<string> IpAddress)
        {
            try
            {
                File.WriteAllLines(Folder + "IpAddress.txt", IpAddress.ToArray(), Encoding.UTF8);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        ///<summary>
        /// 状態ファイルから、システムエラー（番号のリストは -1 だけ）または同期の組のエラーの番号を読みます
        ///</summary>
        ///<param name="ret">エラーあり：true</param>
        ///<param name="errorIndexlist">エラーの番号（0 から）</param>
        ///<param name="status">読むエラーの種類</param>
        ///<returns>読めない：false</returns>
        public bool Replication_Status_Read(ref bool ret, ref List<int> errorIndexlist, ReplicationStatus status)
        {
            errorIndexlist = new List<int>();
            try
            {
                // Lines look like "key=value". With TaskError, "3=TaskError" adds 3, and with
                // SystemError every "…=SystemError" line adds -1. Lines with another value or not
                // exactly one '=' are skipped.
                foreach (string line in Lines("ReplicationStatus.txt"))
                {
                    string[] pair = line.Split('=');
                    if (pair.Length != 2 || pair[1] != status.ToString())
                        continue;
                    // A non-numeric key on a TaskError line throws. The method then returns false
                    // with ret unchanged and the list holding only the numbers read so far.
                    errorIndexlist.Add(status == ReplicationStatus.SystemError ? -1 : int.Parse(pair[0]));
                }
            }
            catch (Exception)
            {
                return false;
            }
            ret = errorIndexlist.Count > 0;
            return true;
        }

        public bool Replication_List_Read(ref List<BackupFolderPare> BackupFolderList)
        {
            BackupFolderList = new List<BackupFolderPare>();
            foreach (string line in Lines("ReplicationList.txt"))
            {
                // Each line must have exactly one tab, and others are skipped. A path containing a
                // tab would be written but not read back.
                string[] pair = line.Split('\t');
                if (pair.Length == 2)
                    BackupFolderList.Add(new BackupFolderPare(pair[0], pair[1]));
            }
            return true;
        }

        public bool Replication_List_Write(List<BackupFolderPare> BackupFolderList)
        {
            try
            {
                File.WriteAllLines(Folder + "ReplicationList.txt", BackupFolderList.ConvertAll(p => p.m_StrMyFolderPath + "\t" + p.m_StrSendHostName).ToArray(), Encoding.UTF8);
                return true;
            }
            catch (Exception)
            {
                Error("Msg_Error_02", "");
                return false;
            }
        }

        ///<summary>
        /// 同期元が既存のフォルダの絶対パスか確認します
        ///</summary>
        public bool WindowsPath_Check(List<BackupFolderPare> list)
        {
            foreach (BackupFolderPare pare in list)
            {
                // Stops at the first relative or missing folder and reports only that one.
                if (!Path.IsPathRooted(pare.m_StrMyFolderPath) || !Directory.Exists(pare.m_StrMyFolderPath))
                {
                    Error("Msg_Error_06", "\r\n" + pare.m_StrMyFolderPath);
                    return false;
                }
            }
            return true;
        }

        ///<summary>
        /// 同じ同期先が二度使われていないか確認します
        ///</summary>
        public bool DuplicateTarget_Check(List<BackupFolderPare> list)
        {
            for (int i = 0; i < list.Count; i++)
            {
                // FindIndex returns the first entry with the same destination, so a smaller index
                // means an earlier duplicate. For [A, B, A] the check fails at i = 2 and reports
                // A. The comparison is exact and case-sensitive.
                if (list.FindIndex(p => p.m_StrSendHostName == list[i].m_StrSendHostName) != i)
                {
                    Error("Msg_Error_07", "\r\n" + list[i].m_StrSendHostName);
                    return false;
                }
            }
            return true;
        }

        ///<summary>
        /// 送り先が探索で見つかった共有フォルダ（LS テーブル）にあるか確認します
        ///</summary>
        public bool Exclude_Control(List<BackupFolderPare> list)
        {
            List<string> shares = Lines("BackupShare.txt");
            shares.AddRange(Lines("ReplicationShare.txt"));
            // Stays null until a miss. Since += treats null as empty, every unmatched destination
            // is collected into one message.
            string msg = null;
            // Only the "host/share" part before the tab is compared with the destination.
            foreach (BackupFolderPare pare in list)
                if (!shares.Exists(s => s.Split('\t')[0] == pare.m_StrSendHostName))
                    msg += "\r\n" + pare.m_StrSendHostName;
            if (msg != null)
            {
                Error("Msg_Error_01", msg);
                return false;
            }
            return true;
        }

        ///<summary>
        /// 除外パターンファイル（exclude\Exclude.ptn）がなければ、Windows のシステムフォルダを除外する内容で作成します
        ///</summary>
        public bool Exclude_MakeFile()
        {
            try
            {
                // An existing pattern file is kept as it is.
                if (!File.Exists(Folder + "exclude\\Exclude.ptn"))
                    File.WriteAllLines(Folder + "exclude\\Exclude.ptn", new string[] { "System Volume Information/", "$RECYCLE.BIN/", "Thumbs.db" });
                return true;
            }
            catch (Exception)
            {
                Error("Msg_Error_08", "");
                return false;
            }
        }

        ///<summary>
        /// 同期のエラーの記録（状態ファイル）を消去します
        ///</summary>
        public void ErrorListClear()
        {
            new ListFile().Replication_Status_Clear();
        }

        ///<summary>
        /// エラーで停止したタスクの一覧からタスクを除きます
        ///</summary>
        public bool ErrorList_Delete(string TaskName)
        {
            try
            {
                List<string> names = Lines("ErrorList.txt");
                // Removes only the first matching name and rewrites the file only when something
                // was removed.
                if (names.Remove(TaskName))
                    File.WriteAllLines(Folder + "ErrorList.txt", names.ToArray(), Encoding.UTF8);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public void lslist_read(ref List<IpAddressPare> list)
        {
            list = new List<IpAddressPare>();
            foreach (string line in Lines("LsList.txt"))
            {
                string[] pair = line.Split('\t');
                if (pair.Length == 2)
                    list.Add(new IpAddressPare(pair[0], pair[1]));
            }
        }

        public void lslist_clear()
        {
            // Empties LsList.txt rather than deleting it. The share files are deleted instead, but
            // Lines reads a missing file as empty, so both give an empty list.
            File.WriteAllText(Folder + "LsList.txt", "");
        }

        public void backuplist_clear()
        {
            // File.Delete does not fail when the file is already absent.
            File.Delete(Folder + "BackupShare.txt");
        }

        public void replicationlist_clear()
        {
            File.Delete(Folder + "ReplicationShare.txt");
        }

        ///<summary>
        /// ls -sonar を実行し、見つかった機器（share が false のときは ipaddr の共有フォルダ）を一覧ファイルに加えます<br/>
        ///　ls -sonar：この機器のネットワークの機器 / ls -sonar IP：その IP の機器 / ls -sonar -share IP：その機器の共有フォルダ
        ///</summary>
        ///<param name="ipaddr">IP アドレス（null はネットワーク全体）</param>
        ///<param name="discover">true：機器の探索、false：共有フォルダの探索</param>
        ///<returns>ls が失敗、または IP の機器が見つからない：false</returns>
        public bool ls_sonar_drive(string ipaddr, bool discover)
        {
            List<string> found = new List<string>();
            try
            {
                Process ls = new Process();
                ls.StartInfo.FileName = "ls.exe";
                // A null ipaddr concatenates as empty, giving the network-wide form.
                ls.StartInfo.Arguments = "-sonar " + (discover ? "" : "-share ") + ipaddr;
                ls.StartInfo.CreateNoWindow = true;
                ls.StartInfo.UseShellExecute = false;
                ls.StartInfo.RedirectStandardOutput = true;
                ls.Start();
                string line;
                // Reads standard output to the end before WaitForExit, so ls cannot block on a
                // full pipe. Only lines with exactly one tab are kept.
                while ((line = ls.StandardOutput.ReadLine()) != null)
                    if (line.Split('\t').Length == 2)
                        found.Add(line);
                ls.WaitForExit();
                // A nonzero exit code, or no result for a given IP, returns false before any file
                // is touched.
                if (ls.ExitCode != 0 || (ipaddr != null && found.Count == 0))
                    return false;
            }
            catch (Exception)
            {
                return false;
            }
            // Device results merge into LsList.txt, and share results into both share files. Only
            // lines not already in a file are appended, so earlier entries stay.
            foreach (string name in discover ? new string[] { "LsList.txt" } : new string[] { "BackupShare.txt", "ReplicationShare.txt" })
            {
                List<string> lines = Lines(name);
                lines.AddRange(found.FindAll(s => !lines.Contains(s)));
                File.WriteAllLines(Folder + name, lines.ToArray(), Encoding.UTF8);
            }
            return true;
        }

        ///<summary>
        /// 機器の一覧にある機器の共有フォルダを読みます
        ///</summary>
        ///<param name="Host_Folder">共有フォルダ</param>
        ///<param name="lslist">機器の一覧</param>
        ///<param name="backUp">true：バックアップ先、false：レプリケーション先</param>
        public void dstlist_read(ref List<HostIpAddressPare> Host_Folder, List<IpAddressPare> lslist, bool backUp)
        {
            Host_Folder = new List<HostIpAddressPare>();
            foreach (string line in Lines(backUp ? "BackupShare.txt" : "ReplicationShare.txt"))
            {
                string[] pair = line.Split('\t');
                // Keeps only shares whose IP appears in the device list, so shares of devices no
                // longer listed are left out.
                if (pair.Length == 2 && lslist.Exists(ip => ip.m_StrIPaddress == pair[1]))
                    Host_Folder.Add(new HostIpAddressPare(pair[0], pair[1]));
            }
        }
    }
}
