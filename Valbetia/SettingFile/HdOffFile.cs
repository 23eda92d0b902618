using System;
using System.IO;

namespace ValbetiaSettingFileLibrary
{
    /// <summary>
    /// The marker of a bay switched off on purpose: micon\etc\hdoff-N, N the 1-based bay
    /// (RAIDBuilder writes the same files). Only its presence counts.
    /// </summary>
    public static class HdOffFile
    {
        internal static readonly string EtcFolderPath = Environment.GetEnvironmentVariable("ProgramFiles(x86)") + @"\ExampleVendor\WSUtil\micon\etc\";
        const string Prefix = "hdoff-";

        public static void DeleteAll()
        {
            foreach (string file in Directory.GetFiles(EtcFolderPath, Prefix + "*"))
            {
                File.Delete(file);
            }
        }

        public static void Create(int bay)
        {
            File.Create(EtcFolderPath + Prefix + bay).Close();
        }

        public static void Delete(int bay)
        {
            File.Delete(EtcFolderPath + Prefix + bay);
        }

        public static bool Exists(int bay)
        {
            return File.Exists(EtcFolderPath + Prefix + bay);
        }
    }

    /// <summary>
    /// The marker of a disk found broken: micon\etc\hdfail-N, N the 1-based bay, beside the hdoff-N
    /// markers. Only its presence counts.
    /// </summary>
    public static class HdFailFile
    {
        const string Prefix = "hdfail-";

        public static void Delete(int bay)
        {
            File.Delete(HdOffFile.EtcFolderPath + Prefix + bay);
        }

        public static bool Exists(int bay)
        {
            return File.Exists(HdOffFile.EtcFolderPath + Prefix + bay);
        }
    }
}
