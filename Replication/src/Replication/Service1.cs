/*
 * Windows service that watches up to 32 configured source folders and feeds every changed path
 * into a queue. Two worker threads from RepThread consume that queue. OnStart loads the message
 * XML, checks the install folder and makes it the current directory. It then clears the saved
 * status, reads the configuration, wires one FileSystemWatcher per configured folder, logs the
 * folder-to-host mapping and starts the queue and rsync threads. Watcher handlers enqueue full
 * paths; create and delete events also record the path and enable timer1, which clears those
 * records later. OnStop clears the run flags, wakes a sleeping worker and waits a bounded time for
 * each thread.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.ServiceProcess;
using System.IO;
using System.Threading;
using System.Timers;
using RsyncModule;

namespace Replication
{
    ///<remarks>　
    /// 　同期対象のディレクトリを格納したフォルダでファイル等の書き換えがあった場合<br/>
    ///	Queue先入れ先出しバッファに格納し別スレッドで書き換えの間隔を監視し同期先に通知を行います
    ///</remarks>
    public class Service1 : ServiceBase
    {
        /// <value>RepThreadクラスのインスタンス</value>
        private RepThread Rep_Thre = new RepThread();
        /// <value>ListFileクラスのインスタンス</value> 
        private ListFile Rep_List = new ListFile();
        /// <value>ErrorStringクラスのインスタンス</value> 
        private RsyncModule.ErrorString EventStr = new RsyncModule.ErrorString();
        /// <value>ファイルシステムウォッチャクラスの配列</value> 
        private FileSystemWatcher[] fileSystemWatchers = new FileSystemWatcher[32];
        /// <value>起動から同期までの回数カウント</value> 
        public int count;
        /// <summary>
        /// Both threads are created in OnStart and joined in OnStop, so OnStop relies on OnStart
        /// having reached thread creation.
        /// </summary>
        private System.Threading.Thread thread_queue;
        private System.Threading.Thread thread_rsync;
        private System.ComponentModel.IContainer components; 
        /// <summary>
        /// Checks every 2200 ms while enabled; Flag_Set enables it and timer1_Elapsed disables it
        /// once the recorded paths are cleared.
        /// </summary>
        private System.Timers.Timer timer1;

        public Service1()
        {
            // コンポーネントの初期化
            InitializeComponent();
        }

        ///<summary>
        /// 起動時の処理<br/>
        ///　1.メッセージファイルの読み込み<br/>
        ///　2.共有フォルダを含むディレクトリの確認<br/>
        ///　3.同期情報の確認<br/>
        ///　4.スレッドの作成<br/>
        ///</summary>
        ///<param name="args">起動時のパラメーター<br/>
        protected override void OnStart(string[] args)
        {
            // The message file sits under the folder returned by DataList.ProgramFiles_Path.
            // Without it, messages cannot be loaded, so the service shows the LCD error and exits
            // with -1.
            string InitPath = DataList.ProgramFiles_Path() + "\\ExampleVendor\\WSUtil\\Backup_Replication\\err\\Replication.xml";
            // メッセージファイルの確認
            if (!File.Exists(InitPath))
            {
                EventStr.XML_Open_Error(InitPath);
                RsyncModule.LCD_Display.LCD_Error_display();
                Environment.Exit(-1);
            }

            // メッセージ構造体への格納
            if (!EventStr.XML_Reader(InitPath))
            {
                RsyncModule.LCD_Display.LCD_Error_display();
                Environment.Exit(-1);
            }
            // Hands the loaded messages to RepThread before its threads start, so they report with
            // the same text.
            Rep_Thre.EventStr = EventStr;

            // The install folder must exist because it becomes the current directory, and Rsync
            // resolves its relative log file names ("Replication.log", "Replication_old.log")
            // against it.
            if (!Directory.Exists(DataList.ProgramFiles_Path() + "\\ExampleVendor\\WSUtil\\Backup_Replication"))
            {
                EventUtil.Error(this.EventStr.Error_Source_Names, this.EventStr.EventID_3000[4] + DataList.ProgramFiles_Path() + "\\ExampleVendor\\WSUtil\\Backup_Replication", 3004);
                RsyncModule.LCD_Display.LCD_Error_display();
                Environment.Exit(-1);
            }

            // ディレクトリ移動
            Directory.SetCurrentDirectory(DataList.ProgramFiles_Path() + "\\ExampleVendor\\WSUtil\\Backup_Replication");

            // 同期設定状態の初期化
            if (!Rep_List.Replication_Status_Clear())
            {
                // A failure to reset the stored replication status is fatal at startup, with event
                // 3008.
                EventUtil.Error(EventStr.Error_Source_Names, EventStr.EventID_3000[8], 3008);
                RsyncModule.LCD_Display.LCD_Error_display();
                Environment.Exit(-1);
            }

            // 構成ファイルの読み込み
            if (Rep_List.Replication_List_Read(ref Rep_Thre.Thre_Data, this.EventStr))
            {
                // Collects one line per watched folder and is written to the event log as ID
                // 10000.
                string Message = "Replication Service Started\r\n";

                //Rsync.exeの設定/////////////////////
                RsyncModule.RsyncSetting.RsyncSetting_Initialize(EventStr);

                // 共有フォルダを含むディレクトリの確認
                uint check = 0;
                // Slots are 0 to 31, matching the watcher array. A null My_Folder_Path marks an
                // unused slot, and a configured folder that does not exist is logged as 3001 and
                // skipped.
                for (int i = 0; i < 32; i++)
                {
                    if (Rep_Thre.Thre_Data.Replication_List[i].My_Folder_Path != null)
                    {
                        if (!Directory.Exists(Rep_Thre.Thre_Data.Replication_List[i].My_Folder_Path))
                        {
                            string str = "[" + Rep_Thre.Thre_Data.Replication_List[i].My_Folder_Path + "]";
                            EventUtil.Error(EventStr.Source_Names, EventStr.EventID_3000[1] + str, 3001);
                            continue;
                        }

                        try
                        {
                            // FileSystemWatchの初期設定
                            fileSystemWatchers[i].EnableRaisingEvents = false;
                            // Events stay off while the path, options and handlers are set, and
                            // are enabled only after all handlers are attached.
                            fileSystemWatchers[i].Path = Rep_Thre.Thre_Data.Replication_List[i].My_Folder_Path;
                            fileSystemWatchers[i].IncludeSubdirectories = true;
                            // 65536 bytes is larger than the 8192-byte default, so more changes
                            // can pile up before the watcher overflows and raises its Error event.
                            fileSystemWatchers[i].InternalBufferSize = 65536;
                            fileSystemWatchers[i].Error += new System.IO.ErrorEventHandler(filesystemwatcher_error);
                            fileSystemWatchers[i].Changed += new FileSystemEventHandler(this.filesystemwatcher_changed);
                            fileSystemWatchers[i].Created += new FileSystemEventHandler(this.filesystemwatcher_create);
                            fileSystemWatchers[i].Deleted += new FileSystemEventHandler(this.filesystemwatcher_delete);
                            fileSystemWatchers[i].Renamed += new RenamedEventHandler(this.filesystemwatcher_rename);
                            fileSystemWatchers[i].EnableRaisingEvents = true;
                        }
                        catch
                        {
                            // Any watcher setup failure is fatal: the slot is stored as TaskError
                            // under a three-digit name (slot 4 gives "004") before the process
                            // exits.
                            EventUtil.Error(EventStr.Error_Source_Names, EventStr.EventID_3000[3], 3003);
                            if (!Rep_List.Replication_Status_Add(i.ToString("000"), ListFile.ReplicationStatus.TaskError))
                            {
                                EventUtil.Error(EventStr.Error_Source_Names, EventStr.EventID_3000[9], 3009);
                            }
                            RsyncModule.LCD_Display.LCD_Error_display();
                            Environment.Exit(-1);
                        }
                        // Shown numbers are one-based with two digits, so slot 0 appears as
                        // "No.01".
                        Message += "No." + (i + 1).ToString("00") + "[Original]" + Rep_Thre.Thre_Data.Replication_List[i].My_Folder_Path;
                        Message += " -> [Destination]" + Rep_Thre.Thre_Data.Replication_List[i].Send_Host_Name + "\r\n";
                    }
                }

                // イベントログへの書き込み
                System.Diagnostics.EventLog.WriteEntry(EventStr.Source_Names, Message, EventLogEntryType.Information, 10000);

                //エラー停止から再度起動時イベントログ　
                if (!Rep_List.Replication_Log_check(ref check, EventStr))
                {
                    // check is a bit mask filled by Replication_Log_check, where bit i marks slot
                    // i. The loop tests the low bit and shifts right each pass, so check = 5
                    // (binary 101) lists slots 0 and 2.
                    string Del_Message = null;
                    for (int i = 0; i < 32; i++)
                    {
                        if ((check & 1) == 1)
                        {
                            Del_Message += "\r\n[" + Rep_Thre.Thre_Data.Replication_List[i].My_Folder_Path + "] -> [" + Rep_Thre.Thre_Data.Replication_List[i].Send_Host_Name + "]";
                        }
                        check >>= 1;
                    }
                    // Del_Message stays null when no bit was set, and then no 1009 warning is
                    // written.
                    if (Del_Message != null)
                    {
                        System.Diagnostics.EventLog.WriteEntry(EventStr.Source_Names, EventStr.EventID_1000[9] + Del_Message, EventLogEntryType.Warning, 1009);
                    }
                }

            }
            else
            {
                // A failed configuration read is logged and stored as SystemError, but startup
                // continues to the timer and threads unless storing the status also fails.
                EventUtil.Error(EventStr.Error_Source_Names, EventStr.EventID_1000[7], 1007);
                RsyncModule.LCD_Display.LCD_Error_display();
                if (!Rep_List.Replication_Status_Add("Error", ListFile.ReplicationStatus.SystemError))
                {
                    EventUtil.Error(EventStr.Error_Source_Names, EventStr.EventID_3000[9], 3009);
                    Environment.Exit(-1);
                }
            }

            // タイマーのタイムリミットを設定
            timer1.Interval = 2200;		// ミリ秒
            // Start sets Enabled to true, and the next line turns it off again, so the timer stays
            // idle until Flag_Set enables it.
            timer1.Start();
            timer1.Enabled = false;

            // スレッドの作成
            this.thread_queue = new Thread(new ThreadStart(this.Rep_Thre.QueueBuffer_Control));
            // Each thread runs a RepThread loop; the service only starts and stops them.
            this.thread_rsync = new Thread(new ThreadStart(this.Rep_Thre.Rsync_Control));

            // The run flags are set before the threads start so their loops see them as true from
            // the first iteration; OnStop clears the same three flags.
            Rep_Thre.thread_flag = true;
            Rep_Thre.Rsync_obj.Rsync_flag = true;
            Rep_Thre.Rsync_Com.Sonar_flag = true;

            // Baseline for timer1_Elapsed, which clears the recorded paths only after more than a
            // second has passed since this time.
            Rep_Thre.Del_Make_Time = DateTime.Now;

            // スレッドの開始
            this.thread_queue.Start();
            this.thread_rsync.Start();
        }

        ///<summary>
        ///　共有フォルダ内でリネームのイベントが発生した際<br/>
        /// FileSystemEventArgsのフルパス情報をQueueに格納を行います<br/>
        ///　DirectoryRenamed、FilenameRenamedの判断は後続処理のスレッドで行います<br/>
        ///</summary>
        
        private void filesystemwatcher_rename(object sender, RenamedEventArgs e)
        {
            // Only the new full path is queued; the old name from the rename is not passed on.
            try
            {
                // リネームのイベントが発生した際はパス情報をバッファに格納する
                Rep_Thre.Path_Queue.Enqueue(e.FullPath.ToString());
            }
            catch (Exception err)
            {
                EventUtil.Error(EventStr.Error_Source_Names, EventStr.EventID_5000[3] + "\r\n[Rename event]" + err.Message, 5003);
            }
        }

        ///<summary>
        ///　共有フォルダ内でディレクトリの削除のイベントが発生した際<br/>
        ///フルパス情報をQueueに格納し、ディレクトリ削除の監視のスレッドに判断して処理を行う<br/>
        ///</summary>
        
        private void filesystemwatcher_delete(object sender, FileSystemEventArgs e)
        {
            try
            {
                // The path is recorded and the timer enabled before the path is queued, for both
                // deletes and creates.
                Flag_Set(e.FullPath.ToString());
                // ディレクトリ削除のイベントが発生した際はパス情報をバッファに格納する
                Rep_Thre.Path_Queue.Enqueue(e.FullPath.ToString());
            }
            catch (Exception err)
            {
                EventUtil.Error(EventStr.Error_Source_Names, EventStr.EventID_5000[3] + "\r\n[Delete event]" + err.Message, 5003);
            }
        }

        ///<summary>
        ///　共有フォルダ内でディレクトリの作成のイベントが発生した際<br/>
        ///フルパス情報をQueueに格納し、ディレクトリ削除の監視のスレッドに判断して処理を行う<br/
        ///</summary>
        
        private void filesystemwatcher_create(object sender, FileSystemEventArgs e)
        {
            try
            {
                // Creates follow the same order as deletes: record and start the timer first, then
                // queue.
                Flag_Set(e.FullPath.ToString());
                // ディレクトリ作成のイベントが発生した際はパス情報をバッファに格納する
                Rep_Thre.Path_Queue.Enqueue(e.FullPath.ToString());

            }
            catch (Exception err)
            {
                EventUtil.Error(EventStr.Error_Source_Names, EventStr.EventID_5000[3] + "\r\n[Create event]" + err.Message, 5003);
            }
        }

        ///<summary>
        ///　共有フォルダ内で変更のイベントが発生した際<br/>
        ///フルパス情報をQueueに格納し随時同期スレッドで処理を行う<br/
        ///</summary>
        
        private void filesystemwatcher_changed(object sender, FileSystemEventArgs e)
        {
            // Plain changes are only queued and do not touch the timer.
            try
            {
                // 変更のイベントが発生した際はパス情報をバッファに格納する
                Rep_Thre.Path_Queue.Enqueue(e.FullPath.ToString());
            }
            catch (Exception err)
            {
                EventUtil.Error(EventStr.Error_Source_Names, EventStr.EventID_5000[3] + "\r\n[Change event]" + err.Message, 5003);
            }
        }

        ///<summary>
        ///　共有フォルダ内でエラーのイベントが発生した際<br/>
        ///エラー内容をイベントログに出力を行う<br/>
        ///</summary>
        ///<param name="sender">FileSystemWatcher</param>
        ///<param name="e">共有フォルダのFileSystemEventArgs</param>
        
        private void filesystemwatcher_error(object sender, System.IO.ErrorEventArgs e)
        {
            // A watcher error, such as a buffer overflow, is treated as a system error. The two
            // RepThread flags are set and the status is stored as SystemError; the watcher itself
            // is not reconfigured here.
            string Except = "\r\n" + e.GetException().Message;
            Rep_Thre.err_flag = false;
            Rep_Thre.LCD_flag = true;

            EventUtil.Error(EventStr.Error_Source_Names, EventStr.EventID_3000[0] + Except, 3000);
            if (!Rep_List.Replication_Status_Add("Error", ListFile.ReplicationStatus.SystemError))
            {
                EventUtil.Error(EventStr.Error_Source_Names, EventStr.EventID_3000[9], 3009);
                RsyncModule.LCD_Display.LCD_Error_display();
                Environment.Exit(-1);
            }
        }

        ///<summary>
        ///　ディレクトリ削除のイベント（削除・新規作成）時に端末内に<br/>
        ///同じ名称も監視対象がない場合にフラグを立てRsyncを動かす<br/>
        ///ディレクトリ削除の監視開始を設定するタイマーのスタート
        ///</summary>
        ///<param name="path">フルパス情報</param>
        
        private void Flag_Set(string path)
        {
            // Every created or deleted path is collected, and the first one switches the timer on.
            Rep_Thre.Del_Make_Folder.Add(path);
            if (timer1.Enabled == false)
                timer1.Enabled = true;
        }

        ///<summary>
        ///　イベント待機用のタイマー<br/>
        ///　ディレクトリ削除監視の開始、終了を設定を行う<br/>
        ///</summary>
        
        private void timer1_Elapsed(object sender, ElapsedEventArgs e)
        {
            // Clears only once more than one second has passed since Del_Make_Time; otherwise the
            // timer stays on and checks again 2.2 s later. If Del_Make_Time still holds the start
            // time, the first tick minutes later clears at once.
            if ((System.DateTime.Now - Rep_Thre.Del_Make_Time).TotalSeconds > 1)
            {
                Rep_Thre.Top_Folder.Clear();
            
                Rep_Thre.Del_Make_Folder.Clear();
                
                Rep_Thre.Del_Make_flag = false;

                timer1.Enabled = false;
            }
        }

        ///<summary>
        ///　サービスの停止時の処理<br/>
        ///　1.スレッド　→　文字送りの停止、実行中の場合は終了するまで待機<br/>
        ///　2.スレッド　→　同期処理の終了、終了するまで待機<br/>
        ///</summary>
        
        protected override void OnStop()
        {
            // タイマー停止
            timer1.Stop();

            // スレッド停止
            Rep_Thre.thread_flag = false;
            // Clearing these flags asks both worker loops and any rsync run to finish.
            Rep_Thre.Rsync_obj.Rsync_flag = false;
            Rep_Thre.Rsync_Com.Sonar_flag = false;

            // スリープ終了
            try
            {
                // Wakes a worker that is waiting on sleeptimer so it can see the cleared flags;
                // the call runs under a lock on that object.
                if (Rep_Thre.sleeptimer != null)
                    lock (Rep_Thre.sleeptimer)
                        Rep_Thre.sleeptimer.timerBreak();
            }
            catch (System.Exception econt)
            {
                RsyncModule.EventUtil.Error(EventStr.Error_Source_Names, econt.Message, 5004);
            }

            // バックグラウンド停止(5秒)
            if (!thread_queue.Join(5000))
            {
                // The queue thread gets 5 seconds and the rsync thread 15 seconds to finish; a
                // thread still running is aborted after an error event (1019 or 1030).
                EventUtil.Error(EventStr.Error_Source_Names, EventStr.EventID_1000[19], 1019);
                this.thread_queue.Abort();
            }

            // バックグラウンド停止(15秒)
            if (!thread_rsync.Join(15000))
            {
                EventUtil.Error(EventStr.Error_Source_Names, EventStr.EventID_1000[30], 1030);
                this.thread_rsync.Abort();
            }

            // イベントログへの終了通知
            string Message = "Replication Service End";
            // Written after both threads have ended or been aborted.
            System.Diagnostics.EventLog.WriteEntry(EventStr.Source_Names, Message, EventLogEntryType.Information, 10001);
        }

        ///<summary>
        /// リソースをクリーンアップする<br/>
        ///</summary>
        ///<parm name="disposing">リソースがクリーンアップされる時true</parm>

        protected override void Dispose(bool disposing)
        {
            // Only the container is disposed here; the watchers and timer are not part of it.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        ///<summary>
        ///　FileSystemWatchクラスを配列で生成<br/>
        ///</summary>
        ///<remarks>　
        /// 　Designer のサポートに必要なメソッドです。
        /// コード エディタを使用して、このメソッドの内容を変更しないでください。
        ///</remarks>

        private void InitializeComponent()
        {
            for (int i = 0; i < 32; i++)
            {
                this.fileSystemWatchers[i] = new System.IO.FileSystemWatcher();
                ((System.ComponentModel.ISupportInitialize)(this.fileSystemWatchers[i])).BeginInit();
                this.fileSystemWatchers[i].EnableRaisingEvents = true;
                ((System.ComponentModel.ISupportInitialize)(this.fileSystemWatchers[i])).EndInit();
            }

            // 
            // timer1
            // 
            this.timer1 = new System.Timers.Timer();
            ((System.ComponentModel.ISupportInitialize)(this.timer1)).BeginInit();
            this.timer1.Enabled = true;
            this.timer1.Elapsed += new System.Timers.ElapsedEventHandler(this.timer1_Elapsed);
            // 
            // Service1
            // 
            this.ServiceName = "Service1";
            ((System.ComponentModel.ISupportInitialize)(this.timer1)).EndInit();

        }
    }
}
