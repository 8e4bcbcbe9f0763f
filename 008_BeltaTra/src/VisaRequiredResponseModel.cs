/*
 * Holds the answer on whether a visa is needed, with the raw response text and a VisaAPIModel of
 * request details attached.
 */
namespace BeltaTra
{
    public class VisaRequiredResponseModel
    {
        public string result{ get; set; }
        /// <summary>
        /// These flags default to false when never set.
        /// </summary>
        public bool visaRequired { get; set; }
        public bool visaElectronic { get; set; }
        public bool embassyDirect { get; set; }
        public string visaComment { get; set; }
        public string errorLog { get; set; }

        public string RENNETIAAgentWebURL { get; set; }
        public string RENNETIALandingURL { get; set; }

        public string NativeResponse { get; set; }
        public VisaAPIModel RequestDetails { get; set; }
    }
}
