/*
 * Builds SSR objects from the cached reservation's OpenReservationElement entries. An entry is
 * used when its type is SRVC, its ServiceRequest serviceType is SSR, and its code is one of those
 * Decoders.GetAllSSRCodes knows; codes whose type is SEAT are then dropped. Each request is linked
 * to a passenger by mapping its NameRefNumber through AssociationsConverter's absolute name
 * numbers and comparing the result with the passenger list. That list is either passed in or
 * loaded lazily from PassengerTransactions. GetSSRTravelDocuments reuses the same extraction and
 * then parses DOCS and DOCO free text into TravelDocument objects.
 */
using Pelvirio.ApplicationFramework.GDS.Sabre.Helpers;
using Pelvirio.ApplicationFramework.GDS.Transactions.BookingFile.ServiceRequests;
using Pelvirio.ApplicationFramework.Models.GDS.BookingFile;
using Pelvirio.ApplicationFramework.Models.GDS.BookingFile.ServiceRequests;
using Pelvirio.ApplicationFramework.Models.General;
using Pelvirio.ApplicationFramework.Shared.Helpers;
using Pelvirio.ApplicationFramework.Shared.WebApiServices;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Pelvirio.ApplicationFramework.GDS.Sabre.Transactions.BookingFile.ServiceRequests
{
    public class SSRServiceRequestTransactions : ISSRServiceRequestTransactions
    {
        /// <summary>
        /// Backing field for the passenger list. The public entry points reset it before each
        /// extraction, so a list from an earlier call is never reused by accident.
        /// </summary>
        List<Passenger> _passengers;

        /// <summary>
        /// Loads the basic passenger list from PassengerTransactions only on first read while the
        /// field is null, and reuses that list for the rest of the extraction.
        /// </summary>
        private List<Passenger> Passengers
        {
            get
            {
                if (_passengers == null)
                {
                    var passengerTran = new PassengerTransactions();
                    _passengers = passengerTran.GetPassengersBasic();
                    passengerTran = null;
                }
                return _passengers;
            }
            set { _passengers = value; }
        }

        public List<SSR> GetSSRServiceRequests(List<Passenger> passengers)
        {
            // Uses the caller's list for matching. Passing null has the same effect as the
            // overload without parameters, because the getter then loads the passengers itself.
            Passengers = passengers;
            return InternalGetSSRServiceRequests();
        }

        public List<SSR> GetSSRServiceRequests()
        {
            // Clearing the field makes the getter load a fresh passenger list instead of keeping
            // one set by an earlier call.
            Passengers = null;
            return InternalGetSSRServiceRequests();
        }

        public List<TravelDocument> GetSSRTravelDocuments()
        {
            Passengers = null;
            var tmpSSRs = InternalGetSSRServiceRequests();
            var travelDocList = new List<TravelDocument>();
            // Only DOCS (standard document) and DOCO (other document, here the visa layout)
            // requests become travel documents. Each is parsed on its own, from OrigData split on
            // '/'.
            tmpSSRs.FindAll(ssr => ssr.Code == "DOCS" || ssr.Code == "DOCO")
                .ForEach(ssr =>
                {
                    // Any exception while parsing one SSR, such as a too-short split or a bad
                    // date, drops only that document, and processing goes on with the next one.
                    try
                    {
                        var docDataSplit = ssr.OrigData.Split('/');

                        //Documents
                        var docType = new TravelDocumentType() { Code = ssr.Code == "DOCS" || docDataSplit.Length == 2 || docDataSplit[0] == "K" || docDataSplit[0] == "R" ? docDataSplit[0] : docDataSplit[1] };
                        // K and R documents keep their number at index 1, and every other type at
                        // index 2, so the DOCO example above gives "A123".
                        var docNumber = (docType.Code == "K" || docType.Code == "R") ? docDataSplit[1] : docDataSplit[2];
                        DateTime? docIssueDate = default;
                        DateTime? docDob = default;
                        DateTime? docExpiry = default;
                        var docIssuedCountry = new Country();
                        string docIssuedLocation = string.Empty;
                        var docNationality = new Country();
                        string docNationalityLocation = string.Empty;
                        var histricCountry = new Country();
                        var docGender = new Gender();

                        if (ssr.Code == "DOCS") //Standard
                        {
                            // The "DB" form holds only a birth date at index 1 and a gender at
                            // index 2, so country and expiry keep their empty defaults.
                            if (docDataSplit[0] == "DB") //Date of birth input only
                            {
                                docDob = DateTimeConverter.ConvertHostFormat(docDataSplit[1], "", false, true); //DDMMMYY
                                docGender.Code = docDataSplit[2];
                            }
                            else
                            {
                                // The full DOCS layout used here is issuing country at index 1,
                                // nationality at 3, birth date at 4, gender at 5 and expiry at 6.
                                // An empty index 6 leaves ExpiryDate null.
                                docDob = DateTimeConverter.ConvertHostFormat(docDataSplit[4], "", false, true); //DDMMMYY
                                docIssuedCountry = new Country(docDataSplit[1]);
                                docNationality = new Country(docDataSplit[3]);
                                docGender.Code = docDataSplit[5];
                                docExpiry = string.IsNullOrEmpty(docDataSplit[6]) ? default : DateTimeConverter.ConvertHostFormat(docDataSplit[6], "", false, false);
                            }
                        }
                        else if (docType.Code == "V") //Visa
                        {
                            // Visa layout: index 0 is nationality, 3 is the issuing place, 4 is
                            // the issue date, 5 is the applicable country, and the optional 7 is
                            // the expiry. A DOCO whose type is not "V" keeps only its type and
                            // number.
                            docIssueDate = DateTimeConverter.ConvertHostFormat(docDataSplit[4], "", false, false);

                            if(!string.IsNullOrEmpty(docDataSplit[0]))
                            {
                                // A two- or three-character value is read as a country code, and
                                // any longer value as a free-text location. In the example,
                                // "LONDON" (six characters) becomes NationalityLocation.
                                if (docDataSplit[0].Length == 2 || docDataSplit[0].Length == 3)
                                {
                                    docNationality = new Country(docDataSplit[0]);
                                }
                                else
                                {
                                    docNationalityLocation = docDataSplit[0];
                                }
                            }
                            
                            if(!string.IsNullOrEmpty(docDataSplit[3]))
                            {
                                // The same length test splits the issuing field: "US" in the
                                // example becomes IssuedByCountry rather than IssuedByLocation.
                                if (docDataSplit[3].Length == 2 || docDataSplit[3].Length == 3)
                                {
                                    docIssuedCountry = new Country(docDataSplit[3]);
                                }
                                else
                                {
                                    docIssuedLocation = docDataSplit[3];
                                }
                            }
                            
                            histricCountry = new Country(docDataSplit[5]);
                            // The example has only six parts, so the count check leaves the expiry
                            // null instead of reading index 7.
                            docExpiry = docDataSplit.Count() > 7 && !string.IsNullOrEmpty(docDataSplit[7]) ? DateTimeConverter.ConvertHostFormat(docDataSplit[7], "", false, false) : default;
                        }

                        // The document is built from the source SSR, and the parsed values are set
                        // on top of it.
                        var ssrTravelDoc = new TravelDocument(ssr)
                        {
                            DocumentType = docType,
                            DocumentNumber = docNumber,
                            IssueDate = docIssueDate,
                            DateOfBirth = docDob,
                            ExpiryDate = docExpiry,
                            IssuedByCountry = docIssuedCountry,
                            IssuedByLocation = docIssuedLocation,
                            NationalityCountry = docNationality,
                            NationalityLocation = docNationalityLocation,
                            ApplicableToCountry = histricCountry,
                            Gender = docGender
                        };
                        travelDocList.Add(ssrTravelDoc);
                    }catch(Exception)
                    {
                        //Invalid Doc
                    }
                });

            return travelDocList;
        }

        private List<SSR> InternalGetSSRServiceRequests()
        {
            var tmpSSRs = new List<SSR>();

            // An element is kept only if every check in the chain holds. A missing type attribute,
            // a non-SRVC type, a non-SSR serviceType or an unknown code each returns false.
            var ssrsElements = GDSCache.GDSPNR.Descendants(GDSCache.SNSGetRes + "OpenReservationElements").Descendants(GDSCache.SNSOpenRes + "OpenReservationElement").Where(
                ssr =>
                {
                    if (ssr.Attribute("type") != null)
                    {
                        if (ssr.Attribute("type")?.Value == "SRVC")
                        {
                            if (ssr.Element(GDSCache.SNSOpenRes + "ServiceRequest")?.Attribute("serviceType")?.Value == "SSR")
                            {
                                return Decoders.GetAllSSRCodes().Any(amc => amc.Code == ssr.Element(GDSCache.SNSOpenRes + "ServiceRequest")?.Attribute("code")?.Value);
                            }
                        }
                    }
                    return false;
                });
            if (ssrsElements.Any())
            {
                // The name-number map is fetched only when at least one matching element exists.
                // It converts a NameRefNumber string into an absolute name number.
                var absNumDic = AssociationsConverter.GetPassengerAbsNameNumbers();

                foreach (var ssr in ssrsElements)
                {
                    //Extract SSR Element
                    var ssrElement = ssr.Element(GDSCache.SNSOpenRes + "ServiceRequest");
                    var currentSSRCode = ssrElement.Attribute("code").Value;
                    // The filter above already guarantees that this lookup finds an entry for the
                    // code.
                    var serviceInfo = Decoders.GetAllSSRCodes().Find(asc => asc.Code == currentSSRCode); //cannot use OSI or SSR due to the fact that the OSI|SSR message shows other type of information

                    //Association Loop back
                    if (serviceInfo.Type != "SEAT")
                    {
                        string matchAbsNameNum = null;
                        if (ssr.Element(GDSCache.SNSOpenRes + "NameAssociation") != null)
                        {
                            var assocT = ssr.Element(GDSCache.SNSOpenRes + "NameAssociation").Element(GDSCache.SNSOpenRes + "NameRefNumber")?.Value;
                            // The association is set only when the NameRefNumber is in the map;
                            // otherwise matchAbsNameNum stays null and the request carries an
                            // empty passenger association.
                            if (absNumDic.ContainsKey(assocT))
                            {
                                var assocNumAbs = absNumDic[assocT];
                                matchAbsNameNum = assocNumAbs.ToString();
                            }
                        }

                        // Passengers are matched by comparing name numbers as strings. An
                        // associated number that matches no passenger leaves the request without a passenger.
                        var matchedPassengers = matchAbsNameNum != null ? Passengers.Where(pax => pax.AbsNameNumber.ToString() == matchAbsNameNum) : null;

                        // A missing or non-numeric serviceCount leaves NumberRequired at 0.
                        int.TryParse(ssrElement.Attribute("serviceCount")?.Value, out int serviceCount);
                        var sr = new SSR()
                        {
                            OrigPassengerAssociation = matchAbsNameNum != null ? new Models.General.StarString(GDSCache.AssociationsAndCharacter, matchAbsNameNum) : new Models.General.StarString(GDSCache.AssociationsAndCharacter),
                            OrigNumber = Convert.ToInt32(ssr.Attribute("id").Value),
                            OrigData = ssrElement.Element(GDSCache.SNSOpenRes + "FreeText")?.Value.TrimStart('/'),
                            Code = currentSSRCode,
                            Name = serviceInfo.Name,
                            Type = serviceInfo.Type,
                            NumberRequired = serviceCount,
                            Status = ssrElement.Attribute("actionCode") == null ? new Models.General.Status() : new Models.General.Status() { Code = ssrElement.Attribute("actionCode").Value },
                            PaxName = matchedPassengers != null && matchedPassengers.Any() ? matchedPassengers.First().Name : new Models.General.PassengerName(),
                            SabreNameNumber = matchedPassengers != null && matchedPassengers.Any() ? matchedPassengers.First().SabreNameNumber : string.Empty,
                            SabreSSRType = ssrElement.Attribute("ssrType")?.Value,
                            Vendor = ssrElement.Attribute("airlineCode") == null ? new Models.General.Vendor() : new Models.General.Vendor() { Code = ssrElement.Attribute("airlineCode").Value }
                        };

                        //Segment association extraction if not null
                        var segAssoc = ssr.Element(GDSCache.SNSOpenRes + "SegmentAssociation");
                        // A SegmentAssociationId of "-1" leaves OrigSegmentAssociation as SSR sets
                        // it by default. Any other id is translated through AssociationsConverter,
                        // and a missing element gives an empty star string.
                        if (segAssoc != null)
                        {
                            var segmentAssoc = segAssoc.Attribute("SegmentAssociationId").Value;
                            if (segmentAssoc != "-1")
                            {
                                var translatedSegmentAssoc = AssociationsConverter.GetSegmentFromAssociationID(segmentAssoc);
                                sr.OrigSegmentAssociation = new Models.General.StarString(GDSCache.AssociationsAndCharacter, translatedSegmentAssoc);
                            }
                        }
                        else
                        {
                            sr.OrigSegmentAssociation = new Models.General.StarString(GDSCache.AssociationsAndCharacter);
                        }

                        //Specific SSR handling
                        var pax_Email = ssrElement.Element(GDSCache.SNSOpenRes + "PassengerContactEmail");
                        // Contact email and mobile-phone children fill CTCEData and CTCMData only
                        // when present, whatever the SSR code.
                        if (pax_Email != null)
                        {
                            sr.CTCEData = pax_Email.Element(GDSCache.SNSOpenRes + "Email")?.Value;
                        }

                        var pax_Phone = ssrElement.Element(GDSCache.SNSOpenRes + "PassengerContactMobilePhone");
                        if (pax_Phone != null)
                        {
                            sr.CTCMData = pax_Phone.Element(GDSCache.SNSOpenRes + "PhoneNumber")?.Value;
                        }

                        tmpSSRs.Add(sr);
                    }
                }
            }
            return tmpSSRs;
        }
    }
}
