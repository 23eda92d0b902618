namespace TeraSync
{
	partial class DlgMainSetting
	{
		/// <summary>
		/// 必要なデザイナ変数です。
		/// </summary>
		private System.ComponentModel.IContainer components = null;
		//===============================================
		// フォーム処理
		//===============================================
		#region フォーム処理
		/// <summary>
		/// 使用中のすべてのリソースをクリーンアップします。
		/// </summary>
		/// <param name="disposing">マネージ リソースを破棄する場合は true を指定し、その他の場合は false を指定します。</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}
		#endregion
		//===============================================
		// ウィンドウコントロール
		//===============================================
		#region ウィンドウコントロール

		#region Designer で生成されたコード
		/// <summary>
		/// デザイナ サポートに必要なメソッドです。このメソッドの内容を
		/// コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DlgMainSetting));
			System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle2 = new System.Windows.Forms.DataGridViewCellStyle();
			System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
			System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle3 = new System.Windows.Forms.DataGridViewCellStyle();
			this.m_TabCtrlMainSetting = new System.Windows.Forms.TabControl();
			this.m_TpgGeneral = new System.Windows.Forms.TabPage();
			this.m_SplitContainer = new System.Windows.Forms.SplitContainer();
			this.m_LstDetectedList = new System.Windows.Forms.ListView();
			this.m_ColHdrDetectedName = new System.Windows.Forms.ColumnHeader();
			this.m_ColHdrDetectedIpAddress = new System.Windows.Forms.ColumnHeader();
			this.m_TbarDetectedList = new System.Windows.Forms.ToolStrip();
			this.toolStripLabel1 = new System.Windows.Forms.ToolStripLabel();
			this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
			this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
			this.m_TBtnUpdateDetectedList = new System.Windows.Forms.ToolStripButton();
			this.m_LstTargetIpList = new System.Windows.Forms.ListView();
			this.m_ColHdrIpAddress = new System.Windows.Forms.ColumnHeader();
			this.m_TbarTargetIpList = new System.Windows.Forms.ToolStrip();
			this.toolStripLabel2 = new System.Windows.Forms.ToolStripLabel();
			this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
			this.toolStripSeparator4 = new System.Windows.Forms.ToolStripSeparator();
			this.m_TBtnAddIp = new System.Windows.Forms.ToolStripButton();
			this.m_TBtnDeleteIp = new System.Windows.Forms.ToolStripButton();
			this.m_BtnBackupSearchPassword = new System.Windows.Forms.Button();
			this.m_LblBackupSearchPassword = new System.Windows.Forms.Label();
			this.m_TpgBackup = new System.Windows.Forms.TabPage();
			this.m_LstBackupTaskList = new System.Windows.Forms.ListView();
			this.m_ClmHdrTaskName = new System.Windows.Forms.ColumnHeader();
			this.m_ClmHdrSchedule = new System.Windows.Forms.ColumnHeader();
			this.m_ClmHdrDate = new System.Windows.Forms.ColumnHeader();
			this.m_ClmHdrTime = new System.Windows.Forms.ColumnHeader();
			this.m_ClmHdrOpMode = new System.Windows.Forms.ColumnHeader();
			this.m_ClmHdrStatus = new System.Windows.Forms.ColumnHeader();
			this.m_PMenuBackup = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.m_PMItemAddTask = new System.Windows.Forms.ToolStripMenuItem();
			this.m_PMItemEditTask = new System.Windows.Forms.ToolStripMenuItem();
			this.m_PMItemDeleteTask = new System.Windows.Forms.ToolStripMenuItem();
			this.m_TStripBackup = new System.Windows.Forms.ToolStrip();
			this.m_TLblBackupListTitle = new System.Windows.Forms.ToolStripLabel();
			this.toolStripSeparator6 = new System.Windows.Forms.ToolStripSeparator();
			this.toolStripSeparator7 = new System.Windows.Forms.ToolStripSeparator();
			this.m_TBtnAddTask = new System.Windows.Forms.ToolStripButton();
			this.m_TBtnEditTask = new System.Windows.Forms.ToolStripButton();
			this.m_TBtnDeleteTask = new System.Windows.Forms.ToolStripButton();
			this.m_TBtnRefleshTask = new System.Windows.Forms.ToolStripButton();
			this.m_TpgReplication = new System.Windows.Forms.TabPage();
			this.m_GridReplicationList = new System.Windows.Forms.DataGridView();
			this.m_ClmStatusInRepList = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.m_TStripReplication = new System.Windows.Forms.ToolStrip();
			this.m_TLblReplicationListTitle = new System.Windows.Forms.ToolStripLabel();
			this.toolStripSeparator5 = new System.Windows.Forms.ToolStripSeparator();
			this.toolStripSeparator8 = new System.Windows.Forms.ToolStripSeparator();
			this.m_TBtnDeleteReplicationRecord = new System.Windows.Forms.ToolStripButton();
			this.toolStripSeparator9 = new System.Windows.Forms.ToolStripSeparator();
			this.m_TBtnResync = new System.Windows.Forms.ToolStripButton();
			this.m_TBtnApply = new System.Windows.Forms.ToolStripButton();
			this.m_BtnOk = new System.Windows.Forms.Button();
			this.m_ProgBarReplication = new System.Windows.Forms.ProgressBar();
			this.timerReadFile = new System.Windows.Forms.Timer(this.components);
			this.dataGridViewTextBoxColumn1 = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.m_TabCtrlMainSetting.SuspendLayout();
			this.m_TpgGeneral.SuspendLayout();
			this.m_SplitContainer.Panel1.SuspendLayout();
			this.m_SplitContainer.Panel2.SuspendLayout();
			this.m_SplitContainer.SuspendLayout();
			this.m_TbarDetectedList.SuspendLayout();
			this.m_TbarTargetIpList.SuspendLayout();
			this.m_TpgBackup.SuspendLayout();
			this.m_PMenuBackup.SuspendLayout();
			this.m_TStripBackup.SuspendLayout();
			this.m_TpgReplication.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.m_GridReplicationList)).BeginInit();
			this.m_TStripReplication.SuspendLayout();
			this.SuspendLayout();
			// 
			// m_TabCtrlMainSetting
			// 
			resources.ApplyResources(this.m_TabCtrlMainSetting, "m_TabCtrlMainSetting");
			this.m_TabCtrlMainSetting.Controls.Add(this.m_TpgGeneral);
			this.m_TabCtrlMainSetting.Controls.Add(this.m_TpgBackup);
			this.m_TabCtrlMainSetting.Controls.Add(this.m_TpgReplication);
			this.m_TabCtrlMainSetting.Name = "m_TabCtrlMainSetting";
			this.m_TabCtrlMainSetting.SelectedIndex = 0;
			this.m_TabCtrlMainSetting.Selecting += new System.Windows.Forms.TabControlCancelEventHandler(this.m_TabCtrlMainSetting_Selecting);
			this.m_TabCtrlMainSetting.SelectedIndexChanged += new System.EventHandler(this.m_TabCtrlMainSetting_SelectedIndexChanged);
			// 
			// m_TpgGeneral
			// 
			this.m_TpgGeneral.Controls.Add(this.m_SplitContainer);
			this.m_TpgGeneral.Controls.Add(this.m_BtnBackupSearchPassword);
			this.m_TpgGeneral.Controls.Add(this.m_LblBackupSearchPassword);
			resources.ApplyResources(this.m_TpgGeneral, "m_TpgGeneral");
			this.m_TpgGeneral.Name = "m_TpgGeneral";
			this.m_TpgGeneral.UseVisualStyleBackColor = true;
			this.m_TpgGeneral.Enter += new System.EventHandler(this.m_TpgGeneral_Enter);
			// 
			// m_SplitContainer
			// 
			resources.ApplyResources(this.m_SplitContainer, "m_SplitContainer");
			this.m_SplitContainer.Name = "m_SplitContainer";
			// 
			// m_SplitContainer.Panel1
			// 
			this.m_SplitContainer.Panel1.Controls.Add(this.m_LstDetectedList);
			this.m_SplitContainer.Panel1.Controls.Add(this.m_TbarDetectedList);
			// 
			// m_SplitContainer.Panel2
			// 
			this.m_SplitContainer.Panel2.Controls.Add(this.m_LstTargetIpList);
			this.m_SplitContainer.Panel2.Controls.Add(this.m_TbarTargetIpList);
			// 
			// m_LstDetectedList
			// 
			this.m_LstDetectedList.CausesValidation = false;
			this.m_LstDetectedList.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.m_ColHdrDetectedName,
            this.m_ColHdrDetectedIpAddress});
			resources.ApplyResources(this.m_LstDetectedList, "m_LstDetectedList");
			this.m_LstDetectedList.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
			this.m_LstDetectedList.MultiSelect = false;
			this.m_LstDetectedList.Name = "m_LstDetectedList";
			this.m_LstDetectedList.UseCompatibleStateImageBehavior = false;
			this.m_LstDetectedList.View = System.Windows.Forms.View.Details;
			this.m_LstDetectedList.ItemSelectionChanged += new System.Windows.Forms.ListViewItemSelectionChangedEventHandler(this.m_LstDetectedList_ItemSelectionChanged);
			this.m_LstDetectedList.ColumnWidthChanging += new System.Windows.Forms.ColumnWidthChangingEventHandler(this.m_LstDetectedList_ColumnWidthChanging);
			// 
			// m_ColHdrDetectedName
			// 
			resources.ApplyResources(this.m_ColHdrDetectedName, "m_ColHdrDetectedName");
			// 
			// m_ColHdrDetectedIpAddress
			// 
			resources.ApplyResources(this.m_ColHdrDetectedIpAddress, "m_ColHdrDetectedIpAddress");
			// 
			// m_TbarDetectedList
			// 
			this.m_TbarDetectedList.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripLabel1,
            this.toolStripSeparator1,
            this.toolStripSeparator2,
            this.m_TBtnUpdateDetectedList});
			resources.ApplyResources(this.m_TbarDetectedList, "m_TbarDetectedList");
			this.m_TbarDetectedList.Name = "m_TbarDetectedList";
			// 
			// toolStripLabel1
			// 
			resources.ApplyResources(this.toolStripLabel1, "toolStripLabel1");
			this.toolStripLabel1.Name = "toolStripLabel1";
			// 
			// toolStripSeparator1
			// 
			this.toolStripSeparator1.Name = "toolStripSeparator1";
			resources.ApplyResources(this.toolStripSeparator1, "toolStripSeparator1");
			// 
			// toolStripSeparator2
			// 
			this.toolStripSeparator2.Name = "toolStripSeparator2";
			resources.ApplyResources(this.toolStripSeparator2, "toolStripSeparator2");
			// 
			// m_TBtnUpdateDetectedList
			// 
			this.m_TBtnUpdateDetectedList.Image = global::TeraSync.Properties.Resources.refresh;
			resources.ApplyResources(this.m_TBtnUpdateDetectedList, "m_TBtnUpdateDetectedList");
			this.m_TBtnUpdateDetectedList.Name = "m_TBtnUpdateDetectedList";
			this.m_TBtnUpdateDetectedList.Click += new System.EventHandler(this.m_TBtnUpdateDetectedList_Click);
			// 
			// m_LstTargetIpList
			// 
			this.m_LstTargetIpList.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.m_ColHdrIpAddress});
			resources.ApplyResources(this.m_LstTargetIpList, "m_LstTargetIpList");
			this.m_LstTargetIpList.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
			this.m_LstTargetIpList.Name = "m_LstTargetIpList";
			this.m_LstTargetIpList.UseCompatibleStateImageBehavior = false;
			this.m_LstTargetIpList.View = System.Windows.Forms.View.Details;
			this.m_LstTargetIpList.ColumnWidthChanging += new System.Windows.Forms.ColumnWidthChangingEventHandler(this.m_LstTargetIpList_ColumnWidthChanging);
			// 
			// m_ColHdrIpAddress
			// 
			resources.ApplyResources(this.m_ColHdrIpAddress, "m_ColHdrIpAddress");
			// 
			// m_TbarTargetIpList
			// 
			this.m_TbarTargetIpList.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripLabel2,
            this.toolStripSeparator3,
            this.toolStripSeparator4,
            this.m_TBtnAddIp,
            this.m_TBtnDeleteIp});
			resources.ApplyResources(this.m_TbarTargetIpList, "m_TbarTargetIpList");
			this.m_TbarTargetIpList.Name = "m_TbarTargetIpList";
			// 
			// toolStripLabel2
			// 
			resources.ApplyResources(this.toolStripLabel2, "toolStripLabel2");
			this.toolStripLabel2.Name = "toolStripLabel2";
			// 
			// toolStripSeparator3
			// 
			this.toolStripSeparator3.Name = "toolStripSeparator3";
			resources.ApplyResources(this.toolStripSeparator3, "toolStripSeparator3");
			// 
			// toolStripSeparator4
			// 
			this.toolStripSeparator4.Name = "toolStripSeparator4";
			resources.ApplyResources(this.toolStripSeparator4, "toolStripSeparator4");
			// 
			// m_TBtnAddIp
			// 
			this.m_TBtnAddIp.Image = global::TeraSync.Properties.Resources.AddHS;
			resources.ApplyResources(this.m_TBtnAddIp, "m_TBtnAddIp");
			this.m_TBtnAddIp.Name = "m_TBtnAddIp";
			this.m_TBtnAddIp.Click += new System.EventHandler(this.m_TBtnAddIp_Click);
			// 
			// m_TBtnDeleteIp
			// 
			this.m_TBtnDeleteIp.Image = global::TeraSync.Properties.Resources.DeleteHS;
			resources.ApplyResources(this.m_TBtnDeleteIp, "m_TBtnDeleteIp");
			this.m_TBtnDeleteIp.Name = "m_TBtnDeleteIp";
			this.m_TBtnDeleteIp.Click += new System.EventHandler(this.m_TBtnDeleteIp_Click);
			// 
			// m_BtnBackupSearchPassword
			// 
			resources.ApplyResources(this.m_BtnBackupSearchPassword, "m_BtnBackupSearchPassword");
			this.m_BtnBackupSearchPassword.Name = "m_BtnBackupSearchPassword";
			this.m_BtnBackupSearchPassword.UseVisualStyleBackColor = true;
			this.m_BtnBackupSearchPassword.Click += new System.EventHandler(this.m_BtnBackupSearchPassword_Click);
			// 
			// m_LblBackupSearchPassword
			// 
			resources.ApplyResources(this.m_LblBackupSearchPassword, "m_LblBackupSearchPassword");
			this.m_LblBackupSearchPassword.Name = "m_LblBackupSearchPassword";
			// 
			// m_TpgBackup
			// 
			this.m_TpgBackup.Controls.Add(this.m_LstBackupTaskList);
			this.m_TpgBackup.Controls.Add(this.m_TStripBackup);
			resources.ApplyResources(this.m_TpgBackup, "m_TpgBackup");
			this.m_TpgBackup.Name = "m_TpgBackup";
			this.m_TpgBackup.UseVisualStyleBackColor = true;
			this.m_TpgBackup.Enter += new System.EventHandler(this.m_TpgBackup_Enter);
			// 
			// m_LstBackupTaskList
			// 
			this.m_LstBackupTaskList.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.m_ClmHdrTaskName,
            this.m_ClmHdrSchedule,
            this.m_ClmHdrDate,
            this.m_ClmHdrTime,
            this.m_ClmHdrOpMode,
            this.m_ClmHdrStatus});
			this.m_LstBackupTaskList.ContextMenuStrip = this.m_PMenuBackup;
			resources.ApplyResources(this.m_LstBackupTaskList, "m_LstBackupTaskList");
			this.m_LstBackupTaskList.FullRowSelect = true;
			this.m_LstBackupTaskList.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
			this.m_LstBackupTaskList.Name = "m_LstBackupTaskList";
			this.m_LstBackupTaskList.UseCompatibleStateImageBehavior = false;
			this.m_LstBackupTaskList.View = System.Windows.Forms.View.Details;
			// 
			// m_ClmHdrTaskName
			// 
			resources.ApplyResources(this.m_ClmHdrTaskName, "m_ClmHdrTaskName");
			// 
			// m_ClmHdrSchedule
			// 
			resources.ApplyResources(this.m_ClmHdrSchedule, "m_ClmHdrSchedule");
			// 
			// m_ClmHdrDate
			// 
			resources.ApplyResources(this.m_ClmHdrDate, "m_ClmHdrDate");
			// 
			// m_ClmHdrTime
			// 
			resources.ApplyResources(this.m_ClmHdrTime, "m_ClmHdrTime");
			// 
			// m_ClmHdrOpMode
			// 
			resources.ApplyResources(this.m_ClmHdrOpMode, "m_ClmHdrOpMode");
			// 
			// m_ClmHdrStatus
			// 
			resources.ApplyResources(this.m_ClmHdrStatus, "m_ClmHdrStatus");
			// 
			// m_PMenuBackup
			// 
			this.m_PMenuBackup.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.m_PMItemAddTask,
            this.m_PMItemEditTask,
            this.m_PMItemDeleteTask});
			this.m_PMenuBackup.Name = "m_PMenuBackup";
			resources.ApplyResources(this.m_PMenuBackup, "m_PMenuBackup");
			// 
			// m_PMItemAddTask
			// 
			this.m_PMItemAddTask.Name = "m_PMItemAddTask";
			resources.ApplyResources(this.m_PMItemAddTask, "m_PMItemAddTask");
			this.m_PMItemAddTask.Click += new System.EventHandler(this.m_PMItemAddTask_Click);
			// 
			// m_PMItemEditTask
			// 
			this.m_PMItemEditTask.Name = "m_PMItemEditTask";
			resources.ApplyResources(this.m_PMItemEditTask, "m_PMItemEditTask");
			this.m_PMItemEditTask.Click += new System.EventHandler(this.m_PMItemEditTask_Click);
			// 
			// m_PMItemDeleteTask
			// 
			this.m_PMItemDeleteTask.Name = "m_PMItemDeleteTask";
			resources.ApplyResources(this.m_PMItemDeleteTask, "m_PMItemDeleteTask");
			this.m_PMItemDeleteTask.Click += new System.EventHandler(this.m_PMItemDeleteTask_Click);
			// 
			// m_TStripBackup
			// 
			this.m_TStripBackup.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.m_TLblBackupListTitle,
            this.toolStripSeparator6,
            this.toolStripSeparator7,
            this.m_TBtnAddTask,
            this.m_TBtnEditTask,
            this.m_TBtnDeleteTask,
            this.m_TBtnRefleshTask});
			resources.ApplyResources(this.m_TStripBackup, "m_TStripBackup");
			this.m_TStripBackup.Name = "m_TStripBackup";
			// 
			// m_TLblBackupListTitle
			// 
			resources.ApplyResources(this.m_TLblBackupListTitle, "m_TLblBackupListTitle");
			this.m_TLblBackupListTitle.Name = "m_TLblBackupListTitle";
			this.m_TLblBackupListTitle.Overflow = System.Windows.Forms.ToolStripItemOverflow.Never;
			// 
			// toolStripSeparator6
			// 
			this.toolStripSeparator6.Name = "toolStripSeparator6";
			resources.ApplyResources(this.toolStripSeparator6, "toolStripSeparator6");
			// 
			// toolStripSeparator7
			// 
			this.toolStripSeparator7.Name = "toolStripSeparator7";
			resources.ApplyResources(this.toolStripSeparator7, "toolStripSeparator7");
			// 
			// m_TBtnAddTask
			// 
			this.m_TBtnAddTask.Image = global::TeraSync.Properties.Resources.AddTableHS;
			resources.ApplyResources(this.m_TBtnAddTask, "m_TBtnAddTask");
			this.m_TBtnAddTask.Name = "m_TBtnAddTask";
			this.m_TBtnAddTask.Click += new System.EventHandler(this.m_TBtnAddTask_Click);
			// 
			// m_TBtnEditTask
			// 
			this.m_TBtnEditTask.Image = global::TeraSync.Properties.Resources.EditTableHS;
			resources.ApplyResources(this.m_TBtnEditTask, "m_TBtnEditTask");
			this.m_TBtnEditTask.Name = "m_TBtnEditTask";
			this.m_TBtnEditTask.Click += new System.EventHandler(this.m_TBtnEditTask_Click);
			// 
			// m_TBtnDeleteTask
			// 
			this.m_TBtnDeleteTask.Image = global::TeraSync.Properties.Resources.DeleteHS;
			resources.ApplyResources(this.m_TBtnDeleteTask, "m_TBtnDeleteTask");
			this.m_TBtnDeleteTask.Name = "m_TBtnDeleteTask";
			this.m_TBtnDeleteTask.Click += new System.EventHandler(this.m_TBtnDelTask_Click);
			// 
			// m_TBtnRefleshTask
			// 
			this.m_TBtnRefleshTask.Image = global::TeraSync.Properties.Resources.refresh;
			resources.ApplyResources(this.m_TBtnRefleshTask, "m_TBtnRefleshTask");
			this.m_TBtnRefleshTask.Name = "m_TBtnRefleshTask";
			this.m_TBtnRefleshTask.Click += new System.EventHandler(this.m_TBtnRefleshTask_Click);
			// 
			// m_TpgReplication
			// 
			this.m_TpgReplication.Controls.Add(this.m_GridReplicationList);
			this.m_TpgReplication.Controls.Add(this.m_TStripReplication);
			resources.ApplyResources(this.m_TpgReplication, "m_TpgReplication");
			this.m_TpgReplication.Name = "m_TpgReplication";
			this.m_TpgReplication.UseVisualStyleBackColor = true;
			this.m_TpgReplication.Enter += new System.EventHandler(this.m_TpgReplication_Enter);
			// 
			// m_GridReplicationList
			// 
			this.m_GridReplicationList.AllowUserToResizeRows = false;
			this.m_GridReplicationList.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
			this.m_GridReplicationList.BackgroundColor = System.Drawing.Color.White;
			dataGridViewCellStyle2.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
			dataGridViewCellStyle2.BackColor = System.Drawing.SystemColors.Control;
			dataGridViewCellStyle2.Font = new System.Drawing.Font("MS UI Gothic", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
			dataGridViewCellStyle2.ForeColor = System.Drawing.SystemColors.WindowText;
			dataGridViewCellStyle2.SelectionBackColor = System.Drawing.SystemColors.Highlight;
			dataGridViewCellStyle2.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
			dataGridViewCellStyle2.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
			this.m_GridReplicationList.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle2;
			this.m_GridReplicationList.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			this.m_GridReplicationList.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.m_ClmStatusInRepList});
			resources.ApplyResources(this.m_GridReplicationList, "m_GridReplicationList");
			this.m_GridReplicationList.GridColor = System.Drawing.Color.Black;
			this.m_GridReplicationList.Name = "m_GridReplicationList";
			this.m_GridReplicationList.RowTemplate.Height = 21;
			this.m_GridReplicationList.CellValueChanged += new System.Windows.Forms.DataGridViewCellEventHandler(this.m_GridRepliFolderList_CellValueChanged);
			this.m_GridReplicationList.RowEnter += new System.Windows.Forms.DataGridViewCellEventHandler(this.m_GridReplicationList_RowEnter);
			this.m_GridReplicationList.RowValidating += new System.Windows.Forms.DataGridViewCellCancelEventHandler(this.m_GridReplicationList_RowValidating);
			this.m_GridReplicationList.CellValidating += new System.Windows.Forms.DataGridViewCellValidatingEventHandler(this.m_GridRepliFolderList_CellValidating);
			this.m_GridReplicationList.RowsAdded += new System.Windows.Forms.DataGridViewRowsAddedEventHandler(this.m_GridBackupFolderList_RowsAdded);
			this.m_GridReplicationList.CellEndEdit += new System.Windows.Forms.DataGridViewCellEventHandler(this.m_GridRepliFolderList_CellValueChanged);
			this.m_GridReplicationList.CellPainting += new System.Windows.Forms.DataGridViewCellPaintingEventHandler(this.m_GridRepliFolderList_CellPainting);
			this.m_GridReplicationList.CellEnter += new System.Windows.Forms.DataGridViewCellEventHandler(this.m_GridReplicationList_CellEnter);
			this.m_GridReplicationList.RowsRemoved += new System.Windows.Forms.DataGridViewRowsRemovedEventHandler(this.m_GridBackupFolderList_RowsRemoved);
			this.m_GridReplicationList.RowHeaderMouseClick += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.m_GridReplicationList_RowHeaderMouseClick);
			this.m_GridReplicationList.SelectionChanged += new System.EventHandler(this.m_GridReplicationList_SelectionChanged);
			// 
			// m_ClmStatusInRepList
			// 
			dataGridViewCellStyle1.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
			this.m_ClmStatusInRepList.DefaultCellStyle = dataGridViewCellStyle1;
			this.m_ClmStatusInRepList.FillWeight = 35F;
			resources.ApplyResources(this.m_ClmStatusInRepList, "m_ClmStatusInRepList");
			this.m_ClmStatusInRepList.Name = "m_ClmStatusInRepList";
			this.m_ClmStatusInRepList.ReadOnly = true;
			this.m_ClmStatusInRepList.Resizable = System.Windows.Forms.DataGridViewTriState.True;
			this.m_ClmStatusInRepList.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
			// 
			// m_TStripReplication
			// 
			this.m_TStripReplication.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.m_TLblReplicationListTitle,
            this.toolStripSeparator5,
            this.toolStripSeparator8,
            this.m_TBtnDeleteReplicationRecord,
            this.toolStripSeparator9,
            this.m_TBtnResync,
            this.m_TBtnApply});
			resources.ApplyResources(this.m_TStripReplication, "m_TStripReplication");
			this.m_TStripReplication.Name = "m_TStripReplication";
			// 
			// m_TLblReplicationListTitle
			// 
			resources.ApplyResources(this.m_TLblReplicationListTitle, "m_TLblReplicationListTitle");
			this.m_TLblReplicationListTitle.Name = "m_TLblReplicationListTitle";
			// 
			// toolStripSeparator5
			// 
			this.toolStripSeparator5.Name = "toolStripSeparator5";
			resources.ApplyResources(this.toolStripSeparator5, "toolStripSeparator5");
			// 
			// toolStripSeparator8
			// 
			this.toolStripSeparator8.Name = "toolStripSeparator8";
			resources.ApplyResources(this.toolStripSeparator8, "toolStripSeparator8");
			// 
			// m_TBtnDeleteReplicationRecord
			// 
			this.m_TBtnDeleteReplicationRecord.Image = global::TeraSync.Properties.Resources.DeleteHS;
			resources.ApplyResources(this.m_TBtnDeleteReplicationRecord, "m_TBtnDeleteReplicationRecord");
			this.m_TBtnDeleteReplicationRecord.Name = "m_TBtnDeleteReplicationRecord";
			this.m_TBtnDeleteReplicationRecord.Click += new System.EventHandler(this.m_TBtnDeleteReplicationRecord_Click);
			// 
			// toolStripSeparator9
			// 
			this.toolStripSeparator9.Name = "toolStripSeparator9";
			resources.ApplyResources(this.toolStripSeparator9, "toolStripSeparator9");
			// 
			// m_TBtnResync
			// 
			resources.ApplyResources(this.m_TBtnResync, "m_TBtnResync");
			this.m_TBtnResync.Name = "m_TBtnResync";
			this.m_TBtnResync.Click += new System.EventHandler(this.m_TBtnResync_Click);
			// 
			// m_TBtnApply
			// 
			this.m_TBtnApply.Image = global::TeraSync.Properties.Resources.AddHS;
			resources.ApplyResources(this.m_TBtnApply, "m_TBtnApply");
			this.m_TBtnApply.Name = "m_TBtnApply";
			this.m_TBtnApply.Click += new System.EventHandler(this.m_TBtnApply_Click);
			// 
			// m_BtnOk
			// 
			resources.ApplyResources(this.m_BtnOk, "m_BtnOk");
			this.m_BtnOk.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.m_BtnOk.Name = "m_BtnOk";
			this.m_BtnOk.UseVisualStyleBackColor = true;
			this.m_BtnOk.Click += new System.EventHandler(this.m_BtnOk_Click);
			// 
			// m_ProgBarReplication
			// 
			resources.ApplyResources(this.m_ProgBarReplication, "m_ProgBarReplication");
			this.m_ProgBarReplication.Name = "m_ProgBarReplication";
			// 
			// timerReadFile
			// 
			this.timerReadFile.Tick += new System.EventHandler(this.timer1_Tick);
			// 
			// dataGridViewTextBoxColumn1
			// 
			dataGridViewCellStyle3.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
			this.dataGridViewTextBoxColumn1.DefaultCellStyle = dataGridViewCellStyle3;
			this.dataGridViewTextBoxColumn1.FillWeight = 30F;
			resources.ApplyResources(this.dataGridViewTextBoxColumn1, "dataGridViewTextBoxColumn1");
			this.dataGridViewTextBoxColumn1.Name = "dataGridViewTextBoxColumn1";
			this.dataGridViewTextBoxColumn1.ReadOnly = true;
			this.dataGridViewTextBoxColumn1.Resizable = System.Windows.Forms.DataGridViewTriState.False;
			this.dataGridViewTextBoxColumn1.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
			// 
			// DlgMainSetting
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.m_BtnOk;
			this.Controls.Add(this.m_BtnOk);
			this.Controls.Add(this.m_ProgBarReplication);
			this.Controls.Add(this.m_TabCtrlMainSetting);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "DlgMainSetting";
			this.Load += new System.EventHandler(this.DlgMainSetting_Load);
			this.Shown += new System.EventHandler(this.DlgMainSetting_Shown);
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FormClosing_Click);
			this.m_TabCtrlMainSetting.ResumeLayout(false);
			this.m_TpgGeneral.ResumeLayout(false);
			this.m_TpgGeneral.PerformLayout();
			this.m_SplitContainer.Panel1.ResumeLayout(false);
			this.m_SplitContainer.Panel1.PerformLayout();
			this.m_SplitContainer.Panel2.ResumeLayout(false);
			this.m_SplitContainer.Panel2.PerformLayout();
			this.m_SplitContainer.ResumeLayout(false);
			this.m_TbarDetectedList.ResumeLayout(false);
			this.m_TbarDetectedList.PerformLayout();
			this.m_TbarTargetIpList.ResumeLayout(false);
			this.m_TbarTargetIpList.PerformLayout();
			this.m_TpgBackup.ResumeLayout(false);
			this.m_TpgBackup.PerformLayout();
			this.m_PMenuBackup.ResumeLayout(false);
			this.m_TStripBackup.ResumeLayout(false);
			this.m_TStripBackup.PerformLayout();
			this.m_TpgReplication.ResumeLayout(false);
			this.m_TpgReplication.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.m_GridReplicationList)).EndInit();
			this.m_TStripReplication.ResumeLayout(false);
			this.m_TStripReplication.PerformLayout();
			this.ResumeLayout(false);

		}
		#endregion
		#endregion

		private System.Windows.Forms.TabControl m_TabCtrlMainSetting;
		private System.Windows.Forms.TabPage m_TpgBackup;
		private System.Windows.Forms.TabPage m_TpgReplication;
		private System.Windows.Forms.Button m_BtnOk;
		private System.Windows.Forms.ToolStrip m_TStripBackup;
		private System.Windows.Forms.ListView m_LstBackupTaskList;
		private System.Windows.Forms.ToolStrip m_TStripReplication;
		private System.Windows.Forms.ToolStripButton m_TBtnAddTask;
		private System.Windows.Forms.ToolStripButton m_TBtnDeleteTask;
		private System.Windows.Forms.ColumnHeader m_ClmHdrTaskName;
		private System.Windows.Forms.ColumnHeader m_ClmHdrSchedule;
		private System.Windows.Forms.ColumnHeader m_ClmHdrDate;
		private System.Windows.Forms.ColumnHeader m_ClmHdrTime;
		private System.Windows.Forms.ColumnHeader m_ClmHdrOpMode;
		private System.Windows.Forms.ToolStripButton m_TBtnEditTask;
		private System.Windows.Forms.ToolStripButton m_TBtnDeleteReplicationRecord;
		private System.Windows.Forms.ToolStripButton m_TBtnResync;
		private System.Windows.Forms.ContextMenuStrip m_PMenuBackup;
		private System.Windows.Forms.ToolStripMenuItem m_PMItemDeleteTask;
		private System.Windows.Forms.ProgressBar m_ProgBarReplication;
		private System.Windows.Forms.TabPage m_TpgGeneral;
		private System.Windows.Forms.Label m_LblBackupSearchPassword;
		private System.Windows.Forms.Button m_BtnBackupSearchPassword;
		private System.Windows.Forms.SplitContainer m_SplitContainer;
		private System.Windows.Forms.ToolStrip m_TbarDetectedList;
		private System.Windows.Forms.ListView m_LstDetectedList;
		private System.Windows.Forms.ToolStrip m_TbarTargetIpList;
		private System.Windows.Forms.ToolStripButton m_TBtnAddIp;
		private System.Windows.Forms.ToolStripButton m_TBtnDeleteIp;
		private System.Windows.Forms.ListView m_LstTargetIpList;
		private System.Windows.Forms.ColumnHeader m_ColHdrIpAddress;
		private System.Windows.Forms.ToolStripButton m_TBtnUpdateDetectedList;
		private System.Windows.Forms.ColumnHeader m_ColHdrDetectedName;
		private System.Windows.Forms.ColumnHeader m_ColHdrDetectedIpAddress;
		private System.Windows.Forms.ToolStripLabel toolStripLabel1;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
		private System.Windows.Forms.ToolStripLabel toolStripLabel2;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator3;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator4;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator5;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator6;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator7;
		private System.Windows.Forms.ToolStripLabel m_TLblBackupListTitle;
		private System.Windows.Forms.ToolStripLabel m_TLblReplicationListTitle;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator8;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator9;
		private System.Windows.Forms.DataGridView m_GridReplicationList;
		private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn1;
		private System.Windows.Forms.ToolStripButton m_TBtnApply;
		private System.Windows.Forms.ToolStripMenuItem m_PMItemAddTask;
		private System.Windows.Forms.ToolStripMenuItem m_PMItemEditTask;
		private System.Windows.Forms.DataGridViewTextBoxColumn m_ClmStatusInRepList;
		private System.Windows.Forms.ColumnHeader m_ClmHdrStatus;
		private System.Windows.Forms.Timer timerReadFile;
		private System.Windows.Forms.ToolStripButton m_TBtnRefleshTask;
	}
}
