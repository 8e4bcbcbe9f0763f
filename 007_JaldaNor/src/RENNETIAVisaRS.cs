/*
 * Gives the JSON shape of the RENNETIA visa-check reply and the Main wrapper that GetVisaCheck
 * returns. The lowercase property names bind to the JSON keys by name. Main carries Root after a
 * 200 reply, RENNETIAErrors after any other status, and the raw body in every case a response was
 * received.
 */
using System.Collections.Generic;

namespace JaldaNor
{   
    public class RENNETIAVisaRS
    {
        public class Healthentry
        {
            public string header { get; set; }
            public string content { get; set; }
            public string icon { get; set; }
        }

        public class MaxStay
        {
            public string validityName { get; set; }
            public string entryName { get; set; }
            /// <summary>
            /// These int values stay 0 when the key is missing or null.
            /// </summary>
            public int maxStayLimit { get; set; }
            public string maxStayLimitUnit { get; set; }
            public int maxStayResetLimit { get; set; }
            public string maxStayResetLimitUnit { get; set; }
        }

        public class Root
        {
            public string destination { get; set; }
            public string purpose { get; set; }
            public bool isElectronic { get; set; }
            /// <summary>
            /// Kept as a string rather than a bool; PelvirioVisa treats any value except "false"
            /// (case-insensitive) as meaning a visa is required.
            /// </summary>
            public string visarequired { get; set; }
            public List<Healthentry> healthentry { get; set; }
            public string landingurl { get; set; }
            public string purposeName { get; set; }
            public string visaCheckComments { get; set; }
            public bool embassyDirect { get; set; }
            public List<VisaChange> visaChanges { get; set; }
            public List<MaxStay> maxStay { get; set; }
        }

        public class VisaChange
        {
            public string destination { get; set; }
            public string nationality { get; set; }
            public string purposeName { get; set; }
            public bool visarequiredchangeto { get; set; }
            /// <summary>
            /// Kept as text and never parsed into a date here.
            /// </summary>
            public string changeStartDate { get; set; }
            public string content { get; set; }
        }

        public class Main
        {
            public Root Root { get; set; }
            /// <summary>
            /// Holds the body as received even when Root or RENNETIAErrors could not be filled.
            /// </summary>
            public string FullJsonResponse { get; set; }
            /// <summary>
            /// Holds "SUCCESS", "ERROR" or "NOTFOUND", or null if GetVisaCheck caught an exception.
            /// </summary>
            public string Result { get; set; }
            public List<RENNETIAErrors> RENNETIAErrors { get; set; }
        }

        /// <summary>
        /// Used both for errors parsed from a 400 body and for the single generic entry built for
        /// other statuses.
        /// </summary>
        public class RENNETIAErrors
        {
            public string name { get; set; }
            public string reason { get; set; }
        }
    }

}
