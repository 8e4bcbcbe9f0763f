/*
 * Holds the ECN, integrator code and the two access keys as plain settable strings; the empty
 * constructor leaves every value null until assigned.
 */
namespace Pelvirio.ApplicationFramework.Models.eNett
{
    public class eNettCredentials
    {
        #region Public Methods
        public eNettCredentials()
        {
        } 
        #endregion

        #region Properties

        public string ECN { get; set; }

        public string IntegratorCode { get; set; }

        public string IntegratorAccessKey { get; set; }

        public string ClientAccessKey { get; set; }
        #endregion
    }
}
