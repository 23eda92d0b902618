/*
 * Checks a user name and password by asking Windows to log the account on through the advapi32
 * LogonUser function, using the domain of the account the process runs as. The call is an
 * interactive logon with the default provider. The resulting token is never used and is closed in
 * the finally block, so only the true or false result leaves the method. Exceptions from the
 * interop call are passed on to the caller.
 */
using System;
using System.Runtime.InteropServices;

namespace BUG.NorvaTor.Buffalo.Nas.BMailLib
{
    /// <summary>Win32APIの「LogonUser」をラップした、ユーザ名・パスワードが一致するか確認できるクラス</summary>
    public class LogonUserUtils
    {
        #region win32API関連

        // LogonUserのドキュメント
        // http://msdn.microsoft.com/library/default.asp?url=/library/en-us/secauthn/security/logonuser.asp

        enum LOGONTYPE : int
        {
            LOGON32_LOGON_INTERACTIVE = 2,
            /// <summary>
            /// Members without an explicit value count up from the one before, so NETWORK is 3 and
            /// SERVICE is 5, and after UNLOCK = 7 come 8 and 9.
            /// </summary>
            LOGON32_LOGON_NETWORK,
            LOGON32_LOGON_BATCH,
            LOGON32_LOGON_SERVICE,
            LOGON32_LOGON_UNLOCK = 7,
            LOGON32_LOGON_NETWORK_CLEARTEXT,
            LOGON32_LOGON_NEW_CREDENTIALS,
        }

        enum LOGONPROVIDER : int
        {
            LOGON32_PROVIDER_DEFAULT,
            LOGON32_PROVIDER_WINNT35,
            LOGON32_PROVIDER_WINNT40,
            LOGON32_PROVIDER_WINNT50,
        }


        [DllImport("advapi32.dll", SetLastError = true)]
        public static extern bool LogonUser(
              string lpszUsername,
              string lpszDomain,
              string lpszPassword,
              int dwLogonType,
              int dwLogonProvider,
              out IntPtr phToken
          );


        [DllImport("kernel32.dll", CharSet = CharSet.Auto)]
        public static extern bool CloseHandle(IntPtr handle);

        #endregion




        /// <summary>引数に与えたユーザ名が存在し、かつパスワードが一致するか調べる</summary>
        /// <param name="inUserName">ユーザ名</param>
        /// <param name="inPassword">対応パスワード</param>
        /// <return>一致すればtrue</return>
        public static bool QueryLogonUser(string inUserName, string inPassword)
        {
            bool ret = false;
            IntPtr token = IntPtr.Zero;

            try
            {
                string domain = Environment.UserDomainName;
                ret = LogonUser(inUserName, domain, inPassword, (int)LOGONTYPE.LOGON32_LOGON_INTERACTIVE,
                    (int)LOGONPROVIDER.LOGON32_PROVIDER_DEFAULT, out token);
            }
            catch (Exception e)
            {
                throw (e);
            }
            finally
            {
                // A zero token means there is no handle to close; any other value is released here
                // whether or not LogonUser reported success.
                if (token != IntPtr.Zero)
                    CloseHandle(token);
            }

            return ret;
        }
    }
}
