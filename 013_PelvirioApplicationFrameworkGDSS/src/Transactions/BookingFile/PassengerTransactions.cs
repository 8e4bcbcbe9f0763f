/*
 * Turns each Reservation/PassengerReservation/Passengers/Passenger node of the cached Sabre PNR in
 * GDSCache.GDSPNR into a Passenger, at three levels of detail. All three methods derive the same
 * numbering from the nameId and nameAssocId attributes. GetPassengersBasic adds names and child or
 * infant typing, and GetPassengers further joins frequent flyer entries and SSR travel documents
 * by passenger association. Nothing is cached here, so each call reads the PNR as it stands at
 * that moment. MealTransactions calls GetPassengersBasic to fill its lazy passenger list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Pelvirio.ApplicationFramework.GDS.Sabre.Transactions.BookingFile.ServiceRequests;
using Pelvirio.ApplicationFramework.GDS.Transactions.BookingFile;
using Pelvirio.ApplicationFramework.Models.GDS.BookingFile;
using Pelvirio.ApplicationFramework.Models.GDS.BookingFile.ServiceRequests;
using Pelvirio.ApplicationFramework.Models.General;
using Pelvirio.ApplicationFramework.Shared.Helpers;

namespace Pelvirio.ApplicationFramework.GDS.Sabre.Transactions.BookingFile
{
    public class PassengerTransactions : IPassengerTransactions
    {
        /// <summary>
        /// Reads only numbering data; names, types and documents are left unset.
        /// </summary>
        public List<PassengerNumbers> GetPassengerNumbers()
        {
            List<PassengerNumbers> passNumbers = new List<PassengerNumbers>();

            // PASSENGER DETAILS
            IEnumerable<XElement> passengerNodes = GDSCache.GDSPNR.Descendants(GDSCache.SNSGetRes + "Reservation").Descendants(GDSCache.SNSGetRes + "PassengerReservation").Descendants(GDSCache.SNSGetRes + "Passengers").Descendants(GDSCache.SNSGetRes + "Passenger");
            foreach (XElement passengerNode in passengerNodes)
            {
                // nameId is expected as two dot-separated numbers: "01.02" gives surname group 1,
                // first name 2 and SabreNameNumber "1.2", because the int round trip drops leading
                // zeros. A nameId without a dot makes numbers[1] throw.
                string[] numbers = passengerNode.Attribute("nameId").Value.Split(separator: '.');
                // nameAssocId is the absolute passenger number behind OrigNumber, AbsNameNumber
                // and the association StarString; meals and travel documents are matched to
                // passengers on this value.
                int absName = Convert.ToInt32(value: passengerNode.Attribute("nameAssocId").Value);
                // The list is typed as PassengerNumbers but holds Passenger instances carrying
                // only these fields.
                passNumbers.Add(item: new Passenger
                {
                    OrigNumber = absName, // is not the same thing as SabreNameNumber but they are related, 
                    OrigPassengerAssociation = new StarString(associationsAndCharacter: GDSCache.AssociationsAndCharacter, paxNum: absName, markFirst: false),
                    SurnameGroupNumber = Convert.ToInt32(value: numbers[0]),
                    FirstNameNumber = Convert.ToInt32(value: numbers[1]),
                    SabreNameNumber = Convert.ToInt32(value: numbers[0]) + "." + Convert.ToInt32(value: numbers[1]),
                    AbsNameNumber = absName,
                });
            }
            return passNumbers;
        }

        /// <summary>
        /// Names and Type/Age are filled here because MealTransactions takes PaxName and
        /// SabreNameNumber from these objects when no passenger list is passed to it.
        /// </summary>
        public List<Passenger> GetPassengersBasic()
        {
            List<Passenger> passengers = new List<Passenger>();

            // PASSENGER DETAILS
            IEnumerable<XElement> passengerNodes = GDSCache.GDSPNR.Descendants(GDSCache.SNSGetRes + "Reservation").Descendants(GDSCache.SNSGetRes + "PassengerReservation").Descendants(GDSCache.SNSGetRes + "Passengers").Descendants(GDSCache.SNSGetRes + "Passenger");
            foreach (XElement passengerNode in passengerNodes)
            {
                string[] numbers = passengerNode.Attribute("nameId").Value.Split(separator: '.');
                int absName = Convert.ToInt32(value: passengerNode.Attribute("nameAssocId").Value);
                var newPas = new Passenger
                {
                    OrigNumber = absName, // is not the same thing as SabreNameNumber but they are related, 
                    OrigPassengerAssociation = new StarString(associationsAndCharacter: GDSCache.AssociationsAndCharacter, paxNum: absName, markFirst: false),
                    SurnameGroupNumber = Convert.ToInt32(value: numbers[0]),
                    FirstNameNumber = Convert.ToInt32(value: numbers[1]),
                    SabreNameNumber = Convert.ToInt32(value: numbers[0]) + "." + Convert.ToInt32(value: numbers[1]),
                    AbsNameNumber = absName,
                    // Basic variables added for meals:
                    Name = new PassengerName
                    {
                        FirstName = passengerNode.Element(GDSCache.SNSGetRes + "FirstName").Value,
                        Surname = passengerNode.Element(GDSCache.SNSGetRes + "LastName").Value,
                    }
                };

                // referenceNumber is optional. When it matches the configured
                // Sabre_PassengerChildAge pattern, the whole text becomes Type, and Age is set
                // only if the named group Age took part in the match. A non-matching value is
                // dropped.
                var remark = passengerNode.Attribute("referenceNumber")?.Value;
                if (remark != null)
                {
                    Match match_paxType = Regex.Match(remark, ZENMETRAConfigHelper.RegExFromSOA("Sabre_PassengerChildAge"));
                    if (match_paxType.Success)
                    {
                        newPas.Type = remark;
                        if (match_paxType.Groups["Age"].Success)
                        {
                            newPas.Age = Convert.ToInt32(value: match_paxType.Groups["Age"].Value);
                        }
                    }
                }

                // This runs after the remark handling, so an infant ends as INF even if its
                // reference number matched the child pattern.
                if (passengerNode.Attribute("nameType").Value == "I")
                {
                    newPas.Type = "INF";
                }

                passengers.Add(item: newPas);
            }

            return passengers;
        }

        public List<Passenger> GetPassengers()
        {
            List<Passenger> passengers = new List<Passenger>();
            // Frequent flyer and travel document lists are built once for the whole PNR before the
            // loop. They are then filtered per passenger by OrigPassengerAssociation.Contains, so
            // a document linked to several passengers appears in each of their lists.
            var ffTrans = new FrequentFlyerTransactions();
            List<FrequentFlyer> frequentFlyerDetails = ffTrans.GetFrequentFlyerDetails();

            var ssrTrans = new SSRServiceRequestTransactions();
            List<TravelDocument> travelDocuments = ssrTrans.GetSSRTravelDocuments();

            // PASSENGER DETAILS
            IEnumerable<XElement> passengerNodes = GDSCache.GDSPNR
                                                    .Descendants(GDSCache.SNSGetRes + "Reservation")
                                                    .Descendants(GDSCache.SNSGetRes + "PassengerReservation")
                                                    .Descendants(GDSCache.SNSGetRes + "Passengers")
                                                    .Descendants(GDSCache.SNSGetRes + "Passenger");

            // Collects the GenericSpecialRequest elements of every passenger, not just the current
            // one, so the infant lookup can find an INFT request by name whichever node holds it.
            IEnumerable<XElement> spam = GDSCache.GDSPNR
                .Descendants(GDSCache.SNSGetRes + "Reservation")
                .Descendants(GDSCache.SNSGetRes + "PassengerReservation")
                .Descendants(GDSCache.SNSGetRes + "Passengers")
                .Descendants(GDSCache.SNSGetRes + "Passenger")
                .Descendants(GDSCache.SNSGetRes + "SpecialRequests")
                .Descendants(GDSCache.SNSGetRes + "GenericSpecialRequest");


            foreach (XElement passengerNode in passengerNodes)
            {
                string[] numbers = passengerNode.Attribute("nameId").Value.Split(separator: '.');
                var absNameValue = Convert.ToInt32(value: passengerNode.Attribute("nameAssocId").Value);

                // Takes this passenger's first document whose birth date is set and whose year is
                // not 1, which skips DateTime.MinValue placeholders; with none, DateOfBirth ends
                // as default(DateTime). For nationality, a passport qualifies even when its
                // NationalityCountry is null, while a visa counts only when it has one.
                DateTime? dateOfBirth = travelDocuments
                    .FirstOrDefault(predicate: td => td.OrigPassengerAssociation.Contains(value: absNameValue, markFirst: false) &&
                                                    td.DateOfBirth != null && td.DateOfBirth.Value.Year != 1)?.DateOfBirth;

                // Nationality and gender take the first matching document of this passenger.
                var newPax = new Passenger
                {
                    OrigNumber = absNameValue, // is not the same thing as SabreNameNumber but they are related, 
                    OrigPassengerAssociation = new StarString(associationsAndCharacter: GDSCache.AssociationsAndCharacter, paxNum: absNameValue, markFirst: false),
                    SurnameGroupNumber = Convert.ToInt32(value: numbers[0]),
                    FirstNameNumber = Convert.ToInt32(value: numbers[1]),
                    SabreNameNumber = Convert.ToInt32(value: numbers[0]) + "." + Convert.ToInt32(value: numbers[1]),
                    AbsNameNumber = absNameValue,
                    DateOfBirth = dateOfBirth.GetValueOrDefault(),
                    FrequentFlyerDetails = frequentFlyerDetails.Where(predicate: ff => ff.OrigPassengerAssociation.Contains(value: absNameValue, markFirst: false)).ToList(),
                    TravelDocuments = travelDocuments.Where(predicate: td => td.OrigPassengerAssociation.Contains(value: absNameValue, markFirst: false)).ToList(),
                    Nationality = travelDocuments.FirstOrDefault(predicate: td => td.OrigPassengerAssociation.Contains(value: absNameValue, markFirst: false) &&
                                                    (td.DocumentType.Code == "P" || (td.DocumentType.Code == "V" && td.NationalityCountry != null)))?.NationalityCountry,
                    GenderFromPassport = travelDocuments.FirstOrDefault(predicate: td => td.OrigPassengerAssociation.Contains(value: absNameValue, markFirst: false) && td.Gender != null)?.Gender,
                    Name = new PassengerName
                    {
                        FirstName = passengerNode.Element(GDSCache.SNSGetRes + "FirstName").Value,
                        Surname = passengerNode.Element(GDSCache.SNSGetRes + "LastName").Value,
                    },
                };

                // Unlike GetPassengersBasic, a reference number that does not match the child-age
                // pattern is kept as Remark.
                var remark = passengerNode.Attribute("referenceNumber")?.Value;
                if (remark != null)
                {
                    Match match_paxType = Regex.Match(remark, ZENMETRAConfigHelper.RegExFromSOA("Sabre_PassengerChildAge"));
                    if (match_paxType.Success)
                    {
                        newPax.Type = remark;
                        if (match_paxType.Groups["Age"].Success)
                        {
                            newPax.Age = Convert.ToInt32(value: match_paxType.Groups["Age"].Value);
                        }
                    }
                    else
                    {
                        newPax.Remark = remark;
                    }
                }

                // passengerType is applied after the remark, so it overwrites a Type taken from
                // the remark. Age is replaced only when passengerType itself matches with an Age
                // group: a remark giving age 5 and a non-matching passengerType leave Age 5 with
                // Type set to the passengerType.
                var type = passengerNode.Attribute("passengerType")?.Value;
                if (type != null)
                {
                    newPax.Type = type;
                    Match match_pfcType = Regex.Match(type,
                        ZENMETRAConfigHelper.RegExFromSOA("Sabre_PassengerChildAge"));
                    if (match_pfcType.Success && match_pfcType.Groups["Age"].Success)
                    {
                        newPax.Age = Convert.ToInt32(value: match_pfcType.Groups["Age"].Value);
                    }
                }

                // Infant marking comes last and overrides both earlier Type assignments.
                if (passengerNode.Attribute("nameType").Value == "I")
                {
                    newPax.Type = "INF";

                    // Infant date of birth from the INFT special service request
                    IEnumerable<XElement> infantRequests = spam.Where(src => src.Element(GDSCache.SNSGetRes + "Code")?.Value == "INFT");
                    if (infantRequests.Any())
                    {
                        // Picks the first INFT request whose FreeText starts with "/" + Surname +
                        // "/" + FirstName, e.g. "/AB/CD" for surname AB and first name CD. A match
                        // replaces any birth date taken from travel documents.
                        XElement infantRequest = infantRequests.FirstOrDefault(src => src.Element(GDSCache.SNSGetRes + "FreeText").Value
                            .StartsWith("/" + newPax.Name.Surname + "/" + newPax.Name.FirstName));
                        if (infantRequest != null)
                        {
                            newPax.DateOfBirth = DateTimeConverter.GetDateOfBirth(infantRequest.Element(GDSCache.SNSGetRes + "FreeText").Value);
                        }
                    }
                }

                // Only direct Profiles/Profile children are read. With several TVL profiles the
                // last ProfileID wins, and a TVL profile without a ProfileID element sets it to
                // null.
                foreach (XElement profile in passengerNode.Elements(GDSCache.SNSGetRes + "Profiles").Elements(GDSCache.SNSGetRes + "Profile"))
                {
                    if (profile.Element(GDSCache.SNSGetRes + "ProfileType")?.Value == "TVL")
                        newPax.PassengerProfileID = profile.Element(GDSCache.SNSGetRes + "ProfileID")?.Value;
                }

                passengers.Add(item: newPax);
            }

            return passengers;
        }
    }
}
