/*
 * Reads remarks and accounting lines from the cached Sabre reservation XML in GDSCache.GDSPNR into
 * remark models, and adds general, invoice and itinerary remarks by sending cryptic "5" entries
 * through GDSConnector. Each reader picks Remark elements by their type attribute, builds one
 * model per element, and passes it to HandleSabreNameAssociation, which matches it against the
 * lazily loaded Passengers list. The general, invoice and itinerary readers clear that list first
 * so it is reloaded; the accounting reader reuses whatever is cached. Each sender reports success
 * by reading GDSCache.LastCrypticResponse.ErrorReturned right after it sends an entry.
 */
using Pelvirio.ApplicationFramework.Models.GDS.BookingFile;
using Pelvirio.ApplicationFramework.Models.GDS.BookingFile.Remarks;
using Pelvirio.ApplicationFramework.Models.GDS.BookingFile.Segments;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using Pelvirio.ApplicationFramework.GDS.Sabre;
using Pelvirio.ApplicationFramework.Models.General;

namespace Pelvirio.ApplicationFramework.GDS.Sabre.Transactions.BookingFile.Remarks
{
    public class RemarkTransactions : Pelvirio.ApplicationFramework.GDS.Transactions.BookingFile.Remarks.IRemarkTransactions
    {
        /// <summary>
        /// Backing store for Passengers; null means "not loaded yet", and the getter fills it on
        /// the next read.
        /// </summary>
        private List<Pelvirio.ApplicationFramework.Models.GDS.BookingFile.Passenger> _passengers = null;
        private List<Pelvirio.ApplicationFramework.Models.GDS.BookingFile.Passenger> Passengers
        {
            get
            {
                // Lazy load: the passenger list is fetched once and then reused until something
                // sets Passengers back to null.
                if (this._passengers == null)
                {
                    PassengerTransactions pt = new PassengerTransactions();
                    _passengers = pt.GetPassengersBasic();
                    pt = null;
                }
                return this._passengers;
            }
            set
            {
                this._passengers = value;
            }
        }

        /**************************************************/
        /* General Remarks
        /**************************************************/

        public List<Pelvirio.ApplicationFramework.Models.GDS.BookingFile.Remarks.GeneralRmk> GetGeneralRemarks()
        {
            // Clearing the cache forces HandleSabreNameAssociation to reload passengers, so
            // associations are made against the current list rather than one fetched by an earlier
            // call.
            Passengers = null;
            var returnList = new List<Pelvirio.ApplicationFramework.Models.GDS.BookingFile.Remarks.GeneralRmk>();

            // Descendants searches all depths, so remarks nested under Passenger elements are
            // included too. Every Remark needs a type attribute, an index attribute holding an
            // integer and a RemarkLines child, or this query or the initializer throws. A
            // RemarkLine without Text contributes an empty string, so lines "ABC" and "DEF" join
            // to "ABC DEF".
            foreach (var rmk in GDSCache.GDSPNR.Descendants(GDSCache.SNSGetRes + "Remarks").Descendants(GDSCache.SNSGetRes + "Remark").Where(rmk => rmk.Attribute("type").Value == "REG"))
            {
                // REG remarks become plain general remarks with no qualifier or flags.
                var newRmk = new GeneralRmk()
                {
                    OrigNumber = Convert.ToInt32(rmk.Attribute("index").Value),
                    GDSRemarkType = rmk.Attribute("type")?.Value,
                    OrigID = rmk.Attribute("id")?.Value,
                    OrigData = string.Join(" ", (from l in rmk.Element(GDSCache.SNSGetRes + "RemarkLines").Elements(GDSCache.SNSGetRes + "RemarkLine") select l.Element(GDSCache.SNSGetRes + "Text")?.Value).ToArray()),
                    OrigSegmentAssociation = new StarString(GDSCache.AssociationsAndCharacter),
                };

                HandleSabreNameAssociation(rmk, newRmk);
                returnList.Add(newRmk);
            }

            foreach (var rmk in GDSCache.GDSPNR.Descendants(GDSCache.SNSGetRes + "Remarks").Descendants(GDSCache.SNSGetRes + "Remark").Where(rmk => rmk.Attribute("type").Value == "CODED"))
            {
                // CODED remarks carry their qualifier in the code attribute, which must be present
                // because .Value is read without a null check.
                var newRmk = new GeneralRmk()
                {
                    OrigNumber = Convert.ToInt32(rmk.Attribute("index").Value),
                    QualifierFirst = rmk.Attribute("code").Value,
                    GDSRemarkType = rmk.Attribute("type")?.Value,
                    OrigID = rmk.Attribute("id")?.Value,
                    OrigData = string.Join(" ", (from l in rmk.Element(GDSCache.SNSGetRes + "RemarkLines").Elements(GDSCache.SNSGetRes + "RemarkLine") select l.Element(GDSCache.SNSGetRes + "Text")?.Value).ToArray()),
                    OrigSegmentAssociation = new StarString(GDSCache.AssociationsAndCharacter),
                };

                HandleSabreNameAssociation(rmk, newRmk);
                returnList.Add(newRmk);
            }

            foreach (var rmk in GDSCache.GDSPNR.Descendants(GDSCache.SNSGetRes + "Remarks").Descendants(GDSCache.SNSGetRes + "Remark").Where(rmk => rmk.Attribute("type").Value == "HS"))
            {
                // HS remarks are the only ones marked historical.
                var newRmk = new GeneralRmk()
                {
                    OrigNumber = Convert.ToInt32(rmk.Attribute("index").Value),
                    IsHistorical = true,
                    GDSRemarkType = rmk.Attribute("type")?.Value,
                    OrigID = rmk.Attribute("id")?.Value,
                    OrigData = string.Join(" ", (from l in rmk.Element(GDSCache.SNSGetRes + "RemarkLines").Elements(GDSCache.SNSGetRes + "RemarkLine") select l.Element(GDSCache.SNSGetRes + "Text")?.Value).ToArray()),
                    OrigSegmentAssociation = new StarString(GDSCache.AssociationsAndCharacter),
                };

                HandleSabreNameAssociation(rmk, newRmk);
                returnList.Add(newRmk);
            }

            foreach (var rmk in GDSCache.GDSPNR.Descendants(GDSCache.SNSGetRes + "Remarks").Descendants(GDSCache.SNSGetRes + "Remark").Where(rmk => rmk.Attribute("type").Value == "HD"))
            {
                // HD remarks are the only ones marked confidential.
                var newRmk = new GeneralRmk()
                {
                    OrigNumber = Convert.ToInt32(rmk.Attribute("index").Value),
                    IsConfidential = true,
                    GDSRemarkType = rmk.Attribute("type")?.Value,
                    OrigID = rmk.Attribute("id")?.Value,
                    OrigData = string.Join(" ", (from l in rmk.Element(GDSCache.SNSGetRes + "RemarkLines").Elements(GDSCache.SNSGetRes + "RemarkLine") select l.Element(GDSCache.SNSGetRes + "Text")?.Value).ToArray()),
                    OrigSegmentAssociation = new StarString(GDSCache.AssociationsAndCharacter),
                };

                HandleSabreNameAssociation(rmk, newRmk);
                returnList.Add(newRmk);
            }

            // The list is grouped by type (REG, CODED, HS, HD), each group in document order;
            // unlike the invoice and itinerary readers it is not sorted by OrigNumber.
            return returnList;
        }

        public bool SendGeneralRemark(string firstQualifer, string secondQualifier, string text)
        {
            // Rewrites characters in the text before building the entry: "@" becomes "//", "_"
            // becomes "--", and apostrophes and colons are dropped. For example, "a@b_c's" ends up
            // as "A//B--CS" once upper-cased below. Both text and firstQualifer must be non-null.
            text = text.Replace("@", "//").Replace("_", "--").Replace("'", "").Replace(":", "");

            StringBuilder s = new StringBuilder("5");

            s.Append(firstQualifer.ToUpper());
            // The length exceeds 1 only when a qualifier was appended. "H" gets a "-" separator
            // and any other qualifier gets "¥", so "H" gives "5H-", "A" gives "5A¥", and an empty
            // qualifier leaves just "5". The test compares the original casing, so "h" takes the
            // "¥" branch.
            if (s.Length > 1)
            {
                if (firstQualifer == "H")
                    s.Append("-");
                else
                    s.Append("¥");
            }

            // Caps the whole entry at 71 characters. With prefix "5A¥" (3 characters), an
            // 80-character text is cut to 68, and the entry comes out at exactly 71.
            if (text.Length + s.Length > 71)
                text = text.Substring(0, 71 - s.Length);
            s.Append(text.ToUpper());

            GDSConnector.SendCrypticEntry(s.ToString(), true, false);
            // Success depends on the response that GDSConnector stored for this entry.
            return !GDSCache.LastCrypticResponse.ErrorReturned;
        }

        /**************************************************/
        /* Invoice Remarks
        /**************************************************/

        public List<Pelvirio.ApplicationFramework.Models.GDS.BookingFile.Remarks.InvoiceRmk> GetInvoiceRemarks()
        {
            // Same cache reset as in GetGeneralRemarks, so passenger matching uses a freshly
            // loaded list.
            Passengers = null;
            var returnList = new List<Pelvirio.ApplicationFramework.Models.GDS.BookingFile.Remarks.InvoiceRmk>();

            // INVOICELINE
            foreach (var rmk in GDSCache.GDSPNR.Descendants(GDSCache.SNSGetRes + "Remarks").Descendants(GDSCache.SNSGetRes + "Remark").Where(rmk => rmk.Attribute("type").Value == "INVOICE"))
            {
                // INVOICE remarks become invoice remarks without a segment association.
                var newRmk = new Pelvirio.ApplicationFramework.Models.GDS.BookingFile.Remarks.InvoiceRmk()
                {
                    OrigNumber = Convert.ToInt32(rmk.Attribute("index").Value),
                    GDSRemarkType = rmk.Attribute("type")?.Value,
                    OrigID = rmk.Attribute("id")?.Value,
                    OrigData = string.Join(" ", (from l in rmk.Element(GDSCache.SNSGetRes + "RemarkLines").Elements(GDSCache.SNSGetRes + "RemarkLine") select l.Element(GDSCache.SNSGetRes + "Text")?.Value).ToArray()),
                    OrigSegmentAssociation = new StarString(GDSCache.AssociationsAndCharacter),
                };

                HandleSabreNameAssociation(rmk, newRmk);
                returnList.Add(newRmk);
            }

            // FOP Line
            foreach (var rmk in GDSCache.GDSPNR.Descendants(GDSCache.SNSGetRes + "Remarks").Descendants(GDSCache.SNSGetRes + "Remark").Where(rmk => rmk.Attribute("type").Value == "FOP"))
            {
                // FOP remarks are invoice remarks marked with IsSabreFOPRmk.
                var newRmk = new Pelvirio.ApplicationFramework.Models.GDS.BookingFile.Remarks.InvoiceRmk()
                {
                    OrigNumber = Convert.ToInt32(rmk.Attribute("index").Value),
                    IsSabreFOPRmk = true,
                    GDSRemarkType = rmk.Attribute("type")?.Value,
                    OrigID = rmk.Attribute("id")?.Value,
                    OrigData = string.Join(" ", (from l in rmk.Element(GDSCache.SNSGetRes + "RemarkLines").Elements(GDSCache.SNSGetRes + "RemarkLine") select l.Element(GDSCache.SNSGetRes + "Text")?.Value).ToArray()),
                    OrigSegmentAssociation = new StarString(GDSCache.AssociationsAndCharacter),
                };

                HandleSabreNameAssociation(rmk, newRmk);
                returnList.Add(newRmk);
            }

            // INVOICELINE ASSOCCIATIONS
            foreach (var rmk in GDSCache.GDSPNR.Descendants(GDSCache.SNSGetRes + "Remarks").Descendants(GDSCache.SNSGetRes + "Remark").Where(rmk => rmk.Attribute("type").Value == "INVSEGASSOC"))
            {
                // INVSEGASSOC remarks build their segment association from the segmentNumber
                // attribute, which is passed as null when it is absent.
                var newRmk = new InvoiceRmk()
                {
                    OrigNumber = Convert.ToInt32(rmk.Attribute("index").Value),
                    GDSRemarkType = rmk.Attribute("type")?.Value,
                    OrigID = rmk.Attribute("id")?.Value,
                    OrigData = string.Join(" ", (from l in rmk.Element(GDSCache.SNSGetRes + "RemarkLines").Elements(GDSCache.SNSGetRes + "RemarkLine") select l.Element(GDSCache.SNSGetRes + "Text")?.Value).ToArray()),
                    OrigSegmentAssociation = new StarString(GDSCache.AssociationsAndCharacter, rmk.Attribute("segmentNumber")?.Value),
                };

                HandleSabreNameAssociation(rmk, newRmk);
                returnList.Add(newRmk);
            }

            // Sorting by OrigNumber interleaves the three type groups back into index order.
            // OrderBy is stable, so equal numbers keep their group order.
            return returnList.OrderBy(rmk => rmk.OrigNumber).ToList();
        }

        public bool SendInvoiceRemarkFreeText(string text)
        {
            // The "5." prefix is followed by the upper-cased text as given, with no character
            // rewriting or length cap. For example, "paid" is sent as "5.PAID".
            StringBuilder s = new StringBuilder("5.");
            s.Append(text.ToUpper());

            GDSConnector.SendCrypticEntry(s.ToString(), true, false);
            return !GDSCache.LastCrypticResponse.ErrorReturned;
        }

        /**************************************************/
        /* Itinerary Remarks
        /**************************************************/

        public List<Pelvirio.ApplicationFramework.Models.GDS.BookingFile.Remarks.ItineraryRmk> GetItineraryRemarks()
        {
            // Reset so the itinerary associations are matched against a freshly loaded passenger
            // list.
            Passengers = null;
            var returnList = new List<Pelvirio.ApplicationFramework.Models.GDS.BookingFile.Remarks.ItineraryRmk>();

            // ITINERARY FARELINES
            foreach (var rmk in GDSCache.GDSPNR.Descendants(GDSCache.SNSGetRes + "Remarks").Descendants(GDSCache.SNSGetRes + "Remark").Where(rmk => rmk.Attribute("type").Value == "ITINERARY"))
            {
                // ITINERARY remarks carry no segment association.
                var newRmk = new ItineraryRmk()
                {
                    OrigNumber = Convert.ToInt32(rmk.Attribute("index").Value),
                    GDSRemarkType = rmk.Attribute("type")?.Value,
                    OrigID = rmk.Attribute("id")?.Value,
                    OrigData = string.Join(" ", (from l in rmk.Element(GDSCache.SNSGetRes + "RemarkLines").Elements(GDSCache.SNSGetRes + "RemarkLine") select l.Element(GDSCache.SNSGetRes + "Text")?.Value).ToArray()),
                    OrigSegmentAssociation = new StarString(GDSCache.AssociationsAndCharacter),
                };

                HandleSabreNameAssociation(rmk, newRmk);
                returnList.Add(newRmk);
            }

            // ITINERARY ASSOCCIATIONS
            foreach (var rmk in GDSCache.GDSPNR.Descendants(GDSCache.SNSGetRes + "Remarks").Descendants(GDSCache.SNSGetRes + "Remark").Where(rmk => rmk.Attribute("type").Value == "ITINSEGASSOC"))
            {
                // ITINSEGASSOC remarks take their segment association from the segmentNumber
                // attribute.
                var newRmk = new ItineraryRmk()
                {
                    OrigNumber = Convert.ToInt32(rmk.Attribute("index").Value),
                    GDSRemarkType = rmk.Attribute("type")?.Value,
                    OrigID = rmk.Attribute("id")?.Value,
                    OrigData = string.Join(" ", (from l in rmk.Element(GDSCache.SNSGetRes + "RemarkLines").Elements(GDSCache.SNSGetRes + "RemarkLine") select l.Element(GDSCache.SNSGetRes + "Text")?.Value).ToArray()),
                    OrigSegmentAssociation = new StarString(GDSCache.AssociationsAndCharacter, rmk.Attribute("segmentNumber")?.Value),
                };

                HandleSabreNameAssociation(rmk, newRmk);
                returnList.Add(newRmk);
            }

            // Merges both groups into index order; the filtering helpers below keep that order.
            return returnList.OrderBy(rmk => rmk.OrigNumber).ToList();
        }

        public List<Pelvirio.ApplicationFramework.Models.GDS.BookingFile.Remarks.ItineraryRmk> GetItineraryRemarksUnassociated()
        {
            // Each helper calls GetItineraryRemarks again, so each call re-reads the XML and
            // reloads passengers, and then filters on the model's IsAssociated flag.
            return GetItineraryRemarks().Where(r => r.IsAssociated == false).ToList();
        }

        public List<Pelvirio.ApplicationFramework.Models.GDS.BookingFile.Remarks.ItineraryRmk> GetItineraryRemarksAssociated()
        {
            return GetItineraryRemarks().Where(r => r.IsAssociated == true).ToList();
        }

        public List<Pelvirio.ApplicationFramework.Models.GDS.BookingFile.Remarks.ItineraryRmk> GetItineraryRemarksAssociatedWith(Segment segment)
        {
            // Keeps associated remarks whose segment association contains the given segment's
            // OrigNumber; segment must be non-null.
            return GetItineraryRemarks().Where(r => r.IsAssociated && r.OrigSegmentAssociation.Contains(segment.OrigNumber, true)).ToList();
        }

        public bool SendItineraryRemark(string text, string AmadeusEntryOverride = null)
        {
            // An empty segment number makes the helper send entries without an S reference.
            return InternalSendItinRemark_AssocUnAssoc(string.Empty, text);
        }

        public bool SendAssociatedItineraryRemark(string segNum, string text, string AmadeusEntryOverride = null)
        {
            // The segment number is copied verbatim into an "S" reference on every chunk sent.
            return InternalSendItinRemark_AssocUnAssoc(segNum, text);
        }

        private bool InternalSendItinRemark_AssocUnAssoc(string segNum, string text)
        {
            // Stays true only if every chunk succeeds. A failed chunk does not stop the remaining
            // ones from being sent.
            bool success = true;

            /* Sabre limits remarks to 66 characters, needs to be broken up. */
            while (text.Length > 66)
            {
                int i = text.LastIndexOf(" ", 66);   // Always break on the last space before 66 char
                // LastIndexOf returns -1 when there is no space at or before index 66. A space at
                // index 0 would give a zero-length chunk, and removing zero characters would loop
                // forever, so both cases fall back to a hard cut at 66 characters.
                if (i <= 0)
                    i = 66;

                // The 66-character limit applies to the text only, not to the prefix. For example,
                // segNum "3" with chunk "HELLO" sends "5¥S3 HELLO", and no segNum sends "5¥HELLO".
                GDSConnector.SendCrypticEntry((String.IsNullOrEmpty(segNum) ? $"5¥{text.Substring(0, i)}" : $"5¥S{segNum} {text.Substring(0, i)}"), true, false);
                if (GDSCache.LastCrypticResponse.ErrorReturned)
                    success = false;

                // Removes only the sent characters, so the space found above begins the next
                // chunk. For example, a 100-character text whose last space before 66 is at index
                // 60 sends 60 characters, and then a 40-character chunk that starts with that
                // space.
                text = text.Remove(0, i);
            }
            // The last chunk, of at most 66 characters, is always sent, even when text was empty
            // to begin with (giving "5¥").
            GDSConnector.SendCrypticEntry((String.IsNullOrEmpty(segNum) ? $"5¥{text}" : $"5¥S{segNum} {text}"), true, false);
            if (GDSCache.LastCrypticResponse.ErrorReturned)
                success = false;

            return success;
        }




        /**************************************************/
        /* Vendor Remarks
        /**************************************************/

        public List<Pelvirio.ApplicationFramework.Models.GDS.BookingFile.Remarks.VendorRmk> GetVendorRemarks()
        {
            // Vendor remarks are not read from the reservation; callers always get an empty list.
            return new List<Pelvirio.ApplicationFramework.Models.GDS.BookingFile.Remarks.VendorRmk>();
        }




        /**************************************************/
        /* Accounting Remarks
        /**************************************************/

        public List<Pelvirio.ApplicationFramework.Models.GDS.BookingFile.Remarks.AccountingRmk> GetAccountingRemarks()
        {
            // Passengers is not reset here, so a list cached by an earlier call is reused, or
            // loaded on first use if it is still null.
            var returnList = new List<Pelvirio.ApplicationFramework.Models.GDS.BookingFile.Remarks.AccountingRmk>();

            // Reads AccountingLine elements under Reservation/AccountingLines. If there are none,
            // the loop does not run and an empty list is returned.
            foreach (var rmk in GDSCache.GDSPNR.Descendants(GDSCache.SNSGetRes + "Reservation").Elements(GDSCache.SNSGetRes + "AccountingLines")?.Elements(GDSCache.SNSGetRes + "AccountingLine"))
            {
                // Every accounting line is typed "PAC". A missing index becomes 0 and a missing
                // conjuncted-document count becomes "0". Leading zeros are trimmed from the
                // airline designator, so "0016" becomes "16".
                var newRmk = new Pelvirio.ApplicationFramework.Models.GDS.BookingFile.Remarks.AccountingRmk()
                {
                    GDSRemarkType = "PAC",
                    OrigID = rmk.Attribute("id")?.Value,
                    OrigNumber = Convert.ToInt32(rmk.Attribute("index")?.Value ?? "0"),
                    TypeIndicator = rmk.Element(GDSCache.SNSGetRes + "TypeIndicator")?.Value,
                    FareApplication = rmk.Element(GDSCache.SNSGetRes + "FareApplication")?.Value,
                    FormOfPaymentCode = rmk.Element(GDSCache.SNSGetRes + "FormOfPaymentCode")?.Value,
                    LinkCode = rmk.Element(GDSCache.SNSGetRes + "LinkCode")?.Value,
                    AccountingVendorCode = rmk.Element(GDSCache.SNSGetRes + "AccountingVendorCode")?.Value,
                    ChargeCategoryCoded = rmk.Element(GDSCache.SNSGetRes + "ChargeCategoryCoded")?.Value,
                    AirlineDesignator = new Vendor(){ Code = rmk.Element(GDSCache.SNSGetRes + "AirlineDesignator")?.Value?.TrimStart(new char[]{'0'}) },
                    DocumentNumber = rmk.Element(GDSCache.SNSGetRes + "DocumentNumber")?.Value,
                    CommissionPercentageAsString = rmk.Element(GDSCache.SNSGetRes + "CommissionPercentage")?.Value,
                    CommissionAmountAsString = rmk.Element(GDSCache.SNSGetRes + "CommissionAmount")?.Value,
                    BaseFareAsString = rmk.Element(GDSCache.SNSGetRes + "BaseFare")?.Value,
                    TaxAmountAsString = rmk.Element(GDSCache.SNSGetRes + "TaxAmount")?.Value,
                    PassengerName = rmk.Element(GDSCache.SNSGetRes + "PassengerName")?.Value,
                    NumberOfConjunctedDocuments = rmk.Element(GDSCache.SNSGetRes + "NumberOfConjunctedDocuments")?.Value ?? "0",
                    NumberOfCoupons = rmk.Element(GDSCache.SNSGetRes + "NumberOfCoupons")?.Value,
                    FullPartialExchangeIndicator = rmk.Element(GDSCache.SNSGetRes + "FullPartialExchangeIndicator")?.Value,
                    OrigTicketNumber = rmk.Element(GDSCache.SNSGetRes + "OriginalTicketNumber")?.Value,
                    OrigInvoice = rmk.Element(GDSCache.SNSGetRes + "OriginalInvoice")?.Value,
                    TarriffBasis = rmk.Element(GDSCache.SNSGetRes + "TarriffBasis")?.Value,
                    FreeFormText = rmk.Element(GDSCache.SNSGetRes + "FreeFormText")?.Value,
                    Currency = rmk.Element(GDSCache.SNSGetRes + "CurrencyCode")?.Value,
                    TransactionIndicator = rmk.Element(GDSCache.SNSGetRes + "TransactionInd")?.Value,
                    OrigData = rmk.Element(GDSCache.SNSGetRes + "AccountingLineText")?.Value,
                };

                // Links by the PassengerName nameId attribute, compared as a string with
                // SabreNameNumber. HandleSabreNameAssociation instead compares nameAssocId as an
                // integer with AbsNameNumber. The first match wins, and SabreNameNumber is stored
                // even when no passenger matches.
                string paxNumber = rmk.Element(GDSCache.SNSGetRes + "PassengerName")?.Attribute("nameId")?.Value;
                if (paxNumber != null)
                {
                    var theseP = Passengers.Where(p => p.SabreNameNumber == paxNumber);
                    if (theseP.Any())
                    {
                        newRmk.OrigPassengerAssociation = theseP.First().OrigPassengerAssociation;
                    }
                    newRmk.SabreNameNumber = paxNumber;
                }

                // A vendor code longer than 4 characters that starts with "0000" is cut to its
                // last two characters, so "000012" becomes "12". Exactly "0000" or a null code is
                // left unchanged.
                if (newRmk.AccountingVendorCode != null && newRmk.AccountingVendorCode.Length > 4 && newRmk.AccountingVendorCode.StartsWith("0000"))
                {
                    newRmk.AccountingVendorCode = newRmk.AccountingVendorCode.Substring(newRmk.AccountingVendorCode.Length - 2);
                }

                returnList.Add(newRmk);
            }

            return returnList;
        }


        /// <summary>
        /// Only remarks whose grandparent element is a Passenger are linked; all other remarks keep
        /// whatever passenger fields they were built with. The passenger is found by comparing the
        /// Passenger's nameAssocId, converted to an integer, with AbsNameNumber. A non-numeric
        /// nameAssocId throws during the comparison once passengers exist. The first matching
        /// passenger supplies the association, the name and the Sabre name number.
        /// </summary>
        private void HandleSabreNameAssociation(XElement rmk, Pelvirio.ApplicationFramework.Models.GDS.BookingFile.Remarks.Remark newRmk)
        {
            if (rmk.Parent?.Parent?.Name?.LocalName == "Passenger")
            {
                var parentPaxNumber = rmk.Parent.Parent.Attribute("nameAssocId")?.Value;
                if (parentPaxNumber != null)
                {
                    var theseP = Passengers.Where(p => p.AbsNameNumber == Convert.ToInt32(parentPaxNumber));
                    if (theseP.Any())
                    {
                        newRmk.OrigPassengerAssociation = theseP.First().OrigPassengerAssociation;
                        newRmk.PaxName = theseP.First().Name;
                        newRmk.SabreNameNumber = theseP.First().SabreNameNumber;
                    }
                }
            }
        }
    }
}
