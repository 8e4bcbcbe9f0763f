/*
 * Builds a list of booking history items for the current booking. It first sends a structured
 * history request keyed on the record locator, and falls back to parsing the cryptic "RH/ALL"
 * display when no locator comes back or the structured request yields no entries. Both paths
 * gather items into a block that a commit line closes: action "Z" in the structured data, code
 * "RF" in the cryptic display. The commit text supplies a date/time and received-from details,
 * which are stamped onto each item of the block before the block moves to the result. Every parse
 * reads GDSCache right after the matching GDSConnector send, so nothing may be sent in between.
 */
namespace Pelvirio.ApplicationFramework.GDS.AmadeusJALRATO.Transactions.BookingFile
{
    using Pelvirio.ApplicationFramework.GDS.Transactions.BookingFile;
    using Pelvirio.ApplicationFramework.Models.GDS.BookingFile;
    using Pelvirio.ApplicationFramework.Shared.Helpers;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using System.Xml.Linq;
    using System.Text.RegularExpressions;
    using Pelvirio.ApplicationFramework.Shared;

    public class BookingFileHistoryTransactions : IBookingFileHistoryTransactions
    {
        #region Mapping Lists

        /// <summary>
        /// Maps the one-letter actionType of a structured history entry to a description. A letter
        /// that is not listed gives no match, and the description then falls back to the element
        /// description or to empty.
        /// </summary>
        readonly Dictionary<string, string> HistoryActionTypes = new Dictionary<string, string>()
        {
            { "A", "Add" },
            { "C", "Cancel" },
            { "D", "Delete" },
            { "F", "Change Responsible Office" },
            { "I", "Increase Number In Party" },
            { "K", "Time Change" },
            { "N", "Names Trasnmitted" },
            { "O", "Original Add" },
            { "P", "Queue Add" },
            { "Q", "Queue Update" },
            { "R", "Replace/Change Status" },
            { "S", "AXR activity" },
            { "U", "Unknown" },
            { "W", "Change Wait List Priority" },
            { "Z", "Commit" },
        };

        /// <summary>
        /// Maps the elementType code of a structured history entry to a description. When the
        /// action code also matches, the two descriptions are joined as "Action-Element".
        /// </summary>
        readonly Dictionary<string, string> HistoryElementTypes = new Dictionary<string, string>()
        {
            { "22", "Document delivery address" },
            { "27", "Ticketing time limit" },
            { "28", "Other service information" },
            { "5", "Telephone" },
            { "52", "Tour Option" },
            { "7", "Remarks" },
            { "AB", "Billing address" },
            { "AQ", "Address Verification Element" },
            { "ATT", "Attachment" },
            { "EAI", "ETR AIR" },
            { "EAM", "ETR ACTIVITY MISCELLANEOUS" },
            { "EAP", "ETR APARTMENT" },
            { "EBK", "ETR BIKE" },
            { "ECO", "ETR COACH" },
            { "ECR", "ETR CAR" },
            { "ECU", "ETR CRUISE" },
            { "EDC", "ETR DOCUMENTATION" },
            { "EEM", "ETR EAT&DRINK MISCELLANEOUS" },
            { "EEQ", "ETR LEISURE EQUIPMENT" },
            { "EEX", "ETR EXCURSION" },
            { "EFE", "ETR FERRY" },
            { "EFP", "Extended FP" },
            { "EGO", "ETR GOODIES" },
            { "EHL", "ETR HOTEL" },
            { "EIS", "ETR INSURANCE" },
            { "ELC", "ETR LOCAL SERVICE" },
            { "ELM", "ETR SLEEP MISCELLANEOUS" },
            { "EMM", "ETR MOVE MISCELLANEOUS" },
            { "EMT", "ETR MEETING" },
            { "EPK", "ETR PARKING" },
            { "ERT", "ETR RESTAURANT" },
            { "ES", "Individual Security Elements" },
            { "ESE", "ETR SEAT" },
            { "ESH", "ETR SHOW AND EVENT" },
            { "ESM", "ETR SERVICE MISCELLANEOUS" },
            { "ESO", "ETR SPORT ACTIVITY" },
            { "ESV", "ETR SERVICE" },
            { "ETF", "ETR TRANSFER" },
            { "ETN", "ETR RAIL" },
            { "ETX", "ETR TAXI" },
            { "EUT", "ETR URBAN TRANSPORTATION" },
            { "EVC", "ETR VACCINE" },
            { "EVS", "ETR VISA" },
            { "EVT", "ETR VISIT" },
            { "F", "Fare element" },
            { "FIN", "Financial Item" },
            { "MAR", "Mariage" },
            { "MCO", "MCO" },
            { "MIS", "Element containing status code" },
            { "NM", "Name" },
            { "OP", "Option element" },
            { "RR", "Replication" },
            { "SFP", "Sales Form of Payment" },
            { "SK", "Special keyword element" },
            { "SP", "Split" },
            { "SR", "SSR" },
            { "SS", "Segment" },
            { "SVC", "SVC" },
            { "T", "Time" },
            { "TP", "Total price" },
            { "XSB", "Excess Baggage Ticket" },
        };

        /// <summary>
        /// Maps the two-letter codes of the cryptic history display to descriptions. Any code that
        /// is not listed is still recorded, with the description "Unknown".
        /// </summary>
        readonly Dictionary<string, string> CrypticHistoryCodes = new Dictionary<string, string>()
        {
            { "AA", "Added Address Field" },
            { "AB", "Added Billing Address" },
            { "AE", "Added Individual Security Element" },
            { "AF", "Added Fare Element" },
            { "AI", "Added Travel Assistance Element" },
            { "AK", "Added Keyword After First End Of Transaction" },
            { "AM", "Added Mailing Address Element" },
            { "AN", "Added Name Element" },
            { "AO", "Added Option Element" },
            { "AP", "Added Phone Element" },
            { "AQ", "Added Address Verification Element" },
            { "AR", "Added Remark/Confidential Remark Element" },
            { "AS", "Added Element Containing Status Code, Except SSR" },
            { "AT", "Added Ticketing Arrangement Element" },
            { "AY", "Added Travel Assistance Total Price" },
            { "CB", "Changed Billing Address Element" },
            { "CE", "Changed Individual Security Element" },
            { "CF", "Changed Fare Element" },
            { "CI", "Changed Travel Assistance Element" },
            { "CM", "Changed Mailing Address Element" },
            { "CN", "Changed Name Element" },
            { "CO", "Changed Option Element" },
            { "CP", "Changed Phone Element" },
            { "CQ", "Changed Address Verification Element" },
            { "CR", "Changed Rrmark Element" },
            { "CS", "Changed Status Code" },
            { "CT", "Changed Ticketing Arrangement" },
            { "CW", "Changed Waitlist" },
            { "CY", "Changed Travel Assistance Total Price" },
            { "DL", "Deleted Element" },
            { "IS", "Increase Number In Party" },
            { "MA", "Added Miscellaneous Document Element (MCO, XSB OR SVC)" },
            { "MC", "Canceled Miscellaneous Document Element (MCO, XSB OR SVC)" },
            { "MX", "Canceled XSB Element" },
            { "NT", "Name Transmitted, Groups Only" },
            { "OA", "Added OSI Element" },
            { "OC", "Changed OSI Element" },
            { "OE", "Original Security Element" },
            { "OI", "Original Travel Insurance Element" },
            { "OK", "Added Keyword While Creating PNR" },
            { "ON", "Original Name Element" },
            { "OO", "Original OSI Element" },
            { "OQ", "Original Option Element" },
            { "OR", "Original SSR Element" },
            { "OS", "Original Segment" },
            { "OX", "Canceled OSI Element" },
            { "QA", "Automatic Queue Update" },
            { "QU", "Manual Queue Update" },
            { "RF", "Received From" },
            { "RP", "Changed Responsibility" },
            { "SA", "Added SSR Element" },
            { "SP", "Split Party" },
            { "SX", "Canceled SSR Element" },
            { "TC", "Time Change" },
            { "XB", "Canceled Billing Address Element" },
            { "XE", "Canceled Individual PNR Security Element" },
            { "XF", "Canceled Fare Element" },
            { "XI", "Canceled Travel Assistance Element" },
            { "XM", "Canceled Mailing Address Element" },
            { "XN", "Canceled Name Element" },
            { "XO", "Canceled Option Element" },
            { "XP", "Canceled Phone Element" },
            { "XQ", "Canceled Address Verification Element" },
            { "XR", "Canceled Remark/Confidential Remark Element" },
            { "XS", "Canceled Element Containing Status Code, Except SSR" },
            { "XT", "Canceled Ticketing Arrangement Element" },
            { "XY", "Canceled Travel Assistance Total Price" },
        };

        #endregion

        /// <summary>
        /// Returns the items in response order. GroupID comes from currentRecord, and LineID counts
        /// from 1 inside each commit block. Only items in a block closed by a commit entry reach
        /// the returned list.
        /// </summary>
        public List<BookingHistoryItem> GetBookingFileHistory()
        {
            List<BookingHistoryItem> historyItemsList = new List<BookingHistoryItem>();

            // The service answer is an escaped, quoted string, so it is unescaped and the
            // surrounding quotes are trimmed. An empty locator sends the whole call to the cryptic
            // path.
            string recLoc = Regex.Unescape(GDSConnector.RequestService("bookingfile.getRecloc", null)).Trim('"');
            if (!string.IsNullOrEmpty(recLoc))
            {
                List<XElement> historyEntries = new List<XElement>();
                bool anymoreEntries = true;
                // The loop repeats while the response carries rlocInfo and the numberOfItems of
                // lastItemsDetails is not "0". First() throws InvalidOperationException when
                // rlocInfo is present but no lastItemsDetails under actionDetails exists.
                while (anymoreEntries)
                {
                    // The same formatted query, built from the locator alone, is sent on each
                    // pass. Entries from every pass are appended in order.
                    GDSConnector.SendStructuredEntry(string.Format(Resources.JSONQueriesStandard.RetrieveBookingFileHistory, recLoc));

                    if (GDSCache.LastStructuredResponse.RawResponse.Descendants("pnrRloc").Descendants("rlocInfo").Any())
                    {
                        var histEntries = GDSCache.LastStructuredResponse.RawResponse.Descendants("pnrHistory").Descendants("pnrHistoryData");
                        historyEntries.AddRange(histEntries);
                        // A missing numberOfItems element counts as "0", which ends the loop.
                        anymoreEntries = ((GDSCache.LastStructuredResponse.RawResponse.Descendants("actionDetails").Descendants("lastItemsDetails").First().Element("numberOfItems")?.Value ?? "0") != "0");
                    }
                    else
                    {
                        anymoreEntries = false;
                    }
                }

                if (historyEntries.Any())
                {
                    List<BookingHistoryItem> blockItemsList = new List<BookingHistoryItem>();
                    // abc is the line number inside the current block. After a commit it is set to
                    // 0 and then raised to 1 below. With entries A, B, Z, C, the LineIDs come out
                    // as 1, 2, 3, then 1.
                    int abc = 1;
                    foreach (XElement historyEntry in historyEntries)
                    {
                        // Convert.ToInt32 throws FormatException if currentRecord holds a
                        // non-numeric value. A missing element gives group 0.
                        int groupcount = Convert.ToInt32(historyEntry.Element("currentRecord")?.Value ?? "0");
                        string elementttype = historyEntry.Element("elementType")?.Value ?? string.Empty;
                        string actionttype = historyEntry.Element("actionType")?.Value ?? string.Empty;
                        string text = historyEntry.Element("textInformation")?.Value ?? string.Empty;

                        string actionCode = string.Empty;
                        bool gotAction = HistoryActionTypes.TryGetValue(actionttype, out actionCode);

                        string elementCode = string.Empty;
                        bool gotElement = HistoryElementTypes.TryGetValue(elementttype, out elementCode);

                        // With action "A" and element "NM" this gives "Add-Name". With action "A"
                        // and an unlisted element it gives "Add". With an unlisted action and
                        // element "SS" it gives "Segment". When neither matches it gives empty.
                        string actionDescription = gotAction ? gotElement ? actionCode + "-" + elementCode : actionCode : gotElement ? elementCode : string.Empty;
                        // MainCode keeps the raw element code, or the raw action code when the
                        // element type is empty.
                        string elementDescription = string.IsNullOrEmpty(elementttype) ? actionttype : elementttype;

                        //add entry to the list of items
                        blockItemsList.Add(new BookingHistoryItem() { Text = text, Description = actionDescription, MainCode = elementDescription, GroupID = groupcount, LineID = abc, ActionCode = actionttype, ActionDescription = actionCode });

                        #region if Commit then get RF and entry Date/Time

                        // The commit entry has already been added above, so it belongs to the
                        // block it closes.
                        if (actionttype == "Z")  //Commit
                        {
                            DateTime tryDate = new DateTime();
                            // Both patterns are read from configuration by key. RefField later
                            // takes the whole match value, not a named group.
                            Match receivingFromInfo = Regex.Match(text, ZENMETRAConfigHelper.RegExFromSOA("Amadeus_HistoryRFDetails"));
                            Match hdrInfo = Regex.Match(text, ZENMETRAConfigHelper.RegExFromSOA("Amadeus_HistoryBlockDateTime"));

                            // Without a date match, tryDate stays at default(DateTime), 0001-01-01
                            // 00:00.
                            if (hdrInfo.Success)
                            {
                                tryDate = DateTimeConverter.ConvertHostFormat(hdrInfo.Groups["Date"].Value, hdrInfo.Groups["Time"].Value, false, false);
                                // A converted stamp later than the current time is taken to belong
                                // to the previous year, so it is moved back by one year.
                                if (tryDate > DateTime.Now)
                                {
                                    tryDate = tryDate.AddYears(-1);
                                }
                            }

                            // Every item of the block, the commit entry included, gets the same
                            // stamp and received-from text.
                            foreach (BookingHistoryItem bhi in blockItemsList)
                            {
                                bhi.DateTimeStamp = tryDate;
                                bhi.RefField = receivingFromInfo.Success ? receivingFromInfo.Value : string.Empty;
                            }

                            //add block items to the List of all items
                            historyItemsList.AddRange(blockItemsList);
                            // AddRange has already copied the item references into the result, so
                            // clearing the block list does not remove them from it.
                            blockItemsList.Clear();

                            //start count again
                            abc = 0;
                        }

                        abc++;
                        #endregion
                    }
                }
                else
                {
                    // The locator exists but the structured requests returned no history entries,
                    // so the cryptic display is used instead.
                    historyItemsList = GetBookingFileHistoryUsingCryptic();
                }
            }
            else
            {
                historyItemsList = GetBookingFileHistoryUsingCryptic();
            }

            return historyItemsList;
        }

        /// <summary>
        /// Sends "RH/ALL" and walks the multiline regex matches. Each match is an RF line that
        /// closes a block, a coded history line, or a continuation line marked by the NewLine
        /// group. Any exception ends parsing silently and returns only the blocks already closed.
        /// </summary>
        private List<BookingHistoryItem> GetBookingFileHistoryUsingCryptic()
        {
            List<BookingHistoryItem> retList = new List<BookingHistoryItem>();

            try
            {
                GDSConnector.SendCrypticEntry("RH/ALL", true, true);

                var matches = System.Text.RegularExpressions.Regex.Matches(GDSCache.LastCrypticResponse.RawResponse, ZENMETRAConfigHelper.RegExFromSOA("Amadeus_HistoryFull"), System.Text.RegularExpressions.RegexOptions.Multiline);

                // grpCount plays the same role as abc in the structured path. It is reset to 0 at
                // each RF line and then raised to 1.
                int grpCount = 1;
                List<BookingHistoryItem> tempList = new List<BookingHistoryItem>();
                for (int i = 0; i < matches.Count; i++)
                {
                    // A line without a GroupNum capture gets group 0.
                    int histGroupCount = (matches[i].Groups["GroupNum"].Success) ? Convert.ToInt32(matches[i].Groups["GroupNum"].Value) : 0;

                    if (matches[i].Groups["HistoryCode"].Success && matches[i].Groups["HistoryCode"].Value == "RF")
                    {
                        string rfInfo = matches[i].Groups["HistoryText"].Value.Trim();

                        // RF text can wrap onto the next match. The two texts are joined with no
                        // space between them, and the index moves past the continuation. For
                        // example, RF at i=4 with a NewLine match at 5 makes i become 5, and the
                        // loop goes on at 6.
                        if (i + 1 < matches.Count)
                        {
                            if (matches[i + 1].Groups["NewLine"].Success)
                            {
                                rfInfo += matches[i + 1].Groups["HistoryText"].Value.Trim();
                                i = i + 1;  //for the NewLine so will skip this
                            }
                        }

                        DateTime tryDate = new DateTime();
                        Match receivingFromInfo = Regex.Match(rfInfo, ZENMETRAConfigHelper.RegExFromSOA("Amadeus_HistoryRFDetails"));
                        Match hdrInfo = Regex.Match(rfInfo, ZENMETRAConfigHelper.RegExFromSOA("Amadeus_HistoryBlockDateTime"));

                        if (hdrInfo.Success)
                        {
                            tryDate = DateTimeConverter.ConvertHostFormat(hdrInfo.Groups["Date"].Value, hdrInfo.Groups["Time"].Value, false, false);
                            if (tryDate > DateTime.Now)
                            {
                                tryDate = tryDate.AddYears(-1);
                            }
                        }

                        // Here the RF line itself is not added as an item, so a block holds only
                        // the lines before it.
                        foreach (BookingHistoryItem bhi in tempList)
                        {
                            bhi.DateTimeStamp = tryDate;
                            bhi.RefField = receivingFromInfo.Success ? receivingFromInfo.Value : string.Empty;
                        }

                        retList.AddRange(tempList);
                        tempList.Clear();

                        //start count again
                        grpCount = 0;
                    }
                    else if (matches[i].Groups["HistoryCode"].Success)
                    {
                        string histCode = matches[i].Groups["HistoryCode"].Value.Trim();
                        string histText = matches[i].Groups["HistoryText"].Value.Trim();
                        string descr = string.Empty;

                        // The code is trimmed before the lookup, so padding from the display does
                        // not prevent a match.
                        if (CrypticHistoryCodes.TryGetValue(histCode, out descr))
                        {
                            tempList.Add(new BookingHistoryItem() { Text = histText, Description = descr, MainCode = histCode, GroupID = histGroupCount, LineID = grpCount });
                        }
                        else
                        {
                            tempList.Add(new BookingHistoryItem() { Text = histText, Description = "Unknown", MainCode = histCode, GroupID = histGroupCount, LineID = grpCount });
                        }
                    }
                    else if (matches[i].Groups["NewLine"].Success)
                    {
                        // Continuation text is appended to the previous item without a space.
                        // Last() throws when the block is empty, for example right after an RF
                        // line, and the catch below then ends parsing.
                        tempList.Last().Text += matches[i].Groups["HistoryText"].Value.Trim();
                    }
                    // The counter also rises for continuation lines, so LineIDs can skip. A code
                    // line, a continuation and a code line get LineIDs 1 and 3.
                    grpCount++;
                }
            }
            catch (Exception)
            {
            }

            return retList;
        }
    }
}
