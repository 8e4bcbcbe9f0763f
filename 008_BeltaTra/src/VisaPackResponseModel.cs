/*
 * Carries the outcome of a visa pack submission, with Success derived from Status.
 */
namespace BeltaTra
{
    public class VisaPackResponseModel
    {
        public string Status { get; set; }
        public string SubmissionNo { get; set; }
        public string Notes { get; set; }
        public string TrackingLink { get; set; }

        public bool Success
        {
            get
            {
                // This is an exact, case-sensitive match, so "ok" or a null Status yields false.
                return Status == "OK";
            }
        }

        public string ErrorMessage { get; set; }
        public string NativeResponse { get; set; }
    }
}
