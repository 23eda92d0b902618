/*
 * Loads event source names and numbered event-log texts from an XML message file into three
 * fixed-size arrays. Failures go to the event log under the file's own name, because the source
 * names are not known yet. Slots with no matching Event element stay null.
 */
using System;
using System.IO;
using System.Xml;

namespace RsyncModule
{
    ///<remarks>
    /// メッセージファイル（Backup_Replication\err\Replication.xml 等）のイベントソース名とイベントログの文言<br/>
    /// 形式：&lt;ErrorString&gt;&lt;Source_Names&gt;..&lt;/Source_Names&gt;&lt;Error_Source_Names&gt;..&lt;/Error_Source_Names&gt;
    /// &lt;Event id="1001"&gt;文言&lt;/Event&gt;...&lt;/ErrorString&gt;<br/>
    /// EventID_1000[i] はイベント ID 1000+i の文言（3000、5000 も同様）
    ///</remarks>
    public class ErrorString
    {
        /// <value>通知・警告のイベントソース名</value>
        public string Source_Names;
        /// <value>エラーのイベントソース名</value>
        public string Error_Source_Names;
        /// <value>rsync 実行に関する文言</value>
        public string[] EventID_1000 = new string[40];
        /// <value>サービスの設定・監視に関する文言</value>
        public string[] EventID_3000 = new string[10];
        /// <value>スレッド内の例外に関する文言</value>
        public string[] EventID_5000 = new string[10];

        ///<summary>
        /// メッセージファイルが見つからないことをイベントログに出力します<br/>
        /// ソース名はまだ読めないため、ファイル名（拡張子なし）を使います
        ///</summary>
        ///<param name="path">メッセージファイルのパス</param>
        public void XML_Open_Error(string path)
        {
            // For a path ending in err\Replication.xml, the event source used is "Replication".
            EventUtil.Error(Path.GetFileNameWithoutExtension(path.Replace('\\', '/')), "Message file not found: " + path, 3002);
        }

        ///<summary>
        /// メッセージファイルを読み込みます
        ///</summary>
        ///<param name="path">メッセージファイルのパス</param>
        ///<returns>正常時：true<br/>
        ///　　　　読めない・形式が違う：false（イベントログに出力）<br/>
        ///</returns>
        public bool XML_Reader(string path)
        {
            try
            {
                XmlDocument doc = new XmlDocument();
                doc.Load(path);
                // If Source_Names or Error_Source_Names is missing, the indexer gives null and
                // this line throws, which ends in the catch.
                Source_Names = doc.DocumentElement["Source_Names"].InnerText;
                Error_Source_Names = doc.DocumentElement["Error_Source_Names"].InnerText;
                // Each id picks its array by range and its slot by id % 1000. Id 1006 goes to
                // EventID_1000[6], id 3002 to EventID_3000[2], and anything from 5000 up to
                // EventID_5000.
                foreach (XmlElement e in doc.DocumentElement.GetElementsByTagName("Event"))
                {
                    int id = int.Parse(e.GetAttribute("id"));
                    string[] list = id < 3000 ? EventID_1000 : id < 5000 ? EventID_3000 : EventID_5000;
                    // An id whose remainder is past the array end, such as 1045 or 3012, throws.
                    // The whole load then reports false, while entries read before it stay set.
                    list[id % 1000] = e.InnerText;
                }
                return true;
            }
            catch (Exception e)
            {
                EventUtil.Error(Path.GetFileNameWithoutExtension(path.Replace('\\', '/')), "Message file cannot be read: " + path + "\r\n" + e.Message, 3002);
                return false;
            }
        }
    }
}
