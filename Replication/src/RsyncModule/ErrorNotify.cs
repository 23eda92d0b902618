namespace RsyncModule
{
    ///<remarks>
    /// バックアップタスクのエラーをフロントパネルに通知します（LCD_Display と同じ経路）
    ///</remarks>
    public class ErrorNotify
    {
        /// <value>バックアップエラーのエラーコード（E21）</value>
        public const byte Backup_Error_Code = 21;

        ///<summary>
        /// バックアップタスクのエラーの発生・回復を通知します
        ///</summary>
        ///<param name="recovery">回復のとき true</param>
        ///<param name="index">タスクの一覧上の番号</param>
        public static void BackupError(bool recovery, int index)
        {
            LCD_Display.Notification(Backup_Error_Code, index, recovery);
        }
    }
}
