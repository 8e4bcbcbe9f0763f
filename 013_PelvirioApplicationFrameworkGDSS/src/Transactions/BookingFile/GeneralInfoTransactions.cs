/*
 * Builds a GeneralInfo summary from the cached PNR. It takes identity and timestamp fields from
 * BookingDetails and POS/Source, sets flags for tickets and price quotes, and takes the first
 * group booking from GroupBookingTransactions. It also reads corporate and agency profile IDs and
 * records divide and split links to other bookings. Without a BookingDetails element, a default
 * GeneralInfo is returned and nothing else is read.
 */
namespace Pelvirio.ApplicationFramework.GDS.Sabre.Transactions.BookingFile
{
    using Models.GDS.BookingFile;
    using Pelvirio.ApplicationFramework.GDS.Transactions.BookingFile;
    using System.Linq;
    using System.Xml.Linq;
    using Pelvirio.ApplicationFramework.Shared.Helpers;

    public class GeneralInfoTransactions : IGeneralInfoTransactions
    {
        public GeneralInfo GetGeneralInfo()
        {
            // Returned unchanged if the PNR has no BookingDetails.
            var generalInfo = new GeneralInfo();


            // Uses the first BookingDetails found at any depth.
            var bookingDetails = GDSCache.GDSPNR.Descendants(GDSCache.SNSGetRes + "BookingDetails")
                .FirstOrDefault();
            if (bookingDetails != null)
            {
                // POS/Source may be absent, so both pseudo city codes fall back to empty. In the
                // initializer below, missing creation or update timestamps give default(DateTime),
                // AccountNumber comes from the first DKNumbers element's DKNumber child,
                // received-from uses the first ReceivedFrom Name, and SimultaneousUpdates is
                // always false.
                var pointOfSale = GDSCache.GDSPNR.Descendants(GDSCache.SNSGetRes + "POS").Descendants(GDSCache.SNSGetRes + "Source").FirstOrDefault();

                //pnr basic information
                generalInfo = new GeneralInfo
                {
                    AccountNumber = GDSCache.GDSPNR.Descendants(GDSCache.SNSGetRes + "DKNumbers").Any() ? GDSCache.GDSPNR.Descendants(GDSCache.SNSGetRes + "DKNumbers").First().Element(GDSCache.SNSGetRes + "DKNumber").Value : string.Empty,
                    CreatingAgentID = bookingDetails.Element(GDSCache.SNSGetRes + "CreationAgentID")?.Value,
                    CreationDate = bookingDetails.Element(GDSCache.SNSGetRes + "CreationTimestamp") == null ? new System.DateTime() : DateTimeConverter.ConvertHostFormat(bookingDetails.Element(GDSCache.SNSGetRes + "CreationTimestamp").Value),
                    LastUpdated = bookingDetails.Element(GDSCache.SNSGetRes + "UpdateTimestamp") == null ? new System.DateTime() : DateTimeConverter.ConvertHostFormat(bookingDetails.Element(GDSCache.SNSGetRes + "UpdateTimestamp").Value),
                    PNROfficeID = pointOfSale?.Attribute("PseudoCityCode")?.Value ?? string.Empty,
                    ReceivedFrom = GDSCache.GDSPNR.Descendants(GDSCache.SNSGetRes + "ReceivedFrom").Any() ? GDSCache.GDSPNR.Descendants(GDSCache.SNSGetRes + "ReceivedFrom").First().Element(GDSCache.SNSGetRes + "Name")?.Value : string.Empty,
                    RecordLocator = bookingDetails.Element(GDSCache.SNSGetRes + "RecordLocator")?.Value ?? string.Empty,
                    SimultaneousUpdates = false,
                    SabreHomePCC = pointOfSale?.Attribute("HomePseudoCityCode")?.Value ?? string.Empty
                };

                //fares and tickets
                var ticketElements = GDSCache.GDSPNR.Descendants(GDSCache.SNSGetRes + "Reservation").Descendants(GDSCache.SNSGetRes + "PassengerReservation").Descendants(GDSCache.SNSGetRes + "TicketingInfo").Descendants(GDSCache.SNSGetRes + "TicketDetails");
                // True if any TicketDetails sits under TicketingInfo in the reservation.
                generalInfo.TicketNumbersExist = ticketElements.Any();

                // Price quotes live under the SNSOpenRes and SNSOpenResPQTkt namespaces rather
                // than SNSGetRes.
                var priceQuoteInfos = GDSCache.GDSPNR.Descendants(GDSCache.SNSOpenRes + "PriceQuote").Descendants(GDSCache.SNSOpenResPQTkt + "PriceQuoteInfo");
                generalInfo.FaresExist = priceQuoteInfos.Any();
                if (priceQuoteInfos.Any())
                {
                    // Set only when fares exist, true if any price quote Details has type PQR;
                    // otherwise the GeneralInfo default stands.
                    generalInfo.ReissueFaresExist = GDSCache.GDSPNR.Descendants(GDSCache.SNSOpenRes + "PriceQuote").Descendants(GDSCache.SNSOpenResPQTkt + "PriceQuoteInfo").Descendants(GDSCache.SNSOpenResPQTkt + "Details").Any(d => d.Attribute("type")?.Value == "PQR");
                }

                //group booking
                var gbTransactions = new GroupBookingTransactions();
                // Reads the same cached PNR; only the first corporate entry is kept.
                var groupBookings = gbTransactions.GetGroupBookings();
                if (groupBookings.Any())
                {
                    generalInfo.GroupBookingInfo = groupBookings.First();
                }


                // Profiles of type CRP give ProfileName; a Profile lacking ProfileType or
                // ProfileID throws when read.
                var md = GDSCache.GDSPNR.Descendants(GDSCache.SNSGetRes + "Profiles").Descendants(GDSCache.SNSGetRes + "Profile").Where(pd => pd.Element(GDSCache.SNSGetRes + "ProfileType").Value == "CRP");
                if (md.Any())
                {
                    generalInfo.ProfileName = md.FirstOrDefault().Element(GDSCache.SNSGetRes + "ProfileID").Value;

                }

                // Same lookup for type AGY, giving the agency profile name.
                var md2 = GDSCache.GDSPNR.Descendants(GDSCache.SNSGetRes + "Profiles").Descendants(GDSCache.SNSGetRes + "Profile").Where(pd => pd.Element(GDSCache.SNSGetRes + "ProfileType").Value == "AGY");
                if (md2.Any())
                {
                    generalInfo.ProfileNameAgency = md2.FirstOrDefault().Element(GDSCache.SNSGetRes + "ProfileID").Value;

                }


                //associated pnrs through PNR splitting
                var dividedRecords = bookingDetails.Element(GDSCache.SNSGetRes + "DivideSplitDetails");
                // Each DividedRecord becomes an AssociatedBooking whose parent and child flags
                // come from sibling SplitFromRecord and SplitToRecord elements with the same
                // locator.
                if (dividedRecords != null)
                {
                    foreach (var divRecord in dividedRecords.Elements(GDSCache.SNSGetRes + "DividedRecord"))
                    {
                        var recLoc = divRecord.Element(GDSCache.SNSGetRes + "RecordLocator")?.Value;
                        var assBook = new AssociatedBooking
                        {
                            RecordLocator = recLoc,
                            DateTimeStamp = DateTimeConverter.ConvertHostFormat(divRecord.Element(GDSCache.SNSGetRes + "DivideTimestamp")?.Value),
                            PerformedBy = divRecord.Element(GDSCache.SNSGetRes + "AgentSine")?.Value,
                        };

                        var to = dividedRecords.Elements(GDSCache.SNSGetRes + "SplitToRecord");
                        var fr = dividedRecords.Elements(GDSCache.SNSGetRes + "SplitFromRecord");

                        // For DividedRecord ABC123 with a SplitToRecord ABC123 and no
                        // SplitFromRecord match, ChildOfCurrentPNR is true and ParentOfCurrentPNR
                        // false; both can be true at once.
                        if (to.Any(s => s.Element(GDSCache.SNSGetRes + "RecordLocator").Value == recLoc))
                        {
                            assBook.ChildOfCurrentPNR = true;
                        }
                        else
                        {
                            assBook.ChildOfCurrentPNR = false;
                        }

                        if (fr.Any(s => s.Element(GDSCache.SNSGetRes + "RecordLocator").Value == recLoc))
                        {
                            assBook.ParentOfCurrentPNR = true;
                        }
                        else
                        {
                            assBook.ParentOfCurrentPNR = false;
                        }

                        // Bookings are added in DividedRecord document order.
                        generalInfo.AssociatedBookings.Add(assBook);
                    }
                }
            }

            return generalInfo;
        }
    }
}
