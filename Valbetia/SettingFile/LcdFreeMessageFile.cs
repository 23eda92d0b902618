using System;
using System.Collections.Generic;
using System.IO;

namespace ValbetiaSettingFileLibrary
{
    /// <summary>
    /// lcdmsglist.txt: the free messages of the LCD, one a line; no file, no message.
    /// </summary>
    public static class LcdFreeMessageFile
    {
        public static string FilePath = Environment.GetEnvironmentVariable("ProgramFiles(x86)") + @"\ExampleVendor\WSUtil\micon\var\lcdmsglist.txt";

        public static List<string> lines = new List<string>();

        public static void Reload()
        {
            lines = File.Exists(FilePath) ? new List<string>(File.ReadAllLines(FilePath)) : new List<string>();
        }
    }
}
