using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Pelvirio.ApplicationFramework.GDS.Transactions.BookingFile;
using Pelvirio.ApplicationFramework.Models.GDS.BookingFile;
using Pelvirio.ApplicationFramework.Models.General;
using Pelvirio.ApplicationFramework.Shared.Helpers;
using Pelvirio.ApplicationFramework.Shared.WebApiServices;

namespace Pelvirio.ApplicationFramework.GDS.Sabre.Transactions.BookingFile
{
    /// <summary>
    /// This class provides the lists of passengers and special meals
    /// for the <see cref="Meal"/> provider.
    /// </summary>
    public class MealTransactions : IMealTransactions
    {
        /// <summary>
        /// Filled on first read of Passengers when nothing was supplied, so a caller-supplied list
        /// is used as is and is never replaced.
        /// </summary>
        private List<Passenger> _passengers;

        /// <summary>
        /// Gets or sets the list of processed passengers.
        /// </summary>
        /// <value>
        /// The passengers.
        /// </value>
        private List<Passenger> Passengers
        {
            get
            {
                // A null field makes the next read load the basic passenger list from the cached
                // reservation.
                if (_passengers == null)
                {
                    var passTran = new PassengerTransactions();
                    _passengers = passTran.GetPassengersBasic();
                }

                return _passengers;
            }
            set
            {
                _passengers = value;
            }
        }

        /// <summary>
        /// Gets special meals bookings based on passenger's number.
        /// </summary>
        /// <returns></returns>
        public List<SpecialMeal> GetSpecialMeals(List<Passenger> passengers)
        {
            // A null argument behaves like the parameterless overload: the basic passenger list is
            // loaded lazily.
            Passengers = passengers;
            return InternalGetSpecialMeals();
        }

        /// <summary>
        /// Gets the special meals.
        /// </summary>
        /// <returns></returns>
        public List<SpecialMeal> GetSpecialMeals()
        {
            // Clears any list left from an earlier call so names come from the current cached
            // reservation.
            Passengers = null;
            return InternalGetSpecialMeals();
        }

        /// <summary>
        /// Gets special meals internal.
        /// </summary>
        /// <returns>list of <see cref="SpecialMeal"/> objects.</returns>
        private List<SpecialMeal> InternalGetSpecialMeals()
        {
            var meals = new List<SpecialMeal>();

            // Get segment number for each SSR 
            IEnumerable<XElement> segmentNodes = GDSCache.GDSPNR.Descendants(GDSCache.SNSGetRes + "PassengerReservation").Descendants(GDSCache.SNSGetRes + "Segments").Descendants(GDSCache.SNSGetRes + "Segment");

            // Get every Pasenger's meal SSRs from the PNR
            IEnumerable<XElement> passengerNodes = GDSCache.GDSPNR.Descendants(GDSCache.SNSGetRes + "Reservation").Descendants(GDSCache.SNSGetRes + "PassengerReservation").Descendants(GDSCache.SNSGetRes + "Passengers").Descendants(GDSCache.SNSGetRes + "Passenger");
            // ASR meals are taken first and added without a duplicate check; GSR meals for the
            // same passenger are added afterwards only when no equal meal is already in the list.
            foreach (XElement pasenger in passengerNodes)
            {
                //Get PassengerAssociation (the relation number in the entire booking.
                IEnumerable<XElement> aSR_SpecialMeals = pasenger.Descendants(GDSCache.SNSGetRes + "SpecialRequests").Descendants(GDSCache.SNSGetRes + "SpecialMealRequest").Where(smr => smr.Attribute("type").Value == "A");
                string paxAssoc;
                if (aSR_SpecialMeals.Any()) // if there are ASR meals
                {
                    // nameAssocId is read only when the passenger has meals, so a passenger
                    // without meals and without this attribute does not throw.
                    paxAssoc = pasenger.Attribute("nameAssocId").Value;
                    foreach (XElement meal in aSR_SpecialMeals)
                    {
                        SpecialMeal newMeal = BuildMeal(meal, paxAssoc, segmentNodes);
                        // A meal whose id matches no segment request yields null and is dropped.
                        if (newMeal != null) { meals.Add(item: newMeal); }
                    }
                }

                IEnumerable<XElement> gSR_SpecialMeals = pasenger.Descendants(GDSCache.SNSGetRes + "SpecialRequests").Descendants(GDSCache.SNSGetRes + "SpecialMealRequest").Where(smr => smr.Attribute("type").Value == "G");
                if (gSR_SpecialMeals.Any()) // if there are GSR meals
                {
                    paxAssoc = pasenger.Attribute("nameAssocId").Value;
                    foreach (XElement meal in gSR_SpecialMeals)
                    {
                        SpecialMeal newMeal = BuildMeal(meal, paxAssoc, segmentNodes);
                        // Equality here is whatever SpecialMeal.Equals defines; two GSR meals that
                        // compare equal are also collapsed to one.
                        if (newMeal != null && // if the meal was built
                            !meals.Any(ml => ml.Equals(obj: newMeal)                // and the meal is not in the list yet
                                )) meals.Add(item: newMeal);                        // add the meal
                    }
                }
            }

            return meals;
        }


        /// <summary>
        /// Builds a meal based on the information from the XML tag.
        /// </summary>
        /// <param name="meal">the XML tag containing meal information.</param>
        /// <param name="paxNum">the pax assiciation number in the booking.</param>
        /// <param name="segmentNodes">the relevant segments for the booking.</param>
        /// <returns></returns>
        private SpecialMeal BuildMeal(XElement meal, string paxNum, IEnumerable<XElement> segmentNodes)
        {
            // The meal id must match the id of a GenericSpecialRequest under some segment's Air
            // element; that match gives the segment association.
            string id = meal.Attribute("id").Value;
            // Get every segment SSRs that has ID that is half of the ASR
            IEnumerable<XElement> segmentNode = segmentNodes.Where(seg => seg.Descendants(GDSCache.SNSGetRes + "Air").Descendants(GDSCache.SNSGetRes + "SegmentSpecialRequests").Descendants(GDSCache.SNSGetRes + "GenericSpecialRequest").Any(prs => prs.Attribute("id").Value == id));

            // A meal with no matching segment cannot be tied to a flight and is skipped.
            if (segmentNode.Any())
            {
                string mealCode = meal.Element(GDSCache.SNSGetRes + "MealType")?.Value;

                // An unknown meal code leaves ssrMeal null, so Name becomes null.
                var ssrMeal = Decoders.GetAllSSRCodes_Meals().Find(match: asc =>
                    asc.Code == mealCode);

                var mealDate = DateTimeConverter.ConvertSpecificFormat(meal.Element(GDSCache.SNSGetRes + "FlightDate")?.Value,
                    format: "yyyy-MM-dd");

                // Matches on the absolute name number as text, e.g. paxNum "2" matches
                // AbsNameNumber 2; with no match the meal gets an empty name and an empty Sabre
                // name number.
                IEnumerable<Passenger> passenger = Passengers.Where(pax => pax.AbsNameNumber.ToString() == paxNum);
                // OrigData joins board city, off city, flight number, class and day-month, e.g.
                // LHR, JFK, 100, Y and 2024-03-05 give "LHRJFK100Y05MAR". Month text follows the
                // current culture. Convert.ToInt32 throws when the id is not numeric.
                var newMeal = new SpecialMeal
                {
                    OrigPassengerAssociation = new StarString(GDSCache.AssociationsAndCharacter, paxNum),
                    OrigNumber = Convert.ToInt32(value: id),
                    OrigData = meal.Element(GDSCache.SNSGetRes + "BoardCity")?.Value
                               + meal.Element(GDSCache.SNSGetRes + "OffCity")?.Value
                               + meal.Element(GDSCache.SNSGetRes + "FlightNumber")?.Value
                               + meal.Element(GDSCache.SNSGetRes + "ClassOfService")?.Value
                               + mealDate.ToString(format: "ddMMM").ToUpper(),
                    Code = mealCode,
                    Name = ssrMeal?.Name,
                    Vendor = new Vendor
                    {
                        Code = meal.Element(GDSCache.SNSGetRes + "VendorCode")?.Value
                    },
                    Status = new Status
                    {
                        Code = meal.Element(GDSCache.SNSGetRes + "ActionCode")?.Value
                    },
                    PaxName = passenger.Any() ? passenger.First().Name : new PassengerName(),
                    SabreNameNumber = passenger.Any() ? passenger.First().SabreNameNumber : string.Empty,
                    OrigSegmentAssociation = new StarString(GDSCache.AssociationsAndCharacter,
                        segmentNode.First().Attribute("sequence").Value),
                };

                // When several segments match, only the first segment's sequence is used.
                return newMeal;
            }

            return null;
        }
    }
}
