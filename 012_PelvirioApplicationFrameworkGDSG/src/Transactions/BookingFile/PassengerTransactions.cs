/*
 * Reads passenger details out of the cached Galileo booking-file XML held in GDSCache.GDSPNR and
 * builds one Passenger per FNameInfo element. Each first-name element is paired with the nearest
 * LNameInfo sibling before it, which supplies the surname group number, the surname and the name
 * type, so the XML must place each surname group ahead of its first names. The three public
 * methods return more detail in turn: numbers only, then numbers with names and type, then a full
 * record that also draws on frequent flyer data, SSR travel documents and name remarks. Nothing is
 * stored between calls, and each call reads GDSCache again, so the cache must already hold the
 * retrieved booking.
 */
namespace Pelvirio.ApplicationFramework.GDS.Galileo.Transactions.BookingFile
{
    using Pelvirio.ApplicationFramework.GDS.Galileo.Transactions.BookingFile.ServiceRequests;
    using Pelvirio.ApplicationFramework.GDS.Transactions.BookingFile;
    using Pelvirio.ApplicationFramework.Models.GDS.BookingFile;
    using Pelvirio.ApplicationFramework.Models.General;
    using Pelvirio.ApplicationFramework.Shared.Helpers;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text.RegularExpressions;

    /// <summary>
    /// The deserialize details methods from the Gal pnr_retrieve response, related to the passenger part of the booking file.
    /// </summary>
    public class PassengerTransactions : IPassengerTransactions
    {
        /// <summary>
        /// Get the passenger numbers from the pnr_retrieve response.
        /// Used in autoAPPS for answering a question from a command, which always has passenger numbers.
        /// </summary>
        /// <returns>A List PassengerNumbers: Surname group number, First name number, Absolute name number and any Passenger Associations</returns>
        public List<PassengerNumbers> GetPassengerNumbers()
        {
            // Each entry is built as a Passenger and stored in a PassengerNumbers list, so callers
            // see only the numbering fields even though a Passenger object sits behind each one.
            List<PassengerNumbers> returnList = new List<PassengerNumbers>();
            foreach (var fNameInfo in GDSCache.GDSPNR.Descendants("FNameInfo"))
            {
                // Last() over the earlier LNameInfo siblings gives the surname group directly
                // above this first name; if no LNameInfo comes before it, Last() throws
                // InvalidOperationException.
                var lName = fNameInfo.ElementsBeforeSelf("LNameInfo").Last();
                // The absolute name number is parsed once and reused as the original number, the
                // association key and AbsNameNumber; a missing or non-numeric AbsNameNum element
                // makes this line throw.
                int absNameValue = Convert.ToInt32(fNameInfo.Element("AbsNameNum").Value);

                returnList.Add(new Passenger()
                {
                    OrigNumber = absNameValue,
                    OrigPassengerAssociation = new StarString(GDSCache.AssociationsAndCharacter, absNameValue),
                    SurnameGroupNumber = Convert.ToInt32(lName.Element("LNameNum").Value),
                    FirstNameNumber = Convert.ToInt32(fNameInfo.Element("PsgrNum").Value),
                    AbsNameNumber = absNameValue
                });
            }

            return returnList;
        }

        /// <summary>
        /// Get basic name information of all passengers from the pnr_retrieve response.
        /// </summary>
        /// <returns>A List Passenger with surname, first name, type, Surname group number, First name number, Absolute name number and any Passenger Associations</returns>
        public List<Passenger> GetPassengersBasic()
        {
            List<Passenger> returnList = new List<Passenger>();
            foreach (var fNameInfo in GDSCache.GDSPNR.Descendants("FNameInfo"))
            {
                // This uses the same pairing as GetPassengerNumbers, so every first name in one
                // surname group takes its Surname and Type from the same LNameInfo element.
                var lName = fNameInfo.ElementsBeforeSelf("LNameInfo").Last();
                int absNameValue = Convert.ToInt32(fNameInfo.Element("AbsNameNum").Value);

                returnList.Add(new Passenger()
                {
                    OrigNumber = absNameValue,
                    OrigPassengerAssociation = new StarString(GDSCache.AssociationsAndCharacter, absNameValue),
                    SurnameGroupNumber = Convert.ToInt32(lName.Element("LNameNum").Value),
                    FirstNameNumber = Convert.ToInt32(fNameInfo.Element("PsgrNum").Value),
                    AbsNameNumber = absNameValue,
                    Name = new PassengerName()
                    {
                        FirstName = fNameInfo.Element("FName").Value,
                        Surname = lName.Element("LName").Value
                    },
                    Type = lName.Element("NameType").Value
                });
            }

            return returnList;
        }

        /// <summary>
        /// Get all passengers from the pnr_retrieve response.
        /// Used by Split & Join initial cache
        /// Also used by seats/meals
        /// </summary>
        /// <returns>List of passengers with a range of their attributes</returns>
        public List<Passenger> GetPassengers()
        {
            List<Passenger> returnList = new List<Passenger>();
            var nmrs = GDSCache.GDSPNR.Descendants("FNameInfo");

            // Frequent flyer details and SSR travel documents are loaded once, before the loop,
            // and each passenger then gets only the entries whose association contains its
            // absolute name number.
            FrequentFlyerTransactions frequentFlyerTransactions = new FrequentFlyerTransactions();
            var frequentFlyerDetails = frequentFlyerTransactions.GetFrequentFlyerDetails();

            var ssrTransactions = new SSRServiceRequestTransactions();
            var travelDocuments = ssrTransactions.GetSSRTravelDocuments();

            foreach (var nmr in nmrs)
            {
                int absNameValue = Convert.ToInt32(nmr.Element("AbsNameNum").Value);

                var lName = nmr.ElementsBeforeSelf("LNameInfo").Last();
                // Takes the first NameRmkInfo whose AbsNameNum text equals this passenger's,
                // comparing strings and not numbers, and returns its NameRmk; the result is null
                // when the passenger has no name remark.
                var nameRemValues = GDSCache.GDSPNR.Descendants("NameRmkInfo").Where(rd => rd.Element("AbsNameNum").Value == nmr.Element("AbsNameNum").Value)
                    .Select(rd => rd.Element("NameRmk").Value).FirstOrDefault();

                string nameType = lName.Element("NameType").Value;

                if (nameType == "I")
                {
                    nameType = "INF";
                }

                // A date of birth from a linked travel document wins if its year is not 1, which
                // screens out default DateTime values; otherwise the date is derived from the name
                // remark text.
                DateTime? tDate = travelDocuments.FirstOrDefault(td => td.OrigPassengerAssociation != null && td.OrigPassengerAssociation.Contains(absNameValue) && td.DateOfBirth != null && td.DateOfBirth.Value.Year != 1)?.DateOfBirth;
                DateTime sDate = tDate ?? DateTimeConverter.GetDateOfBirth(nameRemValues);

                // Nationality comes from the first linked document of type P, or of type V with a
                // nationality set, and gender comes from the first linked document that has one.
                Passenger pax = new Passenger()
                {
                    OrigNumber = absNameValue,
                    OrigPassengerAssociation = new StarString(GDSCache.AssociationsAndCharacter, absNameValue),
                    SurnameGroupNumber = Convert.ToInt32(lName.Element("LNameNum").Value),
                    FirstNameNumber = Convert.ToInt32(nmr.Element("PsgrNum").Value),
                    AbsNameNumber = absNameValue,
                    DateOfBirth = sDate,
                    FrequentFlyerDetails = frequentFlyerDetails.Where(ff => ff.OrigPassengerAssociation.Contains(absNameValue)).ToList(),
                    TravelDocuments = travelDocuments.Where(td => td.OrigPassengerAssociation != null && td.OrigPassengerAssociation.Contains(absNameValue)).ToList(),
                    Nationality = travelDocuments.FirstOrDefault(td => td.OrigPassengerAssociation != null && td.OrigPassengerAssociation.Contains(absNameValue) && (td.DocumentType.Code == "P" || (td.DocumentType.Code == "V" && td.NationalityCountry != null)))?.NationalityCountry,
                    GenderFromPassport = travelDocuments.FirstOrDefault(td => td.OrigPassengerAssociation != null && td.OrigPassengerAssociation.Contains(absNameValue) && td.Gender != null)?.Gender,
                    Name = new PassengerName()
                    {
                        FirstName = nmr.Element("FName").Value,
                        Surname = lName.Element("LName").Value
                    },
                    Remark = nameRemValues,
                    Type = nameType,
                };

                // The child-age pattern is read from configuration under Travelport_ChildAge and
                // must define the named groups Type, NN and Age; on a match it overrides the type
                // chosen above and sets Age.
                if (nameRemValues != null)
                {
                    Match childAgeMatch = Regex.Match(nameRemValues, ZENMETRAConfigHelper.RegExFromSOA("Travelport_ChildAge"));

                    if (childAgeMatch.Success)
                    {
                        string childChangeType = childAgeMatch.Groups["Type"].Value;

                        // When the NN group captured NN, every occurrence of NN is removed from
                        // the type text, so a Type capture of XNN becomes X.
                        if (childAgeMatch.Groups["NN"].Value == "NN")
                        {
                            childChangeType = childChangeType.Replace("NN", "");
                        }

                        pax.Type = childChangeType;
                        // The pattern must capture Age whenever it matches, because an empty group
                        // value would make Convert.ToInt32 throw a FormatException.
                        pax.Age = Convert.ToInt32(childAgeMatch.Groups["Age"].Value);
                    }
                }
                returnList.Add(pax);
            }

            return returnList;
        }
    }
}
