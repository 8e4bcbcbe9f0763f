/*
 * Builds the special meal list for the current booking from the cached PNR XML. Each programmatic
 * SSR whose code appears in the meal SSR code list becomes a SpecialMeal, linked to its matching
 * passenger and its segment associations. Callers can supply the passengers. When none are
 * supplied, the Passengers getter loads the basic list through PassengerTransactions on first use
 * and keeps it in the backing field.
 */
using Pelvirio.ApplicationFramework.GDS.Galileo.Helpers;
using Pelvirio.ApplicationFramework.GDS.Transactions.BookingFile;
using Pelvirio.ApplicationFramework.Models.GDS.BookingFile;
using Pelvirio.ApplicationFramework.Models.General;
using Pelvirio.ApplicationFramework.Shared.WebApiServices;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Pelvirio.ApplicationFramework.GDS.Galileo.Transactions.BookingFile
{
    public class MealTransactions : IMealTransactions
    {
        private List<Passenger> _passengers;
        private List<Passenger> Passengers
        {
            get
            {
                // A null field triggers the load, and later reads reuse the loaded list until it
                // is reassigned.
                if (_passengers == null)
                {
                    PassengerTransactions trans = new PassengerTransactions();
                    _passengers = trans.GetPassengersBasic();
                    trans = null;
                }
                return _passengers;
            }
            set
            {
                _passengers = value;
            }
        }
        public List<SpecialMeal> GetSpecialMeals(List<Passenger> passengers)
        {
            // Replaces any earlier list, so matching uses exactly the caller's passengers.
            Passengers = passengers;
            return InternalGetSpecialMeals();
        }
        public List<SpecialMeal> GetSpecialMeals()
        {
            // Clearing the field makes the getter reload passengers from the booking.
            Passengers = null;
            return InternalGetSpecialMeals();
        }
        private List<SpecialMeal> InternalGetSpecialMeals()
        {
            // Initialise the return list.
            List<SpecialMeal> specialMeals = new List<SpecialMeal>();

            // Iterate through the PNR SSRs and compare them against a local copy of the SSR codes to see if any of them are assigned to special meals.
            foreach (XElement ssr in GDSCache.GDSPNR.Descendants("ProgramaticSSR").Where(ssr => ssr.Element("SSRCode") != null &&
                Decoders.GetAllSSRCodes_Meals().Any(amc => amc.Code == ssr.Element("SSRCode").Value)))
            {
                // Get the associations and build a new SpecialMeal object for each one.
                AssociationsConverter associations = new AssociationsConverter(ssr.Element("SegNum"), ssr.Element("AppliesToAry").Descendants("AppliesTo"));
                string currentSSRCode = ssr.Element("SSRCode").Value;
                // First cannot come up empty here, because the Where filter only passes SSRs whose
                // code exists in the meal list.
                var currentMeal = Decoders.GetAllSSRCodes_Meals().First(asc => asc.Code == currentSSRCode);

                // Find the matching passenger
                Passenger associatedPassenger = PassengerFinder.FindMatchingPassenger(Passengers, ssr.Element("AppliesToAry"));

                // OrigData uses the value of the element right after the SSR when that element is
                // a ProgramaticSSRText, and falls back to the SSR code otherwise. OrigNumber is
                // parsed from GFAXNum as an int.
                specialMeals.Add(new SpecialMeal()
                {
                    OrigPassengerAssociation = associatedPassenger.OrigPassengerAssociation,
                    OrigSegmentAssociation = associations.Segments,
                    OrigNumber = Convert.ToInt32(ssr.Element("GFAXNum").Value),
                    OrigData = (ssr.ElementsAfterSelf().First().Name == "ProgramaticSSRText" ? ssr.ElementsAfterSelf().First().Value : currentSSRCode),
                    Code = currentSSRCode,
                    Name = currentMeal.Name,
                    Status = new Status() { Code = ssr.Element("Status").Value },
                    PaxName = associatedPassenger.Name
                });
            }

            // Return the special meal object list.
            return specialMeals;
        }
    }
}
