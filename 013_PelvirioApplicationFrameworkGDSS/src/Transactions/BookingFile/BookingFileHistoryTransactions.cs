/*
 * Turns the Sabre booking history display into a flat list of BookingHistoryItem records.
 * GetBookingFileHistory sends the *H entry and splits the cached cryptic response with a regex
 * taken from configuration. It then walks the matches in order: ordinary lines collect in a
 * pending group, and a line carrying a date/time stamp (or an R- line followed by one) closes the
 * group, stamping every pending item with that time and agent. Afterwards the group numbers are
 * reversed and the list is sorted by stamp. HistoryCodes turns the code at the start of a line
 * into a readable description.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Pelvirio.ApplicationFramework.GDS.Transactions.BookingFile;
using Pelvirio.ApplicationFramework.Shared.Helpers;
using Pelvirio.ApplicationFramework.Models.GDS.BookingFile;
using System.Linq;

namespace Pelvirio.ApplicationFramework.GDS.Sabre.Transactions.BookingFile
{
    public class BookingFileHistoryTransactions : IBookingFileHistoryTransactions
    {

#region ipmlementation
        /// <summary>
        /// Returns an empty list when no group was ever closed. Items after the last stamp line
        /// stay in thisGroup and are not returned, and neither are pending items when an exception
        /// ends the loop.
        /// </summary>
        public List<BookingHistoryItem> GetBookingFileHistory()
        {
            List<BookingHistoryItem> returnValue = new ();
            // An exception, such as reading histItems[i + 1] after the last match, ends the loop;
            // items already moved to returnValue are still renumbered and returned below.
            try
            {

                // The response is read back from GDSCache.LastCrypticResponse, so no other entry
                // may be sent between this call and the match below.
                GDSConnector.SendCrypticEntry("*H", true, true);
                // Regular expression which matches all the history items
                MatchCollection histItems = Regex.Matches(GDSCache.LastCrypticResponse.ToString(),
                ZENMETRAConfigHelper.RegExFromSOA("Sabre_HistoryFull"), RegexOptions.Multiline);

                // groupCount becomes each item's GroupID, counting groups from 1 in display order.
                // lineCount becomes LineID: it starts at 1 for the first group but at 0 after each
                // stamp line, because the reset is followed by continue and skips the increment at
                // the loop end.
                int groupCount = 1;
                int lineCount = 1;
                List<BookingHistoryItem> thisGroup = new ();
                for (int i = 0; i < histItems.Count; i++)
                {
                    Match histItem = histItems[i];
                    // In Sabre, one history item can exist over multiple lines
                    if (histItem.Groups["HistoryCode"].Success)
                    {
                        // start of new history item
                        if (histItem.Groups["HistoryCode"].Value == "R-" || Regex.IsMatch(histItem.Groups["HistoryText"].Value, ZENMETRAConfigHelper.RegExFromSOA("Sabre_HistoryBlockDateTime")))
                        {
                            // first item in item block is the code, second item is user and date/time when item was added
                            string lastItemAgent = string.Empty;
                            DateTime lastItemDateTime = new DateTime();
                            if (histItem.Groups["HistoryCode"].Value == $"R-")
                            {
                                // The R- line's own text, with trailing ¥ characters removed, is
                                // the agent; the date/time must come from the next match.
                                lastItemAgent = histItem.Groups["HistoryText"].Value?.TrimEnd('¥');
                                Match dateTimeTest = Regex.Match(histItems[i + 1].Groups["HistoryText"].Value, ZENMETRAConfigHelper.RegExFromSOA("Sabre_HistoryBlockDateTime"));
                                // If the next line has no date/time, the R- line is skipped
                                // without closing the group and without advancing i, so the
                                // pending items wait for a later stamp line.
                                if (!dateTimeTest.Success)
                                    continue;

                                // In Sabre, the date/time does NOT include the year. 
                                //We may need to compensate for that below
                                lastItemDateTime = DateTimeConverter.ConvertHostFormat(dateTimeTest.Groups["Date"].Value, dateTimeTest.Groups["Time"].Value);
                                // The stamp has no year, so a result later than now is moved back
                                // one year. For example, a value of 28 December in the current
                                // year, read on 10 January, becomes 28 December of the previous
                                // year.
                                if (lastItemDateTime > DateTime.Now) lastItemDateTime = lastItemDateTime.AddYears(-1);
                                // Skips the date/time line just used, so it isn't handled again as
                                // a boundary.
                                i++;
                            }
                            else
                            {
                                Match dateTimeTest = Regex.Match(histItem.Groups["HistoryText"].Value, ZENMETRAConfigHelper.RegExFromSOA("Sabre_HistoryBlockDateTime"));
                                if (dateTimeTest.Success)
                                {
                                    // lastItemAgent is always empty in this branch, so the AgentId
                                    // group, when captured, is the only source of the agent.
                                    if (string.IsNullOrWhiteSpace(lastItemAgent) && dateTimeTest.Groups["AgentId"].Success)
                                    {
                                        lastItemAgent = dateTimeTest.Groups["AgentId"].Value;
                                    }
                                    // In Sabre, the date/time does NOT include the year. We may need to compensate for that below
                                    lastItemDateTime = DateTimeConverter.ConvertHostFormat(dateTimeTest.Groups["Date"].Value, dateTimeTest.Groups["Time"].Value);
                                    if (lastItemDateTime > DateTime.Now)
                                        lastItemDateTime = lastItemDateTime.AddYears(-1);
                                }
                            }
                            // Every pending item gets the same stamp and agent. If no date/time
                            // was parsed, DateTimeStamp stays DateTime.MinValue, and such items
                            // sort first at the end.
                            foreach (BookingHistoryItem item in thisGroup)
                            {
                                item.DateTimeStamp = lastItemDateTime;
                                item.RefField = lastItemAgent;
                            }
                            returnValue.AddRange(thisGroup);
                            thisGroup.Clear();
                            groupCount++;
                            lineCount = 0;
                            continue;
                        }
                    }
                    if (histItem.Groups["HistoryCode"].Success)
                    {
                        // item in Sabre history block
                        string itemSource = histItem.Groups["HistoryCode"].Value;
                        string itemDetails = histItem.Groups["HistoryText"].Value?.TrimEnd('¥');
                        string itemType = string.Empty;
                        // Only the lookup uses the trimmed code; MainCode keeps the raw value. The
                        // default comparer is ordinal and case-sensitive.
                        if (HistoryCodes.TryGetValue(itemSource.Trim(), out itemType))
                        {
                            thisGroup.Add(
                                new BookingHistoryItem()
                                {
                                    Text = itemDetails,
                                    Description = itemType,
                                    MainCode = itemSource,
                                    GroupID = groupCount,
                                    LineID = lineCount
                                });
                        }
                        else if (thisGroup.Any())
                        {
                            // An unknown code after a pending item counts as a continuation: its
                            // text joins the last item on a new line.
                            thisGroup.Last().Text += $"{Environment.NewLine}{itemDetails}";

                        }
                        else
                        {
                            // An unknown code with nothing pending starts an item whose
                            // Description is the raw code, so the line is kept.
                            thisGroup.Add(
                                new BookingHistoryItem()
                                {
                                    Text = itemDetails,
                                    Description = itemSource,
                                    MainCode = itemSource,
                                    GroupID = groupCount,
                                    LineID = lineCount
                                });
                        }
                    }

                    else if (histItem.Groups["HistoryText"].Success && histItem.Groups["HistoryText"].Value != "")
                    {
                        // extra text in Sabre history item
                        if (thisGroup.Count == 0)
                        {
                            // some lines weren't starting groups properly so temp fix it here
                            string histItemText = histItem.Groups["HistoryText"].Value?.TrimEnd('¥');
                            // This text is dropped only when it would open a group; after an item,
                            // it is appended like any other continuation.
                            if (!histItemText.Contains("SEGMENT DETAILS HISTORY EXISTS"))
                                thisGroup.Add(
                                new BookingHistoryItem()
                                {
                                    Text = histItemText,
                                    GroupID = groupCount,
                                    LineID = lineCount
                                });
                        }
                        else
                        {
                            // Continuation text is appended as captured, without the ¥ trimming
                            // that coded lines get.
                            thisGroup.Last().Text += $"{Environment.NewLine}{histItem.Groups["HistoryText"].Value}";
                        }
                    }
                    lineCount++;
                }

            }
            catch (Exception ex)
            {
                _ = ex.Message;
            }

            if (returnValue.Count == 0)
            {
                return returnValue;
            }

            // Reverse the groups over to show the original order of the history items
            // (Sabre inserts the most recent history item at the top
            int startGroup = 1;
            // The last item has the highest GroupID, because groups are appended in increasing
            // order.
            int endGroup = returnValue.Last().GroupID; // not necessarily history count due to the splitting of items into groups

            // Each change of GroupID moves startGroup up and endGroup down one step, so the last
            // group shown becomes 1. Example: last GroupID 3, items in groups 1,1,2,3 become
            // 3,3,2,1.
            for (int i = 0; i < returnValue.Count; i++)
            {
                var item = returnValue[i];
                if(item.GroupID == startGroup)
                {
                    item.GroupID = endGroup;
                }
                else
                {
                    startGroup++;
                    endGroup--;
                    item.GroupID = endGroup;
                }
            }

            // OrderBy is stable, so items sharing a stamp keep their list order.
            return returnValue.OrderBy(rl => rl.DateTimeStamp).ToList();
        }
    #endregion
        /// <summary>
        /// Keys are compared with trimmed codes; several codes share a description.
        /// </summary>
        private readonly Dictionary<string, string> HistoryCodes = new ()
        {
            {"AAC","Added Accounting Line"},
{"XAC","Deleted Accounting Line"},
{"A3B","Added Associated Reference"},
{"X3B","Deleted Associated Reference"},
{"A3P","Added Associated PNR"},
{"X3P","Deleted Associated PNR"},
{"XT","Deleted Corporate Travel Policy"},
{"ACC","Added Credit Card Data"},
{"XCC","Deleted Credit Card Data"},
{"A5F","Added Form Of Payment"},
{"X5F","Changed Form Of Payment"},
{"AFF","Added Frequent Flyer"},
{"XFF","Changed Frequent Flyer"},
{"AFT","Added Frequent Traveller Upgrade"},
{"XFT","Deleted Frequent Traveller Upgrade"},
{"AP","Added PTA Number"},
{"APE","Added Email Address"},
{"AEM","Email On End"},
{"AC","Added Action Field"},
{"AB","Added Purchase Number"},
{"XB","Changed Purchase Number"},
{"AM","Added Fare Field"},
{"XR","Changed Message Routing Field"},
{"AI","Added Special Remarks"},
{"XI","Deleted Special Remarks"},
{"PRG","Purge Date"},
{"DTE","Purge Date"},
{"AS","Added Itinerary Segment"},
{"XS","Changed Itinerary Segment"},
{"MS","Changed Car or Hotel Segment"},
{"SC","Schedule Changed Itinerary Segment"},
{"AN","Added Name Field"},
{"ANA","Added Name Association"},
{"XN","Changed Name Field"},
{"ATD","Added Passenger Type"},
{"XTD","Changed Passenger Type"},
{"A9","Added Phone Field"},
{"X9","Changed Phone Field"},
{"A6","Added Received From"},
{"X6","PNR Security Remove"},
{"R-","Added Received From"},
{"A5","Added Regular Remark"},
{"X5","Changed Regular Remark"},
{"A5H","Added Historical Remark"},
{"X5H","Changed Historical Remark"},
{"A3O","Added OSI Information"},
{"A4O","Added OSI (AA) Information"},
{"X3O","Deleted OSI Information"},
{"X4O","Deleted OSI (AA) Information"},
{"A4G","Added Seat Request"},
{"X4G","Changed Seat Request"},
{"X4G*","Changed Seat Request"},
{"M4G","Seat Item has been Modified"},
{"A3S","Added SSR Information"},
{"A4S","Added SSR (AA) Information"},
{"X3S","Deleted SSR Information"},
{"X3S*","Deleted SSR Information"},
{"X4S","Deleted SSR (AA) Information"},
{"A7","Added Ticketing Field"},
{"X7","Deleted Ticketing Field"},
{"AT","Made Ticketing Entry"},
{"A8","Added Timelimit Field"},
{"X8","Deleted Timelimit Field"},
{"A5A","Added Alpha Coded Remark"},
{"X5A","Changed Alpha Coded Remark"},
{"A5C","Added Corporate Number Remark"},
{"X5C","Changed Corporate Number Remark"},
{"A5E","Added Hidden Remark"},
{"X5E","Changed Hidden Remark"},
{"A5.","Added Invoice Remark"},
{"X5.","Changed Invoice Remark"},
{"A5‡","Added Itinerary Remark"},
{"A5¥","Added Itinerary Remark"},
{"X5‡","Changed Itinerary Remark"},
{"X5¥","Changed Itinerary Remark"},
{"A5*","Added Ticket Remark"},
{"X5*","Changed Ticket Remark"},
{"A5R","Added Regular Remark"},
{"X5R","Changed Regular Remark"},
{"A5/","Added Client Address Remark"},
{"X5/","Changed Client Address Remark"},
{"A5D","Added Delivery Address Remark"},
{"X5D","Changed Delivery Address Remark"},
{"A5I","Added Insurance Remark"},
{"X5I","Changed Insurance Remark"},
{"ADK","Added DK Number"},
{"XDK","Changed DK Number"},
{"A5X","Added Interface Remark"},
{"X5X","Changed Interface Remark"},
{"A5,","Added Filler Strip Remark"},
{"X5,","Changed Filler Strip Remark"},
{"AW","Added Agency Address"},
        };
    }
}
