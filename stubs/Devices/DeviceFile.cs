// Part of the device stand-ins (board drivers, RAID controller, front panel, diskpart): the state of
// one device, kept as KEY=value lines in a file of the device folder
// <ProgramFiles(x86)>/ExampleVendor/WSUtil/device, so a run reads or changes a reading by editing it.
// Lines without '=' (comments) are kept as they are.
using System;
using System.Collections.Generic;
using System.IO;

namespace Devices
{
    public class DeviceFile
    {
        private readonly string path;
        private readonly List<string> lines = new List<string>();

        public DeviceFile(string name)
        {
            path = Path.Combine(Environment.GetEnvironmentVariable("ProgramFiles(x86)") ?? "", "ExampleVendor", "WSUtil", "device", name);
            if (File.Exists(path))
            {
                lines.AddRange(File.ReadAllLines(path));
            }
        }

        private int Find(string key)
        {
            return lines.FindIndex(l => l.StartsWith(key + "="));
        }

        public string Get(string key, string defaultValue)
        {
            int i = Find(key);
            return i < 0 ? defaultValue : lines[i].Substring(key.Length + 1).Trim();
        }

        public int GetInt(string key, int defaultValue)
        {
            return int.Parse(Get(key, defaultValue.ToString()));
        }

        public bool GetBool(string key, bool defaultValue)
        {
            return Get(key, defaultValue ? "1" : "0") == "1";
        }

        public T GetEnum<T>(string key, T defaultValue)
        {
            return (T)Enum.Parse(typeof(T), Get(key, defaultValue.ToString()));
        }

        /// <summary>Sets the value and writes the file at once.</summary>
        public void Set(string key, object value)
        {
            string line = key + "=" + (value is bool ? ((bool)value ? "1" : "0") : value.ToString());
            int i = Find(key);
            if (i < 0)
            {
                lines.Add(line);
            }
            else
            {
                lines[i] = line;
            }
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllLines(path, lines.ToArray());
        }

        /// <summary>The fan speed in rpm that a set speed step gives.</summary>
        public static uint FanRpm(string speed)
        {
            switch (speed)
            {
                case "FS_STOP": return 0;
                case "FS_LOWEST": return 800;
                case "FS_SLOW": return 900;
                case "FS_MIDDLE": return 1200;
                case "FS_HIGH": return 1500;
                default: return 1800;
            }
        }
    }
}
