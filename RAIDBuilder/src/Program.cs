using System;
using System.Windows.Forms;

namespace RAIDBuilder
{
    static class Program
    {
        /// <summary>
        /// The main entry point. The language file is opened first, because the constructor of
        /// Form1 already reads its texts.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Language.m_lang.Open(Language.FILE_NAME);
            Form1 form;
            try
            {
                form = new Form1();
            }
            catch (Exception)
            {
                // The form has already shown why it cannot open (the bay count could not be read).
                return;
            }
            Application.Run(form);
        }
    }
}
