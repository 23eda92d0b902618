/*
 * Provides four WinForms panels for the schedule part of the backup dialog: every N days, every N
 * weeks on chosen weekdays, monthly, and a single date. The monthly panel runs on a date or an Nth
 * weekday in chosen months. Each panel builds its controls in code and takes its label text from
 * CLanguage. Each exposes the inputs as properties that the caller reads and writes, and keeps no
 * other state. Weekday arrays here run Monday first, unlike BackupTask.WEEKXXX, which starts at
 * Sunday.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using LanguageXML;

namespace TeraSync
{
    /// <summary>
    /// 日単位設定コントロール（N 日ごと）
    /// </summary>
    public class BackupDailySchedule : UserControl
    {
        private NumericUpDown m_NumInterval = new NumericUpDown();

        public BackupDailySchedule(CLanguage cLanguage)
        {
            Controls.Add(new Label { Text = cLanguage.GetLangText("Label_Schedule_DayEvery"), Location = new Point(10, 14), AutoSize = true });
            m_NumInterval.SetBounds(90, 10, 60, 19);
            m_NumInterval.Minimum = 1;
            m_NumInterval.Maximum = 365;
            Controls.Add(m_NumInterval);
            Controls.Add(new Label { Text = cLanguage.GetLangText("Label_Schedule_Day"), Location = new Point(160, 14), AutoSize = true });
        }

        public int Day_interval
        {
            get { return (int)m_NumInterval.Value; }
            // The range is 1 to 365. A value outside it makes NumericUpDown throw
            // ArgumentOutOfRangeException.
            set { m_NumInterval.Value = value; }
        }
    }

    /// <summary>
    /// 週単位設定コントロール（N 週ごとの曜日）
    /// </summary>
    public class BackupWeeklySchedule : UserControl
    {
        private NumericUpDown m_NumInterval = new NumericUpDown();
        /// <summary>月曜から日曜</summary>
        private CheckBox[] m_ChkDays = new CheckBox[7];

        public BackupWeeklySchedule(CLanguage cLanguage)
        {
            Controls.Add(new Label { Text = cLanguage.GetLangText("Label_Schedule_WeekEvery"), Location = new Point(10, 14), AutoSize = true });
            m_NumInterval.SetBounds(90, 10, 60, 19);
            m_NumInterval.Minimum = 1;
            // The range is 1 to 52 weeks, and Week_interval's setter throws outside it.
            m_NumInterval.Maximum = 52;
            Controls.Add(m_NumInterval);
            Controls.Add(new Label { Text = cLanguage.GetLangText("Label_Schedule_Week"), Location = new Point(160, 14), AutoSize = true });
            // Day names come from one comma-separated language entry, Monday first. With fewer
            // than seven names, the remaining boxes are left blank rather than failing.
            string[] names = cLanguage.GetLangText("Label_Schedule_DayNames").Split(',');
            for (int i = 0; i < 7; i++)
            {
                // Places four boxes per row, Monday to Thursday first, then Friday to Sunday.
                // Saturday (i = 5) lands at x = 105, y = 70.
                m_ChkDays[i] = new CheckBox { Text = i < names.Length ? names[i] : "", Location = new Point(10 + (i % 4) * 95, 45 + (i / 4) * 25), AutoSize = true };
                Controls.Add(m_ChkDays[i]);
            }
        }

        public int Week_interval
        {
            get { return (int)m_NumInterval.Value; }
            set { m_NumInterval.Value = value; }
        }
        /// <summary>
        /// Each flag maps to a fixed box index, from Mon at 0 to Sun at 6.
        /// </summary>
        public bool Week_Mon { get { return m_ChkDays[0].Checked; } set { m_ChkDays[0].Checked = value; } }
        public bool Week_Tues { get { return m_ChkDays[1].Checked; } set { m_ChkDays[1].Checked = value; } }
        public bool Week_Wed { get { return m_ChkDays[2].Checked; } set { m_ChkDays[2].Checked = value; } }
        public bool Week_Thurs { get { return m_ChkDays[3].Checked; } set { m_ChkDays[3].Checked = value; } }
        public bool Week_Fri { get { return m_ChkDays[4].Checked; } set { m_ChkDays[4].Checked = value; } }
        public bool Week_Sat { get { return m_ChkDays[5].Checked; } set { m_ChkDays[5].Checked = value; } }
        public bool Week_Sun { get { return m_ChkDays[6].Checked; } set { m_ChkDays[6].Checked = value; } }
    }

    /// <summary>
    /// 月単位設定コントロール（日にち、または第 N 週の曜日と、実行する月）
    /// </summary>
    public class BuckupMonthlySchedule : UserControl
    {
        private RadioButton m_RdoDay = new RadioButton();
        private RadioButton m_RdoWeek = new RadioButton();
        private NumericUpDown m_NumDay = new NumericUpDown();
        private ComboBox m_CboWeek = new ComboBox();
        /// <summary>月曜から日曜（WEEK_IDX の並び）</summary>
        private ListBox m_LstDay = new ListBox();
        private CheckBox[] m_ChkMonths = new CheckBox[12];

        public BuckupMonthlySchedule(CLanguage cLanguage)
        {
            m_RdoDay.Text = cLanguage.GetLangText("Radio_Schedule_Day");
            m_RdoDay.SetBounds(10, 8, 80, 20);
            // Date mode is selected until Month_Exe_interval is set.
            m_RdoDay.Checked = true;
            m_NumDay.SetBounds(95, 8, 60, 19);
            m_NumDay.Minimum = 1;
            m_NumDay.Maximum = 31;
            m_RdoWeek.Text = cLanguage.GetLangText("Radio_Schedule_Week");
            m_RdoWeek.SetBounds(10, 36, 80, 20);
            m_CboWeek.DropDownStyle = ComboBoxStyle.DropDownList;
            // Week names fill the combo in order, so the selected index counts the first week as
            // 0.
            m_CboWeek.Items.AddRange(cLanguage.GetLangText("Label_Schedule_WeekNames").Split(','));
            m_CboWeek.SetBounds(95, 36, 90, 20);
            // Uses the same Monday-first names as the weekly panel, matching the
            // BackupTask.WEEK_IDX rows.
            m_LstDay.Items.AddRange(cLanguage.GetLangText("Label_Schedule_DayNames").Split(','));
            m_LstDay.SetBounds(195, 36, 90, 100);
            Controls.AddRange(new Control[] { m_RdoDay, m_NumDay, m_RdoWeek, m_CboWeek, m_LstDay });
            Controls.Add(new Label { Text = cLanguage.GetLangText("Label_Schedule_Months"), Location = new Point(10, 140), AutoSize = true });
            string[] names = cLanguage.GetLangText("Label_Schedule_MonthNames").Split(',');
            for (int i = 0; i < 12; i++)
            {
                // Places six months per row: the eighth name (i = 7) sits at x = 75, y = 182.
                m_ChkMonths[i] = new CheckBox { Text = i < names.Length ? names[i] : "", Location = new Point(10 + (i % 6) * 65, 158 + (i / 6) * 24), AutoSize = true };
                Controls.Add(m_ChkMonths[i]);
            }
        }

        /// <summary>true：第 N 週の曜日、false：日にち</summary>
        public bool Month_Exe_interval
        {
            get { return m_RdoWeek.Checked; }
            // Sets both buttons so exactly one stays checked.
            set { m_RdoWeek.Checked = value; m_RdoDay.Checked = !value; }
        }
        public int Exe_Day
        {
            get { return (int)m_NumDay.Value; }
            set { m_NumDay.Value = value; }
        }
        /// <summary>第何週（0 から、選択なしは -1）</summary>
        public int Week_Index
        {
            get { return m_CboWeek.SelectedIndex; }
            // Must be -1 or less than the number of week names, or ComboBox throws.
            // BackupTask.Week_Index is documented as counting from 1, so the two values differ by
            // one.
            set { m_CboWeek.SelectedIndex = value; }
        }
        /// <summary>曜日の行（選択なしは -1）</summary>
        public int Week_Rows
        {
            get { return m_LstDay.SelectedIndex; }
            // Must be -1 or less than the number of day names, or ListBox throws.
            set { m_LstDay.SelectedIndex = value; }
        }
        public bool[] Execute_Month
        {
            // The getter builds a new array on each call, so editing it ticks no box. The setter
            // needs at least 12 entries and maps index 0 to the first month name.
            get { return Array.ConvertAll(m_ChkMonths, c => c.Checked); }
            set { for (int i = 0; i < 12; i++) m_ChkMonths[i].Checked = value[i]; }
        }
    }

    /// <summary>
    /// 1回のみ設定コントロール（実行日）
    /// </summary>
    public class BackupOneShotSchedule : UserControl
    {
        private DateTimePicker m_DtpDay = new DateTimePicker();

        public BackupOneShotSchedule(CLanguage cLanguage)
        {
            Controls.Add(new Label { Text = cLanguage.GetLangText("Label_Schedule_Date"), Location = new Point(10, 14), AutoSize = true });
            m_DtpDay.SetBounds(90, 10, 150, 19);
            Controls.Add(m_DtpDay);
        }

        public DateTime Ones_Day
        {
            get { return m_DtpDay.Value; }
            // DateTimePicker throws if the value is outside its MinDate to MaxDate range.
            set { m_DtpDay.Value = value; }
        }
    }
}
