/*
 * Keeps lazily loaded XML copies of the current PNR, its fares and its e-tickets in static fields
 * that the whole process shares, along with the last structured and cryptic responses. The first
 * read of each document fills it, either from an external document if one was supplied or by
 * sending a query through GDSConnector and then reading LastStructuredResponse.RawResponse.
 * Loading or setting the PNR also reinitialises PaxSegReference. InitialiseGDSPNR clears the PNR
 * and the fares so the next read fetches them again.
 */
using Pelvirio.ApplicationFramework.GDS.AmadeusJALRATO.Helpers;
using Pelvirio.ApplicationFramework.GDS.AmadeusJALRATO.Resources;
using Pelvirio.ApplicationFramework.Models.GDS;
using System.Linq;
using System.Xml.Linq;

namespace Pelvirio.ApplicationFramework.GDS.AmadeusJALRATO
{
    public static class GDSCache
    {
        public static string AssociationsAndCharacter = ",";
        public static int MaxDaysAdvanceBooking = 360;
        private static XDocument _GDSPNR;
        private static XDocument _GDSFares;
        private static XDocument _GDSETRs;

        //External GDS PNR 
        public static XDocument ExternalGDSPNR { get; set; }
        public static XDocument GDSPNR
        {
            get
            {
                if (_GDSPNR == null)
                {
                    // An external PNR takes priority over a query, but it is copied only on the
                    // first read, so setting ExternalGDSPNR once the cache is filled has no effect
                    // until InitialiseGDSPNR clears the cache.
                    if (ExternalGDSPNR != null)
                    {
                        _GDSPNR = ExternalGDSPNR;
                    }
                    else
                    {
                        GDSConnector.SendStructuredEntry(GDSConnector.WebServicesModeOn ? XMLQueriesStandard.RetrieveCurrentPNR : JSONQueriesStandard.RetrieveCurrentPNR);
                        _GDSPNR = LastStructuredResponse.RawResponse;
                    }

                    // This runs only when the cache was empty, so PaxSegReference is rebuilt once
                    // per load and not on every read.
                    PaxSegReference.Init(_GDSPNR);
                }
                return _GDSPNR;
            }

            set
            {
                _GDSPNR = value;
                PaxSegReference.Init(value);
                // Clearing the external document means a reload after InitialiseGDSPNR queries the
                // GDS instead of reusing the old external copy.
                ExternalGDSPNR = null;
            }
        }

        //External GDS Fares 
        public static XDocument ExternalGDSFares { get; set; }
        //External GDS ETicket 
        public static XDocument ExternalGDSETickets { get; set; }

        public static XDocument GDSFares
        {
            get
            {
                if (_GDSFares == null)
                {
                    if (ExternalGDSFares != null)
                    {
                        // This read is made only for its side effect: it loads the PNR and
                        // PaxSegReference before the external fares are adopted.
                        var x = GDSPNR;
                        _GDSFares = ExternalGDSFares;
                    }
                    else if (TSTExists())
                    {
                        GDSConnector.SendStructuredEntry(GDSConnector.WebServicesModeOn ? XMLQueriesStandard.RetrieveTSTs : JSONQueriesStandard.RetrieveTSTs);
                        _GDSFares = LastStructuredResponse.RawResponse;
                    }
                    else
                    {
                        _GDSFares = new XDocument();
                    }
                }
                return _GDSFares;
            }

            set
            {
                _GDSFares = value;
                ExternalGDSFares = null;
            }
        }

        /// <summary>
        /// Checks three signs in turn and stops at the first match: any tstData element, a
        /// pnrHeaderTag whose status indicator is TST, or a long free text containing " TST " with
        /// spaces around it. Reading GDSPNR here can send a PNR query.
        /// </summary>
        public static bool TSTExists()
        {
            var tstExists = GDSPNR.Descendants("tstData").Any();

            if (!tstExists)
                tstExists = GDSPNR.Descendants("pnrHeaderTag").Any(pht => pht.Element("statusInformation").Element("indicator").Value == "TST");

            if (!tstExists)
                tstExists = GDSPNR.Descendants("freetextData").Descendants("longFreetext").Any(lft => lft.Value.Contains(" TST "));

            return tstExists;
        }

        public static XDocument GDSETRs
        {
            get
            {
                if (_GDSETRs == null)
                {
                    // In web services mode no e-ticket query is sent, and an empty document is
                    // cached.
                    if (GDSConnector.WebServicesModeOn)
                    {
                        _GDSETRs = new XDocument();
                    }
                    else
                    {
                        GDSConnector.SendStructuredEntry(GDSConnector.WebServicesModeOn ? string.Empty : JSONQueriesStandard.RetrieveETRS);
                        // Keeps only the first Bookings element, as the root of a new document; if
                        // there is none, an empty document is cached.
                        _GDSETRs = LastStructuredResponse.RawResponse.Descendants("Bookings").Any()
                            ? new XDocument(LastStructuredResponse.RawResponse.Descendants("Bookings").First())
                            : new XDocument();
                    }
                }
                return _GDSETRs;
            }
            set
            {
                _GDSETRs = value;
            }
        }

        /// <summary>
        /// This leaves the e-tickets, the external documents and the last responses as they are, so
        /// cached e-tickets survive a PNR reset.
        /// </summary>
        public static void InitialiseGDSPNR()
        {
            _GDSPNR = null;
            _GDSFares = null;

            PaxSegReference.Init(null);
        }

        public static StructuredResponse LastStructuredResponse
        {
            // Never returns null, because the first read creates and stores an empty response.
            get => _lastStructuredResponse ?? (_lastStructuredResponse = new StructuredResponse());
            set
            {
                _lastStructuredResponse = value;
            }
        }

        private static StructuredResponse _lastStructuredResponse;

        public static CrypticResponse LastCrypticResponse
        {
            get => _lastCrypticResponse ?? (_lastCrypticResponse = new CrypticResponse());
            set
            {
                _lastCrypticResponse = value;
            }
        }

        private static CrypticResponse _lastCrypticResponse;
    }
}
