/*
 * Holds the rsync executable path, the retry count and the retry wait as static settings with
 * built-in defaults. RsyncSetting_Initialize overwrites them from the [Rsync] section of rsync.ini
 * under Folder.
 */
using System.IO;
using System.Text;

namespace RsyncModule
{
    ///<remarks>
    /// rsync の設定：Backup_Replication\rsync.ini の [Rsync] セクション（Path、MaxRetry、RetryInterval）
    ///</remarks>
    public class RsyncSetting
    {
        /// <value>rsync の実行ファイル</value>
        public static string Rsync_Path = "C:\\cygwin\\bin\\rsync.exe";
        /// <value>失敗時の再実行回数</value>
        public static int MaxRetry = 3;
        /// <value>再実行までの待機（秒）</value>
        public static int RetryInterval = 30;

        ///<summary>
        /// 設定ファイルを読み込みます。ファイルがない場合はイベントログに出力し、上の値のままとします
        ///</summary>
        ///<param name="EventStr">イベントログメッセージ格納用構造体</param>
        public static void RsyncSetting_Initialize(ErrorString EventStr)
        {
            // A missing file is logged as event 1006 but reading still goes on, so every value
            // keeps its current value.
            string ini = DataList.Folder + "rsync.ini";
            if (!File.Exists(ini))
                EventUtil.Error(EventStr.Error_Source_Names, EventStr.EventID_1000[6] + "\r\n" + ini, 1006);

            // Each key passes the current value as its default, so a key absent from the file
            // keeps it. MaxRetry and RetryInterval must be integers, or int.Parse throws to the
            // caller.
            Rsync_Path = Read(ini, "Path", Rsync_Path);
            MaxRetry = int.Parse(Read(ini, "MaxRetry", MaxRetry.ToString()));
            RetryInterval = int.Parse(Read(ini, "RetryInterval", RetryInterval.ToString()));
        }

        private static string Read(string ini, string key, string def)
        {
            // Values that do not fit the 1024-character buffer come back truncated.
            StringBuilder value = new StringBuilder(1024);
            IniFileReader.GetPrivateProfileString("Rsync", key, def, value, (uint)value.Capacity, ini);
            return value.ToString();
        }
    }
}
