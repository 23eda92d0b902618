// Stand-in for miconapl.exe, the front-panel microcontroller program: `miconapl [-b] -a <action>
// [values]` sets the panel state (LCD items and buffers, LEDs, disk LEDs, buzzer) kept in
// device/panel.txt; mcon_get_version prints the version. An unknown action exits with 1.
using System;
using Devices;

namespace Miconapl
{
    static class Program
    {
        static int Main(string[] args)
        {
            int i = (args.Length > 0 && args[0] == "-b") ? 1 : 0;
            if (args.Length < i + 2 || args[i] != "-a")
            {
                Console.Error.WriteLine("usage: miconapl [-b] -a <action> [values]");
                return 2;
            }
            string action = args[i + 1];
            string value = String.Join(" ", args, i + 2, args.Length - i - 2);
            DeviceFile panel = new DeviceFile("panel.txt");
            string key;
            switch (action)
            {
                case "mcon_get_version":
                    Console.WriteLine(panel.Get("version", "1.00"));
                    return 0;
                case "boot_end": key = "boot"; value = "end"; break;
                case "lcd_drive_letter": key = "lcd.disp"; value = "drive_letter"; break;
                case "led_set_cpu_mcon": key = "led.mcon"; break;
                case "led_set_on_off": key = "led.on"; break;
                case "led_set_brink": key = "led.blink"; break;
                case "led_set_bright": key = "led.bright"; break;
                case "sata_led_set_on_off": key = "sata_led"; break;
                case "lcd_set_dispitem": key = "lcd.dispitem"; break;
                case "lcd_set_bright": key = "lcd.bright"; break;
                case "lcd_changemode_auto": key = "lcd.changemode"; value = "auto"; break;
                case "lcd_changemode_button": key = "lcd.changemode"; value = "button"; break;
                case "bz_on": key = "buzzer"; break;
                case "bz_imhere": key = "buzzer"; value = "imhere " + value; break;
                default:
                    string item = action.StartsWith("lcd_set_") ? action.Substring(8) : action.StartsWith("lcd_disp_") ? action.Substring(9) : "";
                    if (Array.IndexOf(new string[] { "linkspeed", "hostname", "ipaddress", "raidmode", "date", "disk_capacity" }, item) < 0
                        && !(item.Length == 7 && item.StartsWith("buffer") && item[6] >= '0' && item[6] <= '7'))
                    {
                        Console.Error.WriteLine("unknown action: " + action);
                        return 1;
                    }
                    if (action.StartsWith("lcd_set_"))
                    {
                        key = "lcd." + item;
                    }
                    else
                    {
                        key = "lcd.disp";
                        value = item;
                    }
                    break;
            }
            panel.Set(key, value);
            return 0;
        }
    }
}
