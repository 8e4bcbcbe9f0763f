/*
 * Gathers a booking's segments into one date-ordered list, cross-checks where the travel goes, and
 * derives summary data from flights, hotels, cars and trains. The GDS handed to either
 * GetAllSegmentsInDateOrder variant is stored in the gds field. The BookingFile* properties then
 * load their lists from that GDS on first read and cache them. The External* lists are supplied by
 * the caller and are never loaded here. After merging, segments with no usable start date borrow
 * the date of the segment numbered just before them, EK ancillary times may be adjusted, and the
 * list is sorted by date and OrigNumber. The country, Schengen and ETA-link checks, and the
 * CalculatePNRData overloads, work on segment lists passed in and do not use the cached state.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Pelvirio.ApplicationFramework.GDS;
using Pelvirio.ApplicationFramework.Models.GDS.BookingFile.Fares;
using Pelvirio.ApplicationFramework.Models.GDS.BookingFile.Segments;
using Pelvirio.ApplicationFramework.Models.General;

namespace Pelvirio.ApplicationFramework.Common.GDS.BookingFile.Segments
{
    public class SegmentFunctions
    {
        /// <summary>
        /// Source for every lazy BookingFile* getter. Only the two GetAllSegmentsInDateOrder
        /// methods assign it, so reading a BookingFile property first, without having set its list,
        /// dereferences a null gds.
        /// </summary>
        private IGDS gds { get; set; }

        /// <summary>
        /// Uses the *Basic flight, hotel and car lists and their External*Basic counterparts. It
        /// shares the train, ancillary and ARNK lists with the detailed variant. The returned list
        /// is new, but its elements are the cached segment objects, so the date changes below also
        /// alter the cached lists.
        /// </summary>
        public List<Models.GDS.BookingFile.Segments.Segment> GetAllSegmentsInDateOrderBasic(IGDS myGDS)
        {
            // Must come before the property reads below, because their loaders go through this
            // field.
            gds = myGDS;
            var retSegments = new List<Models.GDS.BookingFile.Segments.Segment>();

            // Each getter loads from the GDS only while its backing field is null, so later calls
            // reuse the same lists. These lists are not null-checked because their getters always
            // assign them from the GDS calls.
            BookingFileFlightsBasic.ForEach(flt => retSegments.Add(flt));
            BookingFileHotelsBasic.ForEach(htl => retSegments.Add(htl));
            BookingFileCarsBasic.ForEach(car => retSegments.Add(car));
            BookingFileTrains.ForEach(trn => retSegments.Add(trn));
            BookingFileAncillaries.ForEach(aux => retSegments.Add(aux));
            BookingFileArrivalUnknown.ForEach(arnk => retSegments.Add(arnk));
            // External lists are plain auto-properties with no loader, so they stay null unless a
            // caller sets them. That is why each one is guarded.
            if (ExternalFlightsBasic != null) ExternalFlightsBasic.ForEach(extFlt => retSegments.Add(extFlt));
            if (ExternalHotelsBasic != null) ExternalHotelsBasic.ForEach(extHtl => retSegments.Add(extHtl));
            if (ExternalCarsBasic != null) ExternalCarsBasic.ForEach(extCar => retSegments.Add(extCar));
            if (ExternalTrains != null) ExternalTrains.ForEach(extTrain => retSegments.Add(extTrain));
            if (ExternalAncillary != null) ExternalAncillary.ForEach(extAux => retSegments.Add(extAux));
            if (ExternalArrivalUnknown != null) ExternalArrivalUnknown.ForEach(extArnk => retSegments.Add(extArnk));

            // 30/12/1899 is the OLE Automation zero date, so a segment with no real start date
            // formats to this value. The text compare uses the invariant culture, whose date
            // separator is "/".
            var zeroDatedSegs =
                retSegments.Where(
                    seg =>
                        seg.StartDateTime.Date.ToString("dd/MM/yyyy", CultureInfo.InvariantCulture) == "30/12/1899");
            if (zeroDatedSegs.Any())
            {
                // Each undated segment takes the StartDateTime of the segment whose OrigNumber is
                // one lower. For example, an undated segment 4 gets segment 3's start. Segment 1,
                // or any segment with no predecessor, keeps its 1899 date and so sorts first.
                foreach (var zd in zeroDatedSegs)
                {
                    var segNum = zd.OrigNumber;
                    // Searches the whole merged list, so a predecessor can come from an external
                    // list. If two sources share an OrigNumber, First takes the one added earlier:
                    // booking-file lists before external ones.
                    var prevSegs = retSegments.Where(seg => seg.OrigNumber == segNum - 1);
                    if (prevSegs.Any()) zd.StartDateTime = prevSegs.First().StartDateTime;
                }
            }

            // Changes times in place on the segments in this list. The sort below uses only the
            // date part, so changing a time here never moves a segment.
            PopulateEKLimoTimes(myGDS, retSegments);

            // Orders by calendar date and then OrigNumber, ignoring time of day. A 23:00 segment
            // numbered 1 and an 08:00 segment numbered 2 on the same day stay in the order 1, 2.
            // An empty result is returned as the same list instance, not a sorted copy.
            return !retSegments.Any()
                ? retSegments
                : retSegments.OrderBy(x => x.StartDateTime.Date).ThenBy(y => y.OrigNumber).ToList();
        }

        /// <summary>
        /// Same flow as the Basic variant, but on the detailed flight, hotel and car lists and the
        /// External flight, hotel and car lists. It can also fill CO2 details when the flag is set.
        /// </summary>
        public List<Models.GDS.BookingFile.Segments.Segment> GetAllSegmentsInDateOrder(IGDS myGDS, bool populateFlightsWithGDSCO2)
        {
            gds = myGDS;
            var retSegments = new List<Models.GDS.BookingFile.Segments.Segment>();

            BookingFileFlights.ForEach(flt => retSegments.Add(flt));
            BookingFileHotels.ForEach(htl => retSegments.Add(htl));
            BookingFileCars.ForEach(car => retSegments.Add(car));
            BookingFileTrains.ForEach(trn => retSegments.Add(trn));
            BookingFileAncillaries.ForEach(aux => retSegments.Add(aux));
            BookingFileArrivalUnknown.ForEach(arnk => retSegments.Add(arnk));
            if (ExternalFlights != null) ExternalFlights.ForEach(extFlt => retSegments.Add(extFlt));
            if (ExternalHotels != null) ExternalHotels.ForEach(extHtl => retSegments.Add(extHtl));
            if (ExternalCars != null) ExternalCars.ForEach(extCar => retSegments.Add(extCar));
            if (ExternalTrains != null) ExternalTrains.ForEach(extTrain => retSegments.Add(extTrain));
            if (ExternalAncillary != null) ExternalAncillary.ForEach(extAux => retSegments.Add(extAux));
            if (ExternalArrivalUnknown != null) ExternalArrivalUnknown.ForEach(extArnk => retSegments.Add(extArnk));

            // Besides the 1899 date, DateTime.MinValue (the default DateTime) also counts as
            // having no start date here.
            var zeroDatedSegs =
                retSegments.Where(
                    seg =>
                        seg.StartDateTime.Date.ToString("dd/MM/yyyy", CultureInfo.InvariantCulture) == "30/12/1899" ||
                        seg.StartDateTime.Equals(DateTime.MinValue));
            if (zeroDatedSegs.Any())
            {
                foreach (var zd in zeroDatedSegs)
                {
                    var segNum = zd.OrigNumber;
                    var prevSegs = retSegments.Where(seg => seg.OrigNumber == segNum - 1);
                    if (prevSegs.Any()) zd.StartDateTime = prevSegs.First().StartDateTime;
                }
            }

            PopulateEKLimoTimes(myGDS, retSegments);

            if (populateFlightsWithGDSCO2)
            {
                // Gets the source flight lists rather than retSegments. retSegments holds
                // references to the flight objects from those same lists.
                gds.FlightTransactions.PopulateWithCO2Details(BookingFileFlights);
                if (ExternalFlights != null)
                    gds.FlightTransactions.PopulateWithCO2Details(ExternalFlights);
            }

            return !retSegments.Any()
                ? retSegments
                : retSegments.OrderBy(x => x.StartDateTime.Date).ThenBy(y => y.OrigNumber).ToList();
        }

        /// <summary>
        /// Only acts for one GDS name. It picks EK ancillaries timed exactly at midnight whose
        /// EKLimoDataAvailable flag is set. It then gives each one the arrival hour and minute of
        /// the EK flight with the same flight number that arrives on the ancillary's date. Example:
        /// an ancillary at 00:00 matched to a flight arriving 14:35:50 becomes 14:35:00 on its own
        /// date, with seconds dropped.
        /// </summary>
        public void PopulateEKLimoTimes(IGDS myGDS, List<Models.GDS.BookingFile.Segments.Segment> segments)
        {
            // Exact, case-sensitive string compare. Any other GDS name returns without touching
            // the segments.
            var galMode = myGDS.GDSName == "Galileo";
            if (!galMode) return;


            // The type test also accepts any type derived from FlightBasic.
            var flights = segments.Where(f => f is FlightBasic);
            if (flights.Any())
            {
                var flightList = flights.Cast<FlightBasic>().ToList();

                // Midnight's TimeOfDay formats as "00:00:00", so an ancillary at 00:00:30 is not
                // picked. The query is lazy and is enumerated once by the foreach.
                var ekAncillaryGroundServices =
                    segments.Where(
                        s => s is Models.GDS.BookingFile.Segments.Ancillary && s.Vendor.Code == "EK" && s.StartDateTime.TimeOfDay.ToString() == "00:00:00");

                foreach (var ancGrndSvc in ekAncillaryGroundServices)
                {
                    var ekAux = ancGrndSvc as Models.GDS.BookingFile.Segments.Ancillary;
                    if (ekAux.EKLimoDataAvailable)
                    {
                        // Matches on the flight's arrival date, not its departure date. An
                        // overnight flight that leaves the day before still matches an ancillary
                        // dated on its arrival day.
                        var dateToMatch = ekAux.StartDateTime.Date;
                        var ekFlight = flightList.FirstOrDefault(f => f.Vendor.Code == "EK" && f.FlightNumber == ekAux.EK_FlightNumber && f.EndDateTime.Date == dateToMatch);
                        // The first matching flight in list order wins. If none matches, the
                        // ancillary stays at midnight.
                        if (ekFlight != null)
                            ancGrndSvc.StartDateTime = new DateTime(ancGrndSvc.StartDateTime.Year, ancGrndSvc.StartDateTime.Month, ancGrndSvc.StartDateTime.Day, ekFlight.EndDateTime.Hour, ekFlight.EndDateTime.Minute, 0);
                    }
                }
            }
        }

        /// <summary>
        /// Current local time plus the GDS's advance-booking limit in days. The time of day of the
        /// call is carried into the result.
        /// </summary>
        public DateTime GetLastPossibleDateForNewSegment(IGDS myGDS)
        {
            return DateTime.Now.AddDays(myGDS.HostTransactions.GDSMaxNumberDaysAdvanceBooking);
        }

        /// <summary>
        /// Counts months from the earliest segment if numMonthsAfterFirstSegment is positive.
        /// Otherwise it counts from the latest-dated segment if numMonthsAfterLastSegment is
        /// positive. Otherwise the result is now. Whatever is chosen is capped at the last date a
        /// segment can be booked.
        /// </summary>
        public System.DateTime GetRetentionDate(IGDS myGDS, int? numMonthsAfterLastSegment, int? numMonthsAfterFirstSegment)
        {
            // Side effect: sets gds and loads and date-patches the basic lists. Because the list
            // is date-ordered, First and Last are the earliest and latest by date, with ties
            // broken by OrigNumber.
            var segments = GetAllSegmentsInDateOrderBasic(myGDS); ;

            DateTime dtRetention = DateTime.Now;
            // A lifted comparison on int? returns false for null, so null and non-positive values
            // both skip this branch.
            if (numMonthsAfterFirstSegment > 0)
            {
                // With no segments, the months are counted from now instead.
                dtRetention = (segments.Any()) ? segments.First().StartDateTime.AddMonths(numMonthsAfterFirstSegment.Value) : DateTime.Now.AddMonths(numMonthsAfterFirstSegment.Value);
            }
            else if (numMonthsAfterLastSegment > 0)
            {
                dtRetention = (segments.Any()) ? segments.Last().StartDateTime.AddMonths(numMonthsAfterLastSegment.Value) : DateTime.Now.AddMonths(numMonthsAfterLastSegment.Value);
            }

            var dtLastPossible = GetLastPossibleDateForNewSegment(myGDS);
            // Example: with an advance limit of 300 days and a retention date 12 months away, the
            // result is now plus 300 days.
            if (dtRetention >= dtLastPossible)
                return dtLastPossible;
            else
                return dtRetention;
        }

        /// <summary>
        /// The first non-ARNK segment's start country is the reference. Every other segment must
        /// end in that same country, except hotels, which are checked by their start point. Because
        /// of this, input order matters. Null or empty input gives false.
        /// </summary>
        public bool IsAllTravelWithinSameCountry(List<Models.GDS.BookingFile.Segments.Segment> segments)
        {
            //Return false if there are not any segments

            if (segments != null && segments.Any())
            {
                // ARNK segments are left out of every check below.
                var travelSegments = segments.Where(s => !(s is ARNK));
                var startCountry = travelSegments.First().StartPointIATA.CountryTwoLetterCode;
                // Vendor 2V flights are split out because their country is read from
                // EndPointAmtrak rather than EndPointIATA.
                var flights = travelSegments.Where(s => s is Models.GDS.BookingFile.Segments.Flight && s.Vendor.Code != "2V");
                var amtrakFlights = travelSegments.Where(s => s is Models.GDS.BookingFile.Segments.Flight && s.Vendor.Code == "2V");
                var hotels = travelSegments.Where(s => s is Models.GDS.BookingFile.Segments.Hotel);
                var cars = travelSegments.Where(s => s is Models.GDS.BookingFile.Segments.Car);
                var ancillaries = travelSegments.Where(s => s is Models.GDS.BookingFile.Segments.Ancillary);
                var trains = travelSegments.Where(t => t is Models.GDS.BookingFile.Segments.Train);

                // Each group passes when it is empty, so a hotel-only booking is judged on hotels
                // alone. Only each flight's final end point is compared, not its legs. Example:
                // start in GB and a flight ending in FR gives false. Segment types not listed here
                // are not checked.
                var flightCheck = flights.Any() ? flights.All(f => ((FlightBasic)(f as Models.GDS.BookingFile.Segments.Flight)).EndPointIATA.CountryTwoLetterCode == startCountry) : true;
                var amtrakFlightCheck = amtrakFlights.Any() ? amtrakFlights.All(a => ((FlightBasic)(a as Models.GDS.BookingFile.Segments.Flight)).EndPointAmtrak.CountryCodeTwoLetter == startCountry) : true;
                var hotelCheck = hotels.Any() ? hotels.All(h => ((Models.GDS.BookingFile.Segments.Segment)(h as Models.GDS.BookingFile.Segments.Hotel)).StartPointIATA.CountryTwoLetterCode == startCountry) : true;
                var carCheck = cars.Any() ? cars.All(c => ((CarBasic)(c as Models.GDS.BookingFile.Segments.Car)).EndPointIATA.CountryTwoLetterCode == startCountry) : true;
                var ancillaryCheck = ancillaries.Any() ? ancillaries.All(a => (a as Models.GDS.BookingFile.Segments.Ancillary).EndPointIATA.CountryTwoLetterCode == startCountry) : true;
                var trainCheck = trains.Any() ? trains.All(t => (t as Models.GDS.BookingFile.Segments.Train).EndPointIATA.CountryTwoLetterCode == startCountry) : true;

                return flightCheck && amtrakFlightCheck && hotelCheck && carCheck && ancillaryCheck && trainCheck;
            }
            else return false;
        }

        /// <summary>
        /// Same shape as the same-country check, but tests the SchengenMember flag. If the first
        /// non-ARNK segment does not start in a member state, the result is false. Vendor 2V
        /// flights are excluded from the flight group and not tested at all.
        /// </summary>
        public bool IsAllTravelWithinSchengenArea(List<Models.GDS.BookingFile.Segments.Segment> segments)
        {
            //Return false if there are not any segments

            if (segments != null && segments.Any())
            {
                var travelSegments = segments.Where(s => !(s is ARNK));

                if (travelSegments.First().StartPointIATA.SchengenMember)
                {
                    var flights = travelSegments.Where(s => s is Models.GDS.BookingFile.Segments.Flight && s.Vendor.Code != "2V");
                    var hotels = travelSegments.Where(s => s is Models.GDS.BookingFile.Segments.Hotel);
                    var cars = travelSegments.Where(s => s is Models.GDS.BookingFile.Segments.Car);
                    var ancillaries = travelSegments.Where(s => s is Models.GDS.BookingFile.Segments.Ancillary);
                    var trains = travelSegments.Where(t => t is Models.GDS.BookingFile.Segments.Train);

                    // Enumerable.All already returns true on an empty sequence. So this form and
                    // the Any-guarded ternaries on the other lines give the same result.
                    var flightCheck = !flights.Any() || flights.All(f => ((FlightBasic)(f as Models.GDS.BookingFile.Segments.Flight)).EndPointIATA.SchengenMember);
                    var hotelCheck = hotels.Any() ? hotels.All(h => ((Models.GDS.BookingFile.Segments.Segment)(h as Models.GDS.BookingFile.Segments.Hotel)).StartPointIATA.SchengenMember) : true;
                    var carCheck = cars.Any() ? cars.All(c => ((CarBasic)(c as Models.GDS.BookingFile.Segments.Car)).EndPointIATA.SchengenMember) : true;
                    var ancillaryCheck = ancillaries.Any() ? ancillaries.All(a => (a as Models.GDS.BookingFile.Segments.Ancillary).EndPointIATA.SchengenMember) : true;
                    var trainCheck = trains.Any() ? trains.All(t => (t as Models.GDS.BookingFile.Segments.Train).EndPointIATA.SchengenMember) : true;

                    return flightCheck && hotelCheck && carCheck && ancillaryCheck && trainCheck;
                }
            }

            return false;
        }

        /// <summary>
        /// Returns a map from key to ETA link. The key is a two-letter country code, or EUSS for
        /// any Schengen member. The booking's own segments and each offer are judged separately. A
        /// group adds links only when its travel is neither within one country nor within Schengen.
        /// When a key repeats, the first link stored is kept, across segments and offers alike.
        /// </summary>
        public Dictionary<string, string> GetETALinks(List<Models.GDS.BookingFile.Segments.Segment> segments, List<Models.GDS.BookingFile.Offers.Offer> offers)
        {
            var etaLinks = new Dictionary<string, string>();

            if (segments != null && segments.Any())
            {
                var schengen = IsAllTravelWithinSchengenArea(segments);
                var sameCountry = IsAllTravelWithinSameCountry(segments);

                // Example: a flight from GB ending in US fails both checks, so links for its legs
                // and its end point are added.
                if (!sameCountry && !schengen)
                    GetETALinksInternal(etaLinks, segments);
            }

            if (offers != null && offers.Any())
            {
                foreach (var offer in offers)
                {
                    // Only Flights, Hotels, Cars and Aux are read from an offer.
                    var offerSegments = new List<Models.GDS.BookingFile.Segments.Segment>();
                    if (offer.Flights != null && offer.Flights.Any()) offerSegments.AddRange(offer.Flights);
                    if (offer.Hotels != null && offer.Hotels.Any()) offerSegments.AddRange(offer.Hotels);
                    if (offer.Cars != null && offer.Cars.Any()) offerSegments.AddRange(offer.Cars);
                    if (offer.Aux != null && offer.Aux.Any()) offerSegments.AddRange(offer.Aux);

                    if (offerSegments.Any())
                    {
                        // Each offer is judged on its own. A domestic offer adds nothing even when
                        // another offer, or the booking itself, adds links.
                        var schengen = IsAllTravelWithinSchengenArea(offerSegments);
                        var sameCountry = IsAllTravelWithinSameCountry(offerSegments);

                        if (!sameCountry && !schengen)
                            GetETALinksInternal(etaLinks, offerSegments);
                    }
                }
            }

            return etaLinks;
        }

        /// <summary>
        /// Adds a link for each place the traveller arrives. That means each flight leg's end and
        /// the flight's own end, a hotel's start point, and the end points of cars, trains and
        /// ancillaries. ARNK and other types add nothing.
        /// </summary>
        private void GetETALinksInternal(Dictionary<string, string> etaLinks, List<Models.GDS.BookingFile.Segments.Segment> segments)
        {

            foreach (var s in segments)
            {
                if (s is Models.GDS.BookingFile.Segments.Flight)
                {
                    var f = s as Models.GDS.BookingFile.Segments.Flight;
                    if(f.Vendor.Code=="2V")
                    {
                        // Passes false for the Schengen flag, so vendor 2V flights are always
                        // keyed by their country code.
                        AddETALinkToDictionary(etaLinks, f.EndPointAmtrak.CountryCodeTwoLetter, f.EndPointAmtrak.ETALink, false);
                    }
                    else
                    {
                        // Legs are added before the flight's own end point. With first-wins keys,
                        // a leg's link is kept when both share a key.
                        foreach (var leg in f.FlightLegs)
                        {
                            AddETALinkToDictionary(etaLinks, leg.EndPointIATA.CountryTwoLetterCode, leg.EndPointIATA.ETALink, leg.EndPointIATA.SchengenMember);
                        }
                        AddETALinkToDictionary(etaLinks, f.EndPointIATA.CountryTwoLetterCode, f.EndPointIATA.ETALink, f.EndPointIATA.SchengenMember);
                    }
                }
                else if (s is Models.GDS.BookingFile.Segments.Hotel)
                {
                    var h = s as Models.GDS.BookingFile.Segments.Hotel;
                    AddETALinkToDictionary(etaLinks, h.StartPointIATA.CountryTwoLetterCode, h.StartPointIATA.ETALink, h.StartPointIATA.SchengenMember);
                }
                else if (s is Models.GDS.BookingFile.Segments.Car)
                {
                    var c = s as Models.GDS.BookingFile.Segments.Car;
                    AddETALinkToDictionary(etaLinks, c.EndPointIATA.CountryTwoLetterCode, c.EndPointIATA.ETALink, c.EndPointIATA.SchengenMember);
                }
                else if (s is Models.GDS.BookingFile.Segments.Train)
                {
                    var t = s as Models.GDS.BookingFile.Segments.Train;
                    AddETALinkToDictionary(etaLinks, t.EndPointIATA.CountryTwoLetterCode, t.EndPointIATA.ETALink, t.EndPointIATA.SchengenMember);
                }
                else if (s is Models.GDS.BookingFile.Segments.Ancillary)
                {
                    var a = s as Models.GDS.BookingFile.Segments.Ancillary;
                    AddETALinkToDictionary(etaLinks, a.EndPointIATA.CountryTwoLetterCode, a.EndPointIATA.ETALink, a.EndPointIATA.SchengenMember);
                }
            }
        }

        /// <summary>
        /// Blank or null links are skipped. Schengen members all share the EUSS key, so legs ending
        /// in FR and then DE, both members, give one EUSS entry holding FR's link. The ContainsKey
        /// check keeps the first value, and without it Dictionary.Add would throw on a repeated
        /// key.
        /// </summary>
        private void AddETALinkToDictionary(Dictionary<string, string> etaLinks, string countryTwoLetterCode, string etaLink, bool euShengenMember)
        {
            if (!string.IsNullOrWhiteSpace(etaLink))
            {
                var key = euShengenMember ? "EUSS" : countryTwoLetterCode;
                if (!etaLinks.ContainsKey(key))
                {
                    etaLinks.Add(key, etaLink);
                }
            }
        }

        /// <summary>
        /// Splits a mixed list by type and delegates, so ancillaries and ARNK segments play no
        /// part. segments must not be null, because Enumerable.Where throws on a null source.
        /// </summary>
        public CalculatedPNRData CalculatePNRData(List<Models.GDS.BookingFile.Segments.Segment> segments, List<StoredFare> fares, List<Models.GDS.BookingFile.Tickets.Ticket> tickets, List<Models.GDS.BookingFile.Passenger> passengers)
        {
            var flights = segments.Where(s => s is Models.GDS.BookingFile.Segments.Flight).Cast<Models.GDS.BookingFile.Segments.Flight>().ToList();
            var hotels = segments.Where(s => s is Models.GDS.BookingFile.Segments.Hotel).Cast<Models.GDS.BookingFile.Segments.Hotel>().ToList();
            var cars = segments.Where(s => s is Models.GDS.BookingFile.Segments.Car).Cast<Models.GDS.BookingFile.Segments.Car>().ToList();
            var trains = segments.Where(s => s is Models.GDS.BookingFile.Segments.Train).Cast<Models.GDS.BookingFile.Segments.Train>().ToList();

            return CalculatePNRData(flights, hotels, cars, trains, fares, tickets, passengers);
        }

        /// <summary>
        /// Computes each fare's data from its own flights only, with no fares, tickets or
        /// passengers, so no baggage work is done. It stores the result on the fare, overwriting
        /// any earlier value. The returned summary ORs the boolean flags across fares but carries
        /// no totals. Null input gives a default CalculatedPNRData.
        /// </summary>
        public CalculatedPNRData CalculatePNRData(List<FareWithFlights> faresWithFlights)
        {
            var calculatedPnr = new CalculatedPNRData();

            if (faresWithFlights != null)
            {
                foreach (var fare in faresWithFlights)
                {
                    fare.CalculatedPNRData = CalculatePNRData(fare.FareFlights, null, null, null, null, null, null);
                }

                calculatedPnr.CodeSharesExist = faresWithFlights.Any(f=> f.CalculatedPNRData.CodeSharesExist);
                calculatedPnr.SeatsExist = faresWithFlights.Any(f => f.CalculatedPNRData.SeatsExist);
                calculatedPnr.StopsExist = faresWithFlights.Any(f => f.CalculatedPNRData.StopsExist);
                calculatedPnr.TransitStopsExist = faresWithFlights.Any(f => f.CalculatedPNRData.TransitStopsExist);
                calculatedPnr.NDCFlightsExist = faresWithFlights.Any(f => f.CalculatedPNRData.NDCFlightsExist);
                calculatedPnr.LowCostFlightsExist = faresWithFlights.Any(f => f.CalculatedPNRData.LowCostFlightsExist);
            }

            return calculatedPnr;
        }

        /// <summary>
        /// Sets flags and running totals per flight, then attaches baggage allowances and brand
        /// names to the flights, their legs and the passengers. Hotels, cars and trains add phone
        /// flags and CO2 totals. Any null list is skipped. The flights and passengers passed in are
        /// changed in place.
        /// </summary>
        public CalculatedPNRData CalculatePNRData(List<Models.GDS.BookingFile.Segments.Flight> flights, List<Models.GDS.BookingFile.Segments.Hotel> hotels, List<Models.GDS.BookingFile.Segments.Car> cars, List<Models.GDS.BookingFile.Segments.Train> trains, List<StoredFare> fares, List<Models.GDS.BookingFile.Tickets.Ticket> tickets, List<Models.GDS.BookingFile.Passenger> passengers)
        {
            var calculatedPnr = new CalculatedPNRData();
            if (flights != null)
            {
                foreach (var flt in flights)
                {
                    //Check boolean flags
                    if (flt.CodeShareOperator != null) calculatedPnr.CodeSharesExist = true;
                    if (flt.Seats.Any()) calculatedPnr.SeatsExist = true;
                    if (flt.NumberOfStops > 0) calculatedPnr.StopsExist = true;
                    if (flt.TransitStop) calculatedPnr.TransitStopsExist = true;
                    if (flt.IsNDCFlight) calculatedPnr.NDCFlightsExist = true;
                    if (flt.IsLowCostFlight) calculatedPnr.LowCostFlightsExist = true;


                    //generate totals
                    calculatedPnr.TotalMileageAllFlights = calculatedPnr.TotalMileageAllFlights + flt.TotalMileage;
                    calculatedPnr.TotalKilometersAllFlights = calculatedPnr.TotalKilometersAllFlights + flt.TotalKilometers;
                    // TimeSpan is immutable, so Add returns a new sum that has to be assigned
                    // back.
                    calculatedPnr.TotalFlightTimeAllFlights = calculatedPnr.TotalFlightTimeAllFlights.Add(flt.TotalJourneyFlightTime);
                    calculatedPnr.TotalGroundTimeAllFlights = calculatedPnr.TotalGroundTimeAllFlights.Add(flt.TotalJourneyGroundTime);
                    calculatedPnr.TotalJourneyTimeAllFlights = calculatedPnr.TotalJourneyTimeAllFlights.Add(flt.TotalJourneyTime);
                    calculatedPnr.TotalJourneyGroundTimeInclMarriedLayoverTimeAllFlights = calculatedPnr.TotalJourneyGroundTimeInclMarriedLayoverTimeAllFlights.Add(flt.TotalJourneyGroundTimeInclMarriedLayoverTime);
                    calculatedPnr.TotalJourneyTimeInclMarriedLayoverTimeAllFlights = calculatedPnr.TotalJourneyTimeInclMarriedLayoverTimeAllFlights.Add(flt.TotalJourneyTimeInclMarriedLayoverTime);

                    // The null-conditional makes a missing CO2 object compare as null > 0, which
                    // is false. Zero amounts are skipped as well.
                    if (flt.CO2ApplicableThisFlight?.Amount > 0)
                    {
                        calculatedPnr.FlightGDSCO2Exists = true;
                        calculatedPnr.TotalGDSCO2AllFlights = calculatedPnr.TotalGDSCO2AllFlights + flt.CO2ApplicableThisFlight.Amount;
                    }

                    //3rd partyCO2 data
                    if (flt.ThrustCarbonData != null)
                    {
                        calculatedPnr.FlightThrustCarbonCO2Exists = true;
                        calculatedPnr.TotalThrustCarbonCO2TonnesAllFlights = calculatedPnr.TotalThrustCarbonCO2TonnesAllFlights +
                            flt.ThrustCarbonData.TonnesOfEmissions;
                    }

                    // Every fare basis code matching this flight and class adds one allowance per
                    // price point, carrying that price point's passenger-type count. A flight
                    // priced under several price points gets several entries. BaggageAllowances is
                    // not cleared here, so calling this again on the same flights adds the entries
                    // again.
                    if (fares != null)
                    {
                        foreach (var fare in fares)
                        {
                            foreach (var pp in fare.PricePoints)
                            {
                                foreach (var fb in pp.FareBasisCodes)
                                {
                                    if (flt.MatchesFlightAndClass(fb.Flight))
                                    {
                                        flt.BaggageAllowances.Add(new BaggageAllowance
                                        {
                                            BagAllowance = fb.BaggageAllowance,
                                            BaggageDisclosures = fb.BaggageDisclosures,
                                            FareBasisCode = fb.CodeForGDS,
                                            PassengerAssociation = pp.OrigPassengerAssociation,
                                            PassengerType = pp.PassengerDescription,
                                            PassengerTypeCount = pp.PassengerDescriptionCountOfPassengers,
                                            SegmentAssociation = pp.OrigSegmentAssociation
                                        });

                                        //Populate Pax Type Object with the per passenger baggage allowance
                                        if (passengers != null)
                                        {
                                            // Picks each passenger whose own association is
                                            // contained in the price point's association. Each one
                                            // gets a single-passenger allowance tied to this
                                            // flight's segment association.
                                            foreach (var p in passengers.Where(p => pp.OrigPassengerAssociation.Contains(p.OrigPassengerAssociation)))
                                            {
                                                var passengerBaggageAllowance = new BaggageAllowance
                                                {
                                                    BagAllowance = fb.BaggageAllowance,
                                                    BaggageDisclosures = fb.BaggageDisclosures,
                                                    FareBasisCode = fb.CodeForGDS,
                                                    PassengerAssociation = p.OrigPassengerAssociation,
                                                    PassengerType = p.Type,
                                                    PassengerTypeCount = 1,
                                                    SegmentAssociation = flt.OrigSegmentAssociation
                                                };
                                                // A passenger keeps one entry per pair of fare basis
                                                // code and bag allowance. When the same pair shows
                                                // up on another flight, that flight's segment
                                                // association is merged into the existing entry.
                                                // Example: the same code and allowance on two
                                                // flights gives one entry covering both.
                                                var foundBA = p.BaggageAllowance.FirstOrDefault(b => b.FareBasisCode == passengerBaggageAllowance.FareBasisCode && b.BagAllowance == passengerBaggageAllowance.BagAllowance);
                                                if (foundBA == null)
                                                    p.BaggageAllowance.Add(passengerBaggageAllowance);
                                                else
                                                    foundBA.SegmentAssociation.Merge(passengerBaggageAllowance.SegmentAssociation);
                                            }
                                        }

                                        // Brand names are collected once each, and empty names are
                                        // skipped.
                                        if (!string.IsNullOrEmpty(fb.FareBrandName) && !flt.FareBrandNames.Contains(fb.FareBrandName))
                                            flt.FareBrandNames.Add(fb.FareBrandName);
                                    }
                                }
                            }
                        }
                    }

                    //Set Baggage Allowance From Ticket (if not there from Fares)
                    if (!flt.BaggageAllowances.Any() && tickets != null)
                    {
                        // Fallback used only when the fares gave this flight no allowance. It adds
                        // one single-passenger entry per matching coupon, without baggage
                        // disclosures.
                        foreach (var ticket in tickets)
                        {
                            foreach (var cpn in ticket.Coupons)
                            {
                                if (flt.MatchesFlightAndClass(cpn.FareBasis.Flight))
                                {
                                    flt.BaggageAllowances.Add(new BaggageAllowance
                                    {
                                        BagAllowance = cpn.FareBasis.BaggageAllowance,
                                        FareBasisCode = cpn.FareBasis.CodeForGDS,
                                        PassengerAssociation = cpn.OrigPassengerAssociation,
                                        PassengerType = ticket.PassengerType,
                                        PassengerTypeCount = 1,
                                        SegmentAssociation = cpn.OrigSegmentAssociation
                                    });
                                }
                            }
                        }
                    }

                    //copy baggage allowance and fare brandname into each leg
                    flt.FlightLegs.ForEach(leg =>
                    {
                        // Assigns the flight's own list instances rather than copies. Any later
                        // change to the flight's lists shows on every leg.
                        leg.BaggageAllowance = flt.BaggageAllowances;
                        leg.FareBrandName = flt.FareBrandNames;
                    });
                }
            }

            if (hotels != null)
            {
                foreach (var htl in hotels)
                {
                    // A single hotel with a non-blank phone number sets the flag.
                    if (!string.IsNullOrWhiteSpace(htl.PhoneNumber)) calculatedPnr.HotelPhoneExists = true;

                    //3rd partyCO2 data
                    if (htl.ThrustCarbonData != null)
                    {
                        calculatedPnr.HotelThrustCarbonCO2Exists = true;
                        calculatedPnr.TotalThrustCarbonCO2TonnesAllHotels = calculatedPnr.TotalThrustCarbonCO2TonnesAllHotels +
                            htl.ThrustCarbonData.TonnesOfEmissions;
                    }
                }
            }

            if (cars != null)
            {
                foreach (var car in cars)
                {
                    // Reads both location-details objects, so each must be non-null. A phone at
                    // either location sets the flag.
                    if (!string.IsNullOrWhiteSpace(car.PickUpLocationDetails.LocationPhone) || !string.IsNullOrWhiteSpace(car.DropOffLocationDetails.LocationPhone)) calculatedPnr.CarPhoneExists = true;

                    //3rd partyCO2 data
                    if (car.ThrustCarbonData != null)
                    {
                        calculatedPnr.CarThrustCarbonCO2Exists = true;
                        calculatedPnr.TotalThrustCarbonCO2TonnesAllCars = calculatedPnr.TotalThrustCarbonCO2TonnesAllCars +
                            car.ThrustCarbonData.TonnesOfEmissions;
                    }
                }
            }

            if (trains != null)
            {
                foreach (var trn in trains)
                {
                    //3rd partyCO2 data
                    if (trn.ThrustCarbonData != null)
                    {
                        calculatedPnr.TrainThrustCarbonCO2Exists = true;
                        calculatedPnr.TotalThrustCarbonCO2TonnesAllTrains = calculatedPnr.TotalThrustCarbonCO2TonnesAllTrains +
                            trn.ThrustCarbonData.TonnesOfEmissions;
                    }
                }
            }

            return calculatedPnr;
        }

        /// <summary>
        /// Null means not loaded yet. Setting the property to null makes the next read load again
        /// from gds.
        /// </summary>
        private List<Models.GDS.BookingFile.Segments.Flight> bookingFileFlights;

        /// <summary>
        /// The first read loads detailed flights from the current gds and caches them. The setter
        /// can preload a list, so the GDS is never queried for it.
        /// </summary>
        public List<Models.GDS.BookingFile.Segments.Flight> BookingFileFlights
        {
            get
            {
                if (bookingFileFlights == null)
                {
                    bookingFileFlights = gds.FlightTransactions.GetFlightsFromBookingFileDetailed();
                }
                return bookingFileFlights;
            }
            set { bookingFileFlights = value; }
        }

        private List<Models.GDS.BookingFile.Segments.Hotel> bookingFileHotels;

        public List<Models.GDS.BookingFile.Segments.Hotel> BookingFileHotels
        {
            get
            {
                if (bookingFileHotels == null)
                {
                    // Active and passive hotels share one cached list, with passive hotels added
                    // after active ones.
                    bookingFileHotels = gds.HotelTransactions.GetHotels();
                    bookingFileHotels.AddRange(gds.HotelTransactions.GetPassiveHotels());
                }
                return bookingFileHotels;
            }
            set { bookingFileHotels = value; }
        }

        private List<Models.GDS.BookingFile.Segments.Car> bookingFileCars;

        public List<Models.GDS.BookingFile.Segments.Car> BookingFileCars
        {
            get
            {
                if (bookingFileCars == null)
                {
                    // Passive cars are appended after active cars in the same cached list.
                    bookingFileCars = gds.CarTransactions.GetCars();
                    bookingFileCars.AddRange(gds.CarTransactions.GetPassiveCars());
                }
                return bookingFileCars;
            }
            set { bookingFileCars = value; }
        }

        private List<Models.GDS.BookingFile.Segments.Train> bookingFileTrains;

        public List<Models.GDS.BookingFile.Segments.Train> BookingFileTrains
        {
            get
            {
                if (bookingFileTrains == null)
                {
                    bookingFileTrains = gds.TrainTransactions.GetTrains();

                }
                return bookingFileTrains;
            }
            set { bookingFileTrains = value; }
        }

        /// <summary>
        /// Caller-supplied and never loaded here; null means none. The detailed flight, hotel and
        /// car lists are read only by GetAllSegmentsInDateOrder.
        /// </summary>
        public List<Models.GDS.BookingFile.Segments.Flight> ExternalFlights { get; set; }
        public List<Models.GDS.BookingFile.Segments.Hotel> ExternalHotels { get; set; }
        public List<Models.GDS.BookingFile.Segments.Car> ExternalCars { get; set; }
        public List<Models.GDS.BookingFile.Segments.Train> ExternalTrains { get; set; }


        private List<Models.GDS.BookingFile.Segments.FlightBasic> bookingFileFlightsBasic;

        public List<Models.GDS.BookingFile.Segments.FlightBasic> BookingFileFlightsBasic
        {
            get
            {
                if (bookingFileFlightsBasic == null)
                {
                    // Loaded separately from BookingFileFlights, so the basic and detailed flights
                    // are distinct cached lists.
                    bookingFileFlightsBasic = gds.FlightTransactions.GetFlightsFromBookingFileBasic();
                }
                return bookingFileFlightsBasic;
            }
            set { bookingFileFlightsBasic = value; }
        }

        private List<Models.GDS.BookingFile.Segments.HotelBasic> bookingFileHotelsBasic;

        public List<Models.GDS.BookingFile.Segments.HotelBasic> BookingFileHotelsBasic
        {
            get
            {
                if (bookingFileHotelsBasic == null)
                {
                    bookingFileHotelsBasic = gds.HotelTransactions.GetHotelsBasic();
                    // Passive hotels are fetched again here, apart from BookingFileHotels, and
                    // each one is cast to HotelBasic to fit this list.
                    bookingFileHotelsBasic.AddRange(gds.HotelTransactions.GetPassiveHotels().Cast<HotelBasic>().ToList());
                }
                return bookingFileHotelsBasic;
            }
            set { bookingFileHotelsBasic = value; }
        }


        private List<Models.GDS.BookingFile.Segments.CarBasic> bookingFileCarsBasic;

        public List<Models.GDS.BookingFile.Segments.CarBasic> BookingFileCarsBasic
        {
            get
            {
                if (bookingFileCarsBasic == null)
                {
                    bookingFileCarsBasic = gds.CarTransactions.GetCarsBasic();
                    // Passive cars are fetched again here and each one is cast to CarBasic to fit
                    // this list.
                    bookingFileCarsBasic.AddRange(gds.CarTransactions.GetPassiveCars().Cast<CarBasic>().ToList());
                }
                return bookingFileCarsBasic;
            }
            set { bookingFileCarsBasic = value; }
        }


        /// <summary>
        /// Read only by GetAllSegmentsInDateOrderBasic. The detailed variant uses ExternalFlights,
        /// ExternalHotels and ExternalCars instead.
        /// </summary>
        public List<Models.GDS.BookingFile.Segments.FlightBasic> ExternalFlightsBasic { get; set; }
        public List<Models.GDS.BookingFile.Segments.HotelBasic> ExternalHotelsBasic { get; set; }
        public List<Models.GDS.BookingFile.Segments.CarBasic> ExternalCarsBasic { get; set; }

        private List<Models.GDS.BookingFile.Segments.Ancillary> bookingFileAncillaries;

        public List<Models.GDS.BookingFile.Segments.Ancillary> BookingFileAncillaries
        {
            get
            {
                if (bookingFileAncillaries == null)
                {
                    // Shared by both merge methods, so a single load serves the basic and detailed
                    // paths.
                    bookingFileAncillaries = gds.AncillaryTransactions.GetAncillary();
                }
                return bookingFileAncillaries;
            }
            set { bookingFileAncillaries = value; }
        }

        private List<Models.GDS.BookingFile.Segments.ARNK> bookingFileArrivalUnknown;

        public List<Models.GDS.BookingFile.Segments.ARNK> BookingFileArrivalUnknown
        {
            get
            {
                if (bookingFileArrivalUnknown == null)
                {
                    // Shared by both merge methods. These segments sort by date like the others
                    // but are skipped by the country and Schengen checks.
                    bookingFileArrivalUnknown = gds.ARNKTransactions.GetARNKs();
                }
                return bookingFileArrivalUnknown;
            }
            set { bookingFileArrivalUnknown = value; }
        }
        /// <summary>
        /// Optional, like the other External lists, and merged by both GetAllSegmentsInDateOrder
        /// variants when set.
        /// </summary>
        public List<Models.GDS.BookingFile.Segments.ARNK> ExternalArrivalUnknown { get; set; }

        /// <summary>
        /// Optional external ancillaries, merged by both variants. PopulateEKLimoTimes adjusts them
        /// in the same way as booking-file ancillaries.
        /// </summary>
        public List<Models.GDS.BookingFile.Segments.Ancillary> ExternalAncillary { get; set; }
    }
}
