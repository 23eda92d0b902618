/*
 * A countdown counter. Reset loads the configured value, each Tick subtracts one, and Elapsed
 * turns true once the count reaches zero; the count keeps falling below zero until Reset is
 * called.
 */
namespace ZenriTec
{
    /// <summary>
    /// 1秒ごとに時間を計算する時間間隔クラス
    /// </summary>
    public class TimeInterval
    {
        #region Member variables

        private int interval;
        private int current;

        #endregion

        #region Constructor

        /// <param name="value">Interval-ms</param>
        public TimeInterval(int value)
        {
            interval = value;
            Reset();
        }

        #endregion

        #region Method

        /// <summary>
        /// Reset-Current-Interval
        /// </summary>
        public void Reset()
        {
            current = interval;
        }

        /// <summary>
        /// Current - 1
        /// </summary>
        public void Tick()
        {
            current--;
        }

        /// <summary>
        /// Interval-Count
        /// </summary>
        /// <returns></returns>
        public bool Elapsed()
        {
            // With a value of 3, three Tick calls after Reset bring current to 0 and this returns
            // true; a value of 0 or less counts as elapsed at once.
            return current <= 0;
        }

        #endregion
    }
}
