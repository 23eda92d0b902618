/*
 * Tests the RAID-building form over a fresh copy of the install tree, reaching its private methods
 * and controls by reflection. Open prepares the shared state each test starts from: it copies the
 * Sugi platform, appends board facts, enables system RAID restore, registers the COM class and
 * opens the language file before the form is built. Some tests call Form1_Load and then read the
 * list and button state. The others call the script, BCD-parsing and batch methods directly,
 * writing into the same temporary root. They share that directory and the process environment, so
 * they belong to the Install collection.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using RAIDBuilder;
using ValbetiaSettingFileLibrary;
using Xunit;

namespace WSUtil.Tests
{
    /// <summary>
    /// Form1 as the program opens it: the bay count from IxmeRel's class, registered in this process
    /// through the COM runtime stand-in, over a fresh copy of install/ with four bays (Sugi), the third
    /// one empty; cmd.exe and bcdedit.exe are the stand-ins beside the tests.
    /// </summary>
    [Collection("Install")]
    public class RAIDBuilderTests
    {
        private static Form1 Open()
        {
            // Copy deletes and recreates the root and sets FeatureSettingFile.FilePath, so the
            // board append and the feature edit must come after it.
            TestInstall.Copy("Sugi");
            // These lines give bay 1 the letter C:, matching SystemDrive below, and mark bay 3
            // absent. The first test expects that bay as the row tagged true and the third row as
            // Not found.
            File.AppendAllText(Path.Combine(TestInstall.Root, "ExampleVendor", "WSUtil", "device", "board.txt"), "hdd1.letters=C:\nhdd3.present=0\n");
            Environment.SetEnvironmentVariable("SystemDrive", "C:");
            File.WriteAllText(FeatureSettingFile.FilePath, File.ReadAllText(FeatureSettingFile.FilePath)
                .Replace("SUPPORT_SYSTEM_RAID_RESTORE=false", "SUPPORT_SYSTEM_RAID_RESTORE=true"));
            TestInstall.Register();
            Language.m_lang.Open(Language.FILE_NAME);
            return new Form1();
        }

        private static object Call(Form1 form, string name, params object[] args)
        {
            // The method is found by name alone, so an overloaded name would make GetMethod throw.
            // Exceptions thrown by the form arrive wrapped in TargetInvocationException.
            return typeof(Form1).GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).Invoke(form, args);
        }

        private static T Field<T>(Form1 form, string name)
        {
            // Only non-public instance fields are searched. A wrong name gives null and GetValue
            // then throws, and a field of another type fails the cast.
            return (T)typeof(Form1).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(form);
        }

        private static void Check(ListView list, params int[] rows)
        {
            foreach (ListViewItem item in list.Items)
            {
                // Every row is set, so each call replaces the whole selection rather than adding
                // to it. For example, Check(list, 0, 1) after Check(list, 0, 1, 3) unchecks row 3.
                // The Enabled assertions rely on the form reacting to these changes.
                item.Checked = Array.IndexOf(rows, item.Index) >= 0;
            }
        }

        [Fact]
        public void StartBuildsTheMenuAndListsOneRowPerBay()
        {
            Form1 form = Open();
            Call(form, "Form1_Load", null, EventArgs.Empty);

            Assert.Equal(4, Field<ComboBox>(form, "comboBox1").Items.Count);
            ListView list = Field<ListView>(form, "listView1");
            Assert.Equal(4, list.Items.Count);
            Assert.Equal(new[] { "Disk 1", "Normal", "HD-2000", "1863 GB" },
                new[] { 0, 1, 2, 3 }.Select(i => list.Items[0].SubItems[i].Text).ToArray());
            Assert.True((bool)((ArrayList)list.Items[0].Tag)[2]);
            Assert.False((bool)((ArrayList)list.Items[1].Tag)[2]);
            Assert.Null(list.Items[2].Tag);
            Assert.Equal("Not found", list.Items[2].SubItems[1].Text);
            // The fourth row's tag carries its bay number as the second element, 3, while the
            // third row is skipped by its null tag.
            Assert.Equal(3, ((ArrayList)list.Items[3].Tag)[1]);
        }

        [Fact]
        public void OkIsEnabledOnlyForTheDiskCountsOfTheType()
        {
            Form1 form = Open();
            Call(form, "Form1_Load", null, EventArgs.Empty);
            ListView list = Field<ListView>(form, "listView1");
            Button ok = Field<Button>(form, "button1");

            // With the default type, three disks leave OK off and two turn it on. After
            // radioButton2 the counts swap, and with radioButton3 a single disk leaves it off.
            Check(list, 0, 1, 3);
            Assert.False(ok.Enabled);
            Check(list, 0, 1);
            Assert.True(ok.Enabled);

            Field<RadioButton>(form, "radioButton2").Checked = true;
            Assert.False(ok.Enabled);
            Check(list, 0, 1, 3);
            Assert.True(ok.Enabled);

            Field<RadioButton>(form, "radioButton3").Checked = true;
            Check(list, 1);
            Assert.False(ok.Enabled);
        }

        [Fact]
        public void ScriptsOfRaid5AndMirror()
        {
            Form1 form = Open();
            // The enum is private and nested, so its values are parsed by name.
            Type raidType = typeof(Form1).GetNestedType("raidType", BindingFlags.NonPublic);
            List<string> disks = new List<string> { "1", "2", "3" };

            // Disks marked true get no basic or partition-style conversion lines. Only Convert
            // Dynamic is written, followed by one raid volume over all three disks.
            Assert.True((bool)Call(form, "CreateScript", Enum.Parse(raidType, "raid5"), disks, new List<bool> { true, true, true }, 1000UL, TestInstall.Root));
            Assert.Equal("Select disk 1\nConvert Dynamic\nSelect disk 2\nConvert Dynamic\nSelect disk 3\nConvert Dynamic\n" +
                "Select disk 1\ncreate volume raid disk=1,2,3 size =1000\nFORMAT FS=NTFS QUICK\nassign\nexit\n",
                File.ReadAllText(Path.Combine(TestInstall.Root, "diskpartScript.vbs")).Replace("\r", ""));

            // This call overwrites the same script file. A false entry converts to mbr and a true
            // one to gpt, and the mirror is a simple volume on disk 1 with disk 2 added.
            Assert.True((bool)Call(form, "CreateScript", Enum.Parse(raidType, "mirror"), disks.GetRange(0, 2), new List<bool> { false, true }, 1000UL, TestInstall.Root));
            Assert.Equal("Select disk 1\nConvert basic noerr\nConvert mbr noerr\nConvert Dynamic\n" +
                "Select disk 2\nConvert basic noerr\nConvert gpt noerr\nConvert Dynamic\n" +
                "Select disk 1\ncreate volume simple size =1000\nadd disk 2\nFORMAT FS=NTFS QUICK\nassign\nexit\n",
                File.ReadAllText(Path.Combine(TestInstall.Root, "diskpartScript.vbs")).Replace("\r", ""));
        }

        [Fact]
        public void BcdOutputGivesTheGuidsOfEachDescription()
        {
            Form1 form = Open();
            string bcd = "Windows Boot Manager\r\n--------------------\r\n" +
                "identifier              {9dea862c-5cdd-4e70-acc1-f32b344d4795}\r\n" +
                "description             Windows Boot Manager\r\n\r\n" +
                "Windows Boot Loader\r\n-------------------\r\n" +
                "identifier              {11111111-0000-4000-8000-000000000011}\r\n" +
                "description             windows server 2012\r\n\r\n" +
                "Windows Boot Loader\r\n-------------------\r\n" +
                "identifier              {11111111-0000-4000-8000-000000000012}\r\n" +
                "description             Windows Server 2012 - secondary plex\r\n";

            // The match is case-insensitive but covers the whole description, so the shorter name
            // does not also pick up the secondary plex entry.
            Assert.Equal(new List<string> { "11111111-0000-4000-8000-000000000011" },
                (List<string>)Call(form, "ExtractGuids", bcd, "Windows Server 2012"));
            Assert.Equal(new List<string> { "11111111-0000-4000-8000-000000000012" },
                (List<string>)Call(form, "ExtractGuids", bcd, "Windows Server 2012 - secondary plex"));
            Assert.Empty((List<string>)Call(form, "ExtractGuids", bcd, "Windows Boot Manager Clone"));
            // The text between the braces is returned, and a log line with no braces gives an
            // empty string.
            Assert.Equal("2b5a", Call(form, "GetGuidByCommandLog", "The entry was successfully copied to {2b5a}."));
            Assert.Equal("", Call(form, "GetGuidByCommandLog", "The parameter is incorrect."));
        }

        [Fact]
        public void AFailingBcdeditFailsItsStep()
        {
            Form1 form = Open();
            string bat = Path.Combine(TestInstall.Root, "_ImportBCD.bat");
            // letterSystem is assigned directly, without running Form1_Load.
            typeof(Form1).GetField("letterSystem", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(form, "P");

            // no drive P: the import fails, and the step with it
            Assert.True((bool)Call(form, "CreateBatfile_ImportBCD", bat));
            Assert.Equal("error!!", Call(form, "RunAndGetErrorWithErrorLevel", bat));

            string boot = Path.Combine(TestInstall.Root, "ExampleVendor", "WSUtil", "device", "drives", "P", "EFI", "Microsoft", "Boot");
            Directory.CreateDirectory(boot);
            File.WriteAllText(Path.Combine(boot, "BCD"), "Windows Boot Manager\n--------------------\nidentifier              {9dea862c-5cdd-4e70-acc1-f32b344d4795}\n");
            // Creating P's BCD store under the device tree's drives folder turns the same batch
            // into success, with an empty error.
            Assert.Equal("", Call(form, "RunAndGetErrorWithErrorLevel", bat));
        }
    }
}
