/*
 * Builds the argument string for one rsync run and sorts rsync's standard error output into
 * event-log warnings and errors. Rsync_command checks the source folder and the pattern file for
 * the pair, then resolves the destination host to its first IPv4 address and joins everything into
 * one rsync daemon URL. When a step fails, it returns a fixed string instead. Error_Code_Check
 * checks each captured line against two pairs of parallel arrays and takes each line's event ID
 * and text from ErrorString.EventID_1000.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;

namespace RsyncModule
{
    ///<remarks>
    /// rsync のコマンド列の作成と、rsync の標準エラー出力の判定を行うクラス
    ///</remarks>
    public class ComCreate
    {
        /// <value>Replication サービスの稼働中 true（OnStart で true、OnStop で false）</value>
        public bool Sonar_flag;
        /// <value>TeraSync の再同期の稼働中 true（中止ボタンで false）</value>
        public bool thread_flag;

        // 標準エラー出力の警告の文字列と、その文言の番号（イベント ID 1000+番号）
        private static readonly string[] Warning_Text = { "rsync error: some files/attrs were not transferred", "rsync: send_files failed to open", "rsync warning: some files vanished before they could be transferred", "file has vanished", "directory has vanished" };
        /// <summary>
        /// Parallel to Warning_Text: entry i is the message number for text i. A line containing
        /// "file has vanished" (index 3) is logged as event 1001 with EventID_1000[1]. Both arrays
        /// must keep the same length and order.
        /// </summary>
        private static readonly int[] Warning_No = { 2, 2, 1, 1, 1 };
        // 標準エラー出力のエラーの文字列と、その文言の番号。どれにも当たらない行は 3
        private static readonly string[] Error_Text = { "rsync error: error in rsync protocol data stream", "rsync: writefd_unbuffered failed to write", "rsync: read error: Connection reset by peer", "rsync error: timeout in data send/receive", "[sender] io timeout after", "@ERROR: auth failed on module", "@ERROR: chdir failed" };
        private static readonly int[] Error_No = { 17, 17, 17, 4, 4, 5, 20 };

        ///<summary>
        /// 同期元フォルダと同期先（"ホスト名[:ポート]/共有フォルダ名[/フォルダ]"）から rsync の引数を作成します<br/>
        /// 作成できない場合は次の文字列を返します<br/>
        ///　同期元フォルダなし："Not_Find_File"<br/>
        ///　除外パターンファイル（Backup_Replication\exclude\Replication\番号3桁.ptn）なし："Not_Find_PutternFile"<br/>
        ///　同期先のホストの IP アドレスなし："Not_Find_HostIP"<br/>
        ///</summary>
        ///<param name="src">同期元フォルダ</param>
        ///<param name="dst">同期先</param>
        ///<param name="row">同期の組の番号（0 から）</param>
        ///<param name="EventStr">イベントログメッセージ格納用構造体</param>
        public string Rsync_command(string src, string dst, int row, ErrorString EventStr)
        {
            if (!Directory.Exists(src))
                return "Not_Find_File";

            // The pair number is padded to three digits, so row 2 reads
            // exclude\Replication\002.ptn under Folder.
            string ptn = DataList.Folder + "exclude\\Replication\\" + row.ToString("000") + ".ptn";
            if (!File.Exists(ptn))
                return "Not_Find_PutternFile";

            // Splits at the first '/'. With dst "host1:873/share/sub/", sep is 9, host is
            // "host1:873" and colon is 5, so only "host1" is resolved and ":873" is kept for the
            // URL.
            int sep = dst.IndexOf('/');
            string host = sep > 0 ? dst.Substring(0, sep) : dst;
            int colon = host.IndexOf(':');
            string ip = null;
            try
            {
                // The first IPv4 address wins. A lookup failure is swallowed, so it ends in the
                // same Not_Find_HostIP result as a host with no IPv4 address.
                foreach (IPAddress addr in Dns.GetHostAddresses(colon > 0 ? host.Substring(0, colon) : host))
                {
                    if (addr.AddressFamily == AddressFamily.InterNetwork)
                    {
                        ip = addr.ToString();
                        break;
                    }
                }
            }
            catch (Exception)
            {
            }
            if (ip == null || sep < 0)
                return "Not_Find_HostIP";

            // rsync に渡すパスは区切りを / にします。同期先は rsync デーモンのモジュール
            return "-rltv --delete --exclude-from=\"" + ptn.Replace('\\', '/') + "\" \"" + src.Replace('\\', '/').TrimEnd('/') + "/\" \"rsync://" + ip + (colon > 0 ? host.Substring(colon) : "") + dst.Substring(sep).TrimEnd('/') + "/\"";
        }

        ///<summary>
        /// rsync の標準エラー出力を 1 行ずつ確認し、警告・エラーをイベントログに出力します
        ///</summary>
        ///<param name="error_log">標準エラー出力</param>
        ///<param name="src">同期元フォルダ</param>
        ///<param name="dst">同期先</param>
        ///<param name="EventStr">イベントログメッセージ格納用構造体</param>
        ///<returns>警告だけ：true<br/>
        ///　　　　エラーあり：false<br/>
        ///</returns>
        public bool Error_Code_Check(string error_log, string src, string dst, ErrorString EventStr)
        {
            // Starts true and can only turn false, so one error line anywhere gives false even if
            // every other line is a warning.
            bool Ret = true;
            string str;
            StringReader error_s = new StringReader(error_log);

            while ((str = error_s.ReadLine()) != null)
            {
                string text = "\r\nSource:" + src + "\r\nDestination:" + dst + "\r\n" + str;
                // Warnings are tested first and the first matching text wins. A line containing
                // both a warning text and an error text is logged only as a warning.
                int w = Array.FindIndex(Warning_Text, t => str.IndexOf(t) >= 0);
                if (w >= 0)
                {
                    EventUtil.Warning(EventStr.Source_Names, EventStr.EventID_1000[Warning_No[w]] + text, 1000 + Warning_No[w]);
                    continue;
                }
                int e = Array.FindIndex(Error_Text, t => str.IndexOf(t) >= 0);
                // Any line matching no listed text, an empty line included, falls back to message
                // 3 and is logged as event 1003.
                int no = e >= 0 ? Error_No[e] : 3;
                EventUtil.Error(EventStr.Error_Source_Names, EventStr.EventID_1000[no] + text, 1000 + no);
                Ret = false;
            }
            return Ret;
        }
    }
}
