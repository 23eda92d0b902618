/*
 * Holds one disk's monitored state as settable properties: connection, power, error and rebuild
 * flags, an LdNumber value, a product name, a signature and two occurrence flags.
 */
namespace ZenriTec
{
    /// <summary>
    /// Hardディスク情報
    /// </summary>
    public class HddStatus
    {
        #region Properties
        public bool Connected { get; set; }
        public bool PowerOn { get; set; }
        public bool ConnectionError { get; set; }
        public bool StatusError { get; set; }
        public bool Rebuiding { get; set; }
        public int LdNumber { get; set; }
        public string ProductName { get; set; }
        public string Signature { get; set; }

        public bool E30Occurred { get; set; }
        public bool E90Occurred { get; set; }
        #endregion

        #region Constructor

        /// <summary>
        /// Starts every flag false, LdNumber at zero and both strings empty rather than null.
        /// </summary>
        public HddStatus()
        {
            Connected = false;
            PowerOn = false;
            ConnectionError = false;
            StatusError = false;
            Rebuiding = false;
            LdNumber = 0;
            ProductName = "";
            Signature = "";
            E30Occurred = false;
            E90Occurred = false;
        }

        #endregion
    }
}
