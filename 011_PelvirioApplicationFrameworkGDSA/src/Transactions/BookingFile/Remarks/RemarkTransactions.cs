/*
 * Reads remarks out of the cached booking XML in GDSCache.GDSPNR and writes new remarks back
 * through GDSConnector. Each getter scans the dataElementsIndiv elements and picks them by
 * segmentName, and for RM also by structured remark category. It maps each match to a model
 * object, taking passenger and segment links from Helpers.AssociationsConverter. Each sender
 * either builds a cryptic command or, when GDSConnector.WebServicesModeOn is set, fills a
 * structured XML request. It then reads success from GDSCache's last response, so every check has
 * to come right after its own send.
 */
using Pelvirio.ApplicationFramework.GDS.Transactions.BookingFile.Remarks;
using Pelvirio.ApplicationFramework.Models.GDS.BookingFile.Remarks;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using Pelvirio.ApplicationFramework.GDS.AmadeusJALRATO.Resources;

namespace Pelvirio.ApplicationFramework.GDS.AmadeusJALRATO.Transactions.BookingFile.Remarks
{
    /// <summary>
    /// Holds no state of its own: every read goes to GDSCache.GDSPNR and every write goes through
    /// GDSConnector, so results follow whatever booking the cache currently holds.
    /// </summary>
    public class RemarkTransactions : IRemarkTransactions
    {
        #region GeneralRemarks

        /// <summary>
        /// Builds the list in three passes, in this order: plain RM elements whose category is not
        /// "*", then RC elements marked confidential, then RX elements whose text lacks
        /// "RESTRICTED". Within each pass, items keep the order of the XML.
        /// </summary>
        public List<GeneralRmk> GetGeneralRemarks()
        {
            List<GeneralRmk> retVal = new List<GeneralRmk>();

            #region Standard Remarks

            // An RM with no extendedRemark, structuredRemark or category yields null here, and
            // null is not "*", so uncategorized RM elements count as general remarks. The mapping
            // below still reads extendedRemark/structuredRemark/freetext directly, so a match must
            // have that path.
            foreach (XElement deiRM in GDSCache.GDSPNR.Descendants("dataElementsMaster").Descendants("dataElementsIndiv").Where(
                (dei) => ((dei.Element("elementManagementData").Element("segmentName").Value == "RM") &&
                         (dei.Element("extendedRemark")?.Element("structuredRemark")?.Element("category")?.Value != "*"))))
            {
                var converter = new Helpers.AssociationsConverter(deiRM);
                // Category text when present, else empty. With segmentName "RM" and category "C",
                // GDSRemarkType and OrigID become "RMC"; without a category they stay "RM".
                // QualifierFirst receives this same value.
                string qualifierSecond = deiRM.Descendants("extendedRemark").Descendants("structuredRemark").Descendants("category").Any() ? deiRM.Element("extendedRemark").Element("structuredRemark").Element("category").Value : string.Empty;

                // Convert.ToInt32 on lineNumber throws if that text is not a whole number, which
                // ends the whole call rather than skipping the element.
                retVal.Add(new GeneralRmk()
                {
                    GDSRemarkType = deiRM.Element("elementManagementData").Element("segmentName").Value + qualifierSecond,
                    OrigData = deiRM.Element("extendedRemark").Element("structuredRemark").Element("freetext").Value,
                    OrigID = deiRM.Element("elementManagementData").Element("segmentName").Value + qualifierSecond,
                    OrigNumber = Convert.ToInt32(deiRM.Element("elementManagementData").Element("lineNumber").Value),
                    OrigPassengerAssociation = converter.Passengers,
                    OrigSegmentAssociation = converter.Segments,
                    QualifierFirst = qualifierSecond,
                    IsConfidential = false,
                });
            }

            
            #endregion

            #region Confidential Remarks

            // Unlike the RM pass, no category filter applies, so every RC element is taken,
            // including ones with category "*".
            foreach (XElement deiRC in GDSCache.GDSPNR.Descendants("dataElementsMaster").Descendants("dataElementsIndiv").Where(
                (dei) => (dei.Element("elementManagementData").Element("segmentName").Value == "RC"))) 
            {
                var converter = new Helpers.AssociationsConverter(deiRC);
                string qualifierSecond = deiRC.Descendants("extendedRemark").Descendants("structuredRemark").Descendants("category").Any() ? deiRC.Element("extendedRemark").Element("structuredRemark").Element("category").Value : string.Empty;

                retVal.Add(new GeneralRmk()
                {
                    GDSRemarkType = deiRC.Element("elementManagementData").Element("segmentName").Value + qualifierSecond,
                    OrigData = deiRC.Element("extendedRemark").Element("structuredRemark").Element("freetext").Value,
                    OrigID = deiRC.Element("elementManagementData").Element("segmentName").Value + qualifierSecond,
                    OrigNumber = Convert.ToInt32(deiRC.Element("elementManagementData").Element("lineNumber").Value),
                    OrigPassengerAssociation = converter.Passengers,
                    OrigSegmentAssociation = converter.Segments,
                    QualifierFirst = qualifierSecond,
                    IsConfidential = true,
                });
            }

            #endregion

            #region Historical Remarks

            foreach (XElement deiRX in GDSCache.GDSPNR.Descendants("dataElementsMaster").Descendants("dataElementsIndiv").Where(
                (dei) => (dei.Element("elementManagementData").Element("segmentName").Value == "RX")))
            {
                // The freetext is read once because it serves both as the filter input and as
                // OrigData.
                string deiRXString = deiRX.Element("extendedRemark").Element("structuredRemark").Element("freetext").Value;
                // Case-sensitive substring test anywhere in the text, so "X RESTRICTED Y" is
                // dropped while "restricted" is kept.
                if (!deiRXString.Contains("RESTRICTED"))
                {
                    var converter = new Helpers.AssociationsConverter(deiRX);
                    string qualifierSecond = deiRX.Descendants("extendedRemark").Descendants("structuredRemark").Descendants("category").Any() ? deiRX.Element("extendedRemark").Element("structuredRemark").Element("category").Value : string.Empty;

                    retVal.Add(new GeneralRmk()
                    {
                        GDSRemarkType = deiRX.Element("elementManagementData").Element("segmentName").Value + qualifierSecond,
                        OrigData = deiRXString,
                        OrigID = deiRX.Element("elementManagementData").Element("segmentName").Value + qualifierSecond,
                        OrigNumber = Convert.ToInt32(deiRX.Element("elementManagementData").Element("lineNumber").Value),
                        OrigPassengerAssociation = converter.Passengers,
                        OrigSegmentAssociation = converter.Segments,
                        QualifierFirst = qualifierSecond,
                        IsConfidential = false,
                        IsHistorical = false,
                    });
                }
            }

            #endregion

            return retVal;
        }



        /// <summary>
        /// In web-services mode only one qualifier is sent: the first if non-empty, otherwise the
        /// second, which may itself be empty.
        /// </summary>
        public bool SendGeneralRemark(string firstQualifer, string secondQualifier, string text)
        {
            if (GDSConnector.WebServicesModeOn)
            {
                string qualifier = (!string.IsNullOrEmpty(firstQualifer)) ? firstQualifer : secondQualifier;
                return SendRMRemark_WS(qualifier, text);
            }

            // Cryptic form is "RM" + qualifier + optional "/" + text. For example, first "" and
            // second "Z" with text "HELLO" give "RMZ/HELLO". First "A" and second "B" give
            // "RMA/HELLO", and both empty give "RMHELLO".
            StringBuilder builder = new StringBuilder("RM");
            builder.Append(firstQualifer);

            if (string.IsNullOrEmpty(firstQualifer))
            {
                builder.Append(secondQualifier);
            }

            // The slash separates a qualifier from the text, so it is added only when some
            // qualifier was appended above.
            if (!string.IsNullOrEmpty(firstQualifer) || !string.IsNullOrEmpty(secondQualifier))
            {
                builder.Append("/");
            }
            
            builder.Append(text);
            GDSConnector.SendCrypticEntry(builder.ToString());

            // Success depends only on the ErrorReturned flag of the response to the entry just
            // sent.
            return (!GDSCache.LastCrypticResponse.ErrorReturned);
        }

        #endregion

        #region InvoiceRemarks

        /// <summary>
        /// Collects RM elements whose category is exactly "*", then every RIF element. The "*"
        /// filter is the complement of the one in GetGeneralRemarks, so each RM element matches
        /// exactly one of the two.
        /// </summary>
        public List<InvoiceRmk> GetInvoiceRemarks()
        {
            List<InvoiceRmk> retVal = new List<InvoiceRmk>();

            #region Standard Invoice Remarks

            foreach (XElement deiRM in GDSCache.GDSPNR.Descendants("dataElementsMaster").Descendants("dataElementsIndiv").Where(
                (dei) => ((dei.Element("elementManagementData").Element("segmentName").Value == "RM") &&
                         (dei.Element("extendedRemark")?.Element("structuredRemark")?.Element("category")?.Value == "*"))))
            {
                var converter = new Helpers.AssociationsConverter(deiRM);

                // GDSRemarkType carries the "*" while OrigID keeps the bare segment name "RM".
                retVal.Add(new InvoiceRmk()
                {
                    GDSRemarkType = "RM*",
                    OrigData = deiRM.Element("extendedRemark").Element("structuredRemark").Element("freetext").Value,
                    OrigID = deiRM.Element("elementManagementData").Element("segmentName").Value,
                    OrigNumber = Convert.ToInt32(deiRM.Element("elementManagementData").Element("lineNumber").Value),
                    OrigPassengerAssociation = converter.Passengers,
                    OrigSegmentAssociation = converter.Segments,
                });
            }

            #endregion

            #region RIF Remarks

            foreach (XElement deiRIF in GDSCache.GDSPNR.Descendants("dataElementsMaster").Descendants("dataElementsIndiv").Where(
                (dei) => (dei.Element("elementManagementData").Element("segmentName").Value == "RIF")))
            {
                var converter = new Helpers.AssociationsConverter(deiRIF);

                retVal.Add(new InvoiceRmk()
                {
                    GDSRemarkType = deiRIF.Element("elementManagementData").Element("segmentName").Value,
                    OrigData = deiRIF.Element("extendedRemark").Element("structuredRemark").Element("freetext").Value,
                    OrigID = deiRIF.Element("elementManagementData").Element("segmentName").Value,
                    OrigNumber = Convert.ToInt32(deiRIF.Element("elementManagementData").Element("lineNumber").Value),
                    OrigPassengerAssociation = converter.Passengers,
                    OrigSegmentAssociation = converter.Segments,
                });
            }

            #endregion

            return retVal;
        }



        /// <summary>
        /// Both paths use the "*" qualifier. The cryptic entry puts the text straight after it with
        /// no slash, so "ABC" becomes "RM*ABC".
        /// </summary>
        public bool SendInvoiceRemarkFreeText(string text)
        {
            if (GDSConnector.WebServicesModeOn)
            {
                return SendRMRemark_WS("*", text);
            }
            else
            {
                StringBuilder builder = new StringBuilder("RM*");
                builder.Append(text);
                GDSConnector.SendCrypticEntry(builder.ToString());

                return (!GDSCache.LastCrypticResponse.ErrorReturned);
            }
        }



        /// <summary>
        /// Fills the AddRMRemark template with the qualifier as argument 0 and the text as argument
        /// 1. An errorDetailsgroup element anywhere in the raw response means failure even when
        /// ErrorReturned is false; otherwise the result is the inverse of ErrorReturned.
        /// </summary>
        internal bool SendRMRemark_WS(string qualifer, string text)
        {
            GDSConnector.SendStructuredEntry(string.Format(XMLQueriesStandard.AddRMRemark, qualifer, text));

            if (GDSCache.LastStructuredResponse.RawResponse.Descendants("errorDetailsgroup").Any())
            {
                return false;
            }
            else
            {
                return (!GDSCache.LastStructuredResponse.ErrorReturned);
            }
        }


        #endregion

        #region ItineraryRemarks

        /// <summary>
        /// Takes both RIR and RII elements, and GDSRemarkType and OrigID record which one each item
        /// came from.
        /// </summary>
        public List<ItineraryRmk> GetItineraryRemarks()
        {
            List<ItineraryRmk> retVal = new List<ItineraryRmk>();

            foreach (XElement deiRIR in GDSCache.GDSPNR.Descendants("dataElementsMaster").Descendants("dataElementsIndiv").Where(
                (dei) => (dei.Element("elementManagementData").Element("segmentName").Value == "RIR" || dei.Element("elementManagementData").Element("segmentName").Value == "RII")))
            {
                var converter = new Helpers.AssociationsConverter(deiRIR);

                retVal.Add(new ItineraryRmk()
                {
                    GDSRemarkType = deiRIR.Element("elementManagementData").Element("segmentName").Value, 
                    OrigData = deiRIR.Element("extendedRemark").Element("structuredRemark").Element("freetext").Value,
                    OrigNumber = Convert.ToInt32(deiRIR.Element("elementManagementData").Element("lineNumber").Value),
                    OrigPassengerAssociation = converter.Passengers,
                    OrigSegmentAssociation = converter.Segments,
                    OrigID = deiRIR.Element("elementManagementData").Element("segmentName").Value,
                });
            }
            
            return retVal;
        }



        /// <summary>
        /// Each of these filters calls GetItineraryRemarks again, so it re-reads the cached booking
        /// rather than reusing an earlier list.
        /// </summary>
        public List<ItineraryRmk> GetItineraryRemarksUnassociated()
        {
            return GetItineraryRemarks().Where(r => !r.IsAssociated).ToList();
        }



        public List<ItineraryRmk> GetItineraryRemarksAssociated()
        {
            return GetItineraryRemarks().Where(r => r.IsAssociated).ToList();
        }



        /// <summary>
        /// The segment's OrigNumber is read only for remarks that are associated, because
        /// &amp;&amp; stops at a false IsAssociated.
        /// </summary>
        public List<ItineraryRmk> GetItineraryRemarksAssociatedWith(Pelvirio.ApplicationFramework.Models.GDS.BookingFile.Segments.Segment segment)
        {
            return GetItineraryRemarks().Where(r => r.IsAssociated && r.OrigSegmentAssociation.Contains(segment.OrigNumber, true)).ToList();
        }



        /// <summary>
        /// An empty segNum makes the internal sender omit the "/S" suffix, giving entries such as
        /// "RIR HELLO".
        /// </summary>
        public bool SendItineraryRemark(string text, string AmadeusEntryOverride = "RIR")
        {
            return InternalSendItinRemark_AssocUnAssoc(string.Empty, text, AmadeusEntryOverride);
        }



        /// <summary>
        /// The suffix "/S" + segNum is added to every line sent, so with segNum "3" a long text
        /// yields several entries, each ending in "/S3".
        /// </summary>
        public bool SendAssociatedItineraryRemark(string segNum, string text, string AmadeusEntryOverride = "RIR")
        {
            return InternalSendItinRemark_AssocUnAssoc(segNum, text, AmadeusEntryOverride);
        }



        /// <summary>
        /// Each failed line clears returnValue, but sending goes on with the remaining lines. A
        /// false result can therefore mean that some lines were already written.
        /// </summary>
        private bool InternalSendItinRemark_AssocUnAssoc(string segNum, string text, string ItinEntry)
        {
            bool returnValue = true;
            // Each pass sends one line of at most 63 characters of text, cut at the last space at
            // or before index 63, and drops that space from what remains. For example, 100
            // characters with a space at index 60 send 60 characters, then continue with the 39
            // after the space. When no such space is found, the line is cut at 63 characters and
            // nothing is dropped.
            while (text.Length > 63)
            {
                int lastspace = text.LastIndexOf(" ", 63);
                int skip = 1;
                if (lastspace < 0) { lastspace = 63; skip = 0; }
                // The entry name, its space and the "/S" suffix are added outside the 63-character
                // limit, so a whole entry can be longer than 63 characters.
                GDSConnector.SendCrypticEntry(string.IsNullOrEmpty(segNum) ? ItinEntry + " " + text.Substring(0, lastspace) : ItinEntry + " " + text.Substring(0, lastspace) + "/S" + segNum);
                if (GDSCache.LastCrypticResponse.ErrorReturned) { returnValue = false; }
                text = text.Remove(0, lastspace + skip);
            }

            // The rest is always sent, even when empty, so empty text still produces one entry
            // such as "RIR " with no content.
            GDSConnector.SendCrypticEntry(string.IsNullOrEmpty(segNum) ? ItinEntry + " " + text : ItinEntry + " " + text + "/S" + segNum);
            if (GDSCache.LastCrypticResponse.ErrorReturned) { returnValue = false; }

            return returnValue;
        }

        #endregion

        #region VendorRemarks

        /// <summary>
        /// Takes SSR elements whose ssr type is OTHS or ADTK. The filter reads
        /// serviceRequest/ssr/type on every SSR element, so each must have that path.
        /// </summary>
        public List<VendorRmk> GetVendorRemarks()
        {
            List<VendorRmk> retVal = new List<VendorRmk>();

            foreach (XElement deiSSR in GDSCache.GDSPNR.Descendants("dataElementsMaster").Descendants("dataElementsIndiv").Where(
                (dei) => (dei.Element("elementManagementData").Element("segmentName").Value == "SSR" && (dei.Element("serviceRequest").Element("ssr").Element("type").Value == "OTHS" || dei.Element("serviceRequest").Element("ssr").Element("type").Value == "ADTK"))))
            {
                var converter = new Helpers.AssociationsConverter(deiSSR);
                // Joins all freeText descendants with single spaces: "A" and "B" become "A B", and
                // no freeText gives an empty string.
                var freeText = from a in deiSSR.Element("serviceRequest").Element("ssr").Descendants("freeText") select a.Value;

                retVal.Add(new VendorRmk()
                {
                    GDSRemarkType = deiSSR.Element("elementManagementData").Element("segmentName").Value,
                    OrigData = string.Join(" ", freeText.ToArray()),
                    OrigID = deiSSR.Element("elementManagementData").Element("segmentName").Value,
                    OrigNumber = Convert.ToInt32(deiSSR.Element("elementManagementData").Element("lineNumber").Value),
                    OrigPassengerAssociation = converter.Passengers,
                    OrigSegmentAssociation = converter.Segments,
                    Category = deiSSR.Element("serviceRequest").Element("ssr").Element("type").Value,
                    VendorCode = deiSSR.Element("serviceRequest").Element("ssr").Element("companyId").Value,
                });
            }

            return retVal;
        }


        #endregion

        #region Accounting

        /// <summary>
        /// Reads nothing from the booking and returns a new empty list on every call.
        /// </summary>
        public List<AccountingRmk> GetAccountingRemarks()
        {
            return new List<AccountingRmk>();
        }
        #endregion
    }
}
