/*
 * Reads the frequent-flyer entries of the cached PNR XML into FrequentFlyer models. Each entry is
 * tied to a passenger by its surname-group and first-name numbers. The passenger list is either
 * supplied by the caller or, when none is given, loaded lazily from PassengerTransactions on first
 * use. Both public overloads set the passenger list before running the shared extraction, so a
 * list never carries over from an earlier call.
 */
using Pelvirio.ApplicationFramework.Models.GDS.BookingFile;
using Pelvirio.ApplicationFramework.Models.General;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Pelvirio.ApplicationFramework.GDS.Galileo.Transactions.BookingFile
{
    /// <summary>
    /// All FrequentFlyer methods from the GDSConnector that are relevant to Galileo.<para/>
    /// See: Interfaces.ITransactions.IFrequentFlyer;
    /// </summary>
    public class FrequentFlyerTransactions : GDS.Transactions.BookingFile.IFrequentFlyerTransactions
    {
        /// <summary>
        /// Backing field for Passengers; null means the list has not been loaded yet.
        /// </summary>
        private List<Passenger> _passengers;

        private List<Passenger> Passengers
        {
            get
            {
                // Loads the basic passenger list only while the field is null, so a list set by
                // the caller is used as it stands.
                if (_passengers == null)
                {
                    var _passTransactions = new PassengerTransactions();
                    _passengers = _passTransactions.GetPassengersBasic();
                    _passTransactions = null;
                }
                return _passengers;
            }
            set
            {
                _passengers = value;
            }
        }

        /// <summary>
        /// Extract Frequent Travel Customer Info 
        /// </summary>
        /// <param name="passengers">The passengers on the PNR used to cross reference numbers to names</param>
        public List<FrequentFlyer> GetFrequentFlyerDetails(List<Passenger> passengers)
        {
            // A caller-supplied list skips the lazy fetch in the getter.
            Passengers = passengers;
            return InternalGetFrequentFlyerDetails();
        }

        /// <summary>
        /// Get the first passenger in the booking to use in the processing
        /// </summary>
        public List<FrequentFlyer> GetFrequentFlyerDetails()
        {
            // Resetting to null makes the getter load passengers from the booking on the next
            // read, instead of reusing the list from a previous call.
            Passengers = null;
            return InternalGetFrequentFlyerDetails();
        }

        private List<FrequentFlyer> InternalGetFrequentFlyerDetails()
        {
            var freqFlyerList = new List<FrequentFlyer>();

            // Builds one FrequentFlyer per FreqCustInfo element in the cached PNR; with no such
            // elements the result is an empty list.
            foreach (var ffNum in GDSCache.GDSPNR.Descendants("FreqCustInfo"))
            {
                // Convert.ToInt32 throws if either number is not numeric text. For example,
                // LNameNum 2 and PsgrNum 1 match the passenger whose SurnameGroupNumber is 2 and
                // FirstNameNumber is 1.
                int lastNameNum = Convert.ToInt32(ffNum.Element("LNameNum").Value);
                int firstNameNum = Convert.ToInt32(ffNum.Element("PsgrNum").Value);

                // When no passenger matches, the association falls back to the entry's own
                // AbsNameNum and PaxName is an empty PassengerName.
                var maybePax = Passengers.Where(pax => pax.SurnameGroupNumber == lastNameNum && pax.FirstNameNumber == firstNameNum).FirstOrDefault();

                    var absNameNum = ffNum.Element("AbsNameNum").Value;
                    var freqFlyer = new FrequentFlyer()
                    {
                        Number = ffNum.Element("FreqCustNum").Value.Trim(),
                        OrigData = ffNum.Element("FreqCustNum").Value.Trim(),
                        OrigPassengerAssociation = maybePax != null ? new StarString(GDSCache.AssociationsAndCharacter, maybePax.AbsNameNumber.ToString()) : new StarString(GDSCache.AssociationsAndCharacter, absNameNum),
                        Status = new Status() { Code = ffNum.Element("FreqCustStatus").Value.Trim() },
                        Vendor = new Vendor() { Code = ffNum.Element("FreqCustV").Value.Trim() },
                        PaxName = maybePax != null ? maybePax.Name : new PassengerName()
                    };
                    // Cross-accrual carriers are read only from the sibling element directly after
                    // this FreqCustInfo, and only when that element is named CrossAccrual.
                    var freqCustV = ffNum.NextNode as XElement;
                    if (freqCustV != null && freqCustV.Name == "CrossAccrual")
                    {
                        foreach (var carrier in freqCustV.Elements("CrossAccrualAry").Elements("CrossAccrualItem"))
                        {
                            freqFlyer.CrossAccrualVendors.Add(new CrossAccrualVendor() { Code = carrier.Element("AirV").Value });
                        }
                    }

                    freqFlyerList.Add(freqFlyer);
            }

            return freqFlyerList;
        }
    }
}
