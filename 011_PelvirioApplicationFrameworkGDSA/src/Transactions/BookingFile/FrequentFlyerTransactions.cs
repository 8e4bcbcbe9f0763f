/*
 * Reads the frequent flyer elements from the cached PNR XML and turns each distinct membership
 * number into one FrequentFlyer record. Both public overloads first set the passenger list, either
 * to the list passed in or to null, and then run the same private extraction. When the list is
 * null, the Passengers getter loads basic passengers through PassengerTransactions on first read.
 * If a membership number appears again, or an SSR's companyId differs from the program's company,
 * that SSR's airline is recorded as a cross-accrual vendor on the existing record instead of
 * creating a new one.
 */
using Pelvirio.ApplicationFramework.GDS.AmadeusJALRATO.Helpers;
using Pelvirio.ApplicationFramework.GDS.Transactions.BookingFile;
using Pelvirio.ApplicationFramework.Models.GDS.BookingFile;
using Pelvirio.ApplicationFramework.Models.General;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Pelvirio.ApplicationFramework.GDS.AmadeusJALRATO.Transactions.BookingFile
{
    public class FrequentFlyerTransactions : IFrequentFlyerTransactions
    {
        #region Private Properties
        /// <summary>
        /// Null means the list is not loaded yet, so the next read of Passengers fetches it.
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

        #region Public Methods
        public List<FrequentFlyer> GetFrequentFlyerDetails(List<Passenger> passengers)
        {
            // Passing null here behaves like the parameterless overload, because the getter then
            // loads the passengers itself.
            Passengers = passengers;

            return InternalGetFrequentFlyerDetails();
        }
        public List<FrequentFlyer> GetFrequentFlyerDetails()
        {
            // Clearing the field makes this call fetch a fresh passenger list instead of reusing
            // one from an earlier call on the same instance.
            Passengers = null;

            return InternalGetFrequentFlyerDetails();
        }
        #endregion

        #region Private Methods
        private List<FrequentFlyer> InternalGetFrequentFlyerDetails()
        {
            List<FrequentFlyer> frequentFlyers = new List<FrequentFlyer>();

            // Only dataElementsIndiv nodes that contain a frequentFlyerInformationGroup are read;
            // every other data element is ignored.
            IEnumerable<XElement> dataElementsIndivs = GDSCache.GDSPNR.Descendants("dataElementsMaster").Descendants("dataElementsIndiv").Where(dei => dei.Descendants("frequentFlyerInformationGroup").Any());
            foreach (XElement dataElementsIndiv in dataElementsIndivs)
            {
                string ssrType = dataElementsIndiv.Element("serviceRequest")?.Element("ssr")?.Element("type")?.Value;
                // An element without serviceRequest/ssr/type yields a null type and is still
                // processed here, but the serviceRequest read further down expects that node to
                // exist.
                if (!string.IsNullOrEmpty(ssrType) && ssrType == "CLID") { continue; } // Negative confirmation

                AssociationsConverter associations = new AssociationsConverter(dataElementsIndiv);

                IEnumerable<XElement> frequentTravellerInfos = dataElementsIndiv.Descendants("frequentFlyerInformationGroup").Descendants("frequentTravellerInfo");
                foreach (XElement frequentTravellerInfo in frequentTravellerInfos)
                {
                    XElement frequentTraveler = frequentTravellerInfo.Element("frequentTraveler");
                    // The ssr node comes from the enclosing element, so every
                    // frequentTravellerInfo inside one element shares the same companyId and
                    // status.
                    XElement serviceRequest = dataElementsIndiv.Element("serviceRequest").Element("ssr");
                    string membershipNumber = frequentTraveler.Element("membershipNumber").Value;

                    // Matching is on the membership number alone, across the whole PNR. For
                    // example, number 123 first read with program company X, then seen again under
                    // an SSR from airline Y, adds Y as a cross-accrual vendor to the first record;
                    // if the SSR airline is X, nothing is added.
                    FrequentFlyer frequentFlyer = frequentFlyers.FirstOrDefault(mm => mm.Number == membershipNumber); // Check for cross accruals
                    if(frequentFlyer != null)
                    {
                        string vendorCode = serviceRequest.Element("companyId")?.Value;
                        if (frequentFlyer.Vendor.Code != vendorCode)
                        {
                            frequentFlyer.CrossAccrualVendors.Add(CreateCrossAccrualVendor(serviceRequest));
                        }
                    }
                    else
                    {
                        // The lookup compares AbsNameNumber as text with the association's
                        // GDSString exactly. An association covering several passengers therefore
                        // finds no match, and PaxName falls back to an empty PassengerName.
                        Passenger passenger = Passengers.Where(pax => pax.AbsNameNumber.ToString() == associations.Passengers.GDSString).FirstOrDefault();

                        frequentFlyer = new FrequentFlyer()
                        {
                            Number = membershipNumber,
                            OrigData = membershipNumber,
                            OrigPassengerAssociation = associations.Passengers,
                            Status = new Status() { Code = serviceRequest.Element("status").Value },
                            Vendor = new Vendor { Code = frequentTraveler.Element("company").Value },
                            PaxName = passenger != null ? passenger.Name : new PassengerName()
                        };

                        // A new record whose SSR airline differs from the program's own company
                        // gets that airline as its first cross-accrual vendor.
                        if(serviceRequest.Element("companyId").Value != frequentFlyer.Vendor.Code)
                        {
                            frequentFlyer.CrossAccrualVendors.Add(CreateCrossAccrualVendor(serviceRequest));
                        }

                        frequentFlyers.Add(frequentFlyer);
                    }
                }
            }

            return frequentFlyers;
        }

        /// <summary>
        /// freeText is optional, so StatusText is null when the SSR has no free text; companyId and
        /// status must be present.
        /// </summary>
        private CrossAccrualVendor CreateCrossAccrualVendor(XElement serviceRequest)
        {
            return new CrossAccrualVendor
            {
                Code = serviceRequest.Element("companyId").Value,
                Status = new Status { Code = serviceRequest.Element("status").Value },
                StatusText = serviceRequest.Element("freeText")?.Value
            };
        }
        #endregion
    }
}
