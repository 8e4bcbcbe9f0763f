/*
 * Builds the frequent flyer list from the cached PNR by walking each reservation Passenger element
 * and its directly nested FrequentFlyer elements. Entries are keyed by membership number: the
 * first sighting creates a FrequentFlyer with supplier, partnership codes and any different
 * receiving carrier, and later sightings only add cross-accrual carriers. Passenger names come
 * from matching the nameAssocId attribute against a passenger list that the caller supplies or
 * that is loaded lazily from PassengerTransactions.
 */
namespace Pelvirio.ApplicationFramework.GDS.Sabre.Transactions.BookingFile
{
    using Models.GDS.BookingFile;
    using Pelvirio.ApplicationFramework.GDS.Transactions.BookingFile;
    using System.Collections.Generic;
    using System.Linq;
    using System.Xml.Linq;
    using Models.General;

    public class FrequentFlyerTransactions : IFrequentFlyerTransactions
    {
        private List<Passenger> _passengers;
        /// <summary>
        /// Lazy list: a null backing field is filled from GetPassengersBasic on first read, so
        /// setting null forces a fresh load the next time a name is needed.
        /// </summary>
        private List<Passenger> Passengers
        {
            get
            {
                if (_passengers == null)
                {
                    var pt = new PassengerTransactions();
                    _passengers = pt.GetPassengersBasic();
                    pt = null;
                }

                return _passengers;
            }
            set
            {
                _passengers = value;
            }
        }

        /// <summary>
        /// A null argument behaves like the parameterless overload and triggers the lazy load.
        /// </summary>
        public List<FrequentFlyer> GetFrequentFlyerDetails(List<Passenger> passengers)
        {
            Passengers = passengers;

            return InternalGetFrequentFlyerDetails();
        }

        public List<FrequentFlyer> GetFrequentFlyerDetails()
        {
            // Clears any list left by an earlier call on this instance, so names are looked up
            // against a freshly loaded list.
            Passengers = null;

            return InternalGetFrequentFlyerDetails();
        }

        private List<FrequentFlyer> InternalGetFrequentFlyerDetails()
        {
            var frequentFlyers = new List<FrequentFlyer>();

            // Descendants matches each level at any depth, not only as direct children.
            var passengerElements = GDSCache.GDSPNR
                .Descendants(GDSCache.SNSGetRes + "Reservation").Descendants(GDSCache.SNSGetRes + "PassengerReservation").Descendants(GDSCache.SNSGetRes + "Passengers").Descendants(GDSCache.SNSGetRes + "Passenger");

            foreach (var parentPassengerElement in passengerElements)
            {
                //in internal passenger list, FFs are one level nested in a passenger element
                var ffElements = parentPassengerElement.Elements(GDSCache.SNSGetRes + "FrequentFlyer");

                if (ffElements.Any())
                {
                    foreach (var ffLocalElement in ffElements)
                    {
                        // Element returns null for a missing Number, so a FrequentFlyer element
                        // without one throws here.
                        var membershipNumber = ffLocalElement.Element(GDSCache.SNSGetRes + "Number").Value;

                        // Deduplicates across passengers: with number 123 first seen with supplier
                        // AA and seen again with receiving carrier BA, the existing entry gains
                        // cross-accrual BA with that element's status, and a repeat with carrier
                        // AA adds nothing.
                        var existingFF = frequentFlyers.FirstOrDefault(f => f.Number == membershipNumber);
                        if (existingFF != null)
                        {
                            // ReceivingCarrierCode is optional here, as in the
                            // null-checked read for new entries below.
                            var vendorCode = ffLocalElement.Element(GDSCache.SNSGetRes + "ReceivingCarrierCode")?.Value;
                            if (vendorCode != null && existingFF.Vendor.Code != vendorCode)
                            {
                                existingFF.CrossAccrualVendors.Add(new CrossAccrualVendor
                                {
                                    Code = vendorCode,
                                    Status = new Status { Code = ffLocalElement.Element(GDSCache.SNSGetRes + "StatusCode").Value }
                                });
                            }
                        }
                        else
                        {
                            // Each passenger element must carry nameAssocId; it is compared with
                            // the string form of AbsNameNumber.
                            var paxNum = parentPassengerElement.Attribute("nameAssocId").Value;
                            // Reading Passengers here is what triggers the lazy load, and only
                            // when a new membership number is found.
                            var passExpressionOrValue = Passengers.Where(pax => pax.AbsNameNumber.ToString() == paxNum);

                            // If no passenger matches nameAssocId, an empty name is used
                            // instead.
                            var ff = new FrequentFlyer
                            {
                                Number = membershipNumber,
                                OrigData = membershipNumber,
                                OrigPassengerAssociation = new StarString(GDSCache.AssociationsAndCharacter, paxNum),
                                Status = new Status { Code = ffLocalElement.Element(GDSCache.SNSGetRes + "StatusCode").Value },
                                Vendor = new Vendor { Code = ffLocalElement.Element(GDSCache.SNSGetRes + "SupplierCode").Value, },
                                PaxName = passExpressionOrValue.Any() ? passExpressionOrValue.First().Name : new PassengerName(),
                                SabreNameNumber = passExpressionOrValue.Any() ? passExpressionOrValue.First().SabreNameNumber : string.Empty
                            };

                            // A missing PartnershipAirlineCodes element yields no codes; codes
                            // equal to the supplier code are skipped, and repeats are kept.
                            var partnershipAirlineCodes = ffLocalElement.Element(GDSCache.SNSGetRes + "PartnershipAirlineCodes");
                            foreach (var partnershipCodeElement in partnershipAirlineCodes?.Elements(GDSCache.SNSGetRes + "Code") ?? Enumerable.Empty<XElement>())
                            {
                                var partnershipCode = partnershipCodeElement.Value;
                                if (partnershipCode != null && partnershipCode != ff.Vendor.Code)
                                {
                                    ff.PartnershipAirlineVendorCodes.Add(partnershipCode);
                                }
                            }
                            // Sorted with the default string comparer, so the order does not
                            // follow the XML order.
                            ff.PartnershipAirlineVendorCodes?.Sort();

                            // A receiving carrier different from the supplier becomes the first
                            // cross-accrual vendor: supplier AA with receiving carrier BA adds BA
                            // with the element's status code.
                            if (ffLocalElement.Element(GDSCache.SNSGetRes + "ReceivingCarrierCode") != null && ffLocalElement.Element(GDSCache.SNSGetRes + "ReceivingCarrierCode").Value != ff.Vendor.Code)
                            {
                                ff.CrossAccrualVendors.Add(new CrossAccrualVendor
                                {
                                    Code = ffLocalElement.Element(GDSCache.SNSGetRes + "ReceivingCarrierCode").Value,
                                    Status = new Status { Code = ffLocalElement.Element(GDSCache.SNSGetRes + "StatusCode").Value }
                                });
                            }

                            frequentFlyers.Add(ff);
                        }
                    }
                }
            }

            // Entries appear in order of each number's first sighting; empty when no FrequentFlyer
            // elements exist.
            return frequentFlyers;
        }
    }
}
