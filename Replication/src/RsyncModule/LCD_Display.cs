/*
 * Shows and clears replication error code 22 through a COM object implementing IRalneVia. Both
 * public methods go through Notification and differ only in the recovery flag.
 */
using System;

namespace RsyncModule
{
    ///<remarks>
    /// フロントパネルへのエラー表示と解除<br/>
    /// RalneViaDCOMServer の RalneVia クラス（IRalneVia）を COM で呼び出し、RalneVia に通知します
    ///</remarks>
    public class LCD_Display
    {
        /// <value>レプリケーションエラーのエラーコード（E22）</value>
        public const byte Replication_Error_Code = 22;

        ///<summary>
        /// レプリケーションエラーを表示します
        ///</summary>
        public static void LCD_Error_display()
        {
            Notification(Replication_Error_Code, 0, false);
        }

        ///<summary>
        /// レプリケーションエラーの表示を解除します
        ///</summary>
        public static void LCD_Error_clear()
        {
            Notification(Replication_Error_Code, 0, true);
        }

        ///<summary>
        /// エラー（ei=0）の発生・回復を RalneVia に通知します。RalneViaDCOMServer が停止中の場合は通知しません
        ///</summary>
        internal static void Notification(byte code, int target, bool errorRecovery)
        {
            try
            {
                // A new COM instance is created on every call. Any failure, including the server
                // not running, is swallowed, so callers never see an exception and the notice is
                // simply lost.
                IRalneVia ralneVia = ComRuntime.ComActivator.CreateInstance<IRalneVia>(new Guid("C1009727-1EAF-4E44-9ACB-6A17D5D144DB"));
                // The time stamp is local time formatted as yyyyMMddHHmmss.
                ralneVia.NotificationError(0, code, 0, target, errorRecovery, DateTime.Now.ToString("yyyyMMddHHmmss"));
            }
            catch (Exception)
            {
            }
        }
    }
}
