using LanguageXML;

namespace RAIDBuilder
{
    /// <summary>
    /// The texts of the program, shared by every form. Program.Main opens the file.
    /// </summary>
    static class Language
    {
        public const string FILE_NAME = "LanguageRAIDBuilder.xml";

        public static CLanguage m_lang = new CLanguage();
    }
}
