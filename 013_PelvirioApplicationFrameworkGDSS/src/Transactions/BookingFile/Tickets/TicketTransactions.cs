/*
 * Reads ticket data for the booking file held in GDSCache.GDSPNR and returns ticket numbers, full
 * ticket records and the booking file's ticketing arrangement. GetTicketNumbers scans the booking
 * file's ticketing entries and ties each ticket to a passenger and to segments. GetTickets then
 * looks each number up: first in cached external-GDS e-ticket documents, then through an
 * electronic-document request, then through a coupon request. Whichever response is used is parsed
 * into a Ticket with coupons, price, taxes, endorsements, payment and exchange data. Both parsers
 * match coupons and names against flights, passengers and stored fares held in static, lazily
 * loaded lists, so every instance shares them; the public lookup entry points replace or clear
 * these lists before each run.
 */
using Pelvirio.ApplicationFramework.GDS.Sabre.Helpers;
using Pelvirio.ApplicationFramework.GDS.Sabre.Transactions.BookingFile.Fares;
using Pelvirio.ApplicationFramework.GDS.Sabre.Transactions.BookingFile.Segments;
using Pelvirio.ApplicationFramework.GDS.Transactions.BookingFile.Tickets;
using Pelvirio.ApplicationFramework.Models.GDS.BookingFile.Fares;
using Pelvirio.ApplicationFramework.Models.GDS.BookingFile.Tickets;
using Pelvirio.ApplicationFramework.Shared.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Pelvirio.ApplicationFramework.Models.GDS.BookingFile;
using Pelvirio.ApplicationFramework.Models.GDS.BookingFile.Segments;
using Pelvirio.ApplicationFramework.Models.General;
using Pelvirio.ApplicationFramework.GDS.Sabre.Resources;

namespace Pelvirio.ApplicationFramework.GDS.Sabre.Transactions.BookingFile.Tickets
{
    /// <summary>
    /// Apart from the interface methods, every member is static and reads GDSCache or the shared
    /// static lists, so instances carry no state of their own.
    /// </summary>
    public class TicketTransactions : ITicketTransactions
    {
        #region Private Class
        /// <summary>
        /// Flights for the booking file, shared by all instances because the field is static. Null
        /// means not yet loaded, and the Flights property fills it on first read. GetTickets may
        /// set it to a caller-supplied list instead.
        /// </summary>
        private static List<Pelvirio.ApplicationFramework.Models.GDS.BookingFile.Segments.Flight> _flights;
        /// <summary>
        /// Passengers for the booking file, shared by all instances. Null means the Passengers
        /// property loads them on first read. GetTickets may install a caller-supplied list here.
        /// </summary>
        private static List<Pelvirio.ApplicationFramework.Models.GDS.BookingFile.Passenger> _passengers;
        /// <summary>
        /// Stored fares derived from the current passengers and flights. Both lookup entry points
        /// clear this field, so it is rebuilt against whatever flights and passengers are current
        /// at that point.
        /// </summary>
        private static List<StoredFare> _fares;

        /// <summary>
        /// Loads the detailed flight list the first time it is read while _flights is null. Later
        /// reads reuse the same list until an entry point clears or replaces the field. Both coupon
        /// builders match every ticket coupon against this list.
        /// </summary>
        private static List<Pelvirio.ApplicationFramework.Models.GDS.BookingFile.Segments.Flight> Flights
        {
            get
            {
                if (_flights == null)
                {
                    FlightTransactions ft = new FlightTransactions();
                    _flights = ft.GetFlightsFromBookingFileDetailed();
                }

                return _flights;
            }
        }

        /// <summary>
        /// Loads passengers on first read while _passengers is null. Both response parsers resolve
        /// ticket names and passenger associations against this list.
        /// </summary>
        private static List<Pelvirio.ApplicationFramework.Models.GDS.BookingFile.Passenger> Passengers
        {
            get
            {
                if (_passengers == null)
                {
                    _passengers = new PassengerTransactions().GetPassengers();
                }

                return _passengers;
            }
        }

        /// <summary>
        /// Builds stored fares on first use. Reading Passengers and Flights here triggers their own
        /// lazy loads first, so the fares reflect the same flights and passengers the coupons are
        /// matched against. Only the coupon-request coupon builder reads this list.
        /// </summary>
        private static List<StoredFare> Fares
        {
            get
            {
                if (_fares == null)
                {
                    _fares = new FareTransactions() { Passengers = Passengers, Flights = Flights }.GetStoredFares(Flights);
                }

                return _fares;
            }
        }
        #endregion

        /// <summary>
        /// Pulls a list of all eTicket numbers from the booking file.
        /// This does not bring back any of the actual details, which are done in another method.
        /// </summary>
        /// <returns>The ticket numbers, with the passenger (via OrigPassengerAssociation) and segments each ticket belongs to.</returns>
        public List<TicketNumber> GetTicketNumbers()
        {
            List<TicketNumber> retList = new List<TicketNumber>();

            // Holds every TicketDetails entry in the booking file's ticketing info. The loop below
            // keeps only TE and TO entries. The void and refund lookups later search this same
            // unfiltered sequence.
            var tchNodes = GDSCache.GDSPNR.Descendants(GDSCache.SNSGetRes + "PassengerReservation").Elements(GDSCache.SNSGetRes + "TicketingInfo").Elements(GDSCache.SNSGetRes + "TicketDetails");
            // Only entries whose TransactionIndicator is TE or TO produce tickets. TV and TR
            // entries are read solely as void and refund marks for a ticket found here.
            foreach (var tchNode in tchNodes?.Where(td => (td.Element(GDSCache.SNSGetRes + "TransactionIndicator").Value == "TE" || td.Element(GDSCache.SNSGetRes + "TransactionIndicator").Value == "TO")))
            {
                var eTicketInfo = tchNode.Element(GDSCache.SNSGetRes + "TicketNumber").Value;

                // A configured pattern splits the raw TicketNumber text into the named groups
                // AirlineCode, TicketNumber and the optional Conjunction. Text that fails to match
                // is skipped and adds nothing to the result.
                var eMatch = Regex.Match(eTicketInfo, ZENMETRAConfigHelper.RegExFromSOA("Sabre_ETicketNumbers"));
                if (eMatch.Success)
                {
                    // When the Conjunction group did not capture, the conjunction end range falls
                    // back to an empty string, so it is never null. Status and the short passenger
                    // name are optional and may be null.
                    TicketNumber newTicket = new TicketNumber
                    {
                        AirlineTicketCode = eMatch.Groups["AirlineCode"].Value,
                        TicketTenDigitNumber = eMatch.Groups["TicketNumber"].Value,
                        TicketConjunctionEndRange = eMatch.Groups["Conjunction"].Success ? eMatch.Groups["Conjunction"].Value : string.Empty,
                        TicketNumberStatusInternalUseOnly = tchNode.Element(GDSCache.SNSGetRes + "Status")?.Value,
                        SabreShortPaxNameOnTicket = tchNode.Element(GDSCache.SNSGetRes + "PassengerName")?.Value
                    };
                    // Holds audit data for the issuing entry itself; its Timestamp goes through
                    // the host-format converter. The void and refund flags found below are written
                    // onto this same object before it is attached to the ticket.
                    TicketActionDetails details = new TicketActionDetails
                    {
                        ID = tchNode.Attribute("id")?.Value,
                        Index = tchNode.Attribute("index")?.Value,
                        TransactionIndicator = tchNode.Element(GDSCache.SNSGetRes + "TransactionIndicator")?.Value,
                        AgencyLocation = tchNode.Element(GDSCache.SNSGetRes + "AgencyLocation")?.Value,
                        AgentSine = tchNode.Element(GDSCache.SNSGetRes + "AgentSine")?.Value,
                        TimeStamp = DateTimeConverter.ConvertHostFormat(tchNode.Element(GDSCache.SNSGetRes + "Timestamp")?.Value),
                        Status = tchNode.Element(GDSCache.SNSGetRes + "Status")?.Value
                    };

                    //now check for void / refund
                    var vtnd = tchNodes.Where(td => (td.Element(GDSCache.SNSGetRes + "TransactionIndicator").Value == "TV" && td.Element(GDSCache.SNSGetRes + "TicketNumber").Value == newTicket.FullTicketNumber)).FirstOrDefault();
                    // A TV entry whose TicketNumber equals this ticket's FullTicketNumber marks
                    // the ticket as voided. Only the first such entry supplies the void time.
                    if (vtnd != null)
                    {
                        details.VoidIndicator = true;
                        details.VoidTimeStamp = DateTimeConverter.ConvertHostFormat(vtnd.Element(GDSCache.SNSGetRes + "Timestamp")?.Value);
                    }

                    // Refunds are found the same way, using TR. The two lookups are independent,
                    // so one ticket can carry both a void mark and a refund mark.
                    var rtnd = tchNodes.Where(td => (td.Element(GDSCache.SNSGetRes + "TransactionIndicator").Value == "TR" && td.Element(GDSCache.SNSGetRes + "TicketNumber").Value == newTicket.FullTicketNumber)).FirstOrDefault();
                    if (rtnd != null)
                    {
                        details.RefundedIndicator = true;
                        details.RefundedTimeStamp = DateTimeConverter.ConvertHostFormat(rtnd.Element(GDSCache.SNSGetRes + "Timestamp")?.Value);
                    }

                    newTicket.TicketActionDetails = details;

                    //find any name nodes
                    var pNameNodes = GDSCache.GDSPNR.Descendants(GDSCache.SNSGetRes + "PassengerReservation").Descendants(GDSCache.SNSGetRes + "Passengers").Descendants(GDSCache.SNSGetRes + "Passenger").Where(pn => pn.Descendants(GDSCache.SNSGetRes + "TicketingInfo").Descendants(GDSCache.SNSGetRes + "TicketDetails").Where(tr => tr.Element(GDSCache.SNSGetRes + "TicketNumber") != null && (tr.Element(GDSCache.SNSGetRes + "TicketNumber").Value == eTicketInfo)).Any());
                    // The passenger is the first one whose own ticketing info lists the raw ticket
                    // text exactly. Only this path also supplies the passenger type; the
                    // special-request fallback below does not.
                    if (pNameNodes.Any())
                    {
                        // The association is built from the passenger's nameAssocId attribute. The
                        // response parsers later compare it with each passenger's
                        // OrigPassengerAssociation to pick the name to show.
                        newTicket.OrigPassengerAssociation = new StarString(GDSCache.AssociationsAndCharacter, pNameNodes.First().Attribute("nameAssocId")?.Value);
                        newTicket.TicketPassengerType = pNameNodes.First().Attribute("passengerType")?.Value;
                    }
                    else
                    {
                        //otherwise look for the ticket number in the passenger's TKNE special requests
                        var gsrNameNodes = GDSCache.GDSPNR.Descendants(GDSCache.SNSGetRes + "PassengerReservation").Descendants(GDSCache.SNSGetRes + "Passengers").Descendants(GDSCache.SNSGetRes + "Passenger").Where(pn => pn.Descendants(GDSCache.SNSGetRes + "SpecialRequests").Descendants(GDSCache.SNSGetRes + "GenericSpecialRequest").Where(gsr => (gsr.Element(GDSCache.SNSGetRes + "Code")?.Value == "TKNE") && gsr.Element(GDSCache.SNSGetRes + "TicketNumber") != null && gsr.Element(GDSCache.SNSGetRes + "TicketNumber").Value.Contains(eTicketInfo)).Any());
                        // The special-request fallback uses Contains rather than equality, so a
                        // TKNE request whose text embeds the ticket number among other characters
                        // still matches. When neither path finds a passenger,
                        // UnMatchedOrigPassengers is set and no association is assigned here. The
                        // parsers then take the name from the ticket image.
                        if (gsrNameNodes.Any())
                            newTicket.OrigPassengerAssociation = new StarString(GDSCache.AssociationsAndCharacter, gsrNameNodes.First().Attribute("nameAssocId")?.Value);
                        else
                            newTicket.UnMatchedOrigPassengers = true;
                    }

                    //figure out the segment associations
                    IEnumerable<XElement> segs = GDSCache.GDSPNR.Descendants(GDSCache.SNSGetRes + "PassengerReservation").Descendants(GDSCache.SNSGetRes + "Segments").Descendants(GDSCache.SNSGetRes + "Segment").Elements(GDSCache.SNSGetRes + "Air").Where(a => a.Descendants(GDSCache.SNSGetRes + "SegmentSpecialRequests").Descendants(GDSCache.SNSGetRes + "GenericSpecialRequest").Where(ssr => ssr.Element(GDSCache.SNSGetRes + "Code") != null && ssr.Element(GDSCache.SNSGetRes + "Code").Value == "TKNE" && ssr.Element(GDSCache.SNSGetRes + "TicketNumber") != null && ssr.Element(GDSCache.SNSGetRes + "TicketNumber")?.Value == eTicketInfo).Any()); ;
                    // Segments are the air segments that carry a TKNE segment request whose
                    // TicketNumber equals the raw ticket text exactly, and each one contributes
                    // its sequence attribute. For example, matches on sequences 2 and 3 give a
                    // StarString built from the list 2, 3. With no match, UnMatchedOrigSegments is
                    // set instead.
                    if (segs.Any())
                    {
                        List<string> segLocs = new List<string>();
                        foreach (XElement seg in segs)
                        {
                            segLocs.Add(seg.Attribute("sequence")?.Value);
                        }
                        newTicket.OrigSegmentAssociation = new StarString(GDSCache.AssociationsAndCharacter, segLocs);
                    }
                    else
                        newTicket.UnMatchedOrigSegments = true;

                    // Only regex-matched TE or TO entries reach the list, and they keep the
                    // booking file's order.
                    retList.Add(newTicket);
                }
            }

            return retList;
        }

        public List<TicketSimple> GetTicketsSimple()
        {
            return new List<TicketSimple>();
        }

        /// <summary>
        /// Passes null for both lists, so the lazy properties load flights and passengers from the
        /// booking file.
        /// </summary>
        public List<Ticket> GetTickets()
        {
            return GetTickets(null, null);
        }
        /// <summary>
        /// Installs the supplied flights and passengers into the shared static fields. A null
        /// argument leaves that field null, so its property loads it from the booking file on first
        /// read. Fares are always cleared because they depend on both lists. The fields are not
        /// restored afterwards, so later calls on any instance see these lists until another entry
        /// point replaces them.
        /// </summary>
        public List<Ticket> GetTickets(List<Flight> flights, List<Passenger> passengers)
        {
            _passengers = passengers;
            _flights = flights;
            _fares = null;

            List<Ticket> retList = new List<Ticket>();

            // Looks up each ticket number once, in GetTicketNumbers order. Each lookup may send up
            // to two host requests.
            GetTicketNumbers().ForEach(item => retList.Add(GetTicketSpecificNumber(item)));

            return retList;
        }

        /// <summary>
        /// Clears all shared lists so they are reloaded from the booking file. The string must be
        /// at least three characters: the first three become the airline code and the rest the
        /// ten-digit part, so 0011234567890 gives 001 and 1234567890. A shorter string makes
        /// Substring throw. The TicketNumber built here has no passenger association, so the
        /// parsers take the name from the ticket image.
        /// </summary>
        public Ticket GetTicketSpecificNumber(string fullTicketNumber)
        {
            _passengers = null;
            _flights = null;
            _fares = null;

            return GetTicketSpecificNumber(new TicketNumber { AirlineTicketCode = fullTicketNumber.Substring(0, 3), TicketTenDigitNumber = fullTicketNumber.Substring(3) });
        }

        /// <summary>
        /// Tries three sources in order and returns the first usable one. First, a cached
        /// external-GDS document whose Ticket number equals FullTicketNumber. Next, a fresh
        /// electronic-document request that reports success and contains document details. Last, a
        /// coupon request, which is parsed without any success check. Each host response is read
        /// from GDSCache.LastStructuredResponse right after its send, because the second send
        /// replaces the first response there.
        /// </summary>
        private static Ticket GetTicketSpecificNumber(TicketNumber tktNumber)
        {
            if (GDSCache.ExternalGDSETickets != null)
            {
                //AMADEUS first
                XElement amadeusNode = GDSCache.ExternalGDSETickets.Descendants(GDSCache.SNSEDoc + "GetElectronicDocumentRS")
                                                                   .Where(etc => etc.Descendants(GDSCache.SNSEDoc + "DocumentDetailsDisplay").Descendants(GDSCache.SNSEDoc + "Ticket")
                                                                                                                                              .Where(ti => ti.Attribute("number").Value == tktNumber.FullTicketNumber).Any())
                                                                   .FirstOrDefault();
                if (amadeusNode != null)
                {
                    //then let the EDRS handle it.
                    XDocument node = XDocument.Parse(amadeusNode.ToString());
                    return GetTicketSpecificNumberEDRS(tktNumber, node);
                }

            }

            // The request template receives the security token, the IPCC, the current local time
            // as yyyy-MM-ddTHH:mm:ss and the full ticket number, as format arguments 0 to 3.
            GDSConnector.SendStructuredEntry(string.Format(XMLQueriesStandard.ElectronicDocumentTKT, GDSConnector.SecurityToken, GDSConnector.IPCC, DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss"), tktNumber.FullTicketNumber));
            var response = GDSCache.LastStructuredResponse.RawResponse;

            var edSucc = response.Descendants(GDSCache.SNSSuccessEDocSTL + "STL_Header.RS").Elements(GDSCache.SNSSuccessEDocSTL + "Results").Descendants(GDSCache.SNSSuccessEDocSTL + "Success");
            var dispDetails = response.Descendants(GDSCache.SNSEDoc + "DocumentDetailsDisplay");

            // Both checks are needed: a success header without DocumentDetailsDisplay would leave
            // the parser with no Ticket element to read.
            if (edSucc.Any() && dispDetails.Any())
            {
                return GetTicketSpecificNumberEDRS(tktNumber, response);
            }

            //sometimes the electronic document does not work so try a ticket cpn code.
            GDSConnector.SendStructuredEntry(string.Format(XMLQueriesStandard.RetrieveETicketDetails, GDSConnector.SecurityToken, GDSConnector.IPCC, DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss"), tktNumber.FullTicketNumber));
            var tcResponse = GDSCache.LastStructuredResponse.RawResponse;

            // The coupon-request response goes to its parser whatever it contains. That parser
            // returns an empty Ticket when no Ticketing element is present.
            return GetTicketSpecificNumberTCRS(tktNumber, tcResponse);
        }

        /// <summary>
        /// Parses an electronic-document response into a Ticket, or returns an empty Ticket when
        /// the document root is not GetElectronicDocumentRS. The Ticket element used is the one
        /// whose number attribute equals FullTicketNumber, so a response holding several tickets
        /// still yields the requested one. Agent, traveller and details elements fill the header,
        /// helper methods build the coupons and price, and the name, tour code, associations, fare
        /// construction, endorsements, payment and exchange data are filled in afterwards.
        /// </summary>
        private static Ticket GetTicketSpecificNumberEDRS(TicketNumber tktNumber, XDocument edETRS)
        {
            XElement tchResNodes = edETRS.Element(GDSCache.SNSEDoc + "GetElectronicDocumentRS");
            if (tchResNodes != null)
            {
                XElement tktNode = tchResNodes.Element(GDSCache.SNSEDoc + "DocumentDetailsDisplay").Descendants(GDSCache.SNSEDoc + "Ticket").Where(t => t.Attribute("number").Value == tktNumber.FullTicketNumber).FirstOrDefault();
                XElement agentElem = tchResNodes.Element(GDSCache.SNSEDoc + "Agent");
                XElement travellerElem = tktNode.Element(GDSCache.SNSEDoc + "Customer")?.Element(GDSCache.SNSEDoc + "Traveler");
                XElement detailsElem = tktNode.Element(GDSCache.SNSEDoc + "Details");

                // Passenger type defaults to ADT when the traveller has no decoded type. The
                // plating carrier comes from the agent's TicketingProvider here, whereas the
                // coupon-request parser builds it from the ticket's airline code.
                Ticket retTicket = new Ticket
                {
                    IATANumber = agentElem?.Element(GDSCache.SNSEDoc + "IataNumber")?.Value,
                    IssuingAgent = agentElem?.Attribute("sine")?.Value,
                    IssuingPCC = agentElem?.Element(GDSCache.SNSEDoc + "WorkLocation")?.Value,
                    PassengerType = travellerElem?.Element(GDSCache.SNSEDoc + "PassengerTypeDecodedValue")?.Value ?? "ADT",
                    PlatingCarrier = new Pelvirio.ApplicationFramework.Models.General.Vendor { Code = agentElem?.Element(GDSCache.SNSEDoc + "TicketingProvider")?.Value },
                    TicketNumber = tktNumber,
                    TicketingDate = DateTimeConverter.ConvertHostFormatWithDateTimeOffset(detailsElem?.Element(GDSCache.SNSEDoc + "LocalIssueDateTime")?.Value),
                    TourCode = detailsElem?.Element(GDSCache.SNSEDoc + "TourNumber")?.Value,
                    RecordLocator = detailsElem?.Element(GDSCache.SNSEDoc + "Reservation")?.Element(GDSCache.SNSEDoc + "Sabre")?.Value,
                    AgencyBillingNumber = detailsElem?.Element(GDSCache.SNSEDoc + "AgencyBillingNumber")?.Value,
                    

                    TicketOfferType = tktNode.Attribute("offerType")?.Value,
                    DocumentType = tktNode.Attribute("type")?.Value,
                    Coupons = GetSegmentCouponsEDRS(tktNode, tktNumber),
                    Price = GetFarePriceEDRS(tktNode)
                };

                // A ticket looked up by bare number has no association, so its name comes from the
                // ticket's traveller. A ticket from GetTicketNumbers that has an association takes
                // the name of the first passenger whose association IsSame; if none matches,
                // PassengerName is not assigned.
                if (tktNumber.OrigPassengerAssociation == null)
                {
                    retTicket.PassengerName = new Pelvirio.ApplicationFramework.Models.General.PassengerName
                    {
                        Surname = travellerElem.Element(GDSCache.SNSEDoc + "LastName")?.Value,
                        FirstName = travellerElem.Element(GDSCache.SNSEDoc + "FirstName")?.Value
                    };
                }
                else
                {
                    //magic happens here...
                    //the reason OrigPaxAssoc works here is that the ticketNumber was drawn from the 
                    //GetTicketNumbers, which grabbed the associations from the booking file, so this knows
                    //2 things: associations from the parent booking file as well as the seq number of the associated passenger
                    //on the ticket...
                    var paxMatches = Passengers.Where(pax => pax.OrigPassengerAssociation.IsSame(tktNumber.OrigPassengerAssociation));
                    if (paxMatches.Any())
                        retTicket.PassengerName = paxMatches.First().Name;
                }

                // v8 update - remove the fare basis code type from the end, which is usually the pricePointType
                if (!string.IsNullOrEmpty(retTicket.Price.FarePriceType)
                    && !string.IsNullOrEmpty(retTicket.TourCode)
                    && retTicket.TourCode.StartsWith(retTicket.Price.FarePriceType))
                    retTicket.TourCode = retTicket.TourCode.Substring(retTicket.Price.FarePriceType.Length);

                //try and fix this up, need to mark the associations
                var matchedPax = Passengers.FirstOrDefault(pgr => pgr.Name.Contains(retTicket.PassengerName));
                // Picks the first passenger whose Name.Contains accepts the ticket's name; this
                // also runs when the name was just taken from that list. A match copies the
                // passenger's association onto the ticket and stamps every coupon with the
                // ticket's CurrentPassengerAssociation. Without a match, the error is set only if
                // some coupon's status group is not Invalid, so a ticket with no coupons, or only
                // Invalid ones, carries no error.
                if (matchedPax != null)
                {
                    retTicket.OrigPassengerAssociation = matchedPax.OrigPassengerAssociation;

                    //if the pains have been taken to match this ticket to the passenger, then seg assoc is the passenger association...
                    //if the ticket is problematic already, leave that in, otherwise it becomes current...
                    retTicket.Coupons.ForEach(c => c.OrigPassengerAssociation = retTicket.CurrentPassengerAssociation);
                }
                else if (retTicket.Coupons.Where(cpn => cpn.Status.StatusGroup != "Invalid").Any())
                {
                    retTicket.ZENMETRAError = "Unable to match Passenger Name";
                }

                //fare construction line
                var fareConstruction = tktNode.Element(GDSCache.SNSEDoc + "FareCalculation")?.Element(GDSCache.SNSEDoc + "New")?.Value;
                // Only the New fare calculation is read. When it is absent, FareConstruction keeps
                // whatever value the Ticket started with.
                if (fareConstruction != null)
                {
                    retTicket.FareConstruction = fareConstruction;
                }

                //endorsement lines
                foreach (var endorsement in tktNode.Descendants(GDSCache.SNSEDoc + "Remark").Descendants(GDSCache.SNSEDoc + "Endorsements"))
                {
                    // OrigNumber is the sequence attribute plus one, so sequence 0 becomes 1. A
                    // missing attribute passes null to Convert.ToInt32, which returns 0, so that
                    // endorsement also gets 1.
                    string sequence = endorsement.Attribute("sequence")?.Value;
                    retTicket.Endorsements.Add(new FareEndorsement
                    {
                        OrigData = endorsement.Value,
                        OrigNumber = Convert.ToInt32(sequence) + 1
                    });
                }

                //exchange ticket / previous fop's would be in here...
                var payment = tktNode.Element(GDSCache.SNSEDoc + "Payment");
                // FormOfPayment is set only when a Payment element exists.
                if (payment != null)
                {
                    retTicket.FormOfPayment = FOPConverter.ExtractFOPFromXMLEDRS(payment);
                }

                //exchange ticket..
                retTicket.OrigSegmentAssociation = tktNumber.OrigSegmentAssociation;

                //set the previous ticket number if it is there.
                var relatedDoc = tktNode.Element(GDSCache.SNSEDoc + "RelatedDocument");
                // Each Exchange element overwrites PreviousTicketNumber, so with several exchanges
                // the last one wins. The exchange's own IssueDate, parsed as yyyy-MM-dd, is
                // preferred. Without one, the Original element's IssueDate is used only when
                // Original's Number equals the exchange number; otherwise that exchange sets no
                // issue date.
                if (relatedDoc != null)
                {
                    var original = relatedDoc.Element(GDSCache.SNSEDoc + "Original");

                    foreach (var exchange in relatedDoc.Elements(GDSCache.SNSEDoc + "Exchange"))
                    {
                        var number = exchange.Element(GDSCache.SNSEDoc + "Number")?.Value;
                        retTicket.PreviousTicketNumber = number;

                        var issueDate = exchange.Element(GDSCache.SNSEDoc + "IssueDate")?.Value;

                        if (string.IsNullOrEmpty(issueDate))
                        {
                            if (original.Element(GDSCache.SNSEDoc + "Number")?.Value == number)
                            {
                                retTicket.PreviousTicketIssueDate = DateTimeConverter.ConvertSpecificFormat(original.Element(GDSCache.SNSEDoc + "IssueDate")?.Value, "yyyy-MM-dd");
                            }
                        }
                        else
                        {
                            retTicket.PreviousTicketIssueDate = DateTimeConverter.ConvertSpecificFormat(issueDate, "yyyy-MM-dd");
                        }
                    }
                }

                return retTicket;
            }

            // Returned when the document root is not GetElectronicDocumentRS.
            return new Ticket();
        }

        /// <summary>
        /// Builds one Coupon per ServiceCoupon in the ticket, skipping type O. Each coupon's flight
        /// details are matched against the shared Flights list. A match marks the coupon as current
        /// and supplies its segment association and vendor; no match leaves an empty association
        /// and a blank vendor. Only the text after the first slash in the fare basis becomes the
        /// ticket designator, so YLOW/CH gives CH and A/B/C gives B.
        /// </summary>
        private static List<Coupon> GetSegmentCouponsEDRS(XElement tktNode, TicketNumber ticketNumber)
        {
            List<Coupon> couponList = new List<Coupon>();

            foreach (var sCoupon in tktNode.Descendants(GDSCache.SNSEDoc + "ServiceCoupon"))
            {
                //A/O indicator denotes an eTicket (A) or eMCO (O)
                var airOther = sCoupon.Attribute("type")?.Value;
                // Coupons whose type is O are skipped. Only coupons of other types become
                // flight coupons.
                if (airOther == "O")
                    continue;

                // StartDate and StartTime are joined with a T between them, and the combined text
                // goes through the host-format converter.
                var couponFlight = new Flight
                {
                    Vendor = new Models.General.Vendor { Code = sCoupon.Element(GDSCache.SNSEDoc + "MarketingProvider")?.Value },
                    FlightNumber = sCoupon.Element(GDSCache.SNSEDoc + "MarketingFlightNumber")?.Value,
                    StartPoint = sCoupon.Element(GDSCache.SNSEDoc + "StartLocation")?.Value,
                    StartDateTime = DateTimeConverter.ConvertHostFormat(sCoupon.Element(GDSCache.SNSEDoc + "StartDate")?.Value + "T" + sCoupon.Element(GDSCache.SNSEDoc + "StartTime")?.Value),
                    BookingClass = sCoupon.Element(GDSCache.SNSEDoc + "ClassOfService")?.Value,
                    EndPoint = sCoupon.Element(GDSCache.SNSEDoc + "EndLocation")?.Value
                };

                // The first flight in Flights for which MatchesFlightAndClass is true wins.
                // Reading Flights loads the list on first use.
                var matchingOffer = Flights.FirstOrDefault(flt => flt.MatchesFlightAndClass(couponFlight));

                // The coupon attribute is required for Number. The bag allowance concatenates
                // amount and code, so amount 2 with code PC gives 2PC; when both are absent,
                // concatenating the two nulls gives an empty string.
                Coupon newCoupon = new Coupon
                {
                    CodedStatus = sCoupon.Element(GDSCache.SNSEDoc + "BookingStatus")?.Value,
                    CouponIsForACurrentFlight = matchingOffer != null,
                    CouponFlightSummaryDetailsFromTicketImage = couponFlight,
                    OrigSegmentAssociation = matchingOffer == null ? new StarString(GDSCache.AssociationsAndCharacter) : matchingOffer.OrigSegmentAssociation,
                    Number = Convert.ToInt32(sCoupon.Attribute("coupon").Value),
                    Status = new Pelvirio.ApplicationFramework.Models.General.Status
                    {
                        Code = sCoupon.Element(GDSCache.SNSEDoc + "CurrentStatus")?.Value,
                        Type = Pelvirio.ApplicationFramework.Models.General.Status.StatusType.TicketStatus
                    },
                    FareBasis = new FareBasis
                    {
                        CodeForGDS = sCoupon.Element(GDSCache.SNSEDoc + "FareBasis")?.Value,
                        Flight = matchingOffer,
                        Vendor = matchingOffer == null ? new Pelvirio.ApplicationFramework.Models.General.Vendor() : matchingOffer.Vendor,

                        BaggageAllowance = sCoupon.Element(GDSCache.SNSEDoc + "BagAllowance")?.Attribute("amount")?.Value + sCoupon.Element(GDSCache.SNSEDoc + "BagAllowance")?.Attribute("code")?.Value,
                        NotValidBefore = DateTimeConverter.ConvertHostFormat(sCoupon.Element(GDSCache.SNSEDoc + "NotValidBeforeDate")?.Value),
                        NotValidAfter = DateTimeConverter.ConvertHostFormat(sCoupon.Element(GDSCache.SNSEDoc + "NotValidAfterDate")?.Value)
                    }
                };

                //get the pricepoint type from the farebasiscode in the cpn
                if (newCoupon.FareBasis.CodeForGDS.Contains("/"))
                    newCoupon.FareBasis.TicketDesignator = newCoupon.FareBasis.CodeForGDS.Split('/')[1];

                couponList.Add(newCoupon);
            }

            return couponList;
        }

        /// <summary>
        /// Reads the New amounts of the ticket into a FarePrice; without Amounts/New an empty
        /// FarePrice is returned. The currency is resolved once and used as the fallback for every
        /// amount and tax that lacks its own currency code.
        /// </summary>
        private static FarePrice GetFarePriceEDRS(XElement tktNode)
        {
            FarePrice retVal = new FarePrice();

            var amountsNew = tktNode.Element(GDSCache.SNSEDoc + "Amounts")?.Element(GDSCache.SNSEDoc + "New");
            if (amountsNew != null)
            {
                string currency = GetCurrencyEDRS(amountsNew);

                //get the taxes first.
                retVal.Taxes = GetTaxesEDRS(tktNode, currency);

                var baseFare = amountsNew.Element(GDSCache.SNSEDoc + "Base");
                retVal.BasePerPersonFare = GetAmountEDRS(baseFare, currency);

                var equivFare = amountsNew.Element(GDSCache.SNSEDoc + "Equivalent");
                // The equivalent fare is set only when an Equivalent element exists.
                if (equivFare != null)
                {
                    retVal.BasePerPersonFareEquivalent = GetAmountEDRS(equivFare, currency);
                }

                var totalFare = amountsNew.Element(GDSCache.SNSEDoc + "Total");
                retVal.TotalPerPersonFare = GetAmountEDRS(totalFare, currency);

                var totalText = totalFare.Element(GDSCache.SNSEDoc + "Text");
                // The Total Text value classifies the fare. BT or IT sets BTITFare. FarePriceType
                // keeps the text only when it matches the configured Sabre_AnyAlphaOtherThanA
                // pattern, and is empty otherwise. The parsers later strip FarePriceType from the
                // front of the tour code, so type BT with tour code BTXYZ leaves XYZ.
                if (!string.IsNullOrEmpty(totalText?.Value))
                {
                    var pricePointType = totalText.Value;
                    retVal.BTITFare = (pricePointType == "BT" || pricePointType == "IT");
                    retVal.FarePriceType = Regex.IsMatch(pricePointType, ZENMETRAConfigHelper.RegExFromSOA("Sabre_AnyAlphaOtherThanA")) ? pricePointType : string.Empty;
                }
            }

            return retVal;
        }

        /// <summary>
        /// Collects every Tax found under the Taxes element's New descendants. A tax counts as
        /// exempt only when its exempt attribute is exactly the text true. Taxes without their own
        /// currency take currencyIfNoneFound. Returns an empty list when there is no Taxes element.
        /// </summary>
        private static List<Tax> GetTaxesEDRS(XElement tktNode, string currencyIfNoneFound)
        {
            List<Tax> retTaxList = new List<Tax>();

            var taxesNode = tktNode.Element(GDSCache.SNSEDoc + "Taxes");
            if (taxesNode != null)
            { 
                var tNodes = taxesNode.Descendants(GDSCache.SNSEDoc + "New").Descendants(GDSCache.SNSEDoc + "Tax");

                foreach (var tNode in tNodes)
                {
                    retTaxList.Add(new Tax
                    {
                        Code = tNode.Attribute("code").Value,
                        Value = GetAmountEDRS(tNode, currencyIfNoneFound),
                        ExemptedTax = tNode.Attribute("exempt")?.Value == "true"
                    });
                }
            }

            return retTaxList;
        }

        /// <summary>
        /// Reads the Amount child of the given node and removes every A from its text, so 125.00A
        /// becomes 125.00. Currency is the node's currencyCode, or the fallback when that attribute
        /// is missing. A node without an Amount child gives an empty Money.
        /// </summary>
        private static Money GetAmountEDRS(XElement nodeWithAmountChild, string currencyIfNoneFound)
        {
            var amountNode = nodeWithAmountChild.Element(GDSCache.SNSEDoc + "Amount");

            if (amountNode == null)
            {
                return new Money();
            }
            else
            {
                return new Money
                {
                    AmountAsString = amountNode.Value?.Replace("A", string.Empty), //A denotes approximate
                    Currency = amountNode.Attribute("currencyCode")?.Value ?? currencyIfNoneFound
                };
            }
        }

        /// <summary>
        /// Takes the currency from the first of the Total, Equivalent and Base amounts that has a
        /// currencyCode attribute. For example, a Total without one and an Equivalent with EUR
        /// gives EUR. Returns an empty string when none has the attribute.
        /// </summary>
        private static string GetCurrencyEDRS(XElement amountsNewNode)
        {
            var total = amountsNewNode.Element(GDSCache.SNSEDoc + "Total")?.Element(GDSCache.SNSEDoc + "Amount");
            var equiv = amountsNewNode.Element(GDSCache.SNSEDoc + "Equivalent")?.Element(GDSCache.SNSEDoc + "Amount");
            var bef = amountsNewNode.Element(GDSCache.SNSEDoc + "Base")?.Element(GDSCache.SNSEDoc + "Amount");

            string currency = "";

            if (total?.Attribute("currencyCode") != null)
                currency = total.Attribute("currencyCode")?.Value;
            else if (equiv?.Attribute("currencyCode") != null)
                currency = equiv.Attribute("currencyCode")?.Value;
            else if (bef?.Attribute("currencyCode") != null)
                currency = bef.Attribute("currencyCode")?.Value;

            return currency;
        }

        /// <summary>
        /// Parses a coupon-request response into a Ticket, mirroring the electronic-document parser
        /// but for this response's attribute-based layout. The first Ticketing element is used;
        /// without one an empty Ticket is returned. CouponData supplies the issue date, tour code,
        /// record locator, billing number and coupons. Its AirItineraryPricingInfo supplies the
        /// price, fare construction and endorsements.
        /// </summary>
        private static Ticket GetTicketSpecificNumberTCRS(TicketNumber tktNumber, XDocument tcETRS)
        {
            XElement tchResNode = tcETRS.Descendants(GDSCache.SNS2011 + "eTicketCouponRS").Descendants(GDSCache.SNS2011 + "TicketingInfos").Descendants(GDSCache.SNS2011 + "TicketingInfo").Descendants(GDSCache.SNS2011 + "Ticketing").FirstOrDefault();
            if (tchResNode != null)
            {
                XElement couponData = tchResNode.Descendants(GDSCache.SNS2011 + "CouponData").FirstOrDefault();
                XElement quoteDetails = couponData.Descendants(GDSCache.SNS2011 + "AirItineraryPricingInfo").FirstOrDefault();
                XElement custElem = couponData.Element(GDSCache.SNS2011 + "CustomerInfo").Element(GDSCache.SNS2011 + "Customer");

                var passengerType = custElem.Element(GDSCache.SNS2011 + "PersonName")?.Attribute("PassengerType")?.Value;

                // Trailing asterisks are trimmed from the issuing agent, so ABC* becomes ABC. The
                // plating carrier is built from the ticket's airline code, and the IssueDate
                // attribute is required.
                Ticket retTicket = new Ticket
                {
                    IATANumber = tchResNode.Attribute("IATA_Number")?.Value,
                    IssuingAgent = tchResNode.Attribute("IssuingAgent")?.Value?.TrimEnd('*'),
                    IssuingPCC = tchResNode.Attribute("PseudoCityCode")?.Value,
                    PassengerType = passengerType,
                    PlatingCarrier = new Pelvirio.ApplicationFramework.Models.General.Vendor(tktNumber.AirlineTicketCode),
                    TicketNumber = tktNumber,
                    TicketingDate = DateTimeConverter.ConvertHostFormat(couponData.Attribute("IssueDate").Value),
                    TourCode = couponData.Attribute("ProductID")?.Value,
                    RecordLocator = couponData.Element(GDSCache.SNS2011 + "ItineraryRef")?.Attribute("ID")?.Value,
                    AgencyBillingNumber = couponData.Element(GDSCache.SNS2011 + "ItineraryRef")?.Attribute("CustomerIdentifier")?.Value,
                    Coupons = GetSegmentCouponsTCRS(couponData, tktNumber),
                    Price = GetFarePriceTCRS(quoteDetails)
                };

                //Determine the name, either by association or from the ticket node
                if (tktNumber.OrigPassengerAssociation == null)
                {
                    string firstName = custElem.Element(GDSCache.SNS2011 + "PersonName")?.Element(GDSCache.SNS2011 + "GivenName")?.Value;
                    // For non-ADT passengers, the type is stripped from the end of the given name.
                    // If the name ends with the type text, that suffix is removed, so type CNN
                    // with ANNA CNN gives ANNA. Otherwise a last word of exactly three characters
                    // after a space is removed, so ANNA C07 also gives ANNA. Names with no such
                    // trailing word are kept as they are.
                    if (passengerType != "ADT")
                    {
                        if (firstName != null && firstName.EndsWith(passengerType))
                        {
                            firstName = firstName.Remove(firstName.Length - passengerType.Length, passengerType.Length).Trim();
                        }
                        else
                        {
                            var paxType = Regex.Match(firstName, @"^.*\x20(?<PaxType>.{3})$");
                            if (paxType.Success)
                            {
                                string paxTypeRead = paxType.Groups["PaxType"].Value;
                                firstName = firstName.Remove(firstName.Length - paxTypeRead.Length, paxTypeRead.Length).Trim();
                            }
                        }
                    }

                    // The Surname element is required here. The given name is the cleaned value
                    // from above.
                    retTicket.PassengerName = new Pelvirio.ApplicationFramework.Models.General.PassengerName
                    {
                        Surname = custElem.Element(GDSCache.SNS2011 + "PersonName").Element(GDSCache.SNS2011 + "Surname").Value,
                        FirstName = firstName
                    };
                }
                else
                {
                    //magic happens here...
                    //the reason OrigPaxAssoc works here is that the ticketNumber was drawn from the 
                    //GetTicketNumbers, which grabbed the associations from the booking file, so this knows
                    //2 things: associations from the parent booking file as well as the seq number of the associated passenger
                    //on the ticket...
                    var paxMatches = Passengers.Where(pax => pax.OrigPassengerAssociation.IsSame(tktNumber.OrigPassengerAssociation));
                    // As in the electronic-document parser, the first passenger whose association
                    // IsSame supplies the name. With no match, the name is left unassigned.
                    if (paxMatches.Any())
                        retTicket.PassengerName = paxMatches.First().Name;
                }

                // v8 update - remove the fare basis code type from the end, which is usually the pricePointType
                if (!string.IsNullOrEmpty(retTicket.Price.FarePriceType)
                    && !string.IsNullOrEmpty(retTicket.TourCode)
                    && retTicket.TourCode.StartsWith(retTicket.Price.FarePriceType))
                    retTicket.TourCode = retTicket.TourCode.Substring(retTicket.Price.FarePriceType.Length);

                //try and fix this up, need to mark the associations
                var matchedPax = Passengers.FirstOrDefault(pgr => pgr.Name.Contains(retTicket.PassengerName));
                // Uses the same name matching as the other parser. A match sets the association
                // and stamps every coupon with CurrentPassengerAssociation. The error is raised
                // only when some coupon's status group is not Invalid.
                if (matchedPax != null)
                {
                    retTicket.OrigPassengerAssociation = matchedPax.OrigPassengerAssociation;

                    //if the pains have been taken to match this ticket to the passenger, then seg assoc is the passenger association...
                    //if the ticket is problematic already, leave that in, otherwise it becomes current...
                    retTicket.Coupons.ForEach(c => c.OrigPassengerAssociation = retTicket.CurrentPassengerAssociation);
                }
                else if (retTicket.Coupons.Where(cpn => cpn.Status.StatusGroup != "Invalid").Any())
                {
                    retTicket.ZENMETRAError = "Unable to match Passenger Name";
                }

                //fare construction line
                var fareConstruction = quoteDetails.Element(GDSCache.SNS2011 + "FareCalculation");
                // When a FareCalculation element exists, its Text child is required.
                if (fareConstruction != null)
                {
                    retTicket.FareConstruction = fareConstruction.Element(GDSCache.SNS2011 + "Text").Value;
                }

                //endorsement lines
                foreach (var endorsement in quoteDetails.Descendants(GDSCache.SNS2011 + "Endorsements"))
                {
                    // The counter restarts at 1 for each Endorsements element, so two such
                    // elements with two lines each are numbered 1, 2, 1, 2.
                    int i = 1;
                    foreach (var txt in endorsement.Descendants(GDSCache.SNS2011 + "Text"))
                        retTicket.Endorsements.Add(new FareEndorsement
                        {
                            OrigData = txt.Value,
                            OrigNumber = i++
                        });
                }

                //exchange ticket dridr would be in here...
                retTicket.FormOfPayment = FOPConverter.ExtractFOPFromXMLTCRS(custElem.Element(GDSCache.SNS2011 + "Payment"));

                //exchange ticket..
                retTicket.OrigSegmentAssociation = tktNumber.OrigSegmentAssociation;

                //set the previous ticket number if it is there.
                var relatedDoc = tchResNode.Element(GDSCache.SNS2011 + "ExchangeData");
                // Only one exchange is read in this layout. The CouponData under ExchangeData
                // supplies the original ticket number and a yyyy-MM-dd issue date; missing
                // attributes pass null through.
                if (relatedDoc != null)
                {
                    var origCpnData = relatedDoc.Element(GDSCache.SNS2011 + "CouponData");
                    retTicket.PreviousTicketNumber = origCpnData?.Attribute("OriginalTicketNumber")?.Value;
                    retTicket.PreviousTicketIssueDate = DateTimeConverter.ConvertSpecificFormat(origCpnData?.Attribute("IssueDate")?.Value, "yyyy-MM-dd");
                }

                return retTicket;
            }

            // Returned when the response holds no Ticketing element.
            return new Ticket();
        }

        /// <summary>
        /// Builds one Coupon per Coupon element that has a FlightSegment; others are skipped.
        /// Flights are matched as in the electronic-document version. Bag allowance and validity
        /// dates are not read from this response; they are copied from the stored fares tied to
        /// this ticket.
        /// </summary>
        private static List<Coupon> GetSegmentCouponsTCRS(XElement couponData, TicketNumber ticketNumber)
        {
            List<Coupon> couponList = new List<Coupon>();
            // Selects the stored fares whose ticket numbers include this ticket's
            // FullTicketNumber. Reading Fares may build the fare list on first use. The query is
            // deferred, so it is re-evaluated for every coupon.
            var allFares = Fares.Where(fare => fare.TicketNumbers != null && fare.TicketNumbers.Any(tn => tn.FullTicketNumber == ticketNumber.FullTicketNumber));
            foreach (var sCoupon in couponData.Descendants(GDSCache.SNS2011 + "Coupons").Descendants(GDSCache.SNS2011 + "Coupon"))
            {
                var sFlight = sCoupon.Element(GDSCache.SNS2011 + "FlightSegment");
                if (sFlight != null)
                {
                    var couponFlight = new Flight
                    {
                        Vendor = new Pelvirio.ApplicationFramework.Models.General.Vendor { Code = sFlight.Element(GDSCache.SNS2011 + "MarketingAirline").Attribute("Code").Value },
                        FlightNumber = sFlight.Attribute("FlightNumber").Value,
                        StartPoint = sFlight.Element(GDSCache.SNS2011 + "OriginLocation").Attribute("LocationCode").Value,
                        StartDateTime = DateTimeConverter.ConvertHostFormat(sFlight.Attribute("DepartureDateTime").Value, true),
                        BookingClass = sFlight.Attribute("ResBookDesigCode").Value,
                        EndPoint = sFlight.Element(GDSCache.SNS2011 + "DestinationLocation").Attribute("LocationCode").Value
                    };

                    // The first flight for which MatchesFlightAndClass is true supplies the
                    // segment association and vendor. No match leaves an empty association and
                    // marks the coupon as not current.
                    var matchingOffer = Flights.FirstOrDefault(flt => flt.MatchesFlightAndClass(couponFlight));

                    // Number, StatusCode and the FareBasis Code are required attributes in this
                    // layout, while CodedStatus is optional.
                    Coupon newCoupon = new Coupon
                    {
                        CodedStatus = sCoupon.Attribute("CodedStatus")?.Value,
                        CouponIsForACurrentFlight = matchingOffer != null,
                        CouponFlightSummaryDetailsFromTicketImage = couponFlight,
                        OrigSegmentAssociation = matchingOffer == null ? new StarString(GDSCache.AssociationsAndCharacter) : matchingOffer.OrigSegmentAssociation,
                        Number = Convert.ToInt32(sCoupon.Attribute("Number").Value),
                        Status = new Pelvirio.ApplicationFramework.Models.General.Status
                        {
                            Code = sCoupon.Attribute("StatusCode").Value,
                            Type = Pelvirio.ApplicationFramework.Models.General.Status.StatusType.TicketStatus
                        },
                        FareBasis = new FareBasis
                        {
                            CodeForGDS = sFlight.Element(GDSCache.SNS2011 + "FareBasis").Attribute("Code").Value,
                            Flight = matchingOffer,
                            Vendor = matchingOffer == null ? new Pelvirio.ApplicationFramework.Models.General.Vendor() : matchingOffer.Vendor
                        }
                    };

                    //get the pricepoint type from the farebasiscode in the cpn
                    if (newCoupon.FareBasis.CodeForGDS.Contains("/"))
                        newCoupon.FareBasis.TicketDesignator = newCoupon.FareBasis.CodeForGDS.Split('/')[1];

                    // Searches every price point of the matching fares for a fare basis code whose
                    // CodeForGDS equals the coupon's code. The first such code supplies the bag
                    // allowance and validity dates. With no equal code, these fields stay unset.
                    if (allFares.Any())
                    {
                        var matchedPricePoint = allFares.SelectMany(mf => mf.PricePoints, (mf, pp) => new { mf, pp }).SelectMany(a => a.pp.FareBasisCodes, (a, fbc) => new { a, fbc }).Where(a => a.fbc.CodeForGDS == newCoupon.FareBasis.CodeForGDS).Select(a => a.fbc);
                        if (matchedPricePoint.Any())
                        {
                            var match = matchedPricePoint.First();
                            newCoupon.FareBasis.BaggageAllowance = match.BaggageAllowance;
                            newCoupon.FareBasis.NotValidBefore = match.NotValidBefore;
                            newCoupon.FareBasis.NotValidAfter = match.NotValidAfter;
                        }
                    }

                    couponList.Add(newCoupon);
                }
            }

            return couponList;
        }

        /// <summary>
        /// Builds a FarePrice from ItinTotalFare. When NetFare is present, base and total are left
        /// as empty Money and the net amount goes to BasePerPersonFareNet; otherwise base and total
        /// are read. The base fare uses its own CurrencyCode, while total, net and taxes use the
        /// currency resolved by GetCurrencyTCRS.
        /// </summary>
        private static FarePrice GetFarePriceTCRS(XElement quoteDetails)
        {
            var itinTotalFareNode = quoteDetails.Element(GDSCache.SNS2011 + "ItinTotalFare");

            var baseFare = itinTotalFareNode.Element(GDSCache.SNS2011 + "BaseFare");
            var totalFare = itinTotalFareNode.Element(GDSCache.SNS2011 + "TotalFare");
            var netFare = itinTotalFareNode.Element(GDSCache.SNS2011 + "NetFare");

            string currency = GetCurrencyTCRS(itinTotalFareNode);

            FarePrice retVal = new FarePrice
            {
                BasePerPersonFare = netFare == null ? new Money { AmountAsString = baseFare?.Attribute("Amount")?.Value?.Replace("A", string.Empty), Currency = baseFare.Attribute("CurrencyCode").Value } : new Money(),
                Taxes = GetTaxesTCRS(itinTotalFareNode, currency),
                TotalPerPersonFare = netFare == null ? new Money { AmountAsString = totalFare?.Attribute("Amount")?.Value?.Replace("A", string.Empty), Currency = currency } : new Money(),
            };

            //figure out the pricepoint type
            string pricePointType = totalFare.Attribute("Amount")?.Value;
            // FarePriceType is tested against the TotalFare Amount text itself. The configured
            // pattern decides whether that text is kept or cleared to empty.
            if (!string.IsNullOrEmpty(pricePointType))
            {
                retVal.FarePriceType = Regex.IsMatch(pricePointType, ZENMETRAConfigHelper.RegExFromSOA("Sabre_AnyAlphaOtherThanA")) ? pricePointType : string.Empty;
            }

            var equivFare = itinTotalFareNode.Element(GDSCache.SNS2011 + "EquivFare");
            // The equivalent fare is set only when EquivFare exists, using its own CurrencyCode.
            // Every A is removed from the amount, as with the other amounts.
            if (equivFare != null)
            {
                retVal.BasePerPersonFareEquivalent =
                    new Money
                    {
                        AmountAsString = equivFare?.Attribute("Amount")?.Value?.Replace("A", string.Empty),
                        Currency = equivFare.Attribute("CurrencyCode").Value
                    };
            }

            if(netFare != null)
            {
                retVal.BasePerPersonFareNet =
                    new Money
                    {
                        AmountAsString = netFare?.Attribute("Amount")?.Value?.Replace("A", string.Empty),
                        Currency = currency
                    };
            }
            return retVal;
        }

        /// <summary>
        /// Taxes are read only when a currency was resolved; with an empty currency the list stays
        /// empty even if Taxes exist. Each tax takes its code, its amount with every A removed, and
        /// the shared currency.
        /// </summary>
        private static List<Tax> GetTaxesTCRS(XElement itinTotalFareElement, string currency)
        {
            List<Tax> listTaxes = new List<Tax>();

            if (!string.IsNullOrEmpty(currency))
            {
                var taxes = itinTotalFareElement.Element(GDSCache.SNS2011 + "Taxes");
                if (taxes != null)
                {
                    foreach (var tax in taxes.Descendants(GDSCache.SNS2011 + "Tax"))
                    {
                        listTaxes.Add(new Tax
                        {
                            Code = tax.Attribute("TaxCode").Value,
                            Value = new Money
                            {
                                AmountAsString = tax.Attribute("Amount").Value.Replace("A", string.Empty),
                                Currency = currency
                            }
                        });
                    }
                }
            }

            return listTaxes;
        }

        /// <summary>
        /// Uses the same priority as GetCurrencyEDRS, Total then Equiv then Base, but reads
        /// CurrencyCode attributes directly on the fare elements. TotalFare and BaseFare must
        /// exist, while EquivFare may be absent. Returns an empty string when none carries a code.
        /// </summary>
        private static string GetCurrencyTCRS(XElement itinTotalFareElement)
        {
            var total = itinTotalFareElement.Element(GDSCache.SNS2011 + "TotalFare");
            var equiv = itinTotalFareElement.Element(GDSCache.SNS2011 + "EquivFare");
            var bef = itinTotalFareElement.Element(GDSCache.SNS2011 + "BaseFare");

            string currency = "";

            if (total.Attribute("CurrencyCode") != null)
                currency = total.Attribute("CurrencyCode").Value;
            else if (equiv != null && equiv.Attribute("CurrencyCode") != null)
                currency = equiv.Attribute("CurrencyCode").Value;
            else if (bef.Attribute("CurrencyCode") != null)
                currency = bef.Attribute("CurrencyCode").Value;

            return currency;
        }

        /// <summary>
        /// Reports the ticketing arrangement from the booking file's first TicketingInfo. At most
        /// one arrangement is returned, chosen by precedence: FutureTicketing, then
        /// TicketingTimeLimit, then TourTicketing, then AlreadyTicketed. Later kinds are ignored
        /// when an earlier one exists. With no TicketingInfo, or none of these elements, the list
        /// is empty. A missing index attribute gives OrigNumber 0.
        /// </summary>
        public List<TicketArrangement> GetTicketArrangements()
        {
            List<TicketArrangement> retTas = new List<TicketArrangement>();
            XElement tchResNode = GDSCache.GDSPNR.Descendants(GDSCache.SNSGetRes + "PassengerReservation")?.Descendants(GDSCache.SNSGetRes + "TicketingInfo").FirstOrDefault();
            if (tchResNode != null)
            {
                XElement ftNode = tchResNode.Descendants(GDSCache.SNSGetRes + "FutureTicketing").FirstOrDefault();
                XElement timeLimitNode = tchResNode.Descendants(GDSCache.SNSGetRes + "TicketingTimeLimit").FirstOrDefault();
                XElement tourNode = tchResNode.Descendants(GDSCache.SNSGetRes + "TourTicketing").FirstOrDefault();
                XElement tktNode = tchResNode.Descendants(GDSCache.SNSGetRes + "AlreadyTicketed").FirstOrDefault();

                if (ftNode != null)
                {
                    // A missing queue date defaults to today's day and month in ddMMM form. A
                    // missing time defaults to the fixed 12-hour string 0400A, which is converted
                    // to 24-hour form before date and time are combined into QueueDateTime.
                    string queueDate = ftNode.Element(GDSCache.SNSGetRes + "Date")?.Value;
                    if (queueDate == null)
                        queueDate = DateTime.Now.ToString("ddMMM");

                    string queueTime = DateTimeConverter.Convert12HrTimeTo24hrTime(ftNode.Element(GDSCache.SNSGetRes + "Time")?.Value ?? "0400A");
                    DateTime dateConv = DateTimeConverter.ConvertHostFormat(queueDate, queueTime, true, false);

                    retTas.Add(new TicketArrangement
                    {
                        OrigID = ftNode.Attribute("id")?.Value,
                        OrigNumber = Convert.ToInt32(ftNode.Attribute("index")?.Value ?? "0"),
                        OrigData = ftNode.Element(GDSCache.SNSGetRes + "Code")?.Value,
                        Type = ftNode.Element(GDSCache.SNSGetRes + "Code")?.Value,
                        City = ftNode.Element(GDSCache.SNSGetRes + "CityCode")?.Value,
                        QueueBranch = ftNode.Element(GDSCache.SNSGetRes + "BranchPCC")?.Value,
                        SabreQueueCode = ftNode.Element(GDSCache.SNSGetRes + "QueueCode")?.Value,
                        QueueDateTime = dateConv,
                        QueueNumber = ftNode.Element(GDSCache.SNSGetRes + "QueueNumber")?.Value,
                        Comment = ftNode.Element(GDSCache.SNSGetRes + "Comment")?.Value
                    });
                }
                else if (timeLimitNode != null)
                {
                    // A time limit keeps only its Time text, as OrigData under type TL.
                    retTas.Add(new TicketArrangement
                    {
                        OrigID = timeLimitNode.Attribute("id")?.Value,
                        OrigNumber = Convert.ToInt32(timeLimitNode.Attribute("index")?.Value ?? "0"),
                        OrigData = timeLimitNode.Element(GDSCache.SNSGetRes + "Time")?.Value,
                        Type = "TL"
                    });
                }
                else if (tourNode != null)
                {
                    // Tour ticketing uses the queue place date, defaulting to today in ddMMM form,
                    // with no time component. The tour operator becomes a Tour vendor and OrigData
                    // is empty.
                    string queueDate = tourNode.Element(GDSCache.SNSGetRes + "QueuePlaceDate")?.Value;
                    if (queueDate == null)
                        queueDate = DateTime.Now.ToString("ddMMM"); ;
                    DateTime dateConv = DateTimeConverter.ConvertHostFormat(queueDate, string.Empty, true, false);

                    TicketArrangement ta = new TicketArrangement
                    {
                        OrigID = tourNode.Attribute("id")?.Value,
                        OrigNumber = Convert.ToInt32(tourNode.Attribute("index")?.Value ?? "0"),
                        Type = "TAV",
                        Vendor = new Pelvirio.ApplicationFramework.Models.General.Vendor { Code = tourNode.Element(GDSCache.SNSGetRes + "TourOperatorCode")?.Value, Type = Pelvirio.ApplicationFramework.Models.General.Vendor.VendorType.Tour },
                        QueueDateTime = dateConv,
                        QueueNumber = tourNode.Element(GDSCache.SNSGetRes + "QueueNumber")?.Value,
                        QueueBranch = tourNode.Element(GDSCache.SNSGetRes + "BranchPCC")?.Value,
                        Comment = tourNode.Element(GDSCache.SNSGetRes + "Comment")?.Value,
                        OrigData = ""
                    };
                    retTas.Add(ta);
                }
                else if (tktNode != null)
                {
                    // The ticketing date comes from the Timestamp of the last TE entry in the
                    // booking file's TicketDetails.
                    TicketArrangement ta = new TicketArrangement
                    {
                        OrigID = tktNode.Attribute("id")?.Value,
                        OrigNumber = Convert.ToInt32(tktNode.Attribute("index")?.Value ?? "0"),
                        OrigData = tktNode.Element(GDSCache.SNSGetRes + "Code")?.Value,
                        Type = "T-",
                        Comment = tktNode.Element(GDSCache.SNSGetRes + "Comment")?.Value
                    };

                    //get timestamp out...
                    var dtNode = GDSCache.GDSPNR.Descendants(GDSCache.SNSGetRes + "PassengerReservation").Elements(GDSCache.SNSGetRes + "TicketingInfo").Elements(GDSCache.SNSGetRes + "TicketDetails").Where(td => td.Element(GDSCache.SNSGetRes + "TransactionIndicator").Value == "TE").LastOrDefault();
                    if (dtNode != null)
                        ta.TicketingDate = DateTimeConverter.ConvertHostFormat(dtNode.Element(GDSCache.SNSGetRes + "Timestamp")?.Value);

                    //get timestamp from the ternal comment
                    if (!string.IsNullOrEmpty(ta.Comment) && ta.TicketingDate == DateTime.MinValue)
                    {
                        // The comment is parsed only when no TE entry supplied a date, so
                        // TicketingDate still equals DateTime.MinValue. A parse result of
                        // DateTime.MinValue is ignored, which leaves the date unset.
                        var parsedDate = DateTimeConverter.GetDateTimeFromString(ta.Comment);
                        if (parsedDate != DateTime.MinValue)
                        {
                            ta.TicketingDate = parsedDate;
                        }
                    }
                    retTas.Add(ta);
                }
            }

            return retTas;
        }
    }
}
