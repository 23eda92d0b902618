using System;
using System.IO;
using System.Runtime.InteropServices;
using IxmeRel;
using ValbetiaSettingFileLibrary;
using Xunit;

namespace WSUtil.Tests
{
    // ProgramFiles(x86) and the other variables are the process's own: no other test runs beside these
    [CollectionDefinition("Install", DisableParallelization = true)]
    public class InstallCollection
    {
    }

    /// <summary>
    /// A fresh copy of install/ that ProgramFiles(x86) and the setting files point at, the stand-ins beside
    /// the tests on PATH, and IxmeRel's class registered in this process through the COM runtime stand-in
    /// (once) with the device stand-ins behind it.
    /// </summary>
    public static class TestInstall
    {
        public static readonly string Root = Path.Combine(Path.GetTempPath(), "WSUtil.TestInstall");
        public static readonly string Bin = AppDomain.CurrentDomain.BaseDirectory;
        private static readonly string Ipc = Path.Combine(Path.GetTempPath(), "WSUtil.TestInstall.ipc");
        private static bool registered;

        /// <summary>Copies install/ to Root afresh and runs BufTranslation's static constructor again over it, on the platform named.</summary>
        public static void Copy(string platform)
        {
            string install = Path.GetFullPath(Path.Combine(Bin, "../../../../../install"));
            if (Directory.Exists(Root))
            {
                Directory.Delete(Root, true);
            }
            foreach (string dir in Directory.GetDirectories(install, "*", SearchOption.AllDirectories))
            {
                Directory.CreateDirectory(Root + dir.Substring(install.Length));
            }
            foreach (string file in Directory.GetFiles(install, "*", SearchOption.AllDirectories))
            {
                File.Copy(file, Root + file.Substring(install.Length));
            }
            string etc = Path.Combine(Root, "ExampleVendor", "WSUtil", "micon", "etc");
            Environment.SetEnvironmentVariable("ProgramFiles(x86)", Root);
            // miconapl and diskpart (from PATH) open the backslashed paths BufTranslation hands them
            Environment.SetEnvironmentVariable("MONO_IOMAP", "all");
            Environment.SetEnvironmentVariable("PATH", Bin + Path.PathSeparator + Environment.GetEnvironmentVariable("PATH"));
            ValbetiaSettingFileMicon.FilePath = Path.Combine(etc, "micon.xml");
            FeatureSettingFile.FilePath = Path.Combine(etc, "feature.txt");
            File.WriteAllText(FeatureSettingFile.FilePath, File.ReadAllText(FeatureSettingFile.FilePath).Replace("PLATFORM_TYPE=Kiri", "PLATFORM_TYPE=" + platform));
            typeof(BufTranslation).TypeInitializer.Invoke(null, null);
        }

        /// <summary>Registers BufTranslation for the translation clients in this process, the first time only.</summary>
        public static void Register()
        {
            if (!registered)
            {
                if (Directory.Exists(Ipc))
                {
                    Directory.Delete(Ipc, true);
                }
                Directory.CreateDirectory(Ipc);
                Environment.SetEnvironmentVariable("TMPDIR", Ipc);
                new ComRuntime.RegistrationServices().RegisterTypeForComClients(typeof(BufTranslation),
                    RegistrationClassContext.LocalServer, RegistrationConnectionType.MultipleUse);
                registered = true;
            }
        }
    }
}
