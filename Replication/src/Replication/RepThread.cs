/*
 * Runs the two worker loops of the replication service over shared state. QueueBuffer_Control
 * turns queued changed paths into bits in Rsync_obj.Wait_flag, and Rsync_Control clears each set
 * bit and runs that pair through Rsync_Retry. Both loops run only while thread_flag is true, and
 * Rsync_Retry returns early once it is cleared. Changes to Wait_flag are locked on Rsync_obj, but
 * the other flags are plain fields read by both threads. This class sets Del_Make_flag,
 * Del_Make_Time and Top_Folder but never clears them.
 */
using System;
using System.Collections;
using System.IO;
using System.Threading;
using Replication;

namespace RsyncModule
{
    ///<remarks>
    /// Replication サービスの 2 つのスレッド<br/>
    ///　QueueBuffer_Control：Path_Queue の変更パスを同期の組に振り分け、待ちフラグ（Rsync_obj.Wait_flag のビット）を立てる<br/>
    ///　Rsync_Control：待ちフラグの立った組ごとに rsync を実行し、リトライしても失敗した組を状態ファイルとパネルに通知する<br/>
    ///</remarks>
    class RepThread
    {
        /// <value>同期の組</value>
        public DataList Thre_Data = new DataList();
        /// <value>変更のあったフルパス（FileSystemWatcher のイベントから）</value>
        public Queue Path_Queue = Queue.Synchronized(new Queue());
        /// <value>作成・削除のイベントのあったフルパス（タイマーで消去）</value>
        public ArrayList Del_Make_Folder = ArrayList.Synchronized(new ArrayList());
        /// <value>作成・削除が続いている同期元フォルダ（タイマーで消去）</value>
        public ArrayList Top_Folder = ArrayList.Synchronized(new ArrayList());
        /// <value>最後の作成・削除を処理した時刻</value>
        public DateTime Del_Make_Time;
        /// <value>作成・削除が続いている間 true</value>
        public bool Del_Make_flag;
        /// <value>スレッド稼働フラグ</value>
        public bool thread_flag;
        /// <value>エラーがまだない間 true</value>
        public bool err_flag = true;
        /// <value>パネルにエラーを表示するとき true</value>
        public bool LCD_flag;
        /// <value>rsync の実行</value>
        public Rsync Rsync_obj = new Rsync();
        /// <value>rsync のコマンド作成</value>
        public ComCreate Rsync_Com = new ComCreate();
        /// <value>リトライ待機のタイマー（OnStop で解除）</value>
        public SleepTimer sleeptimer;
        /// <value>イベントログメッセージ格納用構造体（OnStart で読み込んだもの）</value>
        public ErrorString EventStr = new ErrorString();
        private ListFile Rep_List = new ListFile();

        ///<summary>
        /// Path_Queue からパスを取り出し、そのパスを含む同期元フォルダの組の待ちフラグを立てます<br/>
        /// 作成・削除のパスの場合は Del_Make_flag を立て、その同期元フォルダを Top_Folder に加えます
        ///</summary>
        public void QueueBuffer_Control()
        {
            while (thread_flag)
            {
                if (Path_Queue.Count == 0)
                {
                    Thread.Sleep(100);
                    continue;
                }
                // A separator is appended so the prefix test matches whole folder names only. With
                // source "D:\share", "D:\share2\x\" does not match, while "D:\share" itself
                // matches as "D:\share\". The loop does not break, so a path under several source
                // folders flags all of their pairs.
                string path = (string)Path_Queue.Dequeue() + Path.DirectorySeparatorChar;
                for (int i = 0; i < 32; i++)
                {
                    string top = Thre_Data.Replication_List[i].My_Folder_Path;
                    if (top == null || !path.StartsWith(top.TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar))
                        continue;

                    // Entries in Del_Make_Folder carry no trailing separator, so the appended one
                    // is trimmed before the lookup.
                    if (Del_Make_Folder.Contains(path.TrimEnd(Path.DirectorySeparatorChar)))
                    {
                        Del_Make_Time = DateTime.Now;
                        Del_Make_flag = true;
                        if (!Top_Folder.Contains(top))
                            Top_Folder.Add(top);
                    }
                    // Rsync_Control clears bits under the same lock, so neither thread's
                    // read-modify-write can lose the other's bit.
                    lock (Rsync_obj)
                        Rsync_obj.Wait_flag |= 1u << i;
                }
            }
        }

        ///<summary>
        /// 待ちフラグの立った組の rsync を 1 秒ごとに実行します。作成・削除が続いている組は落ち着くまで待ちます
        ///</summary>
        public void Rsync_Control()
        {
            while (thread_flag)
            {
                // Set by the first failure further down, and shown here on the next pass, one
                // second later.
                if (LCD_flag)
                {
                    LCD_flag = false;
                    LCD_Display.LCD_Error_display();
                }

                // thread_flag is checked for each pair, so a stop request is noticed between
                // pairs.
                for (int i = 0; i < 32 && thread_flag; i++)
                {
                    if ((Rsync_obj.Wait_flag & (1u << i)) == 0)
                        continue;
                    // While Del_Make_flag is set, pairs whose source folder is in Top_Folder are
                    // skipped with their bit left set, so they run on a later pass once the flag
                    // is cleared.
                    if (Del_Make_flag && Top_Folder.Contains(Thre_Data.Replication_List[i].My_Folder_Path))
                        continue;

                    // 実行中の変更で再びフラグが立つよう、実行前に下ろす
                    lock (Rsync_obj)
                        Rsync_obj.Wait_flag &= ~(1u << i);

                    // Rsync_Retry reports a stop as success, and thread_flag is also tested here,
                    // so a stop is never recorded as an error. The status key is the pair number
                    // in three digits: pair 7 becomes "007".
                    if (!Rsync_Retry(i) && thread_flag)
                    {
                        EventUtil.Error(EventStr.Error_Source_Names, EventStr.EventID_1000[8] + "\r\nSource:" + Thre_Data.Replication_List[i].My_Folder_Path + "\r\nDestination:" + Thre_Data.Replication_List[i].Send_Host_Name, 1008);
                        if (!Rep_List.Replication_Status_Add(i.ToString("000"), ListFile.ReplicationStatus.TaskError))
                            EventUtil.Error(EventStr.Error_Source_Names, EventStr.EventID_3000[9], 3009);
                        // パネルへの表示は最初のエラーのときだけ
                        if (err_flag)
                        {
                            err_flag = false;
                            LCD_flag = true;
                        }
                    }
                }
                Thread.Sleep(1000);
            }
        }

        ///<summary>
        /// 組 i の rsync を、失敗したら RetryInterval 秒おきに MaxRetry 回まで再実行します
        ///</summary>
        ///<returns>成功・停止：true<br/>
        ///　　　　失敗：false<br/>
        ///</returns>
        private bool Rsync_Retry(int i)
        {
            // Makes MaxRetry + 1 attempts in all. With MaxRetry 3, attempts 0 to 3 run with three
            // waits of RetryInterval seconds between them, and the attempt number is passed to
            // Rsync_Execute.
            for (int retry = 0; retry <= RsyncSetting.MaxRetry; retry++)
            {
                if (retry > 0)
                {
                    SleepTimer timer = new SleepTimer();
                    timer.SetTimer(RsyncSetting.RetryInterval * 1000);
                    // The timer is exposed through sleeptimer during the wait so another thread
                    // can reach it. It is not started when a stop has already been requested, and
                    // it is cleared right after.
                    sleeptimer = timer;
                    if (thread_flag)
                        timer.StartTimer();
                    sleeptimer = null;
                    timer.ClearTimer();
                }
                if (!thread_flag)
                    return true;

                string command = Rsync_Com.Rsync_command(Thre_Data.Replication_List[i].My_Folder_Path, Thre_Data.Replication_List[i].Send_Host_Name, i, EventStr);
                // 作成できなかったときの文字列はコマンドなしとして渡す（Rsync_Execute がログとイベントに出力）
                if (command == "Not_Find_File" || command == "Not_Find_PutternFile" || command == "Not_Find_HostIP")
                    command = null;
                // Success ends the attempts at once; otherwise the loop waits and tries again
                // until the attempts run out.
                if (Rsync_obj.Rsync_Execute(command, retry, i, EventStr, Thre_Data))
                    return true;
            }
            return false;
        }
    }
}
