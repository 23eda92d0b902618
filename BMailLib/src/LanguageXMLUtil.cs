/*
 * Returns the text for a key from languageBMailLib.xml_ through LanguageXML.CLanguage, opening and
 * closing the file on each call; if Open returns nonzero, the result is an empty string.
 */
namespace BUG.NorvaTor.Buffalo.Nas.BMailLib
{
    public class LanguageXMLUtil
    {
        public static string GetText(string _key)
        {
            string retText = "";

            LanguageXML.CLanguage langXML = new LanguageXML.CLanguage();
            long resultOpen = langXML.Open("languageBMailLib.xml_");
            if (resultOpen == 0)
            {
                retText = langXML.GetLangText(_key);
                langXML.Close();
            }
            return retText;
        }

    }
}
