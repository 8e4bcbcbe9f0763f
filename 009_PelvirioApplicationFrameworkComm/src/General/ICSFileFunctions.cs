/*
 * Turns booking segments (flights, hotels, cars, ancillaries and trains) into iCalendar text with
 * Ical.Net, and uses NodaTime to turn each local segment time into UTC by the time zone of its
 * location. Both public methods build a fresh Calendar and pass each segment to
 * CreateEventForSegment, which adds at most one event per segment. They then serialise the
 * calendar only if it holds an event, and return null otherwise. CreateEventForSegment picks a
 * branch by the segment's runtime type and fills in start, end, sequence, summary, location and
 * description, using any ICS text already set on the segment in place of the built-in templates.
 * Hotel segments that carry bare dates are written back with default times, so the caller's
 * objects are changed.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using Ical.Net;
using Ical.Net.CalendarComponents;
using Ical.Net.DataTypes;
using Ical.Net.Serialization;
using Calendar = Ical.Net.Calendar;
using Pelvirio.ApplicationFramework.Models.GDS.BookingFile.Segments;
using Pelvirio.ApplicationFramework.Models.General;
using NodaTime;

namespace Pelvirio.ApplicationFramework.Common.General
{
    /// <summary>
    /// Holds no fields, so one instance can be reused for any number of calls; the only shared
    /// state is the Calendar passed between the private methods.
    /// </summary>
    public class ICSFileFunctions
    {
        /// <summary>
        /// All segments go into one calendar, so the result is a single iCalendar document with one
        /// event per handled segment, in list order.
        /// </summary>
        public string CreateICSForEntirePNR(List<Segment> segments, string recordLocator, bool carsAndHotelsShouldBeAllDayEvent)
        {
            var myICSFile = new Calendar();

            foreach (Segment seg in segments)
            {
                CreateEventForSegment(myICSFile, seg, recordLocator, carsAndHotelsShouldBeAllDayEvent);
            }

            // An empty list, or a list whose segments match none of the handled types, leaves the
            // calendar without events, and the method then returns null rather than an empty
            // calendar.
            if (myICSFile.Events.Any())
            {
                return SerialiseCalendar(myICSFile);
            }

            return null;
        }

        /// <summary>
        /// Same as CreateICSForEntirePNR but for one segment; it returns null when the segment's
        /// type has no branch.
        /// </summary>
        public string CreateICSForSegment(Segment seg, string recordLocator, bool carsAndHotelsShouldBeAllDayEvent)
        {
            var myICSFile = new Calendar();

            CreateEventForSegment(myICSFile, seg, recordLocator, carsAndHotelsShouldBeAllDayEvent);

            if (myICSFile.Events.Any())
            {
                return SerialiseCalendar(myICSFile);
            }

            return null;
        }

        /// <summary>
        /// The type checks run in a fixed order and only the first match adds an event; a segment
        /// of any other type adds nothing. Each branch creates the event on the calendar first and
        /// then fills it in, so an exception part way through a branch can leave a partly filled
        /// event in the calendar.
        /// </summary>
        void CreateEventForSegment(Calendar myICSFile, Segment seg, string recordLocator, bool carsAndHotelsShouldBeAllDayEvent)
        {
            // Current-culture TextInfo is used below to title-case hotel names and addresses. The
            // text is lowered first because ToTitleCase leaves all-capital words as they are, so
            // "GRAND PLAZA" becomes "Grand Plaza" only after ToLower.
            System.Globalization.TextInfo textInfo = System.Globalization.CultureInfo.CurrentCulture.TextInfo;
            if (seg is Flight)
            {
                Flight flight = (Flight)seg;
                CalendarEvent eventToAdd = myICSFile.Create<CalendarEvent>();
                // Start and end are each converted with the time zone of their own airport, so a
                // flight that crosses zones still gets the right UTC instants.
                eventToAdd.Start = new CalDateTime(ConvertToUTCTime(flight.StartPointIATA, flight.StartDateTime), true);
                eventToAdd.End = new CalDateTime(ConvertToUTCTime(flight.EndPointIATA, flight.EndDateTime), true);
                // OrigNumber becomes the iCalendar SEQUENCE value of the event.
                eventToAdd.Sequence = flight.OrigNumber;
                if (string.IsNullOrEmpty(flight.ICSSubjectText))
                {
                    // The time uses the current culture's "h:mmtt" pattern, for example "9:05AM".
                    // The "operated by" part appears only when a code-share operator with a
                    // non-empty code exists.
                    eventToAdd.Summary = "FLIGHT: " + flight.StartDateTime.ToString("h:mmtt") + " on " + flight.Vendor.Code + flight.FlightNumber + " from " + flight.StartPointIATA.Code + " to " + flight.EndPointIATA.Code + " on " + flight.Vendor.Name + (flight.CodeShareOperator != null && !string.IsNullOrEmpty(flight.CodeShareOperator.Code) ? " operated by " + flight.CodeShareOperator.Name : string.Empty);
                }
                else
                {
                    eventToAdd.Summary = flight.ICSSubjectText;
                }

                    if (!string.IsNullOrEmpty(flight.ICSLocationText))
                    {
                        eventToAdd.Location = flight.ICSLocationText;
                    }
                    if (string.IsNullOrEmpty(flight.ICSDescriptionText))
                    {
                        // The journey time prints days only when Days > 0; for example 1 day 2h 5m
                        // gives "1d 2hrs 5mins" with unpadded minutes, while 2h 5m gives "2hrs
                        // 05mins". A missing terminal prints "Main Terminal".
                        eventToAdd.Description = "Note: All times are displayed in their local time zone" + System.Environment.NewLine + System.Environment.NewLine +
                                "Flight:" + System.Environment.NewLine + flight.Vendor.Name + " flight " + flight.Vendor.Code + flight.FlightNumber + System.Environment.NewLine + (flight.CodeShareOperator != null && !string.IsNullOrEmpty(flight.CodeShareOperator.Code) ? "operated by " + flight.CodeShareOperator.Name + System.Environment.NewLine : string.Empty) + System.Environment.NewLine +
                                "From:" + System.Environment.NewLine + flight.StartPointIATA.Name + " (" + flight.StartPointIATA.Code + ")" + System.Environment.NewLine +
                                flight.StartPointIATA.CityName + System.Environment.NewLine + (string.IsNullOrEmpty(flight.StartPointTerminal) ? "Main Terminal" : "Terminal " + flight.StartPointTerminal) + System.Environment.NewLine + 
                                System.Environment.NewLine +
                                "To:" + System.Environment.NewLine + flight.EndPointIATA.Name + " (" + flight.EndPointIATA.Code + ")" + System.Environment.NewLine +
                                flight.EndPointIATA.CityName + System.Environment.NewLine + (string.IsNullOrEmpty(flight.EndPointTerminal) ? "Main Terminal" : "Terminal " + flight.EndPointTerminal) + System.Environment.NewLine +
                                System.Environment.NewLine +
                                "Departing: " + flight.StartDateTime.ToString("ddd d MMM yy - HH:mm") + System.Environment.NewLine +
                                "Arriving: " + flight.EndDateTime.ToString("ddd d MMM yy - HH:mm") + System.Environment.NewLine +
                                "Journey Time: " + (flight.TotalJourneyTime.Days > 0 ? string.Format("{0}d {1}hrs {2}mins", flight.TotalJourneyTime.Days, flight.TotalJourneyTime.Hours, flight.TotalJourneyTime.Minutes) : string.Format("{0}hrs {1}mins", flight.TotalJourneyTime.Hours, flight.TotalJourneyTime.Minutes.ToString("00"))) + System.Environment.NewLine +
                                System.Environment.NewLine +
                                "Travelling: " + flight.BookingCabinName + System.Environment.NewLine +
                                System.Environment.NewLine +
                                "Airline Reference: " + flight.VendorLocator + System.Environment.NewLine +
                                "Agency Reference: " + recordLocator + System.Environment.NewLine;
                   }
                    else
                    {
                        eventToAdd.Description = flight.ICSDescriptionText;
                    }
                // These vendor codes are shown as rail rather than air. The rewrite runs after
                // Summary and Description are set, so it also changes ICS text supplied on the
                // segment.
                if (flight.Vendor.Code == "9F" || flight.Vendor.Code == "2A" || flight.Vendor.Code == "2C" || flight.Vendor.Code == "2V" || flight.Vendor.Code == "4R" || flight.Vendor.Code == "9B")
                {
                    // Replace is case-sensitive, so each of the three casings is swapped on its
                    // own; "Airline" is changed only in the description.
                    eventToAdd.Summary = eventToAdd.Summary.Replace("FLIGHT", "TRAIN").Replace("Flight", "Train").Replace("flight", "train");
                    eventToAdd.Description = eventToAdd.Description.Replace("FLIGHT", "TRAIN").Replace("Flight", "Train").Replace("flight", "train").Replace("Airline", "Railway");
                }
            }
            else if (seg is Hotel)
            {
                Hotel hotel = (Hotel)seg;
                CalendarEvent eventToAdd = myICSFile.Create<CalendarEvent>();

                // LongName is preferred, and Name is used when it is empty.
                string hotelName = string.IsNullOrEmpty(hotel.LongName) ? textInfo.ToTitleCase(hotel.Name.ToLower()) : textInfo.ToTitleCase(hotel.LongName.ToLower());

                // A start at exactly midnight is read as a bare date and gets a default check-in
                // of 16:00. This is assigned back to the hotel segment, so the caller sees the
                // changed time and the summary and description below use it.
                if (hotel.StartDateTime.Date == hotel.StartDateTime)
                {
                    hotel.StartDateTime = hotel.StartDateTime.Add(new TimeSpan(16, 0, 0));
                }

                // A bare end date gets a default check-out of 10:00, also written back to the
                // segment.
                if (hotel.EndDateTime.Date == hotel.EndDateTime)
                {
                    hotel.EndDateTime = hotel.EndDateTime.Add(new TimeSpan(10, 0, 0));
                }

                if (carsAndHotelsShouldBeAllDayEvent)
                {
                    // For an all-day event the end date is exclusive, so it is moved one day on:
                    // check-in on the 3rd and check-out on the 5th gives an event from the 3rd up
                    // to the 6th, which shows the check-out day as well.
                    eventToAdd.Start = new CalDateTime(hotel.StartDateTime.Date, false);
                    eventToAdd.End = new CalDateTime((hotel.EndDateTime.Date).AddDays(1), false);
                }
                else
                {
                    // Both ends use the zone of StartPointIATA, because a hotel stay has a single
                    // location.
                    eventToAdd.Start = new CalDateTime(ConvertToUTCTime(hotel.StartPointIATA, hotel.StartDateTime), true);
                    eventToAdd.End = new CalDateTime(ConvertToUTCTime(hotel.StartPointIATA, hotel.EndDateTime), true);
                }
                eventToAdd.Sequence = hotel.OrigNumber;
                if (string.IsNullOrEmpty(hotel.ICSSubjectText))
                {
                    eventToAdd.Summary = "HOTEL: " + hotelName + " in " + hotel.StartPointIATA.Code + " (" + hotel.StartDateTime.ToString("ddMMMyy") + " - " + hotel.EndDateTime.ToString("ddMMMyy") + ")";
                }
                else
                {
                    eventToAdd.Summary = hotel.ICSSubjectText;
                }

                    if (!string.IsNullOrEmpty(hotel.ICSLocationText))
                    {
                        eventToAdd.Location = hotel.ICSLocationText;
                    }
                    if (string.IsNullOrEmpty(hotel.ICSDescriptionText))
                    {
                        // The check-in and check-out lines appear only for timed events, since
                        // all-day events carry no time of day.
                        eventToAdd.Description =    "Note: All times are displayed in their local time zone" + System.Environment.NewLine + System.Environment.NewLine +
                                                    "Staying:" + System.Environment.NewLine + string.Format("{0} for {1} night(s){2}", hotelName, hotel.NumberOfNights, System.Environment.NewLine) +
                                                    textInfo.ToTitleCase(hotel.Address.ToString().ToLower()) + System.Environment.NewLine + (carsAndHotelsShouldBeAllDayEvent ? string.Empty : "Check in is approx " + hotel.StartDateTime.ToString("h:mmtt") + System.Environment.NewLine) +
                                                    (carsAndHotelsShouldBeAllDayEvent ? string.Empty : "Check out is usually " + hotel.EndDateTime.ToString("h:mmtt") + System.Environment.NewLine) + "Confirmation is " + hotel.ConfirmationNumber + " (" + hotel.Status.ShortName + ")" + System.Environment.NewLine;
                    }
                    else
                    {
                        eventToAdd.Description = hotel.ICSDescriptionText;
                    }

                // This non-standard property asks calendar clients that read it to show the stay
                // as free, so it does not block the user's time.
                eventToAdd.AddProperty("X-MICROSOFT-CDO-BUSYSTATUS", "FREE");
            }
            else if (seg is Car)
            {
                Car car = (Car)seg;
                CalendarEvent eventToAdd = myICSFile.Create<CalendarEvent>();

                // As with hotels, the all-day end date is moved one day on so that the return date
                // is included.
                if (carsAndHotelsShouldBeAllDayEvent)
                {
                    eventToAdd.Start = new CalDateTime(car.StartDateTime.Date, true);
                    eventToAdd.End = new CalDateTime((car.EndDateTime.Date).AddDays(1), true);
                }
                else
                {
                    eventToAdd.Start = new CalDateTime(ConvertToUTCTime(car.StartPointIATA, car.StartDateTime), true);
                    // The return time is converted in the zone of the drop-off point, which can
                    // differ from the pick-up zone.
                    eventToAdd.End = new CalDateTime(ConvertToUTCTime(car.EndPointIATA, car.EndDateTime), true);
                }

                eventToAdd.Sequence = car.OrigNumber;
                if (string.IsNullOrEmpty(car.ICSSubjectText))
                {
                    eventToAdd.Summary = "CAR: " + car.Vendor.Name + " in " + car.PickUpLocationDetails.LocationCityName + " (" + car.StartDateTime.ToString("ddMMMyy") + " - " + car.EndDateTime.ToString("ddMMMyy") + ")";
                }
                else
                {
                    eventToAdd.Summary = car.ICSSubjectText;
                }

                    if (!string.IsNullOrEmpty(car.ICSLocationText))
                    {
                        eventToAdd.Location = car.ICSLocationText;
                    }
                    if (string.IsNullOrEmpty(car.ICSDescriptionText))
                    {
                        // The car description has no time zone note and no times, because the
                        // summary and event times carry them.
                        eventToAdd.Description = "Rental:" + System.Environment.NewLine + car.Vendor.Name + System.Environment.NewLine + car.PickUpLocationDetails.LocationAddress.ToString() + System.Environment.NewLine + 
                        string.Format("Requested {0} car(s) for {1} day(s){2}", car.NumberOfCars, car.NumberOfDays, System.Environment.NewLine) +
                        "Confirmation is " + car.ConfirmationNumber + " (" + car.Status.ShortName + ")" + System.Environment.NewLine;
                    }
                    else
                    {
                        eventToAdd.Description = car.ICSDescriptionText;
                    }

                // Car rentals are also marked free for clients that read this property.
                eventToAdd.AddProperty("X-MICROSOFT-CDO-BUSYSTATUS", "FREE");
            }
            else if (seg is Ancillary)
            {
                Ancillary anc = (Ancillary)seg;
                CalendarEvent eventToAdd = myICSFile.Create<CalendarEvent>();

                // With no start location code no zone can be looked up, so the raw start time is
                // used and the event is given one day.
                if (anc.StartPointIATA == null || string.IsNullOrEmpty(anc.StartPointIATA.Code))
                {
                    eventToAdd.Start = new CalDateTime(anc.StartDateTime, false);
                    eventToAdd.End = eventToAdd.Start.AddDays(1);
                }
                else
                {
                    // When a start location exists, the end is chosen as follows: a missing end
                    // (MinValue) gives one hour after the start; an end equal to the start gives
                    // one hour for a timed value or the same instant for a bare date; any other
                    // bare end date is pushed one day on; and a timed end is converted as it
                    // stands.
                    eventToAdd.Start = new CalDateTime(ConvertToUTCTime(anc.StartPointIATA, anc.StartDateTime), true);

                    //If unknown or start date is same as end date
                    if (anc.EndDateTime == DateTime.MinValue)
                    {
                        eventToAdd.End = eventToAdd.Start.AddHours(1);
                    }
                    else if (anc.EndDateTime == anc.StartDateTime)
                    {
                        // Start equals end here, so a midnight start means the segment carries a
                        // bare date on both sides.
                        if (anc.StartDateTime.Date == anc.StartDateTime)
                        {
                            eventToAdd.End = new CalDateTime(ConvertToUTCTime(anc.EndPointIATA, anc.EndDateTime), false);
                        }
                        else
                        {
                            // A timed single point, for example 14:00 to 14:00, becomes 14:00 to
                            // 15:00 local before the conversion to UTC.
                            eventToAdd.End = new CalDateTime(ConvertToUTCTime(anc.EndPointIATA, anc.EndDateTime.AddHours(1)), true);
                        }
                    }
                    else
                    {
                        if (anc.EndDateTime.Date == anc.EndDateTime)
                        {
                            // A bare end date is pushed one day on so that the whole last day is
                            // covered.
                            eventToAdd.End = new CalDateTime(ConvertToUTCTime(anc.EndPointIATA, anc.EndDateTime.AddDays(1)), true);
                        }
                        else
                        {
                            eventToAdd.End = new CalDateTime(ConvertToUTCTime(anc.EndPointIATA, anc.EndDateTime), true);
                        }
                    }
                }

                eventToAdd.Sequence = anc.OrigNumber;
                //Handle LIMO differently
                if (anc.SubType == "Limo" && !string.IsNullOrEmpty(anc.EK_Info))
                {
                    // The limo layout is used only when SubType is exactly "Limo" and EK_Info has
                    // text; otherwise a limo falls through to the generic ancillary text below.
                    if (string.IsNullOrEmpty(anc.ICSSubjectText))
                    {
                        eventToAdd.Summary = "LIMO: Emirates Limo Service in " + anc.StartPointIATA?.CityName;
                    }
                    else
                    {
                        eventToAdd.Summary = anc.ICSSubjectText;
                    }

                        if (!string.IsNullOrEmpty(anc.ICSLocationText))
                        {
                            eventToAdd.Location = anc.ICSLocationText;
                        }
                        if (string.IsNullOrEmpty(anc.ICSDescriptionText))
                        {
                            // An EK_ArriveOrDepart of "D" reads from EK_Info to the station; any
                            // other value, including null, reads the other way round as an
                            // arrival.
                            eventToAdd.Description = (anc.EK_ArriveOrDepart == "D" ? "Departure" : "Arrival") + " service" + System.Environment.NewLine + "From " + (anc.EK_ArriveOrDepart == "D" ? anc.EK_Info : anc.StartPointIATA?.Name) + " to " + (anc.EK_ArriveOrDepart == "D" ? anc.StartPointIATA?.Name : anc.EK_Info) + System.Environment.NewLine;
                        }
                        else
                        {
                            eventToAdd.Description = anc.ICSDescriptionText;
                        }
                    // The early return stops the generic ancillary summary and description below
                    // from overwriting the limo text.
                    return;
                }

                if (string.IsNullOrEmpty(anc.ICSSubjectText))
                {
                    // The null-conditional gives an empty name when there is no start location, so
                    // the summary still builds.
                    eventToAdd.Summary = anc.SubType + ": Arrangements in " + anc.StartPointIATA?.Name + " (" + anc.StartDateTime.ToString("ddMMMyy") + ")";
                }
                else
                {
                    eventToAdd.Summary = anc.ICSSubjectText;
                }

                    if (!string.IsNullOrEmpty(anc.ICSLocationText))
                    {
                        eventToAdd.Location = anc.ICSLocationText;
                    }
                    if (string.IsNullOrEmpty(anc.ICSDescriptionText))
                    {
                        // Each AdditionalInfo entry becomes one line of the description; with no
                        // entries, the segment's OrigData is used as it is.
                        if (anc.AdditionalInfo.Any())
                        {
                            StringBuilder builder = new StringBuilder();
                            foreach (AdditionalInfo info in anc.AdditionalInfo)
                            {
                                builder.Append(info.Data + System.Environment.NewLine);
                            }

                            eventToAdd.Description = builder.ToString();
                        }
                        else
                        {
                            eventToAdd.Description = anc.OrigData;
                        }
                    }
                    else
                    {
                        eventToAdd.Description = anc.ICSDescriptionText;
                    }
            }
            else if (seg is Train)
            {
                Train train = (Train)seg;
                CalendarEvent eventToAdd = myICSFile.Create<CalendarEvent>();
                // A train with no start location code gets the same one-day event as an ancillary
                // without a location.
                if (train.StartPointIATA == null || string.IsNullOrEmpty(train.StartPointIATA.Code))
                {
                    eventToAdd.Start = new CalDateTime(train.StartDateTime, false);
                    eventToAdd.End = eventToAdd.Start.AddDays(1);
                }
                else
                {
                    eventToAdd.Start = new CalDateTime(ConvertToUTCTime(train.StartPointIATA, train.StartDateTime), true);

                    //If unknown or start date is same as end date
                    if (train.EndDateTime == DateTime.MinValue)
                    {
                        // Unlike ancillaries, a train with no end time gets a zero-length event
                        // that ends at its start.
                        eventToAdd.End = eventToAdd.Start;
                    }
                    else if (train.EndPointIATA == null || string.IsNullOrEmpty(train.EndPointIATA.Code))
                    {
                        // With no end location code, the end is converted in the start zone, which
                        // assumes the train does not cross a zone.
                        eventToAdd.End = new CalDateTime(ConvertToUTCTime(train.StartPointIATA, train.EndDateTime), true);
                    }
                    else
                    {
                        eventToAdd.End = new CalDateTime(ConvertToUTCTime(train.EndPointIATA, train.EndDateTime), true);
                    }
                }

                eventToAdd.Sequence = train.OrigNumber;
                if (string.IsNullOrEmpty(train.ICSSubjectText))
                {
                    // Train summaries use station names, where flight summaries use location
                    // codes.
                    eventToAdd.Summary = "TRAIN: " + train.StartDateTime.ToString("h:mmtt") + " on " + train.Vendor.Code + train.TrainNumber + " from " + train.StartPointStationName + " to " + train.EndPointStationName + " on " + train.Vendor.Name;
                }
                else
                {
                    eventToAdd.Summary = train.ICSSubjectText;
                }

                    if (!string.IsNullOrEmpty(train.ICSLocationText))
                    {
                        eventToAdd.Location = train.ICSLocationText;
                    }

                    if (string.IsNullOrEmpty(train.ICSDescriptionText))
                    {
                        // The train description uses ConfirmationNumber as the railway reference
                        // and the caller's record locator as the agency reference.
                        eventToAdd.Description = "Note: All times are displayed in local time at origin/destination" + System.Environment.NewLine + System.Environment.NewLine +
                                "" + train.Vendor.Name + " train " + train.Vendor.Code + train.TrainNumber + System.Environment.NewLine +
                                "From:" + System.Environment.NewLine + train.StartPointStationName + System.Environment.NewLine + System.Environment.NewLine +
                                "To: " + System.Environment.NewLine + train.EndPointStationName + System.Environment.NewLine + System.Environment.NewLine +
                                "Travelling: " + train.BookingClassName + System.Environment.NewLine + System.Environment.NewLine +
                                "Railway Reference: " + train.ConfirmationNumber + System.Environment.NewLine +
                                "Agency Reference: " + recordLocator + System.Environment.NewLine;
                    }
                    else
                    {
                        eventToAdd.Description = train.ICSDescriptionText;
                    }
            }
        }

        /// <summary>
        /// Serialises the whole calendar, with all the events added so far, into iCalendar text.
        /// </summary>
        string SerialiseCalendar(Calendar myICSFile)
        {
            CalendarSerializer calendarSerializer = new CalendarSerializer();
            return calendarSerializer.SerializeToString(myICSFile);
        }

        /// <summary>
        /// Reads startOrEndTime as wall-clock time at the given location and returns the matching
        /// UTC instant; when it cannot convert, it returns the input unchanged. Example: 14:00
        /// local in a zone at UTC+1 gives 13:00.
        /// </summary>
        DateTime ConvertToUTCTime(IATACode code, DateTime startOrEndTime)
        {
            try
            {
                // The location's own zone id is preferred, and the city's zone id is used when it
                // is empty. An unknown id makes the Tzdb indexer throw, which the general catch
                // below handles.
                DateTimeZone timeZone = !string.IsNullOrEmpty(code.TZTimeZoneName) ? DateTimeZoneProviders.Tzdb[code.TZTimeZoneName] : DateTimeZoneProviders.Tzdb[code.CityTZTimeZoneName];
                // FromDateTime takes the clock fields only and ignores the DateTime's Kind.
                LocalDateTime local = LocalDateTime.FromDateTime(startOrEndTime);
                ZonedDateTime timeZonedLocalTime = local.InZoneStrictly(timeZone); // This may NOT exist, or may be ambiguous (The former will throw, the latter will return the earlier mapping)
                return timeZonedLocalTime.ToDateTimeUtc();
            }
            catch (AmbiguousTimeException ambig)
            {
                // For a local time that occurs twice, as when clocks go back, the earlier of the
                // two instants is chosen.
                return ambig.EarlierMapping.ToDateTimeUtc();
            }
            catch (Exception)
            {
                // Any other failure, such as a skipped local time, an unknown zone id or a null
                // code, returns the local time unchanged, and the caller then uses it as if it
                // were UTC.
                return startOrEndTime;
            }
        }
    }
}
