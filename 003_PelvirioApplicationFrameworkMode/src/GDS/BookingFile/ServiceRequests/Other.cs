/*
 * Holds a free-form service request with its own code, kind and text, on top of the base vendor,
 * status and count.
 */
namespace Pelvirio.ApplicationFramework.Models.GDS.BookingFile.ServiceRequests
{
    public class Other : ServiceRequest
    {
        #region Properties

        public string Code { get; set; }
        public string Kind { get; set; }
        public string Text { get; set; }
        private string _codeDecoded = string.Empty;

        #endregion Properties
    }
}
