/*
 * Reads general, invoice and itinerary remarks out of the cached PNR XML and writes them back as
 * host cryptic entries. Every reader walks GDSCache.GDSPNR afresh, so each filtered itinerary list
 * reparses the whole PNR. Writers pick Apollo or Galileo syntax from
 * GDSConnector.CurrentHostIsApollo and format the entry for desktop or web services mode. Each
 * writer judges success from GDSCache.LastCrypticResponse after it sends. Accounting remarks are
 * not read and come back as an empty list.
 */
using System;
using System.Text;
using System.Xml.Linq;
using Pelvirio.ApplicationFramework.GDS.Transactions.BookingFile.Remarks;
using System.Collections.Generic;
using System.Linq;
using Pelvirio.ApplicationFramework.Models.GDS.BookingFile.Remarks;
using Pelvirio.ApplicationFramework.Models.General;
using Pelvirio.ApplicationFramework.Models.GDS.BookingFile.Segments;
using Pelvirio.ApplicationFramework.Shared.Helpers;

namespace Pelvirio.ApplicationFramework.GDS.Galileo.Transactions.BookingFile.Remarks
{
    public partial class RemarkTransactions : IRemarkTransactions
    {
        #region General GDS Remarks

        public List<GeneralRmk> GetGeneralRemarks()
        {
            List<GeneralRmk> generalRemarks = new List<GeneralRmk>();
            foreach (XElement rmk in from rmk in GDSCache.GDSPNR.Descendants("GenRmkInfo")
                                     select rmk)
            {
                // Only GenRmkInfo elements with a GenRmk child are kept. Convert.ToInt32 throws on
                // a non-numeric GenRmkNum, and a missing GenRmkNum, CreationDt or CreationTm
                // element throws a NullReferenceException.
                if (rmk.Element("GenRmk") != null)
                {
                    var qualifier = string.Empty;
                    var subQualifier = string.Empty;

                    // The first character is the main qualifier and the rest is the sub-qualifier.
                    // For "CX", qualifier is "C" and sub-qualifier is "X", which marks the remark
                    // confidential; a leading "H" marks it historical. An empty or absent value
                    // leaves both empty.
                    if (rmk.Element("GenlRmkQual")?.Value is string genlRmkQualifier)
                    {
                        if (!string.IsNullOrEmpty(genlRmkQualifier))
                        {
                            qualifier = genlRmkQualifier.Substring(0, 1);
                            subQualifier = genlRmkQualifier.Substring(1);
                        }
                    }

                    generalRemarks.Add(new GeneralRmk()
                    {
                        GDSRemarkType = "NP",
                        OrigData = rmk.Element("GenRmk").Value,
                        OrigNumber = Convert.ToInt32(rmk.Element("GenRmkNum").Value),
                        CreationDateTime = DateTimeConverter.ConvertLongHostFormat(rmk.Element("CreationDt").Value, rmk.Element("CreationTm").Value),
                        QualifierFirst = qualifier,
                        QualifierSecond = subQualifier,
                        IsConfidential = qualifier == "C",
                        IsHistorical = qualifier == "H"
                    });
                }
            }

            return generalRemarks;
        }

        public bool SendGeneralRemark(string firstQualifer, string secondQualifier, string text)
        {
            var crypticEntry = new StringBuilder();

            // Apollo entries start with "¤:5H¤" and put "/" after any qualifiers. Galileo entries
            // start with "NP." and use "*" instead, so qualifiers "C" and "" give "NP.C*text", and
            // no qualifiers give "NP.text".
            if (GDSConnector.CurrentHostIsApollo)
            {
                crypticEntry.Append("¤:5H¤");
                crypticEntry.AppendFormat("{0}{1}", firstQualifer, secondQualifier);
                if (!string.IsNullOrEmpty(firstQualifer) || !string.IsNullOrEmpty(secondQualifier))
                {
                    crypticEntry.Append("/");
                }
            }
            else  // Galileo
            {
                crypticEntry.Append("NP.");
                crypticEntry.AppendFormat("{0}{1}", firstQualifer, secondQualifier);
                if (!string.IsNullOrEmpty(firstQualifer) || !string.IsNullOrEmpty(secondQualifier))
                {
                    crypticEntry.Append("*");
                }
            }

            crypticEntry.AppendFormat("{0}", text.Replace("@", "//").Replace("_", "--")); // Accommodate sending out of Email addresses and blanked out Invoice fields

            // This applies the same CDATA rule as DesktopEntry, written inline.
            if (GDSConnector.WebServicesModeOn)
            {
                GDSConnector.SendCrypticEntry(crypticEntry.ToString(), true, false);
            }
            else
            {
                GDSConnector.SendCrypticEntry($"<![CDATA[{crypticEntry.ToString()}]]>", true, false);
            }
            return !GDSCache.LastCrypticResponse.ErrorReturned;
        }

        #endregion General GDS Remarks

        #region Invoice Remarks

        public List<InvoiceRmk> GetInvoiceRemarks()
        {
            List<InvoiceRmk> invoiceRemarks = new List<InvoiceRmk>();
            // Only InvoiceRmk elements with a Rmk child are kept, and each "@" in the stored text
            // is read back as ".". ItemNum and Keyword must be present or the read throws.
            foreach (XElement rmk in from rmk in GDSCache.GDSPNR.Descendants("InvoiceRmk")
                                     select rmk)
            {
                if (rmk.Element("Rmk") != null)
                {
                    invoiceRemarks.Add(new InvoiceRmk()
                    {
                        GDSRemarkType = "DI",
                        OrigData = rmk.Element("Rmk").Value.Replace('@', '.'),
                        OrigNumber = Convert.ToInt32(rmk.Element("ItemNum").Value),
                        Keyword = rmk.Element("Keyword").Value
                    });
                }
            }

            return invoiceRemarks;
        }

        /// <summary>
        /// Sends a free-text invoice remark (FT keyword).
        /// </summary>
        public bool SendInvoiceRemarkFreeText(string text)
        {
            var crypticEntry = new StringBuilder();

            // Apollo takes "T-" followed by the text and Galileo takes "DI.FT-". The text is sent
            // without the character replacements that general remarks get.
            if (GDSConnector.CurrentHostIsApollo)
            {
                crypticEntry.Append("T-");
            }
            else   // Galileo
            {
                crypticEntry.Append("DI.FT-");
            }

            crypticEntry.Append(text);

            GDSConnector.SendCrypticEntry(DesktopEntry(crypticEntry.ToString()), true, false);
            return !GDSCache.LastCrypticResponse.ErrorReturned;
        }
        #endregion Invoice Remarks

        #region Itinerary Remarks

        public List<ItineraryRmk> GetItineraryRemarks()
        {
            List<ItineraryRmk> itineraryRemarks = new List<ItineraryRmk>();
            // Only ItinRmk elements with a Rmk child are kept. SegNum must be present; it is
            // parsed into a StarString with the cached association character, and that feeds
            // IsAssociated and the segment filters below.
            foreach (XElement rmk in from rmk in GDSCache.GDSPNR.Descendants("ItinRmk")
                                     select rmk)
            {
                if (rmk.Element("Rmk") != null)
                {
                    itineraryRemarks.Add(new ItineraryRmk()
                    {
                        GDSRemarkType = "RI",
                        OrigData = rmk.Element("Rmk").Value,
                        OrigNumber = Convert.ToInt32(rmk.Element("RmkNum").Value),
                        OrigSegmentAssociation = new StarString(GDSCache.AssociationsAndCharacter, rmk.Element("SegNum").Value)
                    });
                }
            }

            return itineraryRemarks;
        }

        public List<ItineraryRmk> GetItineraryRemarksUnassociated()
        {
            return GetItineraryRemarks().Where(r => !r.IsAssociated).ToList();
        }

        public List<ItineraryRmk> GetItineraryRemarksAssociated()
        {
            return GetItineraryRemarks().Where(r => r.IsAssociated).ToList();
        }

        public List<ItineraryRmk> GetItineraryRemarksAssociatedWith(Segment segment)
        {
            // A remark matches when it is associated and its association contains the segment's
            // OrigNumber.
            return GetItineraryRemarks().Where(r => r.IsAssociated && r.OrigSegmentAssociation.Contains(segment.OrigNumber, true)).ToList();
        }

        /// <summary>
        /// Passes an empty segment number, which selects the unassociated entry forms.
        /// </summary>
        public bool SendItineraryRemark(string text, string AmadeusEntryOverride = null)
        {
            return InternalSendItinRemark_AssocUnAssoc(String.Empty, text);
        }

        /// <summary>
        /// segNum goes into the entry text as given, so segment "2" on Galileo gives "RI.S2*text".
        /// </summary>
        public bool SendAssociatedItineraryRemark(string segNum, string text, string AmadeusEntryOverride = null)
        {
            return InternalSendItinRemark_AssocUnAssoc(segNum, text);
        }

        /// <summary>
        /// Splits text longer than 70 characters into several entries, each using the same
        /// associated or unassociated form for the current host. Any piece that errors makes the
        /// result false, but later pieces are still sent.
        /// </summary>
        private bool InternalSendItinRemark_AssocUnAssoc(string segNum, string text)
        {
            bool success = true;

            while (text.Length > 70)
            {
                // Breaks at the last space at or before index 70. For a 100-character text whose
                // space is at 65, characters 0–64 are sent, 66 are removed including the space,
                // and the other 34 go out last. With no usable space the text is cut at 70 and
                // nothing is skipped.
                var toNextDelimiter = text.LastIndexOf(" ", 70);
                var delimiterLength = 1;
                if (toNextDelimiter <= 0)
                {
                    toNextDelimiter = 70;
                    delimiterLength = 0;
                }

                GDSConnector.SendCrypticEntry(GDSConnector.CurrentHostIsApollo
                    ? string.IsNullOrEmpty(segNum)
                        ? DesktopEntry($"RMU:{text.Substring(0, toNextDelimiter)}")                     // Unassociated
                        : DesktopEntry($"RMA{segNum}:{text.Substring(0, toNextDelimiter)}")             // Associated
                    : string.IsNullOrEmpty(segNum)
                        ? DesktopEntry($"RI.{text.Substring(0, toNextDelimiter)}")                      // Unassociated
                        : DesktopEntry($"RI.S{segNum}*{text.Substring(0, toNextDelimiter)}"),           // Associated
                    true,
                    false);

                if (GDSCache.LastCrypticResponse.ErrorReturned) { success = false; }
                text = text.Remove(0, toNextDelimiter + delimiterLength);
            }

            // This final send always happens. An empty text, or one emptied when the last split
            // ended on a space, still produces an entry with no remark text.
            GDSConnector.SendCrypticEntry(GDSConnector.CurrentHostIsApollo
                ? string.IsNullOrEmpty(segNum)
                    ? DesktopEntry($"RMU:{text}")                     // Unassociated
                    : DesktopEntry($"RMA{segNum}:{text}")             // Associated
                : string.IsNullOrEmpty(segNum)
                    ? DesktopEntry($"RI.{text}")                      // Unassociated
                    : DesktopEntry($"RI.S{segNum}*{text}"),           // Associated
                true,
                false);

            if (GDSCache.LastCrypticResponse.ErrorReturned) { success = false; }

            return success;
        }

        /// <summary>
        /// The desktop terminal takes an entry as character data; web services mode sends it as it
        /// is.
        /// </summary>
        private static string DesktopEntry(string entry)
        {
            return GDSConnector.WebServicesModeOn ? entry : $"<![CDATA[{entry}]]>";
        }

        #endregion Itinerary Remarks

        #region Accounting Remarks

        public List<AccountingRmk> GetAccountingRemarks()
        {
            return new List<AccountingRmk>();
        }

        #endregion Accounting Remarks
    }
}
