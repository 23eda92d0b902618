/*
 * Plain holder for POP server settings: server address, port, user name and password, each
 * readable and writable with no validation. The default constructor leaves the strings empty and
 * the port at 110, the standard POP3 port, while the four-argument constructor sets all fields at
 * once.
 */
using System;

namespace BUG.NorvaTor.Buffalo.Nas.BMailLib
{
    /// <summary>ＰＯＰ情報</summary>
    public class PopInfo
    {
        private string m_ServerAddress = String.Empty;      // サーバのドメイン
        /// <summary>
        /// The four-argument constructor replaces this default, so a caller passing 0 gets port 0,
        /// not 110.
        /// </summary>
        private int    m_ServerPort = 110;                  // Pop ポート 110番
        private string m_UserName = String.Empty;           // ユーザ
        private string m_Password = String.Empty;           // パスワード

        public PopInfo()
        {
        }

        public PopInfo(string inServerAddress, int inServerPort, string inUserName, string inPassword)
        {
            m_ServerAddress = inServerAddress;
            m_ServerPort    = inServerPort;
            m_UserName      = inUserName;
            m_Password      = inPassword;
        }

        /// <summary>サーバのドメイン</summary>
        public string ServerAddress
        {
            get { return m_ServerAddress; }
            set { m_ServerAddress = value; }
        }


        /// <summary>Pop ポート番号</summary>
        public int ServerPort
        {
            get { return m_ServerPort; }
            set { m_ServerPort = value; }
        }


        /// <summary>ユーザ名</summary>
        public string UserName
        {
            get { return m_UserName; }
            set { m_UserName = value; }
        }


        /// <summary>パスワード</summary>
        public string Password
        {
            get { return m_Password; }
            set { m_Password = value; }
        }
    }
}
