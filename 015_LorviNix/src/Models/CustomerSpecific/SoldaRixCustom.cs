/*
 * Adjusts booking data already collected in a data dictionary before the itinerary is generated,
 * in three passes. A corporate markup read from invoice remarks is added to fare and offer prices,
 * and the amount used depends on whether the trip stays inside the office's country, stays within
 * Europe, or goes further. Ancillary segments whose raw text marks them as internal are removed
 * from both the ancillary list and the shared segment list. Ferry, bus and train entries get
 * stations, times and confirmation numbers parsed from that raw text. Passive hotel entries are
 * then filled in from their raw text.
 */
using Pelvirio.ApplicationFramework.Models.GDS.BookingFile;
using Pelvirio.ApplicationFramework.Models.GDS.BookingFile.Fares;
using Pelvirio.ApplicationFramework.Models.GDS.BookingFile.Offers;
using Pelvirio.ApplicationFramework.Models.GDS.BookingFile.Remarks;
using Pelvirio.ApplicationFramework.Models.GDS.BookingFile.Segments;
using Pelvirio.ApplicationFramework.Models.General;
using LorviNix.ViewModels;
using Serilog;
using System;
using System.Collections.Generic;
using System.Linq;

namespace LorviNix.Models.CustomerSpecific
{
    public class SoldaRixCustom
    {
        public string SoldaRixResendReasons { get; set; }   
        public void BuildDataDictionaryCustomerSpecific(List<Segment> segments, Dictionary<string, object> DataDictionary, ItineraryGenerateOptions _model)
        {
            try
            {

                // Add throws if the dictionary already holds this key, which ends the whole method
                // through the catch.
                DataDictionary.Add("TELVONEXDetails", _model.TPEDetails);

                //Add Custom Corporate Markup
                string CorpID = _model.InvRmks.FirstOrDefault(inv => inv.OrigData.StartsWith("CORPORATE ID:"))?.OrigData.Split(new String[] { "ID:" }, StringSplitOptions.None)?[1]?.Trim();
                // CorpID is the trimmed text after "ID:" in the first remark starting "CORPORATE
                // ID:"; for example, "CORPORATE ID: 12345" yields "12345". When no such remark
                // exists, CorpID is null and the markup step is skipped.
                if (CorpID != null)
                {
                    // The markup remark must start with "MARKUP/CORPORATE ID" and contain that ID
                    // somewhere in the line.
                    var CustMarkUpLine = _model.InvRmks.FirstOrDefault(inv => inv.OrigData.StartsWith("MARKUP/CORPORATE ID") && inv.OrigData.Contains(CorpID));
                    if (CustMarkUpLine != null)
                    {

                        // The first three letters of the PNR office ID pick the home country: CPH
                        // keeps DK, STO gives SE, and any other prefix gives NO.
                        String OfficeCountryCode = "DK";
                        var OfficeCode = _model.SessionInfo.GenPNRInfo.PNROfficeID.Substring(0, 3);
                        switch (OfficeCode)
                        {
                            case "CPH":
                                break;
                            case "STO":
                                OfficeCountryCode = "SE";
                                break;
                            default:
                                OfficeCountryCode = "NO";
                                break;
                        }
                        _model.Fares.ForEach(f =>
                        {
                            // Gathers every departure and arrival airport of the fare; duplicates
                            // between the two lists don't matter because only distinct countries
                            // and regions are compared.
                            List<IATACode> _iataCodes = f.Flights.Select(flt => flt.StartPointIATA).Distinct().ToList();
                            _iataCodes.AddRange(f.Flights.Select(flt => flt.EndPointIATA).Distinct());
                            // Index 2 covers trips that leave Europe, 1 covers trips where every
                            // airport is in Europe, and 0 covers trips where every airport is in
                            // the office country. The domestic test runs first, so a domestic trip
                            // gets 0 rather than 1.
                            int telvonexFareListIndx = 2;
                            if (_iataCodes.Select(iata => iata.CountryTwoLetterCode).Distinct().Count() == 1 && _iataCodes.Select(iata => iata.CountryTwoLetterCode).Distinct().First() == OfficeCountryCode)
                            {
                                telvonexFareListIndx = 0;
                            }
                            else if (_iataCodes.Select(iata => iata.MainRegion).Distinct().Count() == 1 && _iataCodes.Select(iata => iata.MainRegion).Distinct().First() == "Europe")
                            {
                                telvonexFareListIndx = 1;
                            }
                            // The third '/' field of the markup remark holds '='-separated
                            // amounts, one per index; for example, "100=200=300" gives 100
                            // domestic, 200 Europe and 300 elsewhere. int.Parse throws if the
                            // chosen entry is missing or not an integer.
                            int markup = int.Parse(CustMarkUpLine.OrigData.Split(new char[] { '/' })[2].Split(new char[] { '=' })[telvonexFareListIndx] ?? "0");

                            // The markup is added to each price point's per-person total.
                            f.PricePoints.ForEach(pp => pp.Price.TotalPerPersonFare.Amount = pp.Price.TotalPerPersonFare.Amount += markup);
                        });
                        if (DataDictionary.ContainsKey("Offers"))
                        {
                            // The "Offers" entry is optional; offers whose flight list is null or
                            // empty are skipped.
                            var offers = (List<Offer>)DataDictionary["Offers"];
                            foreach (var ofr in offers.Where(of => of.Flights?.Count > 0))
                            {
                                List<IATACode> _iataCodes = ofr.Flights.Select(flt => flt.StartPointIATA).Distinct().ToList();
                                _iataCodes.AddRange(ofr.Flights.Select(flt => flt.EndPointIATA).Distinct());
                                int telvonexFareListIndx = 2;
                                // As for fares, index 0 needs every airport in the office's country.
                                if (_iataCodes.Select(iata => iata.CountryTwoLetterCode).Distinct().Count() == 1 && _iataCodes.Select(iata => iata.CountryTwoLetterCode).Distinct().First() == OfficeCountryCode)
                                {
                                    telvonexFareListIndx = 0;
                                }
                                else if (_iataCodes.Select(iata => iata.MainRegion).Distinct().Count() == 1 && _iataCodes.Select(iata => iata.MainRegion).Distinct().First() == "Europe")
                                {
                                    telvonexFareListIndx = 1;
                                }
                                int markup = int.Parse(CustMarkUpLine.OrigData.Split(new char[] { '/' })[2].Split(new char[] { '=' })[telvonexFareListIndx] ?? "0");
                                // Offers are priced for the whole party, so the per-person markup
                                // is multiplied by the seats held on the first flight; for
                                // example, 200 for 3 seats adds 600 to the first price of the
                                // first quotation.
                                markup *= ofr.Flights[0].NumberOfSeatsHeld;
                                ofr.Quotations[0].Prices[0].Amount.Amount += markup;
                            }
                        }
                    }
                }

                //Remove Flights 
                var Ancs = (List<Segment>)DataDictionary["Ancillaries"];
                //Remove Extra Not Needed Ancillaries
                for (int i = 0; i < Ancs.Count(); i++)
                {
                    // Every entry is cast to Ancillary, so the list must hold only that type; a
                    // missing "Ancillaries" key throws before this loop runs.
                    Ancillary a = (Ancillary)Ancs[i];
                    //Add SubType for easy Reference..
                    if (String.IsNullOrEmpty(a.SubType))
                    {
                        // SubType falls back to the text before the first '/' of the raw data.
                        a.SubType = a.OrigData.Split(new char[] { '/' })[0];
                    }

                    // Entries that carry these internal markers are dropped.
                    if (a.OrigData.StartsWith("TPEFLIGHT") || a.OrigData.StartsWith("ARKIV") || a.OrigData.StartsWith("RETENTION") || a.OrigData.StartsWith("TPEVARIOUS2") || a.OrigData.StartsWith("START-2.JOURNEY") || a.OrigData.EndsWith("/SI-CYTRIC"))
                    {
                        // The same object is also removed from the caller's segment list, and i is
                        // stepped back so the element that shifts into slot i is not skipped.
                        segments.Remove(Ancs[i]);
                        Ancs.RemoveAt(i);
                        i--;
                    }
                    else if (a.OrigData.StartsWith("TPEFERRYANDBUS") || a.OrigData.StartsWith("TPETRAIN"))
                    {

                        // For ferry, bus and train lines, the original start airport becomes the
                        // end airport, and the new start is read from characters 4 to 6 of the
                        // second '/' field, which carries the departure time from character 7 on.
                        a.EndPointIATA = new IATACode(a.StartPointIATA.Code);
                        a.StartPointIATA = new IATACode(a.OrigData.Split(new char[] { '/' })[1].Substring(4, 3));
                        String DepTime = a.OrigData.Split(new char[] { '/' })[1].Substring(7);
                        // The arrival time is the third field with "ARR-" removed; both times are
                        // HHMM, so "0930" adds 9 hours 30 minutes.
                        String ArrTime = a.OrigData.Split(new char[] { '/' })[2].Replace("ARR-", "");
                        // The end is computed first because it must be added to the unmodified
                        // StartDateTime, which the next line overwrites.
                        a.EndDateTime = a.StartDateTime.Add(new TimeSpan(int.Parse(ArrTime.Substring(0, 2)), int.Parse(ArrTime.Substring(2, 2)), 0));
                        a.StartDateTime = a.StartDateTime.Add(new TimeSpan(int.Parse(DepTime.Substring(0, 2)), int.Parse(DepTime.Substring(2, 2)), 0));
                        // The confirmation number is the text after "/CF-" up to the next '/'.
                        var i2 = a.OrigData.IndexOf("/CF-");
                        if (i2 > -1)
                        {
                            a.ConfirmationNumber = a.OrigData.Substring(i2 + 4).Split(new char[] { '/' })[0];
                        }
                    }
                }
                //Edit Hotel Info
                var hotels = (List<Segment>)DataDictionary["Hotels"];
                foreach (Hotel h in hotels)
                {
                    // Only passive hotels whose raw text starts with "TPEHOTEL2" are rewritten;
                    // IsPassive.Value throws if the flag is null.
                    if (h.IsPassive.Value && h.OrigData.StartsWith("TPEHOTEL2"))
                    {
                        // Fields are '/'-separated with fixed-width prefixes stripped: the name
                        // comes from field 1 after three characters, the address line from field 2
                        // after three, and the phone from field 3 after four.
                        h.Name = h.OrigData.Split(new char[] { '/' })[1].Substring(3);
                        h.Address.AddressData.Add(h.OrigData.Split(new char[] { '/' })[2].Substring(3));
                        h.PhoneNumber = h.OrigData.Split(new char[] { '/' })[3].Substring(4);

                        // Field 6 gives the currency code and field 7 the rate amount, each after
                        // a three-character prefix.
                        string CurCode = h.OrigData.Split(new char[] { '/' })[6].Substring(3);

                        h.Rate = new Pelvirio.ApplicationFramework.Models.General.Money(h.OrigData.Split(new char[] { '/' })[7].Substring(3), CurCode, "", true);
                    }
                }

            }
            catch (Exception e)
            {
                // Any failure abandons the remaining steps but leaves the changes made so far in
                // place; the exception is logged, not rethrown.
                _log.Error(e, "Error with TELVONEX Custom Logic");
            }
        }
        /// <summary>
        /// Logger tagged with this class as its source context.
        /// </summary>
        private static readonly ILogger _log = Pelvirio.ApplicationFramework.Shared.Helpers.SerilogHelper.ZENMETRALogger.ForContext<SoldaRixCustom>();
    }
}
