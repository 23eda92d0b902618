/*
 * Manages one named value under the local machine's Windows Run key, which Windows starts at user
 * logon. RegisterBootRun writes the command path wrapped in double quotes, and
 * GetBootRunCommandPath reads it back and strips those quotes. ExistsBootRun only checks that the
 * value is there, and DeleteBootRun removes it. Each call opens the key and disposes it again, so
 * no state is kept between calls.
 */
using Microsoft.Win32;

using BUG.Products.Lib.Util;

namespace BUG.NorvaTor.Buffalo.Nas.BMailLib
{
    /// <summary>起動時実行レジストリ管理クラス</summary>
    public class BootRunRegistMgr
    {
        public const string BootRunName = "TeraStation_Boot";

        // 起動時実行レジストリパス
        private const string BootRunRegsryKey = @"Software\Microsoft\Windows\CurrentVersion\Run";

        /// <summary>レジストリに追加する</summary>
        /// <param name="inCommandPath">コマンドパス</param>
        public static void RegisterBootRun(string inCommandPath)
        {
            using (RegistryKey regkey = Registry.LocalMachine.OpenSubKey(BootRunRegsryKey, true))
            {
                // The quotes keep a path with spaces, such as C:\Program Files\x\a.exe, from being
                // split at the first space when it runs; GetBootRunCommandPath strips them again.
                regkey.SetValue(BootRunName, "\"" + inCommandPath + "\"");
            }
        }


        /// <summary>レジストリから削除する</summary>
        public static void DeleteBootRun()
        {
            using (RegistryKey regkey = Registry.LocalMachine.OpenSubKey(BootRunRegsryKey, true))
            {
                // With false, a missing value does nothing instead of throwing, so this can run
                // whether or not ExistsBootRun is true.
                regkey.DeleteValue(BootRunName, false);
            }
        }


        /// <summary>レジストリから、ログ文の通知コマンド登録済みか調べる</summary>
        /// <returns>存在する</returns>
        public static bool ExistsBootRun()
        {
            bool ret = false;
            using (RegistryKey regkey = Registry.LocalMachine.OpenSubKey(BootRunRegsryKey, /*writable*/false))
            {
                if (null != regkey.GetValue(BootRunName))
                    ret = true;
            }
            return ret;
        }


        /// <summary>レジストリから、ログ文通知コマンドのパスを取得する</summary>
        /// <return>コマンドパス 取得できなければ空文字。</return>
        public static string GetBootRunCommandPath()
        {
            string ret = string.Empty;
            using (RegistryKey regkey = Registry.LocalMachine.OpenSubKey(BootRunRegsryKey, /*writable*/false))
            {
                // A value stored with a non-string registry type becomes null through as, and the
                // method then returns the empty string, the same as for a missing value.
                string path = regkey.GetValue(BootRunName) as string;
                if (!string.IsNullOrEmpty(path))
                    ret = PathUtils.TrimEnclosingDoubleQuotes(path);    // 両端のダブルクォートはずす
            }
            return ret;
        }
    }
}
