/*
 * Lists the special meal SSRs from the cached PNR, producing one SpecialMeal for each associated
 * passenger who is found. Passengers are cached the same way as elsewhere: the list is set by the
 * chosen overload, or loaded lazily when null. Each SSR's type is looked up in the meal code list
 * from Decoders, and codes not in that list produce nothing. An association of "ALL" is treated as
 * passenger 1 only.
 */
using Pelvirio.ApplicationFramework.GDS.AmadeusJALRATO.Helpers;
using Pelvirio.ApplicationFramework.GDS.Transactions.BookingFile;
using Pelvirio.ApplicationFramework.Models.GDS.BookingFile;
using Pelvirio.ApplicationFramework.Models.General;
using DalmeVia.EncodeDecode;
using Pelvirio.ApplicationFramework.Shared.WebApiServices;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Pelvirio.ApplicationFramework.GDS.AmadeusJALRATO.Transactions.BookingFile
{
    public class MealTransactions : IMealTransactions
    {
        #region Private Properties
        /// <summary>
        /// Null means not loaded; the getter fills it once through PassengerTransactions.
        /// </summary>
        private List<Passenger> _passengers = null;
        private List<Passenger> Passengers
        {
            get
            {
                if(_passengers == null) // Only load if not already loaded
                {
                    PassengerTransactions ppTransactions = new PassengerTransactions();
                    _passengers = ppTransactions.GetPassengersBasic();
                    ppTransactions = null; // Release some memory
                }

                return _passengers;
            }
            set
            {
                _passengers = value;
            }
        }
        #endregion

        public List<SpecialMeal> GetSpecialMeals(List<Passenger> passengers)
        {
            // A null argument makes the getter load passengers itself.
            Passengers = passengers;

            return InternalGetSpecialMeals();
        }
        public List<SpecialMeal> GetSpecialMeals()
        {
            // Forces a fresh passenger load rather than reusing an earlier list.
            Passengers = null;

            return InternalGetSpecialMeals();
        }
        private List<SpecialMeal> InternalGetSpecialMeals()
        {
            List<SpecialMeal> specialMeals = new List<SpecialMeal>();

            // Every data element must carry elementManagementData/segmentName, and SSR elements
            // must carry serviceRequest, or this filter throws.
            IEnumerable<XElement> dataElementsIndivs = GDSCache.GDSPNR.Descendants("dataElementsMaster").Descendants("dataElementsIndiv").Where(dei => dei.Element("elementManagementData").Element("segmentName").Value == "SSR" && dei.Element("serviceRequest").Descendants("ssr").Any());
            foreach (XElement dataElementsIndiv in dataElementsIndivs)
            {
                AssociationsConverter associations = new AssociationsConverter(dataElementsIndiv);
                XElement serviceRequest = dataElementsIndiv.Element("serviceRequest").Element("ssr");

                string ssrCode = serviceRequest.Element("type").Value;
                // The Where is lazy, so the returned meal list is filtered again at Any() and
                // again at each First() inside the loop.
                IEnumerable<SSRInfoRespDto> ssrCodesInfo = Decoders.GetAllSSRCodes_Meals().Where(asc => asc.Code == ssrCode);

                // For example, three passengers with association ALL yield one meal, for passenger
                // 1.
                string[] passengers = associations.Passengers.GDSString == "ALL" ? new string[] { "1" } : associations.Passengers.ToArray();

                if(ssrCodesInfo.Any())
                {
                    foreach (string paxNumber in passengers)
                    {
                        // Association numbers with no matching passenger are skipped silently.
                        Passenger passenger = Passengers.Where(pax => pax.AbsNameNumber.ToString() == paxNumber).FirstOrDefault();
                        if(passenger != null)
                        {
                            // The passenger association comes from the matched passenger, while
                            // the segment association and line number come from the SSR element.
                            specialMeals.Add(new SpecialMeal
                            {
                                OrigPassengerAssociation = passenger.OrigPassengerAssociation,
                                OrigSegmentAssociation = associations.Segments,
                                OrigNumber = Convert.ToInt32(dataElementsIndiv.Element("elementManagementData").Element("lineNumber").Value),
                                OrigData = ssrCode,
                                Code = ssrCode,
                                Name = ssrCodesInfo.First().Name,
                                Vendor = new Vendor { Code = serviceRequest.Element("companyId").Value },
                                Status = new Status { Code = serviceRequest.Element("status").Value },
                                PaxName = passenger != null ? passenger.Name : new PassengerName()
                            });
                        }
                    }
                }
            }

            // Empty when no meal SSRs match or no passengers resolve.
            return specialMeals;
        }
    }
}
