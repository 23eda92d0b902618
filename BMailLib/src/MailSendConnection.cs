/*
 * Wraps one TCP connection to an SMTP server. The constructor only stores the host, port and
 * encoding. Connect opens the socket and takes its network stream with the read timeout from
 * Preference. Send and Receive then write commands and read whole replies over m_Stream.
 * AuthSslTls may be called after Connect: it wraps the current stream in an SslStream and swaps it
 * into m_Stream, so later Send and Receive calls are encrypted with no change to callers. Receive
 * keeps the last reply text and its three-digit code, and Close, Dispose and the finalizer release
 * both the stream and the client.
 */
using System;
using System.Text;
using System.Net.Sockets;
using System.IO;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Security.Authentication;
using System.Text.RegularExpressions;
using ValbetiaAppLogLibrary;


namespace BUG.NorvaTor.Buffalo.Nas.BMailLib
{
    /// <summary>メール送信時に「ＳＭＴＰサーバとの送受信」を行う。</summary>
    public class MailSendConnection : IDisposable
    {
        /// <summary>
        /// Created only in the constructor and set to null by Close, so calling Connect after Close
        /// fails its assertion.
        /// </summary>
        private TcpClient m_TcpClient   = null;
        /// <summary>
        /// Holds the plain network stream until AuthSslTls succeeds and the SslStream after that;
        /// IsSslTls and IsConnected are both derived from this field.
        /// </summary>
        private Stream    m_Stream      = null;   // ユーザが操作する TcpClient. GetStream()で取得出来る
        /// <summary>
        /// Written only by Receive, and 0 when the last reply did not begin with three digits.
        /// </summary>
        private int       m_ReplyCode = 0;        // SMTP返信コード
        private string    m_ServerAddress = string.Empty; // SMTPサーバのドメイン名
        private int       m_ServerPort    = 25;    // SMTP の TCPポート番号
        private Encoding  m_Encoding      = Encoding.ASCII;   // 文字コードセット
        private string    m_ReceivedMessage = string.Empty; // 受信文字列
        
        
        public MailSendConnection(string inServerAddress, int inServerPort, Encoding inEncoding)
        {
            m_ServerAddress = inServerAddress;
            m_ServerPort    = inServerPort;
            m_Encoding      = inEncoding;
            m_TcpClient     = new TcpClient();
        }

        /// <summary>SMTPサーバのドメイン名</summary>
        public string ServerAddress
        {
            get { return m_ServerAddress; }
            set { m_ServerAddress = value; }
        }


        /// <summary>SMTP の TCPポート番号</summary>
        public int ServerPort
        {
            get { return m_ServerPort; }
            set { m_ServerPort = value; }
        }


        /// <summary>文字列コードタイプを設定</summary>
        public Encoding Encoding
        {
            get { return m_Encoding; }
            set { m_Encoding = value; }
        }


        /// <summary>受信文字列</summary>
        public string ReceivedMessage
        {
            get { return m_ReceivedMessage; }
        }


        /// <summary>SMTP返信コード</summary>
        public int ReplyCode
        {
            get { return m_ReplyCode; }
        }
        
        /// <summary>ＳＳＬ／ＴＬＳ接続されたかどうかを取得する</summary>
        public bool IsSslTls
        {
            get
            {
                // True only after AuthSslTls has succeeded, because that is the only place an
                // SslStream is stored in m_Stream.
                if (m_Stream   is SslStream)
                    return true;
                return false;
            }
        }
        /// <summary>ＴＣＰ接続する</summary>
        /// <remarks>ＭＳＤＮ:関連項目「System.Net.Sockets.TcpClient（クラス）」参照</remarks>
        public void Connect()
        {
            // Connect must run before Send, Receive or AuthSslTls, which all assert that m_Stream
            // is set.
            System.Diagnostics.Trace.Assert(m_TcpClient != null);
            m_TcpClient.Connect(m_ServerAddress, m_ServerPort);

            // 接続したサーバに対して送受信する為のストリームを取得
            m_Stream    = m_TcpClient.GetStream();

            // タイムアウトを設定
            m_Stream.ReadTimeout    = Preference.Instance.SmtpServerReadTimeoutMilliSec;
        }


        /// <summary>サーバをクローズする</summary>
        public void Close()
        {
            // The stream is closed before the client and both fields are nulled, so a second call
            // (Dispose followed by the finalizer) does nothing.
            if (m_Stream != null)
                m_Stream.Close();
            m_Stream = null;

            if (m_TcpClient != null)
                m_TcpClient.Close();
            m_TcpClient = null;
        }

        /// <summary>接続されているかを取得する</summary>
        public bool IsConnected
        {
            get
            {
                // Reports only that Connect has run and Close has not; it does not check whether
                // the server is still there.
                if (m_Stream == null || m_TcpClient == null)
                    return false;
                return true;
            }
        }


        /// <summary>sendする</summary>
        public void Send(string inString)
        {
            // The command is logged unmasked.
            Send(inString, false);
        }
        /// <summary>送信する</summary>
        public void Send(string inString, bool inHideLogOutput)
        {
            System.Diagnostics.Trace.Assert(m_Encoding != null);
            System.Diagnostics.Trace.Assert(m_Stream != null);

            // No line ending is added here, so the caller must include the CRLF that ends each
            // SMTP command.
            byte[]  data = m_Encoding.GetBytes(inString);   // SMTPコマンドを文字列からバイトデータに変換
            m_Stream.Write(data,0, data.Length);            // サーバに送信する

            // When inHideLogOutput is true, every character except CR and LF becomes an asterisk,
            // so "abc\r\n" is logged as "<- ***\r\n" and only the length and line breaks remain.
            Logger.Notice("<- " + (inHideLogOutput ? Regex.Replace(inString, @"[^\r\n]", "*") : inString));
        }


        /// <summary>send後に返信を受け取る</summary>
        public string Receive()
        {
            // Reads until the collected text ends in CRLF and its last line is not a continuation
            // line of the form "250-...". A multi-line reply such as "250-a\r\n250 b\r\n" is
            // therefore returned as one string. Each chunk is appended to memSt and the whole
            // buffer is decoded again, so a multibyte character split across two reads decodes
            // correctly once both halves have arrived.
            System.Diagnostics.Trace.Assert(m_Encoding != null);
            System.Diagnostics.Trace.Assert(m_Stream != null);

            // 送られてきたデータを区切って受け取るためのバッファ作成
            // 今回は1024バイトで区切るバッファサイズを設定
            byte[]  bufReply = new byte[1024];

            // バイトとして受け取ったSMTPの返信文字列を格納する変数
            string receivedMessage = string.Empty;


            // 返信全てを受け取れるまで繰り返す


            // バッファ処理したパケットを合体するMemoryStream
            MemoryStream memSt = new MemoryStream();

            // ネットワーク経由して返信を受け取る
            do 
            {
                // 受信バイト数
                int bytes = 0;

                // サーバからの返信を指定したバイト配列 buff に読み込む
                bytes = m_Stream.Read(bufReply, 0, bufReply.Length);
                // When the server closes the connection the loop ends at once, and whatever text
                // was collected so far is returned, possibly empty.
                if (bytes == 0)
                    break;      // 接続が閉じられた

                // バッファデータを
                memSt.Write(bufReply, 0, bytes);

                // バイナリで受け取った返信データを文字列に変換
                receivedMessage = m_Encoding.GetString(memSt.ToArray());
            }
            // The regex matches when the final line looks like "ddd-text\r\n". For "250-a\r\n" it
            // matches and reading goes on; for "250-a\r\n250 b\r\n" it fails and the loop stops.
            while (
                   !receivedMessage.EndsWith("\r\n") ||             // SMTP の返信は CRLF で終わると規定されている
                  Regex.IsMatch(receivedMessage, @"(^|\n)\d{3}-[^\r\n]*\r\n$")              // 550-" の様な形は複数回受け取る必要がある
                  );
            memSt.Close();

            Logger.Notice("-> " + receivedMessage);

            // サーバから返信された文字列から大域変数にステータスコードを代入する
            Match matchReply = Regex.Match(receivedMessage, @"^(?<reply>\d{3}).+");
            // Reset first, so a reply without a leading code gives 0 rather than the previous
            // code. Without Multiline, ^ anchors to the start of the string, so only the first
            // line's code is taken: "220 ready\r\n" gives 220.
            m_ReplyCode = 0;
            if (matchReply.Length > 0)
                m_ReplyCode = int.Parse(matchReply.Groups["reply"].ToString());

            m_ReceivedMessage = receivedMessage;
            return m_ReceivedMessage;
        }


        /// <summary>SSL/TLSで接続するよう処理を変更する</summary>
        /// <param name="inAcceptUntrustedRoot">非信頼ルートを許可</param>
        public void AuthSslTls(SslProtocols inSslTlsProtocol, bool inAcceptUntrustedRoot)
        {
            // Requires the open stream from Connect. The SslStream leaves the inner stream open
            // when it is closed, which is why the catch block also calls Close to release the
            // socket.
            System.Diagnostics.Trace.Assert(m_Stream != null);

            SslStream   sslStream   = null;
            try
            {
                //  関連項目「メール送信でＳＳＬ／ＴＬＳ暗号化」参照
                //
                SslTlsCertificateValidation
                            validationObj = new SslTlsCertificateValidation(inAcceptUntrustedRoot);


                // SSLで暗号化するストリームに変換し、MSDNクラスライブラリの「SslStreamクラス」を使用
                // 関連項目「Microsoft .NET Frameworkで暗号化ストリームを作成する」参照
                sslStream = new SslStream(m_Stream, true //  leave the inner stream open
                                                    , new RemoteCertificateValidationCallback(validationObj.OnCertificateValidation)
                                                    , null
                                                    );
                // Set again because the timeout belongs to the new stream object, which will
                // replace m_Stream.
                sslStream.ReadTimeout    = Preference.Instance.SmtpServerReadTimeoutMilliSec;

                // Microsoftクラスライブラリの「SslStream.AuthenticateAsClient メソッド」で関連項目「SSL を使用して、クライアントをサーバーに対して認証する」参照
                // clientCertificates は「認証要求証明書」の場合に使用。
                // checkCertificateRevocation は「認証機関（CA）が署名した証明書が失効していないか」をチェックする為のもの。trueにすると全CAを調べる。通常はfalse
                sslStream.AuthenticateAsClient(ServerAddress,
                                               null,
                                               inSslTlsProtocol,
                                               false);
                
                // A handshake that returned without an exception is still refused unless it is
                // authenticated, encrypted and signed. Each failure logs in English and throws a
                // localized ApplicationException, which the catch below also handles.
                if (!sslStream.IsAuthenticated)
                {
                    Logger.Error("Failed SSL/TLS authentication.");
                    throw new ApplicationException(LanguageXMLUtil.GetText("RES_MailSendErr_SslTlsFailedAuthentication"));
                }

                if (!sslStream.IsEncrypted)
                {
                    Logger.Error("Data encryption is not enabled for this SSL/TLS connection.");
                    throw new ApplicationException(LanguageXMLUtil.GetText("RES_MailSendErr_SslTlsIsNotEncrypted"));
                }
                if (!sslStream.IsSigned)
                {
                    Logger.Error("Data signature is not enabled for this SSL/TLS connection.");
                    throw new ApplicationException(LanguageXMLUtil.GetText("RES_MailSendErr_SslTlsIsNotDataSigned"));
                }
            }
            // Microsoftクラスライブラリの「AuthenticationException 例外」
            //      SSL 認証が失敗した場合にスロー
            // Microsoftクラスライブラリの「IOException 例外 」
            //      このメソッドを呼び出す前に Stream が読み取り可能であるか書き込み可能である必要がある。
            catch (Exception e)
            {
                // The diagnostic dump runs for failures that happen after authentication, such as
                // the encryption or signing checks above.
                if (sslStream.IsAuthenticated)     // 認証に失敗した SslStream のプロパティは例外を投げる
                {
                    Logger.Notice("              IsAuthenticated" + sslStream.IsAuthenticated.ToString());
                    Logger.Notice("                  IsEncrypted" + sslStream.IsEncrypted.ToString());
                    Logger.Notice("      IsMutuallyAuthenticated" + sslStream.IsMutuallyAuthenticated.ToString());
                    Logger.Notice("                     IsServer" + sslStream.IsServer.ToString());
                    Logger.Notice("                     IsSigned" + sslStream.IsSigned.ToString());

                    // Microsoftクラスライブラリの「SslStream クラス」のプロパティ
                    Logger.Notice("Security protocol");
                    Logger.Notice("                  SslProtocol" + sslStream.SslProtocol.ToString());

                    // Microsoftクラスライブラリの「SslStream クラス」のプロパティ
                    Logger.Notice("Key Exchange Algorithm-Strength");
                    Logger.Notice("         KeyExchangeAlgorithm" + sslStream.KeyExchangeAlgorithm.ToString());
                    Logger.Notice("            KeyExchengeStrength" + sslStream.KeyExchangeStrength.ToString());
                }

                // Any failure closes both the SSL wrapper and the whole connection before the
                // exception is logged and rethrown, so the caller is always left with a closed
                // connection.
                sslStream.Close();
                Close();
                Logger.ExceptionError(e);
                throw e;
            }


            // SSLの各情報をダンプする
            Logger.Notice("Establish an SSL/TLS connection");
            // Reached only when every check passed. m_Stream is swapped last, so IsSslTls becomes
            // true only on success.
            Logger.Notice("        Authenticated = " + sslStream.IsAuthenticated.ToString());
            Logger.Notice("            Encrypted = " + sslStream.IsEncrypted.ToString());
            Logger.Notice("               Signed = " + sslStream.IsSigned.ToString());
            Logger.Notice("          SslProtocol = " + sslStream.SslProtocol.ToString());
            Logger.Notice("      CipherAlgorithm = " + sslStream.CipherAlgorithm.ToString());
            Logger.Notice("       CipherStrength = " + sslStream.CipherStrength.ToString());
            Logger.Notice("        HashAlgorithm = " + sslStream.HashAlgorithm.ToString());
            Logger.Notice(" KeyExchangeAlgorithm = " + sslStream.KeyExchangeAlgorithm.ToString());
            Logger.Notice("  KeyExchangeStrength = " + sslStream.KeyExchangeStrength.ToString());

            // 対照になった Stream を入れ替える
            m_Stream = sslStream;

            return;
        }


        // SSLを行うと実行されるメソッドを持ったクラス
        private class SslTlsCertificateValidation
        {
            /// <summary>
            /// Set only by the one-argument constructor. The parameterless constructor leaves it
            /// false, which rejects every chain error.
            /// </summary>
            private bool m_AcceptUntrustedRoot;

            public SslTlsCertificateValidation()
            {
            }


            public SslTlsCertificateValidation(bool inAcceptUntrustedRoot)
            {
                m_AcceptUntrustedRoot = inAcceptUntrustedRoot;
            }


            /// <summary>
            /// SslStream calls this during AuthenticateAsClient, and a false result makes the
            /// handshake throw inside AuthSslTls. Because ret starts false, an inErrors value that
            /// combines several flags matches no case and is rejected.
            /// </summary>
            public bool OnCertificateValidation(object sender, X509Certificate inCertificate, X509Chain inChain, SslPolicyErrors inErrors)
            {
                // ログ書き出し
                Logger.Notice("--- Server certificate ---------------------------");
                Logger.Notice(inCertificate.ToString());
                Logger.Notice("--------------------------------------------------");

                bool    ret = false;
                switch (inErrors)
                {
                case SslPolicyErrors.None:
                    ret  = true;
                    break;

                case SslPolicyErrors.RemoteCertificateNotAvailable:     // 証明書が得られない場合
                    ret  = false;
                    break;

                case SslPolicyErrors.RemoteCertificateNameMismatch:     // サーバーの証明書がホスト名と一致しない場合
                    ret  = false;
                    break;

                case SslPolicyErrors.RemoteCertificateChainErrors:      // 検証エラーが発生した場合
                    // A chain error is accepted only when every chain status is UntrustedRoot; any
                    // other status, such as NotTimeValid, rejects it. An empty status array leaves
                    // accept true.
                    if (m_AcceptUntrustedRoot)
                    {
                        bool accept = true;
                        Array.ForEach(inChain.ChainStatus,
                            delegate(X509ChainStatus s)
                            {
                                if (s.Status != X509ChainStatusFlags.UntrustedRoot)
                                    accept = false;
                            });
                        ret  = accept;
                    }
                    else
                    {
                        ret = false;
                    }
                    break;
                }
                if (!ret)
                    Logger.Error("When an error is detected Certificates: " + inErrors);
                return ret;
            }
        }


        #region IDisposable 実装

        /// <summary>破棄処理</summary>
        public void Dispose()
        {
            // Dispose and the finalizer both call Close, and Close nulls both fields, so running
            // it twice does no harm.
            Close();
        }

        /// <summary>デストラクタ処理</summary>
        ~MailSendConnection()
        {
            Close();
        }

        #endregion
    }
}
