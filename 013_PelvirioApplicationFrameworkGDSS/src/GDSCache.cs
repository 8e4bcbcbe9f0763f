/*
 * Holds process-wide static copies of the current Sabre reservation XML, its first price quote,
 * the last structured and cryptic responses, and the XML namespaces used to query them. GDSPNR is
 * filled on first read, either from an externally supplied document or by sending a retrieve
 * request through GDSConnector and taking the raw reply from LastStructuredResponse. GDSFares is
 * cut out of GDSPNR, so a first read of fares can trigger the reservation fetch. InitialiseGDSPNR
 * drops both cached documents so the next reads rebuild them. The namespace and last-response
 * getters build a default when their field is null, so they never return null.
 */
using Pelvirio.ApplicationFramework.GDS.Sabre.Resources;
using Pelvirio.ApplicationFramework.Models.GDS;
using System;
using System.Linq;
using System.Xml.Linq;

namespace Pelvirio.ApplicationFramework.GDS.Sabre
{
    /// <summary>
    /// Caching to minimise chance of repeated GDS calls
    /// </summary>
    public class GDSCache
    {
        /// <summary>
        /// PNR XML
        /// </summary>
        private static XDocument _GDSPNR;

        /// <summary>
        /// PNR Fares XML
        /// </summary>
        private static XDocument _GDSFares;

        /// <summary>
        /// Holds a reference to the last structured gds response received
        /// </summary>
        private static StructuredResponse _lastStructuredResponse;

        /// <summary>
        /// Holds a reference to the last cryptic gds response received
        /// </summary>
        private static CrypticResponse _lastCrypticResponse;

        /// <summary>
        /// SOAP Envelope
        /// </summary>
        private static XNamespace _snsEnvelope;

        /// <summary>
        /// GetPNRRequest/Response
        /// </summary>
        private static XNamespace _snsGetRes;

        /// <summary>
        /// OpenPNRSpecialRequest/Response
        /// </summary>
        private static XNamespace _snsOpenRes;

        /// <summary>
        /// Price quote ticketing namespace
        /// </summary>
        private static XNamespace _snsOpenResPQTkt;

        /// <summary>
        /// Cryptic
        /// </summary>
        private static XNamespace _snsCryptic;

        /// <summary>
        /// Namespace for 2011
        /// </summary>
        private static XNamespace _sns2011;

        /// <summary>
        /// Stateful Transaction List namespace
        /// </summary>
        private static XNamespace _snsSuccessSTL;

        /// <summary>
        /// Stateful Transaction List payload namespace
        /// </summary>
        private static XNamespace _snsSuccessSTLPayload;

        /// <summary>
        /// Hotel Get Hotel Details namespace, mainly used for hotel room issues
        /// </summary>
        private static XNamespace _snsHtlGetDetailsVersion5;

        /// <summary>
        /// Namespace for GetVehPolicyRQ
        /// </summary>
        private static XNamespace _snsGetVehPolicyV1;

        /// <summary>
        /// EDoc namespace
        /// </summary>
        private static XNamespace _snsEDoc;

        /// <summary>
        /// Backing field for SNSSuccessEDocSTL; null until the getter or setter assigns it.
        /// </summary>
        private static XNamespace _snsSuccessEDocSTL;

        /// <summary>
        /// Get/Set GDSPNR
        /// </summary>
        public static XDocument GDSPNR
        {
            get
            {
                // A null field means nothing is cached, either on first use or after
                // InitialiseGDSPNR or an assignment of null, so each such read rebuilds the
                // document.
                if (_GDSPNR == null)
                {
                    // A document supplied from outside wins over a live fetch. It stays in
                    // ExternalGDSPNR after being copied, so it is reused again after every
                    // InitialiseGDSPNR until something assigns GDSPNR.
                    if (ExternalGDSPNR != null)
                    {
                        _GDSPNR = ExternalGDSPNR;
                    }
                    else
                    {
                        // String.Format fills its placeholders by index, so the template must
                        // expect the token, the IPCC and the current local time in that order. The
                        // time is written with a literal Z suffix.
                        GDSConnector.SendStructuredEntry(String.Format(XMLQueriesStandard.RetrievePNR_Current_GetReservation_v1_19_0, GDSConnector.SecurityToken, GDSConnector.IPCC, DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ssZ")));
                        // Takes whatever LastStructuredResponse holds once the send returns. If
                        // nothing has been stored there, its getter yields a fresh
                        // StructuredResponse and this reads that object's RawResponse.
                        GDSCache._GDSPNR = LastStructuredResponse.RawResponse;
                    }
                }

                // The cached document is returned as is, so callers that edit it change what every
                // later reader sees.
                return GDSCache._GDSPNR;
            }
            set
            {
                // Assigning null clears the cache, so the next read fetches again.
                GDSCache._GDSPNR = value;
                // Clearing the external copy means a later InitialiseGDSPNR followed by a read
                // goes to the GDS instead of falling back to a stale external document. For
                // example, after ExternalGDSPNR = A, then GDSPNR = B, then InitialiseGDSPNR, the
                // next read sends a retrieve request instead of returning A.
                ExternalGDSPNR = null;
            }
        }

        /// <summary>
        /// External GDSPNR
        /// </summary>
        public static XDocument ExternalGDSPNR { get; set; }

        /// <summary>
        /// Initialise GDSPNR
        /// </summary>
        public static void InitialiseGDSPNR()
        {
            // Fares are derived from the reservation, so both are dropped together to keep them
            // from describing different bookings. ExternalGDSPNR and ExternalGDSFares are left as
            // they are, so the next reads reuse them if set.
            _GDSPNR = null;
            _GDSFares = null;
        }

        /// <summary>
        /// Get/Set GDSFares
        /// </summary>
        public static XDocument GDSFares
        {
            get
            {
                if (_GDSFares == null)
                {
                    if (ExternalGDSFares != null)
                    {
                        // As with GDSPNR, the external copy takes priority and is kept after
                        // copying.
                        _GDSFares = ExternalGDSFares;
                    }
                    else
                    {
                        // Reading GDSPNR here may itself send a retrieve request if no reservation
                        // is cached. The search looks for PriceQuoteInfo elements in the ticketing
                        // namespace under PriceQuote elements in the open-reservation namespace,
                        // and any namespace change through the setters alters what is found.
                        var fares = GDSPNR.Descendants(SNSOpenRes + "PriceQuote").Descendants(SNSOpenResPQTkt + "PriceQuoteInfo");

                        if (fares.Any())
                        {
                            // Re-parsing the element's text produces a standalone document with
                            // PriceQuoteInfo as its root, detached from the reservation tree. Only
                            // the first match is kept when several price quotes exist.
                            _GDSFares = XDocument.Parse(fares.First().ToString());
                        }
                        else
                        {
                            // With no price quote, an empty root without a namespace is cached, so
                            // lookups in the ticketing namespace on it find nothing. Because the
                            // field is now non-null, the reservation is not searched again until
                            // the cache is reset.
                            _GDSFares = XDocument.Parse("<PriceQuoteInfo/>");
                        }
                    }
                }

                // Stays cached until InitialiseGDSPNR or an assignment, even if GDSPNR is replaced
                // directly through its setter.
                return GDSCache._GDSFares;
            }
            set
            {
                GDSCache._GDSFares = value;
                // Same rule as the GDSPNR setter: an explicit value discards the external copy.
                ExternalGDSFares = null;
            }
        }

        /// <summary>
        /// External GDSFares
        /// </summary>
        public static XDocument ExternalGDSFares { get; set; }

        /// <summary>
        /// External GDSETickets
        /// </summary>
        public static XDocument ExternalGDSETickets { get; set; }

        /// <summary>
        /// Get/Set LastStructuredResponse
        /// </summary>
        public static StructuredResponse LastStructuredResponse
        {
            get
            {
                if (_lastStructuredResponse == null)
                {
                    // Creates an empty response on demand, so callers such as GDSExceptions never
                    // receive null, even before any GDS call or after null is assigned.
                    _lastStructuredResponse = new StructuredResponse();
                }

                return _lastStructuredResponse;
            }
            set { _lastStructuredResponse = value; }
        }

        /// <summary>
        /// Get/Set LastCrypticResponse
        /// </summary>
        public static CrypticResponse LastCrypticResponse
        {
            get
            {
                if (_lastCrypticResponse == null)
                {
                    // Same lazy default as the structured response.
                    _lastCrypticResponse = new CrypticResponse();
                }

                return _lastCrypticResponse;
            }
            set { _lastCrypticResponse = value; }
        }

        /// <summary>
        /// Get/Set SNSEnvelope
        /// </summary>
        public static XNamespace SNSEnvelope
        {
            get
            {
                if (_snsEnvelope == null)
                {
                    // Each namespace getter follows this pattern: build the default on first read,
                    // let callers replace it through the setter, and restore the default on the
                    // next read if null is assigned.
                    _snsEnvelope = XNamespace.Get("http://schemas.xmlsoap.org/soap/envelope/");
                }

                return _snsEnvelope;
            }
            set { _snsEnvelope = value; }
        }

        /// <summary>
        /// Get/Set SNSGetRes
        /// </summary>
        public static XNamespace SNSGetRes
        {
            get
            {
                if (_snsGetRes == null)
                {
                    _snsGetRes = XNamespace.Get("http://webservices.sabre.com/pnrbuilder/v1_19");
                }

                return _snsGetRes;
            }
            set { _snsGetRes = value; }
        }

        /// <summary>
        /// Get/Set SNSOpenRes
        /// </summary>
        public static XNamespace SNSOpenRes
        {
            get
            {
                if (_snsOpenRes == null)
                {
                    _snsOpenRes = XNamespace.Get("http://services.sabre.com/res/or/v1_14");
                }

                return _snsOpenRes;
            }
            set { _snsOpenRes = value; }
        }

        /// <summary>
        /// Get/Set SNSOpenResPQTkt
        /// </summary>
        public static XNamespace SNSOpenResPQTkt
        {
            get
            {
                if (_snsOpenResPQTkt == null)
                {
                    _snsOpenResPQTkt = XNamespace.Get("http://www.sabre.com/ns/Ticketing/pqs/1.0");
                }

                return _snsOpenResPQTkt;
            }
            set { _snsOpenResPQTkt = value; }
        }

        /// <summary>
        /// Get/Set SNSCryptic
        /// </summary>
        public static XNamespace SNSCryptic
        {
            get
            {
                if (_snsCryptic == null)
                {
                    // Shares its URI with SNS2011, so the two properties give equal namespaces
                    // until one is reassigned.
                    _snsCryptic = XNamespace.Get("http://webservices.sabre.com/sabreXML/2011/10");
                }

                return _snsCryptic;
            }
            set { _snsCryptic = value; }
        }

        /// <summary>
        /// Get/Set SNS2011
        /// </summary>
        public static XNamespace SNS2011
        {
            get
            {
                if (_sns2011 == null)
                {
                    _sns2011 = XNamespace.Get("http://webservices.sabre.com/sabreXML/2011/10");
                }

                return _sns2011;
            }
            set { _sns2011 = value; }
        }

        /// <summary>
        /// Get/Set SNSSuccessSTL
        /// </summary>
        public static XNamespace SNSSuccessSTL
        {
            get
            {
                if (_snsSuccessSTL == null)
                {
                    // Used together with SNSSuccessSTLPayload, which has its own separate URI.
                    _snsSuccessSTL = XNamespace.Get("http://services.sabre.com/STL/v01");
                }

                return _snsSuccessSTL;
            }
            set { _snsSuccessSTL = value; }
        }

        /// <summary>
        /// Get/Set SNSSuccessSTLPayload
        /// </summary>
        public static XNamespace SNSSuccessSTLPayload
        {
            get
            {
                if (_snsSuccessSTLPayload == null)
                {
                    _snsSuccessSTLPayload = XNamespace.Get("http://services.sabre.com/STL_Payload/v02_02");
                }

                return _snsSuccessSTLPayload;
            }
            set { _snsSuccessSTLPayload = value; }
        }

        /// <summary>
        /// Get/Set SNSHtlGetDetailsVersion5
        /// </summary>
        public static XNamespace SNSHtlGetDetailsVersion5
        {
            get
            {
                if (_snsHtlGetDetailsVersion5 == null)
                {
                    _snsHtlGetDetailsVersion5 = XNamespace.Get("http://services.sabre.com/hotel/details/v5_0_0");
                }

                return _snsHtlGetDetailsVersion5;
            }
            set { _snsHtlGetDetailsVersion5 = value; }
        }

        /// <summary>
        /// Get/Set SNSGetVehPolicyV1
        /// </summary>
        public static XNamespace SNSGetVehPolicyV1
        {
            get
            {
                if (_snsGetVehPolicyV1 == null)
                {
                    _snsGetVehPolicyV1 = XNamespace.Get("http://services.sabre.com/car/policy/v1");
                }

                return _snsGetVehPolicyV1;
            }
            set { _snsGetVehPolicyV1 = value; }
        }

        /// <summary>
        /// Get/Set SNSEDoc
        /// </summary>
        public static XNamespace SNSEDoc
        {
            get
            {
                if (_snsEDoc == null)
                {
                    _snsEDoc = XNamespace.Get("http://www.sabre.com/ns/Ticketing/EDoc");
                }

                return _snsEDoc;
            }
            set { _snsEDoc = value; }
        }

        /// <summary>
        /// Get/Set SNSSuccessEDocSTL
        /// </summary>
        public static XNamespace SNSSuccessEDocSTL
        {
            get
            {
                if (_snsSuccessEDocSTL == null)
                {
                    // Separate from SNSEDoc. The two URIs differ only in their final path segment.
                    _snsSuccessEDocSTL = XNamespace.Get("http://www.sabre.com/ns/Ticketing/EDocStl");
                }

                return _snsSuccessEDocSTL;
            }
            set { _snsSuccessEDocSTL = value; }
        }

        /// <summary>
        /// A public mutable static field, so any caller can change the value for the whole process.
        /// </summary>
        public static string AssociationsAndCharacter = "/";

        /// <summary>
        /// Also a public mutable static shared by the whole process, set to 300 by default.
        /// </summary>
        public static int MaxDaysAdvanceBooking = 300;
    }
}
