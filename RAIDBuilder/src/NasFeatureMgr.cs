using ValbetiaSettingFileLibrary;

namespace RAIDBuilder
{
    /// <summary>
    /// The features of this model, from the feature settings file.
    /// </summary>
    class NasFeatureMgr
    {
        public bool isSupportSystemRAIDRestore()
        {
            FeatureSettingFile file = new FeatureSettingFile();
            return bool.Parse(file.getValue("SUPPORT_SYSTEM_RAID_RESTORE", "false"));
        }
    }
}
