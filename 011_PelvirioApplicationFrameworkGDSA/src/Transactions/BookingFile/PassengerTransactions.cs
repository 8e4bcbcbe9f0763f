/*
 * Turns the cached PNR XML into passenger models by walking each travellerInfo node whose
 * elementManagementPassenger segment is NM. GetPassengersCommon builds one AmadeusTraveller per
 * such node, numbering surname groups from 1 and first names from 1 within each passengerData
 * block, and ExtractDOB supplies a date of birth from inline data or an identification code.
 * GetPassengersBasic maps that result straight to Passenger objects. GetPassengers first loads
 * frequent flyer and SSR travel document data, then attaches the entries whose association
 * contains the passenger's absolute name number. GetPassengerNumbers skips name parsing and
 * returns only numbers and associations.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Pelvirio.ApplicationFramework.GDS.AmadeusJALRATO.Helpers;
using System.Xml.Linq;
using Pelvirio.ApplicationFramework.GDS.Transactions.BookingFile;
using Pelvirio.ApplicationFramework.Models.GDS.BookingFile;
using Pelvirio.ApplicationFramework.Shared.Helpers;
using Pelvirio.ApplicationFramework.Models.General;

namespace Pelvirio.ApplicationFramework.GDS.AmadeusJALRATO.Transactions.BookingFile
{
    public class PassengerTransactions : IPassengerTransactions
    {

        /// <summary>
        /// Holds one name parsed from a passenger element; several can share an AbsNameNum when
        /// they sit under the same travellerInfo node.
        /// </summary>
        private class AmadeusPassenger
        {
            public string FirstName { get; set; }
            public string PaxType { get; set; }
            public DateTime DOB { get; set; }
            public int AbsNameNum { get; set; }
            public string Remark { get; set; }
            public string Surname { get; set; }
            /// <summary>
            /// 1-based position of this name within its passengerData block; the counter restarts
            /// for each passengerData.
            /// </summary>
            public int FirstNameCounter { get; set; }
        }

        /// <summary>
        /// Groups all names found under one travellerInfo node; SurnameCounter is its 1-based order
        /// among the nodes passed to GetPassengersCommon.
        /// </summary>
        private class AmadeusTraveller
        {
            /// <summary>
            /// Set from the surname of the last non-infant name added, so an infant with the same
            /// surname prints without repeating it in OrigText.
            /// </summary>
            public string MainSurname { get; set; }

            public List<AmadeusPassenger> Passengers { get; set; } = new List<AmadeusPassenger>();

            public int SurnameCounter { get; set; }

            /// <summary>
            /// Rebuilds a name line from the parsed pieces. For example, counter 1 with an adult
            /// SURNAME/FIRST of type ADT and an infant ANN with the same surname gives
            /// "1.SURNAME/FIRST(ADT)(INF/ANN/" plus the DOB and ")". An infant with a different
            /// surname has it placed straight after "(INF" with no separator.
            /// </summary>
            public string OrigText
            {
                get
                {
                    StringBuilder ret = new StringBuilder(string.Format("{0}.", SurnameCounter));
                    
                    foreach (AmadeusPassenger pax in Passengers)
                    {
                        if (pax.PaxType == "INF")
                        {
                            ret.Append("(INF");
                            if (MainSurname != pax.Surname)
                                ret.Append(pax.Surname??"");
                            // The month abbreviation comes from the current culture, and ToUpper
                            // puts it in capital letters.
                            ret.Append("/" + pax.FirstName + "/" + pax.DOB.ToString("ddMMMyy").ToUpper() + ")" );
                        } 
                        else
                        {
                            ret.Append(pax.Surname + "/" + pax.FirstName);
                            // Names parsed by GetPassengersCommon always carry a type, defaulting
                            // to ADT, so adults normally show "(ADT)" too.
                            if (!string.IsNullOrEmpty(pax.PaxType))
                                ret.Append("(" + pax.PaxType + ")");
                        }
                    }

                    return ret.ToString();
                }
            }
            
        }

        /// <summary>
        /// Returns Passenger objects that carry only the line number as OrigNumber and
        /// AbsNameNumber, plus the association; they travel through the PassengerNumbers list type.
        /// The query matches elementManagementPassenger at any depth below travellerInfo.
        /// </summary>
        public List<PassengerNumbers> GetPassengerNumbers()
        {
            List<PassengerNumbers> retVal = new List<PassengerNumbers>();

            // each element management passenger node indicates a traveller.
            IEnumerable<XElement> travellerNodes = GDSCache.GDSPNR.Descendants("travellerInfo").Descendants("elementManagementPassenger").Where(emp => emp.Element("segmentName").Value == "NM");

            foreach (XElement node in travellerNodes)
            {
                // The PNR line number doubles as the absolute name number that other elements'
                // associations are matched against in GetPassengers.
                int AbsNameNumber = Convert.ToInt32(node.Element("lineNumber").Value);
                retVal.Add(new Passenger() 
                { 
                    OrigNumber = AbsNameNumber,
                    OrigPassengerAssociation = new StarString(GDSCache.AssociationsAndCharacter, AbsNameNumber.ToString()),
                    AbsNameNumber = AbsNameNumber
                });
            }

            return retVal;
        }

        /// <summary>
        /// Same passenger list as GetPassengers but without frequent flyer, travel document, date
        /// of birth or remark fields, so only travellerInfo nodes are read.
        /// </summary>
        public List<Passenger> GetPassengersBasic()
        {
            List<Passenger> retVal = new List<Passenger>();
            // Only direct elementManagementPassenger children are checked, and nodes lacking one
            // are filtered out before segmentName is read, which GetPassengersCommon relies on.
            var travellerNodes = GDSCache.GDSPNR.Descendants("travellerInfo").Where(ti => ti.Element("elementManagementPassenger") != null
                                                                                    && ti.Element("elementManagementPassenger").Element("segmentName").Value == "NM");
            List<AmadeusTraveller> travellers = GetPassengersCommon(travellerNodes);

            foreach (AmadeusTraveller amadeusTraveller in travellers)
            {
                foreach (var amadeusPassenger in amadeusTraveller.Passengers)
                {
                    // Every name in a traveller gets the traveller's whole OrigText, so an adult
                    // and an accompanying infant share the same OrigData.
                    retVal.Add(new Passenger()
                    {
                        OrigData = amadeusTraveller.OrigText,
                        OrigNumber = amadeusPassenger.AbsNameNum,
                        OrigPassengerAssociation = new StarString(GDSCache.AssociationsAndCharacter, amadeusPassenger.AbsNameNum.ToString()),
                        SurnameGroupNumber = amadeusTraveller.SurnameCounter,
                        FirstNameNumber = amadeusPassenger.FirstNameCounter,
                        AbsNameNumber = amadeusPassenger.AbsNameNum,
                        Name = new PassengerName
                        {
                            FirstName = amadeusPassenger.FirstName,
                            Surname = amadeusPassenger.Surname
                        },
                        Type = amadeusPassenger.PaxType
                    });
                }
            }

            return retVal;
        }

        public List<Passenger> GetPassengers()
        {
            List<Passenger> retVal = new List<Passenger>();

            // Frequent flyer and SSR travel document lists are loaded once up front and filtered
            // per passenger inside the loop.
            FrequentFlyerTransactions ffTransactions = new FrequentFlyerTransactions();
            List<FrequentFlyer> frequentFlyers = ffTransactions.GetFrequentFlyerDetails();

            ServiceRequests.SSRServiceRequestTransactions svcTans = new ServiceRequests.SSRServiceRequestTransactions();
            var ssrTravelDocuments = svcTans.GetSSRTravelDocuments();

            var travellerNodes = GDSCache.GDSPNR.Descendants("travellerInfo").Where(ti => ti.Element("elementManagementPassenger") != null
                                                                                    && ti.Element("elementManagementPassenger").Element("segmentName").Value == "NM");

            IEnumerable<AmadeusTraveller> travellers = GetPassengersCommon(travellerNodes);

            foreach (AmadeusTraveller amadeusTraveller in travellers)
            {
                foreach (var amadeusPassenger in amadeusTraveller.Passengers)
                {
                    // A travel document date of birth wins when one associated with this passenger
                    // is set and its year is not 1, the year of default(DateTime). Otherwise the
                    // value from ExtractDOB is used, which for ADT names is always the default.
                    DateTime amadeusDOB = ssrTravelDocuments.FirstOrDefault(td => td.OrigPassengerAssociation.Contains(amadeusPassenger.AbsNameNum, false)
                                                                                                        && (td.DateOfBirth != null && td.DateOfBirth.Value.Year != 1))?.DateOfBirth ?? amadeusPassenger.DOB;

                    // Every document associated with this name is attached, whatever its type.
                    // Nationality then takes the first P or V document that has a nationality, and
                    // GenderFromPassport takes the first document that has a gender, in the order
                    // GetSSRTravelDocuments returns them.
                    var passportDetails = ssrTravelDocuments.Where(td => td.OrigPassengerAssociation.Contains(amadeusPassenger.AbsNameNum, false)).ToList();
                    retVal.Add(new Passenger()
                    {
                        OrigData = amadeusTraveller.OrigText,
                        OrigNumber = amadeusPassenger.AbsNameNum,
                        OrigPassengerAssociation = new StarString(GDSCache.AssociationsAndCharacter, amadeusPassenger.AbsNameNum.ToString()),
                        SurnameGroupNumber = amadeusTraveller.SurnameCounter,
                        FirstNameNumber = amadeusPassenger.FirstNameCounter,
                        AbsNameNumber = amadeusPassenger.AbsNameNum,
                        DateOfBirth = amadeusDOB,
                        FrequentFlyerDetails = frequentFlyers.Where(ff => ff.OrigPassengerAssociation.Contains(amadeusPassenger.AbsNameNum, false)).ToList(),
                        TravelDocuments = passportDetails,
                        Nationality = passportDetails.FirstOrDefault(td => (td.DocumentType.Code == "P" || td.DocumentType.Code == "V") 
                                                                                    && td.NationalityCountry != null)?.NationalityCountry,
                        GenderFromPassport = passportDetails.FirstOrDefault(td => td.Gender != null)?.Gender,
                        Name = new PassengerName(){ FirstName = amadeusPassenger.FirstName, Surname = amadeusPassenger.Surname},
                        Remark= amadeusPassenger.Remark,
                        Type = amadeusPassenger.PaxType
                    });
                }
            }

            return retVal;
        }

        /// <summary>
        /// Parses each travellerInfo node into one AmadeusTraveller. Every passenger element under
        /// every passengerData of a node becomes an AmadeusPassenger carrying that node's
        /// lineNumber, so an adult and infant in one node share AbsNameNum but differ by
        /// FirstNameCounter. Callers must pass only nodes that have an elementManagementPassenger
        /// child.
        /// </summary>
        private List<AmadeusTraveller> GetPassengersCommon(IEnumerable<XElement> travellerInfoNodes)
        {
            List<AmadeusTraveller> amadeusTravellerInfo = new List<AmadeusTraveller>();

            // Surname groups are counted by position in the filtered input, not read from the XML;
            // the first node is 1.
            int surnameCounter = 1;

            foreach (XElement _ in travellerInfoNodes)
            {
                // each element management passenger node indicates a traveller.
                XElement emp = _.Element("elementManagementPassenger");
                int AbsNameNumber = Convert.ToInt32(emp.Element("lineNumber").Value);

                AmadeusTraveller amadeusTraveller = new AmadeusTraveller() { SurnameCounter = surnameCounter };

                foreach (XElement passengerData in _.Elements("passengerData"))
                {
                    XElement ti = passengerData.Element("travellerInformation");

                    string surname = ti.Element("traveller").Element("surname").Value;
                    // Restarts at 1 for each passengerData, so numbering is per surname block
                    // rather than per traveller.
                    int firstNameCounter = 1;

                    foreach (XElement pe in ti.Descendants("passenger"))
                    {
                        // A passenger element without a type is treated as an adult.
                        string paxType = pe.Element("type")?.Value?? "ADT";
                        DateTime amadeusDOB = ExtractDOB(passengerData, paxType);

                        AmadeusPassenger amadeusPax = new AmadeusPassenger() { PaxType = paxType, AbsNameNum = AbsNameNumber };
                        amadeusPax.FirstNameCounter = firstNameCounter++;
                        // When a passenger element has no firstName, the firstName of the first
                        // untyped passenger in the same travellerInformation is used instead.
                        amadeusPax.FirstName = pe.Element("firstName")?.Value ?? ti.Descendants("passenger").First(p => p.Element("type") == null).Element("firstName")?.Value;
                        amadeusPax.Surname = surname;
                        amadeusPax.DOB = amadeusDOB;
                        // The identificationCode text is kept as the remark; ExtractDOB may also
                        // parse a date from this field for non-adults.
                        amadeusPax.Remark = pe.Element("identificationCode")?.Value;
                        
                        // Only non-infant names set MainSurname, and OrigText reads it after
                        // parsing ends, so the last such surname in the node is the one compared.
                        if (paxType != "INF")
                            amadeusTraveller.MainSurname = surname;
                        amadeusTraveller.Passengers.Add(amadeusPax);
                    }
                }

                amadeusTravellerInfo.Add(amadeusTraveller);
                surnameCounter++;
            }

            return amadeusTravellerInfo;
        }

        /// <summary>
        /// Finds a date of birth for non-adult names and returns default(DateTime) for ADT or when
        /// nothing is found. An inline dateOfBirth anywhere in the passengerData comes first.
        /// Otherwise the first passenger element of the block that has an identificationCode is
        /// parsed, and that element may belong to a different name in the same block.
        /// </summary>
        private DateTime ExtractDOB(XElement passengerData, string paxType)
        {
            if (paxType != "ADT")
            {
                // This is for infants and minors - infants need their DOB on DOCS (SSR)
                var inlineDOBPassengerElements = passengerData.Descendants("dateOfBirth");
                if (inlineDOBPassengerElements.Any())
                {
                    return DateTimeConverter.ConvertHostFormat(inlineDOBPassengerElements.First().Element("dateAndTimeDetails")
                        .Element("date").Value);
                }

                // Otherwise, use the identification code of the passenger
                IEnumerable<XElement> idCodePassengerElements = passengerData.Element("travellerInformation").Elements("passenger")
                    .Where(pe => pe.Element("identificationCode") != null);
                if (idCodePassengerElements.Any())
                {
                    return DateTimeConverter.GetDateOfBirth(idCodePassengerElements.First().Element("identificationCode").Value);
                }
            }

            // default(DateTime), year 1, stands for unknown; GetPassengers recognises it by its
            // year when deciding to use a document date instead.
            return new DateTime();
        }
    }
}
