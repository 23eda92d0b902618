/*
 * Holds one countdown per monitored item, each started from its value in the settings. Keeping
 * them in a list lets one call tick or reset them all. Callers read the public fields to check or
 * reset a single item.
 */
using System.Collections.Generic;
using LorreRio;
using ValbetiaSettingFileLibrary;
using ValbetiaTranslationLibrary;

namespace ZenriTec
{
    /// <summary>
    /// Monitoring時間の定義
    /// </summary>
    public class MonitoringIntervals
    {
        #region Member variables

        /// <summary>
        /// Holds the same objects as the public fields, so a field reassigned after construction
        /// would no longer be ticked or reset here.
        /// </summary>
        private List<TimeInterval> intervals = new List<TimeInterval>();
        public TimeInterval Temperature;
        public TimeInterval FanSpeed;
        public TimeInterval HddStatus;
        public TimeInterval HddConnection;
        public TimeInterval Psu;
        #endregion

        #region Constructor

        public MonitoringIntervals()
        {
            Temperature = new TimeInterval(ValbetiaSettingFileMicon.items.interval.temperature);
            FanSpeed = new TimeInterval(ValbetiaSettingFileMicon.items.interval.fanSpeed);
            this.HddStatus = new TimeInterval(ValbetiaSettingFileMicon.items.interval.hddStatus);
            HddConnection = new TimeInterval(ValbetiaSettingFileMicon.items.interval.hddConnection);
            Psu = new TimeInterval(ValbetiaSettingFileMicon.items.interval.psu);

            intervals.Add(Temperature);
            intervals.Add(FanSpeed);
            intervals.Add(this.HddStatus);
            intervals.Add(HddConnection);
            intervals.Add(Psu);
        }

        #endregion

        #region Method

        /// <summary>
        /// すべてのリセット
        /// </summary>
        public void ResetAll()
        {
            // Restarts every countdown from its configured value.
            intervals.ForEach(i => i.Reset());
        }

        /// <summary>
        /// 全てTick
        /// </summary>
        public void Tick()
        {
            // Counts down all five items by one at once; each field's Elapsed then shows whether
            // its item is due.
            intervals.ForEach(i => i.Tick());
        }

        #endregion
    }
}
