using System;
using System.IO;

namespace ValbetiaSettingFileLibrary
{
    /// <summary>
    /// The model's features, micon\etc\feature.txt: one KEY=value a line (PLATFORM_TYPE=Kiri,
    /// Kiri0MaxHdd=12, ...). A key the file lacks, or a missing file, gives the caller's default.
    /// </summary>
    public class FeatureSettingFile
    {
        public static string FilePath = Environment.GetEnvironmentVariable("ProgramFiles(x86)") + @"\ExampleVendor\WSUtil\micon\etc\feature.txt";

        private readonly string[] lines;

        public FeatureSettingFile()
        {
            lines = File.Exists(FilePath) ? File.ReadAllLines(FilePath) : new string[0];
        }

        public string getValue(string key, string defaultValue)
        {
            foreach (string line in lines)
            {
                int i = line.IndexOf('=');
                if (i > 0 && line.Substring(0, i).Trim() == key)
                {
                    return line.Substring(i + 1).Trim();
                }
            }
            return defaultValue;
        }
    }
}
