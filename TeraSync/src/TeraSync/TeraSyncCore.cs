/*
 * Turns a BackupTask into the files and scheduler entries that run it. Set_BackupList fills a
 * task's text fields from its numeric settings before it is stored in the task list. Make_batFile
 * writes a batch file with one rsync command per folder pair, pointing each at the exclude file
 * named through Pattern.PtnFolder. Make_TaskFile then registers a schtasks task that runs that
 * batch file on the chosen schedule. The remaining methods look up, check or delete tasks, and
 * every schtasks call goes through TaskScheduler.Schtasks.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using LanguageXML;
using RsyncModule;

namespace TeraSync
{
    /// <summary>
    /// バックアップタスクの登録（タスク一覧、バッチファイル、タスクスケジューラのタスク）
    /// </summary>
    internal class TeraSyncCore
    {
        public CLanguage m_cLanguage;
        /// <summary>バックアップ対象フォルダの一覧</summary>
        public List<BackupFolderPare> BackupFolderPareList = new List<BackupFolderPare>();

        /// <summary>
        /// Bit i of a day or month mask selects entry i, so the order must stay Sunday first and
        /// January first; WeekNames is indexed directly by Week_Index, with FIRST at 1.
        /// </summary>
        private static readonly string[] DayNames = { "SUN", "MON", "TUE", "WED", "THU", "FRI", "SAT" };
        private static readonly string[] MonthNames = { "JAN", "FEB", "MAR", "APR", "MAY", "JUN", "JUL", "AUG", "SEP", "OCT", "NOV", "DEC" };
        private static readonly string[] WeekNames = { "", "FIRST", "SECOND", "THIRD", "FOURTH", "LAST" };
        /// <summary>
        /// Indexed by TaskMode and RsyncMode in Set_BackupList, so the order must follow those
        /// numeric values.
        /// </summary>
        private static readonly string[] ScheduleModes = { "Day_Interval", "Week_Interval", "Month_Interval", "Once_execute", "Now_execute" };
        private static readonly string[] RsyncModes = { "Normal_Backup", "Overwrite_Inc", "Overwrite_Diff" };

        public static string BatFile(string TaskName)
        {
            return DataList.Folder + "bat\\" + TaskName + ".bat";
        }

        /// <summary>
        /// タスクスケジューラのタスクとバッチファイルを削除します
        /// </summary>
        public bool Delete_TaskFile(string TaskName)
        {
            string output;
            // The exit code is ignored, so the batch file is deleted whether or not a task
            // existed; exceptions from File.Delete are not caught here.
            TaskScheduler.Schtasks("/Delete /TN \"" + TaskName + "\" /F", out output);
            File.Delete(BatFile(TaskName));
            return true;
        }

        /// <summary>
        /// タスクスケジューラにタスクがあるか確認します
        /// </summary>
        public bool TaskName_Cheker(string TaskName)
        {
            string output;
            return TaskScheduler.Schtasks("/Query /TN \"" + TaskName + "\"", out output) == 0;
        }

        /// <summary>
        /// タスク一覧からタスクを読み込みます
        /// </summary>
        public bool TaskList_Read(ref BackupTask data, string TaskName)
        {
            DataList list = new DataList(m_cLanguage);
            if (!list.Backup_List_Read(false))
            {
                return false;
            }
            // The first task with a matching name wins; data is left untouched when none matches
            // or the list cannot be read.
            foreach (BackupTask task in list.BackupTask_List)
            {
                if (task.TaskName != null && task.TaskName == TaskName)
                {
                    data = task;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// タスク一覧の番号にタスクを入れます（TaskName が null のタスクは番号を空けます）
        /// </summary>
        public void Set_BackupList(ref BackupTask slot, BackupTask data)
        {
            // A null name puts a new empty task in the slot, so that index stays unused.
            if (data.TaskName == null)
            {
                slot = new BackupTask();
                return;
            }
            // An out-of-range TaskMode or RsyncMode throws IndexOutOfRangeException. Example: hour
            // 9 and minute 5 give Execute_Time "09:05".
            data.Schedul_Mode = ScheduleModes[data.TaskMode];
            data.Save_Date = data.Start_Day.ToString("yyyy/MM/dd");
            data.Execute_Time = data.ExecuteHour.ToString("00") + ":" + data.ExecuteMinute.ToString("00");
            data.Rsync_Mode = RsyncModes[data.RsyncMode];
            data.Error_Retry = data.Rsync_Err;
            slot = data;
        }

        /// <summary>
        /// バッチファイル（bat\タスク名.bat）を作成します。バックアップ対象ごとに rsync を実行し、失敗で終了します<br/>
        /// 通常：送り先の識別可能なフォルダに同期（削除も反映）、増分：追加・更新のみ、差分：削除も反映<br/>
        /// オプション：ログ（log\タスク名.log）、圧縮（-z）、変更がないファイルも上書き（-I）
        /// </summary>
        public bool Make_batFile(BackupTask data)
        {
            try
            {
                // Called before Rsync_Path is read below; the log folder is created even when
                // logging is off.
                RsyncSetting.RsyncSetting_Initialize(new ErrorString());
                Directory.CreateDirectory(DataList.Folder + "log");
                StringBuilder bat = new StringBuilder("@echo off\r\n");
                for (int i = 0; i < data.tasklist.Count; i++)
                {
                    BackupFolderPare pare = data.tasklist[i];
                    int sep = pare.m_StrSendHostName.IndexOf('/');
                    string src = pare.m_StrMyFolderPath.Replace('\\', '/').TrimEnd('/');
                    string dst = "rsync://" + pare.m_StrSendHostName.Substring(0, sep) + pare.m_StrSendHostName.Substring(sep).TrimEnd('/') + "/";
                    string option = "-rlt";
                    // Every mode except incremental passes deletions on with --delete.
                    if (data.RsyncMode != (int)BackupTask.OPMODE.OP_INCREMENT)
                    {
                        option += " --delete";
                    }
                    if (data.Rsync_ZIP)
                    {
                        option += " -z";
                    }
                    if (data.Rsync_Ins)
                    {
                        option += " -I";
                    }
                    if (data.Rsync_Log)
                    {
                        option += " \"--log-file=" + (DataList.Folder + "log\\" + data.TaskName + ".log").Replace('\\', '/') + "\"";
                    }
                    // Pair i uses exclude file i, which matches Pattern.Create_PtnFiles' numbering
                    // only while the pair order is the same.
                    option += " \"--exclude-from=" + (Pattern.PtnFolder(data.TaskName) + i.ToString("000") + ".ptn").Replace('\\', '/') + "\"";
                    // 識別可能なフォルダ：同期元フォルダ名のフォルダに送る
                    bool root = data.Rsync_Fol || data.RsyncMode == (int)BackupTask.OPMODE.OP_NORMAL;
                    // When root is true the source has no trailing slash, so rsync creates the
                    // source folder itself under the destination; otherwise only its contents are
                    // copied. "|| exit /b" stops the batch at the first failing rsync and keeps
                    // its error level.
                    bat.Append("\"" + RsyncSetting.Rsync_Path + "\" " + option + " \"" + src + (root ? "" : "/") + "\" \"" + dst + "\" || exit /b\r\n");
                }
                // Written in Shift_JIS rather than the UTF-8 default of WriteAllText.
                File.WriteAllText(BatFile(data.TaskName), bat.ToString(), Encoding.GetEncoding("shift_jis"));
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// タスクスケジューラにタスクを登録します（今すぐ実行は登録して実行）
        /// </summary>
        public bool Make_TaskFile(BackupTask data)
        {
            string schedule;
            switch (data.TaskMode)
            {
                case (int)BackupTask.JOBUNIT.RUN_DAY:
                    schedule = "/SC DAILY /MO " + data.Day_interval;
                    break;
                case (int)BackupTask.JOBUNIT.RUN_WEEK:
                    // Example: Execute_Week_bit 34 (bits 1 and 5) gives /D MON,FRI.
                    schedule = "/SC WEEKLY /MO " + data.Week_interval + " /D " + Names(DayNames, data.Execute_Week_bit);
                    break;
                case (int)BackupTask.JOBUNIT.RUN_MONTH:
                    if (data.Month_Exe_interval)
                    {
                        schedule = "/SC MONTHLY /MO " + WeekNames[data.Week_Index] + " /D " + Names(DayNames, data.Week_Rows);
                    }
                    else
                    {
                        schedule = "/SC MONTHLY /D " + data.Month_Exe_Days;
                    }
                    schedule += " /M " + Names(MonthNames, data.Execute_Month_bit);
                    break;
                // Both the once and run-now modes become a one-time task; a run-now task is
                // started right after it is created.
                default:
                    schedule = "/SC ONCE";
                    break;
            }
            string output;
            // The batch path sits in escaped quotes inside the quoted /TR value so a path with
            // spaces reaches cmd.exe whole; /F replaces any existing task of the same name.
            string arguments = "/Create /TN \"" + data.TaskName + "\" /TR \"cmd.exe /c \\\"" + BatFile(data.TaskName) + "\\\"\" " + schedule
                + " /SD " + data.Start_Day.ToString("yyyy/MM/dd") + " /ST " + data.ExecuteHour.ToString("00") + ":" + data.ExecuteMinute.ToString("00")
                + " /RU \"" + data.userName + "\" /RP \"" + data.passWord + "\" /F";
            try
            {
                if (TaskScheduler.Schtasks(arguments, out output) != 0)
                {
                    return false;
                }
                if (data.TaskMode == (int)BackupTask.JOBUNIT.RUN_NOW)
                {
                    return TaskScheduler.Schtasks("/Run /TN \"" + data.TaskName + "\"", out output) == 0;
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        private static string Names(string[] names, int bits)
        {
            List<string> list = new List<string>();
            for (int i = 0; i < names.Length; i++)
            {
                // Bits past the end of the array are ignored; a mask of 0 gives an empty string.
                if ((bits & (1 << i)) != 0)
                {
                    list.Add(names[i]);
                }
            }
            return string.Join(",", list.ToArray());
        }

        /// <summary>
        /// 同じバックアップ対象（同期元と送り先の組）が二度ないか確認します
        /// </summary>
        public bool RegisterBackupFolderListCheck(List<BackupFolderPare> list)
        {
            for (int i = 0; i < list.Count; i++)
            {
                // FindIndex returns the first equal pair, so a later copy finds an earlier index:
                // for [X, Y, X] the check fails at i = 2. Paths are compared as exact,
                // case-sensitive strings, and an empty list passes.
                if (list.FindIndex(p => p.m_StrMyFolderPath == list[i].m_StrMyFolderPath && p.m_StrSendHostName == list[i].m_StrSendHostName) != i)
                {
                    return false;
                }
            }
            return true;
        }
    }
}
