/*
 * Removes one pair of enclosing quotes: "\"a b\"" becomes "a b", while a lone "\"" or "a\"" is
 * returned unchanged; a null argument throws on Length.
 */
namespace BUG.Products.Lib.Util
{
    /// <summary>パス文字列の操作</summary>
    public static class PathUtils
    {
        /// <summary>両端のダブルクォートを一組はずす。囲まれていなければそのまま返す。</summary>
        public static string TrimEnclosingDoubleQuotes(string inPath)
        {
            if (inPath.Length >= 2 && inPath[0] == '"' && inPath[inPath.Length - 1] == '"')
                return inPath.Substring(1, inPath.Length - 2);
            return inPath;
        }
    }
}
