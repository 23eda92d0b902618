namespace BUG.NorvaTor.Buffalo.Nas.BMailLib
{
    /// <summary>メール送信パラメータ</summary>
    public class MailSendParams
    {
        /// <summary>SMTP認証方式 ( ビットごとに一つ、0 はなし )</summary>
        [System.Flags]
        public enum AuthMethod
        {
            Plain   = 1,
            Login   = 2,
            CRAMMD5 = 4,
        }
    }
}
