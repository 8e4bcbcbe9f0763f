/*
 * Fetches mini-rule data for the PNR held in the GDS cache and turns each mnrByPricingRecord
 * element of the response into a RuleSimple. GetRulesSimpleFromPNR sends the structured query and
 * hands each pricing record to GetRSCommon, which reads the fare components with GetRSComponents
 * and sorts each rules-info group into advance-reservation, minimum-stay, maximum-stay, changes or
 * refunds lists. GetRSCategoryExtended reads status indicators, dates (GetRSDates) and amounts
 * (GetRSPrice) into before-departure, after-departure and no-show sections. The public method then
 * resolves passenger references against the lazily loaded Passengers list and files every category
 * entry under each fare component it names.
 */
using static Pelvirio.ApplicationFramework.GDS.AmadeusJALRATO.Helpers.PaxSegReference;
using Pelvirio.ApplicationFramework.GDS.AmadeusJALRATO.Resources;
using Pelvirio.ApplicationFramework.GDS.Transactions.BookingFile.Rules;
using Pelvirio.ApplicationFramework.Models.GDS.BookingFile;
using Pelvirio.ApplicationFramework.Models.GDS.BookingFile.Rules;
using Pelvirio.ApplicationFramework.Models.GDS.BookingFile.Tickets;
using Pelvirio.ApplicationFramework.Models.General;
using Pelvirio.ApplicationFramework.Shared.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Pelvirio.ApplicationFramework.GDS.AmadeusJALRATO.Transactions.BookingFile.Rules
{
    /// <summary>
    /// All transactions related to the rule object for Amadeus
    /// </summary>
    public class RuleTransactions : IRuleTransactions
    {
        #region internal variables

        /// <summary>
        /// Returns the list of passengers in the current PNR. Loads then from GDS Cache if not done so already.
        /// </summary>
        internal List<Passenger> Passengers
        {
            get
            {
                // A null backing field means nothing has been loaded yet, so the first read after
                // construction or after the setter is given null reloads the list.
                if (_passengers == null)
                {
                    var pt = new PassengerTransactions();
                    //get passengers without ticket numbers
                    _passengers = pt.GetPassengersBasic();
                    pt = null;
                }
                return _passengers;
            }
            // Setting null is how callers force a fresh load on the next read;
            // GetRulesSimpleFromPNR does this before it resolves any references.
            set => _passengers = value;
        }
        /// <summary>
        /// Returns the list of ticket numbers in the current PNR. Loads then from GDS Cache if not done so already.
        /// </summary>
        internal List<TicketNumber> TktNumbers
        {
            get
            {
                // Same lazy pattern as Passengers: ticket numbers are fetched through
                // TicketTransactions only on the first read while the field is null.
                if (_tktNumbers == null)
                {
                    var tt = new Tickets.TicketTransactions();
                    _tktNumbers = tt.GetTicketNumbers();
                    tt = null;
                }
                return _tktNumbers;
            }
            set => _tktNumbers = value;
        }

        #endregion internal variables

        #region public methods

        /// <summary>
        /// Returns list of MiniRules from the Plane data for the the PNR in PNR Cache (via GDSConnector Structured method).
        /// </summary>
        /// <param name="source">Source of the mini-rule data</param>
        /// <param name="sourceReferenceNumber">PAX number or fare component requested for filtering</param>
        /// <returns>List of extracted mini-rules, one per referenced price quote</returns>
        public List<RuleSimple> GetRulesSimpleFromPNR(string source, string sourceReferenceNumber)
        {
            // Clearing the cache makes the passenger lookups below use the PNR as it is now rather
            // than a list loaded by an earlier call.
            Passengers = null;
            List<RuleSimple> rules = new List<RuleSimple>();
            // With no source given, the query asks for rules from the "TST" source.
            if (string.IsNullOrEmpty(source)) source = "TST";
            // With no reference given, "ALL" is sent as the reference number.
            if (string.IsNullOrEmpty(sourceReferenceNumber)) sourceReferenceNumber = "ALL";
            // The query template depends on the connector mode: the XML template in web-services
            // mode, otherwise the JSON template, each filled with the same source and reference.
            // The response is then read back from GDSCache.LastStructuredResponse rather than from
            // a return value.
            GDSConnector.SendStructuredEntry(GDSConnector.WebServicesModeOn ? string.Format(XMLQueriesStandard.MiniRulesFromPNR, source, sourceReferenceNumber) : string.Format(JSONQueriesStandard.MiniRulesFromPNR, source, sourceReferenceNumber));
            // Each mnrByPricingRecord element yields at most one RuleSimple, so the returned list
            // is empty when the response holds none.
            foreach (var quote in GDSCache.LastStructuredResponse.RawResponse.Descendants("mnrByPricingRecord"))
            {
                // GetRSCommon builds the fare components and the rule-level category lists that
                // the loops below rely on.
                RuleSimple ruleItem = GetRSCommon(quote, source);
                // skip this one if the rule is null
                if (ruleItem == null)
                    continue;
                // Collects the passenger numbers used to build the association string; raw values
                // are kept when no mapping exists.
                List<string> paxNumbers = new List<string>();
                foreach (var rd in quote.Descendants("paxRef").Descendants("passengerReference"))
                {
                    // References without a value element are skipped entirely and contribute
                    // neither a number nor a passenger.
                    var p = rd.Element("value")?.Value;
                    if (p != null)
                    {
                        var rdType = rd.Element("type")?.Value;
                        // Values found in PaxReference are mapped to the number stored there; that
                        // mapped number is used both for the association and for finding the
                        // Passenger object.
                        if (PaxReference.ContainsKey(p))
                        {
                            var paxRealNum = PaxReference[p];
                            paxNumbers.Add(paxRealNum);
                            // A reference of type "PI" only matches a passenger of type "INF" with
                            // that absolute name number; any other type takes the first passenger
                            // with that number. For example, mapped number "1" with type "PI"
                            // ignores an adult numbered 1 and finds only the infant numbered 1.
                            var paxRef = rdType == "PI" ? Passengers.Where(pax => pax.AbsNameNumber.ToString() == paxRealNum && pax.Type == "INF").FirstOrDefault() : Passengers.Where(pax => pax.AbsNameNumber.ToString() == paxRealNum).FirstOrDefault();
                            // When no passenger matches, the number still goes into the
                            // association but no Passenger is attached.
                            if (paxRef != null)
                            {
                                ruleItem.Passengers.Add(paxRef);
                            }
                        }
                        else
                        {
                            // Unmapped values are added as they arrive, so the association can mix
                            // mapped and raw references.
                            paxNumbers.Add(p);
                        }
                    }
                }
                // The association is built from the numbers gathered above, in the order the
                // references appear in the XML.
                ruleItem.CurrentPassengerAssociation = new StarString(GDSCache.AssociationsAndCharacter, paxNumbers);

                // Files each rule-level category entry under every fare component it lists, so
                // each RulesSimpleByFareComponent holds its own view of the categories.
                foreach (var fc in ruleItem.RulesByFareComponent)
                {
                    // Matching is by fare component number string, so components without an "FC"
                    // reference have a null number and only match entries whose components are
                    // also null-numbered.
                    var currentFCN = fc.FareComponent.FareComponentNumber;
                    
                    foreach (var chg in ruleItem.ChangesCategory.Where(chg => chg.FareComponents.Any(fcn => fcn.FareComponentNumber == currentFCN)))
                    {
                        // Changes and refunds entries go through ShallowCopyExtended, while the
                        // three basic categories below use ShallowCopyBasic.
                        fc.ChangesCategory.Add(chg.ShallowCopyExtended());
                    }
                    foreach (var rfnd in ruleItem.RefundsCategory.Where(rfnd => rfnd.FareComponents.Any(fcn => fcn.FareComponentNumber == currentFCN)))
                    {
                        fc.RefundsCategory.Add(rfnd.ShallowCopyExtended());
                    }
                    foreach (var advRes in ruleItem.AdvResTktCategory.Where(advRes => advRes.FareComponents.Any(fcn => fcn.FareComponentNumber == currentFCN)))
                    {
                        fc.AdvResTktCategory.Add(advRes.ShallowCopyBasic());
                    }
                    foreach (var minStay in ruleItem.MinStayCategory.Where(minStay => minStay.FareComponents.Any(fcn => fcn.FareComponentNumber == currentFCN)))
                    {
                        fc.MinStayCategory.Add(minStay.ShallowCopyBasic());
                    }
                    foreach (var maxStay in ruleItem.MaxStayCategory.Where(maxStay => maxStay.FareComponents.Any(fcn => fcn.FareComponentNumber == currentFCN)))
                    {
                        fc.MaxStayCategory.Add(maxStay.ShallowCopyBasic());
                    }

                    // These reassignments run only after all five category lists have been filled,
                    // and they change only the objects just added to this component. An entry
                    // covering fare components 1 and 2 therefore appears under both, each copy
                    // listing just its own component.
                    fc.ChangesCategory.ForEach(cc => cc.FareComponents = new List<RuleSimpleComponent>() { fc.FareComponent });
                    fc.RefundsCategory.ForEach(rc => rc.FareComponents = new List<RuleSimpleComponent>() { fc.FareComponent });
                    fc.AdvResTktCategory.ForEach(ac => ac.FareComponents = new List<RuleSimpleComponent>() { fc.FareComponent });
                    fc.MinStayCategory.ForEach(mc => mc.FareComponents = new List<RuleSimpleComponent>() { fc.FareComponent });
                    fc.MaxStayCategory.ForEach(mc => mc.FareComponents = new List<RuleSimpleComponent>() { fc.FareComponent });
                }
                // The rule is added even when it has no passengers or fare components.
                rules.Add(ruleItem);
            }
            return rules;
        }

        /// <summary>
        /// Holds one status indicator read from a rules-info group together with its description
        /// and action code.
        /// </summary>
        internal class MiniRuleRestrictionInfo
        {
            public string Indicator { get; set; }
            public string Description { get; set; }
            public string ActionCode { get; set; }
            public DateTime ApplicableDate { get; set; }

            /// <summary>
            /// Any action code other than "0" or "N" counts as allowed, including a missing one;
            /// for example "1" gives true and "N" gives false.
            /// </summary>
            public bool Allowed => ActionCode != "0" && ActionCode != "N";
            public RuleSimplePrice PricingInfo { get; set; } = new RuleSimplePrice();
        }

        /// <summary>
        /// One monetary detail from the response: its type qualifier in Code and the amount with
        /// currency in Value.
        /// </summary>
        internal class MiniRuleMonetaryInfo
        {
            public string Code { get; set; }

            public Money Value { get; set; }
        }

        #endregion
        #region privatemethods

        /// <summary>
        /// Builds one RuleSimple from a pricing record: reference data from pricingRecordId, one
        /// RulesSimpleByFareComponent per fare component, and category entries from each
        /// mnrRulesInfoGrp.
        /// </summary>
        private RuleSimple GetRSCommon(XElement priceRec, string source)
        {
            var rs = new RuleSimple
            {
                Source = source,
                ReferenceNumber = priceRec.Element("pricingRecordId")?.Element("uniqueReference")?.Value,
                ReferenceType = priceRec.Element("pricingRecordId")?.Element("referenceType")?.Value
            };
            // The same component objects are passed into the category builders so that category
            // entries reference them and can be matched by number later.
            var fareComponents = GetRSComponents(priceRec);
            foreach (var fc in fareComponents)
            {
                // Creates an empty per-component container for each component;
                // GetRulesSimpleFromPNR fills their category lists afterwards.
                rs.RulesByFareComponent.Add(new RulesSimpleByFareComponent() { FareComponent = fc });
            }
            foreach (var ruleInfoGrp in priceRec.Descendants("mnrRulesInfoGrp"))
            {
                // The description info number picks the rule category handled by the switch below.
                var descriptionInfoNumber = ruleInfoGrp.Element("mnrCatInfo")?.Element("descriptionInfo").Element("number")?.Value;
                // A category number not found in DefaultDescriptions gets an empty default
                // description.
                string defaultDescription = DefaultDescriptions.ContainsKey(descriptionInfoNumber) ? DefaultDescriptions[descriptionInfoNumber] : string.Empty;
                // Only numbers 5, 6, 7, 31 and 33 are handled; groups with any other number are
                // read but add nothing to the rule.
                switch (descriptionInfoNumber)
                {
                    case "5":   //Adv Res Ticketing
                        var advResBasic = GetRSCategoryBasic<RuleSimpleCategoryBasic>(ruleInfoGrp, fareComponents, defaultDescription);
                        // A null result means the builder hit an exception, and the group is
                        // skipped instead of adding a partial entry.
                        if (advResBasic == null)
                            break;
                        // Basic categories 5, 6 and 7 also carry the group's dates; the extended
                        // categories read their dates inside GetRSCategoryExtended.
                        advResBasic.BasicDates = GetRSDates(ruleInfoGrp);
                        rs.AdvResTktCategory.Add(advResBasic);
                        break;
                    case "6":   //Min Stay
                        var minStayBasic = GetRSCategoryBasic<RuleSimpleCategoryBasic>(ruleInfoGrp, fareComponents, defaultDescription);
                        if (minStayBasic == null)
                            break;
                        minStayBasic.BasicDates = GetRSDates(ruleInfoGrp);
                        rs.MinStayCategory.Add(minStayBasic);
                        break;
                    case "7":   //Max Stay
                        var maxStayBasic = GetRSCategoryBasic<RuleSimpleCategoryBasic>(ruleInfoGrp, fareComponents, defaultDescription);
                        if (maxStayBasic == null)
                            break;
                        maxStayBasic.BasicDates = GetRSDates(ruleInfoGrp);
                        rs.MaxStayCategory.Add(maxStayBasic);
                        break;
                    case "31":  //Changes
                        // The final false makes GetRSCategoryExtended fill the reissue fields of
                        // each section.
                        var changesExtended = GetRSCategoryExtended(ruleInfoGrp, fareComponents, defaultDescription, false);
                        if (changesExtended == null)
                            break;
                        rs.ChangesCategory.Add(changesExtended);
                        break;
                    case "33":  //Refunds
                        // Passing true makes the same parser fill the refund fields instead of the
                        // reissue ones.
                        var refundsExtended = GetRSCategoryExtended(ruleInfoGrp, fareComponents, defaultDescription, true);
                        if (refundsExtended != null)
                            rs.RefundsCategory.Add(refundsExtended);
                        break;
                }
            }
            return rs;
        }

        /// <summary>
        /// Reads each direct fareComponentInfo child into a RuleSimpleComponent; if any exception
        /// is thrown while reading, the whole result is null rather than a partial list.
        /// </summary>
        private List<RuleSimpleComponent> GetRSComponents(XElement priceRec)
        {
            try
            {
                var result = new List<RuleSimpleComponent>();
                foreach (var fc in priceRec.Elements("fareComponentInfo"))
                {
                    var passengers = new List<string>();
                    // Despite the list's name, it collects segment references, mapped through
                    // SegReference when a mapping exists and kept raw otherwise.
                    foreach (var sr in fc.Descendants("segmentRefernce").Descendants("reference"))
                    {
                        var p = sr.Element("value")?.Value;
                        if (p != null)
                        {
                            var segRef = SegReference.ContainsKey(p) ? SegReference[p] : p;
                            passengers.Add(segRef);
                        }
                    }
                    // The reference details carry both the fare component number (type "FC") and
                    // the pricing unit type (type "PU"); the first match of each type is used.
                    var refDetails = fc.Descendants("fareComponentRef").Descendants("referenceDetails");
                    var fcNumber = refDetails.Where(rd => rd.Element("type").Value == "FC").FirstOrDefault()?.Element("value")?.Value;
                    // Missing origin or destination codes become "U/K" so an IATACode is always
                    // built.
                    var rsc = new RuleSimpleComponent()
                    {
                        FareComponentNumber = fcNumber,
                        FareBasis = fc.Element("fareQualifierDetails")?.Element("additionalFareDetails")?.Element("rateClass")?.Value,
                        PricingUnitType = refDetails.Where(rd => rd.Element("type").Value == "PU").FirstOrDefault()?.Element("value")?.Value,
                        StartPointIATA = new IATACode(fc.Element("originAndDestination")?.Element("origin")?.Value ?? "U/K"),
                        EndPointIATA = new IATACode(fc.Element("originAndDestination")?.Element("destination")?.Value ?? "U/K"),
                        OrigSegmentAssociation = new StarString(GDSCache.AssociationsAndCharacter, passengers)
                    };
                    result.Add(rsc);
                }
                return result;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Creates a category entry of type T, marks it DefaultAssumed when processIndicator is
        /// "ASS", and gathers the fare components and locations it applies to. Any exception gives
        /// null, which callers treat as "skip this group".
        /// </summary>
        private T GetRSCategoryBasic<T>(XElement rulesInfoGrp, List<RuleSimpleComponent> fareCompnents, string defaultDescription) where T : RuleSimpleCategoryBasic, new()
        {
            try
            {
                var rule = new T
                {
                    DefaultAssumed = rulesInfoGrp.Element("mnrCatInfo")?.Element("processIndicator")?.Value == "ASS",
                    DefaultDescription = defaultDescription
                };
                foreach (var fi in rulesInfoGrp.Descendants("mnrFCInfoGrp"))
                {
                    // Each referenced number is matched against the supplied components; numbers
                    // with no match are ignored, and a number referenced twice adds the component
                    // twice.
                    foreach (var rd in fi.Descendants("refInfo").Descendants("referenceDetails"))
                    {
                        var fcNum = rd.Element("value")?.Value;
                        var rfc = fareCompnents.Where(f => f.FareComponentNumber == fcNum).FirstOrDefault();
                        if (rfc != null)
                        {
                            rule.FareComponents.Add(rfc);
                        }
                    }
                    // Empty or missing location codes are skipped.
                    foreach (var li in fi.Descendants("locationInfo").Descendants("locationDescription"))
                    {
                        var locInfo = li.Element("code")?.Value;
                        if (!string.IsNullOrEmpty(locInfo))
                        {
                            rule.BasicLocations.Add(new IATACode(locInfo));
                        }
                    }
                }
                return rule;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Builds a changes or refunds entry: the basic part first, then status indicators, dates
        /// and amounts mapped onto the before-departure, no-show-first-flight, after-departure and
        /// no-show-subsequent-flights sections. doingRefund selects refund or reissue fields;
        /// revalidation fields are filled the same way either way.
        /// </summary>
        private RuleSimpleCategoryExtended GetRSCategoryExtended(XElement rulesInfoGroup, List<RuleSimpleComponent> fareComponents, string defaultDescription, bool doingRefund)
        {
            var rule = GetRSCategoryBasic<RuleSimpleCategoryExtended>(rulesInfoGroup, fareComponents, defaultDescription);
            // If the basic part failed, the extended parsing is not attempted.
            if (rule == null)
                return null;
            try
            {
                var freeFormatText = string.Empty;
                var freeFormatTextProvided = false;
                var ruleInfoRestriBlock = new List<MiniRuleRestrictionInfo>();
                // The first pass sorts indicators: some are dropped, FFT and GUA set flags, and
                // the rest are queued for the second pass below.
                foreach (var ri in rulesInfoGroup.Descendants("mnrRestriAppInfoGrp").Descendants("mnrRestriAppInfo").Descendants("statusInformation"))
                {
                    var ind = ri.Element("indicator")?.Value;
                    var act = ri.Element("action")?.Value;
                    switch (ind)
                    {
                        case "WAI":
                        case "BNW":
                        case "ADW":
                        case "ANW":
                            //Not Required and thus not carried into the object - Work Around Instructions
                            break;
                        case "FFT":
                            // Only an FFT action of "1" sets the free-text flag and the fixed
                            // message; other FFT actions are queued like ordinary indicators.
                            if (act == "1")
                            {
                                freeFormatTextProvided = true;
                                freeFormatText = "Check full fare rules for additional information";
                            }
                            else
                            {
                                ruleInfoRestriBlock.Add(new MiniRuleRestrictionInfo() { Indicator = ind, Description = MiniRulesDefaultDescriptions.ResourceManager.GetString(ind), ActionCode = act });
                            }
                            break;
                        case "GUA":
                            // The guarantee flag is true only for action "1".
                            rule.AmountGuaranteed = act == "1";
                            break;
                        default:
                            // Indicators without a matching resource entry get a null description.
                            ruleInfoRestriBlock.Add(new MiniRuleRestrictionInfo() { Indicator = ind, Description = MiniRulesDefaultDescriptions.ResourceManager.GetString(ind), ActionCode = act });
                            break;
                    }
                }
                // Dates and amounts are read once per group and shared by all sections, which pick
                // their entries by code.
                var dateInfoBlock = GetRSDates(rulesInfoGroup);
                var monetaryInfoBlock = new List<MiniRuleMonetaryInfo>();
                foreach (var mi in rulesInfoGroup.Descendants("mnrMonInfoGrp").Descendants("monetaryInfo").Descendants("monetaryDetails"))
                {
                    monetaryInfoBlock.Add(new MiniRuleMonetaryInfo()
                    {
                        Code = mi.Element("typeQualifier")?.Value,
                        Value = new Money() { AmountAsString = mi.Element("amount")?.Value, Currency = mi.Element("currency")?.Value }
                    });
                }
                // Runs after the first loop so every section sees the final free-text values,
                // wherever FFT appeared among the indicators. Indicators not listed below are
                // queued but set nothing, and a repeated indicator overwrites the earlier values.
                foreach (var restrictionInfo in ruleInfoRestriBlock)
                {
                    switch (restrictionInfo.Indicator)
                    {
                        case "BDA"://Before Departure Anytime
                            // The five codes map in order to minimum and maximum in filing
                            // currency, minimum and maximum in sale currency, and maximum per
                            // ticket.
                            var beforeDeparturePricing = GetRSPrice(monetaryInfoBlock, "BDF", "BDG", "BDM", "BDX", "BDT");
                            if (doingRefund)
                            {
                                rule.BeforeDeparture.RefundPricing = beforeDeparturePricing;
                                rule.BeforeDeparture.RefundAllowed = restrictionInfo.Allowed;
                                rule.BeforeDeparture.RefundActionCode = restrictionInfo.ActionCode;
                            }
                            else
                            {
                                rule.BeforeDeparture.ReissuePricing = beforeDeparturePricing;
                                rule.BeforeDeparture.ReissueAllowed = restrictionInfo.Allowed;
                                rule.BeforeDeparture.ReissueActionCode = restrictionInfo.ActionCode;
                            }
                            // Takes the first date with code "BDV", or null when none was
                            // returned.
                            rule.BeforeDeparture.ApplicableDate = dateInfoBlock.Where(di => di.Code == "BDV").FirstOrDefault();
                            rule.BeforeDeparture.FreeFormatText = freeFormatText;
                            rule.BeforeDeparture.FreeFormatTextProvided = freeFormatTextProvided;
                            break;
                        // Revalidation fills the same fields whether changes or refunds are being
                        // parsed, and shares the before-departure applicable date.
                        case "RVA"://Revalidation
                            rule.BeforeDeparture.RevalidationPricing = GetRSPrice(monetaryInfoBlock, "BDH", "BDL", "BDI", "BDU", "BDC");
                            rule.BeforeDeparture.RevalidationApplicable = restrictionInfo.Allowed;
                            rule.BeforeDeparture.RevalidationActionCode = restrictionInfo.ActionCode;
                            rule.BeforeDeparture.ApplicableDate = dateInfoBlock.Where(di => di.Code == "BDV").FirstOrDefault();
                            rule.BeforeDeparture.FreeFormatText = freeFormatText;
                            rule.BeforeDeparture.FreeFormatTextProvided = freeFormatTextProvided;
                            break;
                        // Same pattern as before-departure, with the "BN" codes and the "BNV"
                        // date.
                        case "BNA"://No Show
                            var noShowFirstFlightPricing = GetRSPrice(monetaryInfoBlock, "BNF", "BNG", "BNM", "BNX", "BNT");
                            if (doingRefund)
                            {
                                rule.NoShowFirstFlight.RefundPricing = noShowFirstFlightPricing;
                                rule.NoShowFirstFlight.RefundAllowed = restrictionInfo.Allowed;
                                rule.NoShowFirstFlight.RefundActionCode = restrictionInfo.ActionCode;
                            }
                            else
                            {
                                rule.NoShowFirstFlight.ReissuePricing = noShowFirstFlightPricing;
                                rule.NoShowFirstFlight.ReissueAllowed = restrictionInfo.Allowed;
                                rule.NoShowFirstFlight.ReissueActionCode = restrictionInfo.ActionCode;
                            }
                            rule.NoShowFirstFlight.ApplicableDate = dateInfoBlock.Where(di => di.Code == "BNV").FirstOrDefault();
                            rule.NoShowFirstFlight.FreeFormatText = freeFormatText;
                            rule.NoShowFirstFlight.FreeFormatTextProvided = freeFormatTextProvided;
                            break;
                        case "BNR"://Revalidation
                            rule.NoShowFirstFlight.RevalidationPricing = GetRSPrice(monetaryInfoBlock, "BNH", "BNL", "BNI", "BNU", "BNC");
                            rule.NoShowFirstFlight.RevalidationApplicable = restrictionInfo.Allowed;
                            rule.NoShowFirstFlight.RevalidationActionCode = restrictionInfo.ActionCode;
                            rule.NoShowFirstFlight.ApplicableDate = dateInfoBlock.Where(di => di.Code == "BNV").FirstOrDefault();
                            rule.NoShowFirstFlight.FreeFormatText = freeFormatText;
                            rule.NoShowFirstFlight.FreeFormatTextProvided = freeFormatTextProvided;
                            break;
                        // Same pattern again for after departure, using "AD" codes and the "ADV"
                        // date.
                        case "ADA"://After Departure Anytime
                            var afterDeparturePricing = GetRSPrice(monetaryInfoBlock, "ADF", "ADG", "ADM", "ADX", "ADT");
                            if (doingRefund)
                            {
                                rule.AfterDeparture.RefundPricing = afterDeparturePricing;
                                rule.AfterDeparture.RefundAllowed = restrictionInfo.Allowed;
                                rule.AfterDeparture.RefundActionCode = restrictionInfo.ActionCode;
                            }
                            else
                            {
                                rule.AfterDeparture.ReissuePricing = afterDeparturePricing;
                                rule.AfterDeparture.ReissueAllowed = restrictionInfo.Allowed;
                                rule.AfterDeparture.ReissueActionCode = restrictionInfo.ActionCode;
                            }
                            rule.AfterDeparture.ApplicableDate = dateInfoBlock.Where(di => di.Code == "ADV").FirstOrDefault();
                            rule.AfterDeparture.FreeFormatText = freeFormatText;
                            rule.AfterDeparture.FreeFormatTextProvided = freeFormatTextProvided;
                            break;
                        case "ADR"://Revalidation
                            rule.AfterDeparture.RevalidationPricing = GetRSPrice(monetaryInfoBlock, "ADH", "ADL", "ADI", "ADU", "ADC");
                            rule.AfterDeparture.RevalidationApplicable = restrictionInfo.Allowed;
                            rule.AfterDeparture.RevalidationActionCode = restrictionInfo.ActionCode;
                            rule.AfterDeparture.ApplicableDate = dateInfoBlock.Where(di => di.Code == "ADV").FirstOrDefault();
                            rule.AfterDeparture.FreeFormatText = freeFormatText;
                            rule.AfterDeparture.FreeFormatTextProvided = freeFormatTextProvided;
                            break;
                        // Same pattern for no-show on subsequent flights, using "AN" codes and the
                        // "ANV" date.
                        case "ANA"://No Show Subsequent Flights
                            var noShowSubsequentFlightsPricing = GetRSPrice(monetaryInfoBlock, "ANF", "ANG", "ANM", "ANX", "ANT");
                            if (doingRefund)
                            {
                                rule.NoShowSubsequentFlights.RefundPricing = noShowSubsequentFlightsPricing;
                                rule.NoShowSubsequentFlights.RefundAllowed = restrictionInfo.Allowed;
                                rule.NoShowSubsequentFlights.RefundActionCode = restrictionInfo.ActionCode;
                            }
                            else
                            {
                                rule.NoShowSubsequentFlights.ReissuePricing = noShowSubsequentFlightsPricing;
                                rule.NoShowSubsequentFlights.ReissueAllowed = restrictionInfo.Allowed;
                                rule.NoShowSubsequentFlights.ReissueActionCode = restrictionInfo.ActionCode;
                            }
                            rule.NoShowSubsequentFlights.ApplicableDate = dateInfoBlock.Where(di => di.Code == "ANV").FirstOrDefault();
                            rule.NoShowSubsequentFlights.FreeFormatText = freeFormatText;
                            rule.NoShowSubsequentFlights.FreeFormatTextProvided = freeFormatTextProvided;
                            break;
                        case "ANR"://Revalidation
                            rule.NoShowSubsequentFlights.RevalidationPricing = GetRSPrice(monetaryInfoBlock, "ANH", "ANL", "ANI", "ANU", "ANC");
                            rule.NoShowSubsequentFlights.RevalidationApplicable = restrictionInfo.Allowed;
                            rule.NoShowSubsequentFlights.RevalidationActionCode = restrictionInfo.ActionCode;
                            rule.NoShowSubsequentFlights.ApplicableDate = dateInfoBlock.Where(di => di.Code == "ANV").FirstOrDefault();
                            rule.NoShowSubsequentFlights.FreeFormatText = freeFormatText;
                            rule.NoShowSubsequentFlights.FreeFormatTextProvided = freeFormatTextProvided;
                            break;
                    }
                }
            }
            catch (Exception)
            {
                // Any exception discards the whole entry, so the caller adds nothing for this
                // group.
                rule = null;
            }
            return rule;
        }

        /// <summary>
        /// Reads every dateAndTimeDetails element of the group into a RuleSimpleDate, using the
        /// qualifier as the code and as the resource key for its description.
        /// </summary>
        private List<RuleSimpleDate> GetRSDates(XElement rulesInfoGrp)
        {
            var dateRuleInfos = new List<RuleSimpleDate>();
            foreach (var rd in rulesInfoGrp.Descendants("mnrDateInfoGrp").Descendants("dateInfo").Descendants("dateAndTimeDetails"))
            {
                var code = rd.Element("qualifier")?.Value;
                dateRuleInfos.Add(new RuleSimpleDate()
                {
                    Code = code,
                    Description = MiniRulesDefaultDescriptions.ResourceManager.GetString(code),
                    DateTimeInfo = DateTimeConverter.ConvertHostFormat(rd.Element("date")?.Value, rd.Element("time")?.Value ?? "0000", false, false)
                });
            }
            return dateRuleInfos;
        }

        /// <summary>
        /// Builds a price from the monetary details by code: each field takes the first entry whose
        /// code matches, and is null when no entry has that code.
        /// </summary>
        private RuleSimplePrice GetRSPrice(List<MiniRuleMonetaryInfo> moneyInfo, string minFC, string maxFC, string minSC, string maxSC, string maxTKT)
        {
            return new RuleSimplePrice()
            {
                PenaltyMinFilingCurrency = moneyInfo.Where(mi => mi.Code == minFC).FirstOrDefault()?.Value,
                PenaltyMaxFilingCurrency = moneyInfo.Where(mi => mi.Code == maxFC).FirstOrDefault()?.Value,
                PenaltyMinSaleCurrency = moneyInfo.Where(mi => mi.Code == minSC).FirstOrDefault()?.Value,
                PenaltyMaxSaleCurrency = moneyInfo.Where(mi => mi.Code == maxSC).FirstOrDefault()?.Value,
                PenaltyMaxTicket = moneyInfo.Where(mi => mi.Code == maxTKT).FirstOrDefault()?.Value
            };
        }

        #endregion
        #region privatevariables

        /// <summary>
        /// Backing field for Passengers; null means not yet loaded.
        /// </summary>
        private List<Passenger> _passengers;
        /// <summary>
        /// Backing field for TktNumbers, loaded on first read.
        /// </summary>
        private List<TicketNumber> _tktNumbers;

        /// <summary>
        /// Default descriptions keyed by rule category number, matching the numbers handled in
        /// GetRSCommon's switch.
        /// </summary>
        private Dictionary<string, string> DefaultDescriptions = new Dictionary<string, string>
        {
            { "5", "No Restrictions" },
            { "6", "No Minimum Stay Requirement" },
            { "7", "No Maximum Stay Requirement" },
            { "31", "Not Allowed" },
            { "33", "Refundable Without Penalties" }
        };

        #endregion privatevariables
    }
}
