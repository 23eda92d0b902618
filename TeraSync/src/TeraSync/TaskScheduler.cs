/*
 * Reports the Task Scheduler state of a backup task. It runs schtasks.exe /Query with verbose list
 * output, splits each line at its first colon into a key and value table, and maps Status, Last
 * Result and Next Run Time onto BackupTaskStatus. A task that ended in error while another run is
 * still scheduled is disabled and added to ErrorList.txt, unless retries are allowed. TeraSyncCore
 * also uses Schtasks to create, run and delete tasks.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using RsyncModule;

namespace TeraSync
{
    /// <summary>
    /// タスクスケジューラ（schtasks.exe）でのバックアップタスクの状態
    /// </summary>
    public class TaskScheduler
    {
        public enum BackupTaskStatus
        {
            Task_Wait,              // 未実行
            Task_Run,               // 実行中
            Task_Success_End,       // 正常終了（次回なし）
            Task_Success_Ready,     // 正常終了（次回待ち）
            Task_Error_End,         // エラー停止
            Task_Error_Ready,       // エラー終了（次回待ち）
            Task_Nothing,           // タスクなし
            Task_GetError           // 状態取得失敗
        }

        /// <summary>Last Result の未実行（SCHED_S_TASK_HAS_NOT_RUN）</summary>
        private const string HasNotRun = "267011";

        /// <summary>
        /// タスクの状態を取得します。エラー終了したタスクは、Error_Retry が false ならば無効にして
        /// 次回を実行させず、エラーで停止したタスクの一覧（ErrorList.txt）に加えます
        /// </summary>
        public BackupTaskStatus GetTaskStatus(string TaskName, bool Error_Retry)
        {
            Dictionary<string, string> info = new Dictionary<string, string>();
            string output;
            try
            {
                // Any nonzero exit code, such as for a name with no task, is reported as
                // Task_Nothing.
                if (Schtasks("/Query /TN \"" + TaskName + "\" /FO LIST /V", out output) != 0)
                {
                    return BackupTaskStatus.Task_Nothing;
                }
                foreach (string line in output.Split('\n'))
                {
                    // Only the first colon splits, so a value such as a time keeps its own colons;
                    // Trim also drops the \r left by splitting on \n.
                    int colon = line.IndexOf(':');
                    if (colon > 0)
                    {
                        info[line.Substring(0, colon).Trim()] = line.Substring(colon + 1).Trim();
                    }
                }
                // A missing key throws KeyNotFoundException, which the catch turns into
                // Task_GetError.
                if (info["Status"] == "Running")
                {
                    return BackupTaskStatus.Task_Run;
                }
                if (info["Last Result"] == HasNotRun)
                {
                    return BackupTaskStatus.Task_Wait;
                }
                bool next = info["Next Run Time"] != "N/A";
                if (info["Last Result"] == "0")
                {
                    return next ? BackupTaskStatus.Task_Success_Ready : BackupTaskStatus.Task_Success_End;
                }
                // With retries off, the next run is cancelled by disabling the task, so the result
                // is reported as Task_Error_End; the exit code of the disable is not checked.
                if (next && !Error_Retry)
                {
                    Schtasks("/Change /TN \"" + TaskName + "\" /DISABLE", out output);
                    File.AppendAllText(DataList.Folder + "ErrorList.txt", TaskName + "\r\n");
                    next = false;
                }
                return next ? BackupTaskStatus.Task_Error_Ready : BackupTaskStatus.Task_Error_End;
            }
            catch (Exception)
            {
                return BackupTaskStatus.Task_GetError;
            }
        }

        /// <summary>
        /// schtasks.exe を実行し、終了コードを返します
        /// </summary>
        internal static int Schtasks(string arguments, out string output)
        {
            Process proc = new Process();
            proc.StartInfo.FileName = "schtasks.exe";
            proc.StartInfo.Arguments = arguments;
            proc.StartInfo.CreateNoWindow = true;
            proc.StartInfo.UseShellExecute = false;
            proc.StartInfo.RedirectStandardOutput = true;
            proc.Start();
            // Standard output is read to the end before WaitForExit so a full output buffer cannot
            // stall the child process.
            output = proc.StandardOutput.ReadToEnd();
            proc.WaitForExit();
            return proc.ExitCode;
        }
    }
}
