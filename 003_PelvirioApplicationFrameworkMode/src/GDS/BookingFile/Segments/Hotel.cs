namespace Pelvirio.ApplicationFramework.Models.GDS.BookingFile.Segments
{
    using Pelvirio.ApplicationFramework.Models.GDS.BookingFile.ContactData;
    using Pelvirio.ApplicationFramework.Models.General;
    using Pelvirio.ApplicationFramework.Shared.WebApiServices;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    public class Hotel : HotelBasic
    {
        private Address _address;
        private Money _approximateTotal;
        private string _customerName;
        private Money _totalFees;
        private string _longName;
        private Money _rateQuoted;
        private string _roomBedTypeDecoded;
        private string _roomRateCodeDecoded;
        private Money _totalSurcharges;
        private Money _totalTaxes;
        private string _ota_MealPlanDecoded = string.Empty;
        private string _ota_RoomViewTypeDecoded = string.Empty;

        public Hotel()
        {
            this.AdditionalInfo = new List<AdditionalInfo>();
            this.Address = new Address();
            this.Fees = new List<Fee>();
            this.RoomDescription = new List<string>();

            // Rate Breakdown
            this.RateBreakdown = new List<HotelRateBreakdown>();
            this.RateNotes = new List<string>();
            this.RateInclusions = new List<string>();
            this.RateMealPlans = new List<string>();

            //Misc
            this.ServiceCancellationInformation = new List<string>();

            //Taxes & Surcharges
            this.Taxes = new List<Tax>();
            this.Surcharges = new List<Money>();
        }

        /// <summary>
        /// Key used to match carbon emission data to this hotel segment
        /// </summary>
        public override string ThrustCarbonMatchKey
        {
            get
            {
                // Only the start date is upper-cased, so a key reads like "HTL:XX1234 05MAR-07Mar
                // LON 1". Matching against emission data depends on this exact format, spacing and
                // casing, so any change breaks lookups for keys built the old way.
                return string.Format("HTL:{0}{1} {2}-{3} {4} {5}", this.Vendor.Code, this.PropertyNumber, this.StartDateTime.ToString("ddMMM").ToUpper(), this.EndDateTime.ToString("ddMMM"), this.StartPointIATA.Code, this.NumberOfRooms);
            }
        }

        /// <summary>
        /// AccountingInformation
        /// </summary>
        public string AccountingInformation { get; set; }

        /// <summary>
        /// Holds the address of the hotel
        /// </summary>
        /// <value>The address.</value>
        public Address Address
        {
            get
            {
                // If the Hotel Address is blank, use the Written Confirmation, converted to a Address object
                if (this._address.NumberOfLines == 0 && !string.IsNullOrEmpty(this.WrittenConfirmation))
                {
                    this._address.AddressData = this.WrittenConfirmation.Split('*').ToList();
                }

                return this._address;
            }
            set { this._address = value; }
        }

        /// <summary>
        /// This value is populated in the following order of preference
        /// 1) The value that was set
        /// 2) Sum of Rate Break down
        /// 3) RateQuoted * NumberOfNights + TotalFees + TotalSurcharges + TotalTaxes
        /// Note - There could be instances when neither of the above values is available
        /// </summary>
        public Money ApproximateTotal
        {
            get
            {
                // The computed total is never stored in _approximateTotal, so every read
                // recalculates it and sets ApproximateTotalProvidedByGDS to false. A value set
                // from outside is returned as is, and the flag is left at whatever was last
                // assigned.
                if (this._approximateTotal == null)
                {
                    // Clear the ApproximateTotalProvidedByGDS value to false to indicate that we're using our own calculation

                    this.ApproximateTotalProvidedByGDS = false;

                    // Each breakdown line counts its rate, surcharge and tax once per night. For
                    // example, 2 nights at 100 with a surcharge of 5 and a tax of 10 gives 230.
                    // TotalFees is not added on this path.
                    if (this.RateBreakdown.Any())
                    {
                        // Accumulate the rate, surcharge and tax breakdown amounts

                        decimal amountRateBreakdown;

                        amountRateBreakdown = 0;

                        decimal amountTotalSurcharges;

                        amountTotalSurcharges = 0;

                        decimal amountTotalTaxes;

                        amountTotalTaxes = 0;

                        // Accumulate the rate, surcharge and taxes

                        foreach (HotelRateBreakdown hotelRate in this.RateBreakdown)
                        {
                            amountRateBreakdown += (hotelRate.RateAmount.Amount * hotelRate.NumberOfNights);

                            if (hotelRate.Surcharge != null)
                            {
                                amountTotalSurcharges += (hotelRate.Surcharge.Amount * hotelRate.NumberOfNights);
                            }

                            if (hotelRate.Tax != null)
                            {
                                amountTotalTaxes += (hotelRate.Tax.Value.Amount * hotelRate.NumberOfNights);
                            }
                        }

                        // Create a Money object and store the total

                        return new Money { Amount = amountRateBreakdown + amountTotalSurcharges + amountTotalTaxes, Currency = this.RateQuoted != null ? this.RateQuoted.Currency : this.RateBreakdown.First().RateAmount.Currency };
                    }
                    else if (this.RateQuoted != null)
                    {
                        decimal approximateTotal;

                        // Only the nightly rate is multiplied by the number of nights. Surcharges,
                        // fees and taxes are treated as stay totals and added once. For example,
                        // 100 x 3 nights + 20 fees + 30 taxes = 350.
                        approximateTotal = this.RateQuoted.Amount * this.NumberOfNights;

                        if (this.TotalSurcharges != null)
                        {
                            approximateTotal = approximateTotal + this.TotalSurcharges.Amount;
                        }

                        if (this.TotalFees != null)
                        {
                            approximateTotal = approximateTotal + this.TotalFees.Amount;
                        }

                        if (this.TotalTaxes != null)
                        {
                            approximateTotal = approximateTotal + this.TotalTaxes.Amount;
                        }

                        return new Money { Amount = approximateTotal, Currency = this.RateQuoted.Currency };
                    }
                    else
                    {
                        // When neither a breakdown nor a rate is available, an empty Money is
                        // returned rather than null, so callers cannot tell this apart by a null
                        // check.
                        return new Money();
                    }
                }
                return this._approximateTotal;
            }
            set { this._approximateTotal = value; }
        }

        /// <summary>
        /// If this Boolean is false it means that we are calculating the Approximate Total either from the
        /// Total Surcharges + Total Fees + Total Taxes + (the NumberOfNights * RateQuoted)
        /// or from the Sum of all the Hotel Rate Breakdown elements
        /// </summary>
        public bool ApproximateTotalProvidedByGDS { get; set; }

        /// <summary>
        /// AgentOverride
        /// </summary>
        public string AgentOverride { get; set; }

        /// <summary>
        /// Booked Via
        /// </summary>
        public string BookedVia { get; set; }

        /// <summary>
        /// Booking Code
        /// </summary>
        public string BookingCode { get; set; }

        /// <summary>
        /// Booking Reason Code
        /// </summary>
        public string BookingReasonCode { get; set; }

        /// <summary>
        /// BookingSource
        /// </summary>
        public string BookingSource { get; set; }

        /// <summary>
        /// Associated Flight Arrival Point
        /// </summary>
        public string CheckInAssocFlightArrivePoint { get; set; }

        /// <summary>
        /// Associated Flight Arrival Terminal
        /// </summary>
        public string CheckInAssocFlightArriveTerminal { get; set; }

        /// <summary>
        /// Associated Flight Departure Point
        /// </summary>
        public string CheckInAssocFlightDepartPoint { get; set; }

        /// <summary>
        /// Associated Flight Number
        /// </summary>
        public string CheckInAssocFlightNumber { get; set; }

        /// <summary>
        /// Associated Flight Vendor
        /// </summary>
        public string CheckInAssocFlightVendor { get; set; }

        /// <summary>
        /// Commission Information.
        /// </summary>
        public string CommissionInformation { get; set; }

        /// <summary>
        /// Commission amount
        /// </summary>
        public Money CommissionAmount { get; set; }

        /// <summary>
        /// Commission Percentage
        /// </summary>
        public decimal CommissionPercentage { get; set; }

        /// <summary>
        /// CorporateID
        /// </summary>
        public string CorporateID { get; set; }

        /// <summary>
        /// CRIB or COT requested
        /// </summary>
        public string CribOrCotRequested { get; set; }

        /// <summary>
        /// CRIB or COT charge amount
        /// </summary>
        public Money CribOrCotCharge { get; set; }

        /// <summary>
        /// CustomerID
        /// </summary>
        public string CustomerID { get; set; }

        /// <summary>
        /// CustomerName
        /// </summary>
        public string CustomerName
        {
            // Sometimes GDS just gives you a FirstName, and it needs to be combined with the LastName to form the full CustomerName

            get
            {
                // A full name is built only when a last name exists. A missing first name gives a
                // leading space. The built value is stored, so later changes to the name parts are
                // not reflected.
                if (string.IsNullOrEmpty(this._customerName) && !string.IsNullOrEmpty(this.CustomerLastName))
                {
                    this._customerName = this.CustomerFirstName + " " + this.CustomerLastName;
                }
                return this._customerName;
            }
            set { this._customerName = value; }
        }

        public string CustomerFirstName { get; set; }
        public string CustomerLastName { get; set; }

        /// <summary>
        /// DepositDetails
        /// </summary>
        public string DepositDetails { get; set; }

        /// <summary>
        /// Extra Adults Existing Bedding
        /// </summary>
        public int ExtraAdultsExistingBedding { get; set; }

        /// <summary>
        /// ExtraAdultExistingBeddingCharge
        /// </summary>
        public Money ExtraAdultExistingBeddingCharge { get; set; }

        /// <summary>
        /// Extra Children Existing Bedding
        /// </summary>
        public int ExtraChildrenExistingBedding { get; set; }

        /// <summary>
        /// FaxNumber
        /// </summary>
        public string FaxNumber { get; set; }

        /// <summary>
        /// holds the feeinformation
        /// </summary>
        public List<Fee> Fees { get; set; }

        /// <summary>
        /// Returns the sum off all the fees.
        /// </summary>
        public Money TotalFees
        {
            get
            {
                // The sum is cached on first read, so fees added afterwards are ignored until
                // TotalFees is set back to null. Every fee is assumed to share the first fee's
                // currency. With no fees this returns null.
                if (this._totalFees == null && this.Fees.Any())
                {
                    decimal feeTotal;
                    feeTotal = 0;

                    this.Fees.ForEach(fee => feeTotal += fee.Value.Amount);

                    this._totalFees = new Money { Amount = feeTotal, Currency = this.Fees.First().Value.Currency };
                }

                return _totalFees;
            }
            set { this._totalFees = value; }
        }

        /// <summary>
        /// Frequent Guest Number
        /// </summary>
        public string FrequentGuestNumber { get; set; }

        /// <summary>
        /// Frequent Traveller
        /// </summary>
        public string FrequentTraveller { get; set; }

        /// <summary>
        /// Guarantee
        /// </summary>
        public string Guarantee { get; set; }

        /// <summary>
        /// Inclusive Tour
        /// </summary>
        public string InclusiveTour { get; set; }

        /// <summary>
        /// LongName
        /// </summary>
        public string LongName
        {
            get
            {
                // Falls back to Name on each read while no long name is stored. Once assigned, the
                // value sticks even if Name later changes.
                if (string.IsNullOrEmpty(this._longName))
                {
                    this._longName = this.Name;
                }
                return this._longName;
            }
            set { this._longName = value; }
        }

        /// <summary>
        /// Multi Level Rate Code
        /// </summary>
        public string MultiLevelRateCode { get; set; }

        /// <summary>
        /// OTA Meal Plan Code
        /// </summary>
        public string OTA_MealPlanCode { get; set; }

        /// <summary>
        /// If you don't pass a value in manually, we will decode the stored OTA_MealPlanCode value.
        /// The decoded version MUST BE PRESENT, as we add the decoded value to the RateMealPlans property in the getter below.
        /// </summary>
        /// <value>The decode meal plan code.</value>
        public string OTA_MealPlanDecoded
        {
            get
            {
                // Leading zeros are trimmed before lookup under the "MPT" table. The decoded text
                // is also appended to RateMealPlans, but only the first time it is decoded,
                // because the stored value then stops this branch. Setting the value directly
                // skips that append, and so does a decode that yields an empty description, which
                // is then retried on each read.
                if (!string.IsNullOrEmpty(this.OTA_MealPlanCode) && string.IsNullOrEmpty(this._ota_MealPlanDecoded))
                {
                    this._ota_MealPlanDecoded = Decoders.GetOTACodeDecode(this.OTA_MealPlanCode.TrimStart(new char[] { '0' }), "MPT").Description;

                    // Add the RateMealPlan to the list, as our Mappers don't know about what's been set in the getter here.

                    if (!string.IsNullOrEmpty(this._ota_MealPlanDecoded))
                    {
                        this.RateMealPlans.Add(this._ota_MealPlanDecoded);
                    }
                }

                return this._ota_MealPlanDecoded;
            }
            set { this._ota_MealPlanDecoded = value; }
        }

        /// <summary>
        /// OTA RoomView Type Code
        /// </summary>
        public string OTA_RoomViewTypeCode { get; set; }

        /// <summary>
        /// If you don't pass a value in manually, we will decode the stored OTA_RoomViewTypeCode value.
        /// </summary>
        public string OTA_RoomViewTypeDecoded
        {
            get
            {
                // Decode the RoomViewTypeCode if we can, and it's not already provided

                if (!string.IsNullOrEmpty(this.OTA_RoomViewTypeCode) && string.IsNullOrEmpty(this._ota_RoomViewTypeDecoded))
                {
                    // Uses the same leading-zero trim as the meal plan, against the "RVT" table.
                    // Nothing else is changed by this decode.
                    this._ota_RoomViewTypeDecoded = Decoders.GetOTACodeDecode(this.OTA_RoomViewTypeCode.TrimStart(new char[] { '0' }), "RVT").Description;
                }

                return this._ota_RoomViewTypeDecoded;
            }
            set { this._ota_RoomViewTypeDecoded = value; }
        }

        public string PhoneNumber { get; set; }
        public string PropertyDescription { get; set; }
        public string PropertyPolicies { get; set; }
        public Money Rate { get; set; }
        public string Rate_ClientIdentificationCode { get; set; }
        public string Rate_RateAccessCode { get; set; }

        /// <summary>
        /// Rate Notes.
        /// </summary>
        public List<string> RateNotes { get; set; }

        public bool RateBreakdownProvidedByGDS { get; set; }

        /// <summary>
        /// RateBreakdown
        /// </summary>
        public List<HotelRateBreakdown> RateBreakdown { get; set; }

        public Money RateQuoted
        {
            get
            {
                // If we not provided with a RateQuoted value, or it comes through as a Money object containing 0.00 - then use the Rate

                if (this._rateQuoted == null || this._rateQuoted.Amount == 0)
                {
                    return this.Rate;
                }
                else
                {
                    return this._rateQuoted;
                }
            }
            set { this._rateQuoted = value; }
        }

        /// <summary>
        /// A string to describe how long the prices is available. e.g. DLY (DaiLY), WKL, EXTENDED etc... (free text)
        /// </summary>
        public string RateDuration { get; set; }

        public bool RateChangesDuringStay { get; set; }
        public string RateGuaranteeCode { get; set; }

        /// <summary>
        /// Rate Inclusions
        /// </summary>
        public List<string> RateInclusions { get; set; }

        /// <summary>
        /// Rates Meal Plans
        /// </summary>
        public List<string> RateMealPlans { get; set; }        

        public bool RateMealIncludedBreakfast { get; set; }
        public bool RateMealIncludedLunch { get; set; }
        public bool RateMealIncludedDinner { get; set; }

        public bool ReturnLongVendorName { get; set; }

        /// <summary>
        /// RatingText
        /// </summary>
        public string RatingText { get; set; }

        /// <summary>
        /// Roll Away Bed Adult
        /// </summary>
        public int RollAwayBedAdult { get; set; }

        /// <summary>
        /// RollAwayBedAdultCharge
        /// </summary>
        public Money RollAwayBedAdultCharge { get; set; }

        /// <summary>
        /// Roll Away Bed Child
        /// </summary>
        public int RollAwayBedChild { get; set; }

        /// <summary>
        /// RollAwayBedChildCharge
        /// </summary>
        public Money RollAwayBedChildCharge { get; set; }

        /// <summary>
        /// Hotel Room Bed Type
        /// </summary>
        public string RoomBedType { get; set; }

        /// <summary>
        /// If you don't pass a value in manually, we will decode the stored RoomBedType value.
        /// </summary>
        public string RoomBedTypeDecoded
        {
            get
            {
                // Decode the Hotel Room Bed Type if we can, and it's not already provided

                if (string.IsNullOrEmpty(this._roomBedTypeDecoded) && !string.IsNullOrEmpty(this.RoomBedType))
                {
                    // The decode is stored only when it returns a non-empty value. An empty result
                    // is looked up again on every read.
                    this._roomBedTypeDecoded = Decoders.GetHotelCodeName("RoomBedType", this.RoomBedType);
                }

                return this._roomBedTypeDecoded;
            }
            set { this._roomBedTypeDecoded = value; }
        }

        /// <summary>
        /// RoomCancellationInformation
        /// </summary>
        public string RoomCancellationInformation { get; set; }

        public string RoomCancellationDescription { get; set; }

        /// <summary>
        /// Hotel Room Rate Code
        /// </summary>
        public string RoomRateCode { get; set; }

        /// <summary>
        /// The decoded room rate code, as set.
        /// </summary>
        public string RoomRateCodeDecoded
        {
            get
            {
                return this._roomRateCodeDecoded;
            }
            set { this._roomRateCodeDecoded = value; }
        }

        /// <summary>
        /// Room Description
        /// </summary>
        public List<string> RoomDescription { get; set; }

        /// <summary>
        /// Room Type
        /// </summary>
        public string RoomType { get; set; }

        public string RoomCategory { get; set; }
        public string SavingAmount { get; set; }
        public int SavingPercent { get; set; }
        public bool SmokingPermitted { get; set; }
        public string SpecialInformation { get; set; }

        /// <summary>
        /// Holds the surcharge information
        /// </summary>
        public List<Money> Surcharges { get; set; }

        /// <summary>
        /// Returns the sum off all the surcharges.
        /// </summary>
        public Money TotalSurcharges
        {
            get
            {
                // Cached on first read the same way as TotalFees. It returns null when there are
                // no surcharges and uses the first surcharge's currency for the sum.
                if (this._totalSurcharges == null && this.Surcharges.Any())
                {
                    decimal schgTotal;
                    schgTotal = 0;

                    this.Surcharges.ForEach(s => schgTotal += s.Amount);

                    this._totalSurcharges = new Money { Amount = schgTotal, Currency = this.Surcharges.First().Currency };
                }

                return _totalSurcharges;
            }
            set { this._totalSurcharges = value; }
        }

        /// <summary>
        /// Returns the sum off all the taxes.
        /// </summary>
        public Money TotalTaxes
        {
            get
            {
                // Cached on first read. Later additions to Taxes are ignored until this is reset
                // to null. The first tax's currency is assumed for all.
                if (this._totalTaxes == null && this.Taxes.Any())
                {
                    decimal taxTotal;
                    taxTotal = 0;

                    this.Taxes.ForEach(tax => taxTotal += tax.Value.Amount);
                    this._totalTaxes = new Money { Amount = taxTotal, Currency = this.Taxes.First().Value.Currency };
                }

                return _totalTaxes;
            }
            set { this._totalTaxes = value; }
        }
        public List<Tax> Taxes { get; set; }
        public string WrittenConfirmation { get; set; }

        /// <summary>
        /// Service Cancellation Information in structed XML templates
        /// </summary>
        public List<string> ServiceCancellationInformation { get; set; }

        #region Operators & Overloads

        /// <summary>
        /// Determines if two hotels are equal
        /// </summary>
        /// <param name="firstHotel"></param>
        /// <param name="secondHotel"></param>
        public static bool operator ==(Hotel firstHotel, Hotel secondHotel)
        {
            // Two null references count as equal, and one null against a hotel does not. Past
            // those checks, Vendor and StartPointIATA must be non-null on both sides or the
            // comparison throws.
            if (object.ReferenceEquals(firstHotel, null) && object.ReferenceEquals(secondHotel, null))
            {
                return true;
            }
            if (object.ReferenceEquals(firstHotel, null) || object.ReferenceEquals(secondHotel, null))
            {
                return false;
            }

            // Equality ignores property number, rooms and confirmation number. Two bookings at the
            // same vendor, dates, city and name compare equal.
            return firstHotel.Vendor.Code == secondHotel.Vendor.Code
                && firstHotel.StartDateTime == secondHotel.StartDateTime
                && firstHotel.EndDateTime == secondHotel.EndDateTime
                && firstHotel.StartPointIATA.Code == secondHotel.StartPointIATA.Code
                && firstHotel.Name == secondHotel.Name;
        }

        /// <summary>
        /// Determines if two hotels are not equal
        /// </summary>
        /// <param name="firstHotel"></param>
        /// <param name="secondHotel"></param>
        public static bool operator !=(Hotel firstHotel, Hotel secondHotel)
        {
            return !(firstHotel == secondHotel);
        }

        /// <summary>
        /// Overloaded Equals method to use value comparison
        /// </summary>
        /// <param name="compareHotel">the segment that it was compared against</param>
        public override bool Equals(object compareHotel)
        {
            if (!(compareHotel is Hotel))
            {
                return false;
            }
            else
            {
                return (this == (Hotel)compareHotel);
            }
        }

        public override int GetHashCode()
        {
            // The hash comes from the base type, not from the fields compared above, so equal
            // hotels can give different hashes in hashed collections.
            return base.GetHashCode();
        }

        /// <summary>
        /// PNR Manipulation single function updated to use the overloaded == operator
        /// </summary>
        /// <param name="segment">The PNR segment to look for matches</param>
        /// <returns></returns>
        public bool MatchesHotelAndConfirmationNum(Hotel segment)
        {
            // Adds the confirmation number to the value equality, so the same hotel booked twice
            // is told apart here.
            return (this == segment && this.ConfirmationNumber == segment.ConfirmationNumber);
        }

        #endregion
    }
}
