/*
 * Edits one backup task in a dialog and, on registration, writes it into the shared 32-slot backup
 * list along with its pattern, exclusion, batch and task files. The constructor builds the folder
 * grid columns, localizes every caption and places the two buttons. It then selects the run-once
 * and first operation-mode entries so that the change handlers fill the schedule panel. To edit a
 * stored task, a caller sets the name through s_TaskName and sets Task_Change_Flag, then calls
 * Load_TaskSet, which copies the stored BackupTask into the controls and records the name it was
 * loaded under. m_BtnOk_Click refills m_DataObj from the controls through VerifyCellData,
 * List_Save and Set_Data, asks for a password unless one is already held in a static field, and
 * saves; delete_task frees the slot under the loaded name.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using LanguageXML;
using RsyncModule;

namespace TeraSync
{
    /// <summary>
    /// バックアップ詳細設定ダイアログ
    /// </summary>
    public partial class DlgSettingBackupMode : Form
    {
        /// <summary>
        /// 日単位設定コントロール
        /// </summary>
        private BackupDailySchedule m_DailyScheduleObj;

        /// <summary>
        /// 1回のみ設定コントロール
        /// </summary>
        private BackupOneShotSchedule m_OneShotScheduleObj;

        /// <summary>
        /// 週単位設定コントロール
        /// </summary>
        private BackupWeeklySchedule m_WeeklyScheduleObj;

        /// <summary>
        /// 月単位設定コントロール
        /// </summary>
        private BuckupMonthlySchedule m_MonthlyScheduleObj;

        /// <summary>
        /// 言語情報
        /// </summary>
        private CLanguage cLanguage;
        /// <summary>
        /// Teracoreクラス
        /// </summary>
        private TeraSyncCore m_CoreObj;
        /// <summary>
        /// データクラス
        /// </summary>
        private BackupTask m_DataObj;
        /// <summary>
        /// データクラス
        /// </summary>
        private DataList m_ListObj;
        /// <summary>
        /// 登録済みのホスト情報
        /// </summary>
        private List<HostIpAddressPare> Host_Folder;
        /// <summary>
        /// Chooses the branch in m_BtnOk_Click: when true the slot is found by TaslName_old and the
        /// old task files are removed; when false the first free slot is taken. This class only
        /// reads it.
        /// </summary>
        public bool Task_Change_Flag = false;    //登録済みのタスク変更の場合の判定用
        /// <summary>
        /// Set after a successful registration or by delete_task, so the caller can tell that the
        /// list file was rewritten; the constructor clears it.
        /// </summary>
        public bool Task_Save_Flag = false;        //登録を行った場合の判定用
        /// <summary>
        /// Filled by Load_TaskSet from the name box before the stored task is read; delete_task and
        /// the edit branch of m_BtnOk_Click find the slot by it, so both rely on Load_TaskSet
        /// having run.
        /// </summary>
        public string TaslName_old = null;        //変更前のタスク名
        /// <summary>
        /// データ保存完了フラグ
        /// </summary>
        private bool End_Save_Flag = false;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="m_cLanguage"></param>
        public DlgSettingBackupMode(CLanguage m_cLanguage)
        {
            // Stored before anything else, since Ls_list_Load and every caption lookup below read
            // cLanguage.
            cLanguage = m_cLanguage;
            // 初期化
            InitializeComponent();
            // Layout stays suspended while captions, column headers and button bounds are
            // rewritten, and is resumed once before the numeric ranges and schedule controls are
            // set up.
            this.SuspendLayout();

            // DataGridViewの行ヘッダの幅
            m_GridTargetFolderList.RowHeadersWidthSizeMode = DataGridViewRowHeadersWidthSizeMode.DisableResizing;
            // A fixed header width leaves room for the row numbers drawn by
            // m_GridBackupFolderList_CellPainting, up to three digits at the 100-row limit.
            m_GridTargetFolderList.RowHeadersWidth = 30;

            // 編集ありのフォルダ選択
            TeraSyncGui.CustomCtrl.FolderEditingColumn folder_editing = new TeraSyncGui.CustomCtrl.FolderEditingColumn();
            // This becomes column 0, the source folder; VerifyCellData, List_Save and CellEnter
            // address it by index 0, so it must be added first.
            folder_editing.MinimumWidth = 100;
            folder_editing.HeaderText = "バックアップ元";
            m_GridTargetFolderList.Columns.Add(folder_editing);

            // ホスト名選択
            DataGridViewComboBoxColumn combo_column = new DataGridViewComboBoxColumn();
            // Host_Folder must be filled before the combo items are built from it; Load_TaskSet
            // later reuses the same list to check stored destinations.
            this.Host_Folder = new List<HostIpAddressPare>();
            combo_column.MinimumWidth = 100;
            combo_column.HeaderText = "バックアップ先";
            combo_column.ReadOnly = false;
            this.Ls_list_Load(ref this.Host_Folder);
            foreach (HostIpAddressPare folder_pare in this.Host_Folder)
            {
                // Each registered host folder string becomes one choice; a destination cell can
                // only hold values from this item list, which is why Load_TaskSet blanks
                // destinations it cannot find here.
                combo_column.Items.Add(folder_pare.m_StrHostFolder);
            }
            // Column 1 is the destination; CellEnter opens its drop-down with F4 and List_Save
            // reads it by index 1.
            m_GridTargetFolderList.Columns.Add(combo_column);

            // 言語を設定
            this.Text = cLanguage.GetLangText("Title_BackupTask");

            // Replaces the fixed Japanese headers set above with the localized text.
            m_GridTargetFolderList.Columns[0].HeaderText = cLanguage.GetLangText("Column_BackupTask_BackupSender");
            m_GridTargetFolderList.Columns[1].HeaderText = cLanguage.GetLangText("Column_BackupTask_BackupRecive");

            m_TBtnDeleteRecord.Text = cLanguage.GetLangText("Bottun_BackupTask_DeleteBackupList");
            m_TLblBackupListTitle.Text = cLanguage.GetLangText("Label_BackupTask_BackupList");

            m_LblTaskName.Text = cLanguage.GetLangText("Label_BackupTask_TaskName");

            this.label1.Text = cLanguage.GetLangText("Label_BackupTask_SchedulMode");
            // Items are replaced in place, so each keeps the index that the switch statements
            // compare against the JOBUNIT values.
            this.m_CboRunningUnitList.Items[0] = cLanguage.GetLangText("Drop_BackupTask_SchedulMode_Day");
            this.m_CboRunningUnitList.Items[1] = cLanguage.GetLangText("Drop_BackupTask_SchedulMode_Week");
            this.m_CboRunningUnitList.Items[2] = cLanguage.GetLangText("Drop_BackupTask_SchedulMode_Month");
            this.m_CboRunningUnitList.Items[3] = cLanguage.GetLangText("Drop_BackupTask_SchedulMode_Once");
            this.m_CboRunningUnitList.Items[4] = cLanguage.GetLangText("Drop_BackupTask_SchedulMode_Now");

            this.label2.Text = cLanguage.GetLangText("Label_BackupTask_StartTime");
            this.label3.Text = cLanguage.GetLangText("Label_BackupTask_Hour");
            this.label4.Text = cLanguage.GetLangText("Label_BackupTask_Minute");

            m_GrpSchedule.Text = cLanguage.GetLangText("Grp_BackupTask_Schedul");
            m_GrpOpMode.Text = cLanguage.GetLangText("Grp_BackupTask_Rsync");

            m_LblOpMode.Text = cLanguage.GetLangText("Label_BackupTask_RsyncMode");
            // Replaced in place as well; index 0 is the entry that
            // m_CobOpMode_SelectedIndexChanged treats as normal backup, and the index is what
            // Set_Data stores in RsyncMode.
            this.m_CobOpMode.Items[0] = cLanguage.GetLangText("Drop_BackupTask_NormalMode");
            this.m_CobOpMode.Items[1] = cLanguage.GetLangText("Drop_BackupTask_IncreMode");
            this.m_CobOpMode.Items[2] = cLanguage.GetLangText("Drop_BackupTask_DifferentMode");

            m_ChkDiscriminableFolder.Text = cLanguage.GetLangText("Label_BackupTask_HostFolder");
            m_ChkMakeLogFile.Text = cLanguage.GetLangText("Label_BackupTask_LogFile");
            m_ChkEncryptionTransfer.Text = cLanguage.GetLangText("Label_BackupTask_Sslsender");
            m_ChkCompressionTransfer.Text = cLanguage.GetLangText("Label_BackupTask_ZipSender");
            m_ChkForcedBackup.Text = cLanguage.GetLangText("Label_BackupTask_ErrorRetry");
            m_ChkOverwrite.Text = cLanguage.GetLangText("Label_BackupTask_OverWrite");

            // 統合キーを使用してボタンのレイアウトを決める
            int DialogSizeX = 913;
            int DialogSizeY = 579;

            short text_key = 0;
            int layout_top = 0;
            int layout_left = 0;
            int layout_top_pixel = 0;
            int layout_left_pixel = 0;

            // GetLangTextID returns -1 when the key is absent, and the button then keeps its
            // designer text and bounds.
            text_key = cLanguage.GetLangTextID("Bottun_BackupTask_SetTask");
            if (text_key != -1)
            {
                layout_top = cLanguage.GetLangRectTopByID(text_key);
                layout_left = cLanguage.GetLangRectLeftByID(text_key);

                // Integer scaling truncates: a stored top of 518 with Size.Height 600 gives
                // 600*518/579 = 536; when Size equals the reference size the stored values are
                // used unchanged.
                layout_top_pixel = (Size.Height * layout_top) / DialogSizeY;
                layout_left_pixel = (Size.Width * layout_left) / DialogSizeX;

                m_BtnOk.Text = cLanguage.GetLangTextByID(text_key);
                m_BtnOk.Top = layout_top_pixel;
                m_BtnOk.Left = layout_left_pixel;
                m_BtnOk.Width = cLanguage.GetLangRectWidthByID(text_key);
                m_BtnOk.Height = cLanguage.GetLangRectHeightByID(text_key);
            }

            // Same lookup and scaling as for the OK button, applied to the close button.
            text_key = cLanguage.GetLangTextID("Bottun_BackupTask_Close");
            if (text_key != -1)
            {
                layout_top = cLanguage.GetLangRectTopByID(text_key);
                layout_left = cLanguage.GetLangRectLeftByID(text_key);

                layout_top_pixel = (Size.Height * layout_top) / DialogSizeY;
                layout_left_pixel = (Size.Width * layout_left) / DialogSizeX;

                m_BtnCancel.Text = cLanguage.GetLangTextByID(text_key);
                m_BtnCancel.Top = layout_top_pixel;
                m_BtnCancel.Left = layout_left_pixel;
                m_BtnCancel.Width = cLanguage.GetLangRectWidthByID(text_key);
                m_BtnCancel.Height = cLanguage.GetLangRectHeightByID(text_key);
            }

            // レイアウト影響処理再開
            this.ResumeLayout(false);



            // 初期化
            this.m_NumStartHour.Minimum = 0;
            // Hours range 0 to 23. Load_TaskSet assigns the stored ExecuteHour to Value, and a
            // NumericUpDown throws on a value outside its range.
            this.m_NumStartHour.Maximum = 23;

            // 時と分設定
            this.m_NumStartMinute.Minimum = 0;
            // Minutes range 0 to 59, with the same effect on a stored ExecuteMinute.
            this.m_NumStartMinute.Maximum = 59;

            // 日単位設定コントロールを生成
            this.m_DailyScheduleObj = new BackupDailySchedule(cLanguage);

            // 1回のみ設定コントロールを生成
            this.m_OneShotScheduleObj = new BackupOneShotSchedule(cLanguage);

            // 週単位設定コントロールを生成
            this.m_WeeklyScheduleObj = new BackupWeeklySchedule(cLanguage);

            // 月単位設定コントロールを生成
            this.m_MonthlyScheduleObj = new BuckupMonthlySchedule(cLanguage);

            // Teracoreクラス
            m_CoreObj = new TeraSyncCore();

            // 登録リストを取得
            m_ListObj = new DataList(cLanguage);

            // Starts as an empty BackupTask; Load_TaskSet replaces it with the stored task and
            // Set_Data fills it from the controls before saving.
            m_DataObj = new BackupTask();

            // The core object is given the same language instance as the dialog.
            m_CoreObj.m_cLanguage = cLanguage;

            // The schedule controls created above must exist before the two SelectedIndex
            // assignments below. Those assignments raise the change handlers, which put a schedule
            // control into the panel and set the folder option's state.
            this.Task_Save_Flag = false;

            // 初期状態は「1回のみ」
            this.m_CboRunningUnitList.SelectedIndex = (int)BackupTask.JOBUNIT.RUN_ONCE;

            // 初期状態は「通常バックアップ」
            this.m_CobOpMode.SelectedIndex = (int)BackupTask.OPMODE.OP_NORMAL;

            this.m_BtnOk.Enabled = true;
        }

        /// <summary>
        /// IpAddressPareファイルのデータをLSテーブル情報を格納するリストに書き込む
        /// </summary>
        /// <param name="Host_Folder"></param>
        private void Ls_list_Load(ref List<HostIpAddressPare> Host_Folder)
        {
            // The LS entries serve only as input to dstlist_read and are discarded when the method
            // returns.
            List<IpAddressPare> ls_list = new List<IpAddressPare>();

            DataList list = new DataList(cLanguage);

            // The LS list is read first because dstlist_read takes it as an argument while filling
            // the caller's Host_Folder list in place.
            list.lslist_read(ref ls_list);
            list.dstlist_read(ref Host_Folder, ls_list, true);
        }

        /// <summary>
        /// 実行単位選択変更時の処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void m_CboRunningUnitList_SelectedIndexChanged(object sender, EventArgs e)
        {
            // SelectedIndex is -1 before any item is chosen; that value and any index outside
            // JOBUNIT reach the default branch, which empties the panel.
            int runningUnit = this.m_CboRunningUnitList.SelectedIndex;
            switch (runningUnit)
            {
                case (int)BackupTask.JOBUNIT.RUN_DAY:
                    // Controls.Clear removes without disposing, so the schedule control shown
                    // before keeps its entries for when the user switches back.
                    this.m_PnlDetailSetting.Controls.Clear();
                    this.m_PnlDetailSetting.Controls.Add(this.m_DailyScheduleObj);
                    this.m_DailyScheduleObj.Dock = System.Windows.Forms.DockStyle.Fill;
                    // The time inputs are enabled for every scheduled unit. They are disabled for
                    // run-now, where Set_Data takes the current hour and minute, and for unknown
                    // selections.
                    this.m_NumStartHour.Enabled = true;
                    this.m_NumStartMinute.Enabled = true;
                    break;
                case (int)BackupTask.JOBUNIT.RUN_WEEK:
                    this.m_PnlDetailSetting.Controls.Clear();
                    this.m_PnlDetailSetting.Controls.Add(this.m_WeeklyScheduleObj);
                    this.m_WeeklyScheduleObj.Dock = System.Windows.Forms.DockStyle.Fill;
                    this.m_NumStartHour.Enabled = true;
                    this.m_NumStartMinute.Enabled = true;
                    break;
                case (int)BackupTask.JOBUNIT.RUN_MONTH:
                    this.m_PnlDetailSetting.Controls.Clear();
                    this.m_PnlDetailSetting.Controls.Add(this.m_MonthlyScheduleObj);
                    this.m_MonthlyScheduleObj.Dock = System.Windows.Forms.DockStyle.Fill;
                    this.m_NumStartHour.Enabled = true;
                    this.m_NumStartMinute.Enabled = true;
                    break;
                case (int)BackupTask.JOBUNIT.RUN_ONCE:
                    this.m_PnlDetailSetting.Controls.Clear();
                    this.m_PnlDetailSetting.Controls.Add(this.m_OneShotScheduleObj);
                    this.m_OneShotScheduleObj.Dock = System.Windows.Forms.DockStyle.Fill;
                    this.m_NumStartHour.Enabled = true;
                    this.m_NumStartMinute.Enabled = true;
                    break;
                case (int)BackupTask.JOBUNIT.RUN_NOW:
                    this.m_PnlDetailSetting.Controls.Clear();
                    this.m_NumStartHour.Enabled = false;
                    this.m_NumStartMinute.Enabled = false;
                    break;
                default:
                    this.m_PnlDetailSetting.Controls.Clear();
                    this.m_NumStartHour.Enabled = false;
                    this.m_NumStartMinute.Enabled = false;
                    break;
            }
        }

        private void m_CobOpMode_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Index 0 is normal backup: the source-identifying folder option is forced off and
            // locked, so Set_Data stores Rsync_Fol false for that mode. Other modes only unlock
            // the box and keep its check state.
            if (this.m_CobOpMode.SelectedIndex == 0)
            {
                this.m_ChkDiscriminableFolder.Checked = false;
                this.m_ChkDiscriminableFolder.Enabled = false;
            }
            else
            {
                this.m_ChkDiscriminableFolder.Enabled = true;
            }
        }

        /// <summary>
        /// Needs the task name already set through s_TaskName, since that text is both the lookup
        /// key for TaskList_Read and the value kept as TaslName_old. delete_flag true suppresses
        /// the message about destinations that are no longer registered.
        /// </summary>
        public void Load_TaskSet(bool delete_flag)
        {
            // Captured before reading, so the edit branch of m_BtnOk_Click and delete_task can
            // still find the slot after the user renames the task.
            this.TaslName_old = TaskName.Text;

            //選択したタスクを変数に格納
            if (!m_CoreObj.TaskList_Read(ref this.m_DataObj, TaskName.Text))
            {
                // ロードに失敗した場合には戻す
                return;
            }

            // タスク名、実行単位、開始時刻を数値コントロールに表示する
            this.m_CboRunningUnitList.SelectedIndex = this.m_DataObj.TaskMode;
            // The SelectedIndex assignment above has already raised the running-unit handler, so
            // the matching schedule control is in the panel before its values are copied below.
            this.m_NumStartHour.Value = this.m_DataObj.ExecuteHour;
            this.m_NumStartMinute.Value = this.m_DataObj.ExecuteMinute;

            int WeekIdx, i;
            string join_str;
            string[] join_list_temp = new string[2];

            // 実行単位に入替を行う
            switch (this.m_DataObj.TaskMode)
            {
                case (int)BackupTask.JOBUNIT.RUN_DAY:
                    this.m_DailyScheduleObj.Day_interval = this.m_DataObj.Day_interval;
                    break;
                case (int)BackupTask.JOBUNIT.RUN_WEEK:
                    this.m_WeeklyScheduleObj.Week_interval = this.m_DataObj.Week_interval;
                    // Execute_Week holds one flag per weekday, indexed by WEEKXXX, and is copied
                    // one to one into the weekly control.
                    this.m_WeeklyScheduleObj.Week_Mon = this.m_DataObj.Execute_Week[(int)BackupTask.WEEKXXX.WEEK_MON];
                    this.m_WeeklyScheduleObj.Week_Tues = this.m_DataObj.Execute_Week[(int)BackupTask.WEEKXXX.WEEK_TUES];
                    this.m_WeeklyScheduleObj.Week_Wed = this.m_DataObj.Execute_Week[(int)BackupTask.WEEKXXX.WEEK_WED];
                    this.m_WeeklyScheduleObj.Week_Thurs = this.m_DataObj.Execute_Week[(int)BackupTask.WEEKXXX.WEEK_THURS];
                    this.m_WeeklyScheduleObj.Week_Fri = this.m_DataObj.Execute_Week[(int)BackupTask.WEEKXXX.WEEK_FRI];
                    this.m_WeeklyScheduleObj.Week_Sat = this.m_DataObj.Execute_Week[(int)BackupTask.WEEKXXX.WEEK_SAT];
                    this.m_WeeklyScheduleObj.Week_Sun = this.m_DataObj.Execute_Week[(int)BackupTask.WEEKXXX.WEEK_SUN];
                    break;
                case (int)BackupTask.JOBUNIT.RUN_MONTH:
                    // false means a day-of-month schedule; true means an nth-weekday schedule
                    // stored as Week_Index plus the Week_Rows bit mask.
                    this.m_MonthlyScheduleObj.Month_Exe_interval = this.m_DataObj.Month_Exe_interval;
                    if (!this.m_DataObj.Month_Exe_interval)
                    {
                        if (this.m_DataObj.Month_Exe_Days < 1)
                        {
                            // A stored day below 1 ends loading here, so the execution months,
                            // rsync options and folder grid keep their defaults.
                            return;
                        }
                        this.m_MonthlyScheduleObj.Exe_Day = this.m_DataObj.Month_Exe_Days;
                    }
                    else
                    {
                        WeekIdx = -1;
                        i = -1;

                        // 第何週か
                        WeekIdx = this.m_DataObj.Week_Index;

                        for (int j = 0; j < 7; j++)
                        {
                            // Tests bits 0 to 6 of Week_Rows. A later set bit overwrites i, so if
                            // several bits are set the highest wins; Week_Rows 0x04 leaves i = 2.
                            int shift_bit = this.m_DataObj.Week_Rows >> j;
                            if ((shift_bit & 0x01) == 1)
                            {
                                i = j;
                            }
                        }
                        // No set bit (i still -1) or a negative week index ends loading with the
                        // same untouched defaults. Week_Index is stored 1-based and is reduced by
                        // 1 for the control, so a stored 2 selects control index 1.
                        if (WeekIdx < 0 || i < 0)
                        {
                            return;
                        }

                        // 0から始める
                        this.m_MonthlyScheduleObj.Week_Index = WeekIdx - 1;
                        // Maps the bit position to the control's weekday row: bit 0 goes to row 6
                        // and bits 1 to 6 go to rows 0 to 5, so i = 2 becomes row 1. Set_Data
                        // reverses this through WEEK_MONTH_IDX and a left shift.
                        switch (i)
                        {
                            case 0:
                                i = 6;
                                break;
                            case 1:
                                i = 0;
                                break;
                            case 2:
                                i = 1;
                                break;
                            case 3:
                                i = 2;
                                break;
                            case 4:
                                i = 3;
                                break;
                            case 5:
                                i = 4;
                                break;
                            case 6: // 土曜日ならば5週となるために
                                i = 5;
                                break;
                            default:
                                break;
                        }
                        this.m_MonthlyScheduleObj.Week_Rows = i;
                    }
                    // Copied as the array of twelve month flags that Set_Data later folds back
                    // into Execute_Month_bit.
                    this.m_MonthlyScheduleObj.Execute_Month = this.m_DataObj.Execute_Month;
                    break;
                case (int)BackupTask.JOBUNIT.RUN_ONCE:
                    // Run-once restores the stored date; hour and minute were already restored
                    // above.
                    this.m_OneShotScheduleObj.Ones_Day = this.m_DataObj.Start_Day;
                    break;
                case (int)BackupTask.JOBUNIT.RUN_NOW:
                    break;
                default:
                    break;
            }

            // A negative mode ends loading before the options and the folder grid are filled.
            if (this.m_DataObj.RsyncMode < 0)
            {
                return;
            }

            this.m_CobOpMode.SelectedIndex = this.m_DataObj.RsyncMode;
            // Setting SelectedIndex first raises the mode handler, which enables or disables this
            // option before its stored value is applied.
            this.m_ChkDiscriminableFolder.Checked = this.m_DataObj.Rsync_Fol;
            this.m_ChkMakeLogFile.Checked = this.m_DataObj.Rsync_Log;
            this.m_ChkEncryptionTransfer.Checked = this.m_DataObj.Rsync_SSL;
            this.m_ChkCompressionTransfer.Checked = this.m_DataObj.Rsync_ZIP;
            this.m_ChkForcedBackup.Checked = this.m_DataObj.Rsync_Err;
            this.m_ChkOverwrite.Checked = this.m_DataObj.Rsync_Ins;

            // Stays null unless at least one destination is unmatched; the message below checks
            // this to decide whether to appear.
            join_str = null;

            if (this.m_DataObj.tasklist != null)
            {
                foreach (BackupFolderPare tasklist_pare in this.m_DataObj.tasklist)
                {
                    // One two-element array is reused for every row. Rows.Add copies its values
                    // into the new row's cells, so overwriting the array on the next pass leaves
                    // earlier rows as they are.
                    join_list_temp[0] = tasklist_pare.m_StrMyFolderPath;

                    //登録済みのホスト名が未登録の場合
                    foreach (HostIpAddressPare host_check in Host_Folder)
                    {
                        // The destination is kept only if it equals a registered host folder
                        // string; otherwise the cell is left empty, because the combo column
                        // offers only those strings.
                        if (host_check.m_StrHostFolder == tasklist_pare.m_StrSendHostName)
                        {
                            join_list_temp[1] = tasklist_pare.m_StrSendHostName;
                            break;
                        }
                        else
                        {
                            join_list_temp[1] = null;
                        }
                    }
                    this.m_GridTargetFolderList.Rows.Add(join_list_temp);

                    //　対象のホスト名がLSテーブルに登録されていたかをチェック
                    if (join_list_temp[1] == null)
                    {
                        // Each unmatched destination adds its host name followed by CRLF, so the
                        // message lists one name per line.
                        join_str += tasklist_pare.m_StrSendHostName + "\r\n";
                    }
                }

                // 100行設定されていた場合には、行挿入を無効にする
                if (m_GridTargetFolderList.Rows.Count >= 100)
                {
                    // Rows.Count includes the placeholder row while adding is allowed; once it
                    // reaches 100, adding is turned off, matching the limit the grid handlers keep
                    // during editing.
                    m_GridTargetFolderList.AllowUserToAddRows = false;
                }

                
                //メッセージダイアログの表示（未登録ホスト名枠数、およびすべての未登録ホスト名枠を表示）
                if (join_str != null && !delete_flag)
                {
                    // Shown once, after all rows are added, and lists every unmatched destination.
                    // Those rows stay in the grid with an empty destination cell, so OK fails
                    // validation until a destination is chosen again.
                    MessageBox.Show(cLanguage.GetLangText("Msg_Error_01") + "\r\n" + join_str, cLanguage.GetLangText("Msg_Title_Error"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                }

            }
        }

        #region PublicProperty
        /// <summary>
        /// Writes straight to the name box; Load_TaskSet reads that box, so the setter must run
        /// before it.
        /// </summary>
        public string s_TaskName
        {
            get
            {
                return TaskName.Text;
            }
            set
            {
                // メンバ変数に格納した時点で
                TaskName.Text = value;
            }            
        }
        /// <summary>
        /// Returns the displayed, localized text of the selected unit rather than its index.
        /// </summary>
        public string s_Schedul
        {
            get
            {
                return this.m_CboRunningUnitList.Text;
            }            
        }
        /// <summary>
        /// Reads m_DataObj, so it reflects the last Load_TaskSet or Set_Data rather than unsaved
        /// control values; formatted with the yyyy/MM/dd pattern.
        /// </summary>
        public string s_Date
        {
            get
            {
                return this.m_DataObj.Start_Day.ToString("yyyy/MM/dd");
            }            
        }
        /// <summary>
        /// Also read from m_DataObj and zero-padded: hour 7 and minute 5 give "07:05".
        /// </summary>
        public string s_Time
        {
            get
            {
                return this.m_DataObj.ExecuteHour.ToString("00") + ":" + this.m_DataObj.ExecuteMinute.ToString("00");
            }            
        }
        /// <summary>
        /// Localized text of the selected mode, as displayed.
        /// </summary>
        public string s_Mode
        {
            get
            {
                return this.m_CobOpMode.Text;
            }
        }
        #endregion

        /// <summary>
        /// OK＿Clickイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void m_BtnOk_Click(object sender, EventArgs e)
        {
            //パスワード認証フラグ
            var password_check = false;

            //異常なデータがないか確認
            if (!this.VerifyCellData())
            {
                // Shown when the grid has no data row, or when any row other than the placeholder
                // lacks a source or a destination.
                MessageBox.Show(this.cLanguage.GetLangText("Msg_Error_17"), this.cLanguage.GetLangText("Msg_Title_Error"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            //バックアップ対象フォルダリストを取得
            if (!this.List_Save())
            {
                // List_Save also fails when the core folder-pair list is null or when
                // RegisterBackupFolderListCheck rejects the collected list; the same message is
                // used for every case.
                MessageBox.Show(this.cLanguage.GetLangText("Msg_Error_17"), this.cLanguage.GetLangText("Msg_Title_Error"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            // Set_Data reports the reason for a failure through this code and resets it to
            // ERROR_NO_ERROR on entry.
            int error_case = 0;

            if (!this.Set_Data(ref error_case))
            {
                // Only four codes have their own message. ERROR_USER, ERROR_MODE,
                // ERROR_MONTH_DAY_EX, ERROR_COMBO_SELECT and the literal 1003 reach the default,
                // which appends the number.
                switch ((DlgError)error_case)
                {

                    case DlgError.ERROR_WEEK_SELECT:
                        MessageBox.Show(this.cLanguage.GetLangText("Msg_Error_23"), this.cLanguage.GetLangText("Msg_Title_Error"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                        break;
                    case DlgError.ERROR_MONTH_SELECT:
                        MessageBox.Show(this.cLanguage.GetLangText("Msg_Error_24"), this.cLanguage.GetLangText("Msg_Title_Error"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                        break;
                    case DlgError.ERROR_NAME_NULL:
                        MessageBox.Show(this.cLanguage.GetLangText("Msg_Error_27"), this.cLanguage.GetLangText("Msg_Title_Error"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                        break;
                    case DlgError.ERROR_NAME_TASK:
                        MessageBox.Show(this.cLanguage.GetLangText("Msg_Error_19"), this.cLanguage.GetLangText("Msg_Title_Error"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                        break;
                    default:
                        MessageBox.Show(this.cLanguage.GetLangText("Msg_Error_28") + "\r\n" + "ErrorCode:" + error_case, this.cLanguage.GetLangText("Msg_Title_Error"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                        break;
                }
                // どれか一つロードに失敗した場合には戻す
                return;
            }
            else
            {
                //パスワード認証済の場合->処理スキップ
                if (DlgMainSetting.Password_String == null)
                {
                    //未認証ならば
                    DlgInputPassword password = new DlgInputPassword(this.cLanguage);
                    // Modal. The password is cached in the static DlgMainSetting.Password_String,
                    // so later registrations skip the prompt. If authentication fails, the method
                    // ends after disposing the dialog and shows no message.
                    password.ShowDialog();
                    if (password.Authentication)
                    {
                        //パスワード認証
                        password_check = true;
                        // パスワードを保存
                        DlgMainSetting.Password_String = password.Password;
                    }
                    password.Dispose();
                }
                else
                {
                    //認証済み
                    password_check = true;
                }
            }
            
            //パスワード認証がOKならば、次の処理へ
            if (password_check)
            {
                // 登録リストファイルをリード
                DataList list_obj = new DataList(this.cLanguage);
                // The list file is read again on every registration, so the slot search sees
                // changes made since the dialog opened.
                list_obj.Backup_List_Read(false);

                // Set only when a slot receives the task; it stays false when no slot holds the
                // old name or when no slot is free.
                bool set_OK = false;

                // 登録済み情報の変更の場合
                if (this.Task_Change_Flag)
                {
                    // The list has 32 fixed slots. When editing, the slot is found by the name
                    // captured at load time, so a rename keeps the same slot. If that name is not
                    // found, set_OK stays false and the limit message is shown. A new name that
                    // another slot holds aborts with Msg_Error_16.
                    for (int i = 0; i < 32; i++)
                    {
                        if (list_obj.BackupTask_List[i].TaskName == this.TaslName_old)
                        {
                            // Copies the edited task over the slot holding the old name. The loop
                            // keeps going, so the remaining slots are still checked against the
                            // new name.
                            this.m_CoreObj.Set_BackupList(ref list_obj.BackupTask_List[i], this.m_DataObj);
                            set_OK = true;
                        }
                        else if (list_obj.BackupTask_List[i].TaskName == this.m_DataObj.TaskName)
                        {
                            MessageBox.Show(this.cLanguage.GetLangText("Msg_Error_16"), this.cLanguage.GetLangText("Msg_Title_Error"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                            return;
                        }
                    }
                }
                // 新規登録の場合
                else
                {
                    // Slots are scanned in order. A null name marks a free slot, which is how
                    // delete_task frees one, and the first free slot takes the task. A matching
                    // name in any slot aborts with Msg_Error_16.
                    for (int i = 0; i < 32; i++)
                    {
                        // !set_OK leaves later free slots untouched once the first has been
                        // filled. Those later null names still reach the duplicate check, which
                        // they cannot match because Set_Data rejects empty names.
                        if (list_obj.BackupTask_List[i].TaskName == null && !set_OK)
                        {
                            this.m_CoreObj.Set_BackupList(ref list_obj.BackupTask_List[i], this.m_DataObj);
                            set_OK = true;
                        }
                        else
                        {
                            //追加しようとしたタスクはすでに登録済みかチェック
                            if (list_obj.BackupTask_List[i].TaskName == this.m_DataObj.TaskName)
                            {
                                MessageBox.Show(this.cLanguage.GetLangText("Msg_Error_16"), this.cLanguage.GetLangText("Msg_Title_Error"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                                return;
                            }
                        }
                    }
                }

                // Reached when the edit branch found no slot with the old name, or the new branch
                // found no free slot among the 32.
                if (!set_OK)
                {
                    // 件数制限メッセージを表示
                    MessageBox.Show(this.cLanguage.GetLangText("Msg_Error_11"), this.cLanguage.GetLangText("Msg_Title_Error"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }

                ///wslsのLSテーブルにフォルダが存在するか、数が足りるか
                if (!list_obj.Exclude_Control(this.m_DataObj.tasklist))
                {
                    // Exclude_Control checks the task's folders against the LS table; on failure
                    // this method returns without a message of its own, and no task file has been
                    // touched yet.
                    return;
                }

                //ファイル上書き(昔のファイル除去)

                // タスク変更が成功した場合には、Patternに登録した内容を
                // 新たに登録したタスク名のファイル一覧に書き込む
                if (this.Task_Change_Flag)
                {
                    // Task files under the current name are removed before new ones are made. When
                    // the name changed, the old pattern folder and the old name's task file are
                    // removed as well.
                    this.m_CoreObj.Delete_TaskFile(this.m_DataObj.TaskName);
                    // タスク名が変更された場合
                    if (this.m_DataObj.TaskName != this.TaslName_old)
                    {
                        // A failure here ends the save while the slot change exists only in
                        // memory, because Backup_List_Write has not run yet.
                        if (!Pattern.Delete_PtnFolder(this.TaslName_old, this.cLanguage))
                        {
                            return;
                        }
                        if (this.m_CoreObj.TaskName_Cheker(this.TaslName_old))
                        {
                            this.m_CoreObj.Delete_TaskFile(this.TaslName_old);
                        }
                    }
                }

                // パスワードを保存した
                this.m_DataObj.passWord = DlgMainSetting.Password_String;
                // root_del is true for normal mode or when source-identifying folders are
                // requested, and is passed to Create_PtnFiles; incremental or differential mode
                // without that option gives false.
                bool root_del = false;

                // バックアップ対象を識別可能なフォルダを作成する
                if (this.m_DataObj.Rsync_Fol)
                {
                    root_del = true;
                }

                // 通常モード
                if (this.m_DataObj.RsyncMode == (int)BackupTask.OPMODE.OP_NORMAL)
                {
                    root_del = true;
                }

                //除外制御ファイル作成
                if (!list_obj.Exclude_MakeFile())
                {
                    return;
                }

                // Each step runs only if the previous one succeeded, and the list file is written
                // only after the exclusion file, pattern files, error-list cleanup and batch file
                // are in place.
                if (!Pattern.Create_PtnFiles(m_DataObj.TaskName, root_del, m_DataObj.tasklist, cLanguage))
                {
                    return;
                }

                // エラーリスト内に、バックアップ名が存在したならば、削除を行う
                // 31件保存されている中で、新規登録した為に、上限が32件
                // になった事があり、そのままリストファイルを保存すると
                // 32件目の情報は削除される
                // 存在しない場合には、エラーにする事はない
                if (!list_obj.ErrorList_Delete(this.m_DataObj.TaskName))
                {
                    MessageBox.Show(this.cLanguage.GetLangText("Msg_Error_13"), this.cLanguage.GetLangText("Msg_Title_Error"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }

                // バッチファイル作成
                if (!this.m_CoreObj.Make_batFile(this.m_DataObj))
                {
                    MessageBox.Show(this.cLanguage.GetLangText("Msg_Error_38"), this.cLanguage.GetLangText("Msg_Title_Error"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }

                // 読み込みデータを書きこみ
                if (!list_obj.Backup_List_Write(list_obj))
                {
                    // Backup_List_Write receives the same object it is called on and writes the 32
                    // slots as changed above.
                    MessageBox.Show(this.cLanguage.GetLangText("Msg_Error_11"), this.cLanguage.GetLangText("Msg_Title_Error"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }

                // タスクファイルを作る
                if (!this.m_CoreObj.Make_TaskFile(this.m_DataObj))
                {
                    // The task file is created last; if this step fails, the list file already
                    // holds the new entry.
                    MessageBox.Show(this.cLanguage.GetLangText("Msg_Error_14"), this.cLanguage.GetLangText("Msg_Title_Error"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }

                // End_Save_Flag lets the FormClosing handler close without asking; Task_Save_Flag
                // tells the caller that a save happened.
                this.Task_Save_Flag = true;
                End_Save_Flag = true;
                this.Close();
            }
        }

        /// <summary>
        /// バックアップタスクの削除を行う
        /// </summary>
        public void delete_task()
        {
            // Reads the list file into the dialog's own DataList before changing it.
            this.m_ListObj.Backup_List_Read(false);
            // A null name marks a free slot, which the new-registration branch of m_BtnOk_Click
            // reuses. The whole m_DataObj is copied over the slot named TaslName_old; if no slot
            // matches, the list is written back as it was read.
            this.m_DataObj.TaskName = null;

            for (int i = 0; i < 32; i++)
            {
                if (this.m_ListObj.BackupTask_List[i].TaskName == this.TaslName_old)
                {
                    this.m_CoreObj.Set_BackupList(ref this.m_ListObj.BackupTask_List[i], this.m_DataObj);
                    break;
                }
            }
            this.m_ListObj.Backup_List_Write(this.m_ListObj);
            this.Task_Save_Flag = true;
        }

        /// <summary>
        /// タスク名が重複する文字（ファイル名）に対して使用出来るか否かを確認する
        /// </summary>
        /// <param name="TaskName"></param>
        /// <returns></returns>
        private bool TaskName_cheker(string TaskName)
        {
            // The name is tested by creating an empty probe file named after it, with a .TaskChek
            // extension, in the program's bat folder. Any exception during creation, such as from
            // characters not allowed in file names, rejects the name.
            string filename = DataList.ProgramFiles_Path() + @"\ExampleVendor\WSUtil\Backup_Replication\bat\" + TaskName + ".TaskChek";
            FileStream test_fs = null;

            try
            {
                test_fs = new FileStream(filename, FileMode.Create, FileAccess.Write, FileShare.ReadWrite);
                test_fs.Close();
            }
            catch
            {
                return false;
            }

            // The probe file is removed so that the check leaves nothing behind.
            if (File.Exists(filename))
            {
                File.Delete(filename);
            }

            // Names containing a dot are rejected even when the probe file could be made, so
            // "daily.bak" returns false.
            if (TaskName.IndexOf('.') != -1)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// 受信結果情報構造体に値を入れる
        /// </summary>
        /// <param name="error_case"></param>
        private bool Set_Data(ref int error_case)
        {
            // Fields of m_DataObj are overwritten as each check passes, so a failure leaves it
            // partly updated; m_BtnOk_Click goes on only when true is returned.
            error_case = (int)DlgError.ERROR_NO_ERROR;

            var user = System.Environment.UserName; // Windowsの指定ユーザ名が入る
            var domain = System.Environment.UserDomainName; // Windowsの現在のログインユーザが属するドメインが入る
            this.m_DataObj.userName = domain + @"\" + user;

            if (this.m_DataObj.userName == @"\")
            {
                error_case = (int)DlgError.ERROR_USER;
                return false;
            }

            // 実行単位
            // 実行時刻部分
            this.m_DataObj.TaskMode = this.m_CboRunningUnitList.SelectedIndex;
            // The numeric ranges of 0-23 and 0-59 set in the constructor keep these Int16 casts
            // within range.
            this.m_DataObj.ExecuteHour = (Int16)this.m_NumStartHour.Value;
            this.m_DataObj.ExecuteMinute = (Int16)this.m_NumStartMinute.Value;
            this.m_DataObj.TaskName = this.TaskName.Text;

            // TextBox.Text returns an empty string rather than null, so the length test is the one
            // that normally fires; both cases give ERROR_NAME_NULL.
            if (this.m_DataObj.TaskName == null)
            {
                error_case = (int)DlgError.ERROR_NAME_NULL;
                return false;
            }
            else if (this.m_DataObj.TaskName.Length <= 0)
            {
                error_case = (int)DlgError.ERROR_NAME_NULL;
                return false;
            }

            if (!this.TaskName_cheker(this.m_DataObj.TaskName))
            {
                error_case = (int)DlgError.ERROR_NAME_TASK;
                return false;
            }

            // 動作モード&オプション系
            this.m_DataObj.RsyncMode = this.m_CobOpMode.SelectedIndex;

            // -1 means no mode is selected.
            if (this.m_DataObj.RsyncMode < 0)
            {
                error_case = (int)DlgError.ERROR_MODE;
                return false;
            }

            this.m_DataObj.Rsync_Fol = this.m_ChkDiscriminableFolder.Checked;
            this.m_DataObj.Rsync_Log = this.m_ChkMakeLogFile.Checked;
            this.m_DataObj.Rsync_SSL = this.m_ChkEncryptionTransfer.Checked;
            this.m_DataObj.Rsync_ZIP = this.m_ChkCompressionTransfer.Checked;
            this.m_DataObj.Rsync_Err = this.m_ChkForcedBackup.Checked;
            this.m_DataObj.Rsync_Ins = this.m_ChkOverwrite.Checked;

            switch (this.m_DataObj.TaskMode)
            {
                case (int)BackupTask.JOBUNIT.RUN_DAY:
                    this.m_DataObj.Day_interval = this.m_DailyScheduleObj.Day_interval;
                    // Repeating units take the current moment as the start day; Save_Day always
                    // records the time of this call.
                    this.m_DataObj.Start_Day = System.DateTime.Now;
                    this.m_DataObj.Save_Day = System.DateTime.Now;
                    break;

                case (int)BackupTask.JOBUNIT.RUN_WEEK:
                    this.m_DataObj.Week_interval = this.m_WeeklyScheduleObj.Week_interval;

                    this.m_DataObj.Execute_Week[(int)BackupTask.WEEKXXX.WEEK_MON] = this.m_WeeklyScheduleObj.Week_Mon;
                    this.m_DataObj.Execute_Week[(int)BackupTask.WEEKXXX.WEEK_TUES] = this.m_WeeklyScheduleObj.Week_Tues;
                    this.m_DataObj.Execute_Week[(int)BackupTask.WEEKXXX.WEEK_WED] = this.m_WeeklyScheduleObj.Week_Wed;
                    this.m_DataObj.Execute_Week[(int)BackupTask.WEEKXXX.WEEK_THURS] = this.m_WeeklyScheduleObj.Week_Thurs;
                    this.m_DataObj.Execute_Week[(int)BackupTask.WEEKXXX.WEEK_FRI] = this.m_WeeklyScheduleObj.Week_Fri;
                    this.m_DataObj.Execute_Week[(int)BackupTask.WEEKXXX.WEEK_SAT] = this.m_WeeklyScheduleObj.Week_Sat;
                    this.m_DataObj.Execute_Week[(int)BackupTask.WEEKXXX.WEEK_SUN] = this.m_WeeklyScheduleObj.Week_Sun;

                    // Rebuilt from zero by adding one WEEK_DAYFLAG value for each checked day.
                    this.m_DataObj.Execute_Week_bit = (int)BackupTask.WEEK_DAYFLAG.BIT_NONE;

                    if (this.m_WeeklyScheduleObj.Week_Sun)
                    {
                        this.m_DataObj.Execute_Week_bit += (int)BackupTask.WEEK_DAYFLAG.BIT_SUN;
                    }

                    if (this.m_WeeklyScheduleObj.Week_Mon)
                    {
                        this.m_DataObj.Execute_Week_bit += (int)BackupTask.WEEK_DAYFLAG.BIT_MON;
                    }

                    if (this.m_WeeklyScheduleObj.Week_Tues)
                    {
                        this.m_DataObj.Execute_Week_bit += (int)BackupTask.WEEK_DAYFLAG.BIT_TUES;
                    }

                    if (this.m_WeeklyScheduleObj.Week_Wed)
                    {
                        this.m_DataObj.Execute_Week_bit += (int)BackupTask.WEEK_DAYFLAG.BIT_WED;
                    }

                    if (this.m_WeeklyScheduleObj.Week_Thurs)
                    {
                        this.m_DataObj.Execute_Week_bit += (int)BackupTask.WEEK_DAYFLAG.BIT_THURS;
                    }

                    if (this.m_WeeklyScheduleObj.Week_Fri)
                    {
                        this.m_DataObj.Execute_Week_bit += (int)BackupTask.WEEK_DAYFLAG.BIT_FRI;
                    }

                    if (this.m_WeeklyScheduleObj.Week_Sat)
                    {
                        this.m_DataObj.Execute_Week_bit += (int)BackupTask.WEEK_DAYFLAG.BIT_SAT;
                    }

                    // A total below 1 means no weekday was checked, and the weekly schedule is
                    // refused.
                    if (this.m_DataObj.Execute_Week_bit < 1)
                    {
                        error_case = (int)DlgError.ERROR_WEEK_SELECT;
                        return false;
                    }
                    this.m_DataObj.Start_Day = System.DateTime.Now;
                    this.m_DataObj.Save_Day = System.DateTime.Now;
                    break;

                case (int)BackupTask.JOBUNIT.RUN_MONTH:
                    this.m_DataObj.Month_Exe_interval = this.m_MonthlyScheduleObj.Month_Exe_interval;

                    // 日にち指定
                    if (!this.m_DataObj.Month_Exe_interval)
                    {
                        this.m_DataObj.Month_Exe_Days = this.m_MonthlyScheduleObj.Exe_Day;
                        // Day-of-month mode needs a day of at least 1.
                        if (this.m_DataObj.Month_Exe_Days < 1)
                        {
                            error_case = (int)DlgError.ERROR_MONTH_DAY_EX;
                            return false;
                        }
                    }
                    else
                    {
                        if ((this.m_MonthlyScheduleObj.Week_Index < 0) || (this.m_MonthlyScheduleObj.Week_Rows < 0))
                        {
                            // This literal has no case of its own in m_BtnOk_Click and is reported
                            // through the default message along with its number.
                            error_case = 1003;
                            return false;
                        }
                        // The stored week index is 1-based, so control index 0 is saved as 1;
                        // Load_TaskSet subtracts the 1 again.
                        int WeekIdx = this.m_MonthlyScheduleObj.Week_Index + 1;

                        this.m_DataObj.Week_Index = (short)WeekIdx;
                        WeekIdx = this.m_MonthlyScheduleObj.Week_Rows;

                        // Translates the control's weekday row into a bit position through the
                        // WEEK_MONTH_IDX values. A row without a matching case keeps its own
                        // number as the bit position.
                        switch (WeekIdx)
                        {
                            case (int)BackupTask.WEEK_IDX.WEEK_MON:
                                WeekIdx = (int)BackupTask.WEEK_MONTH_IDX.MONTH_MON;
                                break;
                            case (int)BackupTask.WEEK_IDX.WEEK_TUES:
                                WeekIdx = (int)BackupTask.WEEK_MONTH_IDX.MONTH_TUES;
                                break;
                            case (int)BackupTask.WEEK_IDX.WEEK_WED:
                                WeekIdx = (int)BackupTask.WEEK_MONTH_IDX.MONTH_WED;
                                break;
                            case (int)BackupTask.WEEK_IDX.WEEK_THURS:
                                WeekIdx = (int)BackupTask.WEEK_MONTH_IDX.MONTH_THURS;
                                break;
                            case (int)BackupTask.WEEK_IDX.WEEK_FRI:
                                WeekIdx = (int)BackupTask.WEEK_MONTH_IDX.MONTH_FRI;
                                break;
                            case (int)BackupTask.WEEK_IDX.WEEK_SAT:
                                WeekIdx = (int)BackupTask.WEEK_MONTH_IDX.MONTH_SAT;
                                break;
                            case (int)BackupTask.WEEK_IDX.WEEK_SUN:
                                WeekIdx = (int)BackupTask.WEEK_MONTH_IDX.MONTH_SUN;
                                break;
                        }

                        // Exactly one bit is set: bit position 2 gives Week_Rows 4.
                        WeekIdx = 1 << WeekIdx;
                        this.m_DataObj.Week_Rows = (short)WeekIdx;
                    }

                    this.m_DataObj.Execute_Month = this.m_MonthlyScheduleObj.Execute_Month;
                    this.m_DataObj.Execute_Month_bit = 0;

                    // ビット操作
                    for (short j = 0; j < 12; j++)
                    {
                        // Month j (0 to 11) sets bit j, so checking the first and third months
                        // gives 1 + 4 = 5; a total of zero means no month was chosen and leads to
                        // ERROR_MONTH_SELECT.
                        if (this.m_MonthlyScheduleObj.Execute_Month[j])
                        {
                            int k = 1 << j;
                            this.m_DataObj.Execute_Month_bit += (short)k;
                        }
                    }

                    if (this.m_DataObj.Execute_Month_bit < 1)
                    {
                        error_case = (int)DlgError.ERROR_MONTH_SELECT;
                        return false;
                    }

                    this.m_DataObj.Start_Day = System.DateTime.Now;
                    this.m_DataObj.Save_Day = System.DateTime.Now;
                    break;
                case (int)BackupTask.JOBUNIT.RUN_ONCE:
                    // Run-once takes its date from the one-shot control, and its hour and minute
                    // from the numeric boxes read earlier.
                    this.m_DataObj.Start_Day = this.m_OneShotScheduleObj.Ones_Day;
                    this.m_DataObj.Save_Day = System.DateTime.Now;
                    break;
                case (int)BackupTask.JOBUNIT.RUN_NOW:
                    this.m_DataObj.Start_Day = System.DateTime.Now;
                    // Run-now ignores the disabled time boxes and overwrites hour and minute with
                    // the current clock.
                    this.m_DataObj.ExecuteHour = (Int16)System.DateTime.Now.Hour;
                    this.m_DataObj.ExecuteMinute = (Int16)System.DateTime.Now.Minute;
                    this.m_DataObj.Save_Day = System.DateTime.Now;
                    break;
                default:
                    // Any other unit index, including -1, is refused.
                    error_case = (int)DlgError.ERROR_COMBO_SELECT;
                    return false;
            }

            return true;
        }

        /// <summary>
        /// リストビューの内容をListにして渡す
        /// </summary>
        /// <returns>true:バックアップ対象リストを作成できた/false:作成できなかった</returns>
        private bool List_Save()
        {
            //バックアップ対象のリストがないならば、処理をしない
            if (this.m_CoreObj.BackupFolderPareList == null)
            {
                // A null folder-pair list on the core object stops the save before the grid is
                // read.
                return false;
            }

            //何件バックアップ対象と指定したか取得
            var _list = new List<BackupFolderPare>();
            // Rows.Count includes the placeholder while adding is allowed, so a count of 1 means
            // no row has been entered.
            int dgv_rows_count = this.m_GridTargetFolderList.Rows.Count;

            //1件もバックアップ対象を指定していないならば、処理をしない
            if (dgv_rows_count <= 1)
            {
                return false;
            }

            //空白行が存在する場合は除く
            if (!this.VerifyCellData(dgv_rows_count - 1))
            {
                // The last row is left out only when it is incomplete, which covers the
                // placeholder. At the 100-row limit, where adding is off, a filled last row is
                // kept.
                dgv_rows_count -= 1;
            }

            string join_my_folder = ""; // フォルダ対象
            string join_send_host = ""; // ホスト名

            //指定した件数のフォルダを取得し、リストへ書き込み
            for (int row_num = 0; row_num < dgv_rows_count; row_num++)
            {
                join_my_folder = "";
                join_send_host = "";
                DataGridViewRow row = this.m_GridTargetFolderList.Rows[row_num];

                // 値が正常に入った時のみ、書き込みを許可する
                if (this.VerifyCellData(row_num))
                {
                    // Both cells are known to be non-null and non-empty here, so their text is
                    // taken directly.
                    join_my_folder = row.Cells[0].Value.ToString();
                    join_send_host = row.Cells[1].Value.ToString();

                    //記号「\」でエスケープされているものを消す
                    //「\」が文字属性とならないように
                    join_my_folder = DataList.GetExactPathName(join_my_folder);

                    _list.Add(new BackupFolderPare(join_my_folder, join_send_host));
                }
            }

            //バックアップ対象が1件以上書き込まれている場合
            if (_list.Count != 0)
            {
                //同じバックアップ対象が存在したかどうか
                if (!this.m_CoreObj.RegisterBackupFolderListCheck(_list))
                {
                    // When the list is rejected, tasklist keeps its previous value.
                    return false;
                }

                // tasklist is replaced only here, on success; the save steps in m_BtnOk_Click then
                // read it.
                this.m_DataObj.tasklist = _list;
                return true;
            }

            return false;
        }

        /// <summary>
        /// セルに入っているデータが正常かどうかのチェック
        /// </summary>
        /// <param name="rowindex"></param>
        /// <returns></returns>
        private bool VerifyCellData(int rowindex)
        {
            // A row passes only when the source (cell 0) and the destination (cell 1) are both
            // non-null with non-empty text; the placeholder row fails because its cells hold null.
            bool check = true;
            DataGridViewRow row = this.m_GridTargetFolderList.Rows[rowindex];

            if (row.Cells[0].Value == null)
            {
                check = false;
            }
            else if (string.IsNullOrEmpty(row.Cells[0].Value.ToString()))
            {
                check = false;
            }

            if (row.Cells[1].Value == null)
            {
                check = false;
            }
            else if (string.IsNullOrEmpty(row.Cells[1].Value.ToString()))
            {
                check = false;
            }

            return check;
        }

        /// <summary>
        /// 追加行にも連番をつける
        /// </summary>
        /// <param name="sender">イベント発生源</param>
        /// <param name="e">イベント引数</param>
        private void m_GridBackupFolderList_CellPainting(object sender, DataGridViewCellPaintingEventArgs e)
        {
            // ColumnIndex -1 is the row header, and RowIndex >= 0 excludes the top-left corner.
            // The header is painted normally, then the 1-based row number is drawn right-aligned
            // with a 2-pixel inset, so row index 0 shows 1.
            if (e.ColumnIndex < 0 && e.RowIndex >= 0)
            {
                e.Paint(e.ClipBounds, DataGridViewPaintParts.All);

                var indexRectangle = e.CellBounds;
                indexRectangle.Inflate(-2, -2);
                TextRenderer.DrawText(e.Graphics,
                                     (e.RowIndex + 1).ToString(),
                                     e.CellStyle.Font,
                                     indexRectangle,
                                     e.CellStyle.ForeColor,
                                     TextFormatFlags.Right | TextFormatFlags.VerticalCenter);
                // Marks the cell as painted so the grid does not draw over the number.
                e.Handled = true;
            }
        }

        /// <summary>
        /// セルの値が変わった時、行数に応じて行追加の可否を切り替える
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void m_GridBackupFolderList_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            // Also wired to CellEndEdit, so the row limit is applied after every edit even when
            // the value did not change.
            var rowIndex = e.RowIndex;

            // 列ヘッダ
            if (rowIndex < 0)
            {
                // Header cells report RowIndex -1 and are ignored.
                return;
            }

            // 最終行です。
            if (this.m_GridTargetFolderList.Rows.Count > 99)
            {
                // Above 99 rows, adding is turned off. Turning it off removes the placeholder, so
                // a count of 100 drops to 99 and one ordinary empty row is added back, giving 100
                // real rows; VerifyCellData() handles this state specially.
                this.m_GridTargetFolderList.AllowUserToAddRows = false;

                if (this.m_GridTargetFolderList.Rows.Count < 100)
                {
                    this.m_GridTargetFolderList.Rows.Add();
                }
            }
            else if (this.m_GridTargetFolderList.Rows.Count < 99)
            {
                // Below 99 rows adding is allowed again; at exactly 99 the current setting is
                // kept.
                this.m_GridTargetFolderList.AllowUserToAddRows = true;
            }
        }

        /// <summary>
        /// GridTargetFolderListに行が追加された場合
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void m_GridBackupFolderList_RowsAdded(object sender, DataGridViewRowsAddedEventArgs e)
        {
            // The delete button follows IsFolderListEmpty after every addition and removal.
            this.m_TBtnDeleteRecord.Enabled = !IsFolderListEmpty;
        }

        /// <summary>
        /// GridTargetFolderListの行が削除された場合
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void m_GridBackupFolderList_RowsRemoved(object sender, DataGridViewRowsRemovedEventArgs e)
        {
            this.m_TBtnDeleteRecord.Enabled = !IsFolderListEmpty;
        }

        /// <summary>
        /// 指定ファイルバックアップ対象リストの中身が存在するか、判別します
        /// </summary>
        private bool IsFolderListEmpty
        {
            get
            {
                // A single row counts as empty because it is normally the placeholder; with adding
                // off, a lone real row would also count as empty.
                return (this.m_GridTargetFolderList.Rows.Count <= 1);
            }
        }

        /// <summary>
        /// キャンセルボタンクリック時の処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void m_BtnCancel_Click(object sender, EventArgs e)
        {
            // Closing raises FormClosing, which asks for confirmation unless a save has finished.
            this.Close();
        }

        /// <summary>
        /// 一覧から項目を削除する
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void m_TBtnDeleteRecord_Click(object sender, EventArgs e)
        {
            // In the grid's default selection mode, whole rows are selected by clicking their
            // headers; when none are selected, a warning is shown instead.
            if (this.m_GridTargetFolderList.SelectedRows.Count == 0)
            {
                MessageBox.Show(this.cLanguage.GetLangText("Msg_Warning_01"), this.cLanguage.GetLangText("Msg_Title_Error"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            foreach (DataGridViewRow row in this.m_GridTargetFolderList.SelectedRows)
            {
                // The placeholder row cannot be removed, so it is skipped if it is selected.
                if (!this.m_GridTargetFolderList.Rows[row.Index].IsNewRow)
                {
                    this.m_GridTargetFolderList.Rows.Remove(row);
                }
            }

            // 新しい行が存在する状態で
            if (this.m_GridTargetFolderList.Rows.Count < 99)
            {
                // Below 99 rows the placeholder is turned back on.
                this.m_GridTargetFolderList.AllowUserToAddRows = true;
            }
            else if (this.m_GridTargetFolderList.Rows.Count == 99)
            {
                // 最終行に値が入っているか
                if (this.VerifyCellData(98))
                {
                    // At 99 rows with adding off, a filled row 98 means every row is real, so one
                    // empty row is added to restore the 100-row layout.
                    this.m_GridTargetFolderList.Rows.Add();
                }
                else
                {
                    // 新しい行があるか
                    DataGridViewRow AddRow = this.m_GridTargetFolderList.Rows[98];
                    if (!AddRow.IsNewRow)
                    {
                        // Otherwise an empty ordinary row at index 98 is removed and adding is
                        // turned on, so the placeholder takes its place; if row 98 is already the
                        // placeholder, nothing changes.
                        this.m_GridTargetFolderList.Rows.Remove(AddRow);
                        this.m_GridTargetFolderList.AllowUserToAddRows = true;
                    }
                }
            }
        }

        /// <summary>
        /// フォルダリストが正常かどうかのチェック
        /// </summary>
        /// <returns></returns>
        private bool VerifyCellData()
        {
            // The count normally includes the placeholder, which the loop skips. At exactly 100
            // rows adding is off and every row is real, so the count is raised to 101 and rows
            // 0-99 are checked instead of 0-98.
            int dgv_rows = this.m_GridTargetFolderList.Rows.Count;
            if (dgv_rows == 100)
            {
                dgv_rows += 1;
            }

            //　空白だけならば
            if (dgv_rows <= 1)
            {
                // A grid holding only the placeholder, or no rows at all, has nothing to save.
                return false;
            }

            bool check = true;
            for (int i = 0; i < dgv_rows - 1; i++)
            {
                if (!this.VerifyCellData(i))
                {
                    check = false;
                }
            }

            return check;
        }

        /// <summary>
        /// 最終的な送信データ情報構造体の確認
        /// </summary>
        private bool AllDataCheck()
        {
            // Only the folder grid is checked, through VerifyCellData().
            bool check = true;

            // バックアップ対象を指定するリストビュー
            check = this.VerifyCellData();

            return check;
        }

        /// <summary>
        /// 別の項目を変更された（行と認識して）
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void m_GridTargetFolderList_RowValidating(object sender, DataGridViewCellCancelEventArgs e)
        {
        }

        private void m_GridTargetFolderList_RowEnter(object sender, DataGridViewCellEventArgs e)
        {
        }

        /// <summary>
        /// フォームを閉じる時にデータ保存チェックを行い、保存が完了していなかったら
        /// 閉じるかキャンセルするかを選択する
        /// </summary>
        private void DlgSettingBackupMode_FormClosing(object sender, FormClosingEventArgs e)
        {
            // End_Save_Flag is set only by a successful save of this dialog. Until then, both
            // Cancel and the title-bar close ask for confirmation.
            if (!End_Save_Flag)
            {
                // OK lets the dialog close; Cancel sets e.Cancel so it stays open.
                DialogResult result = MessageBox.Show(cLanguage.GetLangText("Msg_Warning_06"), cLanguage.GetLangText("Msg_Title_Error"), MessageBoxButtons.OKCancel, MessageBoxIcon.Warning);
                if (result == DialogResult.Cancel)
                {
                    e.Cancel = true;
                }
            }
        }

        /// <summary>
        /// セルにカーソルが入った時
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void m_GridTargetFolderList_CellEnter(object sender, DataGridViewCellEventArgs e)
        {
            // Acts only when exactly one cell is selected, so range and row selections do not
            // start editing.
            DataGridView dgv = (DataGridView)sender;
            if (dgv.SelectedCells.Count != 1)
            {
                return;
            }

            if (e.ColumnIndex == 1)
            {
                // For the destination column, F4 is sent to open the combo drop-down; SendKeys
                // delivers it to whichever window is active.
                SendKeys.Send("{F4}");
            }
            else
            {
                // Other columns go straight into edit mode with their text selected.
                m_GridTargetFolderList.BeginEdit(true);
            }
        }

        /// <summary>
        /// 行ヘッダのセルがクリックされた時
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void m_GridTargetFolderList_RowHeaderMouseClick(object sender, DataGridViewCellMouseEventArgs e)
        {
            // Commits any cell being edited when a row header is clicked, so the value is stored
            // and CellEndEdit runs before the row is selected or deleted.
            m_GridTargetFolderList.EndEdit();
        }
    }
}
