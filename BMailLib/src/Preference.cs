/*
 * Process-wide settings singleton. The read timeout defaults to 30000 ms and is read by
 * MailSendConnection on each Connect and AuthSslTls, so a change affects only later connections
 * and handshakes.
 */
namespace BUG.NorvaTor.Buffalo.Nas.BMailLib
{
    /// <summary>ライブラリの設定値</summary>
    public class Preference
    {
        private static readonly Preference m_Instance = new Preference();
        private int m_SmtpServerReadTimeoutMilliSec = 30000;

        public static Preference Instance { get { return m_Instance; } }

        /// <summary>SMTPサーバからの受信タイムアウト ( ミリ秒 )</summary>
        public int SmtpServerReadTimeoutMilliSec
        {
            get { return m_SmtpServerReadTimeoutMilliSec; }
            set { m_SmtpServerReadTimeoutMilliSec = value; }
        }
    }
}
