/*
 * Collects ancillary items from the cached booking by making four passes over its itineraryInfo
 * entries, one per segmentName: RU, SUR, TU and AU. Each pass maps an entry to an Ancillary with a
 * fixed OrigID and AncillaryTypes value. Passengers come from an AssociationsConverter built on
 * that entry, and the segment association comes from its lineNumber with
 * GDSCache.AssociationsAndCharacter. IsPast is set only after the object is built, because it
 * compares DateTime.Now with dates parsed in the initializer. The result is grouped by pass rather
 * than kept in document order.
 */
using Pelvirio.ApplicationFramework.GDS.AmadeusJALRATO.Helpers;
using Pelvirio.ApplicationFramework.GDS.Transactions.BookingFile.Segments;
using Pelvirio.ApplicationFramework.Models.General;
using Pelvirio.ApplicationFramework.Models.GDS.BookingFile.Segments;
using Pelvirio.ApplicationFramework.Models.GDS.GeneralEnums;
using Pelvirio.ApplicationFramework.Shared.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;

namespace Pelvirio.ApplicationFramework.GDS.AmadeusJALRATO.Transactions.BookingFile.Segments
{
    public class AncillaryTransactions : IAncillaryTransactions
    {
        /// <summary>
        /// Returns an empty list when no entry matches. An entry whose lineNumber or quantity is
        /// not an integer throws instead of being skipped, as does one lacking the travelProduct
        /// product, boardpointDetail, companyDetail or relatedProduct status elements that every
        /// pass reads.
        /// </summary>
        public List<Ancillary> GetAncillary()
        {
            // Each entry can land in at most one pass, because the four segmentName values differ,
            // so no item is added twice.
            List<Ancillary> returnValue = new List<Ancillary>();

            #region MCO (Miscellaneous Charge Order)

            // Miscellaneous charge entries (segmentName RU) become OrigID MIS and type MCO. The
            // filter reads segmentName on every itineraryInfo, so each one needs
            // elementManagementItinerary.
            foreach (XElement itinerary in GDSCache.GDSPNR.Descendants("originDestinationDetails").Descendants("itineraryInfo").Where(ii => ii.Element("elementManagementItinerary").Element("segmentName").Value == "RU"))
            {
                XElement travelProduct = itinerary.Element("travelProduct");
                XElement itineraryFreetext = itinerary.Element("itineraryFreetext");
                XElement relatedProduct = itinerary.Element("relatedProduct");
                XElement elementManamgementItinerary = itinerary.Element("elementManagementItinerary");
                // Only the Passengers result of the converter is used; the segment association is
                // built from lineNumber instead.
                AssociationsConverter associationsConverter = new AssociationsConverter(itinerary);
                // OrigData strips all leading dashes and then all leading asterisks, so --*AB
                // gives AB but *-AB gives -AB. SubType is the text in the raw free text matched by
                // the pattern ZENMETRAConfigHelper.RegExFromSOA returns for
                // Amadeus_AncilMemoSubType. It is empty when nothing matches or there is no free
                // text. The date is converted with an empty time.
                Ancillary newAnc = new Ancillary()
                {
                    OrigID = "MIS",
                    OrigData = itineraryFreetext?.Element("longFreetext")?.Value.TrimStart('-').TrimStart('*') ?? string.Empty,
                    OrigNumber = Convert.ToInt32(elementManamgementItinerary.Element("lineNumber").Value),
                    OrigPassengerAssociation = associationsConverter.Passengers,
                    OrigSegmentAssociation = new StarString(GDSCache.AssociationsAndCharacter, elementManamgementItinerary.Element("lineNumber").Value),
                    StartDateTime = DateTimeConverter.ConvertHostFormat(travelProduct.Element("product").Element("depDate").Value, string.Empty, true, false),
                    StartPoint = travelProduct.Element("boardpointDetail").Element("cityCode").Value,
                    Status = new Status { Code = relatedProduct.Element("status").Value },
                    Vendor = new Vendor { Code = travelProduct.Element("companyDetail").Element("identification").Value },
                    AncilType = AncillaryTypes.MCO,
                    Quantity = Convert.ToInt32(relatedProduct.Element("quantity").Value),
                    SubType = itineraryFreetext != null ? Regex.Match(itineraryFreetext.Element("longFreetext").Value, ZENMETRAConfigHelper.RegExFromSOA("Amadeus_AncilMemoSubType")).Value : string.Empty
                };
                // The comparison is against local time and is strict, so an item dated exactly now
                // is not yet past.
                newAnc.IsPast = DateTime.Now > newAnc.StartDateTime;
                returnValue.Add(newAnc);
            }

            #endregion MCO (Miscellaneous Charge Order)

            #region SSR (Special service request)

            // SSR entries (segmentName SUR) become OrigID SUR and type SSR.
            foreach (XElement elCurrSSR in GDSCache.GDSPNR.Descendants("originDestinationDetails").Descendants("itineraryInfo").Where(ii => ii.Element("elementManagementItinerary").Element("segmentName").Value == "SUR"))
            {
                XElement travelProduct = elCurrSSR.Element("travelProduct");
                // OrigData for SSRs trims leading dashes and then slashes from this free text, not
                // asterisks as the MCO pass does.
                XElement itineraryFreetext = elCurrSSR.Element("itineraryFreetext");
                XElement relatedProduct = elCurrSSR.Element("relatedProduct");
                XElement elementManamgementItinerary = elCurrSSR.Element("elementManagementItinerary");
                // This subtype is null when productDetails has no identification and empty when
                // productDetails is missing. The initializer treats both alike and then falls back
                // to the free-text pattern.
                string subType = travelProduct.Element("productDetails") != null ? travelProduct.Element("productDetails").Element("identification")?.Value : String.Empty;
                AssociationsConverter associationsConverter = new AssociationsConverter(elCurrSSR);

                // The free-text fallback for the subtype is skipped when itineraryFreetext is absent,
                // so a SUR entry with neither productDetails nor free text gets an empty subtype.
                Ancillary newAnc = new Ancillary()
                {
                    OrigID = "SUR",
                    OrigData = itineraryFreetext?.Element("longFreetext")?.Value.TrimStart('-').TrimStart('/') ?? string.Empty,
                    OrigNumber = Convert.ToInt32(elementManamgementItinerary.Element("lineNumber").Value),
                    OrigPassengerAssociation = associationsConverter.Passengers,
                    OrigSegmentAssociation = new StarString(GDSCache.AssociationsAndCharacter, elementManamgementItinerary.Element("lineNumber").Value),
                    StartDateTime = DateTimeConverter.ConvertHostFormat(travelProduct.Element("product").Element("depDate").Value, travelProduct.Element("product").Element("depTime")?.Value, true, false),
                    StartPoint = travelProduct.Element("boardpointDetail").Element("cityCode").Value,
                    Status = new Status { Code = relatedProduct.Element("status").Value },
                    Vendor = new Vendor { Code = travelProduct.Element("companyDetail").Element("identification").Value },
                    AncilType = AncillaryTypes.SSR,
                    Quantity = Convert.ToInt32(relatedProduct.Element("quantity").Value),
                    SubType = string.IsNullOrEmpty(subType) ? (itineraryFreetext != null ? Regex.Match(itineraryFreetext.Element("longFreetext").Value, ZENMETRAConfigHelper.RegExFromSOA("Amadeus_AncilMemoSubType")).Value : string.Empty) : subType
                };
                // Unlike the other passes, StartDateTime here is converted from depTime as well as
                // depDate, so this check can depend on the time of day.
                newAnc.IsPast = DateTime.Now > newAnc.StartDateTime;
                returnValue.Add(newAnc);
            }

            #endregion SSR (Special service request)

            #region TICKET ONLY

            // Ticket-only entries (segmentName TU) become OrigID TOU and type TKT_ONLY. They are
            // the only items given an EndDateTime, converted from arrDate, so that element is
            // required here.
            foreach (XElement elCurrSSR in GDSCache.GDSPNR.Descendants("originDestinationDetails").Descendants("itineraryInfo").Where(ii => ii.Element("elementManagementItinerary").Element("segmentName").Value == "TU"))
            {
                XElement travelProduct = elCurrSSR.Element("travelProduct");
                XElement itineraryFreetext = elCurrSSR.Element("itineraryFreetext");
                XElement relatedProduct = elCurrSSR.Element("relatedProduct");
                XElement elementManamgementItinerary = elCurrSSR.Element("elementManagementItinerary");
                AssociationsConverter associationsConverter = new AssociationsConverter(elCurrSSR);
                Ancillary newAnc = new Ancillary()
                {
                    OrigID = "TOU",
                    OrigData = itineraryFreetext?.Element("longFreetext")?.Value.TrimStart('-') ?? string.Empty,
                    OrigNumber = Convert.ToInt32(elementManamgementItinerary.Element("lineNumber").Value),
                    OrigPassengerAssociation = associationsConverter.Passengers,
                    OrigSegmentAssociation = new StarString(GDSCache.AssociationsAndCharacter, elementManamgementItinerary.Element("lineNumber").Value),
                    StartDateTime = DateTimeConverter.ConvertHostFormat(travelProduct.Element("product").Element("depDate").Value, string.Empty, true, false),
                    StartPoint = travelProduct.Element("boardpointDetail").Element("cityCode").Value,
                    Status = new Status { Code = relatedProduct.Element("status").Value },
                    Vendor = new Vendor { Code = travelProduct.Element("companyDetail").Element("identification").Value },
                    AncilType = AncillaryTypes.TKT_ONLY,
                    Quantity = Convert.ToInt32(relatedProduct.Element("quantity").Value),
                    EndDateTime = DateTimeConverter.ConvertHostFormat(travelProduct.Element("product").Element("arrDate").Value, string.Empty, true, false)
                };
                // Past is judged on the end date, or on the start date when EndDateTime equals
                // DateTime.MinValue. For example, a start yesterday with an end tomorrow is not
                // yet past.
                newAnc.IsPast = newAnc.EndDateTime != DateTime.MinValue ? DateTime.Now > newAnc.EndDateTime : DateTime.Now > newAnc.StartDateTime;
                returnValue.Add(newAnc);
            }

            #endregion TICKET ONLY

            #region MISCELLANEOUS ANCILLARY

            // Miscellaneous ancillary entries (segmentName AU) become OrigID and type ATX.
            // EndPoint is the offpoint city code, or empty when offpointDetail is absent.
            foreach (XElement elCurrSSR in GDSCache.GDSPNR.Descendants("originDestinationDetails").Descendants("itineraryInfo").Where(ii => ii.Element("elementManagementItinerary").Element("segmentName").Value == "AU"))
            {
                XElement travelProduct = elCurrSSR.Element("travelProduct");
                XElement itineraryFreetext = elCurrSSR.Element("itineraryFreetext");
                XElement relatedProduct = elCurrSSR.Element("relatedProduct");
                XElement elementManamgementItinerary = elCurrSSR.Element("elementManagementItinerary");
                AssociationsConverter associationsConverter = new AssociationsConverter(elCurrSSR);
                Ancillary newAnc = new Ancillary()
                {
                    OrigID = "ATX",
                    OrigData = itineraryFreetext?.Element("longFreetext")?.Value.TrimStart('-') ?? string.Empty,
                    OrigNumber = Convert.ToInt32(elementManamgementItinerary.Element("lineNumber").Value),
                    OrigPassengerAssociation = associationsConverter.Passengers,
                    OrigSegmentAssociation = new StarString(GDSCache.AssociationsAndCharacter, elementManamgementItinerary.Element("lineNumber").Value),
                    StartDateTime = DateTimeConverter.ConvertHostFormat(travelProduct.Element("product").Element("depDate").Value, string.Empty, true, false),
                    StartPoint = travelProduct.Element("boardpointDetail").Element("cityCode").Value,
                    Status = new Status { Code = relatedProduct.Element("status").Value },
                    Vendor = new Vendor { Code = travelProduct.Element("companyDetail").Element("identification").Value },
                    AncilType = AncillaryTypes.ATX,
                    Quantity = Convert.ToInt32(relatedProduct.Element("quantity").Value),
                    EndPoint = travelProduct.Element("offpointDetail") != null ? travelProduct.Element("offpointDetail").Element("cityCode").Value : string.Empty
                };
                // Even with an EndPoint, this pass judges IsPast on the start date alone.
                newAnc.IsPast = DateTime.Now > newAnc.StartDateTime;
                returnValue.Add(newAnc);
            }

            #endregion MISCELLANEOUS ANCILLARY

            // All MCO items come first, then SSR, ticket-only and ATX items, each group in
            // document order.
            return returnValue;
        }
    }
}
