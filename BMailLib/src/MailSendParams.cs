/*
 * Reads a flat XML mail settings file, one child element of the root per setting, into a
 * MailSendParams. A missing element makes the indexer return null, and reading its InnerText then
 * throws. Numbers and booleans go through int.Parse and bool.Parse, so malformed text throws. The
 * SSL/TLS mode and auth method are stored as unchecked integer casts, and the POP settings reuse
 * the SMTP account and password.
 */
using System.Xml;

namespace BUG.NorvaTor.Buffalo.Nas.BMailLib
{
    /// <summary>メール送信パラメータ</summary>
    public class MailSendParams
    {
        /// <summary>SMTP認証方式 ( ビットごとに一つ、0 はなし )</summary>
        [System.Flags]
        public enum AuthMethod
        {
            /// <summary>
            /// Each value is a single bit so that methods can be combined; for example, Plain |
            /// CRAMMD5 is 5.
            /// </summary>
            Plain   = 1,
            Login   = 2,
            CRAMMD5 = 4,
        }

        /// <summary>SMTPサーバのドメイン名</summary>
        public string ServerAddress { get; set; }
        /// <summary>SMTP の TCPポート番号</summary>
        public int ServerPort { get; set; }
        /// <summary>ＳＳＬ／ＴＬＳ の通信モード</summary>
        public Types.SslTlsMode SslTlsMode { get; set; }
        /// <summary>非信頼ルートを許可</summary>
        public bool AcceptUntrustedRoot { get; set; }
        /// <summary>ＳＭＴＰ／ＰＯＰ の認証方法</summary>
        public Types.AuthMethod AuthenticationMethod { get; set; }
        /// <summary>認証アカウント</summary>
        public string Account { get; set; }
        /// <summary>認証パスワード</summary>
        public string Password { get; set; }
        /// <summary>送信元アドレス</summary>
        public string From { get; set; }
        /// <summary>宛先Ｅメールアドレス</summary>
        public string To { get; set; }
        /// <summary>POP before SMTP の POP 情報 ( アカウントとパスワードは SMTP と共通 )</summary>
        public PopInfo PopInfo { get; set; }

        /// <summary>メール設定ファイル ( &lt;mail&gt;&lt;server&gt;...&lt;/mail&gt; ) を読む</summary>
        public static MailSendParams Load(string inPath)
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(inPath);
            XmlElement mail = doc.DocumentElement;
            MailSendParams p = new MailSendParams();
            p.ServerAddress         = mail["server"].InnerText;
            p.ServerPort            = int.Parse(mail["port"].InnerText);
            // The cast is not range-checked, so an integer with no named member is stored
            // unchanged.
            p.SslTlsMode            = (Types.SslTlsMode)int.Parse(mail["sslTlsMode"].InnerText);
            p.AcceptUntrustedRoot   = bool.Parse(mail["acceptUntrustedRoot"].InnerText);
            p.AuthenticationMethod  = (Types.AuthMethod)int.Parse(mail["authMethod"].InnerText);
            p.Account               = mail["account"].InnerText;
            p.Password              = mail["password"].InnerText;
            p.From                  = mail["from"].InnerText;
            p.To                    = mail["to"].InnerText;
            p.PopInfo               = new PopInfo(mail["popServer"].InnerText, int.Parse(mail["popPort"].InnerText), p.Account, p.Password);
            return p;
        }
    }
}
