/*
 * Exercises the TeraSync settings program through its dialogs and helper classes with no user
 * present. Private fields and handlers are reached by reflection, and a WinForms timer closes the
 * message boxes the dialogs show. Install clears a temp tree, points ProgramFiles(x86) at it and
 * puts the test output folder first on PATH, so programs started by name are looked up there
 * first. It then opens the language file and lets DataList.FileCheck create the Backup_Replication
 * folders. Saved tasks are checked in the list file, the generated bat and pattern files, and the
 * task files under Root/Tasks that the TaskScheduler helper reads and writes.
 */
extern alias terasync;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using LanguageXML;
using terasync::RsyncModule;
using terasync::TeraSync;
using Xunit;

namespace WSUtil.Tests
{
    [Collection("Install")]
    public class TeraSyncTests
    {
        private static readonly string Root = Path.Combine(Path.GetTempPath(), "TeraSyncTests");
        private static readonly string Folder = Root + "/ExampleVendor/WSUtil/Backup_Replication/";

        private static CLanguage Install()
        {
            if (Directory.Exists(Root))
            {
                Directory.Delete(Root, true);
            }
            Directory.CreateDirectory(Root + "/src/docs/sub");
            Environment.SetEnvironmentVariable("ProgramFiles(x86)", Root);
            Environment.SetEnvironmentVariable("MONO_IOMAP", "all");
            Environment.SetEnvironmentVariable("PATH", AppDomain.CurrentDomain.BaseDirectory + Path.PathSeparator + Environment.GetEnvironmentVariable("PATH"));
            CLanguage language = new CLanguage();
            // Every dialog and DataList built in these tests shares this language object, and the
            // test requires Open to return 0.
            Assert.Equal(0, language.Open("TeraSync.xml"));
            DataList list = new DataList(language);
            // FileCheck must run before the copy, because Install itself never creates the folder
            // the copy writes into.
            list.FileCheck();
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../../install/ExampleVendor/WSUtil/Backup_Replication/rsync.ini"), Folder + "rsync.ini");
            return language;
        }

        /// <summary>
        /// Reads an instance field of any visibility by name. A wrong name makes GetField return
        /// null, and the GetValue call then throws NullReferenceException.
        /// </summary>
        private static T Field<T>(object obj, string name)
        {
            return (T)obj.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(obj);
        }

        /// <summary>Fills the task dialog's fields as a user does, then runs its Set_Data.</summary>
        private static int SetData(DlgSettingBackupMode dialog, string name, BackupTask.JOBUNIT unit)
        {
            dialog.s_TaskName = name;
            Field<ComboBox>(dialog, "m_CboRunningUnitList").SelectedIndex = (int)unit;
            // Set_Data's one parameter is read back from args after Invoke, which copies a ref or
            // out result into the array, so args[0] holds the dialog's error code.
            object[] args = { 0 };
            typeof(DlgSettingBackupMode).GetMethod("Set_Data", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(dialog, args);
            return (int)args[0];
        }

        /// <summary>Clicks the form's OK (its m_BtnOk_Click).</summary>
        private static void ClickOk(Form form)
        {
            form.GetType().GetMethod("m_BtnOk_Click", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(form, new object[] { null, EventArgs.Empty });
        }

        /// <summary>Runs the action, closing each message box that it shows (Cancel, where the box has it); returns how many it showed.</summary>
        private static int Boxes(Action action)
        {
            int shown = 0;
            // A WinForms timer ticks through the UI thread's message loop, so it fires while a
            // modal message box pumps messages. Each tick closes and counts every open
            // MessageBoxForm. The timer is disposed when the action returns, so boxes shown later
            // are left alone.
            using (System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 200 })
            {
                timer.Tick += delegate
                {
                    foreach (Form box in Application.OpenForms.Cast<Form>().Where(f => f.GetType().Name == "MessageBoxForm").ToList())
                    {
                        shown++;
                        box.Close();
                    }
                };
                timer.Start();
                action();
            }
            return shown;
        }

        /// <summary>Registers a daily task through the dialog, a new one or, with an old name, that one edited; returns the message boxes shown.</summary>
        private static int Register(CLanguage language, string name, string oldName)
        {
            using (DlgSettingBackupMode dialog = new DlgSettingBackupMode(language))
            {
                // When editing, the dialog is loaded from the task saved under the old name before
                // the new name replaces it.
                dialog.Task_Change_Flag = oldName != null;
                if (oldName != null)
                {
                    dialog.s_TaskName = oldName;
                    dialog.Load_TaskSet(false);
                }
                else
                {
                    // A new task gets one folder pair, so the dialog has something to save.
                    Field<DataGridView>(dialog, "m_GridTargetFolderList").Rows.Add(Root + "/src/docs", "localhost/backup");
                }
                dialog.s_TaskName = name;
                Field<ComboBox>(dialog, "m_CboRunningUnitList").SelectedIndex = (int)BackupTask.JOBUNIT.RUN_DAY;
                // The count of message boxes the OK click raised is returned; 0 means the save
                // showed none.
                return Boxes(() => ClickOk(dialog));
            }
        }

        /// <summary>
        /// Polls every 100 ms, up to 200 times (about 20 seconds), while the task is waiting or
        /// running. It returns the first other status, or the last one seen.
        /// </summary>
        private static TaskScheduler.BackupTaskStatus WaitForRun(string name, bool errorRetry)
        {
            TaskScheduler.BackupTaskStatus status = TaskScheduler.BackupTaskStatus.Task_Wait;
            for (int i = 0; i < 200 && (status == TaskScheduler.BackupTaskStatus.Task_Wait || status == TaskScheduler.BackupTaskStatus.Task_Run); i++)
            {
                Thread.Sleep(100);
                status = new TaskScheduler().GetTaskStatus(name, errorRetry);
            }
            return status;
        }

        [Fact]
        public void SavedTaskGetsListEntryBatchFilePatternsAndScheduledTask()
        {
            CLanguage language = Install();
            TeraSyncCore core = new TeraSyncCore { m_cLanguage = language };
            // Both destinations used below are listed in BackupShare.txt.
            File.WriteAllText(Folder + "BackupShare.txt", "localhost/backup\nlocalhost/other\n");
            DlgMainSetting.Password_String = "secret";
            using (DlgSettingBackupMode dialog = new DlgSettingBackupMode(language))
            {
                dialog.s_TaskName = "weekly";
                Field<ComboBox>(dialog, "m_CboRunningUnitList").SelectedIndex = (int)BackupTask.JOBUNIT.RUN_WEEK;
                Field<NumericUpDown>(dialog, "m_NumStartHour").Value = 4;
                Field<CheckBox>(dialog, "m_ChkCompressionTransfer").Checked = true;
                BackupWeeklySchedule weekly = Field<BackupWeeklySchedule>(dialog, "m_WeeklyScheduleObj");
                weekly.Week_Mon = weekly.Week_Thurs = true;
                // Monday and Thursday every second week at 04:00 with compression. The asserts
                // below find these as Execute_Time 04:00, -z in the bat file, and Days=MON,THU and
                // Modifier=2 in the task file.
                weekly.Week_interval = 2;
                DataGridView grid = Field<DataGridView>(dialog, "m_GridTargetFolderList");
                grid.Rows.Add(Root + "/src/docs", "localhost/backup");
                grid.Rows.Add(Root + "/src/docs/sub", "localhost/other");
                ClickOk(dialog);
                // Task_Save_Flag shows that the OK click saved the task rather than stopping at a
                // check.
                Assert.True(dialog.Task_Save_Flag);
            }

            BackupTask read = null;
            Assert.True(core.TaskList_Read(ref read, "weekly"));
            Assert.Equal("Week_Interval", read.Schedul_Mode);
            Assert.Equal("04:00", read.Execute_Time);
            Assert.Equal(Root + "/src/docs/sub", read.tasklist[1].m_StrMyFolderPath);
            // the nested source is left out of the outer one, under the folder named after it
            // after the common patterns made on the first save
            Assert.Equal(new[] { "System Volume Information/", "$RECYCLE.BIN/", "Thumbs.db", "/docs/sub/" }, File.ReadAllLines(Folder + "exclude/Backup/weekly/000.ptn"));
            string bat = File.ReadAllText(Folder + "bat/weekly.bat");
            Assert.Contains(" -rlt --delete -z \"--exclude-from=", bat);
            // Each pair becomes its own rsync line ending in || exit /b, so a failing pair ends
            // the batch before the next pair runs.
            Assert.Contains("\"" + Root + "/src/docs\" \"rsync://localhost/backup/\" || exit /b", bat);
            string scheduled = File.ReadAllText(Root + "/Tasks/weekly.task");
            Assert.Contains("Days=MON,THU", scheduled);
            Assert.Contains("Modifier=2", scheduled);
            // TaskName_Cheker is true for the saved name.
            Assert.True(core.TaskName_Cheker("weekly"));
            Assert.Equal(TaskScheduler.BackupTaskStatus.Task_Wait, new TaskScheduler().GetTaskStatus("weekly", false));

            // Delete_TaskFile removes the scheduled task, which then reports Task_Nothing, and
            // also the bat file.
            core.Delete_TaskFile("weekly");
            Assert.Equal(TaskScheduler.BackupTaskStatus.Task_Nothing, new TaskScheduler().GetTaskStatus("weekly", false));
            Assert.False(File.Exists(Folder + "bat/weekly.bat"));
        }

        [Fact]
        public void TaskNameTakenInAnySlotIsRefusedAndALaterDialogStillAsksBeforeClosing()
        {
            CLanguage language = Install();
            File.WriteAllText(Folder + "LsList.txt", "localhost\t127.0.0.1\n");
            File.WriteAllText(Folder + "BackupShare.txt", "localhost/backup\t127.0.0.1\n");
            DlgMainSetting.Password_String = "secret";
            Assert.Equal(0, Register(language, "first", null));
            Assert.Equal(0, Register(language, "second", null));
            // Deleting first frees slot 0 while second stays in slot 1.
            using (DlgSettingBackupMode dialog = new DlgSettingBackupMode(language))
            {
                dialog.s_TaskName = "first";
                dialog.Load_TaskSet(true);
                dialog.delete_task();
            }
            // the name of the later slot, with the first slot free again
            Assert.Equal(1, Register(language, "second", null));
            // third takes the freed slot 0, which is why the list below reads third before second.
            Assert.Equal(0, Register(language, "third", null));
            // a rename to another task's name
            Assert.Equal(1, Register(language, "second", "third"));
            DataList list = new DataList(language);
            list.Backup_List_Read(false);
            // The null names of empty slots are dropped before comparing.
            Assert.Equal(new[] { "third", "second" }, list.BackupTask_List.Select(t => t.TaskName).Where(n => n != null));

            // after those saves, a dialog closed unsaved asks first
            using (DlgSettingBackupMode dialog = new DlgSettingBackupMode(language))
            {
                // The dialog is shown so that Close runs its closing handler. Exactly one box must
                // appear, and Boxes answers it with Cancel.
                dialog.Show();
                Assert.Equal(1, Boxes(dialog.Close));
            }
        }

        [Fact]
        public void CloseCancelledOverUnsavedReplicationEditsKeepsTheResyncWorker()
        {
            Install();
            DlgMainSetting form = null;
            // The constructor may itself show message boxes, so it also runs inside Boxes.
            Boxes(() => form = new DlgMainSetting(new TeraSyncCore()));
            using (form)
            {
                form.Show();
                // The unsaved-replication flag is set and the resync button disabled before OK, so
                // OK raises the unsaved-changes warning.
                DlgMainSetting.replication_flag = true;
                Field<ToolStripButton>(form, "m_TBtnResync").Enabled = false;
                // the unsaved-changes warning, answered Cancel
                Assert.Equal(1, Boxes(() => ClickOk(form)));
                // Cancelling the warning must leave the resync worker thread running.
                Assert.True(Field<Thread>(form, "thread_rsync").IsAlive);
                // These statics outlive the form, so they are reset for the tests that follow.
                DlgMainSetting.replication_flag = false;
                DlgMainSetting.thread_end = false;
            }
        }

        [Fact]
        public void DiscoveryThatFailsBeforeTheWaitIsShownIsReportedAndTheWaitCloses()
        {
            CLanguage language = Install();
            using (DlgWait_ls_sonar wait = new DlgWait_ls_sonar(language))
            {
                // no ls.exe here, so the discovery fails at once
                wait.Start_Thread(false);
                // After its failure the worker must still be alive while the wait dialog is
                // unshown. ShowDialog then gets exactly one message box, and the dialog closes so
                // that ShowDialog returns.
                Thread.Sleep(500);
                Assert.True(Field<Thread>(wait, "Wait_thread").IsAlive);
                Assert.Equal(1, Boxes(() => wait.ShowDialog()));
            }
        }

        [Fact]
        public void RetryWaitWhoseTimeRanOutBeforeItStartedReportsTheTimeout()
        {
            SleepTimer timer = new SleepTimer();
            // The sleep lets the period given to SetTimer pass before StartTimer runs, and
            // StartTimer must then return true.
            timer.SetTimer(1);
            Thread.Sleep(200);
            Assert.True(timer.StartTimer());
            timer.ClearTimer();
        }

        [Fact]
        public void FailedTaskStopsUnlessForcedAndLeavesTheErrorList()
        {
            CLanguage language = Install();
            TeraSyncCore core = new TeraSyncCore { m_cLanguage = language };
            // The same failing task runs twice. Without error retry it ends as Task_Error_End;
            // with retry it ends as Task_Error_Ready.
            foreach (bool retry in new[] { false, true })
            {
                string name = retry ? "forced" : "stops";
                BackupTask task = new BackupTask { TaskName = name, TaskMode = (int)BackupTask.JOBUNIT.RUN_DAY, userName = "vm\\root" };
                // no daemon answers here, so rsync fails
                task.tasklist.Add(new BackupFolderPare(Root + "/src/docs", "localhost:1/none"));
                // The bat and task files are made directly, without the dialog, and Schtasks then
                // starts the task by name at once.
                Assert.True(core.Make_batFile(task));
                Assert.True(core.Make_TaskFile(task));
                string output;
                TaskScheduler.Schtasks("/Run /TN " + name, out output);
                Assert.Equal(retry ? TaskScheduler.BackupTaskStatus.Task_Error_Ready : TaskScheduler.BackupTaskStatus.Task_Error_End, WaitForRun(name, retry));
            }
            Assert.Contains("Status=Disabled", File.ReadAllText(Root + "/Tasks/stops.task"));
            // Only the stopped task appears in ErrorList.txt. ErrorList_Delete removes its name
            // but leaves the file in place, since ReadAllLines then reads it as empty.
            Assert.Equal(new[] { "stops" }, File.ReadAllLines(Folder + "ErrorList.txt"));
            Assert.True(new DataList(language).ErrorList_Delete("stops"));
            Assert.Empty(File.ReadAllLines(Folder + "ErrorList.txt"));
        }

        [Fact]
        public void TaskDialogChecksItsFieldsAndSetsTheScheduleBits()
        {
            CLanguage language = Install();
            DlgSettingBackupMode dialog = new DlgSettingBackupMode(language);
            // Set_Data refuses, each with its own code, an empty name, a name containing a dot, a
            // weekly task with no day and a monthly task with no month.
            Assert.Equal((int)DlgError.ERROR_NAME_NULL, SetData(dialog, "", BackupTask.JOBUNIT.RUN_DAY));
            Assert.Equal((int)DlgError.ERROR_NAME_TASK, SetData(dialog, "daily.bak", BackupTask.JOBUNIT.RUN_DAY));
            Assert.Equal((int)DlgError.ERROR_WEEK_SELECT, SetData(dialog, "weekly", BackupTask.JOBUNIT.RUN_WEEK));
            Assert.Equal((int)DlgError.ERROR_MONTH_SELECT, SetData(dialog, "monthly", BackupTask.JOBUNIT.RUN_MONTH));

            BackupWeeklySchedule weekly = Field<BackupWeeklySchedule>(dialog, "m_WeeklyScheduleObj");
            weekly.Week_Sun = weekly.Week_Sat = true;
            Assert.Equal(0, SetData(dialog, "weekly", BackupTask.JOBUNIT.RUN_WEEK));
            // Sunday and Saturday give 0x41, bits 0 and 6.
            Assert.Equal(0x41, Field<BackupTask>(dialog, "m_DataObj").Execute_Week_bit);

            BuckupMonthlySchedule monthly = Field<BuckupMonthlySchedule>(dialog, "m_MonthlyScheduleObj");
            monthly.Month_Exe_interval = true;
            // The dialog's Week_Index 4 is stored as 5 and WEEK_SUN as Week_Rows 1. Loading the
            // saved task below must turn them back into 4 and WEEK_SUN.
            monthly.Week_Index = 4;
            monthly.Week_Rows = (int)BackupTask.WEEK_IDX.WEEK_SUN;
            bool[] months = new bool[12];
            // January and December give Execute_Month_bit 0x801, bits 0 and 11.
            months[0] = months[11] = true;
            monthly.Execute_Month = months;
            Assert.Equal(0, SetData(dialog, "monthly", BackupTask.JOBUNIT.RUN_MONTH));
            BackupTask data = Field<BackupTask>(dialog, "m_DataObj");
            Assert.Equal(5, data.Week_Index);
            Assert.Equal(1, data.Week_Rows);
            Assert.Equal(0x801, data.Execute_Month_bit);

            // a saved task loads back onto the same rows
            DataList list = new DataList(language);
            // The task goes into slot 0 of a fresh list and is written without the dialog's OK, so
            // Load_TaskSet alone maps it back onto the rows.
            new TeraSyncCore().Set_BackupList(ref list.BackupTask_List[0], data);
            Assert.True(list.Backup_List_Write(list));
            DlgSettingBackupMode edit = new DlgSettingBackupMode(language);
            edit.s_TaskName = "monthly";
            edit.Load_TaskSet(true);
            BuckupMonthlySchedule loaded = Field<BuckupMonthlySchedule>(edit, "m_MonthlyScheduleObj");
            Assert.Equal((int)BackupTask.WEEK_IDX.WEEK_SUN, loaded.Week_Rows);
            Assert.Equal(4, loaded.Week_Index);
            Assert.True(loaded.Execute_Month[11]);
        }

        [Fact]
        public void ListAndStatusFilesAreWrittenAndReadForTheReplicationService()
        {
            CLanguage language = Install();
            DataList list = new DataList(language);
            List<BackupFolderPare> pairs = new List<BackupFolderPare> { new BackupFolderPare(Root + "/src/docs", "localhost/repl"), new BackupFolderPare(Root + "/src", "localhost/repl2") };
            // Both checks pass even though docs lies inside src, because the two destinations
            // differ.
            Assert.True(list.WindowsPath_Check(pairs));
            Assert.True(list.DuplicateTarget_Check(pairs));
            Assert.True(list.Replication_List_Write(pairs));
            // One tab-separated pair per line with LF endings, the form that ListFile on the
            // service side reads.
            Assert.Equal(Root + "/src/docs\tlocalhost/repl\n" + Root + "/src\tlocalhost/repl2\n", File.ReadAllText(Folder + "ReplicationList.txt"));

            File.WriteAllText(Folder + "ReplicationStatus.txt", "001=TaskError\r\n");
            bool found = false;
            List<int> rows = null;
            // With only a TaskError line, a SystemError query sets found to false, while a
            // TaskError query returns row 001 as 1.
            Assert.True(list.Replication_Status_Read(ref found, ref rows, DataList.ReplicationStatus.SystemError));
            Assert.False(found);
            Assert.True(list.Replication_Status_Read(ref found, ref rows, DataList.ReplicationStatus.TaskError));
            Assert.Equal(new List<int> { 1 }, rows);
            File.AppendAllText(Folder + "ReplicationStatus.txt", "Error=SystemError\r\n");
            // A SystemError line keyed "Error" rather than a number comes back as row -1.
            Assert.True(list.Replication_Status_Read(ref found, ref rows, DataList.ReplicationStatus.SystemError));
            Assert.Equal(-1, rows[0]);
        }
    }
}
