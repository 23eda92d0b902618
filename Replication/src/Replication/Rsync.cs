/*
 * Runs the external rsync executable with a caller-built argument string, captures its standard
 * output and standard error, and records every run in Replication.log. Rsync_Execute writes a
 * start block through Start_Log_Creat and starts the process. It then polls every 500 ms until the
 * process exits, killing it if Rsync_flag is cleared. Two worker threads fill output_log and
 * error_log, which Rsync_Execute reads after joining them. End_Log_Creat then appends both
 * captures, and Error_Code_Check turns each line of error_log into event-log warnings or errors.
 * Start_Log_Creat rotates the log through Old_Log_Creat once it grows past 1 MiB.
 */
using System;
using System.IO;
using System.Text;
using System.Diagnostics;
using System.Threading;
using System.Configuration.Install;
using System.ServiceProcess;
using RsyncModule;

namespace Replication
{
    ///<remarks>　
    /// 　Rsync.exeを実行中に発生したエラーを確認し<br/>
    ///	エラー内容に応じたイベントログ出力を行います<br/>
    ///　 rsyncのログファイルを出力及び保存します<br/>
    ///</remarks>

    class Rsync
    {
        /// <value> 標準エラー出力ストリーム </value>
        public StreamReader error;
        /// <value>標準出力ストリーム</value>
        public StreamReader output;
        /// <value>rsyncのログ情報</value>
        public string output_log;
        /// <value>rsyncのエラー情報</value>
        public string error_log;
        /// <summary>
        /// Written into every start and end header in hexadecimal, so a value of 26 appears as
        /// "/W:1A"; within this class it is used for nothing else.
        /// </summary>
        public uint Wait_flag;
        /// <summary>
        /// Polled while rsync runs: false kills the process. False also suppresses the failure
        /// event in the catch, and makes Rsync_Execute return true without writing the end block or
        /// classifying errors.
        /// </summary>
        public bool Rsync_flag;
        /// <summary>
        /// Both defaults are replaced on each Rsync_Execute call by the caller's objects, which the
        /// reader threads and Error_Code_Check then use.
        /// </summary>
        public ErrorString EventStr = new ErrorString();
        public DataList Rsync_Data = new DataList();

        ///<summary>
        /// Rsync.exeを実行時に標準出力、標準エラー出力のストリームを読み込むスレッドを作成し<br/>
        /// 一定間隔でエラーコードの確認を行う<br/>
        ///</summary>
        ///<parm name="Command">rsyncコマンド列</parm>
        ///<parm name="retry">再実行回数</parm>
        ///<parm name="NowTask">実行タスクの番号</parm>
        ///<parm name="EventStr_O">イベントログメッセージ格納用構造体</parm>
        ///<parm name="Rsync_Data_O">構成ファイル格納用クラス</parm>
        ///<returns>正常時：trrue<br/>
        ///　　　　エラー：false<br/>
        ///</returns>
        public bool Rsync_Execute(string Command, int retry, int NowTask, ErrorString EventStr_O, DataList Rsync_Data_O)
        {
            // Kept in fields because the reader threads and Error_Code_Check read them;
            // Error_Code_Check indexes Replication_List with NowTask, so NowTask must be a valid
            // slot in this DataList.
            EventStr = EventStr_O;
            Rsync_Data = Rsync_Data_O;
            // Each run starts with empty captures, so a reader that is aborted or fails below leaves
            // them empty rather than holding an earlier run's text (or null).
            this.output_log = "";
            this.error_log = "";

            //	 ログファイル作成(開始情報)
            Start_Log_Creat(retry, NowTask);

            // The start block is already written, so a null command still produces a complete
            // start/end pair in the log, with the message as error text, before returning false
            // with event 1015.
            if (Command == null)
            {
                this.error_log = "Make Command failed";
                End_Log_Creat();
                EventUtil.Error(EventStr.Error_Source_Names, EventStr.EventID_1000[15], 1015);
                return false;
            }

            // The rsync path comes from the rsync setting (RsyncSetting.Rsync_Path); a missing file fails here with event 1014.
            if (!File.Exists(RsyncSetting.Rsync_Path))
            {
                this.error_log = "not find rsync";
                End_Log_Creat();
                EventUtil.Error(EventStr.Error_Source_Names, EventStr.EventID_1000[14], 1014);
                return false;
            }

            // Any exception while starting, polling, joining or closing ends the run with false
            // through the catch below, and no end block is written.
            try
            {
                // プロセス情報の作成
                System.Diagnostics.Process p = new System.Diagnostics.Process();

                // プロセスのスタートアップ情報の作成
                // プロセスの実行ファイルを指定する
                p.StartInfo.FileName = RsyncSetting.Rsync_Path;

                // プロセスの開始のためにウィンドウを作成しない
                p.StartInfo.CreateNoWindow = true;
                // シェルからプロセスを起動しない
                p.StartInfo.UseShellExecute = false;
                // 起動したプロセスの入力を読み取らない
                p.StartInfo.RedirectStandardInput = false;
                // 起動したプロセスの出力を読み取る
                p.StartInfo.RedirectStandardOutput = true;
                // 起動したプロセスの出力を読み取る
                p.StartInfo.RedirectStandardError = true;
                // 標準出力エンコーディングをUTF-8に指定
                p.StartInfo.StandardOutputEncoding = Encoding.UTF8;
                // Both pipes are decoded as UTF-8 here, while the log file is written in
                // shift_jis, so the text is re-encoded when it is saved.
                p.StartInfo.StandardErrorEncoding = Encoding.UTF8;
                // コマンドラインで実行するコマンドを指定する
                p.StartInfo.Arguments = Command;
                // プロセス（Rsync.exe）の実行開始
                p.Start();
                // 標準エラー出力のストリームを開く
                this.error = p.StandardError;
                // 標準出力のストリームを開く
                this.output = p.StandardOutput;

                // 標準出力ストリーム読み込み用オブジェクトの作成
                Thread outputMonitor = new Thread(this.Output_Stream_Read);
                // 標準エラー出力ストリーム読み込み用オブジェクトの作成
                Thread errorMonitor = new Thread(this.Error_Stream_Read);
                // 標準エラー出力のストリーム読み出しを開始
                errorMonitor.Start();
                // 標準出力のストリーム読み出しを開始
                outputMonitor.Start();

                // 使用しているプロセスが完了するまで待機
                while (!p.HasExited)
                {
                    // The 500 ms sleep bounds how fast a cleared Rsync_flag takes effect: rsync is
                    // killed at most about half a second after the flag changes.
                    System.Threading.Thread.Sleep(500);

                    // Kill is issued every cycle while the flag stays false, until HasExited
                    // reports the exit.
                    if (Rsync_flag == false)
                        p.Kill();

                    // Refresh discards the cached process state so the next HasExited test sees
                    // the current status.
                    p.Refresh();
                }
                // 標準エラー読み込みスレッドが終了するまで待機
                if (!errorMonitor.Join(200))
                    errorMonitor.Abort();

                // 標準出力の読み込みスレッドが終了するまで待機
                if (!outputMonitor.Join(200))
                    outputMonitor.Abort();

                // Releases the redirected pipes and the process handle of this run.
                this.error.Close();
                // Each reader thread gets 200 ms after the exit to finish before being aborted; an
                // aborted reader leaves its capture at the value it had, which is "" when
                // ReadToEnd had not returned.
                this.output.Close();
                // The exit code is never read; success or failure is judged only from the text
                // captured on standard error.
                p.Close();
            }
            catch
            {
                // 動作確認テストの場合は、メッセージ出力を行わない
                if (Rsync_flag == true)
                    EventUtil.Error(EventStr.Error_Source_Names, EventStr.EventID_1000[16], 1016);
                // The end block is skipped on this path. During a stop (Rsync_flag false) the
                // failure is returned silently without event 1016.
                return false;
            }

            // 動作確認テストの場合は、動作確認テストの結果を返す
            if (Rsync_flag == false)
                return true;

            // ログファイル作成(終了情報)
            End_Log_Creat();
            // Standard error with fewer than two characters counts as success. For example, a lone
            // newline becomes "\r\n" after the conversion in Error_Stream_Read, which has length 2
            // and is therefore classified.
            if (error_log.Length > 1)
                return Error_Code_Check(NowTask);

            // Reached when rsync wrote nothing, or a single character, to standard error.
            return true;
        }

        ///<summary>
        /// Rsync.exeの標準エラー出力のストリームを読み込む<br/> 
        ///</summary>
        private void Error_Stream_Read()
        {
            try
            {
                // ReadToEnd blocks until rsync closes the pipe. Reading each pipe on its own
                // thread keeps a full buffer on one pipe from stalling the process while the main
                // thread only polls.
                this.error_log = this.error.ReadToEnd();
                // LF becomes CRLF for the shift_jis log file; text that already had "\r\n" ends up
                // with "\r\r\n".
                this.error_log = this.error_log.Replace("\n", "\r\n");
            }
            catch
            {
                // On a read failure error_log keeps its previous value, normally the "" set at the
                // start of Rsync_Execute, and event 5001 is written.
                EventUtil.Error(this.EventStr.Error_Source_Names, this.EventStr.EventID_5000[1], 5001);
            }
        }

        ///<summary>
        /// Rsync.exeの標準出力のストリームを読み込む<br/>
        ///</summary>
        private void Output_Stream_Read()
        {
            try
            {
                // Same blocking read as for standard error, on its own thread.
                this.output_log = this.output.ReadToEnd();
                this.output_log = this.output_log.Replace("\n", "\r\n");
            }
            catch
            {
                // On failure output_log keeps its previous value and event 5000 is written.
                EventUtil.Error(EventStr.Error_Source_Names, EventStr.EventID_5000[0], 5000);
            }
        }

        ///<summary>
        /// Rsync.exeの標準エラー出力のストリームを確認しエラーコードに応じた処理を行う
        /// 致命的なエラーの場合は　falseを返し　それ以外はtrueを返す<br/>
        ///</summary>
        ///<param name="NowTask">実行されたタスクの番号</param>
        ///<returns>正常時：true<br/>
        ///　　　　致命的なエラー時：false<br/>
        ///</returns>
        private bool Error_Code_Check(int NowTask)
        {
            // Ret only ever moves from true to false, so one fatal line anywhere in the text makes
            // the whole run fail. Warning lines never change it.
            bool Ret = true;
            string str;
            // Scans the stderr text captured for this run, which End_Log_Creat has already written
            // to the log file.
            StringReader error_s = new StringReader(error_log);

            while (true)
            {
                // 標準エラー出力のストリームから1行分読み込み確認を行う
                try
                {
                    // The first pattern that matches a line decides its event, so order matters: a
                    // line containing two patterns is reported only under the earlier one.
                    str = error_s.ReadLine();
                }
                catch
                {
                    // A read failure stops the scan and returns whatever Ret holds so far.
                    EventUtil.Error(this.EventStr.Error_Source_Names, this.EventStr.EventID_5000[2], 5002);
                    break;
                }
                // A null line means the end of the captured text.
                if (str == null)
                    break;

                // 失敗したファイルがあるかどうかの確認
                if (str.IndexOf("rsync error: some files/attrs were not transferred") >= 0)
                {
                    // Partially failed transfers are warnings with ID 1002, written under
                    // Source_Names rather than Error_Source_Names. Each message adds the task's
                    // source folder, destination host and the raw line.
                    EventLog.WriteEntry(this.EventStr.Source_Names, this.EventStr.EventID_1000[2] + "\r\nSource:" + Rsync_Data.Replication_List[NowTask].My_Folder_Path + "\r\nDestination:" + Rsync_Data.Replication_List[NowTask].Send_Host_Name + "\r\n" + str, EventLogEntryType.Warning, 1002);
                }

                else if (str.IndexOf("rsync: send_files failed to open") >= 0)
                {
                    // A file rsync could not open gets the same warning 1002 as a partial
                    // transfer.
                    EventLog.WriteEntry(this.EventStr.Source_Names, this.EventStr.EventID_1000[2] + "\r\nSource:" + Rsync_Data.Replication_List[NowTask].My_Folder_Path + "\r\nDestination:" + Rsync_Data.Replication_List[NowTask].Send_Host_Name + "\r\n" + str, EventLogEntryType.Warning, 1002);
                }

                // ファイル、ディレクトリが転送前に消去された際のメッセージ　
                else if (str.IndexOf("rsync warning: some files vanished before they could be transferred") >= 0)
                {
                    // Files or directories that vanished before transfer give warning 1001 and
                    // keep the run successful. For example, stderr holding only a "file has
                    // vanished" line and the matching summary line yields two 1001 warnings and
                    // returns true.
                    EventLog.WriteEntry(this.EventStr.Source_Names, this.EventStr.EventID_1000[1] + "\r\nSource:" + Rsync_Data.Replication_List[NowTask].My_Folder_Path + "\r\nDestination:" + Rsync_Data.Replication_List[NowTask].Send_Host_Name + "\r\n" + str, EventLogEntryType.Warning, 1001);
                }

                else if (str.IndexOf("file has vanished") >= 0)
                {
                    // Single-file vanish message, reported like the summary line above.
                    EventLog.WriteEntry(this.EventStr.Source_Names, this.EventStr.EventID_1000[1] + "\r\nSource:" + Rsync_Data.Replication_List[NowTask].My_Folder_Path + "\r\nDestination:" + Rsync_Data.Replication_List[NowTask].Send_Host_Name + "\r\n" + str, EventLogEntryType.Warning, 1001);
                }

                else if (str.IndexOf("directory has vanished") >= 0)
                {
                    // Single-directory vanish message, reported like the summary line above.
                    EventLog.WriteEntry(this.EventStr.Source_Names, this.EventStr.EventID_1000[1] + "\r\nSource:" + Rsync_Data.Replication_List[NowTask].My_Folder_Path + "\r\nDestination:" + Rsync_Data.Replication_List[NowTask].Send_Host_Name + "\r\n" + str, EventLogEntryType.Warning, 1001);
                }

                // プロトコルエラー判断
                else if (str.IndexOf("rsync error: error in rsync protocol data stream") >= 0)
                {
                    // A broken protocol stream is fatal: error 1017 and false.
                    EventUtil.Error(EventStr.Error_Source_Names, EventStr.EventID_1000[17] + "\r\nSource:" + Rsync_Data.Replication_List[NowTask].My_Folder_Path + "\r\nDestination:" + Rsync_Data.Replication_List[NowTask].Send_Host_Name + "\r\n" + str, 1017);
                    Ret = false;
                }

                // プロトコルエラー（メッセージを送りすぎ）
                else if (str.IndexOf("rsync: writefd_unbuffered failed to write") >= 0)
                {
                    // A failed unbuffered write is reported as the same protocol error 1017.
                    EventUtil.Error(EventStr.Error_Source_Names, EventStr.EventID_1000[17] + "\r\nSource:" + Rsync_Data.Replication_List[NowTask].My_Folder_Path + "\r\nDestination:" + Rsync_Data.Replication_List[NowTask].Send_Host_Name + "\r\n" + str, 1017);
                    Ret = false;
                }

                // プロトコルエラー（リモート応答なし）
                else if (str.IndexOf("rsync: read error: Connection reset by peer") >= 0)
                {
                    // A connection reset by the remote side is also protocol error 1017.
                    EventUtil.Error(EventStr.Error_Source_Names, EventStr.EventID_1000[17] + "\r\nSource:" + Rsync_Data.Replication_List[NowTask].My_Folder_Path + "\r\nDestination:" + Rsync_Data.Replication_List[NowTask].Send_Host_Name + "\r\n" + str, 1017);
                    Ret = false;
                }

                else if (str.IndexOf("rsync error: timeout in data send/receive") >= 0)
                {
                    // A data send/receive timeout is fatal with ID 1004.
                    EventUtil.Error(EventStr.Error_Source_Names, EventStr.EventID_1000[4] + "\r\nSource:" + Rsync_Data.Replication_List[NowTask].My_Folder_Path + "\r\nDestination:" + Rsync_Data.Replication_List[NowTask].Send_Host_Name + "\r\n" + str, 1004);
                    Ret = false;
                }

                // 受信側でのタイムアウトの判断
                else if (str.IndexOf("[sender] io timeout after") >= 0)
                {
                    // An I/O timeout reported by the sender side shares timeout ID 1004.
                    EventUtil.Error(EventStr.Error_Source_Names, EventStr.EventID_1000[4] + "\r\nSource:" + Rsync_Data.Replication_List[NowTask].My_Folder_Path + "\r\nDestination:" + Rsync_Data.Replication_List[NowTask].Send_Host_Name + "\r\n" + str, 1004);
                    Ret = false;
                }

                else if (str.IndexOf("@ERROR: auth failed on module") >= 0)
                {
                    // Authentication failure on the rsync module is fatal with ID 1005.
                    EventUtil.Error(EventStr.Error_Source_Names, EventStr.EventID_1000[5] + "\r\nSource:" + Rsync_Data.Replication_List[NowTask].My_Folder_Path + "\r\nDestination:" + Rsync_Data.Replication_List[NowTask].Send_Host_Name + "\r\n" + str, 1005);
                    Ret = false;
                }

                // バックアップ先に共有フォルダーが見つからなかった場合の判断
                else if (str.IndexOf("@ERROR: chdir failed") >= 0)
                {
                    // A failed chdir on the destination, which the comment above links to a
                    // missing shared folder, is fatal with ID 1020.
                    EventUtil.Error(EventStr.Error_Source_Names, EventStr.EventID_1000[20] + "\r\nSource:" + Rsync_Data.Replication_List[NowTask].My_Folder_Path + "\r\nDestination:" + Rsync_Data.Replication_List[NowTask].Send_Host_Name + "\r\n" + str, 1020);
                    Ret = false;
                }

                else
                {
                    // Any line matching none of the patterns above, including an empty line, is
                    // treated as fatal with ID 1003.
                    EventUtil.Error(EventStr.Error_Source_Names, EventStr.EventID_1000[3] + "\r\nSource:" + Rsync_Data.Replication_List[NowTask].My_Folder_Path + "\r\nDestination:" + Rsync_Data.Replication_List[NowTask].Send_Host_Name + "\r\n" + str, 1003);
                    Ret = false;
                }
            }
            // True only when every line matched one of the warning patterns.
            return Ret;
        }

        ///<summary>
        /// rsyncのログファイルを開始情報を記載し開く <br/>
        /// 存在しなかった場合は 自動生成を行う
        /// ファイルが1MB以上の場合は古いログを削除し新規作成を行う<br/>
        ///</summary>
        ///<param name="retry">再実行回数</param>
        ///<param name="NowTask">実行されたタスクの番号</param>
        private void Start_Log_Creat(int retry, int NowTask)
        {
            // Stays true unless the size check below rotates the file, in which case the writer
            // truncates instead of appending.
            bool append = true;
            StreamWriter FileO;

            // ファイルが存在しない場合は、自動生成する
            if (!File.Exists("Replication.log"))
            {
                // Creates an empty file so the size check below can read its length. This runs
                // before the try, so an exception here propagates out of Rsync_Execute.
                FileStream fs = File.Create("Replication.log");
                fs.Close();
            }

            // Failures in the header writing below are reported as event 1018 instead of
            // propagating.
            try
            {
                // Converts the zero-based slot to the one-based number shown in the log, so slot 0
                // is logged as "TaskNo:1".
                NowTask = NowTask + 1;
                //リトライログと通常ログの判断
                if (retry > 0)
                {
                    // Retry runs always append under a "[Retry]" header and skip the size check,
                    // so rotation happens only at the start of a non-retry run.
                    FileO = new StreamWriter("Replication.log", true, Encoding.GetEncoding("shift_jis"));
                    FileO.Write("[Retry]");
                    FileO.Write("/W:" + Wait_flag.ToString("X"));
                    FileO.Write("\r\n");
                    FileO.Write("TaskNo:" + NowTask.ToString());
                    FileO.Write("\r\n");
                }
                else
                {
                    //ログ容量確認
                    FileInfo inf = new FileInfo("Replication.log");
                    long size = inf.Length;

                    // 1048576 bytes is 1 MiB; the test is strictly greater, so a file of exactly
                    // 1048576 bytes is still appended to.
                    if (size > 1048576)
                    {

                        //1MB以上の場合は、古いログを削除し新規作成
                        Old_Log_Creat("Replication.log");
                        // The current contents were just copied to Replication_old.log, so the
                        // writer below starts Replication.log over.
                        append = false;
                    }

                    FileO = new StreamWriter("Replication.log", append, Encoding.GetEncoding("shift_jis"));
                    FileO.Write("[Start]");
                    FileO.Write("/W:" + Wait_flag.ToString("X"));
                    FileO.Write("\r\n");
                    FileO.Write("TaskNo:" + NowTask.ToString());
                    FileO.Write("\r\n");
                }

                // The timestamp uses the current culture's default date and time format.
                FileO.Write(System.DateTime.Now.ToString());
                FileO.Write("\r\n");
                FileO.Close();
            }
            catch
            {
                // Reported with ID 1018, the same ID Old_Log_Creat uses for its own failure.
                EventUtil.Error(EventStr.Error_Source_Names, EventStr.EventID_1000[18], 1018);
            }
        }

        ///<summary>
        /// rsyncのログファイルを終了情報を追記し閉じる<br/>
        ///</summary>
        private void End_Log_Creat()
        {
            try
            {
                // Completes the block opened by Start_Log_Creat: the stdout capture, then the
                // stderr capture, then an "[End]" header carrying Wait_flag.
                StreamWriter FileO = new StreamWriter("Replication.log", true, Encoding.GetEncoding("shift_jis"));
                FileO.Write("rsync_log\r\n");
                FileO.Write(output_log);
                FileO.Write("\r\nerror_log\r\n");
                FileO.Write(error_log);
                FileO.Write("\r\n[End]");
                FileO.Write("/W:" + Wait_flag.ToString("X"));
                FileO.Write("\r\n");
                FileO.Close();
            }
            catch
            {
                // A failure to append the end block is reported as event 1029 and does not change
                // the run's result.
                EventUtil.Error(EventStr.Error_Source_Names, EventStr.EventID_1000[29], 1029);
            }
        }

        ///<summary>
        /// 新規作成時にログファイルのバックアップを作成を行う
        /// Replication.log → Replication_old.logにバックアップを行いる<br/>
        /// (注)バックアップファイルは、最新の１つしか保持できません
        ///</summary>
        ///<param name="log_file">ログファイルの名称</param>
        public void Old_Log_Creat(string log_file)
        {
            string src;
            StreamWriter FileO;
            StreamReader FileI;           

            // ファイルが存在しない場合は自動生成
            if (!File.Exists("Replication_old.log"))
            {
                // Ensures the backup file exists before it is overwritten below.
                FileStream fs = File.Create("Replication_old.log");
                fs.Close();
            }

            try
            {
                // Reads the whole log into memory and overwrites Replication_old.log with it, both
                // in shift_jis, so each rotation replaces the previous backup.
                FileI = new StreamReader(log_file, Encoding.GetEncoding("shift_jis"));
                src = FileI.ReadToEnd();
                FileI.Close();

                FileO = new StreamWriter("Replication_old.log", false, Encoding.GetEncoding("shift_jis"));
                FileO.Write(src);
                FileO.Close();
            }
            catch
            {
                // Reports with ID 1018 and appends the backup file name to the message.
                EventUtil.Error(EventStr.Error_Source_Names, EventStr.EventID_1000[32] + "\r\nReplication_old.log", 1018);
            }
        }
    }
}
