/*
 * Turns each flight's raw list of availability booking classes, stored under the AvailClasses
 * custom property, into a ranked set of distinct cabin names. For every flight holding that key,
 * each class is wrapped in a temporary Flight so the Flight model can name its cabin; the distinct
 * names are then written back as AvailClasses0, AvailClasses1 and so on, in a fixed order from
 * premium first down to economy, title-cased with the current thread's culture. The source key is
 * removed afterwards, and flights without it are left untouched.
 */
using Pelvirio.ApplicationFramework.Models.GDS.BookingFile.Segments;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;

namespace Pelvirio.ApplicationFramework.GDS.Helpers
{
    public class AvailabilityClassesHelper
    {
        public static void DecodeAvailabilityClassesExtended(List<Flight> flights)
        {
            TextInfo textInfo = Thread.CurrentThread.CurrentCulture.TextInfo;
            for (int i = 0; i < flights.Count; i++)
            {
                Flight flight = flights[i];
                if (flight.CustomProperties.Any((cp => (cp.Key == "AvailClasses"))))
                {
                    var startIata = flight.StartPointIATA;

                    // We look for any segments that are "void" (start city is empty or OrigNumber == 0)
                    if (flight.StartPoint.Trim() == string.Empty || flight.OrigNumber == 0)
                    {
                        // Borrows the previous flight's end point only when no connecting start
                        // point is set yet and a previous flight exists; the first flight (i = 0)
                        // keeps its own start IATA.
                        if (flight.AvailabilityConnectingFlightStartPointIATA == null && i > 0)
                        {
                            startIata = flights[i - 1].EndPointIATA;
                            flight.AvailabilityConnectingFlightStartPointIATA = flights[i - 1].EndPointIATA;
                        }
                    }

                    var classes = (List<string>)flight.CustomProperties["AvailClasses"];

                    var vendorCabins = new List<Models.General.VendorCabin>();

                    foreach (var clas in classes)
                    {
                        // The temporary flight copies this flight's vendor, number, equipment,
                        // route and start time but carries one class at a time, giving one cabin
                        // name per class.
                        var fl = new Flight { Vendor = flight.Vendor, BookingClass = clas, FlightNumber = flight.FlightNumber, CodeShareOperator = flight.CodeShareOperator, EquipmentCode = flight.EquipmentCode, StartPointIATA = startIata, EndPointIATA = flight.EndPointIATA, StartDateTime = flight.StartDateTime };

                        vendorCabins.Add(new Models.General.VendorCabin() { Cabin = fl.BookingCabinNameForAvailabilityDecoder });
                    }

                    var classCounts = vendorCabins.Select(c => c.Cabin).Distinct();

                    // Get a better-ordered list
                    var orderedList = new List<string>();

                    // Any cabin name other than these five is dropped here; e.g. distinct names
                    // ECONOMY and FIRST give AvailClasses0 = First and AvailClasses1 = Economy.
                    if (classCounts.Contains("PREMIUM FIRST"))
                        orderedList.Add("PREMIUM FIRST");
                    if (classCounts.Contains("FIRST"))
                        orderedList.Add("FIRST");
                    if (classCounts.Contains("BUSINESS"))
                        orderedList.Add("BUSINESS");
                    if (classCounts.Contains("PREMIUM ECONOMY"))
                        orderedList.Add("PREMIUM ECONOMY");
                    if (classCounts.Contains("ECONOMY"))
                        orderedList.Add("ECONOMY");


                    var ii = 0;

                    foreach (var cou in orderedList)
                    {
                        // Lowercasing first matters because TextInfo.ToTitleCase leaves words that
                        // are entirely uppercase unchanged.
                        var s = cou.ToLower();

                        flight.CustomProperties[string.Format("AvailClasses{0}", ii++)] = textInfo.ToTitleCase(s);
                    }

                    // Just make sure we get rid of this property
                    flight.CustomProperties.Remove("AvailClasses");
                }
            }
        }
    }
}
