/*
 * Reads special service requests from the cached PNR (GDSCache.GDSPNR) into SSR records and
 * derives travel documents from the DOCS and DOCO ones. Every public entry point sets Passengers
 * before calling InternalGetSSRServiceRequests. It sets either the caller's list, or null so that
 * the lazy property loads the PNR's passengers through PassengerTransactions on first use. The
 * internal method walks programmatic SSRs, linked to passengers through their AppliesToAry
 * associations, and then non-programmatic SSRs, matched to passengers from their free text. Both
 * keep only codes listed by Decoders.GetAllSSRCodes. GetSSRTravelDocuments then splits the
 * slash-separated text of the DOCS and DOCO entries into document fields.
 */
using System;
using System.Collections.Generic;
using Pelvirio.ApplicationFramework.GDS.Galileo.Helpers;
using Pelvirio.ApplicationFramework.GDS.Transactions.BookingFile.ServiceRequests;
using Pelvirio.ApplicationFramework.Models.GDS.BookingFile;
using Pelvirio.ApplicationFramework.Models.GDS.BookingFile.ServiceRequests;
using Pelvirio.ApplicationFramework.Shared.Helpers;
using Pelvirio.ApplicationFramework.Shared.WebApiServices;
using DalmeVia.EncodeDecode;
using System.Linq;
using System.Xml.Linq;
using Pelvirio.ApplicationFramework.Models.General;

namespace Pelvirio.ApplicationFramework.GDS.Galileo.Transactions.BookingFile.ServiceRequests
{
    /// <summary>
    /// This class is used to fetch SSR Items from the PNR
    /// </summary>
    public class SSRServiceRequestTransactions : ISSRServiceRequestTransactions
    {
        /// <summary>
        /// Passenger list for the current call; every public method resets it, so a list from an
        /// earlier call on the same instance is not reused.
        /// </summary>
        private List<Passenger> _passengers;

        private List<Passenger> Passengers
        {
            get
            {
                // The first read after a null assignment fetches the basic passenger list, so
                // passing null to GetSSRServiceRequests(passengers) behaves like the parameterless
                // overload.
                if (_passengers == null)
                {
                    // Fetch passengers
                    PassengerTransactions paxTrxn = new PassengerTransactions();
                    _passengers = paxTrxn.GetPassengersBasic();
                    paxTrxn = null;
                }
                
                return _passengers;
            }
            set
            {
                _passengers = value;
            }
        }
        /// <summary>
        /// A simple method to get SSR items of all types.
        /// </summary>
        /// <returns></returns>
        public List<SSR> GetSSRServiceRequests(List<Passenger> passengers)
        {
            // Must be set before the internal call, which reads Passengers for every SSR it
            // matches.
            Passengers = passengers;
            return InternalGetSSRServiceRequests();
        }

        /// <summary>
        /// A simple method to get SSR items of all types.
        /// </summary>
        /// <returns></returns>
        public List<SSR> GetSSRServiceRequests()
        {
            // Clearing the field forces a fresh passenger load instead of reusing a list supplied
            // earlier.
            Passengers = null;

            return InternalGetSSRServiceRequests();
        }

        /// <summary>
        /// A simple method to get only type, codes and other info for SSR, CTC and other remarks in one go.
        /// </summary>
        /// <returns></returns>
        private List<SSR> InternalGetSSRServiceRequests()
        {
            var ssrList = new List<SSR>();
           
            // Fetch programatic SSrs first
            var programSSRs = GDSCache.GDSPNR.Descendants("ProgramaticSSR").Where(ssr => ssr.Element("SSRCode") != null && !string.IsNullOrEmpty(ssr.Descendants("LNameNum").First().Value) && Decoders.GetAllSSRCodes().Any(asc => asc.Code == ssr.Element("SSRCode").Value));

            // Programmatic SSRs are kept only when they have an SSRCode, their first LNameNum
            // descendant is non-empty, and their code appears in the decoder's list. First()
            // throws if an element has no LNameNum at all, and GetAllSSRCodes is called again for
            // each element tested.
            foreach (var ssr in programSSRs)
            {
                // Segment associations come from SegNum and the AppliesTo entries, while the
                // passenger link comes separately from PassengerFinder.
                var associations = new AssociationsConverter(ssr.Element("SegNum"), ssr.Element("AppliesToAry").Descendants("AppliesTo"));

                var currentSSRCode = ssr.Element("SSRCode").Value;

                // First cannot fail here, because the filter above already required the code to be
                // in the list.
                SSRInfoRespDto ssrInfo = Decoders.GetAllSSRCodes().First(asc => asc.Code == currentSSRCode);
                var passenger = (PassengerFinder.FindMatchingPassenger(Passengers, ssr.Element("AppliesToAry")));
                // OrigData takes the text of the immediately following sibling when that sibling
                // is a ProgramaticSSRText element; otherwise the SSR code itself is stored as the
                // data.
                ssrList.Add(new SSR()
                {
                    OrigPassengerAssociation = passenger.OrigPassengerAssociation,
                    OrigSegmentAssociation = associations.Segments,
                    OrigNumber = Convert.ToInt32(ssr.Element("GFAXNum").Value),
                    OrigData = ssr.ElementsAfterSelf().First().Name == "ProgramaticSSRText" ? ssr.ElementsAfterSelf().First().Value : currentSSRCode,
                    Code = currentSSRCode,
                    Name = ssrInfo.Name,
                    Type = ssrInfo.Type,
                    Status = new Status() { Code = ssr.Element("Status").Value },
                    PaxName = passenger.Name,
                });
            }

            // Fetch non-programatic SSRs
            var nonProgramSSrs = GDSCache.GDSPNR.Descendants("NonProgramaticSSR").Where(ssr => ssr.Element("SSRCode") != null && Decoders.GetAllSSRCodes().Any(asc => asc.Code == ssr.Element("SSRCode").Value));

            // Non-programmatic SSRs need only a present and known SSRCode; no name check applies.
            foreach (var nonProgramSSR in nonProgramSSrs)
            {
                var currentSSRCode = nonProgramSSR.Element("SSRCode").Value;

                var ssrInfo = Decoders.GetAllSSRCodes().First(asc => asc.Code == currentSSRCode);
                var ssrText = nonProgramSSR.Element("SSRText").Value;
                // Matches from the free text, unlike the association-based match used for
                // programmatic SSRs.
                var passenger = PassengerFinder.FindMatchingPassenger(Passengers, ssrText);

                // A missing or non-numeric NumRequired leaves ssrQty at 0.
                int.TryParse(nonProgramSSR.Element("NumRequired")?.Value, out int ssrQty);
                
                // Vendor is an empty Vendor when there is no Vnd element, so it is never null.
                var tmpSSR = new SSR()
                {
                    OrigNumber = Convert.ToInt32(nonProgramSSR.Element("GFAXNum").Value),
                    OrigData = ssrText,
                    Code = currentSSRCode,
                    Name = ssrInfo.Name,
                    Type = ssrInfo.Type,
                    NumberRequired = ssrQty,
                    Status = new Status() { Code = nonProgramSSR.Element("Status").Value },
                    PaxName = passenger.Name,
                    Vendor = nonProgramSSR.Element("Vnd") == null ? new Vendor() : new Vendor() { Code = nonProgramSSR.Element("Vnd").Value }
                };
               
                // Attempt to link it to a passenger
                if (passenger != null && passenger.OrigPassengerAssociation != null)
                {
                    tmpSSR.OrigPassengerAssociation = passenger.OrigPassengerAssociation;

                    //Some non-programatic SSRs have a pax association appended at the end, remove it sicne the association provides the same info.
                    var paxAssn = "-1" + passenger.Name.FullNameGDSFormatAsPerGDS;
                    if (tmpSSR.OrigData.EndsWith(paxAssn))
                    {
                        tmpSSR.OrigData = tmpSSR.OrigData.Replace(paxAssn, string.Empty);
                    }
                }

                if ((currentSSRCode == "CTCM" || currentSSRCode == "CTCE"))
                {
                    //Remove the infant indicator
                    tmpSSR.OrigData = tmpSSR.OrigData.TrimStart('/');
                    var pleEmail = tmpSSR.OrigData?.Replace("//", "@").Replace("--", "_");

                    if (!string.IsNullOrEmpty(pleEmail))
                    {
                        //Split PLE email where no contact type indicator i.e. 1 is available
                        if (pleEmail.Contains("/")) pleEmail = pleEmail.Split('/')[0];
                    
                        if (currentSSRCode == "CTCM")
                        {
                            tmpSSR.CTCMData = pleEmail;
                        }

                        if (currentSSRCode == "CTCE")
                        {
                            tmpSSR.CTCEData = pleEmail;
                        }
                    }
                }
                
                ssrList.Add(tmpSSR);
            }

            return ssrList;
        }

        public List<TravelDocument> GetSSRTravelDocuments()
        {
            // Works on a fresh passenger load and the full SSR list, then keeps only the DOCS and
            // DOCO entries.
            Passengers = null;
            
            var ssrList = InternalGetSSRServiceRequests();

            var travelDocList = new List<TravelDocument>();

            ssrList.FindAll(ssr => (ssr.Code == "DOCS" || ssr.Code == "DOCO")).ForEach(ssr =>
            {
                // Any exception while parsing one entry, such as IndexOutOfRangeException from too
                // few slash fields or one thrown by a date conversion, drops just that entry and
                // the loop continues.
                try
                {
                    // Fields by position after splitting on '/'. For DOCS: 0 type, 1 issuing
                    // country, 2 number, 3 nationality, 4 birth date, 5 gender, 6 expiry. For
                    // DOCO: 0 nationality or place, 1 type, 2 number, 3 issuing country or place,
                    // 4 issue date, 5 applicable country, 7 optional expiry.
                    var tmp = ssr.OrigData.Split('/');

                    var docType = new TravelDocumentType() {Code = ssr.Code == "DOCS" ? tmp[0] : tmp[1]};
                    string docNum = tmp[2];
                    DateTime? issueDate = null;
                    DateTime? dob = null;
                    Country issuedByCountry = new Country();
                    String issuedByLocation = string.Empty;
                    Country nationality = new Country();
                    String nationalityLocation = string.Empty;
                    Country appToCountry = new Country();
                    Gender gender = new Gender();
                    
                    if (ssr.Code == "DOCS")
                    {
                        dob = DateTimeConverter.ConvertHostFormat(tmp[4], "", false, true);
                        issuedByCountry = new Country(tmp[1]);
                        nationality = new Country(tmp[3]);
                        gender.Code = tmp[5];
                    }
                    else
                    {
                        issueDate = DateTimeConverter.ConvertHostFormat(tmp[4], "", false, false);

                        if (!string.IsNullOrEmpty(tmp[0]))
                        {
                            // A value of 2 or 3 characters is taken as a country code and any
                            // other length as a place name, so GB becomes NationalityCountry while
                            // PARIS becomes NationalityLocation; the issuing field below follows
                            // the same rule.
                            if (tmp[0].Length == 2 || tmp[0].Length == 3)
                            {
                                nationality = new Country(tmp[0]);
                            }
                            else
                            {
                                nationalityLocation = tmp[0];
                            }
                        }

                        if (!string.IsNullOrEmpty(tmp[3]))
                        {
                            if (tmp[3].Length == 2 || tmp[3].Length == 3)
                            {
                                issuedByCountry = new Country(tmp[3]);
                            }
                            else
                            {
                                issuedByLocation = tmp[3];
                            }
                        }

                        appToCountry = new Country(tmp[5]);
                    }

                    // DOCS uses field 6 when it is non-empty. Otherwise, and for every DOCO, field
                    // 7 is used when the text has more than seven fields and that field is
                    // non-empty; else the expiry stays null. A DOCS entry with an empty field 6
                    // can therefore still take its expiry from field 7.
                    DateTime? expiryDate = ssr.Code == "DOCS" && !string.IsNullOrEmpty(tmp[6]) ? DateTimeConverter.ConvertHostFormat(tmp[6], "", false, false) : (tmp.Count() > 7 && !string.IsNullOrEmpty(tmp[7]) ? DateTimeConverter.ConvertHostFormat(tmp[7], "", false, false) : (DateTime?)null);
                    
                    // The document is built from the SSR itself, and the parsed fields are then
                    // set on top.
                    var tmpDoc = new TravelDocument(ssr)
                    {
                        DocumentType = docType,
                        DocumentNumber = docNum,
                        IssueDate = issueDate,
                        DateOfBirth = dob,
                        ExpiryDate = expiryDate,
                        IssuedByCountry = issuedByCountry,
                        IssuedByLocation = issuedByLocation,
                        NationalityCountry = nationality,
                        NationalityLocation = nationalityLocation,
                        ApplicableToCountry = appToCountry,
                        Gender = gender
                    };
                    travelDocList.Add(tmpDoc);
                }
                catch (Exception)
                {
                }
            });

            // Entries that failed to parse are absent, so the count can be lower than the number
            // of DOCS and DOCO SSRs.
            return travelDocList;
        }
    }
}
