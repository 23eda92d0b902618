/*
 * Runs a Windows Forms tool that lists the drive bays, builds RAID volumes from the checked
 * drives, turns bays off and on, and rebuilds a two-disk mirror of the system volume together with
 * its boot entries. The combo box index picks the menu. ShowDriveInfomation fills one list row per
 * bay and keeps each drive's facts in that row's Tag, and button1_Click passes the checked rows to
 * CreateRAID, HddPowerDown, HddPowerOn or RepairSystemRAID and then rebuilds the list. Disk work
 * is done by writing diskpart command files and batch files into the scripts folder beside the
 * executable and running them, either through RaidCreate.vbs on the shared raidProc, where the
 * exit code is judged, or through cmd, with output gathered in the static sbProcOutput. Every
 * diskpart step overwrites the same script file, so each one must run before the next is written.
 * CheckEnableCreateSystemRAID must run before RepairSystemRAID, because it picks the two free work
 * letters that the later scripts and batch files use.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Text;
using System.Windows.Forms;
using System.Diagnostics;
using System.Threading;
using RAIDBuilder.Properties;
using System.Management;
using ValbetiaTranslationLibrary;
using BufTranslationLibrary = ValbetiaTranslationLibrary;

namespace RAIDBuilder
{
    public partial class Form1 : Form
    {
        //Constant
        private const int LVTAG_DRIVELIST_SCSIBUSNO = 0;
        /// <summary>
        /// Together with LVTAG_DRIVELIST_SCSIBUSNO = 0 above, these are the positions in the
        /// ArrayList that ShowDriveInfomation stores in each occupied row's Tag. The Add calls
        /// there must stay in this order, because CreateRAID, HddPowerDown,
        /// CheckEnableCreateSystemRAID and RepairSystemRAID read the entries back by these
        /// positions and cast them. Index 1 holds the disk number that the diskpart scripts put
        /// into their select disk lines. Index 0 is the bus number, which decides the bay row and
        /// the name of the power-off marker.
        /// </summary>
        private const int LVTAG_DRIVELIST_INDEXNO = 1;
        private const int LVTAG_DRIVELIST_HASSYSTEMDRIVE = 2;
        private const int LVTAG_DRIVELIST_ISGPTDRIVE = 3;
        /// <summary>
        /// Size in GB as given by GetSizeGB. The 2000 checks in CreateRAID and RepairSystemRAID
        /// compare against this value, so an MBR disk reported at more than 2000 GB is refused.
        /// </summary>
        private const int LVTAG_DRIVELIST_DISKSIZE = 4;
        private const int LVTAG_DRIVELIST_SECTORSIZE = 5;
        /// <summary>
        /// Bytes that the drive reports as available. CreateRAID turns these into MB and takes the
        /// smallest one to size mirror, RAID5 and stripe volumes.
        /// </summary>
        private const int LVTAG_DRIVELIST_UNLOGICALSIZE = 6;

        /// <summary>
        /// Name of the diskpart command file that Open creates inside the scripts folder. All
        /// diskpart steps share this one name, so writing a new script replaces the previous one.
        /// CreateBatfile_ExecDiskpartScript runs it with diskpart /s, while RaidCreate.vbs is only
        /// given the folder.
        /// </summary>
        private const string PATH_SCRIPT = "diskpartScript.vbs";

        /// <summary>
        /// Default work drive letters for the EFI partitions of the system disk and the mirror
        /// disk. CheckEnableCreateSystemRAID replaces them with the last two free letters before a
        /// system RAID repair can start.
        /// </summary>
        private const string LETTER_SYSTEM = "P";
        private const string LETTER_MIRROR = "S";

        /// <summary>
        /// Marker put into a GUID list when no matching BCD entry was found. CreateBatfile_SetGuid
        /// compares its GUID arguments with this marker and leaves out the bcdedit lines for that
        /// entry.
        /// </summary>
        private const string BCDENTRY_DUMMY = "<dummy>";

        private const int DISK_VACANCY_MARGIN_MB = 50;

        //Public Member
        private string systemDrive = "";
        /// <summary>
        /// Bay count from the translation library's getMaxHdd. It sets the number of list rows.
        /// ShowDriveInfomation closes the form when it is below 2 or above 6, and menu 0 disables
        /// RAID5 below 3 bays. HddPowerOn sizes its arrays with it, which is enough because the
        /// checked rows can never outnumber the rows.
        /// </summary>
        private int maxHddCount;
        /// <summary>
        /// Source of the HardDrive list. ShowDriveInfomation calls GetDiskinfomation(false) to
        /// place drives in rows, and HddPowerOn calls it with true to learn which bus numbers stay
        /// powered.
        /// </summary>
        private DiskInfomation hddCollection = new DiskInfomation();
        /// <summary>
        /// Set in Form1_Load before ComboboxInitialize runs. It decides whether the combo gets the
        /// fourth entry, the system RAID repair at index 3.
        /// </summary>
        private bool m_isSupportSystemRAIDRestore = false;

        //Member
        private string letterSystem = LETTER_SYSTEM;
        /// <summary>
        /// Work letter without a colon, such as "Y". CreateScript_CreateSystemRAID gives it to the
        /// mirror disk's EFI partition, and the SetGuid and CopyEfi batch files use it as the copy
        /// target.
        /// </summary>
        private string letterMirror = LETTER_MIRROR;
        /// <summary>
        /// BCD description keys. ExtractGuids compares them, ignoring case, with the description
        /// lines of the bcdedit /enum all /v output, and CreateBatfile_GetGuid and
        /// CreateBatfile_SetGuid write some of them back as descriptions. The constructor
        /// overwrites every one of these initial values from the language file, so matching depends
        /// on the language file text and not on these literals.
        /// </summary>
        private string keyWindowsBootManager = "Windows Boot Manager";          //<- Maintained in xml-file
        private string keyWindowsServer2012 = "Windows Server 2012";            //<- Maintained in xml-file
        private string keyWindowsBootManagerClone = "Windows Boot Manager Clone"; //<- Maintained in xml-file
        private string keyWindowsServer2012SecPlex = "Windows Server 2012 - セカンダリプレックス"; //<- Maintained in xml-file
        private string keyWindowsResumeApp = "Windows Resume Application";     //<- Maintained in xml-file
        private string keyWindowsRecovery = "Windows Recovery";					//<- Maintained in xml-file
        private string keyWindowsResumeAppSecPlex = "Windows Resume Application - セカンダリプレックス"; //<- Maintained in xml-file
        private string keyWindowsRecoverySecPlex = "Windows Recovery - セカンダリプレックス"; //<- Maintained in xml-file
        /// <summary>
        /// The _dup keys match descriptions that carry the secondary plex suffix twice.
        /// RepairSystemRAID looks for them only in the dump taken after the mirror was rebuilt, and
        /// only when the disk on bus 0 is the one being repaired.
        /// </summary>
        private string keyWindowsServer2012SecPlex_dup = "Windows Server 2012 - セカンダリプレックス - セカンダリプレックス";
        private string keyWindowsResumeAppSecPlex_dup = "Windows Resume Application - セカンダリプレックス - セカンダリプレックス";
        private string keyWindowsRecoverySecPlex_dup = "Windows Recovery - セカンダリプレックス - セカンダリプレックス";

        //Enum
        enum raidType
        {
            /// <summary>
            /// CreateRAID chooses the value from the radio buttons, radioButton1 to radioButton4 in
            /// this order, and CreateScript picks the script writer by it.
            /// </summary>
            mirror,
            raid5,
            span,
            stripe
        }

        /// <summary>
        /// Collects the redirected standard output of the batch file that GetRunProcess runs.
        /// GetRunProcess empties it before starting, and RunAndGetOutput and
        /// RunAndGetErrorWithErrorLevel read it after the process has exited, so only one batch run
        /// may be in progress at a time.
        /// </summary>
        static StringBuilder sbProcOutput = new StringBuilder();

        enum HW_PLATFORM
        {
            TS_BOX2BAY, //2Bay Tower Server
            TS_BOX4BAY, //4Bay Tower Server
            TS_BOX6BAY, //6Bay Tower Server
            TS_BOX8BAY, //8Bay Tower Server
            TS_1U4BAY,  //4Bay 1U Rack Server
            MATSU
        };
        
        /// <summary>
        /// Runs InitializeComponent, records the SystemDrive variable, asks the translation library
        /// for the bay count and then loads the BCD description keys. If getMaxHdd fails or the
        /// library throws, a message is shown and the exception is thrown on. No form is then
        /// created, and the caller of the constructor receives the exception.
        /// </summary>
        public Form1()
        {
            InitializeComponent();

            // Usually of the form "C:" with no backslash. ShowDriveInfomation compares it with
            // each drive's letters, and the system RAID scripts use it in their select volume
            // lines.
            systemDrive = Environment.GetEnvironmentVariable("SystemDrive");

            BufTranslationLibrary.BufTranslationClass bt = null;
            BufTranslationLibrary.IBufTranslation bif = null;

            try
            {
                bt = new BufTranslationClass();
                bif = bt;

                // getMaxHdd reports failure by returning false. The throw sends that case to the
                // catch below, which shows the same message as for any other exception from the
                // library.
                if (bif.getMaxHdd(out maxHddCount) == false)
                {
                    throw new Exception(Language.m_lang.GetLangText("IDS_RAID_HDD_MAXCOUNT"));
                }
            }
            catch (Exception e)
            {
                MessageBox.Show(Language.m_lang.GetLangText("IDS_RAID_HDD_MAXCOUNT"), "RAID Bulider");
                throw e;
            }
            finally
            {
                // An object that the COM runtime stand-in gives is no COM object and has nothing to release.
                if (bif != null && System.Runtime.InteropServices.Marshal.IsComObject(bif))
                {
                    // Releases the COM reference on both the success and the failure path, since
                    // finally also runs when the catch rethrows.
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(bif);
                }
            }

            // BCD description keys from the language file
			keyWindowsBootManager = Language.m_lang.GetLangText("IDS_Key_WINDOWSBOOTMANAGER");
			keyWindowsServer2012 = Language.m_lang.GetLangText("IDS_Key_WINDOWSSERVER2012");
			keyWindowsBootManagerClone = Language.m_lang.GetLangText("IDS_Key_WINDOWSBOOTMANAGERCLONE");
			keyWindowsServer2012SecPlex = Language.m_lang.GetLangText("IDS_Key_WINDOWSSERVER2012SECPLEX");
			keyWindowsResumeApp = Language.m_lang.GetLangText("IDS_Key_WINDOWSRESUMEAPP");
			keyWindowsRecovery = Language.m_lang.GetLangText("IDS_Key_WINDOWSRECOVERY");
			keyWindowsResumeAppSecPlex = Language.m_lang.GetLangText("IDS_Key_WINDOWSRESUMEAPPSECPLEX");
			keyWindowsRecoverySecPlex = Language.m_lang.GetLangText("IDS_Key_WINDOWSRECOVERYSECPLEX");
			keyWindowsServer2012SecPlex_dup = Language.m_lang.GetLangText("IDS_Key_WINDOWSSERVER2012SECPLEX_DUP");
			keyWindowsResumeAppSecPlex_dup = Language.m_lang.GetLangText("IDS_Key_WINDOWSRESUMEAPPSECPLEX_DUP");
			keyWindowsRecoverySecPlex_dup = Language.m_lang.GetLangText("IDS_Key_WINDOWSRECOVERYSECPLEX_DUP");
		}

        /// <summary>
        /// Reads the restore feature flag before ComboboxInitialize, because the combo items depend
        /// on it. Setting SelectedItem at the end of ComboboxInitialize moves the index from -1 to
        /// 0. That raises SelectedIndexChanged, which fills the drive list for the create menu
        /// while Load is still running.
        /// </summary>
        private void Form1_Load(object sender, EventArgs e)
        {            
            // Create NasFeatureManager
            NasFeatureMgr nas = new NasFeatureMgr();

            // Whether the system RAID restore feature is supported
            m_isSupportSystemRAIDRestore = nas.isSupportSystemRAIDRestore();

            // Initializing ComboBox
            ComboboxInitialize();
            
            // Donot display button of Max Min
            this.MaximizeBox = false;
            this.MinimizeBox = false;

            // Top of Form
            this.TopMost = true;

            // String disply of Radio Button
            radioButton1.Text = Language.m_lang.GetLangText("IDS_Radio_RAID1");
            // The list has already been filled by ComboboxInitialize at this point; the radio
            // buttons and buttons get their language texts only here.
            radioButton2.Text = Language.m_lang.GetLangText("IDS_Radio_RAID5");
            radioButton3.Text = Language.m_lang.GetLangText("IDS_Radio_SPAN");
            radioButton4.Text = Language.m_lang.GetLangText("IDS_Radio_STRIPE");

            // String disply of Group Box
            groupBox2.Text = Language.m_lang.GetLangText("IDS_GroupBox_RAID");

            // String disply of Button
            button1.Text = Language.m_lang.GetLangText("IDS_Button_OK");
            button2.Text = Language.m_lang.GetLangText("IDS_Button_Cancel");
            button3.Text = Language.m_lang.GetLangText("IDS_Button_Rescan");

            // Show the form in the taskbar
            ShowInTaskbar = true;
            // Brings the form to the front after Load. TopMost keeps it in front until
            // button1_Click turns TopMost off.
            Activate();
        }


        //-----------------------------------------------------------------
        // Name:ComboxInitalize
        // Function:
        //      Initialize to ComboBox
        //-----------------------------------------------------------------
        private void ComboboxInitialize()
        {
            // POWER Make the array of character string
            String[] s_param;

            // The order of the entries is the menu index: 0 create RAID, 1 power down, 2 power on,
            // 3 system RAID repair. comboBox1_SelectedIndexChanged, button1_Click, button3_Click
            // and listView1_ItemChecked switch on these numbers, so reordering or inserting an
            // entry changes which operation runs. Without the feature only indexes 0 to 2 exist.
            if (m_isSupportSystemRAIDRestore)
            {
                // Power SYSTEM
                // Add of System-RAID-Fix-Menu
                s_param = new String[] 
                    { 
                    // The index of each entry is handled in _SelectedIndexChanged
                    Language.m_lang.GetLangText("IDS_ComboMenu_RAIDCreate"), 
                    Language.m_lang.GetLangText("IDS_ComboMenu_HDDPowerDown"), 
                    Language.m_lang.GetLangText("IDS_ComboMenu_HDDPowerOn"), 
                    Language.m_lang.GetLangText("IDS_ComboMenu_SystemRAIDRestore")
                    };
            }
            else
            {
                // POWER RULE
                // No function of System-RAID-Fix
                s_param = new String[] 
                    { 
                    // The index of each entry is handled in _SelectedIndexChanged
                    Language.m_lang.GetLangText("IDS_ComboMenu_RAIDCreate"), 
                    Language.m_lang.GetLangText("IDS_ComboMenu_HDDPowerDown"), 
                    Language.m_lang.GetLangText("IDS_ComboMenu_HDDPowerOn"), 
                    };
            }

            // combobox style
            comboBox1.DropDownStyle = ComboBoxStyle.DropDownList;

            // setting of draw of combobox OwnerDrwaFixed= Set Height How Not On
            comboBox1.DrawMode = DrawMode.OwnerDrawFixed;

            // Set character string Line Height
            comboBox1.ItemHeight = 20;

            // event of  drawing cpmboBox item
            comboBox1.DrawItem += new DrawItemEventHandler(comboBox_menu_DrawItem);

            // combobox List registration
            comboBox1.Items.AddRange(s_param);

            // ComboBox initial value
            comboBox1.SelectedItem = Language.m_lang.GetLangText("IDS_ComboMenu_RAIDCreate");
        }

        #region ComboBox Controls

        //-----------------------------------------------------------------
        // Name:comboBox_menu_DrawItem
        // Function:
        //      ComboBox Adjust the position of the character string
        //-----------------------------------------------------------------
        private void comboBox_menu_DrawItem(object sender, DrawItemEventArgs e)
        {
            //Fill BackgroundColor
            e.DrawBackground();
            
            // Owner drawing is needed because DrawMode is OwnerDrawFixed with ItemHeight 20;
            // without this handler the items would not be painted. Index -1 occurs for the edit
            // area when no item is selected, and the combo's own Text is drawn then.
            ComboBox combo_menu = (ComboBox)sender;
            
            // Draw by character string
            string s_Text = e.Index > -1 ? combo_menu.Items[e.Index].ToString() : combo_menu.Text;

            // Font size of Combobox Set
            Font font = new Font(combo_menu.Font.FontFamily, combo_menu.Font.Size);

            // Brush for Drawing
            Brush brush = new SolidBrush(e.ForeColor);
  
            // Center location Coculate on  Spreadsheet
            float y;
            // Centers the text vertically in the item. For example, an item 20 pixels high with
            // text measured at 12 pixels gives y = 4, so the string is drawn 4 pixels below the
            // item's top.
            y = (e.Bounds.Height - e.Graphics.MeasureString(s_Text, font).Height) / 2;   
         
            // Draw the character string
             e.Graphics.DrawString(s_Text, font, brush, e.Bounds.X, e.Bounds.Y + y);
            
            // Release the drawing objects
            font.Dispose();
            // A new font and brush are created on every draw, so both are disposed here.
            brush.Dispose();
            
            // Draw Outline Of Square
            e.DrawFocusRectangle();
        }

        #endregion ComboBox Controls


        //-----------------------------------------------------------------
        // Name:comboBox1_SelectedIndexChanged(event)
        // Function:
        //      Reset the display and show the drive list for the selected menu
        //-----------------------------------------------------------------
        private void comboBox1_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Every menu change starts from an empty picture, an empty description and an empty
            // list. listView1.Clear also removes the columns, which ShowDriveInfomation adds
            // again.
            if (pictureBox1.Image != null)
            {
                pictureBox1.Image = null;
            }
            textBox1.Text = "";

            // Deletes the column and row.
            listView1.Clear();

            // Retrieves the index of the item selected.
            int index = comboBox1.SelectedIndex;

            // Listview initial save
            listView1.Enabled = true;

            // Reset for RAID Choice
            radioButton1.Enabled = true;
            // All four radio buttons are enabled again first, because menu 3 and the two-bay case
            // of menu 0 disable some of them. Each case then disables what it does not allow.
            radioButton2.Enabled = true;
            radioButton3.Enabled = true;
            radioButton4.Enabled = true;

            // comboBox SelectedIndexChanged=indexProcess
            switch (index)
            {
                //Create RAID Menu
                case 0:
                    // RAID Set Drawing
                    groupBox1.Enabled = true;
                    groupBox2.Enabled = true;
                    // Several drives can be checked here, since the RAID types take two to six.
                    // When checking radioButton1 below changes its state, it raises
                    // CheckedChanged, which runs listView1_ItemChecked to set the picture, the
                    // text and the OK button.
                    listView1.MultiSelect = true;

                    // RAID CREATE Display HDD LIST
                    ShowDriveInfomation(false, false);

                    // RAID1 primary Set
                    radioButton1.Checked = true;

                    // RAID5 needs at least three drives, so with fewer than three bays it can
                    // never be built and its radio button is disabled.
                    if (maxHddCount < 3)
                    {
                        // 2bay RAID5 OFF
                        radioButton2.Enabled = false;
                    }
                    break;
                    
                //Power OFF Menu
                case 1:
                    //RAID Set Drawing Off
                    groupBox1.Enabled = true;
                    // The RAID type box is disabled because power down works on a single drive.
                    // HddPowerDown still checks that exactly one row is checked.
                    groupBox2.Enabled = false;

                    // Display HDD list
                    ShowDriveInfomation(false, false);

                    //LISTview Single Selection
                    listView1.MultiSelect = false;
                    break;
                    
                //Power ON Menu
                case 2:
                    //RAID Setting Drawing Off
                    groupBox1.Enabled = true;
                    // Calling ShowDriveInfomation with bCheckMounted true checks and grays every
                    // row that holds a drive, so only the empty bays are left for the user to
                    // check.
                    groupBox2.Enabled = false;

                    // Power ON Display HDD LIST
                    // Power ON Target use to adjust the initial display
                    ShowDriveInfomation(true, false);

                    //Listview Single Choice
                    listView1.MultiSelect = false;

                   //When all drives are already powered on there is nothing to turn on
                    if (listView1.CheckedItems.Count == maxHddCount)
                    {
                        //Pressed OK button to deny
                        button1.Enabled = false;
                    }
                    break;
                //YAM108 SYSTEM RAID RESTORE ADD
                case 3:
                    //RAID Set Drawing
                    groupBox1.Enabled = true;
                    // Menu 3 passes true for bSignedSysDrv, so the row holding the system drive
                    // comes up checked and grayed, and the user then checks the second drive.
                    groupBox2.Enabled = true;
                    listView1.MultiSelect = true;

                    //  Display HDD LIST
                    ShowDriveInfomation(false, true);

                    // RAID1 Primary Set
                    radioButton1.Checked = true;

                    // Only RAID1 is available for the system RAID
                    radioButton2.Enabled = false;
                    // Only a mirror of the system volume can be built here, so the other RAID
                    // types are disabled.
                    radioButton3.Enabled = false;
                    radioButton4.Enabled = false;

                    //comditionCheck
                    CheckEnableCreateSystemRAID();
                    // CheckEnableCreateSystemRAID disables every button and the list when the
                    // system volume is already mirrored, sits on an MBR disk, or fewer than two
                    // drive letters are free. Otherwise it picks letterSystem and letterMirror.
                    break;

                // Reached for an index outside 0 to 3, such as -1 when the selection is cleared.
                default:
                    //RAID Setting Drawing
                    groupBox1.Enabled = true;
                    groupBox2.Enabled = true;

                    //Listview Multiple Selection
                    listView1.MultiSelect = true;

                    //Initial Display
                    ShowDriveInfomation(false, false);
                    break;
            }
        }
        
        //-----------------------------------------------------------------
        // Name:ShowDriveInfomation
        // Function:
        //      Display HDD List 
        // Argument:
        //  bCheckMounted : TRUE marks the mounted drives as checked (Power ON menu)
        //  bSignedSysDrv : TRUE marks the system drive as checked
        //-----------------------------------------------------------------
        public void ShowDriveInfomation(bool bCheckMounted, bool bSignedSysDrv)
        {
            // Button prior to completion look deny
            button1.Enabled = false;
            // The buttons stay disabled while the list is built and are enabled again at the end,
            // so a click cannot act on a half-filled list. The caller must clear the columns
            // first, with listView1.Clear or Columns.Clear, because the four columns are added
            // here on every call. When the bay count is out of range the form closes and the
            // buttons stay disabled.
            button2.Enabled = false;
            button3.Enabled = false;

            // Disk NO display column Addition
            listView1.Columns.Add(Language.m_lang.GetLangText("IDS_ListView_Disk"), 80, HorizontalAlignment.Left);
            // Status display column Addition
            listView1.Columns.Add(Language.m_lang.GetLangText("IDS_ListView_Status"), 100, HorizontalAlignment.Left);

            // Model display column Addition
            listView1.Columns.Add(Language.m_lang.GetLangText("IDS_ListView_Model"), 210, HorizontalAlignment.Left);

            // [Actual Surface Area:GB] display column Addition
            listView1.Columns.Add(Language.m_lang.GetLangText("IDS_ListView_Capacity"), 80, HorizontalAlignment.Left);

            // Column number
            string sCount;
            int nCnt = 0;

            // Hdd List Acquisition
            ArrayList hddlst = hddCollection.GetDiskinfomation(false);
            // ArrayList.ToArray with a type throws when any element is not of that type, so the
            // list must hold only HardDrive objects.
            HardDrive[] hdd = (HardDrive[])hddlst.ToArray(typeof(HardDrive));
            int hddcnt = hddlst.Count;

            //  Supported bay count is 2 to 6
            if (maxHddCount < 2 || maxHddCount > 6)
            {
                // Rows are only built for 2 to 6 bays. Outside that range the form shows an error
                // and closes instead of filling the list.
                MessageBox.Show(Language.m_lang.GetLangText("IDS_ERR_HDD_COUNT"), "RAID Builder");
                Close();
                return;
            }

            // One row per bay
            for (nCnt = 0; nCnt < maxHddCount; nCnt++)
            {
                // Row nCnt stands for bay nCnt + 1 in its label; for example, row 0 shows the
                // disk-number text followed by 1. The image index equals the row index.
                sCount = Language.m_lang.GetLangText("IDS_ListView_DiskNum") + (nCnt + 1);
                listView1.Items.Add(sCount,nCnt);
            }
            //enumerating SCSIBusNO
            System.Collections.Generic.Dictionary<int, int> hddById = new Dictionary<int, int>();
            foreach (HardDrive h in hdd)
            {
                // Two drives may report the same SCSI bus number (see below); the second one
                // takes the same entry.
                hddById[h.GetSCSIBus()] = 0;
            }

            // Fill the rows of the mounted drives
            nCnt = 0;//SCSIBUS-NO index
            // The row a drive belongs to. The inner loop sets it from the drive's SCSI bus number,
            // or from the disk index in the fallback case below.
            int bay = 0;
            // Puts each reported drive into the row of its bay. The drives are taken in the order
            // GetDiskinfomation returns them, and the error marking only comes out right when that
            // order rises with the bus number. Example with 6 bays and drives on bus 0, 1 and 3:
            // bus 0 fills row 0 and bus 1 fills row 1. Bus 3 first marks row 2 as an error (bay >
            // i) and then fills row 3. Because it is the last drive, rows 4 and 5 are marked as
            // errors too.
            for (nCnt = 0; nCnt < hddcnt; nCnt++)
            {            
                // The inner loop starts at nCnt, so the drive at position nCnt in the list is only
                // looked for in rows nCnt and higher. A drive whose bay number is lower than its
                // position in the list is never placed.
                for (int i = nCnt; i < maxHddCount; i++)
                {
                    //SCSIBUSNO
                    bay = hdd[nCnt].GetSCSIBus();

                    //BufSvc may report SCSIBUSNO=0 for a drive other than the first one.
                    //In that case the disk index is used instead.
                    if (nCnt !=0 && bay == 0)
                    {
                         // For example, a second drive that reports bus 0 and index 1 is placed in
                         // row 1. The first drive keeps bus 0 even if its index is different.
                         bay = hdd[nCnt].GetIndex();
                    }

                    //Seek mounting hard drive
                    if (i == bay)
                    {
                        //List information of hard disk
                        ArrayList hddstr = new ArrayList();
                        //0:SCSI BUS NO
                        hddstr.Add(hdd[nCnt].GetSCSIBus());
                        //1:Index NO
                        hddstr.Add(hdd[nCnt].GetIndex());
                        //2:contains SystemDrive
                        hddstr.Add(false);
                        //3:;hddStyle
                        hddstr.Add(hdd[nCnt].GetIsGPT());
                        //4:DiskSize
                        hddstr.Add(hdd[nCnt].GetSizeGB());
                        //5:SectorSize
                        hddstr.Add(hdd[nCnt].GetSectorSize());
                        //6:UnLogicalSize
                        hddstr.Add(hdd[nCnt].GetUnLogicalSize());

                        //State display column normal
                        listView1.Items[i].SubItems.Add(Language.m_lang.GetLangText("IDM_ListView_normal"));

                        // model display column
                        listView1.Items[i].SubItems.Add(hdd[nCnt].GetModel());

                        // capacity display column
                        listView1.Items[i].SubItems.Add(hdd[nCnt].GetSizeGB() + " GB");

                        // store the information in the LIST
                        listView1.Items[i].Tag = hddstr;

                        // GetDriveLetter may contain null entries, which are skipped. A match with
                        // systemDrive marks the drive as the system disk. The flag is set on
                        // hddstr after it has become the Tag, and since the Tag holds the same
                        // ArrayList, anything that reads the Tag sees the flag.
                        string[] letters = hdd[nCnt].GetDriveLetter();

                        foreach (string s in letters)
                        {
                            if (s != null)
                            {
                                if (systemDrive == s)
                                {
                                    hddstr[LVTAG_DRIVELIST_HASSYSTEMDRIVE] = true;
                                    break;
                                }
                            }
                        }

                        // Setting Checked raises ItemChecked, but listView1_ItemChecked only acts
                        // in menus 0 and 3. Here the row index bay is the same as i, because this
                        // branch is only taken when i == bay.
                        if (bCheckMounted == true)
                        {
                            //mounted drives are fixed as checked
                            listView1.Items[bay].Checked = true;
                            // Gray marks a row that the code checked by itself rather than the
                            // user.
                            listView1.Items[bay].BackColor = Color.Gray;
                        }

                        if ((bool)hddstr[LVTAG_DRIVELIST_HASSYSTEMDRIVE])
                        {
                            //YAM108 the system drive is fixed as checked for the system RAID
                            if (bSignedSysDrv)
                            {
                                // Only menu 3 passes bSignedSysDrv. In the other menus the system
                                // flag lives only in the Tag, where HddPowerDown uses it to refuse
                                // turning that drive off.
                                listView1.Items[bay].Checked = true;
                                listView1.Items[bay].BackColor = Color.Gray;
                            }
                        }
                    }
                    else if (bay > i)
                    {                        
                        //No drive mounted in this bay: error mark (once)
                        if (listView1.Items[i].SubItems[listView1.Items[i].SubItems.Count - 1].Text != Language.m_lang.GetLangText("IDM_ListView_error"))
                        {
                            // Comparing with the last subitem keeps a row from getting the error
                            // text twice when several drives pass over it.
                            listView1.Items[i].SubItems.Add(Language.m_lang.GetLangText("IDM_ListView_error"));
                        }
                    }
                    else if (hddcnt-1 == nCnt)
                    {
                        //The larger the following i 
                        //3 HDD EXIST
                        //loop 0
                        //nCnt =1,2
			//i    =3,4,5
                        //last
			//nCnt==2
			//i    ==3,4,5//
			//3
                        //This adjusts the failure display.

                        //No drive mounted in the remaining bays: error mark (once)
                        if (listView1.Items[i].SubItems[listView1.Items[i].SubItems.Count - 1].Text != Language.m_lang.GetLangText("IDM_ListView_error"))
                        {
                            listView1.Items[i].SubItems.Add(Language.m_lang.GetLangText("IDM_ListView_error"));
                        }

                    }
                }
            }

            // Processes pending window messages so the filled list is painted before the buttons
            // are enabled again.
            Application.DoEvents();

            // Button is possible
            button1.Enabled = true;
            button2.Enabled = true;
            button3.Enabled = true;
        }

        //-----------------------------------------------------------------
        // Name:ShowVolumeInformation
        // Function:
        //      Volume Show up info on field
        //-----------------------------------------------------------------
        public void ShowVolumeInformation()
        {
            // Disk NO display column Addition
            listView1.Columns.Add(Language.m_lang.GetLangText("IDS_ListView_Disk"), 80, HorizontalAlignment.Left);

            // SCSI drive
            string[] letters = this.GetSCSIDriveletter();
            
            // Used only by the default branch of button3_Click. It adds one row per non-removable
            // drive name from GetSCSIDriveletter, such as C:\ and D:\, and sets no Tag on these
            // rows.
            int nCnt=0;

            foreach(string s in letters)
            {
                // Add the drive row
                listView1.Items.Add(s, nCnt);

                nCnt++;
            }
        }

        //-----------------------------------------------------------------
        // Name:GetSCSIDriveletter
        // Function:
        //    It acquires theSCSIDriveletter
        // Return:
        //      Drive names that are not removable
        //-----------------------------------------------------------------
        private string[] GetSCSIDriveletter()
        {
            DriveInfo[] drive_infos;
            ArrayList  arRet = new ArrayList();

            // Drive Information Acquisition
            drive_infos = DriveInfo.GetDrives();

            foreach (DriveInfo drive_info in drive_infos)
            {
                // DriveType is compared by its name. Every other type, including fixed, network,
                // CD-ROM and no-root drives, is kept, and names are added as DriveInfo gives them,
                // such as C:\.
                if (drive_info.DriveType.ToString() == "Removable")
                {
                    //Removable devices are ignored
                }
                else
                {
                    arRet.Add(drive_info.Name);
                }
            }
            return (string[])arRet.ToArray(typeof(string));
        }

        //-----------------------------------------------------------------
        // Name:GetNullDriveLetter
        // Function:
        //    Acquire the drive letters that are not in use
        // Return:
        //      Unused drive letters
        //-----------------------------------------------------------------
        private string[] GetNullDriveLetter()
        {
            // Returns the letters C to Z that Directory.GetLogicalDrives does not report, in
            // alphabetical order. For example, with C:\ and D:\ in use it returns E:\ to Z:\. A
            // and B are never offered. string.Compare is case-sensitive, so a letter only counts
            // as used when GetLogicalDrives reports it in the same upper-case X:\ form.
            string[] czDrvLetter;
            ArrayList arRet = new ArrayList();

            // Drive letters in use
            czDrvLetter = Directory.GetLogicalDrives();

            string[] drvLetters =
            {
                "C:\\","D:\\","E:\\","F:\\","G:\\","H:\\","I:\\","J:\\",
                "K:\\","L:\\","M:\\","N:\\","O:\\","P:\\","Q:\\","R:\\",
                "S:\\","T:\\","U:\\","V:\\","W:\\","X:\\","Y:\\","Z:\\"
            };

            // Drive list made
            int i, j;
            for (i = 0; i < drvLetters.Length; i++)
            {
                bool isValid = true;

                for (j = 0; j < czDrvLetter.Length; j++)
                {
                    int result = 0;

                    // String comparison!
                    result = string.Compare(drvLetters[i], czDrvLetter[j]);

                    // Letter already in use
                    if (result == 0)
                    {
                        isValid = false;
                    }
                }
                if (isValid == true)
                    arRet.Add(drvLetters[i]);
            }
            return (string[])arRet.ToArray(typeof(string));
        }

        //-----------------------------------------------------------------
        // Name:radioButton1_CheckedChanged
        //-----------------------------------------------------------------
        private void radioButton1_CheckedChanged(object sender, EventArgs e)
        {
            // CheckedChanged fires both for the radio button that lost the check and for the one
            // that gained it. Each call recomputes the picture, the text and the OK button from
            // the current state, so whichever call comes last decides the result.
            listView1_ItemChecked(null, null);
        }

        //-----------------------------------------------------------------
        // Name:radioButton2_CheckedChanged
        //-----------------------------------------------------------------
        private void radioButton2_CheckedChanged(object sender, EventArgs e)
        {
            listView1_ItemChecked(null, null);
        }

        //-----------------------------------------------------------------
        // Name:radioButton3_CheckedChanged
        //-----------------------------------------------------------------
        private void radioButton3_CheckedChanged(object sender, EventArgs e)
        {
            listView1_ItemChecked(null, null);
        }

        //-----------------------------------------------------------------
        // Name:radioButton4_CheckedChanged
        //-----------------------------------------------------------------
        private void radioButton4_CheckedChanged(object sender, EventArgs e)
        {
            listView1_ItemChecked(null, null);
        }

        //-----------------------------------------------------------------
        // Name:button1_Click
        // Function:
        //      Click OK Event Routine
        //-----------------------------------------------------------------
        private void button1_Click(object sender, EventArgs e)
        {
            // The same guard appears in button2_Click and button3_Click. A disabled button cannot
            // normally be clicked, so the guard only matters when the handler is called from code.
            if (!button1.Enabled)
            {
                return;
            }

            //Get Index Selected comboBox1
            int index = comboBox1.SelectedIndex;

            // change TopMost to false
            TopMost = false;

            // With TopMost now off, the operation's progress dialog and message boxes can come in
            // front of this form. The index picks the same operation that the menu showed.
            switch (index)
            {
                // for case RAID CREATE
                case 0:
                    //active raid creating
                    CreateRAID();

                    //clear HDD list
                    listView1.Items.Clear();
                    // After each operation the list is cleared and rebuilt with the same arguments
                    // the menu uses, so the status, model and system-drive flags show the new disk
                    // layout. Both Items and Columns must be cleared, because ShowDriveInfomation
                    // adds the columns again.
                    listView1.Columns.Clear();

                    //show drive list
                    ShowDriveInfomation(false, false);
                    break;
                // for case power down
                case 1:
                    // make powering off
                    HddPowerDown();

                    //clear active HDD list
                    listView1.Items.Clear();
                    listView1.Columns.Clear();

                    //show active HDD list
                    ShowDriveInfomation(false, false);
                    break;
                // for case power on
                case 2:
                    // making power on
                    HddPowerOn();

                    //clear HDD list
                    listView1.Items.Clear();
                    listView1.Columns.Clear();

                    //HDD list
                    ShowDriveInfomation(true, false);

                    break;
                // for case YAM108 System RAID create
                case 3:
                    // RepairSystemRAID shows its own messages. The list is then rebuilt with the
                    // system drive pre-checked, and CheckEnableCreateSystemRAID runs again. That
                    // picks the work letters anew and blocks the menu once the system volume is
                    // mirrored.
                    RepairSystemRAID();

                    //clear HDD list
                    listView1.Items.Clear();
                    listView1.Columns.Clear();

                    //HDD list.
                    ShowDriveInfomation(false, true);
                    CheckEnableCreateSystemRAID();
                    break;
            }
            Activate();
        }

        //-----------------------------------------------------------------
        // Name:CreateRAID
        // Function:
        //      Create a RAID volume on the checked disks
        //-----------------------------------------------------------------
        private bool CreateRAID()
        {
            // Checks the choices, writes the diskpart script for the chosen RAID type and runs it
            // through RaidCreate.vbs, showing progress from 0 to 10. Every path returns true,
            // failures included, and results reach the user only through message boxes. At least
            // two rows must be checked, and this first check returns before the progress dialog
            // exists.
            if (listView1.CheckedItems.Count < 2)
            {
                MessageBox.Show(Language.m_lang.GetLangText("IDS_RAID_HDD_COUNT"), "RAID Bulider");
                return true;
            }

            raidType type = raidType.mirror;

            // acquire path of current executable file.
            string appPath = Application.ExecutablePath;

            // Directory acquired path.
            string folderPath = Path.GetDirectoryName(appPath);

            // Script runner and script folder
            string runPath = folderPath + "\\scripts\\RaidCreate.vbs";
            // Folder that receives diskpartScript.vbs and that is passed to the runner as its
            // argument.
            string scriptFilePath = folderPath + "\\scripts";

            // Progress dialog
            ProgressDialog ProcessingDialog = new ProgressDialog();
            ProcessingDialog.Title = "RAID Builder";
            ProcessingDialog.Minimum = 0;
            ProcessingDialog.Maximum = 10;
            ProcessingDialog.Value = 0;
            ProcessingDialog.Show();
            ProcessingDialog.Message = Language.m_lang.GetLangText("IDM_Progres_Message");
            ProcessingDialog.Value = 1;

            //Diskpart ID order
            List<string> diskpart_index = new List<string>();
            //The GPT disk
            List<bool>   isGPTTarget = new List<bool>();
            //Drive list of(LogicalSize)
            List<ulong>  diskSize = new List<ulong>();
            //Drive list of(Sectorsize)
            List<ulong>  sectorSize = new List<ulong>();
            //Drive list of(UnLogicalSize)
            List<ulong>  unLogicalSize = new List<ulong>();

            // CheckedIndices lists the checked rows in row order, so target[0] in the scripts is
            // the lowest checked bay. All five lists are filled in step, so position i in each of
            // them refers to the same drive.
            foreach (int i in listView1.CheckedIndices)
            {
                ArrayList tag = (ArrayList)listView1.Items[i].Tag;

                // A checked row without a Tag is a bay with no drive, such as an error row. The
                // operation stops before any script is written.
                if (tag == null)
                {
                    ProcessingDialog.Value = 10;
                    ProcessingDialog.Close();
                    MessageBox.Show(Language.m_lang.GetLangText("IDS_RAID_HDD_OFF"), "RAID Bulider");
                    return true;
                }

                diskpart_index.Add(tag[LVTAG_DRIVELIST_INDEXNO].ToString());
                isGPTTarget.Add((bool)tag[LVTAG_DRIVELIST_ISGPTDRIVE]);
                diskSize.Add((ulong)tag[LVTAG_DRIVELIST_DISKSIZE]);
                sectorSize.Add((ulong)tag[LVTAG_DRIVELIST_SECTORSIZE]);
                unLogicalSize.Add((ulong)tag[LVTAG_DRIVELIST_UNLOGICALSIZE]);
            }

            // MBR disks over 2TB can not be used
            bool isOver2TBMBR = false;
            for (int i = 0; i < isGPTTarget.Count; i++)
            {
                // An MBR disk is refused when its size is over 2000 GB; for example, a 3000 GB MBR
                // disk stops the operation. GPT disks of any size pass.
                if (isGPTTarget[i] == false && diskSize[i] > 2000)
                {
                    isOver2TBMBR = true;
                    break;
                }
            }

            // All disks must have the same sector size
            bool sectorSizeChk = false;
            // Index 0 exists because at least two rows are checked. Every size is compared with
            // the first; for example, the sizes 512, 512 and 4096 set the flag at the third disk.
            ulong tmpSize = sectorSize[0];
            foreach (ulong size in sectorSize)
            {
                if (tmpSize != size)
                {
                    sectorSizeChk = true;
                    break;
                }
            }

            if (radioButton1.Checked)
            {
                type = raidType.mirror;
                // A mirror takes exactly two drives. Three or more are refused here, even though
                // the count check at the top let them through.
                if (listView1.CheckedItems.Count != 2)
                {
                    ProcessingDialog.Value = 10;
                    ProcessingDialog.Close();
                    MessageBox.Show(Language.m_lang.GetLangText("IDS_RAID1_DiskSet_NotEnough"), "RAID Bulider");
                    return true;
                }
            }
            else if (radioButton2.Checked)
            {
                type = raidType.raid5;
                if (listView1.CheckedItems.Count < 3)
                {
                    ProcessingDialog.Value = 10;
                    ProcessingDialog.Close();
                    MessageBox.Show(Language.m_lang.GetLangText("IDS_DiskSet_NotEnough"), "RAID Builder");
                    return true;
                }
            }
            else if (radioButton3.Checked)
            {
                // Span and stripe accept any count from two upward, the minimum already enforced
                // at the top.
                type = raidType.span;
            }
            else if (radioButton4.Checked)
            {
                type = raidType.stripe;
            }
            else
            {
                // Reached when no radio button is checked.
                ProcessingDialog.Close();
                MessageBox.Show(Language.m_lang.GetLangText("IDM_Error_RAID_Select"), "RAID Builder");
                return true;
            }

            // The size and sector checks run after the type is chosen, so when several problems
            // exist, the type message comes first.
            if (isOver2TBMBR == true)
            {
                ProcessingDialog.Value = 10;
                ProcessingDialog.Close();
                MessageBox.Show(Language.m_lang.GetLangText("IDM_CantUseOver2TBMBR_Err"), "RAID Bulider");
                return true;
            }

            if (sectorSizeChk == true)
            {
                ProcessingDialog.Value = 10;
                ProcessingDialog.Close();
                MessageBox.Show(Language.m_lang.GetLangText("IDM_InvalidSectorSize_Err"), "RAID Bulider");
                return true;
            }

            APPLOG("");
            APPLOG("Available size of the diskes -->");
            for (int i = 0; i < unLogicalSize.Count; i++)
            {
                ulong available = unLogicalSize[i];
                string disk = diskpart_index[i];
                // Logs each drive's available bytes in MB and GB by integer division. For example,
                // 500107862016 bytes are logged as 476940MB/465GB.
                APPLOG("disk" + disk + " available = " + available + " (" + (available / 1048576) + "MB/" + (available / 1073741824) + "GB)");
            }

            // The RAID size is the smallest available size minus a margin
            ulong raidSize = 0;
            // Mirror, RAID5 and stripe volumes are sized to the smallest available size in MB,
            // minus 49 MB. For example, 476940 MB and 953869 MB give 476940 - 49 = 476891, which
            // the script writes as size =476891. Span keeps raidSize at 0, and its script writes
            // no size.
            if (type == raidType.mirror || type == raidType.raid5 || type == raidType.stripe)
            {
                raidSize = unLogicalSize[0] / 1048576;
                foreach (ulong available in unLogicalSize)
                {
                    ulong availableMB = available / 1048576;
                    if (availableMB < raidSize)
                    {
                        raidSize = availableMB;
                    }
                }

                // A smallest size of 49 MB or less leaves nothing after the margin. The operation
                // then stops with the same message that ShowErrorDiag shows for code 0x80042515.
                if (raidSize > 49)
                {
                    raidSize -= 49;
                    APPLOG("Calculate base size of RAID = (" + raidSize + "MB/" + (raidSize / 1024) + "GB)");
                }
                else
                {
                    ProcessingDialog.Value = 10;
                    ProcessingDialog.Close();
                    MessageBox.Show(Language.m_lang.GetLangText("IDM_Script_Error_1"), "RAID Builder");
                    return true;
                }
            }

            // Create the diskpart script
            if (!CreateScript(type, diskpart_index, isGPTTarget, raidSize, scriptFilePath))
            {
                // CreateScript returns false when the file cannot be created or written, or when
                // the type has no writer.
                ProcessingDialog.Close();
                MessageBox.Show(Language.m_lang.GetLangText("IDS_ERR_CREATE_SCRIPT"), "RAID Builder");
                return true;
            }

            ProcessingDialog.Value = 3;

            // Execute the script
            raidProc.StartInfo.FileName = runPath;
            // The runner's only argument is the scripts folder, with every space turned into a
            // hyphen. For example, a folder under "Program Files" is passed as "Program-Files".
            raidProc.StartInfo.Arguments = scriptFilePath.Replace(" ", "-");
            raidProc.StartInfo.CreateNoWindow = true;
            raidProc.Start();
            // WaitForExit blocks the UI thread until the script ends. raidProc is shared with the
            // power and repair operations, which set FileName and Arguments again before each
            // start.
            raidProc.WaitForExit();

            ProcessingDialog.Value = 6;

            // Exit code 0 means success. Any other code goes to ShowErrorDiag as its decimal text.
            string result = raidProc.ExitCode.ToString();
            if (!result.Equals("0"))
            {
                ProcessingDialog.Close();
                ShowErrorDiag(result);
                return true;
            }

            ProcessingDialog.Value = 10;
            ProcessingDialog.Close();
            MessageBox.Show(Language.m_lang.GetLangText("IDM_Script_Success_1"), "RAID Builder");
            return true;
        }

        //-----------------------------------------------------------------
        // Name:ShowErrorDiag
        // Function:
        //      Show the error of the RAID creation script
        //-----------------------------------------------------------------
        private void ShowErrorDiag(string errCode)
        {
            // Turns the runner's exit code back into a number. The signed value of 0x80042515 gets
            // the same message as a RAID size that is too small. Any other code is shown in
            // hexadecimal without padding: exit code 5 shows (0x5), and a negative code shows its
            // eight-digit two's complement.
            if (!errCode.Equals("0"))
            {
                int err = int.Parse(errCode);
                if (err == unchecked((int)0x80042515))
                {
                    MessageBox.Show(Language.m_lang.GetLangText("IDM_Script_Error_1"), "RAID Builder");
                    return;
                }
                MessageBox.Show(
                    Language.m_lang.GetLangText("IDM_Script_Error_2") +
                    "(0x" + Convert.ToString(err, 16) + ")",
                    "RAID Builder");
            }
        }

        //-----------------------------------------------------------------
        // Name:HddPowerDown
        // Function:
        //      Turn off the power of the checked drive
        //-----------------------------------------------------------------
        private bool HddPowerDown()
        {
            // Turns one bay off by writing a marker file for it and running PowerOn.vbs with a
            // list of the other bays that have no marker, so the checked bay is left out of that
            // list. Exactly one row must be checked, it must hold a drive, and that drive must not
            // hold the system drive. Every path returns true.
            string appPath = Application.ExecutablePath;
            string folderPath = Path.GetDirectoryName(appPath);
            ProgressDialog ProcessingDialog = new ProgressDialog();
            FileStream fileStream;
            string powerOffBase, powerOffFile, otherFile;
            string powerOnArgs = null;

            ProcessingDialog.Title = "RAID Builder";
            ProcessingDialog.Minimum = 0;
            ProcessingDialog.Maximum = 10;
            ProcessingDialog.Value = 0;
            ProcessingDialog.Show();
            ProcessingDialog.Message = Language.m_lang.GetLangText("IDM_Progres_Message");

            if (listView1.CheckedIndices.Count != 1)
            {
                ProcessingDialog.Value = 10;
                ProcessingDialog.Close();
                MessageBox.Show(Language.m_lang.GetLangText("IDS_Power_DiskSet_NotEnough"), "RAID Builder");
                return true;
            }

            // CheckedIndices[0] is the one checked row, since the count was checked above.
            ArrayList tag = (ArrayList)listView1.Items[listView1.CheckedIndices[0]].Tag;
            if (tag == null)
            {
                ProcessingDialog.Value = 10;
                ProcessingDialog.Close();
                MessageBox.Show(Language.m_lang.GetLangText("IDS_RAID_HDD_OFF"), "RAID Bulider");
                return true;
            }

            // The system drive can not be turned off
            if ((bool)tag[LVTAG_DRIVELIST_HASSYSTEMDRIVE])
            {
                ProcessingDialog.Value = 10;
                ProcessingDialog.Close();
                MessageBox.Show(Language.m_lang.GetLangText("IDS_RAID_SYSTEM_DRIVE"), "RAID Bulider");
                return true;
            }

            // Convert.ToInt32 reads the bus number whatever numeric type the Tag holds.
            int scsiBus = Convert.ToInt32(tag[LVTAG_DRIVELIST_SCSIBUSNO]);
            // The markers are kept in a fixed etc folder under the 32-bit program files folder and
            // are named by bus number plus one; for example, bus 2 gives hdoff-3. HddPowerOn
            // deletes files of the same names.
            powerOffBase = Environment.GetEnvironmentVariable("ProgramFiles(x86)") + "\\ExampleVendor\\WSUtil\\micon\\etc\\hdoff-";
            powerOffFile = powerOffBase + (scsiBus + 1).ToString();

            // An existing marker means the bay was already turned off, so nothing is run.
            if (File.Exists(powerOffFile))
            {
                ProcessingDialog.Value = 10;
                ProcessingDialog.Close();
                MessageBox.Show(Language.m_lang.GetLangText("IDM_PowerDown_Already"), "RAID Builder");
                return true;
            }

            // Mark the drive as powered off
            fileStream = File.Create(powerOffFile);
            // Only the file's existence matters; it is closed at once and stays empty.
            fileStream.Close();

            ProcessingDialog.Value = 1;
            ProcessingDialog.Value = 3;

            // The other drives that are not powered off stay on
            foreach (ListViewItem item in listView1.Items)
            {
                ArrayList itemTag = (ArrayList)item.Tag;
                if (itemTag != null)
                {
                    int otherBus = Convert.ToInt32(itemTag[LVTAG_DRIVELIST_SCSIBUSNO]);
                    // Compares the bus numbers through their text, which gives the same result as
                    // comparing the numbers.
                    if (scsiBus.ToString() != otherBus.ToString())
                    {
                        otherFile = powerOffBase + (otherBus + 1).ToString();
                        if (!File.Exists(otherFile))
                        {
                            // Builds a list that ends in a comma and starts from null. For
                            // example, buses 0 and 2 without markers give "hdd1,hdd3,". When no
                            // other bay qualifies the list stays null, and the script runs with no
                            // arguments.
                            powerOnArgs = powerOnArgs + "hdd" + (otherBus + 1).ToString() + ",";
                        }
                    }
                }
            }

            raidProc.StartInfo.FileName = folderPath + "\\scripts\\PowerOn.vbs";
            ProcessingDialog.Value = 6;
            raidProc.StartInfo.Arguments = powerOnArgs;
            raidProc.StartInfo.CreateNoWindow = true;
            raidProc.Start();
            raidProc.WaitForExit();

            ProcessingDialog.Value = 10;
            ProcessingDialog.Close();
            MessageBox.Show(Language.m_lang.GetLangText("IDM_Script_Success_Down"), "RAID Builder");
            return true;
        }

        //-----------------------------------------------------------------
        // Name:HddPowerOn
        // Function:
        //      Turn on the power of the checked drives
        //-----------------------------------------------------------------
        private bool HddPowerOn()
        {
            // Turns on the checked bays that are not running now. The argument list holds the bays
            // that GetDiskinfomation(true) reports plus every checked row that is not already in
            // it. PowerOn.vbs receives the whole list, and after a 10 second wait the markers of
            // the newly added bays are deleted. At least one row must be checked, and in this menu
            // the running bays come pre-checked, so the user adds empty ones.
            ProgressDialog ProcessingDialog = new ProgressDialog();
            ProcessingDialog.Title = "RAID Builder";
            ProcessingDialog.Minimum = 0;
            ProcessingDialog.Maximum = 10;
            ProcessingDialog.Value = 0;
            ProcessingDialog.Show();
            ProcessingDialog.Message = Language.m_lang.GetLangText("IDM_Progres_Message");
            ProcessingDialog.Value = 1;

            if (listView1.CheckedIndices.Count < 1)
            {
                ProcessingDialog.Value = 10;
                ProcessingDialog.Close();
                MessageBox.Show(Language.m_lang.GetLangText("IDS_Power_DiskSet_NotEnough"), "RAID Builder");
                return true;
            }

            string powerOffFile;
            string appPath = Application.ExecutablePath;
            string folderPath = Path.GetDirectoryName(appPath);
            string powerOnArgs = null;
            // Both arrays have maxHddCount slots, which is enough because the checked rows can
            // never exceed the number of rows.
            string[] turnedOn = new string[maxHddCount];
            int turnedOnCount = 0;

            // Drives that are powered on now
            ArrayList hddlst = hddCollection.GetDiskinfomation(true);
            HardDrive[] hdd = (HardDrive[])hddlst.ToArray(typeof(HardDrive));
            int[] checkedIndex = new int[maxHddCount];

            ProcessingDialog.Value = 3;

            for (int i = 0; i < hddlst.Count; i++)
            {
                // Running bays are named by bus number plus one, the same numbering as the
                // power-off markers; for example, buses 0 and 1 give "hdd1,hdd2,".
                powerOnArgs = powerOnArgs + "hdd" + (hdd[i].GetSCSIBus() + 1).ToString() + ",";
            }

            ProcessingDialog.Value = 4;

            // Add the checked drives that are not powered on
            for (int k = 0; k < listView1.CheckedItems.Count; k++)
            {
                checkedIndex[k] = listView1.CheckedIndices[k];
                // Looks for the row number plus one as a digit anywhere in the list. For example,
                // with the list "hdd1,hdd2," and rows 0 and 2 checked, "1" is found and "3" is
                // not, so "hdd3," is added and "3" is kept for marker removal. With at most six
                // bays, every number is a single digit.
                if (!powerOnArgs.Contains((checkedIndex[k] + 1).ToString()))
                {
                    powerOnArgs = powerOnArgs + "hdd" + (checkedIndex[k] + 1).ToString() + ",";
                    turnedOn[turnedOnCount] = (checkedIndex[k] + 1).ToString();
                    turnedOnCount++;
                }
            }

            ProcessingDialog.Value = 8;

            // When every checked row is already running, nothing would change, so the script is
            // not run.
            if (turnedOnCount == 0)
            {
                ProcessingDialog.Value = 10;
                ProcessingDialog.Close();
                MessageBox.Show(Language.m_lang.GetLangText("IDM_PowerON_No_Select"), "RAID Builder");
                return true;
            }

            raidProc.StartInfo.FileName = folderPath + "\\scripts\\PowerOn.vbs";
            raidProc.StartInfo.Arguments = powerOnArgs;
            raidProc.StartInfo.CreateNoWindow = true;
            raidProc.Start();
            // The UI thread waits for the script to exit and then sleeps another 10 seconds before
            // the success message.
            raidProc.WaitForExit();

            // Wait for the drives to come up
            System.Threading.Thread.Sleep(10000);

            ProcessingDialog.Value = 10;
            ProcessingDialog.Close();
            MessageBox.Show(Language.m_lang.GetLangText("IDM_Script_Success_On"), "RAID Builder");

            // Remove the power off marks
            for (int m = 0; m < turnedOnCount; m++)
            {
                // Deletes hdoff- followed by the row number plus one for each bay added above.
                // This matches the name HddPowerDown wrote whenever the row equals the drive's
                // bus, which is how ShowDriveInfomation places drives. File.Delete does nothing
                // when the file is missing.
                powerOffFile = Environment.GetEnvironmentVariable("ProgramFiles(x86)") + "\\ExampleVendor\\WSUtil\\micon\\etc\\hdoff-" + turnedOn[m];
                File.Delete(powerOffFile);
            }
            return true;
        }

        //-----------------------------------------------------------------
        // Name:button2_Click
        // Function:
        //      Click Cancel Event Routine
        //-----------------------------------------------------------------
        private void button2_Click(object sender, EventArgs e)
        {
            if (!button2.Enabled)
            {
                return;
            }
            Close();
        }

        //-----------------------------------------------------------------
        // Name:button3_Click
        // Function:
        //      Click Rescan Event Routine
        //-----------------------------------------------------------------
        private void button3_Click(object sender, EventArgs e)
        {
            // Rescans by clearing the list and filling it with the same arguments the current menu
            // uses. Menus 0 and 3 then run listView1_ItemChecked again, so the picture, the text
            // and the OK button match the new check state.
            if (!button3.Enabled)
            {
                return;
            }

            listView1.Items.Clear();
            listView1.Columns.Clear();

            int index = comboBox1.SelectedIndex;

            switch (index)
            {
                case 0:
                    ShowDriveInfomation(false, false);
                    listView1_ItemChecked(null, null);
                    break;
                case 1:
                    ShowDriveInfomation(false, false);
                    break;
                case 2:
                    ShowDriveInfomation(true, false);
                    break;
                case 3:
                    ShowDriveInfomation(false, true);
                    listView1_ItemChecked(null, null);
                    break;
                default:
                    // Only reached for an index outside 0 to 3. It lists drive names instead of
                    // bays.
                    ShowVolumeInformation();
                    break;
            }
            Activate();
        }

        private void groupBox1_Enter(object sender, EventArgs e)
        {
        }

        //-----------------------------------------------------------------
        // Name:CreateScript
        // Function:
        //      Create the diskpart script for the RAID type
        //-----------------------------------------------------------------
        private bool CreateScript(raidType type, List<string> target, List<bool> targetIsGPT, ulong raidSize, string dir_path)
        {
            // Writes diskpartScript.vbs for the given type. Any exception while opening or writing
            // returns false. An unknown type also returns false, after the using block has closed
            // the empty file.
            try
            {
                using (TextWriter writer = Open(dir_path))
                {
                    switch (type)
                    {
                        case raidType.mirror:
                            MakeScript_Mirror(writer, target, targetIsGPT, raidSize);
                            break;
                        case raidType.raid5:
                            MakeScript_RAID5(writer, target, raidSize);
                            break;
                        case raidType.span:
                            MakeScript_Span(writer, target, raidSize);
                            break;
                        case raidType.stripe:
                            MakeScript_Stripe(writer, target, raidSize);
                            break;
                        default:
                            return false;
                    }
                }
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Mirror script: both disks are reset and made dynamic, a simple volume of raidSize MB is
        /// created on the first disk, and the second disk is added to it as the mirror. The volume
        /// is then quick-formatted as NTFS and given a letter. target must hold exactly two
        /// entries, which CreateRAID ensures. For disks 1 and 2 it writes Select disk 1, then
        /// create volume simple size =476891, then add disk 2.
        /// </summary>
        private void MakeScript_Mirror(TextWriter writer, List<string> target, List<bool> targetIsGPT, ulong raidSize)
        {
            WriteConvertLines_Raid1(writer, target, targetIsGPT);
            writer.WriteLine("Select disk " + target[0]);
            writer.WriteLine("create volume simple size =" + raidSize);
            writer.WriteLine("add disk " + target[1]);
            writer.WriteLine(GetFormatString());
            writer.WriteLine("assign");
            writer.WriteLine("exit");
        }

        private void MakeScript_RAID5(TextWriter writer, List<string> target, ulong raidSize)
        {
            StringBuilder disks = new StringBuilder();
            foreach (string disk in target)
            {
                disks.AppendFormat("{0},", disk);
            }
            // Drops the trailing comma, so "1,2,3," becomes "1,2,3". target is never empty here,
            // because CreateRAID requires three drives for RAID5.
            disks.Length = disks.Length - 1;

            WriteConvertLines(writer, target);
            writer.WriteLine("Select disk " + target[0]);
            // One command creates the RAID5 volume across all the listed disks with the size
            // computed by CreateRAID.
            writer.WriteLine("create volume raid disk=" + disks.ToString() + " size =" + raidSize);
            writer.WriteLine(GetFormatString());
            writer.WriteLine("assign");
            writer.WriteLine("exit");
        }

        /// <summary>
        /// Span script: a simple volume is created on the first disk, then each further disk is
        /// added with extend disk=; for example, disks 1, 2 and 3 give extend disk=2 and extend
        /// disk=3. No size is written.
        /// </summary>
        private void MakeScript_Span(TextWriter writer, List<string> target, ulong raidSize)
        {
            WriteConvertLines(writer, target);
            writer.WriteLine("Select disk " + target[0]);
            writer.WriteLine("create volume simple disk " + target[0]);

            int count = 0;
            foreach (string disk in target)
            {
                if (count > 0)
                {
                    writer.WriteLine("extend disk=" + disk);
                }
                count++;
            }
            writer.WriteLine(GetFormatString());
            writer.WriteLine("assign");
            writer.WriteLine("exit");
        }

        /// <summary>
        /// Stripe script, built the same way as the RAID5 one but with create volume stripe.
        /// </summary>
        private void MakeScript_Stripe(TextWriter writer, List<string> target, ulong raidSize)
        {
            StringBuilder disks = new StringBuilder();
            foreach (string disk in target)
            {
                disks.AppendFormat("{0},", disk);
            }
            disks.Length = disks.Length - 1;

            WriteConvertLines(writer, target);
            writer.WriteLine("Select disk " + target[0]);
            writer.WriteLine("create volume stripe disk=" + disks.ToString() + " size =" + raidSize);
            writer.WriteLine(GetFormatString());
            writer.WriteLine("assign");
            writer.WriteLine("exit");
        }

        /// <summary>
        /// The format line shared by all four RAID scripts: a quick NTFS format of the new volume.
        /// </summary>
        private string GetFormatString()
        {
            return "FORMAT FS=NTFS QUICK";
        }

        /// <summary>
        /// Makes every target dynamic before the RAID5, span or stripe volume is created, since
        /// diskpart builds those volumes only on dynamic disks.
        /// </summary>
        private void WriteConvertLines(TextWriter writer, List<string> target)
        {
            foreach (string disk in target)
            {
                writer.WriteLine("Select disk {0}", disk);
                writer.WriteLine("Convert Dynamic");
            }
        }

        /// <summary>
        /// For a mirror, each disk is first converted to basic, then to its current partition style
        /// (MBR or GPT, by the Tag flag), then to dynamic. noerr keeps diskpart going when a
        /// conversion fails, for example when the disk already has that type.
        /// </summary>
        private void WriteConvertLines_Raid1(TextWriter writer, List<string> target, List<bool> targetIsGPT)
        {
            for (int i = 0; i < target.Count; i++)
            {
                writer.WriteLine("Select disk {0}", target[i]);
                writer.WriteLine("Convert basic noerr");
                if (!targetIsGPT[i])
                {
                    writer.WriteLine("Convert mbr noerr");
                }
                else
                {
                    writer.WriteLine("Convert gpt noerr");
                }
                writer.WriteLine("Convert Dynamic");
            }
        }

        // Open the diskpart script file for writing
        private TextWriter Open(string dir_path)
        {
            // Creates diskpartScript.vbs in dir_path, or empties it if it exists, and returns a
            // Shift_JIS writer. The caller must dispose the writer, which also closes the stream.
            // If opening fails after the stream exists, the stream is closed here and the
            // exception goes on to the caller's catch.
            FileStream fileStream = null;
            try
            {
                fileStream = System.IO.File.Open(dir_path + "\\" + PATH_SCRIPT, FileMode.Create);
                return new StreamWriter(fileStream, Encoding.GetEncoding("shift_jis"));
            }
            catch
            {
                if (fileStream != null)
                {
                    fileStream.Close();
                }
                throw;
            }
        }

        //-----------------------------------------------------------------
        // Name:listView1_ItemChecked
        // Function:
        //      Show the picture and the description for the selected RAID type
        //-----------------------------------------------------------------
        private void listView1_ItemChecked(object sender, ItemCheckedEventArgs e)
        {
            // Sets the RAID picture, the description text and the OK button from the number of
            // checked rows and the chosen radio button. The radio handlers and button3_Click also
            // call it with null arguments, so it reads only the controls and never e. Menus 1 and
            // 2 are left unchanged.
            if (comboBox1.SelectedIndex == 0)
            {
                string text = "";
                Image image = null;
                bool enable = false;
                int count = listView1.CheckedIndices.Count;

                // RAID1 is valid only with exactly two rows. The picture is shown either way, and
                // the text switches from the error text to the normal text.
                if (radioButton1.Checked)
                {
                    image = Resources.raid_1;
                    text = Language.m_lang.GetLangText("IDM_RAID1_Text_Err");
                    if (count == 2)
                    {
                        enable = true;
                        image = Resources.raid_1;
                        text = Language.m_lang.GetLangText("IDM_RAID1_Text");
                    }
                }
                else if (radioButton2.Checked)
                {
                    image = Resources.raid_5_3;
                    text = Language.m_lang.GetLangText("IDM_Raid5_Text");
                    // RAID5 takes three to six drives, each count with its own picture. Any other
                    // count keeps the three-drive picture, shows the error text and leaves OK
                    // disabled.
                    switch (count)
                    {
                        case 3:
                            enable = true;
                            image = Resources.raid_5_3;
                            break;
                        case 4:
                            enable = true;
                            image = Resources.raid_5_4;
                            break;
                        case 5:
                            enable = true;
                            image = Resources.raid_5_5;
                            break;
                        case 6:
                            enable = true;
                            image = Resources.raid_5_6;
                            break;
                        default:
                            text = Language.m_lang.GetLangText("IDM_RAID5_Text_Err");
                            break;
                    }
                }
                else if (radioButton3.Checked)
                {
                    image = Resources.span_2disk;
                    text = Language.m_lang.GetLangText("IDM_SPAN_Text");
                    // Span takes two to six drives; for example, four checked rows show span_4disk
                    // and enable OK.
                    switch (count)
                    {
                        case 2:
                            enable = true;
                            image = Resources.span_2disk;
                            break;
                        case 3:
                            enable = true;
                            image = Resources.span_3disk;
                            break;
                        case 4:
                            enable = true;
                            image = Resources.span_4disk;
                            break;
                        case 5:
                            enable = true;
                            image = Resources.span_5disk;
                            break;
                        case 6:
                            enable = true;
                            image = Resources.span_6disk;
                            break;
                        default:
                            text = Language.m_lang.GetLangText("IDM_SPAN_Text_Err");
                            break;
                    }
                }
                else if (radioButton4.Checked)
                {
                    image = Resources.raid_0_2disk;
                    text = Language.m_lang.GetLangText("IDM_STRIPE_Text");
                    // Stripe uses the same counts as span, with the RAID 0 pictures.
                    switch (count)
                    {
                        case 2:
                            enable = true;
                            image = Resources.raid_0_2disk;
                            break;
                        case 3:
                            enable = true;
                            image = Resources.raid_0_3disk;
                            break;
                        case 4:
                            enable = true;
                            image = Resources.raid_0_4disk;
                            break;
                        case 5:
                            enable = true;
                            image = Resources.raid_0_5disk;
                            break;
                        case 6:
                            enable = true;
                            image = Resources.raid_0_6disk;
                            break;
                        default:
                            text = Language.m_lang.GetLangText("IDM_STRIPE_Text_Err");
                            break;
                    }
                }

                // image is null only when no radio button is checked, and then the current picture
                // is disposed before it is replaced. Otherwise the resource image is swapped in
                // directly.
                if (image == null && pictureBox1.Image != null)
                {
                    pictureBox1.Image.Dispose();
                }
                pictureBox1.Image = image;
                button1.Enabled = enable;
                textBox1.Text = text;
                return;
            }

            // The repair menu offers only RAID1, with the same rule as the RAID1 branch above.
            // With radioButton1 unchecked, the picture and text are cleared and OK is disabled.
            if (comboBox1.SelectedIndex == 3)
            {
                string text = "";
                Image image = null;
                bool enable = false;
                int count = listView1.CheckedIndices.Count;

                if (radioButton1.Checked)
                {
                    image = Resources.raid_1;
                    text = Language.m_lang.GetLangText("IDM_RAID1_Text_Err");
                    if (count == 2)
                    {
                        enable = true;
                        image = Resources.raid_1;
                        text = Language.m_lang.GetLangText("IDM_RAID1_Text");
                    }
                }

                if (image == null && pictureBox1.Image != null)
                {
                    pictureBox1.Image.Dispose();
                }
                pictureBox1.Image = image;
                button1.Enabled = enable;
                textBox1.Text = text;
            }
        }

        //-----------------------------------------------------------------
        // Name:CheckEnableCreateSystemRAID
        // Function:
        //      Check whether the system RAID can be created and
        //      choose the work drive letters
        //-----------------------------------------------------------------
        private bool CheckEnableCreateSystemRAID()
        {
            // Number of drives holding the system drive
            int systemDriveCount = 0;
            // Decides whether a system RAID repair may start, and picks the work letters. It
            // counts the rows whose drive holds the system drive; two such rows mean the system
            // volume already spans both disks. An MBR system disk or fewer than two free letters
            // also block the repair. In every blocking case all buttons and the list are disabled,
            // Cancel included, and false is returned.
            for (int i = 0; i < listView1.Items.Count; i++)
            {
                ArrayList tag = (ArrayList)listView1.Items[i].Tag;
                if (tag != null)
                {
                    bool hasSystemDrive = (bool)tag[LVTAG_DRIVELIST_HASSYSTEMDRIVE];
                    if (hasSystemDrive)
                    {
                        systemDriveCount++;
                    }
                }
            }

            // The system drive must be a GPT disk
            bool isSystemDriveMBR = false;
            for (int i = 0; i < listView1.Items.Count; i++)
            {
                ArrayList tag = (ArrayList)listView1.Items[i].Tag;
                if (tag != null)
                {
                    bool hasSystemDrive = (bool)tag[LVTAG_DRIVELIST_HASSYSTEMDRIVE];
                    bool isGPT = (bool)tag[LVTAG_DRIVELIST_ISGPTDRIVE];
                    if (hasSystemDrive && !isGPT)
                    {
                        isSystemDriveMBR = true;
                    }
                }
            }

            if (systemDriveCount == 2)
            {
                button1.Enabled = false;
                button2.Enabled = false;
                button3.Enabled = false;
                listView1.Enabled = false;
                ShowInformationDiag(Language.m_lang.GetLangText("IDM_Error_ExistSystemRAID"));
                return false;
            }

            if (isSystemDriveMBR)
            {
                button1.Enabled = false;
                button2.Enabled = false;
                button3.Enabled = false;
                listView1.Enabled = false;
                ShowInformationDiag(Language.m_lang.GetLangText("IDM_Error_SystemDrvIsMBR"));
                return false;
            }

            // Two unused drive letters are needed for the EFI volumes
            string[] nullLetters = GetNullDriveLetter();
            // Two free letters are needed, one for each disk's EFI partition during the repair.
            if (nullLetters.Length < 2)
            {
                button1.Enabled = false;
                button2.Enabled = false;
                button3.Enabled = false;
                listView1.Enabled = false;
                ShowInformationDiag(Language.m_lang.GetLangText("IDM_Error_AvailableLetterNotFound"));
                return false;
            }

            string available = "available letter = ";
            foreach (string letter in nullLetters)
            {
                available = available + letter + ", ";
            }
            APPLOG(available);
            APPLOG("System drive EFI letter = " + nullLetters[nullLetters.Length - 1]);
            APPLOG("Mirror drive EFI letter = " + nullLetters[nullLetters.Length - 2]);

            // Takes the last two free letters. For example, with E to Z free, letterSystem becomes
            // "Z" and letterMirror becomes "Y" once ":\" is removed. These values stay in the
            // fields and are used by every later script and batch file of RepairSystemRAID and by
            // RemoveWorkLetters.
            letterSystem = nullLetters[nullLetters.Length - 1];
            letterSystem = letterSystem.Replace(":\\", "");
            letterMirror = nullLetters[nullLetters.Length - 2];
            letterMirror = letterMirror.Replace(":\\", "");
            return true;
        }

        // Repair the system RAID
        private bool RepairSystemRAID()
        {
            // Rebuilds the mirror of the system volume on two checked drives. Each step writes a
            // diskpart script or batch file, runs it and checks the result: give the system EFI
            // partition a work letter, import its BCD store, dump the store, look for a missing
            // mirror member, break and delete that member, delete the BCD entries of the disk to
            // be rebuilt, create the mirror, copy the boot manager entry, set the GUID links and
            // copy the EFI partition. Once step 1 has assigned the letter, failure paths call
            // RemoveWorkLetters before returning. Every path returns true.
            APPLOG("************************************");
            APPLOG("***** ENTER RepairSystemRAID() *****");
            APPLOG("************************************");

            // The mirror takes exactly two drives. This check runs before any script is written.
            if (listView1.CheckedItems.Count != 2)
            {
                ShowInformationDiag(Language.m_lang.GetLangText("IDS_RAID_HDD_COUNT_2"));
                return true;
            }

            // acquire path of current executable file.
            string appPath = Application.ExecutablePath;

            // Directory acquired path.
            string folderPath = Path.GetDirectoryName(appPath);

            // Script runner
            string runPath = folderPath + "\\scripts\\RaidCreate.vbs";

           //Script folder and diskpart script
            string scriptFilePath = folderPath + "\\scripts";
            // Full path of the shared diskpart script. It is used to log the script's content
            // before each run and by the batch file that runs diskpart directly.
            string diskPartScriptFile = scriptFilePath + "\\" + PATH_SCRIPT;

            // build list  of unit information.

            //Diskpart ID order.  (List target)
            List<string> diskpart_index = new List<string>();
            //SCSIBUSNO order.  (List target)
            List<int>    SCSI_index = new List<int>();
            //Target of disc managed by OS  (List target)
            List<bool>   isSystemTarget = new List<bool>();
            //The GPT disk   (List target)
            List<bool>   isGPTTarget = new List<bool>();
            //Drive list of(LogicalSize)
            List<ulong>  diskSize = new List<ulong>();
            //Drive list of(Sectorsize)
            List<ulong>  sectorSize = new List<ulong>();

            // Checked items
            foreach (int i in listView1.CheckedIndices)
            {
                // building list of unit information.
                ArrayList tag = (ArrayList)listView1.Items[i].Tag;

                if (tag == null)
                {
                    ShowInformationDiag(Language.m_lang.GetLangText("IDS_RAID_HDD_OFF"));
                    return true;
                }

                // addition of ID order for  Diskpart
                diskpart_index.Add(tag[LVTAG_DRIVELIST_INDEXNO].ToString());
                // addition of  SCSIBUSNO.
                SCSI_index.Add((int)tag[LVTAG_DRIVELIST_SCSIBUSNO]);
                // addition of system drive flag
                isSystemTarget.Add((bool)tag[LVTAG_DRIVELIST_HASSYSTEMDRIVE]);
                // addition of GPT flag
                isGPTTarget.Add((bool)tag[LVTAG_DRIVELIST_ISGPTDRIVE]);
                //Hard drive disk
                diskSize.Add((ulong)tag[LVTAG_DRIVELIST_DISKSIZE]);
                //Hard drive Sectorsize
                sectorSize.Add((ulong)tag[LVTAG_DRIVELIST_SECTORSIZE]);
            }

            // target disk swaps with place if system disk is selected.
            //system [0]  mirror [1]  target OS(isSystemTarget[0]=flase, isSystemTarget[1]=true)
            if (isSystemTarget[0] != true)
            {
                //ID seire
                APPLOG("swap target drive");
                // Puts the system disk first in every list, so index 0 always means the disk with
                // the system drive and index 1 the disk that becomes the mirror. If neither disk
                // holds the system drive, the swap still happens, and the check further down
                // refuses the pair.
                string diskIndex = diskpart_index[0];
                diskpart_index[0] = diskpart_index[1];
                diskpart_index[1] = diskIndex;
                //Order of SCSI
                int bus = SCSI_index[0];
                SCSI_index[0] = SCSI_index[1];
                SCSI_index[1] = bus;
                bool b = isSystemTarget[0];
                isSystemTarget[0] = isSystemTarget[1];
                isSystemTarget[1] = b;
                b = isGPTTarget[0];
                isGPTTarget[0] = isGPTTarget[1];
                isGPTTarget[1] = b;

                ulong d = diskSize[0];
                diskSize[0] = diskSize[1];
                diskSize[1] = d;

                d = sectorSize[0];
                sectorSize[0] = sectorSize[1];
                sectorSize[1] = d;
            }
            APPLOG("system = scsi-bus:" + SCSI_index[0] + "(diskpart-index:" + diskpart_index[0] + ")");
            APPLOG("mirror = scsi-bus:" + SCSI_index[1] + "(diskpart-index:" + diskpart_index[1] + ")");

            //The mirror target is disk0: the primary is repaired
            bool isRepairePrimary = false;
            // When the disk to rebuild sits on bus 0, the BCD entries are handled the other way
            // round: the plain entries are deleted and the Clone entries are kept. For example,
            // the system on bus 1 and the new disk on bus 0 give true.
            if(SCSI_index[1] == 0) {
                isRepairePrimary = true;
            }
            APPLOG("isRepairePrimary = " + isRepairePrimary);

            // MBR disks over 2TB can not be used
            bool isOver2TBMBR = false;
            for (int i = 0; i < isGPTTarget.Count; i++)
            {
                if (isGPTTarget[i] == false)
                {
                    if (diskSize[i] > 2000)
                    {
                        isOver2TBMBR = true;
                        break;
                    }
                }
            }
            if (isOver2TBMBR == true)
            {
                // Error display of size.
                ShowInformationDiag(Language.m_lang.GetLangText("IDM_CantUseOver2TBMBR_Err"));
                return true;
            }

            //checked it if having difference in sectorsize
            bool sectorSizeChk = false;
            ulong tmpSize = sectorSize[0];

            // Starts at 1 because index 0 is the reference; with two disks this is a single
            // comparison.
            for (int i = 1; i < sectorSize.Count; i++)
            {
                if (tmpSize != sectorSize[i])
                {
                    sectorSizeChk = true;
                    break;
                }
            }

            if (sectorSizeChk == true)
            {
                // Error display of size
                ShowInformationDiag(Language.m_lang.GetLangText("IDM_InvalidSectorSize_Err"));
                return true;
            }

            // One of the targets must hold the system drive
            bool isMirrorSystem = false;
            // After the swap, index 0 holds the system drive if either disk does, so this test
            // only refuses pairs where neither disk does.
            if (isSystemTarget[0] == true || isSystemTarget[1] == true)
            {
                isMirrorSystem = true;
            }
            if(isMirrorSystem == false){
                ShowInformationDiag(Language.m_lang.GetLangText("IDS_RAID1_SystemDrv_NotSelect"));
                return true;
            }

            // Only the first two bays can be used
            bool SuspectedDiskFlag = false;
            // Only buses 0 and 1 may take part; for example, buses 0 and 2 are refused. The mirror
            // therefore always lies in the first two bays.
            if(SCSI_index[0] > 1 || SCSI_index[1] >1) {
                SuspectedDiskFlag = true;
            }
            if (SuspectedDiskFlag == true)
            {
                ShowInformationDiag(Language.m_lang.GetLangText("IDM_Error_InvalidDriveSpecified"));
                return true;
            }

            //The confirm. to execute ?
            string infomsg1 = Language.m_lang.GetLangText("IDS_ConfirmCreateSystemRAID");
            // The language text holds a literal backslash-n for line breaks and %1 for the bay
            // number of the disk to be rebuilt; for example, bus 1 is shown as 2.
            infomsg1 = infomsg1.Replace(@"\n", "\n");
            int id_num = SCSI_index[1] + 1;
            infomsg1 = infomsg1.Replace("%1", "" + id_num);
            DialogResult dialogResult1 = MessageBox.Show(infomsg1, "RAID Builder", MessageBoxButtons.OKCancel);
            if (dialogResult1 != DialogResult.OK)
            {
                APPLOG("exit50");
                return true;
            }

            // Progress dialog
            ProgressDialog ProcessingDialog = new ProgressDialog();

            // Dialog initialization
            ProcessingDialog.Title = "RAID Builder";
            ProcessingDialog.Minimum = 0;
            // Twelve steps in all: the values set below follow the numbered blocks of this method,
            // and 12 marks completion.
            ProcessingDialog.Maximum = 12;
            ProcessingDialog.Value = 0;

            ProcessingDialog.Show();

            //Display of text
            ProcessingDialog.Message = Language.m_lang.GetLangText("IDM_Progres_Message");
            APPLOG("Start MirrorRepair");


            /////////////////////////////////////
            //EFI Assign
            /////////////////////////////////////
            ProcessingDialog.Value = 1;
            // Step 1 gives partition 1 of the system disk the work letter letterSystem, so the
            // batch files can reach its \EFI\Microsoft\Boot\BCD. The script runs through
            // RaidCreate.vbs and is judged by its exit code. When it fails, no cleanup runs.
            if (!CreateScript_AssignEfiVolume(diskpart_index, scriptFilePath))
            {
                //Fail
                ProcessingDialog.Close();

                //Error message
                ShowInformationDiag(Language.m_lang.GetLangText("IDS_ERR_CREATE_SCRIPT"));
                return true;
            }

            // EFI propagation
            APPLOGFromFile(diskPartScriptFile);
            APPLOG("run AssignEfiVolume");
            string result1 = CallRaidProc(runPath, scriptFilePath);
            APPLOG("result = " + result1);

            if (!result1.Equals("0"))
            {
                //Fail message display
                ProcessingDialog.Close();
                ShowErrorDiag_SystemRAID(result1);
                return true;
            }


            /////////////////////////////////////
            // Create BCD File of change to target
            /////////////////////////////////////
            ProcessingDialog.Value = 2;
                //Create the work batch file
            string batPath = folderPath + "\\scripts\\_ImportBCD.bat";
            // Step 2 imports the BCD store from the system disk's EFI partition. Each batch file
            // echoes %ERRORLEVEL% as its last line so RunAndGetErrorWithErrorLevel can judge it; a
            // failing bcdedit ends the batch before that line (|| exit /b), so its message is the
            // last line instead. A non-empty result is a failure.
            if (!CreateBatfile_ImportBCD(batPath))
            {
                //Remove the work volume letters
                RemoveWorkLetters(scriptFilePath, runPath, diskPartScriptFile);

                //Fail
                ProcessingDialog.Close();

                // Step error codes are decimal text that ShowErrorDiag_SystemRAID parses and shows
                // in hexadecimal; for example, "0201" becomes 201 and is shown as 0x000000C9.
                ShowErrorDiag_SystemRAID("0201");
                return true;
            }

            // BCD import.
            APPLOGFromFile(batPath);
            APPLOG("run ImportBCD");
            // An empty result means the batch echoed 0 as its last line. Any other text means the
            // step failed.
            string result2 = RunAndGetErrorWithErrorLevel(batPath);
            APPLOG("result = " + result2);
            if (result2 != "")
            {
                //Remove the work volume letters
                RemoveWorkLetters(scriptFilePath, runPath, diskPartScriptFile);

                //Fail
                ProcessingDialog.Close();

                ShowErrorDiag_SystemRAID("0202");
                return true;
            }


            /////////////////////////////////////
            // Get bcd list
            /////////////////////////////////////
            string bcd_output = "";
            ProcessingDialog.Value = 3;
            //Create the work batch file
            string batPath1 = folderPath + "\\scripts\\_GetBcdEnum.bat";
            // Step 3 dumps the whole store with bcdedit /enum all /v. The text is kept in
            // bcd_output and searched by ExtractGuids in the disk 0 check and in step 5.
            if (!CreateBatfile_GetBcdEnum(batPath1))
            {
                //Remove the work volume letters
                RemoveWorkLetters(scriptFilePath, runPath, diskPartScriptFile);

                //Fail
                ProcessingDialog.Close();

                ShowErrorDiag_SystemRAID("0301");
                return true;
            }

            // dump a bcd list
            APPLOGFromFile(batPath1);
            APPLOG("run GetBcdEnum");
            string tmpout = RunAndGetOutput(batPath1);
            APPLOG("result = " + tmpout);
            // RunAndGetOutput returns an empty string both when the batch wrote to standard error
            // and when it wrote nothing, so either case counts as a failure.
            if (tmpout == "")
            {
                //Remove the work volume letters
                RemoveWorkLetters(scriptFilePath, runPath, diskPartScriptFile);

                //Fail
                ProcessingDialog.Close();

                ShowErrorDiag_SystemRAID("0302");
                return true;
            }
            bcd_output = tmpout;


            /////////////////////////////////////
            // Does M0 remain?
            /////////////////////////////////////
            bool isExistM0Disk = false;
            ProcessingDialog.Value = 3;
            // Step 3 also writes a diskpart script that selects the system volume by its letter
            // and prints detail volume. Unlike the other diskpart steps, it runs through a batch
            // file, so its output can be read.
            if (!CreateScript_CheckMirror(diskpart_index, scriptFilePath, systemDrive))
            {
                //Remove the work volume letters
                RemoveWorkLetters(scriptFilePath, runPath, diskPartScriptFile);

                //Fail
                ProcessingDialog.Close();

                ShowInformationDiag(Language.m_lang.GetLangText("IDS_ERR_CREATE_SCRIPT"));
                return true;
            }

            // Confirmation of existence of state disk
            APPLOGFromFile(diskPartScriptFile);
            string batPath3 = folderPath + "\\scripts\\_ExecDiskpartScript.bat";
            if (!CreateBatfile_ExecDiskpartScript(batPath3, diskPartScriptFile))
            {
                //Remove the work volume letters
                RemoveWorkLetters(scriptFilePath, runPath, diskPartScriptFile);

                //Fail
                ProcessingDialog.Close();

                ShowInformationDiag(Language.m_lang.GetLangText("IDS_ERR_CREATE_SCRIPT"));
                return true;
            }

            APPLOGFromFile(batPath3);
            APPLOG("run ExecDiskpartScript");
            string result3 = RunAndGetOutput(batPath3);
            APPLOG("result = " + result3);
            if (result3 == "")
            {
                //Remove the work volume letters
                RemoveWorkLetters(scriptFilePath, runPath, diskPartScriptFile);

                //Fail
                ProcessingDialog.Close();

                ShowInformationDiag(Language.m_lang.GetLangText("IDS_ERR_CREATE_SCRIPT"));
                return true;
            }

            //Check « M »
            if (result3.Contains(" M0 "))
            {
                // The detail volume output is searched for M0 with a space on each side. Finding
                // it means a mirror member is still listed, and step 4 then breaks the volume away
                // from disk m0.
                isExistM0Disk = true;
            }
            APPLOG("isExistM0Disk = " + isExistM0Disk);

            //if we are repairing disk0, we need to check that BCD includes Clone-BootMgr and Server2012-SecPlex
            if (isExistM0Disk == false && isRepairePrimary == true)
            {
                // When the bus 0 disk is rebuilt and no old member is listed, the dump must
                // already contain both the Clone boot manager and the SecPlex server entry.
                // Otherwise building a fresh mirror onto disk 0 is refused.
                List<string> lstWinBootMgr0 = new List<string>();
                List<string> lstWinSrv2012 = new List<string>();

                APPLOG("lstWinBootMgr(Clone)");
                lstWinBootMgr0 = ExtractGuids(bcd_output, keyWindowsBootManagerClone);
                APPLOG("lstWinBootMgrClone.Count = " + lstWinBootMgr0.Count);
                foreach (string strguid in lstWinBootMgr0)
                {
                    APPLOG(strguid);
                }

                APPLOG("lstWinSrv2012(SecPlex)");
                lstWinSrv2012 = ExtractGuids(bcd_output, keyWindowsServer2012SecPlex);
                APPLOG("lstWinSrv2012SecPlex.Count = " + lstWinSrv2012.Count);
                foreach (string strguid in lstWinSrv2012)
                {
                    APPLOG(strguid);
                }

                if (lstWinBootMgr0.Count != 0 && lstWinSrv2012.Count != 0)
                {
                    //OK
                    //mirror repaireing new case
                    APPLOG("mirror repaire(disk0) case");
                }
                else
                {
                    //NG
                    //mirror creation on disk0
                    APPLOG("mirror create(disk0) case");
                    //Remove the work volume letters
                    RemoveWorkLetters(scriptFilePath, runPath, diskPartScriptFile);

                    //Fail
                    ProcessingDialog.Close();
                    ShowInformationDiag(Language.m_lang.GetLangText("IDM_Error_UnsupportMakeMirrorToDisk0"));
                    return true;
                }
            }
            else
            {
                APPLOG("other case");

            }

            /// / / / / / / / / / / / / / / / / / / / / / / / / / / / / / /
            // Release a mirror
            /// / / / / / / / / / / / / / / / / / / / / / / / / / / / / / /
            ProcessingDialog.Value = 4;
            if (isExistM0Disk)
            {
                // Step 4 runs only when the old member was found. It breaks the system volume away
                // from disk m0 without keeping that plex and then deletes disk m0.
                if (!CreateScript_BreakMirror(diskpart_index, isGPTTarget, scriptFilePath, systemDrive))
                {
                    //Remove the work volume letters
                    RemoveWorkLetters(scriptFilePath, runPath, diskPartScriptFile);

                    //Fail
                    ProcessingDialog.Close();

                    ShowInformationDiag(Language.m_lang.GetLangText("IDS_ERR_CREATE_SCRIPT"));
                    return true;
                }

                // Execution of script(Release a mirror)
                APPLOGFromFile(diskPartScriptFile);
                APPLOG("run BreakMirror");
                string result4 = CallRaidProc(runPath, scriptFilePath);
                APPLOG("result = " + result4);
                if (!result4.Equals("0"))
                {
                    //Remove the work volume letters
                    RemoveWorkLetters(scriptFilePath, runPath, diskPartScriptFile);

                    //Fail message display
                    ProcessingDialog.Close();
                    ShowErrorDiag_SystemRAID(result4);
                    return true;
                }
            }


            /////////////////////////////////////
            // Delete the BCD entries of the disk to be rebuilt
            /////////////////////////////////////
            ProcessingDialog.Value = 5;
            // Step 5 collects the GUIDs of the entries that belong to the disk being rebuilt, from
            // the dump taken in step 3. For the bus 0 disk these are the plain entries, otherwise
            // the Clone and SecPlex entries. Empty lists are allowed here; CullBCD then writes no
            // delete lines for them.
            System.Collections.Generic.List<string> lstWinBootMgr2 = new System.Collections.Generic.List<string>();	//Microsoft Windows Boot Manager
            System.Collections.Generic.List<string> lstWinSrv20122 = new System.Collections.Generic.List<string>();		//Microsoft Windows Server 2012 R2
            System.Collections.Generic.List<string> lstWinResume2  = new System.Collections.Generic.List<string>();		//Windows Resume Application
            System.Collections.Generic.List<string> lstWinRecovery = new System.Collections.Generic.List<string>();		//Windows Recovery Environment

            if (isRepairePrimary == true)
            {
                //Microsoft Windows Boot Manager
                APPLOG("lstWinBootMgr");
                lstWinBootMgr2 = ExtractGuids(bcd_output, keyWindowsBootManager);
                APPLOG("lstWinBootMgr.Count = " + lstWinBootMgr2.Count);
                foreach (string strguid in lstWinBootMgr2)
                {
                    APPLOG(strguid);
                }

                //Microsoft Windows Server 2012
                APPLOG("lstWinSrv2012");
                lstWinSrv20122 = ExtractGuids(bcd_output, keyWindowsServer2012);
                APPLOG("lstWinSrv2012.Count = " + lstWinSrv20122.Count);
                foreach (string strguid in lstWinSrv20122)
                {
                    APPLOG(strguid);
                }

                //Windows Resume Application
                APPLOG("lstWinResume");
                lstWinResume2 = ExtractGuids(bcd_output, keyWindowsResumeApp);
                APPLOG("lstWinResume.Count = " + lstWinResume2.Count);
                foreach (string strguid in lstWinResume2)
                {
                    APPLOG(strguid);
                }

                //Windows Recovery Environment(Windows RE)
                APPLOG("lstWinRecovery");
                lstWinRecovery = ExtractGuids(bcd_output, keyWindowsRecovery);
                APPLOG("lstWinRecovery.Count = " + lstWinRecovery.Count);
                foreach (string strguid in lstWinRecovery)
                {
                    APPLOG(strguid);
                }
            }
            else
            {
                //Microsoft Windows Boot Manager Clone
                APPLOG("lstWinBootMgr(Clone)");
                lstWinBootMgr2 = ExtractGuids(bcd_output, keyWindowsBootManagerClone);
                APPLOG("lstWinBootMgr.Count = " + lstWinBootMgr2.Count);
                foreach (string strguid in lstWinBootMgr2)
                {
                    APPLOG(strguid);
                }

                //Microsoft Windows Server 2012 R2 (SecPlex)
                APPLOG("lstWinSrv2012(SecPlex)");
                lstWinSrv20122 = ExtractGuids(bcd_output, keyWindowsServer2012SecPlex);
                APPLOG("lstWinSrv2012.Count = " + lstWinSrv20122.Count);
                foreach (string strguid in lstWinSrv20122)
                {
                    APPLOG(strguid);
                }

                //Windows Resume Application (SecPlex)
                APPLOG("lstWinResume(SecPlex)");
                lstWinResume2 = ExtractGuids(bcd_output, keyWindowsResumeAppSecPlex);
                APPLOG("lstWinResume.Count = " + lstWinResume2.Count);
                foreach (string strguid in lstWinResume2)
                {
                    APPLOG(strguid);
                }

                //Windows Recovery Environment(Windows RE) (SecPlex)
                APPLOG("lstWinRecovery(SecPlex)");
                lstWinRecovery = ExtractGuids(bcd_output, keyWindowsRecoverySecPlex);
                APPLOG("lstWinRecovery.Count = " + lstWinRecovery.Count);
                foreach (string strguid in lstWinRecovery)
                {
                    APPLOG(strguid);
                }
            }


            //Create the work batch file
            string batPath2 = folderPath + "\\scripts\\_CullBCD.bat";
            // The batch deletes boot manager entries with /f and the other entries without it,
            // each followed by a 1 second pause, and stops at the first delete that fails.
            if (!CreateBatfile_CullBCD(batPath2, lstWinBootMgr2, lstWinSrv20122, lstWinResume2, lstWinRecovery))
            {
                //Remove the work volume letters
                RemoveWorkLetters(scriptFilePath, runPath, diskPartScriptFile);

                //Fail
                ProcessingDialog.Close();

                ShowErrorDiag_SystemRAID("0501");
                return true;
            }

            // execute BAT
            APPLOGFromFile(batPath2);
            APPLOG("run CullBCD");
            string result5 = RunAndGetErrorWithErrorLevel(batPath2);
            APPLOG("result = " + result5);
            if (result5 != "")
            {
                //Remove the work volume letters
                RemoveWorkLetters(scriptFilePath, runPath, diskPartScriptFile);

                //Fail
                ProcessingDialog.Close();

                ShowErrorDiag_SystemRAID("0503");
                return true;
            }

            //Remove the work volume letters
            RemoveWorkLetters(scriptFilePath, runPath, diskPartScriptFile);


            /////////////////////////////////////
            // Create system Mirror
            /////////////////////////////////////
            ProcessingDialog.Value = 6;
            // Step 6 runs after RemoveWorkLetters, so both work letters are free again. The script
            // cleans the mirror disk, lays out its EFI and MSR partitions, makes both disks
            // dynamic, gives both EFI partitions their work letters and adds the mirror disk to
            // the system volume. A failed run removes the letters again.
            if (!CreateScript_CreateSystemRAID(diskpart_index, isGPTTarget, scriptFilePath, systemDrive))
            {
                //Fail
                ProcessingDialog.Close();

                ShowInformationDiag(Language.m_lang.GetLangText("IDS_ERR_CREATE_SCRIPT"));
                return true;
            }

            // execute the script(Build a system RAID)
            APPLOGFromFile(diskPartScriptFile);
            APPLOG("run CreateSystemRAID");
            string result6 = CallRaidProc(runPath, scriptFilePath);
            APPLOG("result = " + result6);
            if (!result6.Equals("0"))
            {
                //Fail message display
                RemoveWorkLetters(scriptFilePath, runPath, diskPartScriptFile);
                ProcessingDialog.Close();
                ShowErrorDiag_SystemRAID(result6);
                return true;
            }


            /////////////////////////////////////
            // Get bcd list after the mirror was created
            /////////////////////////////////////
            System.Threading.Thread.Sleep(5000);
            // Step 7 waits 5 seconds after the mirror was added and dumps the store again.
            // bcd_output is replaced by this newer dump for steps 8 and 9.
            ProcessingDialog.Value = 7;
            //Create the work batch file
            string batPath4 = folderPath + "\\scripts\\_GetBcdEnum.bat";
            if (!CreateBatfile_GetBcdEnum(batPath4))
            {
                //Remove the work volume letters
                RemoveWorkLetters(scriptFilePath, runPath, diskPartScriptFile);

                //Fail
                ProcessingDialog.Close();

                ShowErrorDiag_SystemRAID("0701");
                return true;
            }

            // bcd dump
            APPLOGFromFile(batPath4);
            APPLOG("run GetBcdEnum");
            string bcd_output1 = RunAndGetOutput(batPath4);
            APPLOG("result = " + bcd_output1);
            if (bcd_output1 == "")
            {
                //Remove the work volume letters
                RemoveWorkLetters(scriptFilePath, runPath, diskPartScriptFile);

                //Fail
                ProcessingDialog.Close();

                ShowErrorDiag_SystemRAID("0702");
                return true;
            }
            bcd_output = bcd_output1;


            /////////////////////////////////////
            // Get guids
            /////////////////////////////////////
            string guidWinBootMgr = "";
            ProcessingDialog.Value = 8;

            System.Collections.Generic.List<string> lstWinBootMgr = new System.Collections.Generic.List<string>();	//Microsoft Windows Boot Manager
            //Boot manager entry to be copied
            if (isRepairePrimary == true)
            {
                //Microsoft Windows Boot Manager Clone
                APPLOG("lstWinBootMgr(Clone)");
                // Step 8 picks the boot manager entry to copy: the Clone when the bus 0 disk is
                // rebuilt, the plain one otherwise. Only the first match is used.
                lstWinBootMgr = ExtractGuids(bcd_output, keyWindowsBootManagerClone);
                APPLOG("lstWinBootMgr.Count = " + lstWinBootMgr.Count);
                foreach (string strguid in lstWinBootMgr)
                {
                    APPLOG(strguid);
                }
            }
            else
            {
                //Microsoft Windows Boot Manager
                APPLOG("lstWinBootMgr");
                lstWinBootMgr = ExtractGuids(bcd_output, keyWindowsBootManager);
                APPLOG("lstWinBootMgr.Count = " + lstWinBootMgr.Count);
                foreach (string strguid in lstWinBootMgr)
                {
                    APPLOG(strguid);
                }
            }
            //Is there 1 identified?

            if (lstWinBootMgr.Count == 0)
            {
                //Remove the work volume letters
                RemoveWorkLetters(scriptFilePath, runPath, diskPartScriptFile);

                //Fail
                ProcessingDialog.Close();

                ShowErrorDiag_SystemRAID("0801");
                return true;
            }

            //Create the work batch file
            string batPath5 = folderPath + "\\scripts\\_GetGuid.bat";
            // bcdedit /copy makes a new boot manager entry from it under the opposite description,
            // and the command's output carries the new identifier.
            if (!CreateBatfile_GetGuid(batPath5, isRepairePrimary, lstWinBootMgr[0]))
            {
                //Remove the work volume letters
                RemoveWorkLetters(scriptFilePath, runPath, diskPartScriptFile);

                //Fail
                ProcessingDialog.Close();

				ShowErrorDiag_SystemRAID("0802");
                return true;
            }


            // bcd getstate guid
            APPLOGFromFile(batPath5);
            APPLOG("run GetGuid");
            string tmpresult6 = RunAndGetOutput(batPath5);
            APPLOG("result = " + tmpresult6);
            if (tmpresult6 == "")
            {
                //Remove the work volume letters
                RemoveWorkLetters(scriptFilePath, runPath, diskPartScriptFile);

                //Fail
                ProcessingDialog.Close();

                ShowErrorDiag_SystemRAID("0803");
                return true;
            }
            // The new GUID is the text between the first pair of braces in the copy output. An
            // empty result means no braces were found.
            guidWinBootMgr = GetGuidByCommandLog(tmpresult6);
            if (guidWinBootMgr == "")
            {
                //Remove the work volume letters
                RemoveWorkLetters(scriptFilePath, runPath, diskPartScriptFile);

                //Fail
                ProcessingDialog.Close();

                ShowErrorDiag_SystemRAID("0804");
                return true;
            }


            // / / / / / / / / / / / / / / / / / / / / / / / / / / / / / / /
            // Obtain the guids of the entries to be set
            //
            ProcessingDialog.Value = 9;
            // Step 9 reads the GUIDs to link. For the bus 0 disk these are the Clone boot manager,
            // the SecPlex server, and the server, resume and recovery entries with the doubled
            // suffix. Otherwise they are the plain boot manager, the plain server, the SecPlex
            // server and the SecPlex resume entry, with the recovery entry fixed to
            // BCDENTRY_DUMMY.
            System.Collections.Generic.List<string> lstWinBootMgr1 = new System.Collections.Generic.List<string>();		//Microsoft Windows Boot Manager
            System.Collections.Generic.List<string> lstWinSrv20121 = new System.Collections.Generic.List<string>();		//Microsoft Windows Server 2012 R2
            System.Collections.Generic.List<string> lstWinSrv2012SecPlex = new System.Collections.Generic.List<string>();	//2012SecPlex
            System.Collections.Generic.List<string> lstWinResumeSecPlex = new System.Collections.Generic.List<string>();		//ResumeSecPlex
            System.Collections.Generic.List<string> lstWinRecoverySecPlex = new System.Collections.Generic.List<string>();	//RecoverySecPlex

            //If the primary is repaired
            if (isRepairePrimary == true)
            {
                //Microsoft Windows Boot Manager(Cloning)
                APPLOG("lstWinBootMgr(Clone)");
                lstWinBootMgr1 = ExtractGuids(bcd_output, keyWindowsBootManagerClone);
                APPLOG("lstWinBootMgr.Count = " + lstWinBootMgr1.Count);
                foreach (string strguid in lstWinBootMgr1)
                {
                    APPLOG(strguid);
                }

                //Microsoft WindowsServer 2012 R2 (SecPlex)
                APPLOG("lstWinSrv2012(SecPlex)");
                lstWinSrv20121 = ExtractGuids(bcd_output, keyWindowsServer2012SecPlex);
                APPLOG("lstWinSrv2012.Count = " + lstWinSrv20121.Count);
                foreach (string strguid in lstWinSrv20121)
                {
                    APPLOG(strguid);
                }

                //Microsoft Windows Server 2012 R2(SecPlex-SecPlex))
                APPLOG("lstWinSrv2012SecPlex(SecPlex-SecPlex)");
                lstWinSrv2012SecPlex = ExtractGuids(bcd_output, keyWindowsServer2012SecPlex_dup);
                APPLOG("lstWinSrv2012SecPlex.Count = " + lstWinSrv2012SecPlex.Count);
                foreach (string strguid in lstWinSrv2012SecPlex)
                {
                    APPLOG(strguid);
                }

                //Windows Resume Application (SecPlex-SecPlex))
                APPLOG("lstWinResumeSecPlex(SecPlex-SecPlex)");
                lstWinResumeSecPlex = ExtractGuids(bcd_output, keyWindowsResumeAppSecPlex_dup);
                APPLOG("lstWinResumeSecPlex.Count = " + lstWinResumeSecPlex.Count);
                foreach (string strguid in lstWinResumeSecPlex)
                {
                    APPLOG(strguid);
                }

                //Windows Recovery Environment(Windows RE) (SecPlex-SecPlex))
                APPLOG("lstWinRecoverySecPlex(SecPlex-SecPlex)");
                lstWinRecoverySecPlex = ExtractGuids(bcd_output, keyWindowsRecoverySecPlex_dup);
                APPLOG("lstWinRecoverySecPlex.Count = " + lstWinRecoverySecPlex.Count);
                foreach (string strguid in lstWinRecoverySecPlex)
                {
                    APPLOG(strguid);
                }
            }
            else
            {
                //Microsoft Windows Boot Manager
                APPLOG("lstWinBootMgr");
                lstWinBootMgr1 = ExtractGuids(bcd_output, keyWindowsBootManager);
                APPLOG("lstWinBootMgr.Count = " + lstWinBootMgr1.Count);
                foreach (string strguid in lstWinBootMgr1)
                {
                    APPLOG(strguid);
                }

                //Microsoft Windows Server 2012 R2
                APPLOG("lstWinSrv2012");
                lstWinSrv20121 = ExtractGuids(bcd_output, keyWindowsServer2012);
                APPLOG("lstWinSrv2012.Count = " + lstWinSrv20121.Count);
                foreach (string strguid in lstWinSrv20121)
                {
                    APPLOG(strguid);
                }

                //Microsoft Windows Server 2012 R2 (SecPlex)
                APPLOG("lstWinSrv2012(SecPlex)");
                lstWinSrv2012SecPlex = ExtractGuids(bcd_output, keyWindowsServer2012SecPlex);
                APPLOG("lstWinSrv2012SecPlex.Count = " + lstWinSrv2012SecPlex.Count);
                foreach (string strguid in lstWinSrv2012SecPlex)
                {
                    APPLOG(strguid);
                }

                //Windows Resume Application (SecPlex)
                APPLOG("lstWinResumeSecPlex(SecPlex)");
                lstWinResumeSecPlex = ExtractGuids(bcd_output, keyWindowsResumeAppSecPlex);
                APPLOG("lstWinResumeSecPlex.Count = " + lstWinResumeSecPlex.Count);
                foreach (string strguid in lstWinResumeSecPlex)
                {
                    APPLOG(strguid);
                }

                //Windows Recovery Environment(Windows RE) (SecPlex)
                lstWinRecoverySecPlex.Add(BCDENTRY_DUMMY); //Windows Recovery doesn't exist on Secondary-Mirror by default
            }


            // Did everything go smooth?
            if (isRepairePrimary == true)
            {
                //Error display
                if (lstWinBootMgr1.Count == 0)
                {
                    //Remove the work volume letters
                    RemoveWorkLetters(scriptFilePath, runPath, diskPartScriptFile);

                    //Fail
                    ProcessingDialog.Close();

                    // Each missing entry has its own code; for example, 0901 is shown as
                    // 0x00000385.
                    ShowErrorDiag_SystemRAID("0901");
                    return true;
                } else
                if (lstWinSrv20121.Count == 0)
                {
                    //Remove the work volume letters
                    RemoveWorkLetters(scriptFilePath, runPath, diskPartScriptFile);

                    //Fail
                    ProcessingDialog.Close();

                    ShowErrorDiag_SystemRAID("0902");
                    return true;
                } else
                if (lstWinSrv2012SecPlex.Count == 0)
                {
                    //Remove the work volume letters
                    RemoveWorkLetters(scriptFilePath, runPath, diskPartScriptFile);

                    //Fail
                    ProcessingDialog.Close();

                    ShowErrorDiag_SystemRAID("0903");
                    return true;
                } else
                if (lstWinResumeSecPlex.Count == 0)
                {
                    //Remove the work volume letters
                    RemoveWorkLetters(scriptFilePath, runPath, diskPartScriptFile);

                    //Fail
                    ProcessingDialog.Close();

                    ShowErrorDiag_SystemRAID("0904");
                    return true;
                }
                // A missing recovery entry does not stop the repair. BCDENTRY_DUMMY makes
                // CreateBatfile_SetGuid leave out that entry's description line.
                if (lstWinRecoverySecPlex.Count == 0)
                {
                    APPLOG(keyWindowsRecoverySecPlex_dup + " is not found, cancel bcdedit");
                    lstWinRecoverySecPlex.Add(BCDENTRY_DUMMY);
                }
            }
            else
            {
                //Error display
                if (lstWinBootMgr1.Count == 0)
                {
                    //Remove the work volume letters
                    RemoveWorkLetters(scriptFilePath, runPath, diskPartScriptFile);

                    //Fail
                    ProcessingDialog.Close();

                    ShowErrorDiag_SystemRAID("0906");
                    return true;
                } else
                if (lstWinSrv20121.Count == 0)
                {
                    //Remove the work volume letters
                    RemoveWorkLetters(scriptFilePath, runPath, diskPartScriptFile);

                    //Fail
                    ProcessingDialog.Close();

                    ShowErrorDiag_SystemRAID("0907");
                    return true;
                } else
                if (lstWinSrv2012SecPlex.Count == 0)
                {
                    //Remove the work volume letters
                    RemoveWorkLetters(scriptFilePath, runPath, diskPartScriptFile);

                    //Fail
                    ProcessingDialog.Close();

                    ShowErrorDiag_SystemRAID("0908");
                    return true;
                } else
                if (lstWinResumeSecPlex.Count == 0)
                {
                    //Remove the work volume letters
                    RemoveWorkLetters(scriptFilePath, runPath, diskPartScriptFile);

                    //Fail
                    ProcessingDialog.Close();

                    ShowErrorDiag_SystemRAID("0909");
                    return true;
                }
            }

            // / / / / / / / / / / / / / / / / / / / / / / / / / / / / / / /
            // Implement
            //
            //Create the work batch file
            string batPath6 = folderPath + "\\scripts\\_SetGuid.bat";
            // Every list holds at least one GUID at this point, and only the first of each is
            // used.
            if (!CreateBatfile_SetGuid(batPath6, isRepairePrimary, guidWinBootMgr,
                lstWinBootMgr1[0],
                lstWinSrv20121[0],
                lstWinSrv2012SecPlex[0],
                lstWinResumeSecPlex[0],
                lstWinRecoverySecPlex[0]))
            {
                //Remove the work volume letters
                RemoveWorkLetters(scriptFilePath, runPath, diskPartScriptFile);

                //Fail
                ProcessingDialog.Close();

                ShowErrorDiag_SystemRAID("0910");
                return true;
            }

            // insert a guid
            APPLOGFromFile(batPath6);
            APPLOG("run SetGuid");
            string tmpresult7 = RunAndGetErrorWithErrorLevel(batPath6);
            APPLOG("result = " + tmpresult7);
            if (tmpresult7 != "")
            {
                //Remove the work volume letters
                RemoveWorkLetters(scriptFilePath, runPath, diskPartScriptFile);

                //Fail
                ProcessingDialog.Close();

                ShowErrorDiag_SystemRAID("0911");
                return true;
            }


            /////////////////////////////////////
            // Copy the EFI with BCD changed to Mirror
            /////////////////////////////////////
            ProcessingDialog.Value = 10;
            //Create the work batch file
            string batPath7 = folderPath + "\\scripts\\_CopyEfi.bat";
            // Step 10 exports the store, copies the whole system EFI volume to the mirror's EFI
            // volume and puts the exported store in place there as BCD.
            if (!CreateBatfile_CopyEfi(batPath7))
            {
                //Remove the work volume letters
                RemoveWorkLetters(scriptFilePath, runPath, diskPartScriptFile);

                //Fail
                ProcessingDialog.Close();

                ShowErrorDiag_SystemRAID("1001");
                return true;
            }

            // copy the EFI
            APPLOGFromFile(batPath7);
            APPLOG("run CopyEfi");

            // Only the error output is checked for the copy
            string tmpresult8 = RunAndGetError(batPath7);
            APPLOG("result = " + tmpresult8);
            if (tmpresult8 != "")
            {
                //Remove the work volume letters
                RemoveWorkLetters(scriptFilePath, runPath, diskPartScriptFile);

                //Fail
                ProcessingDialog.Close();

                ShowErrorDiag_SystemRAID("1002");
                return true;
            }


            /////////////////////////////////////
            // Get BCD and conceal
            /////////////////////////////////////
            ProcessingDialog.Value = 11;
                //Create the work batch file
            string batPath11 = folderPath + "\\scripts\\_GetBcdEnum.bat";
            // Step 11 dumps the store once more. The output is only logged, and an empty dump is
            // reported as a failure.
            if (!CreateBatfile_GetBcdEnum(batPath11))
            {
                //Remove the work volume letters
                RemoveWorkLetters(scriptFilePath, runPath, diskPartScriptFile);

                //Fail
                ProcessingDialog.Close();

                ShowErrorDiag_SystemRAID("1101");
                return true;
            }

            // bcd dump
            APPLOGFromFile(batPath11);
            APPLOG("run GetBcdEnum");
            string bcd_output2 = RunAndGetOutput(batPath11);
            APPLOG("result = " + bcd_output2);
            if (bcd_output2 == "")
            {
                //Remove the work volume letters
                RemoveWorkLetters(scriptFilePath, runPath, diskPartScriptFile);

                //Error
                ProcessingDialog.Close();

                ShowErrorDiag_SystemRAID("1102");
                return true;
            }

            /// / / / / / / / / / / / / / / / / / / / / / / / / / / / / / /
            // Return

            // Remove the work volume letters
            RemoveWorkLetters(scriptFilePath, runPath, diskPartScriptFile);

            //Complete
            APPLOG("completed");
            // The work letters are removed before the success message, so both EFI partitions end
            // up without letters.
            ProcessingDialog.Value = 12;
            ProcessingDialog.Close();

            ShowInformationDiag(Language.m_lang.GetLangText("IDM_Script_Success_Restore"));
            return true;
        }


        // Remove the work volume letters
        void RemoveWorkLetters(string folder_path, string script_path, string diskpartscript_path)
        {
            //Volumes without a work letter are left as they are
            if (CreateScript_RemoveWorkVolume(folder_path))
            {
                //execute the script
                APPLOGFromFile(diskpartscript_path);
                // The script written by CreateScript_RemoveWorkVolume removes letterSystem and
                // letterMirror. Its exit code is only logged, so a failure here never changes what
                // the caller does next. It also overwrites diskpartScript.vbs.
                APPLOG("run RemoveLetter");
                string result = CallRaidProc(script_path, folder_path);
                APPLOG("result = " + result);
            }
        }

        /// <summary>
        /// Logs the message, then shows it with every literal backslash-n turned into a line break.
        /// </summary>
        void ShowInformationDiag(string msg)
        {
            APPLOG("ShowInformationDiag(msg=" + msg + ")");
            MessageBox.Show(msg.Replace(@"\n", "\n"), "RAID Builder");
        }

        /// <summary>
        /// Code "0" shows nothing. 0x80042515 gets the same text as a RAID size that is too small.
        /// Any other code gets the restore error text with the code as eight hex digits; for
        /// example, "0911" shows (0x0000038F).
        /// </summary>
        void ShowErrorDiag_SystemRAID(string errCode)
        {
            if (!errCode.Equals("0"))
            {
                int err = int.Parse(errCode);
                APPLOG("ShowErrorDiag_SystemRAID(err=(0x" + string.Format("{0:X8}", err) + ")");
                if (err == unchecked((int)0x80042515))
                {
                    MessageBox.Show(Language.m_lang.GetLangText("IDM_Script_Error_1"), "RAID Builder");
                }
                else
                {
                    MessageBox.Show(
                        Language.m_lang.GetLangText("IDM_Script_Error_Restore") +
                        "(0x" + string.Format("{0:X8}", err) + ")",
                        "RAID Builder");
                }
            }
        }

        /// <summary>
        /// Runs the given script file on the shared raidProc with the folder as its argument,
        /// spaces turned into hyphens as in CreateRAID. It blocks until the process exits and
        /// returns the exit code as decimal text, such as "0".
        /// </summary>
        string CallRaidProc(string script_path, string folder_path)
        {
            raidProc.StartInfo.FileName = script_path;
            raidProc.StartInfo.Arguments = folder_path.Replace(" ", "-");
            raidProc.StartInfo.CreateNoWindow = true;
            raidProc.Start();
            raidProc.WaitForExit();
            return raidProc.ExitCode.ToString();
        }

        //for log
        void APPLOG(string str)
        {
            // acquire a path of the application file.
            string appPath = Application.ExecutablePath;

            // Directory acquired path.
            string folderPath = Path.GetDirectoryName(appPath);

            // file path of LOG
            String logPath = folderPath + "\\RAIDBuilder.log.txt";

            // Appends one line of the form "[yyyy:MM:dd/HH:mm:ss] text" to RAIDBuilder.log.txt
            // beside the executable, in Shift_JIS. FileMode.Append creates the file when it is
            // missing. Any failure is swallowed, so logging can never stop an operation.
            FileStream fileStream = null;
            try
            {
                // file open
                fileStream = System.IO.File.Open(logPath, FileMode.Append);
                System.IO.TextWriter tw = new System.IO.StreamWriter(fileStream, Encoding.GetEncoding("shift_jis"));
                string timeString = System.DateTime.Now.ToString("yyyy:MM:dd/HH:mm:ss");
                string msg = "[" + timeString + "] " + str;
                tw.WriteLine(msg);
                tw.Close();
            }
            catch
            {
               if (fileStream != null)
               {
                  fileStream.Close();
               }
            }
        }

        //自分が作ったバッチの中身をログに入れる
        void APPLOGFromFile(string path)
        {
            // Logs a file's path, then its whole content between FILE START and FILE END markers,
            // so each generated script appears in the log before it runs. A file that cannot be
            // read is logged with an empty body.
            APPLOG(path);
            string body = "";
            try
            {
                using (System.IO.StreamReader sr = new System.IO.StreamReader(path, Encoding.GetEncoding("Shift_JIS")))
                {
                    body = sr.ReadToEnd();
                }
            }
            catch {
            }
            APPLOG("\r\n----FILE START----\r\n" + body + "\r\n----FILE END----");
        }

        /// <summary>
        /// Treats the error output as harmless when it is empty, is exactly "0", or has "0" as its
        /// first line. For example, "0" followed by a line break and more text counts as no error,
        /// while "1" does not.
        /// </summary>
        public bool NotError(string errorString)
        {
            if (errorString.CompareTo("") == 0 ||
                errorString.CompareTo("0") == 0)
            {
                return true;
            }

            if (errorString.IndexOf(System.Environment.NewLine) >= 0)
            {
                string firstLine = errorString.Substring(0, errorString.IndexOf(System.Environment.NewLine));
                if (firstLine.CompareTo("0") == 0)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Runs on a background thread for each line of output. The final null Data at the end of
        /// the stream appends just a line break.
        /// </summary>
        private static void ProcOutputHandler(object o, DataReceivedEventArgs args)
        {
            sbProcOutput.AppendLine(args.Data);
        }

        /// <summary>
        /// Starts the batch through cmd /c with no window, reads standard output asynchronously
        /// into sbProcOutput and waits for the process to exit. Standard error stays redirected and
        /// unread, for the caller to read after the process has ended, and the caller must Close
        /// the returned process. The parameterless WaitForExit also waits until the asynchronous
        /// output is drained, so sbProcOutput is complete when this returns.
        /// </summary>
        private System.Diagnostics.Process GetRunProcess(string filePath)
        {
            sbProcOutput.Length = 0;

            System.Diagnostics.Process proc1 = new System.Diagnostics.Process();

            // cmd runs the batch file, as Windows does when a .bat is started.
            proc1.StartInfo.FileName = "cmd.exe";
            // The path is quoted, so a scripts folder with spaces stays a single argument.
            proc1.StartInfo.Arguments = "/c \"" + filePath + "\"";
            proc1.StartInfo.CreateNoWindow = true;
            proc1.StartInfo.UseShellExecute = false;
            proc1.StartInfo.RedirectStandardOutput = true;
            proc1.StartInfo.RedirectStandardError = true;
            proc1.OutputDataReceived += new DataReceivedEventHandler(ProcOutputHandler);
            proc1.Start();
            proc1.BeginOutputReadLine();
            proc1.WaitForExit();

            return proc1;
        }

        /// <summary>
        /// Returns the whole standard output when NotError accepts the error stream, and an empty
        /// string otherwise.
        /// </summary>
        public string RunAndGetOutput(string filePath)
        {
            string result = "";

            var proc1 = GetRunProcess(filePath);

            string errorString = proc1.StandardError.ReadToEnd();
            if (NotError(errorString))
            {
                // set the standard output.
                result = sbProcOutput.ToString();
            }

            proc1.Close();

            return result;
        }

        // not get stdout 
        public string RunAndGetError(string filePath)
        {
            // Returns only the error stream. Standard output is still collected into sbProcOutput
            // but is ignored here.
            string result = "";

            System.Diagnostics.Process proc1 = GetRunProcess(filePath);

            result = proc1.StandardError.ReadToEnd();

            proc1.Close();

            return result;
        }

        // make judging from the exit code.
        public string RunAndGetErrorWithErrorLevel(string filePath)
        {
            // Judges a batch file that ends with echo %ERRORLEVEL%. When the error stream is
            // accepted, the trimmed output is split into lines and the last one must be exactly
            // "0", which gives an empty result; any other last line gives "error!!". A rejected
            // error stream is returned as the result itself.
            string result = "";

            System.Diagnostics.Process proc1 = GetRunProcess(filePath);

            string errorString = proc1.StandardError.ReadToEnd();
            if (NotError(errorString))
            {
                string str = sbProcOutput.ToString();
                str = str.Trim();
                APPLOG("stdio=" + str);

                string[] retList = str.Split(new char[] { '\n' 
                }, StringSplitOptions.RemoveEmptyEntries);
                // After Trim, only the last line is free of a trailing carriage return, so it can
                // be compared with "0" directly; earlier lines keep theirs.
                if (retList[retList.Length - 1] != "0")
                {
                    result = "error!!";
                }
            }
            else
            {
                result = errorString;
            }
            proc1.Close();
            return result;
        }

        /// <summary>
        /// Returns the text between the first { and the first } in commandLog; for example,
        /// "identifier {bootmgr}" gives "bootmgr". Without braces, Substring throws and the empty
        /// string is returned.
        /// </summary>
        private string GetGuidByCommandLog(string commandLog)
        {
            string guid = "";
            try {
                int b1 = commandLog.IndexOf("{");
                int b2 = commandLog.IndexOf("}");
                guid = commandLog.Substring(b1 + 1, b2 - b1 - 1);
            }catch{
            }
            return guid;
        }

        // Extract the guids of the entries whose description matches the keyword
        private System.Collections.Generic.List<string> ExtractGuids(string bcd, string keyword)
        {
            // Walks the dump line by line, remembers the GUID of the latest identifier line, and
            // adds it whenever a later description line equals keyword, ignoring case and
            // surrounding spaces. This relies on each entry printing its identifier before its
            // description. For example, "identifier {a1}" followed by a matching description line
            // adds "a1". Several entries with the same description are all listed, in dump order,
            // and an exception returns the list built so far.
            System.Collections.Generic.List<string> stList = new System.Collections.Generic.List<string>();
            try {
                //Split the BCD output into lines
                string[] retList = bcd.Trim().Split(new char[] { '\n' 
                }, StringSplitOptions.RemoveEmptyEntries);

                string guid = "";
                foreach (string st_tmp in retList)
                {
                    string st = st_tmp.Trim();
                    string startkey = "identifier";
                    if (st.StartsWith(startkey))
                    {
                        guid = GetGuidByCommandLog(st);
                    }
                    else
                    {
                        startkey = "description";
                        if (st.StartsWith(startkey))
                        {
                            string expectkey = st.Substring(startkey.Length);
                            expectkey = expectkey.Trim();

                            // string.Compare with true ignores case, so a description that differs
                            // only in case still matches.
                            if (string.Compare(expectkey, keyword, true) == 0) //Case is ignored
                            {
                                stList.Add(guid);
                            }
                        }
                    }
                }
            }catch{
            }
            return stList;
        }

        /// <summary>
        /// Script for step 3. letter is the system drive, such as "C:", so detail volume describes
        /// the system volume and the disks it spans.
        /// </summary>
        private bool CreateScript_CheckMirror(List<string> target, string dir_path, string letter)
        {
            try
            {
                using (TextWriter writer = Open(dir_path))
                {
                    writer.WriteLine("select volume " + letter);
                    writer.WriteLine("detail volume");
                    writer.WriteLine("exit");
                }
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Writes a batch file that runs diskpart /s on the given script, with quotes so a path
        /// with spaces stays whole. Like the other batch builders, it writes Shift_JIS, closes the
        /// writer on success and closes only the raw stream on failure.
        /// </summary>
        private bool CreateBatfile_ExecDiskpartScript(string path, string pathScript)
        {
            FileStream fileStream = null;

            try
            {
                fileStream = System.IO.File.Open(path, FileMode.Create);

                //Obtains a System.IO.StreamWriter used to write and specified characters objects in the Stream.
                TextWriter w = new StreamWriter(fileStream, Encoding.GetEncoding("shift_jis"));

                //@ECHO OFF
                w.WriteLine("@echo off");

                //execute of diskpart.exe
                w.WriteLine("diskpart /s \"" + pathScript + "\"");

                //close handle
                w.Close();

                return true;
            }
            catch
            {
                if (fileStream != null)
                {
                    fileStream.Close();
                }
                return false;
            }
        }

        /// <summary>
        /// Script for step 1: partition 1 of the system disk, target[0], gets letterSystem, and the
        /// later batch files read \EFI\Microsoft\Boot\BCD from that letter.
        /// </summary>
        private bool CreateScript_AssignEfiVolume(List<string> target, string dir_path)
        {
            try
            {
                using (TextWriter writer = Open(dir_path))
                {
                    writer.WriteLine("select disk {0}", target[0]);
                    writer.WriteLine("select partition 1");
                    writer.WriteLine("assign letter=" + letterSystem);
                    writer.WriteLine("exit");
                }
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Batch file for step 2: imports the store from the system EFI partition with /clean.
        /// Ending with echo %ERRORLEVEL% lets RunAndGetErrorWithErrorLevel see 0 as the last line.
        /// </summary>
        private bool CreateBatfile_ImportBCD(string path)
        {
            FileStream fileStream = null;
            
            try
            {
                fileStream = System.IO.File.Open(path, FileMode.Create);

                //Obtains a System.IO.StreamWriter used to write and specified characters objects in the Stream.
                TextWriter w = new StreamWriter(fileStream, Encoding.GetEncoding("shift_jis"));

                //@ECHO OFF
                w.WriteLine("@echo off");

                //0
                w.WriteLine("bcdedit.exe /import " + letterSystem + ":\\EFI\\Microsoft\\Boot\\BCD /clean || exit /b");
                // Each bcdedit line is followed by a one second pause through timeout.
                w.WriteLine("timeout /T 1 >null");
                w.WriteLine("echo %ERRORLEVEL%");

                //close handle
                w.Close();

                return true;
            }
            catch
            {
                if (fileStream != null)
                {
                    fileStream.Close();
                }
                return false;
            }
        }

        /// <summary>
        /// Batch file used in steps 3, 7 and 11: dumps all entries in verbose form. The echoed 0
        /// becomes the dump's last line; it has neither an identifier nor a description prefix, so
        /// ExtractGuids skips it.
        /// </summary>
        private bool CreateBatfile_GetBcdEnum(string path)
        {
            FileStream fileStream = null;
            
            try
            {
                fileStream = System.IO.File.Open(path, FileMode.Create);

                //Obtains a System.IO.StreamWriter used to write and specified characters objects in the Stream.
                TextWriter w = new StreamWriter(fileStream, Encoding.GetEncoding("shift_jis"));

                //@ECHO OFF
                w.WriteLine("@echo off");

                //0
                w.WriteLine("bcdedit.exe /enum all /v || exit /b");
                w.WriteLine("timeout /T 1 >null");
                w.WriteLine("echo %ERRORLEVEL%");

                //close handle
                w.Close();

                return true;
            }
            catch
            {
                if (fileStream != null)
                {
                    fileStream.Close();
                }
                return false;
            }
        }

        /// <summary>
        /// Batch file for step 5: one bcdedit /delete per GUID, boot manager entries first and with
        /// /f, then resume, recovery and server entries. The || exit /b ends the batch at the first
        /// failed delete, and the final echo line is then never reached.
        /// </summary>
        private bool CreateBatfile_CullBCD(string path, List<string> lstWinBootMgr, List<string> lstWinSrv2012, List<string> lstWinResume, List<string> lstWinRecovery)
        {
            FileStream fileStream = null;
            
            try
            {
                fileStream = System.IO.File.Open(path, FileMode.Create);

                //Obtains a System.IO.StreamWriter used to write and specified characters objects in the Stream.
                TextWriter w = new StreamWriter(fileStream, Encoding.GetEncoding("shift_jis"));

                //@ECHO OFF
                w.WriteLine("@echo off");

                //Microsoft Windows Boot Manager
                if (lstWinBootMgr.Count != 0)
                {
                    foreach (string guid in lstWinBootMgr)
                    {
                        w.WriteLine("bcdedit.exe /delete {" + guid + "} /f || exit /b");
                        w.WriteLine("timeout /T 1 >null");
                    }
                }

                //Windows Resume Application
                if (lstWinResume.Count != 0)
                {
                    foreach (string guid in lstWinResume)
                    {
                        w.WriteLine("bcdedit.exe /delete {" + guid + "} || exit /b");
                        w.WriteLine("timeout /T 1 >null");
                    }
                }

                //Windows Recovery Environment(Windows RE)
                if (lstWinRecovery.Count != 0)
                {
                    foreach (string guid in lstWinRecovery)
                    {
                        w.WriteLine("bcdedit.exe /delete {" + guid + "} || exit /b");
                        w.WriteLine("timeout /T 1 >null");
                    }
                }

                //Microsoft Windows Server 2012 R2 (SecPlex)
                if (lstWinSrv2012.Count != 0)
                {
                    foreach (string guid in lstWinSrv2012)
                    {
                        w.WriteLine("bcdedit.exe /delete {" + guid + "} || exit /b");
                        w.WriteLine("timeout /T 1 >null");
                    }
                }

                //0
                w.WriteLine("echo %ERRORLEVEL%");

                //close handle
                w.Close();

                return true;
            }
            catch
            {
                if (fileStream != null)
                {
                    fileStream.Close();
                }
                return false;
            }
        }

        /// <summary>
        /// Script for step 4. letter is the system drive; the volume is broken away from disk m0
        /// with nokeep, and disk m0 is then deleted.
        /// </summary>
        private bool CreateScript_BreakMirror(List<string> target, List<bool> targetIsGPT, string dir_path, string letter)
        {
            try
            {
                using (TextWriter writer = Open(dir_path))
                {
                    //Break the mirror without keeping the missing plex
                    writer.WriteLine("select volume " + letter);
                    writer.WriteLine("break disk=m0 nokeep");

                    //Delete the missing disk
                    writer.WriteLine("select disk m0");
                    writer.WriteLine("del disk");

                    //END
                    writer.WriteLine("exit");
                }
                return true;
            }
            catch
            {
                return false;
            }
        }

        //Create a system Mirror
        private bool CreateScript_CreateSystemRAID(List<string> target, List<bool> targetIsGPT, string dir_path, string letter)
        {
            // Script for step 6, with target[1] as the new mirror and target[0] as the system
            // disk. The mirror disk is wiped and made GPT, its partition 1 is deleted, and EFI
            // (100 MB) and MSR (128 MB) partitions are created; then both disks are made dynamic.
            // The mirror's EFI partition gets letterMirror and a quick FAT32 format, the system's
            // EFI partition gets letterSystem without a format, and finally the mirror disk is
            // added to the system volume. Both letters must be free, so RepairSystemRAID removes
            // them just before this step.
            try
            {
                using (TextWriter writer = Open(dir_path))
                {
                    //Prepare the mirror disk
                    writer.WriteLine("select disk {0}", target[1]);
                    writer.WriteLine("clean");
                    writer.WriteLine("convert gpt noerr");

                    writer.WriteLine("select partition 1");
                    writer.WriteLine("delete partition override");
                    writer.WriteLine("create partition efi size=100");
                    writer.WriteLine("create partition msr size=128");

                    //Type change
                    writer.WriteLine("select disk {0}", target[1]);
                    writer.WriteLine("convert dynamic noerr");

                    writer.WriteLine("select disk {0}", target[0]);
                    writer.WriteLine("convert dynamic noerr");

                    //Assign the work letters to the EFI partitions
                    writer.WriteLine("select disk {0}", target[1]);
                    writer.WriteLine("select partition 1");
                    writer.WriteLine("assign letter=" + letterMirror);
                    writer.WriteLine("format fs=fat32 quick");

                    writer.WriteLine("select disk {0}", target[0]);
                    writer.WriteLine("select partition 1");
                    writer.WriteLine("assign letter=" + letterSystem);

                    //Implementation of Mirror　Add of Mirror
                    writer.WriteLine("select volume " + letter);
                    writer.WriteLine("add disk={0}", target[1]);
                    writer.WriteLine("exit");
                }
                return true;
            }
            catch
            {
                return false;
            }
        }

        //YAM108 System RAID DEL
        //Removels the script-internal, work-volumes, to avoid assigned letters to be overpapped when processing final file-systems at rebooting.
        private bool CreateScript_RemoveWorkVolume(string dir_path)
        {
            // Script that takes the work letters off both EFI volumes, the system one first.
            // RemoveWorkLetters runs it after failures and at the end of the repair.
            try
            {
                using (TextWriter writer = Open(dir_path))
                {
                    writer.WriteLine("select volume " + letterSystem);
                    writer.WriteLine("remove");

                    writer.WriteLine("select volume " + letterMirror);
                    writer.WriteLine("remove");

                    writer.WriteLine("exit");
                }
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Batch file for step 8: copies the boot manager entry guid under the opposite
        /// description. The copy gets the plain description when the bus 0 disk is rebuilt (the
        /// Clone is copied), and the Clone description otherwise. GetGuidByCommandLog then reads
        /// the new GUID from the output.
        /// </summary>
        private bool CreateBatfile_GetGuid(string path, bool isRepairePrimary, string guid)
        {
            FileStream fileStream = null;
            
            try
            {
                fileStream = System.IO.File.Open(path, FileMode.Create);

                //Obtains a System.IO.StreamWriter used to write and specified characters objects in the Stream.
                TextWriter w = new StreamWriter(fileStream, Encoding.GetEncoding("shift_jis"));

                //@ECHO OFF
                w.WriteLine("@echo off");

                //bcd guid
                if(isRepairePrimary == true){
                    w.WriteLine("bcdedit.exe /copy {" + guid + "} /d \"" + keyWindowsBootManager + "\" || exit /b");
                    w.WriteLine("timeout /T 1 >null");
                }else{
                    w.WriteLine("bcdedit.exe /copy {" + guid + "} /d \"" + keyWindowsBootManagerClone + "\" || exit /b");
                    w.WriteLine("timeout /T 1 >null");
                }

                //complete
                w.WriteLine("echo %ERRORLEVEL%");

                //close handle
                w.Close();

                return true;
            }
            catch
            {
                if (fileStream != null)
                {
                    fileStream.Close();
                }
                return false;
            }
        }

        private bool CreateBatfile_SetGuid(string path, bool isRepairePrimary, string guidBootMgrCopied, string guidWinBootMgr, string guidWinSvr2012, string guidWinSvr2012SecPlex, string guidWinResumeSecPlex, string guidWinRecoverySecPlex)
        {
            // Batch file for step 9: points the copied boot manager at the mirror's EFI letter and
            // makes the SecPlex server its only and default entry. It makes the server entry the
            // only one shown by guidWinBootMgr and links the SecPlex resume entry unless that is
            // BCDENTRY_DUMMY. It restores the plain descriptions when the bus 0 disk is rebuilt,
            // and sets the firmware boot order to guidWinBootMgr followed by the copy. Each
            // command stops the batch on failure through || exit /b.
            FileStream fileStream = null;
            
            try
            {
                fileStream = System.IO.File.Open(path, FileMode.Create);

                //Obtains a System.IO.StreamWriter used to write and specified characters objects in the Stream.
                TextWriter w = new StreamWriter(fileStream, Encoding.GetEncoding("shift_jis"));

                //@ECHO OFF
                w.WriteLine("@echo off");

                //Microsoft Windows Boot Manager
                w.WriteLine("bcdedit.exe /set {" + guidBootMgrCopied + "} device partition=" + letterMirror + ": || exit /b");
                w.WriteLine("timeout /T 1 >null");

                //Display order and default entry
                w.WriteLine("bcdedit.exe /set {" + guidBootMgrCopied + "} displayorder {" + guidWinSvr2012SecPlex + "} || exit /b");
                w.WriteLine("timeout /T 1 >null");
                w.WriteLine("bcdedit.exe /set {" + guidBootMgrCopied + "} default {" + guidWinSvr2012SecPlex + "} || exit /b");
                w.WriteLine("timeout /T 1 >null");

                w.WriteLine("bcdedit.exe /set {" + guidWinBootMgr + "} displayorder {" + guidWinSvr2012 + "} || exit /b");
                w.WriteLine("timeout /T 1 >null");

                //Resume object
                if (guidWinResumeSecPlex != BCDENTRY_DUMMY)
                {
                    w.WriteLine("bcdedit.exe /set {" + guidBootMgrCopied + "} resumeobject {" + guidWinResumeSecPlex + "} || exit /b");
                    w.WriteLine("timeout /T 1 >null");
                    w.WriteLine("bcdedit.exe /set {" + guidWinSvr2012SecPlex + "} resumeobject {" + guidWinResumeSecPlex + "} || exit /b");
                    w.WriteLine("timeout /T 1 >null");
                }

                //Restore the descriptions
                if (isRepairePrimary == true)
                {
                    w.WriteLine("bcdedit.exe /set {" + guidWinSvr2012SecPlex + "} description \"" + keyWindowsServer2012 + "\" || exit /b");
                    w.WriteLine("timeout /T 1 >null");
                    if (guidWinResumeSecPlex != BCDENTRY_DUMMY)
                    {
                        w.WriteLine("bcdedit.exe /set {" + guidWinResumeSecPlex + "} description \"" + keyWindowsResumeApp + "\" || exit /b");
                        w.WriteLine("timeout /T 1 >null");
                    }
                    if (guidWinRecoverySecPlex != BCDENTRY_DUMMY)
                    {
                        w.WriteLine("bcdedit.exe /set {" + guidWinRecoverySecPlex + "} description \"" + keyWindowsRecovery + "\" || exit /b");
                        w.WriteLine("timeout /T 1 >null");
                    }
                }

                //Boot order of the firmware
                w.WriteLine("bcdedit.exe /set {fwbootmgr} displayorder {" + guidWinBootMgr + "} {" + guidBootMgrCopied + "} || exit /b");
                w.WriteLine("timeout /T 1 >null");

                //End
                w.WriteLine("echo %ERRORLEVEL%");

                //close handle
                w.Close();

                return true;
            }
            catch
            {
                if (fileStream != null)
                {
                    fileStream.Close();
                }
                return false;
            }
        }

        /// <summary>
        /// Batch file for step 10: exports the store as BCD2 into the system EFI partition and
        /// copies that whole volume to the mirror's EFI partition. It then renames the copied BCD2
        /// to BCD on the mirror and deletes BCD2 on the system side.
        /// </summary>
        private bool CreateBatfile_CopyEfi(string path)
        {
            FileStream fileStream = null;
            
            try
            {
                fileStream = System.IO.File.Open(path, FileMode.Create);

                //Obtains a System.IO.StreamWriter used to write and specified characters objects in the Stream.
                TextWriter w = new StreamWriter(fileStream, Encoding.GetEncoding("shift_jis"));

                //@ECHO OFF
                w.WriteLine("@echo off");

                //Export the BCD and copy the EFI partition to the mirror
                w.WriteLine("bcdedit.exe /export " + letterSystem + ":\\EFI\\Microsoft\\Boot\\BCD2");
                w.WriteLine("timeout /T 1 >null");

                // /e copies all subfolders, empty ones included, and /r:0 turns off retries for
                // files that fail to copy.
                w.WriteLine("robocopy " + letterSystem + ":\\ " + letterMirror + ":\\ /e /r:0");
                w.WriteLine("rename " + letterMirror + ":\\EFI\\Microsoft\\Boot\\BCD2 BCD");
                w.WriteLine("del " + letterSystem + ":\\EFI\\Microsoft\\Boot\\BCD2");

                //close handle
                w.Close();

                return true;
            }
            catch
            {
                if (fileStream != null)
                {
                    fileStream.Close();
                }
                return false;
            }
        }
    }
}
