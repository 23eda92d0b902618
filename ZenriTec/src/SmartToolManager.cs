/*
 * Runs smartctl.exe for each drive slot, parses its attribute table and judges drive health.
 * DoScan builds two maps first: SCSI bus to serial number (from the WMI helper) and serial number
 * to smartctl index (from probing each index with "-i"). getDriveData then follows bus → serial →
 * index and reads that index's attributes. DoScan must run before DoRescan, because DoRescan
 * reuses maxHdd, driveData and the bus map that DoScan leaves behind. Every external call goes
 * through getExecResultEx, which only reports success when smartctl exits within TIMEOUT_EXEC.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml.Serialization;
using LorreRio;
using System.Diagnostics;
using System.Threading.Tasks;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Management;
using LanguageXML;
using ValbetiaWinInfoLibrary;
using ValbetiaAppLogLibrary;

namespace ZenriTec
{
    #region class

    /// <summary>
    /// Attribute table and health verdict for one drive; isGood stays true when the drive could not
    /// be mapped or read.
    /// </summary>
    public class SmartToolDriveData
    {
        /// <summary>
        /// Parsed attribute rows; left empty when the drive is skipped or smartctl gives no table.
        /// </summary>
        public List<SmartToolItem> items;
        /// <summary>
        /// smartctl index the attributes were read from; stays 0 when the drive could not be
        /// mapped.
        /// </summary>
        public uint hddNo;
        public bool isGood;
        /// <summary>
        /// Filled only when checkSmartStatus finds a failing Pre-fail attribute.
        /// </summary>
        public string eventLogMessage;
        /// <summary>
        /// SCSI bus the slot stands for; used as the drive number in log and event messages.
        /// </summary>
        public int scsiBus;
        /// <summary>
        /// 4096 or 512 as found by GetSectorSize, 0 when unknown.
        /// </summary>
        public uint sectorSize;

        public SmartToolDriveData()
        {
            items = new List<SmartToolItem>();
            hddNo = 0;
            isGood = true;
            eventLogMessage = "";
            scsiBus = 0;
            sectorSize = 0;
        }
    };

    /// <summary>
    /// One row of the smartctl attribute table; fields map to columns in order and stay at defaults
    /// when a row has fewer columns.
    /// </summary>
    public class SmartToolItem
    {
        public int id;
        public string name;
        public string flag;
        public int value;
        public int worst;
        public int thresh;
        public string type;
        public string updated;
        public string whenfailed;
        public string rawvalue;

        public SmartToolItem()
        {
            id = 0;
            name = "";
            flag = "";
            value = 0;
            worst = 0;
            thresh = 0;
            type = "";
            updated = "";
            whenfailed = "";
            rawvalue = "";
        }
    };

    #endregion

    /// <summary>
    /// Holds the maps and per-drive results from the last scan; the instance is not reset between
    /// DoScan calls, only its collections are rebuilt.
    /// </summary>
    public class SmartToolManager
    {
        #region define

        // smartmontools用
        private const string TYPE_PREFAIL = "Pre-fail";
        private const string TYPE_OLDAGE = "Old_age";
        private const string UPDATED_ALWAYS = "Always";
        private const string UPDATED_Offline = "Offline";

        /// <summary>
        /// Both paths are built once from the ProgramFiles(x86) environment variable; execFile is
        /// the binary actually started.
        /// </summary>
        private static readonly string execPath = Environment.GetEnvironmentVariable("ProgramFiles(x86)") + @"\ExampleVendor\WSUtil\micon\bin\";
        private static readonly string execFile = Environment.GetEnvironmentVariable("ProgramFiles(x86)") + @"\ExampleVendor\WSUtil\micon\bin\smartctl.exe";

        /// <summary>
        /// Milliseconds to wait for smartctl to write its output and exit.
        /// </summary>
        private const int TIMEOUT_EXEC = 1000;
        private const int TIMEOUT_EXEC_CHECK_CYCLE = 50;

        #endregion

        #region memberVariables

        /// <summary>
        /// Indexed by SCSI bus number from 0 to maxHdd-1, not by smartctl index.
        /// </summary>
        public List<SmartToolDriveData> driveData;
        private uint maxHdd;
        /// <summary>
        /// Rebuilt only by DoScan, so DoRescan still uses the bus map from the last full scan.
        /// </summary>
        private Dictionary<int, string> scsiBusToSerialNumber;
        /// <summary>
        /// Rebuilt by both DoScan and DoRescan.
        /// </summary>
        private Dictionary<string, int> serialNumberToSmartIndex; 

        #endregion

        #region methods

        /**
		 * HDDの状態をスキャン
		 **/
        public void DoScan(uint _maxHdd)
        {
            // SCSIバスとシリアル番号の紐付けを取得
            GetScsiBusToSerialNumber(_maxHdd);

            // シリアル番号とS.M.A.R.Tのインデックスの紐付けを取得
            GetSerialNumberToSmartIndex(_maxHdd);

            // A new list replaces the old one, so a list obtained before this call is not updated.
            driveData = new List<SmartToolDriveData>();
            maxHdd = _maxHdd;
            for (int i = 0; i < maxHdd; i++)
            {
                SmartToolDriveData info = this.getDriveData((uint)i);
                driveData.Add(info);
            }
        }

        /**
		 * SCSIバスとシリアル番号の紐付けを取得
		 **/
        private void GetScsiBusToSerialNumber(uint _maxHdd)
        {
            scsiBusToSerialNumber = new Dictionary<int, string>();

            List<WinSmartInfo> list = ValbetiaWinInfo.GetSmartInfo();
            foreach (var item in list)
            {
                // Dictionary.Add throws if two entries report the same SCSI bus.
                scsiBusToSerialNumber.Add(item.SCSIBus, item.SerialNumber);

                string msg = string.Format("SCSIBus = {0}, WMIIndex = {1}, SerialNumber = {2}", 
                    item.SCSIBus, item.Index, item.SerialNumber);
                Logger.Debug(msg);
            }
        }

        /**
		 * シリアル番号とS.M.A.R.Tのインデックスの紐付けを取得
		 **/
        private void GetSerialNumberToSmartIndex(uint _maxHdd)
        {
            serialNumberToSmartIndex = new Dictionary<string, int>();

            // Each probe starts a smartctl process that may take up to TIMEOUT_EXEC, so a scan can
            // cost about _maxHdd seconds here alone.
            for (uint i = 0; i < _maxHdd; i++)
            {
                string serialNumber = this.GetSerialNumber(i);
                if (!string.IsNullOrEmpty(serialNumber))
                {
                    // Duplicate serial numbers make Add throw; drives with no serial are left out
                    // and later skipped.
                    serialNumberToSmartIndex.Add(serialNumber, (int)i);
                    string msg = string.Format("SMARTIndex = {0}, SerialNumber = {1}", i, serialNumber);
                    Logger.Debug(msg);
                }
            }
        }

        /**
		 * シリアル番号を取得
		 **/
        private string GetSerialNumber(uint _smartIndex)
        {
            string serialNumber = "";

            // smartctl device names use letters, so index 0 is /dev/hda, 1 is /dev/hdb, and so on.
            string arg = "-i /dev/hd";
            int code = 'a' + (int)_smartIndex;
            arg += (char)code;

            int exitcode;
            string result;
            // success only means smartctl exited in time; the exit code is not examined, so its
            // output is parsed either way.
            bool success = getExecResultEx(arg, out exitcode, out result);
            if (!success)
            {
                return serialNumber;
            }

            result = result.Trim();
            if (string.IsNullOrEmpty(result))
            {
                return serialNumber;
            }

            string[] lines = result.Split(new char[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);
            foreach (string line in lines)
            {
                string data = line.Trim();
                // For example, "Serial Number:    ABC123" yields "ABC123"; if no such line exists
                // the empty string is returned and the index is left unmapped.
                if (data.StartsWith("Serial Number:") == true)
                {
                    serialNumber = data.Substring("Serial Number:".Length);
                    serialNumber = serialNumber.Trim();
                    break;
                }
            }

            return serialNumber;
        }

        // セクタ長さ取得
        private uint GetSectorSize(uint _hddNo)
        {
            uint sectorSize = 0;

            // Sector size is queried by the smartctl index via /dev/pdN, not by the SCSI bus.
            string arg = string.Format("-a /dev/pd{0:D}", _hddNo);

            int exitcode;
            string result;
            bool success = getExecResultEx(arg, out exitcode, out result);
            if (!success)
            {
                return sectorSize;
            }

            result = result.Trim();
            if (string.IsNullOrEmpty(result))
            {
                return sectorSize;
            }

            string[] lines = result.Split(new char[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);
            foreach (string line in lines)
            {
                string data = line.Trim();
                // Only the first "Sector Size" line is examined; 4096 is tested before 512 because
                // a line may mention both, and 0 means unknown.
                if(data.IndexOf("Sector Size") >= 0)
                {
                    // For example, "Sector Sizes: 512 bytes logical, 4096 bytes physical" yields
                    // 4096.
                    if(data.IndexOf("4096") >= 0)
                    {
                        sectorSize = 4096;
                        break;
                    }
                    else if(data.IndexOf("512") >= 0)
                    {
                        sectorSize = 512;
                        break;
                    }
                    // A Sector Size line containing neither number ends the search with 0.
                    break;
                }
            }

            return sectorSize;
        }
        /**
		 * HDDの状態をスキャン
		 **/
        public void DoRescan(uint _hddNo)
        {
            // Requires DoScan to have run so maxHdd and driveData are set.
            if (_hddNo >= maxHdd)
            {
                // The condition also rejects _hddNo equal to maxHdd, which is past the last slot.
                Logger.Notice("To skip the processing DoRescan (hddNo > maxHdd)");
                return;
            }

            // シリアル番号とS.M.A.R.Tのインデックスの紐付けを再取得
            GetSerialNumberToSmartIndex(maxHdd);

            // A drive that moved to another SCSI bus since the last DoScan is not found here until
            // a full DoScan runs.
            SmartToolDriveData info = this.getDriveData(_hddNo);
            // The slot stays keyed by the SCSI bus even though info.hddNo holds the smartctl
            // index.
            driveData[(int)_hddNo] = info;
        }

        /**
		 * HDDのS.M.A.R.T情報を取得
		 **/
        private SmartToolDriveData getDriveData(uint _hddNo)
        {
            // Every early return hands back these defaults, so an unmapped or unreadable drive
            // counts as good with no items.
            SmartToolDriveData info = new SmartToolDriveData();

            // SCSIバスとシリアル番号の紐付けが無い場合は処理しない
            int no = (int)_hddNo;
            if (!scsiBusToSerialNumber.ContainsKey(no))
            {
                Logger.Notice("To skip the processing getDriveData (nothing SerialNumber) at HDD:" + no);
                return info;
            }

            // シリアル番号とS.M.A.R.Tのインデックスの紐付けが無い場合は処理しない
            string serialNumber = scsiBusToSerialNumber[no];
            if (!serialNumberToSmartIndex.ContainsKey(serialNumber))
            {
                Logger.Notice("To skip the processing getDriveData (nothing SMARTIndex) at HDD:" + no);
                return info;
            }

            // For example, bus 1 with serial ABC123 probed at index 0 logs "SCSIBus = 1 ->
            // SMARTIndex = 0" and reads /dev/hda.
            int index = serialNumberToSmartIndex[serialNumber];
            string msg = string.Format("SCSIBus = {0} -> SMARTIndex = {1}", no, index);
            Logger.Debug(msg);

            // From here _hddNo is the smartctl index, while messages use the SCSI bus kept in
            // info.scsiBus.
            _hddNo = (uint)index;

            info.scsiBus = no;
            info.hddNo = _hddNo;

            string arg = "-A /dev/hd";
            int code = 'a' + (int)_hddNo;
            arg += (char)code;

            // The smartctl index is also passed so getResultList can choose its matching log file
            // name.
            List<string> result = getResultList(arg, _hddNo);
            if (result.Count == 0)
            {
                Logger.Notice("To skip the processing getDriveData (count == 0) at HDD:" + info.scsiBus);
                return info;
            }

            foreach (string s in result)
            {
                SmartToolItem item = new SmartToolItem();
                // A row such as "5 Reallocated_Sector_Ct 0x0033 100 100 036 Pre-fail Always - 0"
                // gives id 5, value 100, worst 100, thresh 36, type Pre-fail, updated Always,
                // whenfailed "-" and rawvalue "0".
                string[] tmp = s.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                int tmpCnt = tmp.Length;
                if (tmpCnt > 0)
                {
                    // Numeric columns use int.Parse, so a row with non-numeric text in those
                    // positions throws.
                    item.id = int.Parse(tmp[0]);
                }

                if (tmpCnt > 1)
                {
                    item.name = tmp[1];
                }

                if (tmpCnt > 2)
                {
                    item.flag = tmp[2];
                }

                if (tmpCnt > 3)
                {
                    item.value = int.Parse(tmp[3]);
                }

                if (tmpCnt > 4)
                {
                    item.worst = int.Parse(tmp[4]);
                }

                if (tmpCnt > 5)
                {
                    item.thresh = int.Parse(tmp[5]);
                }

                if (tmpCnt > 6)
                {
                    item.type = tmp[6];
                }

                if (tmpCnt > 7)
                {
                    item.updated = tmp[7];
                }

                if (tmpCnt > 8)
                {
                    item.whenfailed = tmp[8];
                }

                if (tmpCnt > 9)
                {
                    // A raw value containing spaces keeps only its first token; tokens past the
                    // tenth are dropped.
                    item.rawvalue = tmp[9];
                }

                info.items.Add(item);
            }


            //smartctlでセクタ長取得
            info.sectorSize = this.GetSectorSize(_hddNo);
            

            // S.M.A.R.Tの状態を判断する
            this.checkSmartStatus(ref info);

            return info;
        }

        /**
		 * S.M.A.R.Tの状態を判断する
		 **/
        private void checkSmartStatus(ref SmartToolDriveData _info)
        {
            // Only Pre-fail attributes decide health: a value at or below its threshold marks the
            // drive bad, e.g. value 36 with thresh 36 fails.
            _info.isGood = true;
            _info.eventLogMessage = "";

            // A drive with no parsed attributes stays good with an empty message.
            if (_info.items.Count == 0)
            {
                Logger.Notice("To skip the processing checkSmartStatus (count == 0)");
                return;
            }

            foreach(SmartToolItem item in _info.items)
            {
                if (item.type == TYPE_PREFAIL)
                {
                    if (item.value > item.thresh)
                    {
                        continue;
                    }

                    // Message生成
                    _info.eventLogMessage = this.getEventLogMessage(_info.items, (uint)_info.scsiBus);
                    // The message lists every attribute, not just the failing one, and is labelled
                    // with the SCSI bus; later failing attributes are not checked.
                    _info.isGood = false;
                    break;

                }
            }
        }

        #region private tool

        // Message生成
        private string getEventLogMessage(List<SmartToolItem> _items, uint _hddNo)
        {
            // Builds a header line plus one comma-separated line per attribute; the flag and worst
            // columns are left out.
            string msg = "";
            string tmp = "Vender Specific SMART Attributes (HDD:" + _hddNo + ")";
            msg += tmp + "\n";

            foreach (SmartToolItem item in _items)
            {
                tmp = item.id + ", " + item.name + ", " + item.value + ", " + item.thresh;
                tmp += ", " + item.type + ", " + item.updated + ", " + item.whenfailed + ", " + item.rawvalue;
                msg += tmp + "\n";
            }

            return msg;
        }

        private List<string> getResultList(string _arg, uint _hddNo)
        {
            List<string> datas = new List<string>();
            
            bool success = false;
            int exitcode = 0;
            string result = "";

            // success is kept from the process run, so the file below only replaces output when
            // smartctl itself exited in time.
            success = getExecResultEx(_arg, out exitcode, out result);

            try
            {
                // Dummy file check
                int val = (int)_hddNo + 1;
                // The file number is the smartctl index plus one, e.g. index 0 looks for
                // smart_log1.txt.
                string fname = Environment.GetEnvironmentVariable("ProgramFiles(x86)") + @"\ExampleVendor\WSUtil\micon\bin\smart_log" + val + ".txt";
                if (File.Exists(fname))
                {
                    // The file is read as Shift_JIS, and its whole text replaces the smartctl
                    // output.
                    StreamReader sr = new StreamReader(fname, Encoding.GetEncoding("Shift_JIS"));
                    result = sr.ReadToEnd();
                    sr.Close();
                    Logger.Notice("Read the dummy S.M.A.R.T. file (" + fname + ")");
                }
            }
            catch (Exception ex)
            {
                // A read failure is logged and parsing continues with whatever result held at that
                // point.
                Logger.ExceptionError(ex);
            }

            result = result.Trim();
            // Either a failed run or empty output gives an empty list, which getDriveData treats
            // as no attributes.
            if ((!success) || (result == ""))
            {
                Logger.Notice("To skip the processing getResultList (result == null or exec fail)");
                return datas;
            }

            // Every line up to and including the "ID#" header is dropped; output without a header
            // gives an empty list.
            bool inHeader = true;
            string[] lines = result.Split(new char[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);
            foreach (string s in lines)
            {
                string data = s;

                data = data.Trim();
                bool isHeaderLine = data.StartsWith("ID#");
                if (inHeader)
                {
                    // The header line itself is blanked too, because inHeader is only cleared
                    // after this check.
                    data = "";
                }

                if (data != "")
                {
                    datas.Add(data);
                }

                if (isHeaderLine)
                {
                    inHeader = false;
                }
            }

            return datas;
        }

        /// <summary>
        /// Returns true only when smartctl exits within TIMEOUT_EXEC; on timeout or any exception
        /// _result is empty.
        /// </summary>
        private bool getExecResultEx(string _arg, out int _exitcode, out string _result)
        {
            _exitcode = 0;
            _result = "";

            bool success = false;
            try
            {
                Process p = new Process();
                p.StartInfo.FileName = execFile;
                p.StartInfo.CreateNoWindow = true;
                p.StartInfo.UseShellExecute = false;
                p.StartInfo.RedirectStandardOutput = true;
                p.StartInfo.Arguments = _arg;
                p.Start();
                // Output is read while waiting, so the child cannot block on a full pipe;
                // success requires it to exit within TIMEOUT_EXEC, else it is killed.
                Task<string> output = p.StandardOutput.ReadToEndAsync();

                // 1秒待って、standard_outputを受け取れない場合は終了処理を行う
                p.WaitForExit(TIMEOUT_EXEC);
                if (p.HasExited == true)
                {
                    // Result waits for the read task, which finishes once the exited process has
                    // closed its output.
                    _result = output.Result;
                    _exitcode = p.ExitCode;
                    success = true;
                }
                else
                {
                    // A killed run leaves _result empty and success false.
                    p.Kill();
                }
                // Carriage returns become newlines so callers can split on '\n'; empty entries
                // from "\r\n" are removed by their splits.
                _result = _result.Replace("\r", "\n");
                _result = _result.Trim();
                p.Close();
                p.Dispose();
            }
            catch(Exception ex)
            {
                // Failures such as the executable not starting land here and return false with
                // empty output.
                Logger.ExceptionError(ex);
            }

            return success;
        }

        #endregion

        #endregion

    }
}
