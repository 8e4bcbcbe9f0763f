/*
 * Reads electronic tickets and ticketing arrangements from the booking on the GDS host and turns
 * them into Ticket, TicketSimple, TicketNumber and TicketArrangement models. GetTicketNumbers
 * sends an entry through GDSConnector and lists the e-ticket numbers from
 * GDSCache.LastStructuredResponse. Each number is then retrieved, or taken from
 * GDSCache.ExternalGDSETickets, into the static _currentETicketResponse. GetSegmentCoupons,
 * GetFarePrice and GetTaxes parse coupons, prices and taxes from that field. Coupons and ticket
 * names are matched against booked flights and passengers, which are loaded lazily into static
 * lists that each public entry point first clears or sets. GetTicketArrangements reads arrangement
 * elements from GDSCache.GDSPNR and uses none of this state.
 */
using Pelvirio.ApplicationFramework.GDS.Galileo;
using Pelvirio.ApplicationFramework.GDS.Galileo.Helpers;
using Pelvirio.ApplicationFramework.GDS.Galileo.Resources;
using Pelvirio.ApplicationFramework.GDS.Galileo.Transactions.BookingFile.Segments;
using Pelvirio.ApplicationFramework.GDS.Transactions.BookingFile.Tickets;
using Pelvirio.ApplicationFramework.Models.GDS.BookingFile;
using Pelvirio.ApplicationFramework.Models.GDS.BookingFile.Fares;
using Pelvirio.ApplicationFramework.Models.GDS.BookingFile.Segments;
using Pelvirio.ApplicationFramework.Models.GDS.BookingFile.Tickets;
using Pelvirio.ApplicationFramework.Models.General;
using Pelvirio.ApplicationFramework.Shared.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;

namespace Pelvirio.ApplicationFramework.GDS.Galileo.Transactions.BookingFile.Tickets
{
    /// <summary>
    /// Reads electronic tickets from the booking record and links each one to the booked passengers
    /// and flights. The flight and passenger lists are static, so every instance shares them; each
    /// read sets or reloads them, so no booking's lists are used for another.
    /// </summary>
    public class TicketTransactions : ITicketTransactions
    {
        #region Variables
        /// <summary>
        /// Booked flights that coupons are matched against; null means the Flights property loads
        /// them on its next read.
        /// </summary>
        private static List<Flight> _flights;
        private static List<Passenger> _passengers;
        /// <summary>
        /// Ticket record now being parsed. The private GetTicketSpecificNumber sets it, and
        /// GetSegmentCoupons and GetFarePrice read it, so it holds one ticket at a time.
        /// </summary>
        private static XDocument _currentETicketResponse;
        #endregion
        #region Properties
        /// <summary>
        /// Loads from FlightTransactions.GetFlightsFromBookingFileDetailed only when the field is
        /// null, then keeps that list until an entry point clears or replaces it.
        /// </summary>
        private static List<Flight> Flights
        {
            get
            {
                if (_flights == null)
                {
                    FlightTransactions flightTransactions = new FlightTransactions();
                    _flights = flightTransactions.GetFlightsFromBookingFileDetailed();
                }
                return _flights;
            }
        }
        /// <summary>
        /// Loads from PassengerTransactions.GetPassengers only when the field is null, then keeps
        /// that list until an entry point clears or replaces it.
        /// </summary>
        private static List<Passenger> Passengers
        {
            get
            {
                if (_passengers == null)
                {
                    PassengerTransactions passengerTransactions = new PassengerTransactions();
                    _passengers = passengerTransactions.GetPassengers();
                }
                return _passengers;
            }
        }
        #endregion
        /// <summary>
        /// Checks the Booking File for Ticket Numbers specific to Air
        /// </summary>
        /// <returns>List of TicketNumber objects containing the Ticket Numbers</returns>
        public List<TicketNumber> GetTicketNumbers()
        {
            List<TicketNumber> retList = new List<TicketNumber>();
            // The response is read from GDSCache.LastStructuredResponse right after this entry, so
            // no other entry may be sent between the send and the loop below.
            GDSConnector.SendStructuredEntry(GDSConnector.UseLatestDFL.Value ? XMLQueriesStandard.ETicketNumbers : XMLQueriesStandard.ETicketNumbers_OldDFL);
            //updated to use the E-ticket Numbers since VoidedTicketRetrieval can also return results for FIMS or OSI ticket numbers
            foreach (XElement ticketNumberInfo in GDSCache.LastStructuredResponse.RawResponse.Descendants("TicketNumberData").Elements("ETicketNum").Where(tkt => tkt.Element("TkType").Value == "E"))
            {
                // Duplicates are detected by first number alone: if two E-type entries share
                // FirstTkNum, only the first one and its LastTkNum are kept.
                string tenDigitNumber = ticketNumberInfo.Element("FirstTkNum").Value;
                //Ticket is also valid for the subsequent numbers, 09 indicates it's the front of a FIMS Conjunction, 06 indicates OSI
                if (!retList.Any(t => t.TicketTenDigitNumber == tenDigitNumber))
                {
                    //Includes the whole ticket range instead of just the first number
                    retList.Add(new TicketNumber() { AirlineTicketCode = ticketNumberInfo.Element("AirV").Value, TicketTenDigitNumber = tenDigitNumber, TicketConjunctionEndRange = ticketNumberInfo.Element("LastTkNum").Value });
                }
            }
            // Empty when the booking holds no E-type ticket numbers.
            return retList;
        }
        /// <summary>
        /// Gets the tickets from the booking file
        /// </summary>
        /// <returns></returns>
        public List<TicketSimple> GetTicketsSimple()
        {
            List<TicketSimple> retList = new List<TicketSimple>();
            // Clearing both lists makes Flights and Passengers reload from the current booking on
            // first use, so lists passed to an earlier GetTickets call are not reused.
            _passengers = null;
            _flights = null;
            // GetTicketNumbers sends its entry and builds the whole list before ForEach starts, so
            // the retrieval entry sent for each ticket cannot change the list being walked.
            GetTicketNumbers().ForEach(item =>
            {
                //Status comes from the first coupon that is neither open nor used, otherwise from the first coupon
                var ticket = GetTicketSpecificNumber(item);
                // Takes the first coupon whose status is neither OPEN nor USED. A ticket with no
                // coupons gets no status.
                var coupons = ticket.Coupons ?? new List<Coupon>();
                var getStatus = coupons.FirstOrDefault(tkt => tkt.Status.Code != "OPEN" && tkt.Status.Code != "USED");
                var status = getStatus != null ? getStatus.Status : (coupons.Any() ? coupons.First().Status : default(Status));
                
                // Amount falls back to default(Money) when the ticket has no price. Tickets whose
                // retrieval failed are still added with whatever fields they carry.
                retList.Add(new TicketSimple() { Amount = ticket.Price != null ? ticket.Price.TotalPerPersonFare : default(Money), OrigPassengerAssociation = ticket.OrigPassengerAssociation, OrigSegmentAssociation = ticket.OrigSegmentAssociation, Status = status, TicketNumber = ticket.TicketNumber, TicketDate = ticket.TicketingDate, PlatingCarrier = ticket.PlatingCarrier }); 
            });
            return retList;
        }
        /// <summary>
        /// Gets the tickets from the booking file
        /// </summary>
        /// <returns></returns>
        public List<Ticket> GetTickets()
        {
            // Passing null for both lists makes Flights and Passengers load from the booking the
            // first time a ticket needs them.
            return GetTickets(null, null);
        }
        /// <summary>
        /// Gets the tickets from the booking file and associates them with flights based off association numbers 
        /// </summary>
        /// <param name="flights">Flight objects from the booking file</param>
        /// <param name="passengers">Passenger objects from the booking file</param>
        /// <returns></returns>
        public List<Ticket> GetTickets(List<Flight> flights, List<Passenger> passengers)
        {
            // Supplied lists are used as given, with no reload. A null argument lets the matching
            // property load from the booking. Both stay set for later calls until another entry
            // point replaces or clears them.
            _passengers = passengers;
            _flights = flights;
            List<Ticket> retList = new List<Ticket>();
            // Sends one retrieval per ticket number, in list order. A failed retrieval still adds
            // a Ticket, carrying ZENMETRAError.
            GetTicketNumbers().ForEach(item => { retList.Add(GetTicketSpecificNumber(item)); });
            return retList;
        }
        /// <summary>
        /// Gets the ticket details of a specific ticket number
        /// </summary>
        /// <param name="fullTicketNumber"></param>
        /// <returns></returns>
        public Ticket GetTicketSpecificNumber(string fullTicketNumber)
        {
            _passengers = null;
            _flights = null;
            // The first three characters become the airline code and the rest the ten-digit
            // number, e.g. "0011234567890" gives "001" and "1234567890". Shorter strings throw
            // from Substring, and no conjunction end range is set.
            return GetTicketSpecificNumber(new TicketNumber() { AirlineTicketCode = fullTicketNumber.Substring(0, 3), TicketTenDigitNumber = fullTicketNumber.Substring(3) });
        }
        private static Ticket GetTicketSpecificNumber(TicketNumber tktNumber)
        {
            // Stays true unless a cached response in GDSCache.ExternalGDSETickets holds this
            // ticket's first number. Only then is the host retrieval skipped.
            bool ticketsRetrieved = true;
            bool useLatestDFL = GDSConnector.UseLatestDFL.Value;
            if (GDSCache.ExternalGDSETickets != null)
            {
                XElement ticketResponse = GDSCache.ExternalGDSETickets.Descendants("EticketRetrieval").Where(etr => etr.Descendants("ETicketNum").Descendants("FirstTkNum").Any(e => e.Value == tktNumber.TicketTenDigitNumber)).FirstOrDefault();
                if (ticketResponse != null)
                {
                    ticketsRetrieved = false;
                    // Parsing the matched element's text into its own XDocument means the
                    // Descendants queries below see only this ticket, not the other tickets in the
                    // cached set.
                    _currentETicketResponse = XDocument.Parse(ticketResponse.ToString());
                    useLatestDFL = GDSCache.ExternalGDSETickets.Element("ETicketRetrieval_15") != null;
                }
            }
            if (ticketsRetrieved)
            {
                // The DFL flag selects the query template, and FullTicketNumber is formatted into
                // it.
                GDSConnector.SendStructuredEntry(useLatestDFL ? string.Format(XMLQueriesStandard.ETicketRetrieval, tktNumber.FullTicketNumber) : string.Format(XMLQueriesStandard.ETicketRetrieval_OldDFL, tktNumber.FullTicketNumber));
                _currentETicketResponse = GDSCache.LastStructuredResponse.RawResponse;
            }
            // A response without ETicketNum has no usable record; the else branch then returns a
            // Ticket holding only the number and an error.
            XElement currentETicket = _currentETicketResponse.Descendants("ETicketNum").FirstOrDefault();
            if (currentETicket != null)
            {
                // GetSegmentCoupons and GetFarePrice read _currentETicketResponse, so it must be
                // assigned above before this initializer runs. The surname comes from the first
                // PassengerInfo's Name and the first name from its Title.
                Ticket retTicket = new Ticket()
                {
                    TicketNumber = tktNumber,
                    TicketFareType = currentETicket.Element("Fare")?.Value,
                    PlatingCarrier = new Vendor(tktNumber.AirlineTicketCode),
                    TicketingDate = DateTimeConverter.ConvertLongHostFormat(currentETicket.Element("VndIssueDt").Value, String.Empty),
                    PassengerName = new PassengerName()
                    {
                        Surname = _currentETicketResponse.Descendants("PassengerInfo").First().Element("Name").Value,
                        FirstName = _currentETicketResponse.Descendants("PassengerInfo").First().Element("Title").Value
                    },
                    Coupons = GetSegmentCoupons(),
                    Price = GetFarePrice()
                };
                // Reading Passengers may load the list here. The match is the first passenger
                // whose Name contains the ticket's name.
                Passenger passengerMatch = Passengers.FirstOrDefault(pgr => pgr.Name.Contains(retTicket.PassengerName));
                if (passengerMatch != null)
                {
                    retTicket.OrigPassengerAssociation = passengerMatch.OrigPassengerAssociation;
                    // Coupons receive the ticket's CurrentPassengerAssociation, read after
                    // OrigPassengerAssociation has been set just above.
                    retTicket.Coupons.ForEach(c => c.OrigPassengerAssociation = retTicket.CurrentPassengerAssociation);
                    retTicket.PassengerType = passengerMatch.Type;
                    retTicket.TicketNumber.TicketPassengerType = passengerMatch.Type;
                }
                else if (retTicket.Coupons.Any(cpn => cpn.Status.StatusGroup != "Invalid"))
                {
                    // Reached only when no passenger matched and at least one coupon's status
                    // group is not Invalid. A ticket whose coupons are all Invalid, or that has
                    // none, gets no error.
                    retTicket.ZENMETRAError = "Unable to match Passenger Name";
                }
                if (_currentETicketResponse.Descendants("FareConstruction").Any())
                {
                    // Only the first FareConstruction block is used.
                    retTicket.FareConstruction = _currentETicketResponse.Descendants("FareConstruction").First().Element("FareConstructText").Value;
                }
                // Free text with InfoType 0010 becomes fare endorsements.
                foreach (XElement ftElement in _currentETicketResponse.Descendants("EticketRetrieval").Elements("FreeText").Where(ft => ft.Element("InfoType").Value == "0010"))
                {
                    // The counter restarts for each FreeText block, so two blocks of two lines are
                    // numbered 0, 1, 0, 1.
                    int i = 0;
                    foreach (XElement ift in ftElement.Element("IFTdataAry").Elements("Text"))
                    {
                        retTicket.Endorsements.Add(new FareEndorsement() { OrigData = ift.Value, OrigNumber = i++ });
                    }
                }
                // Free text with InfoType 0045 is scanned for the previous ticket's number and
                // issue date.
                foreach (XElement ftElement in _currentETicketResponse.Descendants("EticketRetrieval").Elements("FreeText").Where(ft => ft.Element("InfoType").Value == "0045"))
                {
                    foreach (XElement ift in ftElement.Descendants("IFTdataAry").Elements("Text"))
                    {
                        string ftText = ift.Value;
                        // Each line is tested against the ticket-number pattern first and the date
                        // pattern only if that fails. A later matching line overwrites an earlier
                        // value.
                        if (Regex.IsMatch(ftText, ZENMETRAConfigHelper.RegExFromSOA("Travelport_TicketNumber")))
                        {
                            retTicket.PreviousTicketNumber = ftText;
                        }
                        else if (Regex.IsMatch(ftText, ZENMETRAConfigHelper.RegExFromSOA("Travelport_DateInddMMMyyFormat")))
                        {
                            // The date text is parsed with the fixed pattern ddMMMyy.
                            retTicket.PreviousTicketIssueDate = DateTimeConverter.ConvertSpecificFormat(ftText, "ddMMMyy");
                        }
                    }
                }
                var originationElement = _currentETicketResponse.Descendants("OriginationData");
                if (originationElement.Any())
                {
                    XElement origData = originationElement.First();
                    retTicket.IATANumber = origData.Element("TravAgntID")?.Value;
                    // Leading zeros are trimmed, e.g. "0012AB" becomes "12AB". A missing PCC
                    // leaves the value null.
                    retTicket.IssuingPCC = origData.Element("PCC")?.Value?.TrimStart('0');
                }
                var tourCodeElement = _currentETicketResponse.Descendants("TourCode");
                if (tourCodeElement.Any())
                {
                    retTicket.TourCode = tourCodeElement.First().Element("Rules")?.Value;
                }
                // The form of payment is extracted from the root of this ticket's response.
                retTicket.FormOfPayment = FOPConverter.ExtractFOPFromXML(_currentETicketResponse.Root, true);
                IEnumerable<string> couponAssoc = retTicket.Coupons.Select(c => c.OrigSegmentAssociation.GDSString);
                // Joins every coupon's segment association. Coupons with no booked flight add the
                // empty association that GetSegmentCoupons gives them.
                retTicket.OrigSegmentAssociation = new StarString(GDSCache.AssociationsAndCharacter, couponAssoc);
                return retTicket;
            }
            else
            {
                return new Ticket() { TicketNumber = tktNumber, ZENMETRAError = "Unable to retrieve Ticket" };
            }
        }
        private static FarePrice GetFarePrice()
        {
            // Only the first GenQuoteDetails is read, and its amounts are stored as per-person
            // fares.
            XElement genQuoteDetails = _currentETicketResponse.Descendants("GenQuoteDetails").FirstOrDefault();

            // The total comes from TotAmt when present and otherwise from Tot. Its currency and
            // decimal position come from TotCurrency and TotDecPos in both cases.
            return new FarePrice()
            {
                BasePerPersonFare = new Money(genQuoteDetails.Element("BaseFareAmt").Value, genQuoteDetails.Element("BaseFareCurrency").Value, genQuoteDetails.Element("BaseDecPos").Value, false),
                BasePerPersonFareEquivalent = new Money(genQuoteDetails.Element("EquivAmt").Value, genQuoteDetails.Element("EquivCurrency").Value, genQuoteDetails.Element("EquivDecPos").Value, false),
                Taxes = GetTaxes(genQuoteDetails),
                TotalPerPersonFare = genQuoteDetails.Element("TotAmt") != null ? new Money(genQuoteDetails.Element("TotAmt").Value, genQuoteDetails.Element("TotCurrency").Value, genQuoteDetails.Element("TotDecPos").Value, false) :
                                                                                 new Money(genQuoteDetails.Element("Tot").Value, genQuoteDetails.Element("TotCurrency").Value, genQuoteDetails.Element("TotDecPos").Value, false)
            };

        }
        private static List<Tax> GetTaxes(XElement genQuoteDetailsElement)
        {
            List<Tax> retList = new List<Tax>();
            // Every tax is given the total's currency; no per-tax currency is read.
            string currency = genQuoteDetailsElement.Element("TotCurrency").Value;
            // Two layouts are handled: TaxDataAry with TaxData children, or, when TaxDataAry is
            // absent, Taxdata with TaxdataElement children.
            var taxElements = genQuoteDetailsElement.Element("TaxDataAry") != null ? genQuoteDetailsElement.Element("TaxDataAry").Descendants("TaxData") :
                                                                                     genQuoteDetailsElement.Element("Taxdata").Descendants("TaxdataElement");
            foreach (XElement taxData in taxElements)
            {
                string taxAmount = taxData.Element("Amt").Value;
                // Any amount containing "EMPT", which covers "EXEMPT", is stored as "0". Other
                // amounts are copied as text.
                bool isExempt = taxAmount.Contains("EXEMPT") || taxAmount.Contains("EMPT");
                retList.Add(new Tax()
                {
                    Code = taxData.Element("Country").Value,
                    Value = new Money()
                    {
                        AmountAsString = isExempt ? "0" : taxAmount,
                        Currency = currency
                    }
                });
            }
            return retList;
        }
        private static List<Coupon> GetSegmentCoupons()
        {
            List<Coupon> retList = new List<Coupon>();
            // Builds one coupon per AirSegInfo element, in document order.
            foreach (XElement coupon in _currentETicketResponse.Descendants("AirSegInfo"))
            {
                // The flight is built from the ticket image alone; it serves for matching and as
                // the coupon's summary.
                Flight couponFlight = new Flight()
                {
                    Vendor = new Vendor() { Code = coupon.Element("AirV").Value },
                    FlightNumber = coupon.Element("FltNum").Value,
                    StartPoint = coupon.Element("StartAirp").Value,
                    StartDateTime = DateTimeConverter.ConvertLongHostFormat(coupon.Element("Dt").Value, coupon.Element("StartTm").Value),
                    BookingClass = coupon.Element("BIC").Value,
                    EndPoint = coupon.Element("EndAirp").Value
                };
                // Reading Flights may load the list here. The result is the first booked flight
                // that matches this flight and its class, or null when none matches.
                Flight f = Flights.FirstOrDefault(flt => flt.MatchesFlightAndClass(couponFlight));
                // Without a match the coupon gets an empty StarString, a null FareBasis.Flight, an
                // empty Vendor and CouponIsForACurrentFlight false. The baggage allowance joins
                // count and indicator, e.g. "2" and "PC" give "2PC"; when both are missing it is
                // empty.
                retList.Add(new Coupon()
                {
                    CouponIsForACurrentFlight = f != null, //Flight has Date specific information, TicketFlight does not hence the need for flightMatches
                    CouponFlightSummaryDetailsFromTicketImage = couponFlight,
                    OrigSegmentAssociation = f == null ? new StarString(GDSCache.AssociationsAndCharacter) : f.OrigSegmentAssociation,
                    Number = Convert.ToInt32(coupon.Element("CouponNum").Value),
                    Status = new Status() { Code = coupon.Element("CouponStatus").Value, Type = Status.StatusType.Segment },
                    CodedStatus = coupon.Element("Status")?.Value,
                    FareBasis = new FareBasis()
                    {
                        CodeForGDS = coupon.Element("FIC").Value,
                        BaggageAllowance = $"{coupon.Element("AllowCnt")?.Value}{coupon.Element("AllowInd")?.Value}",
                        NotValidBefore = DateTimeConverter.ConvertLongHostFormat(coupon.Element("NotValidBeforeDt").Value, String.Empty),
                        NotValidAfter = DateTimeConverter.ConvertLongHostFormat(coupon.Element("NotValidAfterDt").Value, String.Empty),
                        Flight = f,
                        Vendor = (f == null) ? new Vendor() : f.Vendor,
                        TicketDesignator = coupon.Element("TkDesignator")?.Value
                    }
                });
            }
            return retList;
        }
        public List<TicketArrangement> GetTicketArrangements()
        {
            List<TicketArrangement> retList = new List<TicketArrangement>();
            // Arrangements are collected one element kind at a time, so the list is grouped T*,
            // TAU, TAW, TL, TAM rather than following the booking's order.
            foreach (XElement ta in GDSCache.GDSPNR.Descendants("TkArrangement"))
            {
                // OrigData is an empty string when the arrangement has no Text.
                string origText = ta.Descendants("Text").Any() ? ta.Element("Text").Value : string.Empty;
                TicketArrangement retTA = new TicketArrangement() { OrigData = origText, Type = "T*" };

                // Text of one character or less is not parsed, so the arrangement keeps only
                // OrigData and Type.
                if (origText.Length > 1)
                {
                    MatchCollection TicketArrangement = Regex.Matches(origText, ZENMETRAConfigHelper.RegExFromSOA("Travelport_TicketedAlreadyText"));
                    // With several matches, later ones overwrite City and TicketingDate.
                    foreach (Match tktMatch in TicketArrangement)
                    {
                        if (tktMatch.Groups["City"].Success)
                        {
                            retTA.City = tktMatch.Groups["City"].Value;
                        }
                        if (tktMatch.Groups["Date"].Success && tktMatch.Groups["Time"].Success)
                        {
                            retTA.TicketingDate = DateTimeConverter.ConvertHostFormat(tktMatch.Groups["Date"].Value, tktMatch.Groups["Time"].Value, false, false);
                        }
                        else if (tktMatch.Groups["Date"].Success)
                        {
                            retTA.TicketingDate = DateTimeConverter.ConvertHostFormat(tktMatch.Groups["Date"].Value, string.Empty, false, false);
                        }
                        else if (tktMatch.Groups["Time"].Success)
                        {
                            // With only a time, the fixed date 01JAN90 is used so the time can
                            // still be converted.
                            retTA.TicketingDate = DateTimeConverter.ConvertHostFormat("01JAN90", tktMatch.Groups["Time"].Value, false, false);
                        }
                    }
                }

                retList.Add(retTA);
            }
            foreach (XElement ta in GDSCache.GDSPNR.Descendants("TAUTkArrangement"))
            {
                string origText = ta.Descendants("Text").Any() ? ta.Element("Text").Value : string.Empty;
                // TAU arrangements carry a branch PCC and a queue date, with no time.
                retList.Add(new TicketArrangement()
                {
                    OrigData = origText,
                    Type = "TAU",
                    QueueBranch = ta.Element("BranchPCC").Value,
                    QueueDateTime = DateTimeConverter.ConvertHostFormat(ta.Element("QTAUDt").Value, String.Empty, false, false),
                });
            }
            foreach (XElement ta in GDSCache.GDSPNR.Descendants("TAWTkArrangement"))
            {
                string origText = ta.Descendants("Text").Any() ? ta.Element("Text").Value : string.Empty;
                // TAW arrangements take both queue date and time, plus the in-house account
                // number.
                retList.Add(new TicketArrangement()
                {
                    OrigData = origText,
                    Type = "TAW",
                    QueueBranch = ta.Element("BranchPCC").Value,
                    QueueDateTime = DateTimeConverter.ConvertHostFormat(ta.Element("QTAWDt").Value, ta.Element("QTAWTm").Value, false, false),
                    AccountNumber = ta.Element("InHouseAcct").Value
                });
            }
            foreach (XElement ta in GDSCache.GDSPNR.Descendants("TLTkArrangement"))
            {
                string origText = ta.Descendants("Text").Any() ? ta.Element("Text").Value : string.Empty;
                // TL arrangements store the ticket issue date and time in QueueDateTime, with the
                // airport as City.
                retList.Add(new TicketArrangement()
                {
                    OrigData = origText,
                    Type = "TL",
                    QueueDateTime = DateTimeConverter.ConvertHostFormat(ta.Element("TkIssueDt").Value, ta.Element("TkIssueTm").Value, false, false),
                    City = ta.Element("Airp").Value,
                    Vendor = new Vendor() { Code = ta.Element("AirV").Value }
                });
            }
            foreach (XElement ta in GDSCache.GDSPNR.Descendants("TAMTkArrangement"))
            {
                string origText = ta.Descendants("Text").Any() ? ta.Element("Text").Value : string.Empty;
                // TAM arrangements store only the ticket mail date, without a time.
                retList.Add(new TicketArrangement() { OrigData = origText, Type = "TAM", QueueDateTime = DateTimeConverter.ConvertHostFormat(ta.Element("TkMailDt").Value, string.Empty, false, false) });
            }
            // Empty when the booking holds none of the five arrangement kinds.
            return retList;
        }
    }
}
