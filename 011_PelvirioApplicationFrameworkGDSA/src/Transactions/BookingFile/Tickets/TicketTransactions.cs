/*
 * Builds ticket models from the cached booking file XML in GDSCache.GDSPNR and from the e-ticket
 * document of each ticket. FA data elements are parsed with a configured regular expression into
 * ticket numbers or simple ticket summaries, and TK elements are parsed into ticket arrangements.
 * For a full ticket, the e-ticket document is taken from GDSCache.ExternalGDSETickets or fetched
 * from the host with a structured entry. Its pricing, taxes, text data, form of payment, coupons
 * and originator are then read. When GDSConnector.WebServicesModeOn is set, a separate request and
 * different XML node names are used. Coupons are matched against a static flight list that every
 * instance shares; it is reloaded from the booking file whenever it has been set to null.
 */
using Pelvirio.ApplicationFramework.GDS;
using Pelvirio.ApplicationFramework.GDS.AmadeusJALRATO.Helpers;
using Pelvirio.ApplicationFramework.GDS.AmadeusJALRATO.Resources;
using Pelvirio.ApplicationFramework.GDS.AmadeusJALRATO.Transactions.BookingFile.Segments;
using Pelvirio.ApplicationFramework.GDS.Transactions.BookingFile.Tickets;
using Pelvirio.ApplicationFramework.Models;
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

namespace Pelvirio.ApplicationFramework.GDS.AmadeusJALRATO.Transactions.BookingFile.Tickets
{
  /// <summary>
  /// Keeps no instance state, because both fields below are static. A flight list set by one call
  /// is therefore still in place for the next call on any instance, until something resets it.
  /// </summary>
  public class TicketTransactions : ITicketTransactions
  {
    /// <summary>
    /// Null means "not loaded yet". GetTickets stores the caller's list here, which may be null,
    /// and GetTicketSpecificNumber(string) sets it to null. Either way the Flights getter decides
    /// from this value whether to reload.
    /// </summary>
    private static List<Flight> _flights;
    /// <summary>
    /// In the host path this holds the e-ticket document for the ticket being parsed. It is
    /// assigned on each call before it is read, so a value from an earlier ticket is never parsed
    /// again.
    /// </summary>
    private static XDocument _currentETicketResponse;

    /// <summary>
    /// Loaded on first use after being cleared. Coupons are matched against these flights to decide
    /// CouponIsForACurrentFlight and to choose segment associations.
    /// </summary>
    private static List<Flight> Flights
    {
      get
      {
        if (TicketTransactions._flights == null)
        {
          FlightTransactions flightTransactions = new FlightTransactions();
          // Only reached while the field is null. The loaded list, even an empty one, is cached
          // until GetTickets or GetTicketSpecificNumber(string) replaces it.
          TicketTransactions._flights = flightTransactions.GetFlightsFromBookingFileDetailed();
        }
        return TicketTransactions._flights;
      }
    }

    public List<TicketNumber> GetTicketNumbers()
    {
      List<TicketNumber> ticketNumberList = new List<TicketNumber>();
      // Keeps only data elements whose segmentName is FA. Element(...).Value is used without null
      // checks here, so an element that lacks elementManagementData or segmentName throws instead
      // of being skipped.
      foreach (XElement faElement in GDSCache.GDSPNR.Descendants("dataElementsMaster").Descendants("dataElementsIndiv").Where(dei => dei.Element("elementManagementData").Element("segmentName").Value == "FA"))
      {
        // The configured pattern must supply the named groups read below. Looking up a group name
        // the pattern does not define gives an empty value, not an error. FA elements whose text
        // does not match are skipped silently.
        Match match = Regex.Match(faElement.Element("otherDataFreetext").Element("longFreetext").Value, ZENMETRAConfigHelper.RegExFromSOA("Amadeus_FareFAElementTicketDetails"));
        if (match.Success)
        {
          // The passenger and segment associations come from the same FA element as the regex
          // match, so they stay paired with this ticket number.
          AssociationsConverter associationsConverter = new AssociationsConverter(faElement);
          TicketActionDetails ticketActionDetails = new TicketActionDetails()
          {
            AgencyLocation = match.Groups["IssuingOffice"].Value
          };
          ticketNumberList.Add(new TicketNumber()
          {
            AirlineTicketCode = match.Groups["AirlineCode"].Value,
            AirlineVendor = new Vendor()
            {
              Code = match.Groups["VendorCode"].Value
            },
            TicketTenDigitNumber = match.Groups["TicketNum"].Value,
            TicketConjunctionEndRange = match.Groups["ConjunctionTkt"].Value,
            OrigPassengerAssociation = associationsConverter.Passengers,
            OrigSegmentAssociation = associationsConverter.Segments,
            TicketPassengerType = match.Groups["PaxType"].Value,
            TicketNumberStatusInternalUseOnly = match.Groups["Status"].Value,
            TicketActionDetails = ticketActionDetails
          });
        }
      }
      return ticketNumberList;
    }

    public List<TicketSimple> GetTicketsSimple()
    {
      List<TicketSimple> ticketSimpleList = new List<TicketSimple>();
      // Uses the same FA filter and pattern as GetTicketNumbers, but reads more groups and keeps
      // the raw text and line number for reference.
      foreach (XElement faElement in GDSCache.GDSPNR.Descendants("dataElementsMaster").Descendants("dataElementsIndiv").Where(dei => dei.Element("elementManagementData").Element("segmentName").Value == "FA"))
      {
        string freeText = faElement.Element("otherDataFreetext").Element("longFreetext").Value;
        Match match = Regex.Match(freeText, ZENMETRAConfigHelper.RegExFromSOA("Amadeus_FareFAElementTicketDetails"));
        if (match.Success)
        {
          AssociationsConverter associationsConverter = new AssociationsConverter(faElement);
          ticketSimpleList.Add(new TicketSimple()
          {
            Amount = !match.Groups["TicketValue"].Success ? new Money() : new Money()
            {
              AmountAsString = match.Groups["Amount"].Value,
              Currency = match.Groups["Currency"].Value
            },
            IATACode = match.Groups["IATANumber"].Value,
            PlatingCarrier = new Vendor()
            {
              Code = match.Groups["VendorCode"].Value
            },
            TicketDate = DateTimeConverter.ConvertSpecificFormat(match.Groups["DateOfIssue"].Value, "ddMMMyy"),
            TicketNumber = new TicketNumber()
            {
              AirlineTicketCode = match.Groups["AirlineCode"].Value,
              TicketTenDigitNumber = match.Groups["TicketNum"].Value,
              TicketConjunctionEndRange = match.Groups["ConjunctionTkt"].Value,
              TicketPassengerType = match.Groups["PaxType"].Value
            },
            Status = string.IsNullOrEmpty(match.Groups["Status"].Value) ? new Status() : new Status()
            {
              Code = match.Groups["Status"].Value,
              Type = Status.StatusType.TicketState
            },
            TicketForLowCostCarrier = match.Groups["Status"].Success && match.Groups["Status"].Value == "L",
            OrigData = freeText,
            OrigNumber = Convert.ToInt32(faElement.Element("elementManagementData").Element("lineNumber").Value),
            OrigPassengerAssociation = associationsConverter.Passengers,
            OrigSegmentAssociation = associationsConverter.Segments
          });
        }
      }
      return ticketSimpleList;
    }

    public List<Ticket> GetTickets()
    {
      // Passing null for the flights makes the Flights getter reload them from the booking file
      // when the first coupon is matched.
      return this.GetTickets(null, null);
    }

    public List<Ticket> GetTickets(List<Flight> flights, List<Passenger> passengers)
    {
      // The caller's flights are used for coupon matching for every ticket in this call, and they
      // stay in place for later calls. The tickets come back in the order of their FA elements.
      TicketTransactions._flights = flights;
      List<Ticket> retList = new List<Ticket>();
      this.GetTicketNumbers().ForEach(item => retList.Add(TicketTransactions.GetTicketSpecificNumber(item)));
      return retList;
    }

    public Ticket GetTicketSpecificNumber(string fullTicketNumber)
    {
      // FullTicketNumber is compared as an exact string. When no FA element gives that number, an
      // empty Ticket is returned without contacting the host.
      TicketNumber tktNumber = this.GetTicketNumbers().FirstOrDefault(tkt => tkt.FullTicketNumber == fullTicketNumber);
      if (tktNumber == null)
        return new Ticket();
      // Clears any flight list left by an earlier GetTickets call, so this ticket's coupons are
      // matched against flights freshly read from the booking file.
      TicketTransactions._flights = null;
      return TicketTransactions.GetTicketSpecificNumber(tktNumber);
    }

    private static Ticket GetTicketSpecificNumber(TicketNumber tktNumber)
    {
      // Web-services mode has its own request and layout, and it never consults the external
      // e-ticket cache.
      if (GDSConnector.WebServicesModeOn)
        return TicketTransactions.GetTicketSpecificNumber_WS(tktNumber);
      Ticket curTicket = new Ticket()
      {
        Coupons = new List<Coupon>(),
        Price = new FarePrice()
        {
          Taxes = new List<Tax>()
        },
        TicketNumber = tktNumber,
        OrigPassengerAssociation = tktNumber.OrigPassengerAssociation,
        OrigSegmentAssociation = tktNumber.OrigSegmentAssociation,
        PassengerType = tktNumber.TicketPassengerType,
        PlatingCarrier = tktNumber.AirlineVendor
      };
      bool retrieveFromHost = true;
      // A cached external response is used when its TicketNum attribute equals the full ticket
      // number. Responses without the attribute compare as null and never match. If there is no
      // match, the host is queried.
      if (GDSCache.ExternalGDSETickets != null)
      {
        XElement externalResponse = GDSCache.ExternalGDSETickets.Descendants("response").Where(resp =>
        {
          XAttribute xattribute = resp.Attribute("TicketNum");
          return (xattribute != null ? xattribute.Value : null) == tktNumber.FullTicketNumber;
        }).FirstOrDefault();
        if (externalResponse != null)
        {
          retrieveFromHost = false;
          // Re-parsing the element's text gives a standalone document rooted at this one response.
          // The later Descendants search therefore cannot pick up another ticket's documentGroup
          // from the cache.
          TicketTransactions._currentETicketResponse = XDocument.Parse(externalResponse.ToString());
        }
      }
      if (retrieveFromHost)
      {
        GDSConnector.SendStructuredEntry(string.Format(JSONQueriesStandard.RetrieveETicket, tktNumber.FullTicketNumber));
        // The result of the entry is read from GDSCache.LastStructuredResponse, so no other
        // structured entry may run between the send and this read.
        TicketTransactions._currentETicketResponse = GDSCache.LastStructuredResponse.RawResponse;
      }
      // If there is no documentGroup, or no pricingInfo below, the ticket is returned with only
      // the fields taken from the FA element.
      XElement documentGroup = TicketTransactions._currentETicketResponse.Descendants("documentGroup").FirstOrDefault();
      if (documentGroup != null)
      {
        XElement pricingInfo = documentGroup.Element("pricingInfo");
        if (pricingInfo != null)
        {
          curTicket.TicketIndicators = DataTypeConverter.DecipherTicketingIndicators(pricingInfo.Element("priceTicketDetails")?.Elements("indicators").ToList());
          // The departureDate under pricingInfo is used as the ticketing date, in the ddMMyy
          // format.
          curTicket.TicketingDate = DateTimeConverter.ConvertSpecificFormat(pricingInfo.Element("productDateTimeDetails")?.Element("departureDate")?.Value, "ddMMyy");
          XElement passenger = documentGroup.Element("passenger");
          if (passenger != null)
            curTicket.PassengerName = new PassengerName()
            {
              Surname = passenger.Element("paxDetails")?.Element("surname")?.Value,
              FirstName = passenger.Element("otherPaxDetails")?.Element("givenName")?.Value
            };
          // Must run before the form of payment is read below, because that step uses the currency
          // of the total fare, which this method sets from the 'T' qualifier.
          TicketTransactions.DecipherMonetaryDetails(curTicket, documentGroup.Element("fareInfo"));
          // Each taxDetails adds one tax, and the order of the XML is kept. The rate stays as text
          // in AmountAsString.
          foreach (XElement taxDetails in documentGroup.Elements("taxInfo").Elements("taxDetails"))
            curTicket.Price.Taxes.Add(new Tax()
            {
              Code = taxDetails.Element("type")?.Value,
              Value = new Money()
              {
                AmountAsString = taxDetails.Element("rate")?.Value,
                Currency = taxDetails.Element("currencyCode")?.Value
              }
            });
          foreach (XElement textData in documentGroup.Elements("textData"))
          {
            string informationType = textData.Element("freeTextQualification")?.Element("informationType")?.Value;
            string freeText = textData.Element("freeText")?.Value;
            // Qualifier 10 adds an endorsement for each occurrence. For 15, the last fare
            // construction wins. Any other qualifier is ignored.
            switch (informationType)
            {
              case "10":
                curTicket.Endorsements.Add(new FareEndorsement()
                {
                  OrigData = freeText
                });
                break;
              case "15":
                curTicket.FareConstruction = freeText;
                break;
            }
          }
          curTicket.FormOfPayment = FOPConverter.ExtractFOPFromETicketXML(documentGroup.Element("fop")?.Element("formOfPayment"), curTicket.Price.TotalPerPersonFare.Currency);
          // Coupons are built first and then all of them get the ticket's current passenger
          // association. This replaces whatever association each coupon was given, so the two
          // steps must stay in this order.
          TicketTransactions.DecipherCoupon(curTicket, documentGroup);
          curTicket.Coupons.ForEach(c => c.OrigPassengerAssociation = curTicket.CurrentPassengerAssociation);
          TicketTransactions.DecipherPreviousTicketInfo(curTicket, documentGroup);
          XElement originatorInfo = documentGroup.Element("originatorInfo");
          if (originatorInfo != null)
          {
            // When an agent element is also present, its inhouseId overwrites this originator
            // value below.
            curTicket.IssuingAgent = originatorInfo.Element("originator")?.Value;
            curTicket.IATANumber = originatorInfo.Element("originIdentification")?.Element("originatorId")?.Value;
            curTicket.IssuingPCC = tktNumber.TicketActionDetails?.AgencyLocation;
          }
          XElement agent = documentGroup.Element("agent");
          if (agent != null)
            curTicket.IssuingAgent = agent.Element("internalIdDetails")?.Element("inhouseId")?.Value;
          XElement tourInfo = documentGroup.Element("tourInfo");
          if (tourInfo != null)
            curTicket.TourCode = tourInfo.Element("tourInformationDetails")?.Element("tourCode")?.Value;
        }
      }
      return curTicket;
    }

    /// <summary>
    /// Mirrors the host path but reads the web-services layout: docGroup, productInfo, paxInfo and
    /// textInfo. It always sends a fresh RetrieveEDoc entry and, unlike the host path, does not set
    /// PassengerType or read an agent element.
    /// </summary>
    private static Ticket GetTicketSpecificNumber_WS(TicketNumber tktNumber)
    {
      Ticket curTicket = new Ticket()
      {
        Coupons = new List<Coupon>(),
        Price = new FarePrice()
        {
          Taxes = new List<Tax>()
        },
        TicketNumber = tktNumber,
        OrigPassengerAssociation = tktNumber.OrigPassengerAssociation,
        OrigSegmentAssociation = tktNumber.OrigSegmentAssociation,
        PlatingCarrier = tktNumber.AirlineVendor
      };
      GDSConnector.SendStructuredEntry(string.Format(XMLQueriesStandard.RetrieveEDoc, "131", tktNumber.FullTicketNumber, "T"));
      XElement docGroup = GDSCache.LastStructuredResponse.RawResponse.Descendants("docGroup").FirstOrDefault();
      if (docGroup != null)
      {
        XElement productInfo = docGroup.Element("productInfo");
        if (productInfo != null)
        {
          // Passes every element nested under priceTicketDetails, at any depth, where the host
          // path passes only its direct indicators children.
          curTicket.TicketIndicators = DataTypeConverter.DecipherTicketingIndicators(productInfo.Element("priceTicketDetails")?.Descendants().ToList());
          curTicket.TicketingDate = DateTimeConverter.ConvertSpecificFormat(productInfo.Element("productDateTimeDetails")?.Element("departureDate")?.Value, "ddMMyy");
          XElement paxInfo = docGroup.Element("paxInfo");
          if (paxInfo != null)
            curTicket.PassengerName = new PassengerName()
            {
              Surname = paxInfo.Element("paxDetails")?.Element("surname")?.Value,
              FirstName = paxInfo.Element("otherPaxDetails")?.Element("givenName")?.Value
            };
          TicketTransactions.DecipherMonetaryDetails(curTicket, docGroup.Element("fareInfo"));
          foreach (XElement taxDetails in docGroup.Elements("taxInfo").Elements("taxDetails"))
            curTicket.Price.Taxes.Add(new Tax()
            {
              Code = taxDetails.Element("type")?.Value,
              Value = new Money()
              {
                AmountAsString = taxDetails.Element("rate")?.Value,
                Currency = taxDetails.Element("currencyCode")?.Value
              }
            });
          foreach (XElement textInfo in docGroup.Elements("textInfo"))
          {
            string informationType = textInfo.Element("freeTextQualification")?.Element("informationType")?.Value;
            string freeText = textInfo.Element("freeText")?.Value;
            switch (informationType)
            {
              case "10":
                curTicket.Endorsements.Add(new FareEndorsement()
                {
                  OrigData = freeText
                });
                break;
              case "15":
                curTicket.FareConstruction = freeText;
                break;
            }
          }
          // As in the host path, this depends on DecipherMonetaryDetails having set the total fare
          // first.
          curTicket.FormOfPayment = FOPConverter.ExtractFOPFromETicketXML(docGroup.Element("fop")?.Element("formOfPayment"), curTicket.Price.TotalPerPersonFare.Currency);
          TicketTransactions.DecipherCoupon(curTicket, docGroup);
          // Coupons are built first, then every coupon gets the ticket's current passenger
          // association, as in the host path.
          curTicket.Coupons.ForEach(c => c.OrigPassengerAssociation = curTicket.CurrentPassengerAssociation);
          TicketTransactions.DecipherPreviousTicketInfo(curTicket, docGroup);
          XElement originatorInfo = docGroup.Element("originatorInfo");
          if (originatorInfo != null)
          {
            curTicket.IssuingAgent = originatorInfo.Element("originator")?.Value;
            curTicket.IATANumber = originatorInfo.Element("originIdentification")?.Element("originatorId")?.Value;
            curTicket.IssuingPCC = tktNumber.TicketActionDetails?.AgencyLocation;
          }
          XElement tourInfo = docGroup.Element("tourInfo");
          if (tourInfo != null)
            curTicket.TourCode = tourInfo.Element("tourInformationDetails")?.Element("tourCode")?.Value;
        }
      }
      return curTicket;
    }

    /// <summary>
    /// Serves both modes, choosing each XML node name from GDSConnector.WebServicesModeOn. Only
    /// direct children are walked, and coupon groups without a leg element add no coupon.
    /// </summary>
    private static void DecipherCoupon(Ticket curTicket, XElement docGroup)
    {
      string docDetailsGroupXmlNodeName = GDSConnector.WebServicesModeOn ? "docDetailsGroup" : "ticketInfoGroup";
      string couponGroupXmlNodeName = GDSConnector.WebServicesModeOn ? "couponGroup" : "couponInfoGroup";
      string legXmlNodeName = GDSConnector.WebServicesModeOn ? "leg" : "flightInfo";
      string pricingInfoXmlNodeName = GDSConnector.WebServicesModeOn ? "pricingInfo" : "fareBaseInfo";
      string validityDatesXmlNodeName = GDSConnector.WebServicesModeOn ? "validityDates" : "validityDateInfo";
      string bookingStatusXmlNodeName = GDSConnector.WebServicesModeOn ? "bookingStatus" : "statusInfo";
      foreach (XElement couponGroup in docGroup.Elements(docDetailsGroupXmlNodeName).Elements(couponGroupXmlNodeName))
      {
        XElement leg = couponGroup.Element(legXmlNodeName);
        if (leg != null)
        {
          // This flight is built only from the ticket image. It is compared with the booking file
          // flights and kept on the coupon whether or not a match is found.
          Flight couponFlight = new Flight()
          {
            StartPoint = leg.Element("boardPointDetails")?.Element("trueLocationId")?.Value,
            Vendor = new Vendor()
            {
              Code = leg.Element("companyDetails")?.Element("marketingCompany")?.Value
            },
            FlightNumber = leg.Element("flightIdentification")?.Element("flightNumber")?.Value,
            BookingClass = leg.Element("flightIdentification")?.Element("bookingClass")?.Value,
            StartDateTime = DateTimeConverter.ConvertHostFormat(leg.Element("flightDate")?.Element("departureDate")?.Value, leg.Element("flightDate")?.Element("departureTime")?.Value, true, false),
            EndPoint = leg.Element("offpointDetails")?.Element("trueLocationId")?.Value
          };
          // The first booking flight whose MatchesFlightAndClass accepts the coupon flight wins.
          // Reading Flights here may trigger the lazy reload from the booking file.
          Flight flight = TicketTransactions.Flights.FirstOrDefault(flt => flt.MatchesFlightAndClass(couponFlight));
          string tickDesg = null;
          string slashFare = couponGroup.Element(pricingInfoXmlNodeName)?.Element("fareBasisDetails")?.Element("rateTariffClass")?.Value;
          // The designator is the text after the first slash. For example, "ABC/XY" gives "XY",
          // and "A/B/C" gives "B". A fare basis without a slash leaves it null.
          if (slashFare != null && slashFare.Contains('/'))
            tickDesg = slashFare.Split('/')[1];
          Coupon coupon = new Coupon()
          {
            CouponIsForACurrentFlight = flight != null,
            CouponFlightSummaryDetailsFromTicketImage = couponFlight,
            OrigSegmentAssociation = flight == null ? new StarString(GDSCache.AssociationsAndCharacter) : flight.OrigSegmentAssociation,
            Number = Convert.ToInt32(couponGroup.Element("couponInfo").Element("couponDetails").Element("cpnNumber").Value),
            Status = new Status()
            {
              Code = "A-" + couponGroup.Element("couponInfo")?.Element("couponDetails")?.Element("cpnStatus")?.Value,
              Type = Status.StatusType.TicketState
            },
            CodedStatus = couponGroup.Element(bookingStatusXmlNodeName)?.Element("statusCode")?.Value,
            FareBasis = new FareBasis()
            {
              CodeForGDS = couponGroup.Element(pricingInfoXmlNodeName)?.Element("fareBasisDetails")?.Element("rateTariffClass")?.Value,
              NotValidAfter = TicketTransactions.GetTicketingDates(couponGroup.Elements(validityDatesXmlNodeName), "A"),
              NotValidBefore = TicketTransactions.GetTicketingDates(couponGroup.Elements(validityDatesXmlNodeName), "B"),
              Flight = flight,
              Vendor = flight == null ? new Vendor() : flight.Vendor,
              TicketDesignator = tickDesg
            }
          };
          XElement baggageDetails = couponGroup.Element("baggageInfo")?.Element("baggageDetails");
          // Quantity code W joins amount and unit, so "20" with "K" gives "20K". Code N gives
          // pieces, so "2" gives "2 PC". Any other or missing code gives "0". In the W and N cases
          // baggageDetails cannot be null, because the switch value came from it.
          switch (baggageDetails?.Element("quantityCode")?.Value)
          {
            case "W":
              coupon.FareBasis.BaggageAllowance = baggageDetails.Element("freeAllowance")?.Value + baggageDetails.Element("unitQualifier")?.Value;
              break;
            case "N":
              coupon.FareBasis.BaggageAllowance = baggageDetails.Element("freeAllowance")?.Value + " PC";
              break;
            default:
              coupon.FareBasis.BaggageAllowance = "0";
              break;
          }
          curTicket.Coupons.Add(coupon);
        }
      }
    }

    private static void DecipherMonetaryDetails(Ticket curTicket, XElement monetaryDetailsNode)
    {
      // A missing fare node leaves every price field as the Ticket constructor set it.
      if (monetaryDetailsNode == null)
        return;
      // Searches nested elements at any depth that carry a typeQualifier. When two of them have
      // the same qualifier, the later one in document order overwrites the earlier.
      foreach (XElement monetaryDetail in monetaryDetailsNode.Descendants().Where(mdn => mdn.Element("typeQualifier") != null))
      {
        string typeQualifier = monetaryDetail.Element("typeQualifier")?.Value;
        if (typeQualifier != null)
        {
          // Only one-character qualifiers are handled, which also keeps the [0] index safe. Longer
          // qualifiers and unknown letters are ignored.
          switch (typeQualifier.Length)
          {
            case 1:
              switch (typeQualifier[0])
              {
                case 'C':
                  curTicket.Price.AdditionalCollectionInfo = new FareAdditionalCollection()
                  {
                    TotalAmount = new Money()
                    {
                      AmountAsString = monetaryDetail.Element("amount")?.Value,
                      Currency = monetaryDetail.Element("currency")?.Value
                    }
                  };
                  continue;
                case 'E':
                  curTicket.Price.BasePerPersonFareEquivalent = new Money()
                  {
                    AmountAsString = monetaryDetail.Element("amount")?.Value,
                    Currency = monetaryDetail.Element("currency")?.Value
                  };
                  continue;
                case 'F':
                  XElement commissionAmount = monetaryDetail.Element("amount");
                  // decimal.Parse uses the current culture and throws on text it cannot read. A
                  // missing amount element gives 0.
                  curTicket.Price.CommissionAmount = commissionAmount != null ? decimal.Parse(commissionAmount.Value) : 0m;
                  continue;
                case 'G':
                  XElement commissionPercentage = monetaryDetail.Element("amount");
                  // The percentage is stored as a fraction, so an amount of "10" gives 0.10.
                  curTicket.Price.CommissionPercentage = (commissionPercentage != null ? decimal.Parse(commissionPercentage.Value) : 0m) / 100m;
                  continue;
                case 'H':
                  curTicket.Price.BasePerPersonFareNet = new Money()
                  {
                    AmountAsString = monetaryDetail.Element("amount")?.Value,
                    Currency = monetaryDetail.Element("currency")?.Value
                  };
                  continue;
                case 'T':
                  curTicket.Price.TotalPerPersonFare = new Money()
                  {
                    AmountAsString = monetaryDetail.Element("amount")?.Value,
                    Currency = monetaryDetail.Element("currency")?.Value
                  };
                  continue;
                case 'B':
                  curTicket.Price.BasePerPersonFare = new Money()
                  {
                    AmountAsString = monetaryDetail.Element("amount")?.Value,
                    Currency = monetaryDetail.Element("currency")?.Value
                  };
                  continue;
                default:
                  continue;
              }
            default:
              continue;
          }
        }
      }
    }

    private static DateTime GetTicketingDates(
      IEnumerable<XElement> nodesContainingDateInfo,
      string qualifier)
    {
      // Takes the first dateAndTimeDetails whose qualifier matches. Element("qualifier").Value
      // throws if such a node has no qualifier child.
      string date = nodesContainingDateInfo?.Descendants("dateAndTimeDetails").FirstOrDefault(datd => datd.Element("qualifier").Value == qualifier)?.Element("date")?.Value;
      if (!string.IsNullOrEmpty(date))
        return DateTimeConverter.ConvertSpecificFormat(date, "ddMMyy");
      // A missing or empty date returns default(DateTime) instead of throwing.
      return new DateTime();
    }

    private static void DecipherPreviousTicketInfo(Ticket curTicket, XElement docGroup)
    {
      string docDetailsGroupXmlNodeName = GDSConnector.WebServicesModeOn ? "docDetailsGroup" : "ticketInfoGroup";
      string couponGroupXmlNodeName = GDSConnector.WebServicesModeOn ? "couponGroup" : "couponInfoGroup";
      string docInfoXmlNodeName = GDSConnector.WebServicesModeOn ? "docInfo" : "ticketInfo";
      // A detail group counts only when its first coupon group has cpnExchangeMedia. Descendants
      // searches at any depth, and when several groups match, the last one's document number wins.
      foreach (XElement docDetailsGroup in docGroup.Descendants(docDetailsGroupXmlNodeName).Where(dg => dg.Element(couponGroupXmlNodeName)?.Element("couponInfo")?.Element("couponDetails")?.Element("cpnExchangeMedia") != null))
      {
        XElement docInfo = docDetailsGroup.Element(docInfoXmlNodeName);
        if (docInfo != null)
          curTicket.PreviousTicketNumber = docInfo.Element("documentDetails")?.Element("number")?.Value;
      }
    }

    public List<TicketArrangement> GetTicketArrangements()
    {
      List<TicketArrangement> ticketArrangementList = new List<TicketArrangement>();
      // Keeps data elements whose segmentName is TK and that have a ticketElement/ticket. Each
      // arrangement keeps its line number and trimmed free text, or an empty string when there is
      // none.
      foreach (XElement tkElement in GDSCache.GDSPNR.Descendants("dataElementsMaster").Descendants("dataElementsIndiv").Where(dei => dei.Element("elementManagementData").Element("segmentName").Value == "TK"))
      {
        XElement ticket = tkElement.Element("ticketElement")?.Element("ticket");
        if (ticket != null)
        {
          TicketArrangement ticketArrangement = new TicketArrangement()
          {
            OrigNumber = Convert.ToInt32(tkElement.Element("elementManagementData").Element("lineNumber").Value),
            OrigData = ticket.Element("freetext")?.Value?.Trim() ?? string.Empty,
            Type = ticket.Element("indicator").Value,
            Vendor = ticket.Element("airlineCode") == null ? null : new Vendor()
            {
              Code = ticket.Element("airlineCode").Value
            },
            QueueBranch = ticket.Element("officeId")?.Value?.Trim(),
            QueueNumber = ticket.Element("queueNumber")?.Value,
            QueueCategory = ticket.Element("queueCategory")?.Value
          };
          // Type OK stores the date as the ticketing date, and any other type stores it as the
          // queue date-time. The date element is required in both cases, and the time is combined
          // with it only when present.
          if (ticketArrangement.Type == "OK")
            ticketArrangement.TicketingDate = ticket.Element("time") == null ? DateTimeConverter.ConvertSpecificFormat(ticket.Element("date").Value, "ddMMyy") : DateTimeConverter.ConvertHostFormat(ticket.Element("date").Value, ticket.Element("time").Value, true, false);
          else
            ticketArrangement.QueueDateTime = ticket.Element("time") == null ? DateTimeConverter.ConvertSpecificFormat(ticket.Element("date").Value, "ddMMyy") : DateTimeConverter.ConvertHostFormat(ticket.Element("date").Value, ticket.Element("time").Value, true, false);
          try
          {
            // For TL with a five-character branch, the first three characters become the city and
            // the last two the vendor, and the branch is cleared. For example, "ABCXY" gives city
            // "ABC" and vendor "XY".
            if (ticketArrangement.Type == "TL" && ticketArrangement.QueueBranch.Length == 5)
            {
              ticketArrangement.City = ticketArrangement.QueueBranch.Substring(0, 3);
              ticketArrangement.Vendor = new Vendor()
              {
                Code = ticketArrangement.QueueBranch.Substring(3)
              };
              ticketArrangement.QueueBranch = string.Empty;
            }
          }
          catch (Exception)
          {
          }
          ticketArrangementList.Add(ticketArrangement);
        }
      }
      return ticketArrangementList;
    }
  }
}
