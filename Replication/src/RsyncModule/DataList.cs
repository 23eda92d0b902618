using System;

namespace RsyncModule
{
    ///<remarks>
    /// 同期・バックアップの設定を保持するクラス（TeraSync のメンバは TeraSync 側のファイルにあります）
    ///</remarks>
    public partial class DataList
    {
        ///<remarks>
        /// 同期の組：同期元フォルダと同期先（"ホスト名/共有フォルダ名"）。未使用の番号は My_Folder_Path が null
        ///</remarks>
        public struct ReplicationData
        {
            public string My_Folder_Path;
            public string Send_Host_Name;
        }

        /// <value>同期の組（32 個）</value>
        public ReplicationData[] Replication_List = new ReplicationData[32];

        public DataList()
        {
        }

        ///<summary>
        /// C:\Program Files (x86) にあたるフォルダ（Windows が設定する環境変数 ProgramFiles(x86)）
        ///</summary>
        public static string ProgramFiles_Path()
        {
            return Environment.GetEnvironmentVariable("ProgramFiles(x86)");
        }

        ///<summary>
        /// Replication サービスと TeraSync のファイルのフォルダ（末尾に \ あり）
        ///</summary>
        internal static string Folder
        {
            get { return ProgramFiles_Path() + "\\ExampleVendor\\WSUtil\\Backup_Replication\\"; }
        }
    }
}
