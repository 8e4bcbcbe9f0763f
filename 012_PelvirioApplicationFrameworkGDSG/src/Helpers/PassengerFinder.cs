/*
 * Finds a passenger in a list by surname-group and first-name numbers, or by name text. The
 * overloads that take XML or strings convert the numbers to integers and pass them to the integer
 * overload. The two-string overload first fetches the passenger list through
 * PassengerTransactions. When nothing matches, the result is a new Passenger whose surname is
 * "Unknown Association", not null.
 */
using Pelvirio.ApplicationFramework.GDS.Galileo.Transactions.BookingFile;
using Pelvirio.ApplicationFramework.Models.GDS.BookingFile;
using Pelvirio.ApplicationFramework.Models.General;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Pelvirio.ApplicationFramework.GDS.Galileo.Helpers
{
    public class PassengerFinder
    {
        public static Passenger FindMatchingPassenger(string surnameNumber, string firstnameNumber)
        {
            var psgr = new PassengerTransactions();
            List<Passenger> searchPassengers = psgr.GetPassengersBasic();

            return FindMatchingPassenger(searchPassengers, surnameNumber, firstnameNumber);
        }

        public static Passenger FindMatchingPassenger(List<Passenger> passengers, XElement appliesToAryNode)
        {
            // First throws if the element is absent, and Convert.ToInt32 throws on non-numeric
            // text.
            int surnameNumber = System.Convert.ToInt32(appliesToAryNode.Descendants("LNameNum").First().Value);
            int firstnameNumber = System.Convert.ToInt32(appliesToAryNode.Descendants("PsgrNum").First().Value);

            return FindMatchingPassenger(passengers, surnameNumber, firstnameNumber);
        }

        public static Passenger FindMatchingPassenger(List<Passenger> passengers, string surnameNumber, string firstnameNumber)
        {
            int snum = System.Convert.ToInt32(surnameNumber);
            int fnum = System.Convert.ToInt32(firstnameNumber);
            return FindMatchingPassenger(passengers, snum, fnum);
        }

        public static Passenger FindMatchingPassenger(List<Passenger> passengers, int surnameNumber, int firstnameNumber)
        {
            var paxFound = passengers.Where(pax => pax.SurnameGroupNumber == surnameNumber && pax.FirstNameNumber == firstnameNumber);
            // If several passengers share both numbers, the first in list order is returned.
            if (paxFound.Any()) return paxFound.First();

            return new Passenger() { Name = new PassengerName() { Surname = "Unknown Association" } };
        }

        public static Passenger FindMatchingPassenger(List<Passenger> passengers, string searchString)
        {
            // Only the text after the last '-' is compared. For example, "A-1ABC" gives "1ABC",
            // and TrimStart then removes every leading '1', so "11ABC" also becomes "ABC".
            var Names = searchString.Split('-');

            if(Names.Count() > 0)
            {
                string nameOnEnd = Names[Names.Length - 1].TrimStart('1');
                // Equality is exact against FullNameGDSFormat, so case or spacing differences give
                // the placeholder passenger.
                var paxFound = passengers.Where(pax => pax.Name.FullNameGDSFormat == nameOnEnd);
                if (paxFound.Any()) return paxFound.First();
                return new Passenger() { Name = new PassengerName() { Surname = "Unknown Association" } };
            }

            var paxFoundAny = passengers.Where(pax => searchString.Contains(pax.Name.FullNameGDSFormat));

            if (paxFoundAny.Any()) return paxFoundAny.First();

            return new Passenger() { Name = new PassengerName() { Surname = "Unknown Association" } };
        }
    }
}
