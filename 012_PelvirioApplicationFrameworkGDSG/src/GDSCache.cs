/*
 * Keeps process-wide, lazily filled XML for the current booking file and a fare view built from
 * it, plus the most recent structured and cryptic responses, all in static fields shared by every
 * caller. Reading GDSPNR sends a retrieve query through GDSConnector only when nothing is cached
 * or injected, then takes the document from LastStructuredResponse. GDSFares is derived from
 * GDSPNR on first read, so it reflects whichever booking file is cached at that moment.
 * InitialiseGDSPNR clears both caches, so the reads after it fetch and rebuild.
 */
using Pelvirio.ApplicationFramework.GDS.Galileo.Resources;
using Pelvirio.ApplicationFramework.Models.GDS;
using System;
using System.Linq;
using System.Xml.Linq;

namespace Pelvirio.ApplicationFramework.GDS.Galileo {
    // Used when a query is run in the same sort of forever
    public static class GDSCache {
        /// <summary>
        /// Null means not loaded; the getters refill these and InitialiseGDSPNR clears them.
        /// </summary>
        private static XDocument _GDSPNR;
        private static XDocument _GDSFares;
        /// <summary>
        /// The matching properties replace null with a new empty object, so readers never get null.
        /// </summary>
        private static StructuredResponse _lastStructuredResponse;
        private static CrypticResponse _lastCrypticResponse;

        public static XDocument GDSPNR {
            get {
                // Precedence is cached document, then ExternalGDSPNR, then a live fetch; once a
                // document is cached, later changes to ExternalGDSPNR are ignored until the cache
                // is cleared.
                if (_GDSPNR == null) {
                    if (ExternalGDSPNR != null) {
                        _GDSPNR = ExternalGDSPNR;
                    } else {
                        // UseLatestDFL's getter fills a null value from the DFL file check, so
                        // .Value is set here; the flag only picks which query text is sent.
                        if (GDSConnector.UseLatestDFL.Value) {
                            GDSConnector.SendStructuredEntry(XMLQueriesStandard.RetrieveCurrentBookingFileWithFares);
                        } else {
                            GDSConnector.SendStructuredEntry(XMLQueriesStandard.RetrieveCurrentBookingFileWithFares_OldDFL); //backwards compatibility
                        }
                        

                        // The send returns nothing itself; the document is read from
                        // LastStructuredResponse right after it.
                        _GDSPNR = LastStructuredResponse.RawResponse;
                    }
                }

                return _GDSPNR;
            }
            set {
                _GDSPNR = value;
                // Clearing the injected copy means a later null assignment forces a fresh fetch.
                ExternalGDSPNR = null;
            }
        }

        public static XDocument ExternalGDSPNR { get; set; }

        /// <summary>
        /// ExternalGDSPNR and ExternalGDSFares are left untouched, so if they are set the next
        /// reads return them again.
        /// </summary>
        public static void InitialiseGDSPNR() {
            _GDSPNR = null;
            _GDSFares = null;
            Comms.ConnectionName.GDSConnectionName = null;
        }

        public static XDocument GDSFares {
            get {
                if (_GDSFares == null) {
                    if (ExternalGDSFares != null) {
                        _GDSFares = ExternalGDSFares;
                    } else {
                        //at the end of the day, we just don't want to mess up the PNR!
                        //inpvtfareinfo and additionalfareinfo are the oddballs here at the same 
                        //level as fareinfogroup that need to be in there
                        XDocument tempFareStore = XDocument.Parse("<StoredFares></StoredFares>");

                        // Quotes with any ErrText descendant are skipped; each FareNumInfo in the
                        // rest starts one fare group.
                        foreach (XElement storedQuote in GDSPNR.Descendants("DocProdDisplayStoredQuote").Where(f => !f.Descendants("ErrText").Any()).Descendants("FareNumInfo")) {
                            // The constructor deep-copies the FareNumInfo, so adding to the group
                            // leaves the cached PNR unchanged.
                            XElement fareGroup = new XElement(storedQuote);
                            // A fare's data is the run of siblings up to the next FareNumInfo;
                            // e.g. FareNumInfo, GenQuoteDetails, X, AssocSegs gives a group
                            // holding GenQuoteDetails (with X inside it) and AssocSegs.
                            foreach (XElement fareElement in storedQuote.ElementsAfterSelf().TakeWhile(e => e.Name != "FareNumInfo")) {
                                if (fareElement.Name == "GenQuoteDetails"
                                    || fareElement.Name == "AssocPsgrs"
                                    || fareElement.Name == "AssocSegs"
                                    || fareElement.Name == "PlatingAirVMod"
                                    || fareElement.Name == "DocumentSelect"
                                    || fareElement.Name == "AdditionalPsgrFareInfo"
                                    || fareElement.Name == "AdditionalFareInfo"
                                    || fareElement.Name == "InPvtFareInfo"
                                    || fareElement.Name == "StoredQuoteModifier") {
                                    // Adding an element that already has a parent adds a copy, so
                                    // the PNR keeps its element.
                                    fareGroup.Add(fareElement);
                                    continue;
                                }

                                // Last throws InvalidOperationException if no GenQuoteDetails has
                                // been added to this group yet.
                                fareGroup.Descendants("GenQuoteDetails").Last().Add(fareElement);
                            }

                            tempFareStore.Element("StoredFares").Add(fareGroup);
                        }

                        // With no qualifying quotes this is an empty StoredFares root, not null,
                        // so the build is not repeated.
                        _GDSFares = tempFareStore;
                    } 
                }

                return _GDSFares;
            }
            set {
                _GDSFares = value;
                ExternalGDSFares = null;
            }
        }

        public static XDocument ExternalGDSFares { get; set; }
        public static XDocument ExternalGDSETickets { get; set; }

        public static StructuredResponse LastStructuredResponse {
            get {
                if (_lastStructuredResponse == null) {
                    _lastStructuredResponse = new StructuredResponse();
                }
                return _lastStructuredResponse;
            }
            set { _lastStructuredResponse = value; }
        }

        public static CrypticResponse LastCrypticResponse {
            get {
                if (_lastCrypticResponse == null) {
                    _lastCrypticResponse = new CrypticResponse();
                }
                return _lastCrypticResponse;
            }
            set { _lastCrypticResponse = value; }
        }

        public static String AssociationsAndCharacter = ".";
        public static int MaxDaysAdvanceBooking = 330;
    }
}
