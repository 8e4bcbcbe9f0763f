using Pelvirio.ApplicationFramework.GDS.Galileo.Comms;
using Pelvirio.ApplicationFramework.GDS.Transactions.BookingFile;
using Pelvirio.ApplicationFramework.Models.GDS.BookingFile;
using Pelvirio.ApplicationFramework.Shared.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace Pelvirio.ApplicationFramework.GDS.Galileo.Transactions.BookingFile
{
    /// <summary>
    /// Decodes the "*H" history display of the current booking into BookingHistoryItem rows, using
    /// the Apollo or Galileo parser depending on the connected host.
    /// </summary>
    public class BookingFileHistoryTransactions : IBookingFileHistoryTransactions
    {
        /// <summary>
        /// Lookup for Galileo history codes. Keys are compared after Trim(), so a code is matched
        /// without padding. A code that is not listed is folded into the previous row's text rather
        /// than becoming its own row.
        /// </summary>
        private readonly Dictionary<string, string> GalileoHistoryCodes = new Dictionary<string, string>()
        {
            { "?", "?"},
            { "AA","Added Address Field"},
            { "AB", "Added Purchaser Field"},
            { "AC", "Added Action Field"},
            { "ACD","Added Abonnement Card Details"},
            { "ACI","Added Customer ID Field"},
            { "AES","Added Estimate total data"},
            { "AFB","Added Manual Fare Quote"},
            { "AFQ","Fare Quote during Ticketing"},
            { "AG","Added SSR"},
            { "AI","Added Special Remarks"},
            { "AM","Added Mileage Membership"},
            { "AMC","Added Mileage Membership Cross Accrual"},
            { "AN","Added Name"},
            { "AO","Added OSI"},
            { "AOB","Added Airline Fees"},
            { "AP","Added TOD MCO"},
            { "APQ","BF Service added to PCC Queue"},
            { "AQ","Added to Queue"},
            { "AQP","Added to Programmatic Queue"},
            { "AQT","Added to current TAU queue"},
            { "AR","Added to routing field"},
            { "ARQ","Added BF service request"},
            { "AS","Added Segment"},
            { "AT","Modifers added at Ticket Issue"},
            { "AVI","Incoming Vendor Remark"},
            { "AVL","Added Vendor Locator"},
            { "AVO","Outgoing Vendor Remark"},
            { "AW","Added Written Address"},
            { "CF","Added Confirmation Number"},
            { "CG","Changed SSR"},
            { "CNP","Changed Notepad"},
            { "CO","Changed OSI"},
            { "CS", "Changed hotel optional data"},
            { "DA","Data Added"},
            { "DM","Data Modified"},
            { "DN","Divided Name"},
            { "DO","Data Originator"},
            { "DR","Reinstated Client File"},
            { "DRQ","Deleted Service Request"},
            { "DU","Dynamic Update Request"},
            { "DX","Data Deleted"},
            { "DVI","Deleted Incoming Vendor Remark"},
            { "DVO","Deleted Outgoing Vendor Remark"},
            { "FP","Changed or Delete Form Of Payment"},
            { "HS","Original Segment Status"},
            { "HSD","Denoted flight for which historial seat exists"},
            { "IG","Incoming teletype service information"},
            { "OG","Outgoing teletype service information"},
            { "SA","Added Seat"},
            { "SC","Changed segment / seat status"},
            { "SX","Deleted Seat"},
            { "VLR","Vendor Locator Reference"},
            { "XA","Deleted Address Field"},
            { "XC","Changed Action Field"},
            { "XCD","Cancelled Abonnement Card Details"},
            { "XCI","Cancelled Customer Id field"},
            { "XES", "Deleted Estimated Total Data"},
            { "XFB","Deleted Manual Fare Quote"},
            { "XFQ","Deleted Fare Quote"},
            { "XG","Deleted or Cancelled SSR"},
            { "XI","Changed fare field"},
            { "XK","Replaced TINS"},
            { "XM", "Deleted Mileage Membership"},
            { "XMC","Deleted Mileage Membership Cross Accrual"},
            { "XN","Changed or Deleted Name"},
            { "XNP","Cancelled Notepad"},
            { "XO","Changed or Deleted OSI"},
            { "XP", "Changed of Deleted Phone"},
            { "XQ","Removed from Queue"},
            { "XR","Changed routing field"},
            { "XRB","Cancelled review booking file field"},
            { "XRQ","Cancelled booking file service request"},
            { "XS","Cancelled Segment"},
            { "XT","Changed or Deleted Ticket Arrangement"},
            { "XW", "Changed or Delete Written Address"},
        };

        /// <summary>
        /// Lookup for Apollo history codes. It is kept separate from the Galileo table because the
        /// same key can mean different things on the two hosts, for example "AM" or "AES".
        /// </summary>
        private readonly Dictionary<string, string> ApolloHistoryCodes = new Dictionary<string, string>()
        {
            { "?", "?"},
            { "9B","Seat Updated to Boarding Pass"},
            { "9C", "Changed Seat"},
            { "9S","Seat is Saved or Requested"},
            { "9T", "Response from other carrier"},
            { "9U","Checked-in Seat"},
            { "9X","Seat Cancelled"},
            { "A$","Added ATFQ"},
            { "AB","Added Purchaser Field"},
            { "AC","Added Action Field"},
            { "AD","Added Document"},
            { "ADA","Added Delivery Address"},
            { "AE","Added ARNE"},
            { "AES","Added Extended Segment"},
            { "AFP","Added Form of Payment"},
            { "AG","Added SSR"},
            { "AI","Added Special Remarks"},
            { "AID","Added Corporate ID"},
            { "AM","Added Fare Field"},
            { "AMC","Added Mileage Membership Cross Accrual"},
            { "AMF","Added Email From Field"},
            { "AMT","Added Email To Field"},
            { "AN","Added Name"},
            { "AO","Added OSI"},
            { "AP","Added PTA Number"},
            { "AQ","Added QEP Signature"},
            { "AQP","Added Queue Place"},
            { "AQR","Added qualified remark"},
            { "AR","Added Routing Field"},
            { "ARL","Added Record Locator"},
            { "AS","Added Segment"},
            { "AT","Added Ticketing"},
            { "ATA","Added Ticket Arrangement"},
            { "ATR","Added Ticket Remark"},
            { "AV","Frequent Flyer data added"},
            { "AW", "Added Address"},
            { "CF","Added Confirmation Number"},
            { "DX","Marriage Logic Broken"},
            { "H9","Seating Requests"},
            { "HS","Original Historical Segments"},
            { "IG","Incoming SSR"},
            { "LK","Link Confirmed"},
            { "MA","MCO created and saved"},
            { "MX","MCO changed"},
            { "N$","Added manual fare quote"},
            { "O$","Changed/Deleted Manual FQ Field"},
            { "OG", "Outgoing SSR"},
            { "PS","Apollo Postscript"},
            { "QR","Queue Removed"},
            { "SC","Status Change"},
            { "X$", "Changed/Deleted AFTG"},
            { "XA","Changed/Deleted Customer ID Field"},
            { "XB", "Changed Purchaser Field"},
            { "XC","Changed Action Field"},
            { "XDA","Changed/Deleted Delivery Address"},
            { "XE","Changed/Deleted Apoll QC Remark"},
            { "XES", "Cancel Extended Segment"},
            { "XF","Changed/Deleted Phone"},
            { "XFP","Changed/Deleted Form of Payment"},
            { "XG","Changed/Deleted SSR"},
            { "XI","Changed/Deleted Special Remark"},
            { "XID","Deleted Coporate ID"},
            { "XK","Replaced TINS Remark"},
            { "XL","Replaced Record Locator"},
            { "XM","Changed Fare Field"},
            { "XN","Deleted Name"},
            { "XO","Changed/Deleted OSI"},
            { "XQR","Changed/Deleted qualified remark"},
            { "XR","Changed Routing Field"},
            { "XS","Cancelled Segment"},
            { "XT", "Changed Ticketing Arrangement"},
            { "XTR","Changed/Deleted Ticket Arrangement"},
            { "XV","Frequent Flyer data deleted"},
            { "XW","Changed/Deleted Address"},
        };

        public List<BookingHistoryItem> GetBookingFileHistory()
        {
            // The parsers differ in more than the code table: Galileo splits on the original
            // creator banner and sorts by timestamp, while Apollo keeps screen order.
            if (GDSConnector.CurrentHostIsApollo)
            {
                return GetBookingFileHistory_Apollo();
            }
            else
            {
                return GetBookingFileHistory_Galileo();
            }
        }

        private List<BookingHistoryItem> GetBookingFileHistory_Galileo()
        {
            // create an empty list to add results to
            List<BookingHistoryItem> historyList = new List<BookingHistoryItem>();
            try
            {
                // split original creator from the rest of the history
                GDSConnector.SendCrypticEntry("*H", true, true);
                // Only the text after the "** ORIGINAL CREATOR **" banner is parsed. If the banner
                // is missing, the split gives one element and an empty list is returned.
                string[] historySection = Regex.Split(GDSCache.LastCrypticResponse.ToString(), @"\*\*\x20ORIGINAL\x20CREATOR\x20\*\*\s*");
                if (historySection.Count() > 1)
                {
                    // build regex expression
                    MatchCollection historyItems = Regex.Matches(historySection[1], ZENMETRAConfigHelper.RegExFromSOA("Travelport_HistoryFullGalileo"), RegexOptions.Multiline);
                    // setup loop variables
                    // use groupID 1 as a default of the first block as it cant be caught with the date regex
                    int groupID = 1;
                    // lineID is reset to 0 after each block. The loop's own increment then makes
                    // the first line of the next block 1.
                    int lineID = 1;
                    // Holds the rows of the current block until its RCVD or CRDT line supplies the
                    // timestamp and reference. Rows still pending when the loop ends are never
                    // added to the result.
                    List<BookingHistoryItem> rcvdGroup = new List<BookingHistoryItem>();
                    // lineID advances together with i, including on continue. When the extra date
                    // line is consumed with i++, lineID is not advanced for it.
                    for (int i = 0; i < historyItems.Count; lineID++, i++)
                    {
                        Match historyItem = historyItems[i];
                        // if rl has a human input sub code, 1 match will cover all data
                        if ((historyItem.Groups["HistoryCode"].Success &&
                            (historyItem.Groups["HistoryCode"].Value == "RCVD" || historyItem.Groups["HistoryCode"].Value == "CRDT")))
                        {
                            // main code contains the date/time info for a human entered block
                            string refText = string.Empty;
                            // Stays DateTime.MinValue when no date can be parsed, so such blocks
                            // sort first in the final OrderBy.
                            DateTime dateTime = new DateTime();
                            if (historyItem.Groups["HistoryCode"].Value == "RCVD")
                            {
                                // For RCVD the agent reference is the text after the leading dash.
                                // CRDT keeps an empty reference.
                                refText = historyItem.Groups["HistoryText"].Value.TrimStart('-').Trim();
                                // and the block date/time info is in an additional group on the next one
                                Match receiveDateGroups = Regex.Match(historyItems[i + 1].Groups["HistoryText"].Value, ZENMETRAConfigHelper.RegExFromSOA("Travelport_HistoryBlockTimeZDate"));
                                if (receiveDateGroups.Success)
                                {
                                    dateTime = DateTimeConverter.ConvertHostFormat(receiveDateGroups.Groups["Date"].Value, receiveDateGroups.Groups["Time"].Value);
                                    // any date that shows up as later than the current date has ended up behind a year and needs correcting.
                                    if (dateTime > DateTime.Now)
                                        dateTime = dateTime.AddYears(-1);
                                    // in the case of the first RCV block add an original creator and skip the date line
                                    if (historyList.Count == 0)
                                    {
                                        // Added only to the first dated block. This marks where
                                        // the file was created, because blocks are listed
                                        // newest-last after the banner.
                                        rcvdGroup.Add(new BookingHistoryItem() { GroupID = 1, LineID = 1, Description = "Original Creation", MainCode = "PNROC" });
                                    }
                                    // Skips the date line that was just consumed, so it is not
                                    // parsed as a history item.
                                    i++;
                                }
                            }
                            else if (historyItem.Groups["HistoryCode"].Value == "CRDT")
                            {
                                // CRDT lines carry their own date in the text, unlike RCVD, which
                                // takes it from the following line.
                                Match creditDateGroups = Regex.Match(historyItem.Groups["HistoryText"].Value, ZENMETRAConfigHelper.RegExFromSOA("Travelport_HistoryBlockTimeZDate"));
                                if (creditDateGroups.Success)
                                {
                                    dateTime = DateTimeConverter.ConvertHostFormat(creditDateGroups.Groups["Date"].Value, creditDateGroups.Groups["Time"].Value);
                                    // any date that shows up as later than the current date has ended up behind a year and needs correcting.
                                    if (dateTime > DateTime.Now)
                                        dateTime = dateTime.AddYears(-1);
                                }
                            }
                            // now we have the date and time we add it to the last line group
                            foreach (var row in rcvdGroup)
                            {
                                row.DateTimeStamp = dateTime;
                                row.RefField = refText;
                            }
                            // move the last row block into the main list and clear the temporary block
                            historyList.AddRange(rcvdGroup);
                            // Clear is safe here because AddRange copied the row references into
                            // historyList.
                            rcvdGroup.Clear();
                            // increment the groupID counter and reset the lineID
                            groupID++;
                            lineID = 0;
                            // Skips the shared lineID and i increments in the loop header, so the
                            // reset to 0 becomes 1 for the next block.
                            continue;
                        }
                        else if (historyItem.Groups["HistoryCode"].Success)
                        {
                            string subCode = historyItem.Groups["HistoryCode"].Value;
                            string text = historyItem.Groups["HistoryText"].Value.Trim();
                            // if rl is a secondary line add it to the last line of the block and skip the rl
                            if (historyItem.Groups["NewLine"].Success)
                            {
                                // Continuation lines carry the NewLine group and are appended to
                                // the previous row. Last() throws if no row is pending yet, and
                                // the whole parse then ends in the catch.
                                rcvdGroup.Last().Text += $"{Environment.NewLine}{subCode}{text}";
                                continue;
                            }
                            // check if rl is a standard subgroup
                            string mainDescription = string.Empty;
                            // TryGetValue is used so an unknown code is kept as text instead of
                            // being dropped.
                            if (GalileoHistoryCodes.TryGetValue(subCode.Trim(), out mainDescription))
                            {
                                // if rl contains all data send all the way through
                                rcvdGroup.Add(new BookingHistoryItem() { Text = text, Description = mainDescription, MainCode = subCode.Trim(), GroupID = groupID, LineID = lineID });
                            }
                            // logic for unknown sub code, attach to last rl
                            else
                            {
                                rcvdGroup.Last().Text += $"{Environment.NewLine}{subCode}{text}";
                            }
                        }
                        // check if rl is a followon entry, they have a 4 letter followed by 4digit code and no description attached
                        else if (historyItem.Groups["FollowOnEntry"].Success)
                        {
                            string followOn = historyItem.Groups["FollowOnEntry"].Value;
                            // Follow-on entries have no code table entry, so the matched value is
                            // used as both the code and part of the description.
                            rcvdGroup.Add(new BookingHistoryItem() { Text = $"Additional Info", Description = $"Follow On {followOn}", MainCode = followOn, GroupID = groupID, LineID = lineID });
                        }
                        // catchall expression to test for subcodes, we do not check for availability of text block as the next rl can be on the first block line also and we need to grab both.
                        else
                        {
                            string subCodeBreakdown = string.Empty;
                            // A sub-code row inherits the main code and description of the row
                            // before it. An unknown sub-code line is dropped silently.
                            if (GalileoHistoryCodes.TryGetValue(historyItem.Groups["Subcode"].Value, out subCodeBreakdown))
                            {
                                BookingHistoryItem newItem = new BookingHistoryItem()
                                {
                                    Text = historyItem.Groups["HistoryText"].Value.Trim(),
                                    Description = rcvdGroup.Last().Description,
                                    SubDescription = subCodeBreakdown,
                                    MainCode = rcvdGroup.Last().MainCode,
                                    SubCode = historyItem.Groups["Subcode"].Value,
                                    GroupID = groupID,
                                    LineID = lineID
                                };
                                // send the rl through to be populated
                                rcvdGroup.Add(newItem);
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
                // ignore exception
            }
            // Remaps GroupIDs so the first block keeps 1 and later blocks count down from the
            // highest ID. For example, raw IDs 1,2,2,3 with a last ID of 3 become 1,3,3,2. Index 0
            // is skipped on purpose.
            if (historyList.Any())
            {
                // now that we have assigned all lines to the correct grouping, group the remaining no date lines into reverse order
                int previousGroupID = 2;
                // The counting assumes raw IDs rise by one per block. A jump would shift the
                // numbering for the rest of the list.
                int newGroupID = historyList.Last().GroupID;
                for (int i = 1; i < historyList.Count; i++)
                {
                    BookingHistoryItem item = historyList[i];
                    if (item.GroupID == previousGroupID)
                    {
                        item.GroupID = newGroupID;
                    }
                    else
                    {
                        previousGroupID++;
                        newGroupID--;
                        item.GroupID = newGroupID;
                    }
                }
            }
            // Sorted by timestamp, and OrderBy keeps equal stamps in their original order. This
            // undoes the reverse listing for dated blocks.
            return historyList.OrderBy(rl => rl.DateTimeStamp).ToList();
        }

        private List<BookingHistoryItem> GetBookingFileHistory_Apollo()
        {
            // the apollo history returns AWZ lines multiple times, for the purposes of decoding we need to capture these lines as items and attach the data on the block.
            // The apollo history has no group ID, to get past reverse order when scans not performed between WebAPI Calls we need to decode on all lines.
            // create an empty list to add results to
            List<BookingHistoryItem> historyList = new List<BookingHistoryItem>();
            try
            {
                GDSConnector.SendCrypticEntry("*H", true, true);

                // Apollo output has no creator banner, so the whole response is matched.
                MatchCollection historyItems = Regex.Matches(GDSCache.LastCrypticResponse.ToString(), ZENMETRAConfigHelper.RegExFromSOA("Travelport_HistoryFullApollo"), RegexOptions.Multiline);
                // setup loop variables
                int groupID = 1;
                int lineID = 1;
                List<BookingHistoryItem> newLineGroup = new List<BookingHistoryItem>();
                for (int i = 0; i < historyItems.Count; i++)
                {
                    Match historyItem = historyItems[i];
                    // test for RCV Block
                    if ((historyItem.Groups["HistoryCode"].Success && historyItem.Groups["HistoryCode"].Value == "RCVD"))
                    {
                        // main code contains the date/time info for a human entered block
                        // capture the first line of text
                        string rcvLine = historyItem.Groups["HistoryText"].Value.TrimStart('-').Trim();
                        DateTime dateTime = new DateTime();
                        // check if the next lines are appended to the first one
                        if (historyItems[i + 1].Groups["NewLine"].Success)
                        {
                            // add to the rcvLine to parse the entire block correctly
                            rcvLine += historyItems[i + 1].Groups["NewLine"].Value.Trim();
                            i++;
                        }
                        // the block date/time info is in an additional group on the next one, some are in the RCVD Code, some in the next.
                        // test for both in case it has been missed somewhere else
                        Match receiveDateGroups = Regex.Match(rcvLine, ZENMETRAConfigHelper.RegExFromSOA("Travelport_HistoryBlockDateTimeZ"));
                        if (receiveDateGroups.Success)
                        {
                            dateTime = DateTimeConverter.ConvertHostFormat(receiveDateGroups.Groups["Date"].Value, receiveDateGroups.Groups["Time"].Value);
                            if (dateTime > DateTime.Now)
                                dateTime = dateTime.AddYears(-1);
                        }
                        else
                        {
                            receiveDateGroups = Regex.Match(historyItems[i + 1].Groups["HistoryText"].Value, ZENMETRAConfigHelper.RegExFromSOA("Travelport_HistoryBlockTimeZDate"));
                            if (receiveDateGroups.Success)
                            {
                                dateTime = DateTimeConverter.ConvertHostFormat(receiveDateGroups.Groups["Date"].Value, receiveDateGroups.Groups["Time"].Value);
                                if (dateTime > DateTime.Now)
                                    dateTime = dateTime.AddYears(-1);
                                // in the case of an RCV block with the date on the next line add an original creator and skip that line
                                newLineGroup.Add(new BookingHistoryItem() { GroupID = 1, LineID = 1, Description = "Original Creation", MainCode = "PNROC" });
                                i++;
                            }
                        }
                        // check whether this block has a -CR- which means it contains multiple times for typing
                        // if it has more than one, grab the first entry only
                        string CrsplitPattern = " -CR- ";
                        // The " -CR- " split keeps only the first reference. This text becomes
                        // RefField on every row of the block.
                        if (Regex.IsMatch(rcvLine, CrsplitPattern))
                        {
                            rcvLine = Regex.Split(rcvLine, " -CR- ")[0];
                        }
                        // now we have the date and time we add it to the last line group
                        foreach (var row in newLineGroup)
                        {
                            row.DateTimeStamp = dateTime;
                            row.RefField = rcvLine;
                        }

                        // move the last row block into the main list and clear the temporary block
                        historyList.AddRange(newLineGroup);
                        newLineGroup.Clear();

                        // increment the groupID counter and reset the lineID
                        groupID++;
                        // Reset to 0. The unconditional lineID++ at the loop end makes the next
                        // line 1.
                        lineID = 0;
                    }
                    // test for a code block with no new line (all other line info will be recorded against this data)
                    else if (historyItem.Groups["HistoryCode"].Success)
                    {
                        string code = historyItem.Groups["HistoryCode"].Value.Trim();
                        string text = historyItem.Groups["HistoryText"].Value.Trim();
                        // A code with no text is treated as a wrap of the previous row.
                        if (string.IsNullOrEmpty(text))
                        {
                            newLineGroup.Last().Text += $"{Environment.NewLine}{code}{text}";
                        }
                        else if (historyItem.Groups["SubCode"].Success)
                        {
                            string mainDescription = string.Empty;
                            if (ApolloHistoryCodes.TryGetValue(historyItem.Groups["SubCode"].Value, out mainDescription))
                            {
                                // add new group to the existing line description for a single subgroup
                                BookingHistoryItem newItem = new BookingHistoryItem()
                                {
                                    Text = text,
                                    Description = newLineGroup.Last().Description,
                                    SubDescription = mainDescription,
                                    MainCode = newLineGroup.Last().MainCode,
                                    SubCode = historyItem.Groups["SubCode"].Value,
                                    GroupID = groupID,
                                    LineID = lineID
                                };
                                newLineGroup.Add(newItem);
                            }
                        }
                        else
                        {
                            string mainDescription = string.Empty;
                            if (ApolloHistoryCodes.TryGetValue(code, out mainDescription))
                            {
                                // add new line with full data
                                newLineGroup.Add(new BookingHistoryItem() { Text = text, Description = mainDescription, MainCode = code, GroupID = groupID, LineID = lineID });
                            }
                            else
                            {
                                newLineGroup.Last().Text += $"{Environment.NewLine}{code}{text}";
                            }
                        }
                    }
                    // add a section to capture lines with an adtional segment sub line, to append and test against main entry.
                    else if (historyItem.Groups["SegmentText"].Success)
                    {
                        // needs to test for 2 lines (normally a cancellation) but not before the first code block or the rest of the data
                        if (newLineGroup.Any())
                            newLineGroup.Last().Text += $"{Environment.NewLine}{historyItem.Groups["SegNum"].Value} {historyItem.Groups["SegmentText"].Value.Trim()}";
                        if (historyItems[i + 1].Groups["NewLine"].Success)
                        {
                            if (newLineGroup.Any())
                                newLineGroup.Last().Text += $"{historyItems[i + 1].Groups["NewLine"].Value.Trim()}";
                            i++;
                        }
                    }
                    // every line not previously accounted for (other than the CR -LF at the end) must be a wrap around from a previous line, attach to the last line
                    else if (historyItem.Groups["NewLine"].Success)
                    {
                        string newLine = historyItem.Groups["NewLine"].Value.Trim();
                        // Lines containing ")>" are dropped. Empty lines are dropped so blank
                        // trailing lines add nothing.
                        if (!newLine.Contains(")>") && !string.IsNullOrEmpty(newLine))
                        {
                            newLineGroup.Last().Text += $"{Environment.NewLine}{newLine}";
                        }
                    }
                    lineID++;
                }
            }
            catch (Exception)
            {
                // ignore exception
            }
            if (historyList.Any())
            {
                // now that we have assigned all lines to the correct grouping, group the remaining lines into reverse order
                // Apollo History has no GroupIDs, we need to remove the number order and convert to reverse order for any lines not attached to a date.
                int previousGroupID = 2;
                int newGroupID = historyList.Last().GroupID;
                for (int i = 1; i < historyList.Count; i++)
                {
                    BookingHistoryItem item = historyList[i];
                    if (item.GroupID == previousGroupID)
                    {
                        item.GroupID = newGroupID;
                    }
                    else
                    {
                        previousGroupID++;
                        newGroupID--;
                        item.GroupID = newGroupID;
                    }
                }
            }
            // Unlike Galileo, the list is returned in screen order with no timestamp sort.
            return historyList;
        }
    }
}
