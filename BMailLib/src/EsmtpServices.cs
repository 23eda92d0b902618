/*
 * Parses the multi-line reply an SMTP server gives to EHLO into two facts: whether STARTTLS is
 * offered, and which of PLAIN, LOGIN and CRAM-MD5 appear after AUTH. The constructor does all
 * parsing once, and the properties and IsAuthEnabled only report the result. Auth methods are
 * OR-ed together as bits of MailSendParams.AuthMethod across every AUTH line, so a method named on
 * either the AUTH or the AUTH= line counts.
 */
using System;
using System.Text.RegularExpressions;


namespace BUG.NorvaTor.Buffalo.Nas.BMailLib
{
    /// <summary>ESMTP拡張サービスをパースする</summary>
    public class EsmtpServices
    {
        private bool              m_StartTls  = false;
        private MailSendParams.AuthMethod m_AuthMethod;


        public EsmtpServices(string inMessage)
        {
            Parse(inMessage);
        }

        public bool StartTls { get { return m_StartTls; } }
        public MailSendParams.AuthMethod AuthMethod { get { return m_AuthMethod; } }

        /// <summary>指定した認証方式が利用可能か確認する</summary>
        /// <param name="inAuthMethod">調べる認証方式</param>
        public bool IsAuthEnabled(MailSendParams.AuthMethod inAuthMethod)
        {
            // Returns true when any bit of the argument is set in the parsed mask, so a combined
            // mask passes if just one of its methods is offered; an argument with no bits always
            // gives false.
            if ((m_AuthMethod & inAuthMethod) == 0)
                return false;
            return true;
        }


        private void Parse(string inMessage)
        {
            Match match = null;

            //
            //  250-smtp.nifty.ne.jp
            //  250-PIPELINING
            //  250-SIZE 5242880    // Simple Mail Transfer Service Extension [RFC1870]
            //  250-ETRN            // On-Demand Mail Relayと呼ばれるホスト認証
            //  250-AUTH PLAIN LOGIN CRAM-MD5   // ESMTPに於ける認証種。
            //  250-STARTTLS
            //  250-AUTH=PLAIN LOGIN CRAM-MD5
            //  250-DELIVERBY  // Deliver By SMTP Service Extension[RFC2852]
            //  250-X-EXPS LOGIN PLAIN CRAM-MD5 DIGEST-MD5 GSSAPI
            //  250-AUTH LOGIN PLAIN CRAM-MD5 DIGEST-MD5 GSSAPI
            //  250 OK
            //
            string[] lines = inMessage.Split(new string[] {"\r\n"}, StringSplitOptions.RemoveEmptyEntries);
            // Lines are separated only by CRLF and empty entries are dropped; a line that matches
            // neither pattern below changes nothing.
            foreach (string line in lines)
            {
                // Skips the greeting line, whose first word is a dotted host name such as
                // 250-smtp.example.jp; SIZE, AUTH and STARTTLS lines have no dot, so they pass on.
                match = Regex.Match(line,@"250[- ][\w-]+(\.[\w-]+)+");
                if (match.Length > 0)
                    continue;

                //        1234
                //        v
                // 250-STARTTLS
                // 250-AUTH PLAIN LOGIN CRAM-MD5
                // 250-AUTH=PLAIN LOGIN CRAM-MD5
                // 250 OK
                match = Regex.Match(line, @"250[- ](?<service>[0-9a-zA-Z]+)[= ]*(?<params>.+)*");
                // The service is the leading alphanumeric word, so 250-X-EXPS LOGIN gives service
                // X and 250 OK gives OK, both ignored by the switch below.
                if (match.Length <= 0)
                    continue;

                //
                // servicesを解析
                //
                string service = match.Groups["service"].ToString().ToUpper();
                // Upper-casing first means starttls or Auth from a server are still recognised.
                switch (service)
                {
                // STARTTLSの時
                case "STARTTLS":
                    m_StartTls  = true;
                    break;

                // AUTHの時
                case "AUTH":
                    //               1234567
                    //               v
                    // 250-AUTH PLAIN LOGIN CRAM-MD5
                    // 250-AUTH=PLAIN LOGIN CRAM-MD5
                    string             authParams = match.Groups["params"].ToString().ToUpper();
                    // Split() with no arguments breaks on any whitespace; names other than PLAIN,
                    // LOGIN and CRAM-MD5, such as DIGEST-MD5, fall through the switch and leave
                    // the mask unchanged.
                    string[]           authNames  = authParams.Split();
                    
                    //
                    // 認証方法列挙に変換
                    //
                    foreach (string auth in authNames)
                    {
                        switch (auth)
                        {
                        case "PLAIN":   m_AuthMethod = m_AuthMethod | MailSendParams.AuthMethod.Plain; break;
                        case "LOGIN":   m_AuthMethod = m_AuthMethod | MailSendParams.AuthMethod.Login; break;
                        case "CRAM-MD5":m_AuthMethod = m_AuthMethod | MailSendParams.AuthMethod.CRAMMD5; break;
                        }
                    }
                    break;

                default:
                    break;
                }
            }

            return;
        }
    }
}
