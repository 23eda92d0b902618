using System;
using System.IO;

namespace ValbetiaSettingFileLibrary
{
    /// <summary>
    /// The marker of a disk found broken: micon\etc\hdfail-N, N the 1-based bay. Only its
    /// presence counts.
    /// </summary>
    public static class HdFailFile
    {
        static readonly string EtcFolderPath = Environment.GetEnvironmentVariable("ProgramFiles(x86)") + @"\ExampleVendor\WSUtil\micon\etc\";
        const string Prefix = "hdfail-";

        public static void Delete(int bay)
        {
            File.Delete(EtcFolderPath + Prefix + bay);
        }

        public static bool Exists(int bay)
        {
            return File.Exists(EtcFolderPath + Prefix + bay);
        }
    }
}
