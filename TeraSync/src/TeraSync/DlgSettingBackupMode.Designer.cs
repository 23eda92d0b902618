namespace TeraSync
{
    partial class DlgSettingBackupMode
    {
        /// <summary>
        /// 必要なデザイナ変数です。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// 使用中のリソースをすべてクリーンアップします。
        /// </summary>
        /// <param name="disposing">マネージ リソースが破棄される場合 true、破棄されない場合は false です。</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows フォーム デザイナで生成されたコード

        /// <summary>
        /// デザイナ サポートに必要なメソッドです。
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
            this.m_LblTaskName = new System.Windows.Forms.Label();
            this.TaskName = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.m_CboRunningUnitList = new System.Windows.Forms.ComboBox();
            this.label2 = new System.Windows.Forms.Label();
            this.m_NumStartHour = new System.Windows.Forms.NumericUpDown();
            this.m_NumStartMinute = new System.Windows.Forms.NumericUpDown();
            this.label3 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.m_PnlDetailSetting = new System.Windows.Forms.Panel();
            this.m_TbarSelectFolder = new System.Windows.Forms.ToolStrip();
            this.m_TLblBackupListTitle = new System.Windows.Forms.ToolStripLabel();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.m_TBtnDeleteRecord = new System.Windows.Forms.ToolStripButton();
            this.m_ChkOverwrite = new System.Windows.Forms.CheckBox();
            this.m_ChkForcedBackup = new System.Windows.Forms.CheckBox();
            this.m_ChkCompressionTransfer = new System.Windows.Forms.CheckBox();
            this.m_ChkEncryptionTransfer = new System.Windows.Forms.CheckBox();
            this.m_ChkMakeLogFile = new System.Windows.Forms.CheckBox();
            this.m_ChkDiscriminableFolder = new System.Windows.Forms.CheckBox();
            this.m_CobOpMode = new System.Windows.Forms.ComboBox();
            this.m_LblOpMode = new System.Windows.Forms.Label();
            this.m_PMenuBackupFolder = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.m_PMItemAddFolder = new System.Windows.Forms.ToolStripMenuItem();
            this.m_PMItemEditFolder = new System.Windows.Forms.ToolStripMenuItem();
            this.m_PMItemDeleteFolder = new System.Windows.Forms.ToolStripMenuItem();
            this.m_BtnOk = new System.Windows.Forms.Button();
            this.m_BtnCancel = new System.Windows.Forms.Button();
            this.m_PnlmTargetFolderList = new System.Windows.Forms.Panel();
            this.m_GridTargetFolderList = new System.Windows.Forms.DataGridView();
            this.m_GrpSchedule = new System.Windows.Forms.GroupBox();
            this.m_GrpOpMode = new System.Windows.Forms.GroupBox();
            ((System.ComponentModel.ISupportInitialize)(this.m_NumStartHour)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_NumStartMinute)).BeginInit();
            this.m_TbarSelectFolder.SuspendLayout();
            this.m_PMenuBackupFolder.SuspendLayout();
            this.m_PnlmTargetFolderList.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_GridTargetFolderList)).BeginInit();
            this.m_GrpSchedule.SuspendLayout();
            this.m_GrpOpMode.SuspendLayout();
            this.SuspendLayout();
            // 
            // m_LblTaskName
            // 
            this.m_LblTaskName.AutoSize = true;
            this.m_LblTaskName.Location = new System.Drawing.Point(13, 13);
            this.m_LblTaskName.Name = "m_LblTaskName";
            this.m_LblTaskName.Size = new System.Drawing.Size(42, 12);
            this.m_LblTaskName.TabIndex = 0;
            this.m_LblTaskName.Text = "タスク名";
            // 
            // TaskName
            // 
            this.TaskName.Location = new System.Drawing.Point(15, 28);
            this.TaskName.MaxLength = 64;
            this.TaskName.Name = "TaskName";
            this.TaskName.Size = new System.Drawing.Size(359, 19);
            this.TaskName.TabIndex = 2;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(6, 15);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(55, 12);
            this.label1.TabIndex = 3;
            this.label1.Text = "実行単位:";
            // 
            // m_CboRunningUnitList
            // 
            this.m_CboRunningUnitList.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.m_CboRunningUnitList.FormattingEnabled = true;
            this.m_CboRunningUnitList.Items.AddRange(new object[] {
            "日単位",
            "週単位",
            "月単位",
            "1回のみ",
            "今すく実行"});
            this.m_CboRunningUnitList.Location = new System.Drawing.Point(8, 30);
            this.m_CboRunningUnitList.Name = "m_CboRunningUnitList";
            this.m_CboRunningUnitList.Size = new System.Drawing.Size(163, 20);
            this.m_CboRunningUnitList.TabIndex = 4;
            this.m_CboRunningUnitList.SelectedIndexChanged += new System.EventHandler(this.m_CboRunningUnitList_SelectedIndexChanged);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(193, 15);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(55, 12);
            this.label2.TabIndex = 5;
            this.label2.Text = "開始時刻:";
            // 
            // m_NumStartHour
            // 
            this.m_NumStartHour.Location = new System.Drawing.Point(195, 31);
            this.m_NumStartHour.Name = "m_NumStartHour";
            this.m_NumStartHour.Size = new System.Drawing.Size(51, 19);
            this.m_NumStartHour.TabIndex = 6;
            // 
            // m_NumStartMinute
            // 
            this.m_NumStartMinute.Location = new System.Drawing.Point(284, 31);
            this.m_NumStartMinute.Name = "m_NumStartMinute";
            this.m_NumStartMinute.Size = new System.Drawing.Size(51, 19);
            this.m_NumStartMinute.TabIndex = 7;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(252, 39);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(17, 12);
            this.label3.TabIndex = 8;
            this.label3.Text = "時";
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(341, 39);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(17, 12);
            this.label4.TabIndex = 9;
            this.label4.Text = "分";
            // 
            // m_PnlDetailSetting
            // 
            this.m_PnlDetailSetting.Location = new System.Drawing.Point(6, 64);
            this.m_PnlDetailSetting.Name = "m_PnlDetailSetting";
            this.m_PnlDetailSetting.Size = new System.Drawing.Size(416, 216);
            this.m_PnlDetailSetting.TabIndex = 10;
            // 
            // m_TbarSelectFolder
            // 
            this.m_TbarSelectFolder.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.m_TLblBackupListTitle,
            this.toolStripSeparator1,
            this.toolStripSeparator2,
            this.m_TBtnDeleteRecord});
            this.m_TbarSelectFolder.Location = new System.Drawing.Point(0, 0);
            this.m_TbarSelectFolder.Name = "m_TbarSelectFolder";
            this.m_TbarSelectFolder.Size = new System.Drawing.Size(880, 25);
            this.m_TbarSelectFolder.TabIndex = 0;
            this.m_TbarSelectFolder.Text = "toolStrip1";
            // 
            // m_TLblBackupListTitle
            // 
            this.m_TLblBackupListTitle.Font = new System.Drawing.Font("MS UI Gothic", 9F, System.Drawing.FontStyle.Bold);
            this.m_TLblBackupListTitle.Name = "m_TLblBackupListTitle";
            this.m_TLblBackupListTitle.Size = new System.Drawing.Size(113, 22);
            this.m_TLblBackupListTitle.Text = "バックアップ対象一覧";
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(6, 25);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            this.toolStripSeparator2.Size = new System.Drawing.Size(6, 25);
            // 
            // m_TBtnDeleteRecord
            // 
            this.m_TBtnDeleteRecord.Image = global::TeraSync.Properties.Resources.DeleteHS;
            this.m_TBtnDeleteRecord.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.m_TBtnDeleteRecord.Name = "m_TBtnDeleteRecord";
            this.m_TBtnDeleteRecord.Size = new System.Drawing.Size(51, 22);
            this.m_TBtnDeleteRecord.Text = "削除";
            this.m_TBtnDeleteRecord.Click += new System.EventHandler(this.m_TBtnDeleteRecord_Click);
            // 
            // m_ChkOverwrite
            // 
            this.m_ChkOverwrite.AutoSize = true;
            this.m_ChkOverwrite.Location = new System.Drawing.Point(26, 185);
            this.m_ChkOverwrite.Name = "m_ChkOverwrite";
            this.m_ChkOverwrite.Size = new System.Drawing.Size(206, 16);
            this.m_ChkOverwrite.TabIndex = 7;
            this.m_ChkOverwrite.Text = "変更がないファイルも上書きを実施する";
            this.m_ChkOverwrite.UseVisualStyleBackColor = true;
            // 
            // m_ChkForcedBackup
            // 
            this.m_ChkForcedBackup.AutoSize = true;
            this.m_ChkForcedBackup.Location = new System.Drawing.Point(26, 163);
            this.m_ChkForcedBackup.Name = "m_ChkForcedBackup";
            this.m_ChkForcedBackup.Size = new System.Drawing.Size(297, 16);
            this.m_ChkForcedBackup.TabIndex = 6;
            this.m_ChkForcedBackup.Text = "エラー終了した場合も強制的に次回バックアップを実行する";
            this.m_ChkForcedBackup.UseVisualStyleBackColor = true;
            // 
            // m_ChkCompressionTransfer
            // 
            this.m_ChkCompressionTransfer.AutoSize = true;
            this.m_ChkCompressionTransfer.Location = new System.Drawing.Point(26, 141);
            this.m_ChkCompressionTransfer.Name = "m_ChkCompressionTransfer";
            this.m_ChkCompressionTransfer.Size = new System.Drawing.Size(124, 16);
            this.m_ChkCompressionTransfer.TabIndex = 5;
            this.m_ChkCompressionTransfer.Text = "圧縮転送を使用する";
            this.m_ChkCompressionTransfer.UseVisualStyleBackColor = true;
            // 
            // m_ChkEncryptionTransfer
            // 
            this.m_ChkEncryptionTransfer.AutoSize = true;
            this.m_ChkEncryptionTransfer.Location = new System.Drawing.Point(26, 119);
            this.m_ChkEncryptionTransfer.Name = "m_ChkEncryptionTransfer";
            this.m_ChkEncryptionTransfer.Size = new System.Drawing.Size(136, 16);
            this.m_ChkEncryptionTransfer.TabIndex = 4;
            this.m_ChkEncryptionTransfer.Text = "暗号化転送を使用する";
            this.m_ChkEncryptionTransfer.UseVisualStyleBackColor = true;
            // 
            // m_ChkMakeLogFile
            // 
            this.m_ChkMakeLogFile.AutoSize = true;
            this.m_ChkMakeLogFile.Location = new System.Drawing.Point(26, 97);
            this.m_ChkMakeLogFile.Name = "m_ChkMakeLogFile";
            this.m_ChkMakeLogFile.Size = new System.Drawing.Size(178, 16);
            this.m_ChkMakeLogFile.TabIndex = 3;
            this.m_ChkMakeLogFile.Text = "バックアップログファイルを作成する";
            this.m_ChkMakeLogFile.UseVisualStyleBackColor = true;
            // 
            // m_ChkDiscriminableFolder
            // 
            this.m_ChkDiscriminableFolder.AutoSize = true;
            this.m_ChkDiscriminableFolder.Location = new System.Drawing.Point(26, 75);
            this.m_ChkDiscriminableFolder.Name = "m_ChkDiscriminableFolder";
            this.m_ChkDiscriminableFolder.Size = new System.Drawing.Size(241, 16);
            this.m_ChkDiscriminableFolder.TabIndex = 2;
            this.m_ChkDiscriminableFolder.Text = "バックアップ元が識別可能なフォルダを作成する";
            this.m_ChkDiscriminableFolder.UseVisualStyleBackColor = true;
            // 
            // m_CobOpMode
            // 
            this.m_CobOpMode.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.m_CobOpMode.FormattingEnabled = true;
            this.m_CobOpMode.Items.AddRange(new object[] {
            "通常バックアップ",
            "上書きバックアップ（増分バックアップ）",
            "上書きバックアップ（差分バックアップ）"});
            this.m_CobOpMode.Location = new System.Drawing.Point(46, 31);
            this.m_CobOpMode.Name = "m_CobOpMode";
            this.m_CobOpMode.Size = new System.Drawing.Size(231, 20);
            this.m_CobOpMode.TabIndex = 1;
            this.m_CobOpMode.SelectedIndexChanged += new System.EventHandler(this.m_CobOpMode_SelectedIndexChanged);
            // 
            // m_LblOpMode
            // 
            this.m_LblOpMode.AutoSize = true;
            this.m_LblOpMode.Location = new System.Drawing.Point(24, 15);
            this.m_LblOpMode.Name = "m_LblOpMode";
            this.m_LblOpMode.Size = new System.Drawing.Size(107, 12);
            this.m_LblOpMode.TabIndex = 0;
            this.m_LblOpMode.Text = "バックアップ動作モード";
            // 
            // m_PMenuBackupFolder
            // 
            this.m_PMenuBackupFolder.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.m_PMItemAddFolder,
            this.m_PMItemEditFolder,
            this.m_PMItemDeleteFolder});
            this.m_PMenuBackupFolder.Name = "m_PMenuBackupFolder";
            this.m_PMenuBackupFolder.Size = new System.Drawing.Size(99, 70);
            // 
            // m_PMItemAddFolder
            // 
            this.m_PMItemAddFolder.Name = "m_PMItemAddFolder";
            this.m_PMItemAddFolder.Size = new System.Drawing.Size(98, 22);
            this.m_PMItemAddFolder.Text = "追加";
            // 
            // m_PMItemEditFolder
            // 
            this.m_PMItemEditFolder.Name = "m_PMItemEditFolder";
            this.m_PMItemEditFolder.Size = new System.Drawing.Size(98, 22);
            this.m_PMItemEditFolder.Text = "編集";
            // 
            // m_PMItemDeleteFolder
            // 
            this.m_PMItemDeleteFolder.Name = "m_PMItemDeleteFolder";
            this.m_PMItemDeleteFolder.Size = new System.Drawing.Size(98, 22);
            this.m_PMItemDeleteFolder.Text = "削除";
            // 
            // m_BtnOk
            // 
            this.m_BtnOk.Location = new System.Drawing.Point(739, 518);
            this.m_BtnOk.Name = "m_BtnOk";
            this.m_BtnOk.Size = new System.Drawing.Size(75, 23);
            this.m_BtnOk.TabIndex = 12;
            this.m_BtnOk.Text = "登録";
            this.m_BtnOk.UseVisualStyleBackColor = true;
            this.m_BtnOk.Click += new System.EventHandler(this.m_BtnOk_Click);
            // 
            // m_BtnCancel
            // 
            this.m_BtnCancel.Location = new System.Drawing.Point(820, 518);
            this.m_BtnCancel.Name = "m_BtnCancel";
            this.m_BtnCancel.Size = new System.Drawing.Size(75, 23);
            this.m_BtnCancel.TabIndex = 13;
            this.m_BtnCancel.Text = "閉じる";
            this.m_BtnCancel.UseVisualStyleBackColor = true;
            this.m_BtnCancel.Click += new System.EventHandler(this.m_BtnCancel_Click);
            // 
            // m_PnlmTargetFolderList
            // 
            this.m_PnlmTargetFolderList.Controls.Add(this.m_GridTargetFolderList);
            this.m_PnlmTargetFolderList.Controls.Add(this.m_TbarSelectFolder);
            this.m_PnlmTargetFolderList.Location = new System.Drawing.Point(15, 62);
            this.m_PnlmTargetFolderList.Name = "m_PnlmTargetFolderList";
            this.m_PnlmTargetFolderList.Size = new System.Drawing.Size(880, 132);
            this.m_PnlmTargetFolderList.TabIndex = 15;
            // 
            // m_GridTargetFolderList
            // 
            this.m_GridTargetFolderList.AllowUserToResizeRows = false;
            this.m_GridTargetFolderList.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
            this.m_GridTargetFolderList.BackgroundColor = System.Drawing.Color.White;
            dataGridViewCellStyle1.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
            dataGridViewCellStyle1.BackColor = System.Drawing.SystemColors.Control;
            dataGridViewCellStyle1.Font = new System.Drawing.Font("MS UI Gothic", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            dataGridViewCellStyle1.ForeColor = System.Drawing.SystemColors.WindowText;
            dataGridViewCellStyle1.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle1.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle1.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.m_GridTargetFolderList.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle1;
            this.m_GridTargetFolderList.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.m_GridTargetFolderList.Dock = System.Windows.Forms.DockStyle.Fill;
            this.m_GridTargetFolderList.GridColor = System.Drawing.Color.Black;
            this.m_GridTargetFolderList.Location = new System.Drawing.Point(0, 25);
            this.m_GridTargetFolderList.Name = "m_GridTargetFolderList";
            this.m_GridTargetFolderList.RowTemplate.Height = 21;
            this.m_GridTargetFolderList.Size = new System.Drawing.Size(880, 107);
            this.m_GridTargetFolderList.TabIndex = 1;
            this.m_GridTargetFolderList.CellValueChanged += new System.Windows.Forms.DataGridViewCellEventHandler(this.m_GridBackupFolderList_CellValueChanged);
            this.m_GridTargetFolderList.RowEnter += new System.Windows.Forms.DataGridViewCellEventHandler(this.m_GridTargetFolderList_RowEnter);
            this.m_GridTargetFolderList.RowValidating += new System.Windows.Forms.DataGridViewCellCancelEventHandler(this.m_GridTargetFolderList_RowValidating);
            this.m_GridTargetFolderList.RowsAdded += new System.Windows.Forms.DataGridViewRowsAddedEventHandler(this.m_GridBackupFolderList_RowsAdded);
            this.m_GridTargetFolderList.CellEndEdit += new System.Windows.Forms.DataGridViewCellEventHandler(this.m_GridBackupFolderList_CellValueChanged);
            this.m_GridTargetFolderList.CellPainting += new System.Windows.Forms.DataGridViewCellPaintingEventHandler(this.m_GridBackupFolderList_CellPainting);
            this.m_GridTargetFolderList.CellEnter += new System.Windows.Forms.DataGridViewCellEventHandler(this.m_GridTargetFolderList_CellEnter);
            this.m_GridTargetFolderList.RowsRemoved += new System.Windows.Forms.DataGridViewRowsRemovedEventHandler(this.m_GridBackupFolderList_RowsRemoved);
            this.m_GridTargetFolderList.RowHeaderMouseClick += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.m_GridTargetFolderList_RowHeaderMouseClick);
            // 
            // m_GrpSchedule
            // 
            this.m_GrpSchedule.Controls.Add(this.m_PnlDetailSetting);
            this.m_GrpSchedule.Controls.Add(this.label1);
            this.m_GrpSchedule.Controls.Add(this.label4);
            this.m_GrpSchedule.Controls.Add(this.m_NumStartHour);
            this.m_GrpSchedule.Controls.Add(this.label2);
            this.m_GrpSchedule.Controls.Add(this.label3);
            this.m_GrpSchedule.Controls.Add(this.m_NumStartMinute);
            this.m_GrpSchedule.Controls.Add(this.m_CboRunningUnitList);
            this.m_GrpSchedule.Location = new System.Drawing.Point(15, 213);
            this.m_GrpSchedule.Name = "m_GrpSchedule";
            this.m_GrpSchedule.Size = new System.Drawing.Size(438, 299);
            this.m_GrpSchedule.TabIndex = 16;
            this.m_GrpSchedule.TabStop = false;
            this.m_GrpSchedule.Text = "スケジュール";
            // 
            // m_GrpOpMode
            // 
            this.m_GrpOpMode.Controls.Add(this.m_ChkOverwrite);
            this.m_GrpOpMode.Controls.Add(this.m_LblOpMode);
            this.m_GrpOpMode.Controls.Add(this.m_ChkForcedBackup);
            this.m_GrpOpMode.Controls.Add(this.m_CobOpMode);
            this.m_GrpOpMode.Controls.Add(this.m_ChkCompressionTransfer);
            this.m_GrpOpMode.Controls.Add(this.m_ChkDiscriminableFolder);
            this.m_GrpOpMode.Controls.Add(this.m_ChkEncryptionTransfer);
            this.m_GrpOpMode.Controls.Add(this.m_ChkMakeLogFile);
            this.m_GrpOpMode.Location = new System.Drawing.Point(461, 213);
            this.m_GrpOpMode.Name = "m_GrpOpMode";
            this.m_GrpOpMode.Size = new System.Drawing.Size(434, 299);
            this.m_GrpOpMode.TabIndex = 17;
            this.m_GrpOpMode.TabStop = false;
            this.m_GrpOpMode.Text = "動作モード／オプション";
            // 
            // DlgSettingBackupMode
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(907, 554);
            this.Controls.Add(this.m_GrpOpMode);
            this.Controls.Add(this.m_GrpSchedule);
            this.Controls.Add(this.m_PnlmTargetFolderList);
            this.Controls.Add(this.m_BtnCancel);
            this.Controls.Add(this.m_BtnOk);
            this.Controls.Add(this.TaskName);
            this.Controls.Add(this.m_LblTaskName);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "DlgSettingBackupMode";
            this.ShowInTaskbar = false;
            this.Text = "バックアップ詳細設定";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.DlgSettingBackupMode_FormClosing);
            ((System.ComponentModel.ISupportInitialize)(this.m_NumStartHour)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_NumStartMinute)).EndInit();
            this.m_TbarSelectFolder.ResumeLayout(false);
            this.m_TbarSelectFolder.PerformLayout();
            this.m_PMenuBackupFolder.ResumeLayout(false);
            this.m_PnlmTargetFolderList.ResumeLayout(false);
            this.m_PnlmTargetFolderList.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_GridTargetFolderList)).EndInit();
            this.m_GrpSchedule.ResumeLayout(false);
            this.m_GrpSchedule.PerformLayout();
            this.m_GrpOpMode.ResumeLayout(false);
            this.m_GrpOpMode.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Label m_LblTaskName;
        private System.Windows.Forms.TextBox TaskName;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.ComboBox m_CboRunningUnitList;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.NumericUpDown m_NumStartHour;
        private System.Windows.Forms.NumericUpDown m_NumStartMinute;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Panel m_PnlDetailSetting;
        private System.Windows.Forms.ToolStrip m_TbarSelectFolder;
        private System.Windows.Forms.ToolStripButton m_TBtnDeleteRecord;
        private System.Windows.Forms.ComboBox m_CobOpMode;
        private System.Windows.Forms.Label m_LblOpMode;
        private System.Windows.Forms.CheckBox m_ChkDiscriminableFolder;
        private System.Windows.Forms.CheckBox m_ChkEncryptionTransfer;
        private System.Windows.Forms.CheckBox m_ChkMakeLogFile;
        private System.Windows.Forms.CheckBox m_ChkCompressionTransfer;
        private System.Windows.Forms.CheckBox m_ChkOverwrite;
        private System.Windows.Forms.CheckBox m_ChkForcedBackup;
        private System.Windows.Forms.Button m_BtnOk;
        private System.Windows.Forms.Button m_BtnCancel;
        private System.Windows.Forms.ContextMenuStrip m_PMenuBackupFolder;
        private System.Windows.Forms.ToolStripMenuItem m_PMItemAddFolder;
        private System.Windows.Forms.ToolStripMenuItem m_PMItemEditFolder;
        private System.Windows.Forms.ToolStripMenuItem m_PMItemDeleteFolder;
        private System.Windows.Forms.Panel m_PnlmTargetFolderList;
        private System.Windows.Forms.GroupBox m_GrpSchedule;
        private System.Windows.Forms.GroupBox m_GrpOpMode;
        private System.Windows.Forms.DataGridView m_GridTargetFolderList;
        private System.Windows.Forms.ToolStripLabel m_TLblBackupListTitle;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
    }
}
