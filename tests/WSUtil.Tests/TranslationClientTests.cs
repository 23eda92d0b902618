/*
 * Round-trips physical-drive, HDD, logical-drive and fan-speed arrays through IxmeRel's encoder
 * and then the translation library's decoder. The tests check that enum values arrive under the
 * library's own names, and that plain fields, empty strings and empty arrays come back unchanged.
 */
using System;
using System.Linq;
using ValbetiaTranslationLibrary;
using Xunit;
using Srv = IxmeRel;

namespace WSUtil.Tests
{
    public class TranslationClientTests
    {
        [Fact]
        public void PDRecordsFromTheEncoderDecodeTo004Names()
        {
            // The array elements are structs assigned in place, so they start at default values;
            // pd[1] sets only its state and empty strings, and everything else stays at zero or
            // false.
            Srv.BT_MCI_PD_INFORMATION[] pd = new Srv.BT_MCI_PD_INFORMATION[2];
            pd[0].wwn = "5000039985906410";
            pd[0].temperature = 42;
            pd[0].mediaErrorCount = 3;
            pd[0].state = Srv.BT_MCI_PD_STATE.PDS_REBUILD;
            pd[0].isLogicalDrive = true;
            pd[0].logicalDriveDiskGroup = 1;
            // The comma in the product name has to come back whole, as asserted below.
            pd[0].productName = "HD-1000,A";
            pd[0].rawSize = 931.5;
            pd[1].wwn = "";
            pd[1].state = Srv.BT_MCI_PD_STATE.PDS_UNCONFIGUREDGOOD;
            pd[1].productName = "";

            // The data is encoded on the IxmeRel side and decoded into the library's types of the
            // same names, so the test passes only if both sides agree on record order and field
            // mapping.
            BT_MCI_PD_INFORMATION[] got = ValbetiaTranslationDecode.Decode_PDInformation(Srv.ValbetiaTranslationEncode.Encode_PDInformation(pd));

            Assert.Equal(2, got.Length);
            // The server state PDS_REBUILD is expected to arrive as the library's
            // BT_MCI_PD_STATE_REBUILD, and PDS_UNCONFIGUREDGOOD as
            // BT_MCI_PD_STATE_UNCONFIGURED_GOOD.
            Assert.Equal(BT_MCI_PD_STATE.BT_MCI_PD_STATE_REBUILD, got[0].state);
            Assert.Equal(42, got[0].temperature);
            Assert.Equal(3u, got[0].mediaErrorCount);
            Assert.True(got[0].isLogicalDrive);
            Assert.Equal(1, got[0].logicalDriveDiskGroup);
            Assert.Equal("HD-1000,A", got[0].productName);
            Assert.Equal(931.5, got[0].rawSize);
            Assert.Equal(BT_MCI_PD_STATE.BT_MCI_PD_STATE_UNCONFIGURED_GOOD, got[1].state);
            // This passes only if the empty wwn decodes as an empty string; a null would fail it.
            Assert.Equal("", got[1].wwn);
        }

        [Fact]
        public void HddLdAndFanRecordsDecodeByMeaning()
        {
            // Bay 0 is present and powered, and bay 1 is absent and off. The decoded second entry
            // is only required not to read as plugged or on.
            Srv.BT_HDD_INFORMATION[] hdd = new Srv.BT_HDD_INFORMATION[2];
            hdd[0].presence = Srv.BT_HDD_STATUS.HS_PRESENCE;
            hdd[0].power = Srv.BT_HDD_POWER.HP_POWER_ON;
            hdd[0].hd_ModelName = "HD-1000";
            hdd[1].presence = Srv.BT_HDD_STATUS.HS_ABSENCE;
            hdd[1].power = Srv.BT_HDD_POWER.HP_POWER_OFF;
            BT_HDD_INFORMATION[] gotHdd = ValbetiaTranslationDecode.Decode_HddInformation(Srv.ValbetiaTranslationEncode.Encode_HddInformation(hdd));
            Assert.Equal(BT_HDD_STATUS.BT_HDD_PLUGGED, gotHdd[0].presence);
            Assert.Equal(BT_HDD_POWER.BT_HDD_POWER_ON, gotHdd[0].power);
            Assert.NotEqual(BT_HDD_STATUS.BT_HDD_PLUGGED, gotHdd[1].presence);
            Assert.NotEqual(BT_HDD_POWER.BT_HDD_POWER_ON, gotHdd[1].power);

            Srv.BT_MCI_LD_INFORMATION[] ld = new Srv.BT_MCI_LD_INFORMATION[2];
            ld[0].state = Srv.BT_MCI_LD_STATE.PLS_FAILED;
            ld[1].state = Srv.BT_MCI_LD_STATE.PLS_OPTIMAL;
            ld[1].checkConsistency = true;
            // PLS_FAILED is expected as BT_MCI_LD_STATE_FAIL. The checkConsistency flag set on
            // ld[1] survives, while migration, which was never set, stays false.
            BT_MCI_LD_INFORMATION[] gotLd = ValbetiaTranslationDecode.Decode_LDInformation(Srv.ValbetiaTranslationEncode.Encode_LDInformation(ld));
            Assert.Equal(BT_MCI_LD_STATE.BT_MCI_LD_STATE_FAIL, gotLd[0].state);
            Assert.Equal(BT_MCI_LD_STATE.BT_MCI_LD_STATE_OPTIMAL, gotLd[1].state);
            Assert.True(gotLd[1].checkConsistency);
            Assert.False(gotLd[1].migration);

            // Fan speeds are plain numbers: the zero comes back as zero, and an empty array
            // decodes to an empty array.
            Assert.Equal(new uint[] { 1200, 0 }, ValbetiaTranslationDecode.Decode_FanSpeed(Srv.ValbetiaTranslationEncode.Encode_FanSpeed(new uint[] { 1200, 0 })));
            Assert.Empty(ValbetiaTranslationDecode.Decode_FanSpeed(Srv.ValbetiaTranslationEncode.Encode_FanSpeed(new uint[0])));
        }
    }
}
