/*
 * Hosts a settings dialog with three tabs: registered and discovered IP addresses, scheduled
 * backup tasks, and a grid of replication folder pairs. The constructor loads the language file,
 * adds the source and destination grid columns, sets localized text, and starts a worker thread
 * that stays alive until the dialog closes. The worker idles until the resync button sets the
 * static thread_flag. It then runs rsync once per grid row, using Repli_Now_cnt and Repli_Set_cnt
 * as a shared cursor, and restarts the "Replication" service when no row failed. A 3000 ms timer
 * polls replication status into column 0 while the replication tab is loaded and not being edited.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Threading;
using System.ServiceProcess;
using System.Diagnostics;
using System.Drawing;

using System.Text;
using System.Windows.Forms;
using System.Resources;
using LanguageXML;
using RsyncModule;
using ServiceController = ServiceManager.ServiceController;

namespace TeraSync
{
	public partial class DlgMainSetting : Form
	{
		/// <summary>
		/// Builds the rsync argument string for each grid row. Its thread_flag is set true when a
		/// resync starts and false on abort, so the worker can tell a real command error from an
		/// abort.
		/// </summary>
		private ComCreate Rsync_Com = new ComCreate();

		//===============================================
		// メンバ
		//===============================================
		#region メンバ

		//----------------------------------
		//  メンバ変数定義
		//----------------------------------
		#region メンバ変数定義
		//language用
		CLanguage cLanguage = new CLanguage();
		/// <summary>
		/// Supplied by the caller. The constructor gives it the loaded language object.
		/// </summary>
		private TeraSyncCore m_CoreObj;
		/// <summary>
		/// Created in the constructor after the worker starts. It holds the 32 backup task slots
		/// shown on the backup tab, reads replication error status for the timer, and removes
		/// error-list entries on task deletion.
		/// </summary>
		private DataList m_ListObj;

		/// <summary>
		/// Counts failed rows in the current run despite its name. The LCD error display is called
		/// only when the count reaches 1, so it fires once per run; the resync start resets it to
		/// 0.
		/// </summary>
		public static int	LCD_flag = 0;					//エラー表示(true=エラー)
		/// <summary>
		/// Failed rows in the current run. When a run ends, a value of 0 is the only case in which
		/// the service is restarted and the status timer re-enabled.
		/// </summary>
		public static int	Repli_Err_cnt = 0;				//エラー数カウント
		/// <summary>
		/// Index of the next grid row the worker processes. The run counts as finished once it
		/// reaches Repli_Set_cnt.
		/// </summary>
		public static int	Repli_Now_cnt = 0;				//レプリケーション処理実行中のカウント
		/// <summary>
		/// Number of grid rows holding a folder pair. It is normally RowCount minus the new-row
		/// placeholder, but at 32 rows the last row is counted when it is filled.
		/// </summary>
		public static int	Repli_Set_cnt = 0;				//レプリケーションリスト数
		/// <summary>
		/// Set true before each rsync start and false just before an abort kills the rsync process.
		/// </summary>
		public static bool	rsync_end = true;					//レプリケーション処理中止用	
		/// <summary>
		/// Keeps the worker loop alive. The close button and FormClosing clear it and then wait 10
		/// ms for the thread before aborting it.
		/// </summary>
		public static bool	thread_end = true;					//スレッド終了用
		/// <summary>
		/// True while a resync run is in progress. Tab switching, closing and the apply button are
		/// blocked while it is set, and clearing it aborts the run.
		/// </summary>
		public static bool	thread_flag = false;				//スレッド稼働フラグ
		/// <summary>
		/// True while a discovery wait dialog is open. FormClosing and tab Selecting cancel while
		/// it is set.
		/// </summary>
		public static bool	ls_sonar_flag = false;				//ネットワーク上の共有機器探索ルーチン稼働用

		public static string Password_String = null;			//探索用パスワード
		/// <summary>
		/// Cleared by the close button after it has already stopped the worker, so FormClosing then
		/// skips its busy check and its second join.
		/// </summary>
		public static bool apli_flag = true;					//アプリ稼働用
		/// <summary>
		/// True once the replication tab has loaded its rows. Entering another tab clears it so the
		/// next entry reloads. Combined with a disabled resync button, it means there are unsaved
		/// grid edits.
		/// </summary>
		public static bool replication_flag = false;			//レプリケーションタブ
		#endregion

		//========================================
		//型
		//========================================
		#region 型
		//エラー処理・ログ出力用
		private RsyncModule.ErrorString EventStr = new RsyncModule.ErrorString();
		#endregion
		//========================================
		//スレッド
		//========================================
		#region スレッド
		Thread thread_rsync;
		#endregion

		//----------------------------------
		//  クラスからの呼び出し
		//----------------------------------
		#region クラスからの呼び出し
		RsyncModule.SleepTimer sleeptimer;
		#endregion
		#endregion

		//----------------------------------
		//  プロパティ定義
		//----------------------------------
		#region プロパティ定義
		public StreamReader error;
		/// <summary>
		/// Filled with rsync's whole stderr by Error_Stream_Read on its own thread. The worker
		/// reads it after that thread is joined or aborted.
		/// </summary>
		public static string error_log;
		#endregion


		//========================================
		//情報取得
		//========================================
		#region props
		private bool IsFolderListEmpty
		{
			get
			{
				// A count of 1 or less means only the new-row placeholder (or nothing) is present.
				// This value drives whether the delete-row button is enabled.
				if (m_GridReplicationList.Rows.Count <= 1)
				{
					return true;
				}
				return false;
			}
		}
		#endregion

		//===============================================
		// コンストラクタ
		//===============================================
		#region コンストラクタ
		internal DlgMainSetting(TeraSyncCore CoreObj)
		{
			m_CoreObj = CoreObj;
			InitializeComponent();
			// Layout stays suspended during localization and the ratio-based button placement, and
			// resumes at the ResumeLayout below.
			this.SuspendLayout();

			//言語ファイル読み込み
			int openResult = cLanguage.Open("TeraSync.xml");
			// Open returns 0 on success. A negative result is reported as a missing file and a
			// positive one as an XML line number. Either error ends the whole process, so nothing
			// below runs without a language file.
			if (openResult != 0)
			{
				if (openResult < 0)
				{
					MessageBox.Show("Don't found Masseage xml.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
				}
				else
				{
					MessageBox.Show("Error xml code " + openResult.ToString() + " line.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
				}
				Environment.Exit(-1);
			}
			m_CoreObj.m_cLanguage = cLanguage;

			//レプリケーションリストの列設定
			m_GridReplicationList.Columns[0].HeaderText = cLanguage.GetLangText("Column_ReplicationStatus");
			// The row header has a fixed 30-pixel width because CellPainting draws the row number
			// there.
			m_GridReplicationList.RowHeadersWidthSizeMode = DataGridViewRowHeadersWidthSizeMode.DisableResizing;
			m_GridReplicationList.RowHeadersWidth = 30;
			m_ClmStatusInRepList.MinimumWidth = 60;

			// Column 1 edits the source folder and column 2 is the destination combobox; column 0
			// is the status. These indexes are used throughout, so the order of adding matters.
			// The combobox is replaced with a populated one on the first replication-tab entry.
			TeraSyncGui.CustomCtrl.FolderEditingColumn folderColumn = new TeraSyncGui.CustomCtrl.FolderEditingColumn();
			folderColumn.HeaderText = "";
			folderColumn.MinimumWidth = 100;
			m_GridReplicationList.Columns.Add(folderColumn);

			DataGridViewComboBoxColumn comboboxColumn = new DataGridViewComboBoxColumn();
			comboboxColumn.HeaderText = "";
			comboboxColumn.MinimumWidth = 100;
			m_GridReplicationList.Columns.Add(comboboxColumn);

			m_TbarDetectedList.Visible = true;
			m_TStripReplication.Visible = true;

			//表示文字列設定
			this.Text = cLanguage.GetLangText("Title");
			m_TabCtrlMainSetting.TabPages[0].Text = cLanguage.GetLangText("Tab_IpFolder");
			m_TabCtrlMainSetting.TabPages[1].Text = cLanguage.GetLangText("Tab_Backup");
			m_TabCtrlMainSetting.TabPages[2].Text = cLanguage.GetLangText("Tab_Replication");
			m_LblBackupSearchPassword.Text = cLanguage.GetLangText("Label_SearchPass");
			toolStripLabel1.Text = cLanguage.GetLangText("Label_SearchList");
			toolStripLabel2.Text = cLanguage.GetLangText("Label_SearchIpAddress");
			m_TBtnUpdateDetectedList.Text = cLanguage.GetLangText("Bottun_ListReflesh");
			m_TBtnAddIp.Text = cLanguage.GetLangText("Bottun_AddIpAddress");
			m_TBtnDeleteIp.Text = cLanguage.GetLangText("Bottun_DeleteIpAddress");
			m_LstDetectedList.Columns[0].Text = cLanguage.GetLangText("Column_Host");
			m_LstDetectedList.Columns[1].Text = cLanguage.GetLangText("Column_IpAddress");
			m_LstTargetIpList.Columns[0].Text = cLanguage.GetLangText("Column_IpAddress");
			m_TBtnRefleshTask.Text = cLanguage.GetLangText("Bottun_BackupList_RefleshTask");
			m_PMItemAddTask.Text = cLanguage.GetLangText("Bottun_BackupList_AddTask");
			m_PMItemEditTask.Text = cLanguage.GetLangText("Bottun_BackupList_EditTask");
			m_PMItemDeleteTask.Text = cLanguage.GetLangText("Bottun_BackupList_DelTask");
			m_TBtnAddTask.Text = cLanguage.GetLangText("Bottun_BackupList_AddTask");
			m_TBtnEditTask.Text = cLanguage.GetLangText("Bottun_BackupList_EditTask");
			m_TBtnDeleteTask.Text = cLanguage.GetLangText("Bottun_BackupList_DelTask");
			m_TLblBackupListTitle.Text = cLanguage.GetLangText("Label_BackupList");
			m_LstBackupTaskList.Columns[0].Text = cLanguage.GetLangText("Column_BackupList_TaskName");
			m_LstBackupTaskList.Columns[1].Text = cLanguage.GetLangText("Column_BackupList_Schedul");
			m_LstBackupTaskList.Columns[2].Text = cLanguage.GetLangText("Column_BackupList_Date");
			m_LstBackupTaskList.Columns[3].Text = cLanguage.GetLangText("Column_BackupList_Time");
			m_LstBackupTaskList.Columns[4].Text = cLanguage.GetLangText("Column_BackupList_Mode");
			m_LstBackupTaskList.Columns[5].Text = cLanguage.GetLangText("Column_BackupList_Status");
			m_TLblReplicationListTitle.Text = cLanguage.GetLangText("Label_ReplicationList");
			m_TBtnApply.Text = cLanguage.GetLangText("Bottun_SaveReplicationList");
			m_TBtnResync.Text = cLanguage.GetLangText("Bottun_ReSynchroReplicationList");
			m_TBtnDeleteReplicationRecord.Text = cLanguage.GetLangText("Bottun_DeleteReplicationList");
			m_GridReplicationList.Columns[0].HeaderText = cLanguage.GetLangText("Column_ReplicationStatus");
			m_GridReplicationList.Columns[1].HeaderText = cLanguage.GetLangText("Column_ReplicationSender");
			m_GridReplicationList.Columns[2].HeaderText = cLanguage.GetLangText("Column_ReplicationRecive");

			//ボタン配置（基準サイズからの比率で配置）
			int baseWidth = 826;
			int baseHeight = 439;
			// The language file gives each button a rectangle in base coordinates of 826 by 439.
			// Top and left are scaled by the current form size with integer division; width and
			// height are used unscaled. Example: a form width of 1652 and a left of 100 give
			// 1652*100/826 = 200. An ID of -1 leaves the designer layout.
			short textId = cLanguage.GetLangTextID("Bottun_Close");
			if (textId != -1)
			{
				int top = cLanguage.GetLangRectTopByID(textId);
				int left = cLanguage.GetLangRectLeftByID(textId);
				int posTop = Size.Height * top / baseHeight;
				int posLeft = Size.Width * left / baseWidth;
				m_BtnOk.Text = cLanguage.GetLangTextByID(textId);
				m_BtnOk.Top = posTop;
				m_BtnOk.Left = posLeft;
				m_BtnOk.Width = cLanguage.GetLangRectWidthByID(textId);
				m_BtnOk.Height = cLanguage.GetLangRectHeightByID(textId);
			}
			textId = cLanguage.GetLangTextID("Bottun_SetPass");
			if (textId != -1)
			{
				int top = cLanguage.GetLangRectTopByID(textId);
				int left = cLanguage.GetLangRectLeftByID(textId);
				int posTop = Size.Height * top / baseHeight;
				int posLeft = Size.Width * left / baseWidth;
				m_BtnBackupSearchPassword.Text = cLanguage.GetLangTextByID(textId);
				m_BtnBackupSearchPassword.Top = posTop;
				m_BtnBackupSearchPassword.Left = posLeft;
				m_BtnBackupSearchPassword.Width = cLanguage.GetLangRectWidthByID(textId);
				m_BtnBackupSearchPassword.Height = cLanguage.GetLangRectHeightByID(textId);
			}
			this.ResumeLayout(false);

			m_TStripReplication.Visible = true;
			m_TStripBackup.Visible = true;
			m_TbarTargetIpList.Visible = true;
			m_LstBackupTaskList.View = View.Details;

			//レプリケーション実行スレッド開始
			thread_rsync = new Thread(new ThreadStart(Rsync_Control));
			// The loop flag is set true before the thread starts. thread_flag is still false, so
			// the worker only polls until a resync is requested.
			thread_end = true;
			thread_rsync.Start();

			m_ListObj = new DataList(cLanguage);
			// The file check and backup list read must happen before the backup tab reads
			// BackupTask_List.
			m_ListObj.FileCheck();
			m_ListObj.Backup_List_Read(false);

			//エラーメッセージ定義ファイル読み込み
			string errorXmlPath = DataList.ProgramFiles_Path() + @"\ExampleVendor\WSUtil\Backup_Replication\err\TeraSync.xml";
			// A missing error-message XML is logged and reported; an unreadable one only shows a
			// message. In both cases the dialog keeps running.
			if (!File.Exists(errorXmlPath))
			{
				EventStr.XML_Open_Error(errorXmlPath);
				MessageBox.Show(this, cLanguage.GetLangText("Msg_Error_40"), cLanguage.GetLangText("Msg_Title_Error"), MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
			else if (!EventStr.XML_Reader(errorXmlPath))
			{
				MessageBox.Show(this, cLanguage.GetLangText("Msg_Error_41"), cLanguage.GetLangText("Msg_Title_Error"), MessageBoxButtons.OK, MessageBoxIcon.Error);
			}

			// The registered IP list is filled and a modal discovery runs before the form is first
			// shown. The status timer gets its 3000 ms interval but stays off until the
			// replication tab loads.
			m_IpReflesh();
			m_ls_sonar();
			timerReadFile.Interval = 3000;
			timerReadFile.Enabled = false;
		}
		#endregion

		//===============================================
		// スレッド処理
		//===============================================
		#region スレッド処理
		/// <summary>
		/// レプリケーションリストを１行ずつrsyncで同期する
		/// </summary>
		private void Rsync_Control()
		{
			// Runs for the life of the dialog. Grid status updates go through Invoke to the UI
			// thread, while the row's path cells are read directly from this thread. Each pass
			// handles one of three states: idle, run finished, or next row.
			while (thread_end)
			{
				if (!thread_flag)
				{
					// Idle polling every 500 ms until the resync button sets thread_flag.
					System.Threading.Thread.Sleep(500);
				}
				else if (Repli_Now_cnt >= Repli_Set_cnt)
				{
					//全行終了
					this.Invoke((MethodInvoker)delegate
					{
						try
						{
							// This block runs on the UI thread via Invoke. With no failed rows it
							// starts the service and polls its status up to 11 times with 500 ms
							// sleeps, which blocks the UI for up to about 5 seconds, then enables
							// the status timer. With failures the service stays stopped. In either
							// case the controls are restored and thread_flag is cleared, which
							// sends the loop back to idle.
							if (Repli_Err_cnt == 0)
							{
								ServiceController Serviceobj = new ServiceController("Replication");
								try
								{
									Serviceobj.Start();
								}
								catch
								{
									// A failed start marks every counted row as stopped and shows
									// an error. The status wait below still runs afterwards.
									for (int i = 0; i < Repli_Set_cnt; i++)
									{
										m_GridReplicationList.Rows[i].Cells[0].Value = cLanguage.GetLangText("Status_ReplicationStop");
									}
									MessageBox.Show(this, cLanguage.GetLangText("Msg_Error_05"), cLanguage.GetLangText("Msg_Title_Error"), MessageBoxButtons.OK, MessageBoxIcon.Error);
								}
								int waitCnt = 0;
								while (Serviceobj.Status != ServiceControllerStatus.Running)
								{
									Serviceobj.Refresh();
									waitCnt++;
									if (waitCnt > 10)
									{
										break;
									}
									System.Threading.Thread.Sleep(500);
								}
								timerReadFile.Enabled = true;
							}
							m_ProgBarReplication.Style = ProgressBarStyle.Blocks;
							m_TBtnResync.Text = cLanguage.GetLangText("Bottun_ReSynchroReplicationList");
							m_GridReplicationList.Enabled = true;
							m_TabCtrlMainSetting.Enabled = true;
							m_TBtnApply.Enabled = true;
							m_BtnOk.Enabled = true;
							m_TBtnDeleteReplicationRecord.Enabled = true;
							thread_flag = false;
						}
						catch (Exception ex)
						{
							MessageBox.Show(cLanguage.GetLangText("Msg_Error_37") + "\r\n" + ex.Message, cLanguage.GetLangText("Msg_Title_Error"), MessageBoxButtons.OK, MessageBoxIcon.Error);
						}
					});
				}
				else
				{
					this.Invoke((MethodInvoker)delegate
					{
						// Moves the grid's current cell to the row being processed so that row is
						// visible.
						m_GridReplicationList.CurrentCell = m_GridReplicationList[0, Repli_Now_cnt];
					});
					string srcPath = (string)m_GridReplicationList.Rows[Repli_Now_cnt].Cells[1].Value;
					string targetPath = (string)m_GridReplicationList.Rows[Repli_Now_cnt].Cells[2].Value;
					// Returns either the rsync argument string or one of the four marker strings
					// tested below.
					string command = Rsync_Com.Rsync_command(srcPath, targetPath, Repli_Now_cnt, EventStr);

					bool commandError = false;
					commandError |= "Error_ls_sonar" == command;
					commandError |= "Not_Find_HostIP" == command;
					commandError |= "Not_Find_File" == command;
					commandError |= "Not_Find_PutternFile" == command;

					if (commandError)
					{
						// A marker result while Rsync_Com.thread_flag is still true is a real row
						// error: the row is marked and the cursor advances. Otherwise the run was
						// aborted: the remaining rows are marked aborted and the cursor is reset
						// to 0.
						if (Rsync_Com.thread_flag)
						{
							this.Invoke((MethodInvoker)delegate
							{
								m_GridReplicationList.Rows[Repli_Now_cnt].Cells[0].Value = cLanguage.GetLangText("Status_ReplicationError");
							});
							Repli_Now_cnt++;
							LCD_flag++;
							Repli_Err_cnt++;
							// The LCD error display is called only for the first failure of the
							// run.
							if (LCD_flag == 1)
							{
								RsyncModule.LCD_Display.LCD_Error_display();
							}
						}
						else
						{
							//中止された
							this.Invoke((MethodInvoker)delegate
							{
								for (int i = Repli_Now_cnt; i < Repli_Set_cnt; i++)
								{
									m_GridReplicationList.Rows[i].Cells[0].Value = cLanguage.GetLangText("Status_ReplicationAbort");
								}
							});
							Repli_Now_cnt = 0;
						}
					}
					else
					{
						this.Invoke((MethodInvoker)delegate
						{
							m_GridReplicationList.Rows[Repli_Now_cnt].Cells[0].Value = cLanguage.GetLangText("Status_ReplicationRunning");
						});

						// success starts true. If an abort arrives before the first attempt, this
						// row is briefly marked complete and then overwritten by the abort loop
						// below, which starts at this row.
						bool success = true;
						// Retries are counted in addition to the first attempt. For example, a
						// MaxRetry of 2 gives 3 rsync runs at most. An abort ends the attempts.
						int tryMax = RsyncModule.RsyncSetting.MaxRetry + 1;
						for (int tryCnt = 0; tryCnt < tryMax && thread_flag; tryCnt++)
						{
							try
							{
								// rsync starts with no window and only stderr redirected, read as
								// UTF-8. The same command string is reused on each retry.
								rsync_end = true;
								Process rsyncProc = new Process();
								rsyncProc.StartInfo.FileName = RsyncModule.RsyncSetting.Rsync_Path;
								rsyncProc.StartInfo.CreateNoWindow = true;
								rsyncProc.StartInfo.UseShellExecute = false;
								rsyncProc.StartInfo.RedirectStandardInput = false;
								rsyncProc.StartInfo.RedirectStandardOutput = false;
								rsyncProc.StartInfo.RedirectStandardError = true;
								rsyncProc.StartInfo.StandardErrorEncoding = Encoding.UTF8;
								rsyncProc.StartInfo.Arguments = command;
								rsyncProc.Start();

								//エラー出力読み込み
								error = rsyncProc.StandardError;
								// stderr is drained on a separate thread while this thread polls
								// HasExited every 500 ms. If an abort is seen, the process is
								// killed and polling continues until the exit is observed.
								Thread readThread = new Thread(new ThreadStart(Error_Stream_Read));
								readThread.Start();

								while (!rsyncProc.HasExited)
								{
									System.Threading.Thread.Sleep(500);
									if (!thread_flag)
									{
										rsync_end = false;
										rsyncProc.Kill();
									}
									rsyncProc.Refresh();
								}
								// The reader gets 200 ms to finish after rsync exits before it is
								// aborted.
								if (!readThread.Join(200))
								{
									readThread.Abort();
								}
								rsyncProc.Dispose();

								// Any stderr output goes to Error_Code_Check, and a true result
								// still counts as success. A false result waits RetryInterval
								// seconds before the next attempt; for example, 5 becomes 5000 ms.
								// The timer sits in the sleeptimer field so an abort click can
								// break the wait, and it is started only if no abort has already
								// arrived.
								if (error_log.Length > 0)
								{
									success = Rsync_Com.Error_Code_Check(error_log, srcPath, targetPath, EventStr);
									if (success)
									{
										break;
									}
									//リトライ間隔待機
									sleeptimer = null;
									sleeptimer = new RsyncModule.SleepTimer();
									int interval = RsyncModule.RsyncSetting.RetryInterval * 1000;
									sleeptimer.SetTimer(interval);
									if (thread_flag)
									{
										sleeptimer.StartTimer();
									}
									sleeptimer.ClearTimer();
									sleeptimer = null;
									continue;
								}
								// An exit with empty stderr counts as success and ends the
								// retries.
								success = true;
								break;
							}
							catch
							{
								// An exception during an attempt counts as a failure. The next
								// attempt follows immediately, without the retry wait.
								success = false;
							}
						}

						if (!success)
						{
							this.Invoke((MethodInvoker)delegate
							{
								m_GridReplicationList.Rows[Repli_Now_cnt].Cells[0].Value = cLanguage.GetLangText("Status_ReplicationError");
							});
							LCD_flag++;
							Repli_Err_cnt++;
						}
						else
						{
							this.Invoke((MethodInvoker)delegate
							{
								m_GridReplicationList.Rows[Repli_Now_cnt].Cells[0].Value = cLanguage.GetLangText("Status_ReplicationComplete");
							});
						}

						// After an abort, every row from the current one to the end is marked
						// aborted, overriding the result just written. Otherwise the first failure
						// of the run calls the LCD display.
						if (!thread_flag)
						{
							this.Invoke((MethodInvoker)delegate
							{
								for (int i = Repli_Now_cnt; i < Repli_Set_cnt; i++)
								{
									m_GridReplicationList.Rows[i].Cells[0].Value = cLanguage.GetLangText("Status_ReplicationAbort");
								}
							});
						}
						else if (LCD_flag == 1)
						{
							RsyncModule.LCD_Display.LCD_Error_display();
						}
						// The cursor advances after every attempted row, including an aborted one.
						// Once thread_flag is false the loop idles, so the completion block does
						// not run.
						Repli_Now_cnt++;
					}
				}
			}
		}

		private void Error_Stream_Read()
		{
			// Blocks until rsync closes stderr and passes the whole text back through the static
			// field.
			error_log = error.ReadToEnd();
		}
		#endregion

		//===============================================
		// 関数
		//===============================================
		#region 関数
		private void m_IpReflesh()
		{
			//現在登録されているIpAddressが何かを表示する目的のみ
			DataList ListObj = new DataList(cLanguage);
			// The list is rebuilt from what DataList reads. Besides startup, it is called after a
			// failed write so the view matches the stored addresses again.
			List<string> IpAddress = new List<string>();

			ListObj.IpAddress_read(ref IpAddress);

			if (m_LstTargetIpList.Items.Count > 0)
			{
				m_LstTargetIpList.Items.Clear();
			}

			foreach (string ip in IpAddress)
			{
				ListViewItem lvitem = new ListViewItem(ip);
				m_LstTargetIpList.Items.Add(lvitem);
				m_LstTargetIpList.Update();
			}
		}
		private void m_BackupListReflesh()
		{
			// The top visible index and the selected task names are saved before the reload so
			// both can be restored. Selection is restored by name, so rows sharing a name are all
			// reselected.
			int idx = 0;
			if (m_LstBackupTaskList.TopItem != null)
			{
				idx = m_LstBackupTaskList.TopItem.Index;
			}
			List<string> selectedItemText=null;
			if (m_LstBackupTaskList.SelectedItems.Count != 0)
			{
				selectedItemText = new List<string>();
				foreach (ListViewItem lv in m_LstBackupTaskList.SelectedItems)
				{
					selectedItemText.Add(lv.Text);
				}
			}

			m_ListObj.Backup_List_Read(false);

			if (m_LstBackupTaskList.Items.Count > 0)
			{
				m_LstBackupTaskList.Items.Clear();
			}

			m_LstBackupTaskList.BeginUpdate();							//リストビュー再描画一時停止

			// The task list has 32 fixed slots, and a slot with a null TaskName is skipped.
			// Schedule or mode strings outside the switch cases leave that column as a null
			// subitem.
			for (int i = 0; i < 32; i++)
			{
				if (m_ListObj.BackupTask_List[i].TaskName != null)
				{
					TaskScheduler task = new TaskScheduler();
					ListViewItem lv = new ListViewItem(m_ListObj.BackupTask_List[i].TaskName);
						string chk = null;
						switch (m_ListObj.BackupTask_List[i].Schedul_Mode)
						{
							case "Day_Interval":
								chk = cLanguage.GetLangText("Drop_BackupTask_SchedulMode_Day");
								break;
							case "Week_Interval":
								chk = cLanguage.GetLangText("Drop_BackupTask_SchedulMode_Week");
								break;
							case "Month_Interval":
								chk = cLanguage.GetLangText("Drop_BackupTask_SchedulMode_Month");
								break;
							case "Once_execute":
								chk = cLanguage.GetLangText("Drop_BackupTask_SchedulMode_Once");
								break;
							case "Now_execute":
								chk = cLanguage.GetLangText("Drop_BackupTask_SchedulMode_Now");
								break;
							default:
								break;
						}
						lv.SubItems.Add(chk);
					lv.SubItems.Add(m_ListObj.BackupTask_List[i].Save_Date);
					lv.SubItems.Add(m_ListObj.BackupTask_List[i].Execute_Time);
					chk = null;
					switch (m_ListObj.BackupTask_List[i].Rsync_Mode)
					{
						case "Overwrite_Inc":
							chk = cLanguage.GetLangText("Drop_BackupTask_IncreMode");
							break;
						case "Overwrite_Diff":
							chk = cLanguage.GetLangText("Drop_BackupTask_DifferentMode");
							break;
						case "Normal_Backup":
							chk = cLanguage.GetLangText("Drop_BackupTask_NormalMode");
							break;
						default:
							break;
					}
					lv.SubItems.Add(chk);
					string status = null;
					// The status depends on the task name and its Error_Retry value. Both error
					// states share one text, and "nothing" and "get error" share another.
					switch (task.GetTaskStatus(m_ListObj.BackupTask_List[i].TaskName, m_ListObj.BackupTask_List[i].Error_Retry))
					{
						case TaskScheduler.BackupTaskStatus.Task_Wait:
							status = cLanguage.GetLangText("Status_BackupWait");
							break;
						case TaskScheduler.BackupTaskStatus.Task_Run:
							status = cLanguage.GetLangText("Status_BackupRunning");
							break;
						case TaskScheduler.BackupTaskStatus.Task_Success_End:
							status = cLanguage.GetLangText("Status_BackupSuccessStop");
							break;
						case TaskScheduler.BackupTaskStatus.Task_Success_Ready:
							status = cLanguage.GetLangText("Status_BackupSuccessReady");
							break;
						case TaskScheduler.BackupTaskStatus.Task_Error_End:
						case TaskScheduler.BackupTaskStatus.Task_Error_Ready:
							status = cLanguage.GetLangText("Status_BackupErrorStop");
							break;
						case TaskScheduler.BackupTaskStatus.Task_Nothing:
						case TaskScheduler.BackupTaskStatus.Task_GetError:
							status = cLanguage.GetLangText("Status_BackupNothing");
							break;
						default:
							break;
					}
					lv.SubItems.Add(status);

					m_LstBackupTaskList.Items.Add(lv);
				}
			}
			//スクロールを戻す
			for (int j = 0; j < m_LstBackupTaskList.Items.Count; j++)
			{
				// Scrolls item by item until the top item matches the saved index. If it never
				// matches, the view ends scrolled to the last item.
				m_LstBackupTaskList.EnsureVisible(j);
				if (m_LstBackupTaskList.TopItem.Index == idx)
				{
					break;
				}
			}

			if (selectedItemText != null)
			{
				for (int n = 0; n < m_LstBackupTaskList.Items.Count; n++)
				{
					for (int k = 0; k < selectedItemText.Count; k++)
					{
						if (selectedItemText[k] == m_LstBackupTaskList.Items[n].Text)
						{
							m_LstBackupTaskList.Items[n].Selected = true;
						}
					}
				}
			}

			//リスト再描画再開
			//非表示なのでwait入れないと記号が表示される
			System.Threading.Thread.Sleep(250);
			m_LstBackupTaskList.EndUpdate();
		}

		private void m_TabCtrlMainSetting_SelectedIndexChanged(object sender, EventArgs e)
		{
			//本関数が呼ばれる時は、必ずしもタブが切り替わったときとは限らない。呼ばれない可能性もある
		}

		private void m_TpgGeneral_Enter(object sender, EventArgs e)
		{
			// Leaving for this tab hides the progress bar, stops status polling and clears
			// replication_flag so the replication grid reloads on its next entry.
			m_ProgBarReplication.Visible = false;
			replication_flag = false;
			timerReadFile.Enabled = false;
		}

		private void m_TpgBackup_Enter(object sender, EventArgs e)
		{
			// The task list is reread from storage on every entry to the backup tab.
			m_BackupListReflesh();
			m_ProgBarReplication.Visible = false;
			replication_flag = false;
			timerReadFile.Enabled = false;
		}

		private void m_TpgReplication_Enter(object sender, EventArgs e)
		{
			//Replicationタブが表示されたときの初回ロードのみ処理する
			if (replication_flag) return;
			
			// This runs only on the first entry after another tab was shown. Share discovery runs
			// under a wait dialog so column 2's combobox can be rebuilt with the discovered share
			// names.
			List<HostIpAddressPare>	SearchResultList = new List<HostIpAddressPare>();

			m_ProgBarReplication.Visible = true;
			ls_sonar_share_wait(ref SearchResultList,false);

			//最後の列を削除
			m_GridReplicationList.Columns.RemoveAt(2);

			// A combobox cell can only hold a value from its Items, so the destination column is
			// recreated from the discovery results before the rows are loaded.
			DataGridViewComboBoxColumn comboboxColumn = new DataGridViewComboBoxColumn();
			comboboxColumn.MinimumWidth = 100;
			comboboxColumn.HeaderText = cLanguage.GetLangText("Column_ReplicationRecive");
			foreach (HostIpAddressPare HostFolder in SearchResultList)
			{
				comboboxColumn.Items.Add(HostFolder.m_StrHostFolder);
			}
			m_GridReplicationList.Columns.Add(comboboxColumn);

			m_Replication_Load(SearchResultList);
			// Apply and resync are enabled only when every counted row has both paths.
			m_TBtnApply.Enabled = VerifyCellData();
			m_TBtnResync.Enabled = VerifyCellData();

			//レプリケーション配置内容変換処理終了
			replication_flag = true;

			//今のリスト行数
			Repli_Set_cnt = (m_GridReplicationList.RowCount)-1;
			//リストの最後の行が途中までしか記入してないとき、行数を足さない。
			if (m_GridReplicationList.RowCount == 32)
			{
				// Example: 32 rows give a count of 31. If row 31 holds either path, all 32 rows
				// are counted.
				if (Delete_VerifyCellData(Repli_Set_cnt) == true)
				{
					Repli_Set_cnt = m_GridReplicationList.RowCount;
				}
			}

			ServiceController Serviceobj = new ServiceController("Replication");

			string resultLText;
			int i;
			try{
				// The initial status for every counted row comes from the service state. Any
				// exception shows a message, but the status timer is still enabled below.
				if (Serviceobj.Status == ServiceControllerStatus.Running)
				{
					resultLText = cLanguage.GetLangText("Status_ReplicationSync");
				}
				else
				{
					resultLText = cLanguage.GetLangText("Status_ReplicationStop");
				}
				for (i = 0; i < Repli_Set_cnt; i++)
				{
					m_GridReplicationList.Rows[i].Cells[0].Value = resultLText;
				}
				m_Replication_StatusChange();

			}
			catch (Exception fail)
			{
				MessageBox.Show(cLanguage.GetLangText("Msg_Error_37")+ "\r\n" + fail.Message, cLanguage.GetLangText("Msg_Title_Error"), MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
			timerReadFile.Enabled = true;
		}
		/// <summary>
		/// レプリケーションリスト表示中に状態が終了に置き換わった場合に実行。
		/// </summary>
		private void m_Replication_StatusChange()
		{
			//３秒毎（フォームプロパティのにあるタイマー参照）

			ServiceController Serviceobj = new ServiceController("Replication");
			// Runs on tab load and on every timer tick. A failed status read shows an error and
			// stops the timer. Rows keep their current text when no error is reported.
			try
			{
				bool ret = false;
				List<int> errorIndexlist = null;
				if (Serviceobj.Status == ServiceControllerStatus.Running)
				{
					//リプケーション失敗の有無
					if (m_ListObj.Replication_Status_Read(ref ret, ref errorIndexlist, DataList.ReplicationStatus.SystemError) == false)
					{
						MessageBox.Show(cLanguage.GetLangText("Msg_Error_39"), cLanguage.GetLangText("Msg_Title_Error"), MessageBoxButtons.OK, MessageBoxIcon.Error);
						timerReadFile.Enabled = false;
						return;
					}

					if (ret == true)
					{
						//配置したやつ全てに出る
						if (errorIndexlist[0] == -1)
						{
							for (int row = 0; row < Repli_Set_cnt; row++)
							{
								m_GridReplicationList.Rows[row].Cells[0].Value = cLanguage.GetLangText("Status_ReplicationSyncError");
							}
						}
						return;
					}
					if (m_ListObj.Replication_Status_Read(ref ret, ref errorIndexlist, DataList.ReplicationStatus.TaskError) == false)
					{
						MessageBox.Show(cLanguage.GetLangText("Msg_Error_39"), cLanguage.GetLangText("Msg_Title_Error"), MessageBoxButtons.OK, MessageBoxIcon.Error);
						timerReadFile.Enabled = false;
						return;
					}

					// Task errors repaint only the rows whose indexes appear in the returned list.
					if (ret == true)
					{
						//エラーのあった行の文字列を書き換え
						for (int row = 0; row < Repli_Set_cnt; row++)
						{
							if (errorIndexlist.Contains(row) == true)
							{
								m_GridReplicationList.Rows[row].Cells[0].Value = cLanguage.GetLangText("Status_ReplicationSyncError");
							}
						}
						return;
					}
				}
				else
				{
					// When the service is not running, every counted row shows stopped.
					for (int i = 0; i < Repli_Set_cnt; i++)
					{
						m_GridReplicationList.Rows[i].Cells[0].Value = cLanguage.GetLangText("Status_ReplicationStop");
					}
				}
			}
			catch (Exception ex)
			{
				MessageBox.Show(cLanguage.GetLangText("Msg_Error_37") + "\r\n" + ex.Message, cLanguage.GetLangText("Msg_Title_Error"), MessageBoxButtons.OK, MessageBoxIcon.Error);
				timerReadFile.Enabled = false;
			}
		}

		private void m_Replication_Load(List<HostIpAddressPare> Host_Folder)
		{
			// Each stored pair becomes a row with an empty status and the stored source path. The
			// destination loop stops at the first discovered share whose name matches, with that
			// name filled. Each non-matching share resets the destination to null, and a null
			// leaves the share name gathered into one error message.
			List<BackupFolderPare> BackupFolderList = new List<BackupFolderPare>();
			DataList data = new DataList(cLanguage);


			data.Replication_List_Read(ref BackupFolderList);


			//タブが選択されるたびにリストを初期化
			if (m_GridReplicationList.Rows.Count > 0)
			{
				m_GridReplicationList.Rows.Clear();
			}

				if (BackupFolderList != null)
				{
					string msg = null;
					//リストをリプレーション画面に表示
					string[] strData = new string[3];
					foreach (BackupFolderPare item in BackupFolderList)
					{
						strData[0] = "";	//ステータス
						strData[1] = item.m_StrMyFolderPath;
						//レプリケーション設定ディレクトリの存在確認
						foreach (HostIpAddressPare HostFolder in Host_Folder)
						{
							if (HostFolder.m_StrHostFolder == item.m_StrSendHostName)
							{
								strData[2] = item.m_StrSendHostName;
								break;
							}
							else
							{
								strData[2] = null;
							}
						}
						m_GridReplicationList.Rows.Add(strData);
						if (strData[2] == null)
						{
							msg = msg + item.m_StrSendHostName + "\r\n";
						}

					}

					//上限行数を超えたら追加させない
					if (m_GridReplicationList.Rows.Count > 32)
					{
						// Above 32 rows the new-row placeholder is turned off, so no further rows
						// can be typed.
						m_GridReplicationList.AllowUserToAddRows = false;
					}
					else
					{
						m_GridReplicationList.AllowUserToAddRows = true;
					}
					//検出されなかったディレクトリを通知
					if (msg != null)
					{
						MessageBox.Show(cLanguage.GetLangText("Msg_Error_01") + "\r\n" + msg, cLanguage.GetLangText("Msg_Title_Error"), MessageBoxButtons.OK, MessageBoxIcon.Error);					
					}
				}
		}

		//----------------------------------
		//  バックアップタスク
		//----------------------------------
		#region バックアップタスク
		private void m_PMItemAddTask_Click(object sender, EventArgs e)
		{
			AddTask();
		}

		private void m_PMItemEditTask_Click(object sender, EventArgs e)
		{
			EditTask();
		}

		private void m_PMItemDeleteTask_Click(object sender, EventArgs e)
		{
			DelTask();
		}

		private void m_TBtnAddTask_Click(object sender, EventArgs e)
		{
			AddTask();
		}

		private void m_TBtnEditTask_Click(object sender, EventArgs e)
		{
			EditTask();
		}

		private void m_TBtnDelTask_Click(object sender, EventArgs e)
		{
			DelTask();
		}

		private void AddTask()
		{
			//登録上限
			if (m_LstBackupTaskList.Items.Count >= 32)
			{
				return;
			}
			List<HostIpAddressPare> SearchResultList = new List<HostIpAddressPare>();
			ls_sonar_share_wait(ref SearchResultList, true);

			using (DlgSettingBackupMode dlgobj = new DlgSettingBackupMode(cLanguage))
			{
				dlgobj.Task_Change_Flag = false;
				dlgobj.ShowDialog();
				if (dlgobj.Task_Save_Flag)
				{
					m_BackupListReflesh();
				}
			}
		}

		private void EditTask()
		{
			// Editing needs exactly one selected task. The task's state is read before the editor
			// opens. If it was in an error or unknown state and the edit is saved, ErrorNotify is
			// told using the task's list index.
			if (m_LstBackupTaskList.SelectedItems.Count == 0)
			{
				MessageBox.Show(cLanguage.GetLangText("Msg_Warning_01"), cLanguage.GetLangText("Msg_Title_Error"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
				return;
			}
			if (m_LstBackupTaskList.SelectedItems.Count != 1)
			{
				MessageBox.Show(cLanguage.GetLangText("Msg_Warning_02"), cLanguage.GetLangText("Msg_Title_Error"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
				return;
			}
			List<HostIpAddressPare> SearchResultList = new List<HostIpAddressPare>();
			ls_sonar_share_wait(ref SearchResultList, true);

			ListViewItem selectedItem = m_LstBackupTaskList.SelectedItems[0];
			bool errorTask = false;
			int index = m_LstBackupTaskList.SelectedItems[0].Index;
			if (index >= 0)
			{
				//エラー状態のタスクか確認
				TaskScheduler task = new TaskScheduler();
				TaskScheduler.BackupTaskStatus status = task.GetTaskStatus(selectedItem.Text, false);
				if (status == TaskScheduler.BackupTaskStatus.Task_Error_End || status == TaskScheduler.BackupTaskStatus.Task_Error_Ready || status == TaskScheduler.BackupTaskStatus.Task_Nothing || status == TaskScheduler.BackupTaskStatus.Task_GetError)
				{
					errorTask = true;
				}
			}

			using (DlgSettingBackupMode dlgobj = new DlgSettingBackupMode(cLanguage))
			{
				dlgobj.Task_Change_Flag = true;
				dlgobj.s_TaskName = selectedItem.Text;
				dlgobj.Load_TaskSet(false);
				dlgobj.ShowDialog();
				if (dlgobj.Task_Save_Flag)
				{
					if (errorTask)
					{
						RsyncModule.ErrorNotify.BackupError(true, index);
					}
					m_BackupListReflesh();
				}
			}
		}

		private void DelTask()
		{
			// Runs two passes over the selection. First, error notices are sent for tasks in an
			// error or unknown state, while list indexes still match. Then the tasks are deleted.
			if (m_LstBackupTaskList.SelectedItems.Count == 0)
			{
				MessageBox.Show(cLanguage.GetLangText("Msg_Warning_01"), cLanguage.GetLangText("Msg_Title_Error"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
				return;
			}
			//エラー状態のタスクを通知
			foreach (ListViewItem lv in m_LstBackupTaskList.SelectedItems)
			{
				int index = lv.Index;
				if (index >= 0)
				{
					TaskScheduler task = new TaskScheduler();
					TaskScheduler.BackupTaskStatus status = task.GetTaskStatus(lv.Text, false);
					if (status == TaskScheduler.BackupTaskStatus.Task_Error_End || status == TaskScheduler.BackupTaskStatus.Task_Error_Ready || status == TaskScheduler.BackupTaskStatus.Task_Nothing || status == TaskScheduler.BackupTaskStatus.Task_GetError)
					{
						RsyncModule.ErrorNotify.BackupError(true, index);
					}
				}
			}
			//タスク削除
			foreach (ListViewItem lv in m_LstBackupTaskList.SelectedItems)
			{
				// Each task's file, error-list entry and pattern folder are removed before the
				// dialog deletes the task itself. A pattern-folder failure returns at once,
				// leaving later selections and the list refresh undone.
				TeraSyncCore CoreObj = new TeraSyncCore();
				CoreObj.m_cLanguage = cLanguage;
				CoreObj.Delete_TaskFile(lv.Text);
				m_ListObj.ErrorList_Delete(lv.Text);
				if (!Pattern.Delete_PtnFolder(lv.Text, cLanguage))
				{
					MessageBox.Show(cLanguage.GetLangText("Msg_Error_36"), cLanguage.GetLangText("Msg_Title_Error"), MessageBoxButtons.OK, MessageBoxIcon.Error);
					return;
				}
				using (DlgSettingBackupMode dlgobj = new DlgSettingBackupMode(cLanguage))
				{
					dlgobj.s_TaskName = lv.Text;
					dlgobj.Load_TaskSet(true);
					dlgobj.delete_task();
				}
			}
			m_BackupListReflesh();
		}
		#endregion

		//----------------------------------
		//  ＩＰアドレス設定
		//----------------------------------
		#region ＩＰアドレス設定

		private void m_TBtnAddIp_Click(object sender, EventArgs e)
		{
			DlgSettingIpAddress dlgobj = new DlgSettingIpAddress(cLanguage);

			Point temp = Location;
			// The child dialog is offset from this form's corner by a third of its size. Example:
			// location (100, 50) and size 900 by 600 give (400, 250).
			dlgobj.m_Location = new Point((temp.X + (Size.Width / 3)), (temp.Y + (Size.Height / 3)));

			dlgobj.ShowDialog();

			if (dlgobj.Set_IpAddress_flag == true)
			{
				//同じリスト名が既に登録されているかチェック
				foreach (ListViewItem lvcheck in m_LstTargetIpList.Items)
				{
					// The duplicate check is an exact text comparison and ends the method without
					// rewriting. In every other case the list is written back, even when the
					// dialog set no address.
					if (lvcheck.Text == dlgobj.Set_IpAddress)
					{
						MessageBox.Show(cLanguage.GetLangText("Msg_Error_18"), cLanguage.GetLangText("Msg_Title_Error"), MessageBoxButtons.OK, MessageBoxIcon.Error);
						return;
					}
				}

				//リストに追加
				ListViewItem lvitem = new ListViewItem(dlgobj.Set_IpAddress);
				m_LstTargetIpList.Items.Add(lvitem);
				m_LstTargetIpList.Update();
			}
			//書き換える
			m_IpReWrite();
		}

		private void m_TBtnDeleteIp_Click(object sender, EventArgs e)
		{

			if (m_LstTargetIpList.SelectedItems.Count == 0)
			{
				MessageBox.Show(cLanguage.GetLangText("Msg_Warning_01"), cLanguage.GetLangText("Msg_Title_Error"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
				return;
			}
			// Each selected address is removed. When only one item is left, the list is cleared
			// instead. The remaining list is then saved.
			foreach (ListViewItem lv in m_LstTargetIpList.SelectedItems)
			{
				int m_lintmax;
				m_lintmax = m_LstTargetIpList.Items.Count;
				if (m_lintmax != 1)
				{
					m_LstTargetIpList.Items.Remove(lv);
				}
				else
				{
					m_LstTargetIpList.Items.Clear();
				}
			}
			m_IpReWrite();
		}



		/// <summary>
		/// 登録されているIpAddressのリストを書き換える
		/// </summary>
		private void m_IpReWrite()
		{
			DataList ListObj = new DataList(cLanguage);

			List<string> IpAddressList = new List<string>();


			//追加後のリスト情報
			foreach (ListViewItem lvitem in m_LstTargetIpList.Items)
			{
				IpAddressList.Add(lvitem.Text);
			}

			if (IpAddressList == null) return;

			// The stored list is replaced with the current items. If the write fails, the view is
			// reloaded from storage so it shows what is really saved.
			if (!ListObj.IpAddress_write(IpAddressList))
			{
				//失敗したときは表示してあったをもとに戻す
				MessageBox.Show(cLanguage.GetLangText("Msg_Error_02"), cLanguage.GetLangText("Msg_Title_Error"), MessageBoxButtons.OK, MessageBoxIcon.Error);			
				m_IpReflesh();
			}
		}

		#endregion

		//----------------------------------
		//  探索系
		//----------------------------------
		#region 探索系
		private void m_TBtnUpdateDetectedList_Click(object sender, EventArgs e)
		{
			m_ls_sonar();
		}
		void m_ls_sonar()
		{
			//ls -sonar 発行
			DlgWait_ls_sonar ls_sonarObj = new DlgWait_ls_sonar(cLanguage);

			//キャンセルボタンを押せないようにする
			ls_sonarObj.ControlBox = false;

			//ウインドウ閉じないようにする
			ls_sonar_flag = true;



			ls_sonarObj.SubMsg = cLanguage.GetLangText("Status_PleaseWait");
			ls_sonarObj.Start_Thread(false);
			ls_sonarObj.ShowDialog();


			//リストを消去
			List<IpAddressPare> Detectedlist = ls_sonarObj.IPaddress;

			if (m_LstDetectedList.Items.Count > 0)
			{
				m_LstDetectedList.Items.Clear();
			}

			//探索結果リストビュー更新
			foreach (IpAddressPare ip in Detectedlist)
			{
				ListViewItem lvitem = new ListViewItem(ip.m_StrHostName);
				lvitem.SubItems.Add(ip.m_StrIPaddress);
				m_LstDetectedList.Items.Add(lvitem);
				m_LstDetectedList.Update();
			}
			m_LstDetectedList.Update();
			ls_sonar_flag = false;
		}
		private void m_ls_sonar_share(ref List<HostIpAddressPare> Host_Folder, bool backUp)
		{
			//ls -sonar 発行
			List<IpAddressPare> Detectedlist = new List<IpAddressPare>();
			DataList dataList = new DataList(cLanguage);
			dataList.lslist_read(ref Detectedlist);
			foreach (IpAddressPare ip in Detectedlist)
			{
				if (!dataList.ls_sonar_drive(ip.m_StrIPaddress, false))
				{
					MessageBox.Show(cLanguage.GetLangText("Msg_Error_03") + "\r\nIP:" + ip.m_StrIPaddress, cLanguage.GetLangText("Msg_Title_Error"), MessageBoxButtons.OK, MessageBoxIcon.Error);
				}
			}
			dataList.dstlist_read(ref Host_Folder, Detectedlist, backUp);
		}

		/// <summary>
		/// 共有フォルダ探索（待機ダイアログ表示）
		/// </summary>
		private void ls_sonar_share_wait(ref List<HostIpAddressPare> Host_Folder, bool backUp)
		{
			// The caller's list and backUp flag go to the wait dialog's thread. The list the
			// dialog holds afterwards is handed back through the ref parameter.
			DlgWait_ls_sonar ls_sonarObj = new DlgWait_ls_sonar(cLanguage);

			//キャンセルボタンを押せないようにする
			ls_sonarObj.ControlBox = false;

			//ウインドウ閉じないようにする
			ls_sonar_flag = true;

			ls_sonarObj.Host_Folder = Host_Folder;
			ls_sonarObj.backUp = backUp;
			ls_sonarObj.SubMsg = cLanguage.GetLangText("Status_PleaseWait");
			ls_sonarObj.Start_Thread(true);
			ls_sonarObj.ShowDialog();

			Host_Folder = ls_sonarObj.Host_Folder;
			ls_sonar_flag = false;
		}

		private void m_BtnBackupSearchPassword_Click(object sender, EventArgs e)
		{
			//検索パスワードの設定ウインドウ生成
			DlgSettingSearchPassword dlgobj = new DlgSettingSearchPassword(cLanguage);
			Point temp = Location;
			dlgobj.m_Location = new Point((temp.X + (Size.Width / 3)), (temp.Y + (Size.Height / 3)));
			dlgobj.ShowDialog();

			//パスワードが変更されたら再探索
			if (dlgobj.PassChange_Flag == true)
			{
				m_ls_sonar();
			}

		}
		#endregion

		//----------------------------------
		//  ボタンクリックイベント
		//----------------------------------
		#region ボタンクリックイベント


		/// <summary>
		/// レプリケーション再同期クリックイベント
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>

		private void m_TBtnResync_Click(object sender, EventArgs e)
		{
			try
			{

				DialogResult answer;
				// The same button starts or aborts a run, depending on thread_flag.
				if (thread_flag == false)
				{
					//レプリケーション実行ボタンだったとき
					answer = MessageBox.Show(cLanguage.GetLangText("Msg_Question_02"), cLanguage.GetLangText("Msg_Title_Question"), MessageBoxButtons.OKCancel, MessageBoxIcon.Question);
					if (answer == DialogResult.OK)
					{
						//エラーログ初期化
						RsyncModule.RsyncSetting.RsyncSetting_Initialize(EventStr);

						//レプリケーション処理を停止させる
						ServiceController Serviceobj = new ServiceController("Replication");
						// The service must be fully stopped before rsync runs. If it returns to
						// Running while waiting, Stop is sent again after 3 seconds. A Stop that
						// throws cancels the whole resync.
						if (Serviceobj.Status != ServiceControllerStatus.Stopped)
						{
							try
							{
								Serviceobj.Stop();
							}
							catch
							{
								MessageBox.Show(cLanguage.GetLangText("Msg_Error_04"), cLanguage.GetLangText("Msg_Title_Error"), MessageBoxButtons.OK, MessageBoxIcon.Error);
								return;
							}

							while (Serviceobj.Status != ServiceControllerStatus.Stopped)
							{
								Serviceobj.Refresh();
								if (Serviceobj.Status == ServiceControllerStatus.Running)
								{
									System.Threading.Thread.Sleep(3000);
									try
									{
										Serviceobj.Stop();
									}
									catch
									{
										MessageBox.Show(cLanguage.GetLangText("Msg_Error_04"), cLanguage.GetLangText("Msg_Title_Error"), MessageBoxButtons.OK, MessageBoxIcon.Error);
										return;
									}
								}
								System.Threading.Thread.Sleep(500);
							}
						}

						//二重処理防止色々
						m_ProgBarReplication.Style = ProgressBarStyle.Marquee;
						m_TBtnResync.Text = cLanguage.GetLangText("Bottun_ReSynchroReplicationStop");
						// The cursor and row count are set before thread_flag turns true, because
						// the worker reads them as soon as it sees the flag, within about 500 ms.
						Repli_Now_cnt = 0;
						Repli_Set_cnt = (m_GridReplicationList.RowCount)-1;
						//リストの最後の行が途中までしか記入してないときもリストに置かれてるはずなので行数を足す。
						if (m_GridReplicationList.RowCount == 32)
						{
							if (VerifyCellData(Repli_Set_cnt) == true)
							{
								Repli_Set_cnt = m_GridReplicationList.RowCount;
							}
						}
						for (int i = 0; i < Repli_Set_cnt; i++)
						{
							m_GridReplicationList.Rows[i].Cells[0].Value = cLanguage.GetLangText("Status_ReplicationReSync");
						}
						// Both flags are raised here. Every control that could change the grid is
						// disabled, while resync stays enabled so it can act as the stop button.
						// The error counters and the LCD are reset for the new run.
						Rsync_Com.thread_flag = true;
						thread_flag = true;
						timerReadFile.Enabled = false;
						m_BtnOk.Enabled = false;
						m_GridReplicationList.Enabled = false;
						m_TBtnApply.Enabled = false;
						m_TBtnDeleteReplicationRecord.Enabled = false;
						m_TBtnResync.Enabled = true;
						LCD_flag = 0;
						Repli_Err_cnt = 0;
						RsyncModule.LCD_Display.LCD_Error_clear();
					}
				}
				else if (thread_flag == true)
				{
					//レプリケーション中止ボタンだったとき
					answer = MessageBox.Show(cLanguage.GetLangText("Msg_Question_03"), cLanguage.GetLangText("Msg_Title_Question"), MessageBoxButtons.OKCancel, MessageBoxIcon.Question);
					if (answer == DialogResult.OK)
					{
						// The flags are cleared before the wait is broken, so the woken worker sees
						// the abort.
						Rsync_Com.thread_flag = false;
						thread_flag = false;

						//リトライ待機中のスリープタイマーを解除する
						try
						{
							// The lock uses the same sleeptimer object the worker is waiting on.
							// Breaking that wait lets the worker see the abort without sitting out
							// the retry interval.
							if (sleeptimer != null)
							{
								lock (sleeptimer)
								{
									sleeptimer.timerBreak();
								}
							}

						}
						catch (Exception ex)
						{
							RsyncModule.EventUtil.Error(EventStr.Error_Source_Names, EventStr.EventID_5000[4] + "\r\n" + ex.Message, 5004);
						}

						m_ProgBarReplication.Style = ProgressBarStyle.Blocks;

						// Blocks the UI thread for one second before the controls are re-enabled.
						// The worker's completion block does not run after an abort, so the
						// controls are restored here.
						System.Threading.Thread.Sleep(1000);


						m_GridReplicationList.Enabled = true;
						m_TabCtrlMainSetting.Enabled = true;
						m_TBtnApply.Enabled = true;
						m_BtnOk.Enabled = true;
						m_TBtnDeleteReplicationRecord.Enabled = true;
						m_TBtnResync.Text = cLanguage.GetLangText("Bottun_ReSynchroReplicationList");
					}
				}
			}
			catch (Exception ex)
			{
				MessageBox.Show(cLanguage.GetLangText("Msg_Error_37") + "\r\n" + ex.Message, cLanguage.GetLangText("Msg_Title_Error"), MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		private void DlgMainSetting_Shown(object sender, EventArgs e)
		{
		}

		#endregion


		//==================================================
		//データグリッド関係
		//==================================================
		#region データグリッド関係

		//----------------------------------
		//  レプリケーション設定ボタン
		//----------------------------------
		#region レプリケーション設定ボタン

		//削除ボタン
		private void m_TBtnDeleteReplicationRecord_Click(object sender, EventArgs e)
		{
			if (m_GridReplicationList.SelectedRows.Count == 0)
			{
				MessageBox.Show(cLanguage.GetLangText("Msg_Warning_01"), cLanguage.GetLangText("Msg_Title_Error"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
				return;
			}

			// The new-row placeholder cannot be removed and is skipped. Removing rows disables
			// resync and stops polling, which marks the grid as having unsaved changes.
			foreach (DataGridViewRow offsetItem in m_GridReplicationList.SelectedRows)
			{
				if (m_GridReplicationList.Rows[offsetItem.Index].IsNewRow == false)
				{
					m_GridReplicationList.Rows.Remove(offsetItem);
				}
			}
			m_TBtnApply.Enabled = VerifyCellData();
			m_TBtnResync.Enabled = false;
			timerReadFile.Enabled = false;
			
			//リスト確認（リストが最後まで全て記入してないのに最後の行が消されたら挿入可能になる。）
			if (m_GridReplicationList.Rows.Count < 31)
			{
				m_GridReplicationList.AllowUserToAddRows = true;
			}
			else if (m_GridReplicationList.Rows.Count == 31)
			{
				if (Delete_VerifyCellData(30) == false)
				{
					DataGridViewRow selectNewRow = m_GridReplicationList.Rows[m_GridReplicationList.Rows.Count - 1];
					if (selectNewRow.IsNewRow == false)
					{
						m_GridReplicationList.Rows.Remove(selectNewRow);
						m_GridReplicationList.AllowUserToAddRows = true;
					}
				}
				else
				{
					m_GridReplicationList.Rows.Add();
				}
			}
		}

		private void m_GridRepliFolderList_CellValueChanged(object sender, DataGridViewCellEventArgs e)
		{
			int rowNum = e.RowIndex;
			if (rowNum < 0)
			{
				//見出しを選択したとき
				return;
			}

			// Also wired to CellEndEdit. Apply is allowed only when every counted row is complete
			// and no run is active.
			if (VerifyCellData() == true)
			{
				m_TBtnApply.Enabled = true;
			}
			else
			{
				m_TBtnApply.Enabled = false;
			}
			if (thread_flag == true)
			{
				m_TBtnApply.Enabled = false;
			}
			// At 32 or more rows, including the placeholder, adding is turned off. Below 31 it is
			// turned back on, and at exactly 31 the setting is left unchanged.
			if (m_GridReplicationList.Rows.Count > 31)
			{
				m_GridReplicationList.AllowUserToAddRows = false;
				if (m_GridReplicationList.Rows.Count < 32)
				{
					m_GridReplicationList.Rows.Add();
					m_GridReplicationList.Rows[m_GridReplicationList.Rows.Count - 2].Cells[0].Value = cLanguage.GetLangText("Status_ReplicationEdit");
				}
			}
			else if (m_GridReplicationList.Rows.Count < 31)
			{
				m_GridReplicationList.AllowUserToAddRows = true;
			}
		}

		private void m_GridRepliFolderList_CellValidating(object sender, DataGridViewCellValidatingEventArgs e)
		{
			if (e.FormattedValue == null)
			{
				return;
			}

			// Edits to the path columns are compared as strings, with null treated as "". A real
			// change marks the row as edited, stops polling and disables resync; together with
			// replication_flag that marks unsaved edits. Row index 30 is marked only when adding
			// is turned off.
			if (thread_flag == false)
			{
				DataGridView dgv = (DataGridView)sender;
				//ステータス列は対象外
				if (dgv.CurrentCell.ColumnIndex < 1)
				{
					return;
				}
				string oldValue = (string)dgv.CurrentCell.Value;
				string newValue = (string)e.FormattedValue;
				if (oldValue == null)
				{
					oldValue = "";
				}
				if (newValue == null)
				{
					newValue = "";
				}
				if (oldValue != newValue)
				{
					if (dgv.CurrentRow.Index != 30)
					{
						m_GridReplicationList.Rows[dgv.CurrentRow.Index].Cells[0].Value = cLanguage.GetLangText("Status_ReplicationEdit");
					}
					else if (!dgv.AllowUserToAddRows)
					{
						m_GridReplicationList.Rows[dgv.CurrentRow.Index].Cells[0].Value = cLanguage.GetLangText("Status_ReplicationEdit");
					}

					timerReadFile.Enabled = false;
					m_TBtnResync.Enabled = false;
				}
			}
		}
		#endregion
		#region リストビュー行数処理
		private void m_GridBackupFolderList_RowsAdded(object sender, DataGridViewRowsAddedEventArgs e)
		{
			//行が増えた時
			m_TBtnDeleteReplicationRecord.Enabled = !IsFolderListEmpty;
		}

		private void m_GridBackupFolderList_RowsRemoved(object sender, DataGridViewRowsRemovedEventArgs e)
		{
			//行が減った時
			m_TBtnDeleteReplicationRecord.Enabled = !IsFolderListEmpty;
		}
		#endregion

		#region 書き込み確認関連
		private bool VerifyCellData()
		{
			//今のリスト行数
			int rowLineSet = m_GridReplicationList.Rows.Count;
			//リストの最後の行だけ書かれているとき、カウントが+１足される。
			if (rowLineSet == 32)
			{
				rowLineSet++;
			}

			if (rowLineSet < 0)
			{
				return false;
			}
			else if ((rowLineSet == 1) || (rowLineSet == 0))
			{
				return true;
			}

			bool Repli_OK = true;
			for (int rowLineLoop = 0; rowLineLoop < (rowLineSet - 1); rowLineLoop++)
			{
				bool rec = VerifyCellData(rowLineLoop);
				if (rec == true) continue;

				// Row 31 counts as fine when it is entirely empty and every earlier row passed.
				if ((rowLineLoop == (32-1)) && (Repli_OK == true))
				{
					if (Delete_VerifyCellData(rowLineLoop) == false)
					{
						continue;
					}
				}
				Repli_OK = false;
			}
			return Repli_OK;
		}

		private bool VerifyCellData(int rowindex)
		{
			// A row is complete only when both the source and destination cells hold non-empty
			// text.
			bool Repli_OK = true;
			//今チェックする行
			DataGridViewRow RepliLine = m_GridReplicationList.Rows[rowindex];
			//リストが送り送り元がどちらか空白のときにエラー
			if (RepliLine.Cells[1].Value == null)
			{
				Repli_OK = false;
			}
			else if (String.IsNullOrEmpty((RepliLine.Cells[1].Value).ToString()))
			{
				Repli_OK = false;
			}

			if (RepliLine.Cells[2].Value == null)
			{
				Repli_OK = false;
			}
			else if (String.IsNullOrEmpty((RepliLine.Cells[2].Value).ToString()))
			{
				Repli_OK = false;
			}
			return Repli_OK;
		}
		private bool Delete_VerifyCellData(int rowindex)
		{
			// True when either path cell holds text. This is used to decide whether a partly
			// filled last row is counted.
			bool Repli_OK = false;
			//今チェックする行
			DataGridViewRow RepliLine = m_GridReplicationList.Rows[rowindex];
			//送り元・送り先のどちらかが記入されていればtrue
			if (RepliLine.Cells[1].Value != null)
			{
				if (!String.IsNullOrEmpty((RepliLine.Cells[1].Value).ToString()))
				{
					Repli_OK = true;
				}
			}

			if (RepliLine.Cells[2].Value != null)
			{
				if (!String.IsNullOrEmpty((RepliLine.Cells[2].Value).ToString()))
				{
					Repli_OK = true;
				}
			}
			return Repli_OK;
		}
		#endregion
		#region リストビュー行番号

		private void m_GridRepliFolderList_CellPainting(object sender, DataGridViewCellPaintingEventArgs e)
		{
			// Column index -1 is the row header. The default header is painted first, then the
			// 1-based row number is drawn right-aligned, inset 2 pixels. Handled stops the default
			// painting from drawing over it.
			if (e.ColumnIndex < 0)
			{
				if (e.RowIndex >= 0)
				{
					e.Paint(e.ClipBounds, DataGridViewPaintParts.All);

					Rectangle indexRect = e.CellBounds;
					indexRect.Inflate(-2, -2);
					TextRenderer.DrawText(e.Graphics,
						(e.RowIndex + 1).ToString(),
						e.CellStyle.Font,
						indexRect,
						e.CellStyle.ForeColor,
						TextFormatFlags.Right | TextFormatFlags.VerticalCenter);
					e.Handled = true;
				}
			}
		}
		#endregion

		private void m_TBtnApply_Click(object sender, EventArgs e)
		{
			//このままでは書き込み中に、表示がオフになって「Value '1' is not valid for 'TabIndex'.」が出てしまう。
			m_GridReplicationList.EndEdit();
			//リストボタンを押した場所にカーソルを移動する。上の行でもｏｋ
			m_TabCtrlMainSetting.Focus();
			DialogResult answer;
			answer = MessageBox.Show(cLanguage.GetLangText("Msg_Question_01"), cLanguage.GetLangText("Msg_Title_Question"), MessageBoxButtons.OKCancel, MessageBoxIcon.Question);
			if (answer == DialogResult.OK)
			{
				// Status polling stays off while the list is written and the service restarts.
				bool readok = m_Replication_Write();

				timerReadFile.Enabled = false;
				if (readok == true)
				{
					//待ったをかける
					DlgWait_ls_sonar ls_sonarObj = new DlgWait_ls_sonar(cLanguage);
					//キャンセルボタンを押せないようにする
					ls_sonarObj.ControlBox = false;
					ls_sonarObj.SubMsg = cLanguage.GetLangText("Status_PleaseWait");
					// The wait dialog restarts replication and reports the outcome through
					// restartSucceeded.
					ls_sonarObj.ReStart_Thread();
					ls_sonarObj.ShowDialog();

					//リストの最後の行が途中までしか記入してないときは強制的に加えていたので、加える前の数を探す
					Repli_Set_cnt = (m_GridReplicationList.RowCount)-1;
					if (m_GridReplicationList.RowCount == 32)
					{
						if (VerifyCellData(Repli_Set_cnt) == true)
						{
							Repli_Set_cnt = m_GridReplicationList.RowCount;
						}
					}
					// A restart that the wait dialog reports as succeeded marks every row as
					// synchronising and clears the LCD. Otherwise every row shows stopped.
					if (ls_sonarObj.restartSucceeded == true)
					{
						for (int i = 0; i < Repli_Set_cnt; i++)
						{
							m_GridReplicationList.Rows[i].Cells[0].Value = cLanguage.GetLangText("Status_ReplicationSync");
						}
						RsyncModule.LCD_Display.LCD_Error_clear();
					}
					else
					{
						for (int i = 0; i < Repli_Set_cnt; i++)
						{
							m_GridReplicationList.Rows[i].Cells[0].Value = cLanguage.GetLangText("Status_ReplicationStop");
						}
					}

					// Below 32 rows, the row at index Repli_Set_cnt is the placeholder, and its
					// status is blanked when its source is "".
					if (m_GridReplicationList.RowCount != 32)
					{
						string HostFolder_text = (string)m_GridReplicationList.Rows[Repli_Set_cnt].Cells[1].Value;
						//未記入の行はステータスを空にする
						if (HostFolder_text == "")
						{
							m_GridReplicationList.Rows[Repli_Set_cnt].Cells[0].Value = "";
						}
					}

					timerReadFile.Enabled = true;
				}
				// A successful write re-enables resync, which also clears the unsaved-edits state
				// checked on tab switch and close.
				m_TBtnResync.Enabled = readok;
			}


		}

		private bool m_Replication_Write()
		{
			DataList dataList = new DataList(cLanguage);
			List<BackupFolderPare> BackupFolderList = new List<BackupFolderPare>();

			string srcPath = "";
			string targetPath = "";

			// Only complete rows are saved, and a partly filled last row is left out. Source paths
			// are normalized with GetExactPathName before saving.
			int rowLineSet = m_GridReplicationList.Rows.Count;
			if (rowLineSet <= 0)
			{
				return false;
			}

			//最後のセルが編集中かつ途中までしか記入してないときはリストに登録しない
			if (VerifyCellData(rowLineSet - 1) == false)
			{
				rowLineSet--;
			}

			//ヘッダーを含まない行数
			for (int rowLoop = 0; rowLoop < rowLineSet; rowLoop++)
			{
				srcPath = "";
				targetPath = "";
				DataGridViewRow BackupSetLine = m_GridReplicationList.Rows[rowLoop];

				if (VerifyCellData(rowLoop) == true)
				{
					srcPath = BackupSetLine.Cells[1].Value.ToString();
					targetPath = BackupSetLine.Cells[2].Value.ToString();
					srcPath = DataList.GetExactPathName(srcPath);

					BackupFolderList.Add(new BackupFolderPare(srcPath, targetPath));
				}
			}
			if (BackupFolderList.Count >= 0)
			{

				//書き込む前に、書き込める内容かどうか
				if (!dataList.WindowsPath_Check(BackupFolderList))
				{
					return false;
				}
				//書き込む前に、送信先の重複確認
				if (!dataList.DuplicateTarget_Check(BackupFolderList))
				{
					return false;
				}
				//除外制御
				if (!dataList.Exclude_Control(BackupFolderList))
				{
					return false;
				}
				//除外制御ファイル作成
				if (!dataList.Exclude_MakeFile())
				{
					return false;
				}

				//パターンファイル作成
				if (!Pattern.Create_PtnFiles(@"\exclude\Replication", false, BackupFolderList, cLanguage))
				{
					return false;
				}

				//エラー分類結果リスト消去
				dataList.ErrorListClear();


				//書き込み実行
				return dataList.Replication_List_Write(BackupFolderList);


			}
			return false;
		}

		private void m_BtnOk_Click(object sender, EventArgs e)
		{
			// Unsaved replication edits: FormClosing asks first and stops the worker only once the
			// close is confirmed.
			if ((replication_flag == true) && (m_TBtnResync.Enabled == false))
			{
				this.Close();
				return;
			}
			//スレッドにOKを渡す
			thread_end = false;
			//スレッド待機
			if (!thread_rsync.Join(10))
			{
				thread_rsync.Abort();
			}
			apli_flag = false;
			this.Close();
		}
		#endregion
		//==================================================
		//タブコントロールロール
		//==================================================
		#region タブコントロールロール

		//----------------------------------
		//  タブコントロールロールイベント
		//----------------------------------
		#region タブコントロールロールイベント
		private void FormClosing_Click(object sender, FormClosingEventArgs e)
		{
			// Unsaved grid edits require confirmation, and Cancel keeps the dialog open.
			if ((replication_flag == true) && (m_TBtnResync.Enabled == false))
			{
				DialogResult answer;
				answer = MessageBox.Show(cLanguage.GetLangText("Msg_Warning_06"), cLanguage.GetLangText("Msg_Title_Error"), MessageBoxButtons.OKCancel, MessageBoxIcon.Warning);
				//Cancelボタンのとき
				if (answer == DialogResult.Cancel)
				{
					e.Cancel = true;
					return;
				}
			}
			// apli_flag is still true only when the close did not come from the close button. In
			// that case closing is refused during discovery or a run, and otherwise the worker is
			// stopped here.
			if (apli_flag == true)
			{
				if ((ls_sonar_flag == true) || (thread_flag == true))
				{
					//検索中はフォームを閉じられないように
					e.Cancel = true;
					return;
				}
				//スレッドにOKを渡す
				thread_end = false;
				//スレッド待機
				if (!thread_rsync.Join(10))
				{
					thread_rsync.Abort();
				}
			}
		}


		/// <summary>
		/// 他のタブコントロール切り替わり前（クリック時点）に発生
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void m_TabCtrlMainSetting_Selecting(object sender, TabControlCancelEventArgs e)
		{
			// Leaving the replication tab (index 2) with unsaved edits asks for confirmation. A
			// running discovery or replication blocks switching to any tab.
			if (e.TabPageIndex != 2)
			{
				if ((replication_flag == true) && (m_TBtnResync.Enabled == false))
				{
					DialogResult answer;
					answer = MessageBox.Show(cLanguage.GetLangText("Msg_Warning_06"), cLanguage.GetLangText("Msg_Title_Error"), MessageBoxButtons.OKCancel, MessageBoxIcon.Warning);
					//Cancelボタンのとき
					if (answer == DialogResult.Cancel)
					{
						e.Cancel = true;
					}
				}
			}
			if ((ls_sonar_flag == true) || (thread_flag == true))
			{
				//検索中はタブを切り替えられないように
				e.Cancel = true;
			}
		}

		#endregion
		#endregion

		//----------------------------------
		//  入力補完処理
		//----------------------------------
		#region 入力補完処理
		private void DlgMainSetting_Load(object sender, EventArgs e)
		{

		}

		private void m_GridReplicationList_RowValidating(object sender, DataGridViewCellCancelEventArgs e)
		{

		}

		private void m_GridReplicationList_RowEnter(object sender, DataGridViewCellEventArgs e)
		{

		}
		#endregion

		//----------------------------------
		//  動作対象コントロール初期化
		//----------------------------------
		#region 動作対象コントロール初期化

		private void m_LstDetectedList_ColumnWidthChanging(object sender, ColumnWidthChangingEventArgs e)
		{
			// Column widths in both IP lists are fixed.
			e.Cancel = true;
		}

		private void m_LstTargetIpList_ColumnWidthChanging(object sender, ColumnWidthChangingEventArgs e)
		{
			e.Cancel = true;
		}
		#endregion

		private void m_LstDetectedList_ItemSelectionChanged(object sender, ListViewItemSelectionChangedEventArgs e)
		{
			//選択に追加できない
			if (e.IsSelected)
			{
				// The detected list is display-only: any selection is undone right away.
				e.Item.Selected = false;
			}
		}

		private void m_GridReplicationList_CellEnter(object sender, DataGridViewCellEventArgs e)
		{
			DataGridView dgv = (DataGridView)sender;
			// Acts only when a single cell is selected. In the destination column an F4 keystroke
			// opens the combobox drop-down; other cells enter edit mode with the text selected.
			if (dgv.SelectedCells.Count != 1) return;

			if (e.ColumnIndex == 2)
			{
				System.Windows.Forms.SendKeys.Send("{F4}");
			}
			else
			{
				m_GridReplicationList.BeginEdit(true);
			}
		}




		private void m_GridReplicationList_RowHeaderMouseClick(object sender, DataGridViewCellMouseEventArgs e)
		{
			// Clicking a row header commits any open edit before the row is selected, for example
			// to delete it.
			m_GridReplicationList.EndEdit();
		}

		private void m_GridReplicationList_SelectionChanged(object sender, EventArgs e)
		{

		}

		private void timer1_Tick(object sender, EventArgs e)
		{
			// Called every 3000 ms while the timer is enabled.
			m_Replication_StatusChange();
		}
		#endregion

		//バックアップリストリフレッシュボタン
		private void m_TBtnRefleshTask_Click(object sender, EventArgs e)
		{
			// Rebuilds the task list from storage and keeps the scroll position and selection.
			m_BackupListReflesh();
		}


	}
}
