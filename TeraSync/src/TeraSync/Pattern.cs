/*
 * Writes the rsync exclude files for a list of folder pairs, and deletes them again.
 * Create_PtnFiles clears the folder chosen by PtnFolder, then writes one file per pair, numbered
 * by its index in the list. Each file holds the common Exclude.ptn lines, followed by every other
 * pair's source that lies inside this pair's source. Errors while creating show a localised
 * message and return false; deleting reports failure only by its return value.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using LanguageXML;
using RsyncModule;

namespace TeraSync
{
    /// <summary>
    /// rsync の除外パターンファイル（同期の組ごとに 番号3桁.ptn）<br/>
    /// フォルダ：レプリケーションは Backup_Replication\exclude\Replication、バックアップタスクは Backup_Replication\exclude\Backup\タスク名
    /// </summary>
    internal static class Pattern
    {
        /// <summary>
        /// パターンファイルのフォルダ（\ で始まる名前は Backup_Replication の下のフォルダ、それ以外はタスク名）
        /// </summary>
        public static string PtnFolder(string name)
        {
            // A leading backslash names a folder directly under DataList.Folder:
            // "\exclude\Replication" gives exclude\Replication\, while "Task1" gives
            // exclude\Backup\Task1\.
            return DataList.Folder + (name.StartsWith("\\") ? name.Substring(1) : "exclude\\Backup\\" + name) + "\\";
        }

        /// <summary>
        /// パターンファイルを作り直します。内容は exclude\Exclude.ptn と、その組の同期元の中にある他の組の同期元
        /// （root_del が true のときは同期元フォルダ名から、false のときは同期元の中からのパス）
        /// </summary>
        public static bool Create_PtnFiles(string name, bool root_del, List<BackupFolderPare> list, CLanguage cLanguage)
        {
            try
            {
                string folder = PtnFolder(name);
                if (Directory.Exists(folder))
                {
                    // Removed first so that files left from a longer earlier list do not survive.
                    Directory.Delete(folder, true);
                }
                Directory.CreateDirectory(folder);
                string[] common = File.Exists(DataList.Folder + "exclude\\Exclude.ptn") ? File.ReadAllLines(DataList.Folder + "exclude\\Exclude.ptn") : new string[0];
                for (int i = 0; i < list.Count; i++)
                {
                    // Paths are compared with forward slashes and exactly one trailing slash, so
                    // C:\A does not count as containing C:\AB.
                    string src = list[i].m_StrMyFolderPath.Replace('\\', '/').TrimEnd('/') + "/";
                    // Example: sources C:\A and C:\A\B give 000.ptn the extra line /B/, or /A/B/
                    // when root_del is true; 001.ptn gets only the common lines.
                    string root = root_del ? "/" + Path.GetFileName(src.TrimEnd('/')) : "";
                    List<string> lines = new List<string>(common);
                    foreach (BackupFolderPare other in list)
                    {
                        string path = other.m_StrMyFolderPath.Replace('\\', '/').TrimEnd('/') + "/";
                        if (path != src && path.StartsWith(src))
                        {
                            lines.Add(root + "/" + path.Substring(src.Length));
                        }
                    }
                    File.WriteAllLines(folder + i.ToString("000") + ".ptn", lines.ToArray());
                }
                return true;
            }
            catch (Exception)
            {
                MessageBox.Show(cLanguage.GetLangText("Msg_Error_09"), cLanguage.GetLangText("Msg_Title_Error"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
        }

        /// <summary>
        /// タスクのパターンファイルのフォルダを削除します
        /// </summary>
        public static bool Delete_PtnFolder(string TaskName, CLanguage cLanguage)
        {
            try
            {
                if (Directory.Exists(PtnFolder(TaskName)))
                {
                    Directory.Delete(PtnFolder(TaskName), true);
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
