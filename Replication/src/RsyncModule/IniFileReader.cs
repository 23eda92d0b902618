using System.Text;
using System.Runtime.InteropServices;

namespace RsyncModule
{
    ///<remarks>　
    /// 　iniファイルの取得及び値の置き換えを行うクラス
    ///</remarks>
    class IniFileReader
    {
        ///<summary>
        /// iniファイルの値の取得
        ///</summary>
        ///<parm name="lpApplicationName">
        ///取得する値の所属セクション
        ///</parm>
        ///<parm name="lpKeyName">
        ///取得する値のキー
        ///</parm>
        ///<parm name="lpDefault">
        ///取得できなかった場合の初期値
        ///</parm>
        ///<parm name="lpReturnedString">
        ///取得した結果を入れるバッファ
        ///</parm>
        ///<parm name="nSize">
        ///バッファのサイズ
        ///</parm>
        ///<parm name="lpFileName">
        ///iniファイル名
        ///</parm>
        ///<returns>
        ///取得文字数
        ///</returns>
        [DllImport("KERNEL32.DLL")]
        public static extern uint GetPrivateProfileString(string lpAppName, string lpKeyName, string lpDefault, StringBuilder lpReturnedString, uint nSize, string lpFileName);
    }
}
