namespace Pelvirio.ApplicationFramework.Models.GDS.BookingFile.Rules
{
    using Pelvirio.ApplicationFramework.Models.GDS.BookingFile.Tickets;
    using Pelvirio.ApplicationFramework.Models.General;
    using Pelvirio.ApplicationFramework.Shared.Templating;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    public class RuleSimple : BaseModel
    {
        public RuleSimple()
        {

        }

        #region Base fields

        public string Source { get; set; }
        public string ReferenceNumber { get; set; }
        public string ReferenceType { get; set; }

        /// <summary>
        /// *1H*LE - Passenger Name Number current cursor position.
        /// </summary>
        public StarString CurrentPassengerAssociation { get; set; }

        /// <summary>
        /// DisRepricingOption
        /// *LE* - the ticket number of the rules being displayed.
        /// </summary>
        public TicketNumber TicketNumber { get; set; }

        #endregion

        #region Lists

        /// <summary>
        /// Names of the people with the same ticket number.
        /// </summary>
        public List<Passenger> Passengers { get; set; } = new List<Passenger>();

        /// <summary>
        /// The first Change Category used by both the GDS and customer service.
        /// The GDS will default to Authorised.  If You =Yes here than fees are waved and you can use this!
        /// </summary>
        public List<RuleSimpleCategoryExtended> ChangesCategory { get; set; } = new List<RuleSimpleCategoryExtended>();

        /// <summary>
        /// The GDS will default to Authorised
        /// If You =Yes here than return any unused ticket.
        /// </summary>
        public List<RuleSimpleCategoryExtended> RefundsCategory { get; set; } = new List<RuleSimpleCategoryExtended>();

        /// <summary>
        /// The date flights need to have been booked before. (e.g. C1)
        /// </summary>
        public List<RuleSimpleCategoryBasic> AdvResTktCategory { get; set; } = new List<RuleSimpleCategoryBasic>();

        /// <summary>
        /// days been returned before. (e.g. C4)
        /// </summary>
        public List<RuleSimpleCategoryBasic> MinStayCategory { get; set; } = new List<RuleSimpleCategoryBasic>();

        /// <summary>
        /// days been returned after. (e.g. C5)
        /// </summary>
        public List<RuleSimpleCategoryBasic> MaxStayCategory { get; set; } = new List<RuleSimpleCategoryBasic>();

        /// <summary>
        /// The list of fare components to write out.
        /// </summary>
        public List<RulesSimpleByFareComponent> RulesByFareComponent { get; set; } = new List<RulesSimpleByFareComponent>();

        #endregion
    }

    #region Categories

    /// <summary>
    /// A collection of Basic information, including:
    /// Numerous fare breakdowns.
    /// Dates.
    /// Locations.
    /// </summary>
    public class RuleSimpleCategoryBasic
    {
        public List<RuleSimpleComponent> FareComponents { get; set; } = new List<RuleSimpleComponent>();

        public bool DefaultAssumed { get; set; }
        public string DefaultDescription { get; set; }
        public List<RuleSimpleDate> BasicDates { get; set; } = new List<RuleSimpleDate>();
        public List<IATACode> BasicLocations { get; set; } = new List<IATACode>();

        /// <summary>
        /// Returns a shallow copy of this object.
        /// https://msdn.microsoft.com/en-us/library/system.object.memberwiseclone%28v=vs.110%29.aspx?f=255&MSPPError=-2147217396
        /// </summary>
        /// <returns>This object, copied.</returns>
        public virtual RuleSimpleCategoryBasic ShallowCopyBasic()
        {
            // Lists are shared with the copy, so adding to FareComponents, BasicDates or
            // BasicLocations on either object affects both.
            return (RuleSimpleCategoryBasic)this.MemberwiseClone();
        }

        public string TemplateDefault_FareComponentTravelForText(string separatorString)
        {
            string[] list = this.FareComponents.Select(fc => fc.TravelForText).ToArray();

            return string.Join(separatorString, list);
        }

        /// <summary>
        /// Returns the legacy string version of 'Category C' information.
        /// </summary>
        /// <returns></returns>
        public string TemplateDefault_CategoryBasicText(string gds, string timeFormat, string dateSeparator, string locationOverride, string locationSeparator)
        {
            // Currently there is no need to template an entire category another way than how Amadeus works

            if (!string.IsNullOrEmpty(gds) && gds.ToUpper() == "AMADEUS")
            {
                // Only the gds value "AMADEUS", in any case, produces text. Any other value gives
                // an empty string. When the default is assumed, its description replaces all
                // dates.
                if (this.DefaultAssumed)
                {
                    return this.DefaultDescription;
                }
                else
                {
                    #region Defaults

                    if (string.IsNullOrEmpty(timeFormat))
                    {
                        timeFormat = "HH:mm";
                    }

                    if (string.IsNullOrEmpty(dateSeparator))
                    {
                        dateSeparator = "<br/>";
                    }

                    if (string.IsNullOrEmpty(locationSeparator))
                    {
                        locationSeparator = ",";
                    }

                    #endregion

                    var locationsParsed = new List<string>();

                    // Parse any applicable locations.

                    foreach (var location in this.BasicLocations)
                    {
                        if (string.IsNullOrEmpty(locationOverride))
                        {
                            locationsParsed.Add(location.Code);
                        }
                        else
                        {
                            var locationsParams = new Dictionary<string, object>
                            {
                                { "IATACode", location }
                            };

                            // Each location is rendered through the override template with the
                            // code object passed under "IATACode".
                            var locationParsedResult = TemplateGenerator.Generate(locationsParams,locationOverride);

                            locationsParsed.Add(locationParsedResult);
                        }
                    }

                    var dateArray = new List<string>();

                    foreach (var date in this.BasicDates)
                    {
                        // The time is added only when it is not midnight, so a date whose real
                        // time is 00:00 shows without it. Every date line repeats the same
                        // location list.
                        var dateResult = date.Description + ": " + date.DateTimeInfo.ToString("ddMMMyy");

                        if (date.DateTimeInfo.TimeOfDay != TimeSpan.Zero)
                        {
                            dateResult = dateResult + " " + date.DateTimeInfo.ToString(timeFormat);
                        }

                        if (locationsParsed.Any())
                        {
                            dateResult = dateResult + " From " + string.Join(locationSeparator, locationsParsed.ToArray());
                        }

                        dateArray.Add(dateResult);
                    }

                    return string.Join(dateSeparator, dateArray.ToArray());
                }
            }
            else
            {
                return string.Empty;
            }
        }

    }

    /// <summary>
    /// A collection of category objects in an easy to handle object, including:
    /// A category 'B' style refund/exchange category.
    /// Numerous fare breakdowns.
    /// Dates.
    /// Locations.
    /// </summary>
    public class RuleSimpleCategoryExtended : RuleSimpleCategoryBasic
    {
        public bool AmountGuaranteed { get; set; }

        public RuleSimpleData BeforeDeparture { get; set; } = new RuleSimpleData();
        public RuleSimpleData NoShowFirstFlight { get; set; } = new RuleSimpleData();
        public RuleSimpleData AfterDeparture { get; set; } = new RuleSimpleData();
        public RuleSimpleData NoShowSubsequentFlights { get; set; } = new RuleSimpleData();

        /// <summary>
        /// Returns a shallow copy of this object.
        /// https://msdn.microsoft.com/en-us/library/system.object.memberwiseclone%28v=vs.110%29.aspx?f=255&MSPPError=-2147217396
        /// </summary>
        /// <returns>This object, copied.</returns>
        public virtual RuleSimpleCategoryExtended ShallowCopyExtended()
        {
            // As with the basic copy, the four RuleSimpleData members and the lists stay shared
            // with the original.
            return (RuleSimpleCategoryExtended)this.MemberwiseClone();
        }

        /// <summary>
        /// Returns the legacy string version of 'Category B' information.
        /// As we only provide string versions of the revalidation, reissue and refund fields - we'll need to provide them directly in the view.
        /// eg: RulesSimple.Rules.RefundsCategory[0].BeforeDeparture.RevalidationFees which (in the end) maps to the drilled down version of
        /// RulesSimple.RulesByFareComponent.TemplateDefault_CategoryText("revalidation");
        /// which in the end goes to the lowest level string composite function.
        /// Otherwise the GDS would not be able to find a method of templating these values...
        /// </summary>
        /// <returns></returns>
        public string TemplateDefault_CategoryExtendedText(string gds, string categoryName, string categoryMode, string tktFeeSeparator)
        {
            // Currently there is no need to template an entire category another way than how Amadeus works

            if (!string.IsNullOrEmpty(gds) && gds.ToUpper() == "AMADEUS")
            {
                if (this.DefaultAssumed)
                {
                    return this.DefaultDescription;
                }
                else
                {
                    if (!string.IsNullOrEmpty(categoryName) && !string.IsNullOrEmpty(categoryMode))
                    {
                        // We have some parameters so try template with them

                        var templateObject = (RuleSimpleData)this.GetType().GetProperty(categoryName).GetValue(this, null);

                        if (templateObject != null)
                        {
                            #region Defaults

                            if (string.IsNullOrEmpty(tktFeeSeparator))
                            {
                                tktFeeSeparator = "<br/>";
                            }

                            #endregion

                            // Return legacy string forms

                            switch (categoryMode.ToUpper())
                            {
                                case "REVALIDATION":
                                    return templateObject.TemplateDefault_RevalidationText(gds, tktFeeSeparator);
                                case "REISSUE":
                                    return templateObject.TemplateDefault_ReissueText(gds, tktFeeSeparator);
                                case "REFUND":
                                    // A mode other than these three falls through to the error
                                    // text below. Case is ignored.
                                    return templateObject.TemplateDefault_RefundText(gds, tktFeeSeparator);
                            }
                        }
                    }

                    // Something went wrong as we got to here

                    return "Invalid Template Category Name or Mode";
                }
            }
            else
            {
                return string.Empty;
            }
        }
    }
    #endregion

    #region Components

    /// <summary>
    /// Fare components are two way journeys that all the ticket data listed applies to. Probably will appear as an Airport - Airport combination.
    /// </summary>
    public class RuleSimpleComponent
    {
        /// <summary>
        /// e.g. 1/3
        /// </summary>
        public string FareComponentNumber { get; set; }

        /// <summary>
        /// e.g. BKDPU
        /// </summary>
        public string FareBasis { get; set; }

        /// <summary>
        /// e.g. *1A7.2A9.3A*I
        /// </summary>
        public StarString OrigSegmentAssociation { get; set; }

        /// <summary>
        /// Unit Type.
        /// Legend parameter values: Specifies the type of pricing unit/subunit: Q - Quarter, H- Half, P - Part.
        /// </summary>
        public string PricingUnitType { get; set; }

        public IATACode StartPointIATA { get; set; }
        public IATACode EndPointIATA { get; set; }

        /// <summary>
        /// Derived e.g. SDF-MPB
        /// </summary>
        public string TravelForText
        {
            get
            {
                // Both IATA codes must be set or this throws. For example, start SDF and end MPB
                // give "SDF-MPB".
                return this.StartPointIATA.Code + "-" + this.EndPointIATA.Code;
            }
        }
    }
    #endregion
}
