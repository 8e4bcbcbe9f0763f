/*
 * Holds one rented-car booking segment on top of the CarBasic base, whose vendor, dates, points,
 * day count and confirmation number the members here read. The constructor creates the lists and
 * location objects so callers can add to them straight away. Several getters derive a value while
 * none has been set: the total from rate times days, the quoted rate from the rate, the mileage
 * from the daily or total allowance, and the rate descriptions from a decoder service, cached
 * after the first non-empty answer. Equality compares vendor, dates, start point and car type, and
 * the confirmation match adds the confirmation number on top.
 */
namespace Pelvirio.ApplicationFramework.Models.GDS.BookingFile.Segments
{
    using System.Collections.Generic;
    using General;
    using GDS.BookingFile.ContactData;

    public class Car : CarBasic
    {
        /// <summary>
        /// Total given through the setter; while it is null, ApproximateTotal computes one from
        /// Rate instead.
        /// </summary>
        private Money _approximateTotal;
        /// <summary>
        /// Value given to the MileageAllowance setter; empty means fall back to the daily and then
        /// the total allowance.
        /// </summary>
        private string _oldMileageAllowance = "";

        /// <summary>
        /// Decoded descriptions cached by their getters; empty means not looked up yet or the
        /// lookup gave nothing.
        /// </summary>
        private string _rateCategoryDescription = string.Empty;
        private string _rateTypeDescription = string.Empty;
        private string _rateTypeSingularDescription = string.Empty;

        public Car()
        {
            AdditionalInfo = new List<AdditionalInfo>();
            CoverageText = new List<string>();
            DropOffLocationDetails = new CarLocationDetails();
            PickUpLocationDetails = new CarLocationDetails();
            ServiceInformation = new List<AdditionalInfo>();
        }

        public override string ThrustCarbonMatchKey
        {
            get
            {
                // Vendor, StartPointIATA and EndPointIATA must be set before this is read; a null
                // CarType only leaves the last part empty. Only the start date is upper-cased, and
                // month abbreviations follow the current culture.
                return "CAR:" + Vendor.Code + " " + StartDateTime.ToString("ddMMM").ToUpper() + "-" + EndDateTime.ToString("ddMMM") + " " + StartPointIATA.Code + EndPointIATA.Code + " " + CarType?.Code;
            }
        }

        public string AccountName { get; set; }

        public Money AdditionalDayRateAmount { get; set; }

        public Money AdditionalHourRateAmount { get; set; }

        public Money AdditionalMileageRateAmount { get; set; }

        public string AgencyAccountingReference { get; set; }

        public Money ApproximateTotal
        {
            get
            {
                // The fallback is worked out on each read and not stored, so it follows later
                // changes to Rate or the day count: 3 days at 45.00 EUR gives 135.00 EUR. With
                // neither a set total nor a Rate the result is null.
                if (_approximateTotal == null && Rate != null)
                {
                    return new Money { Amount = NumberOfDays * Rate.Amount, Currency = Rate.Currency };
                }
                else
                {
                    return _approximateTotal;
                }
            }

            set
            {
                _approximateTotal = value;
            }
        }

        public string BillingNumber { get; set; }

        public string BillingReference { get; set; }

        public string BookingAgent { get; set; }

        public string BookingSource { get; set; }

        public CarType CarType { get; set; }

        public string CarTypeExample { get; set; }

        public Money CommissionAmount { get; set; }

        public decimal CommissionPercentage { get; set; }

        public string CorporateID { get; set; }

        public List<string> CoverageText { get; set; }

        public string CustomerID { get; set; }

        public string DriverName { get; set; }

        public string DriversLicence { get; set; }

        public Money DropOffCharge { get; set; }

        public string DropOffLocationCode { get; set; }

        public CarLocationDetails DropOffLocationDetails { get; set; }

        public string Email { get; set; }

        public string EstimatedDistance { get; set; }

        public string FormOfPaymentType { get; set; }

        public string FrequentTraveller { get; set; }

        public string Guarantee { get; set; }

        public string InclusiveTour { get; set; }

        public string MileageAllowance
        {
            get
            {
                // A set value wins; otherwise the daily allowance, and if that is empty the total
                // allowance, which may itself be null. Setting null or empty brings the fallback
                // back.
                if (string.IsNullOrEmpty(_oldMileageAllowance))
                {
                    if (string.IsNullOrEmpty(MileageAllowanceDaily))
                    {
                        return MileageAllowanceTotal;
                    }
                    else
                    {
                        return MileageAllowanceDaily;
                    }
                }
                else
                {
                    return _oldMileageAllowance;
                }
            }

            set
            {
                _oldMileageAllowance = value;
            }
        }

        public string MileageAllowanceDaily { get; set; }

        public string MileageAllowanceTotal { get; set; }

        public string MileageOrKilometers { get; set; }

        public string PickUpAssocFlightClass { get; set; }

        public string PickUpAssocFlightNumber { get; set; }

        public Vendor PickUpAssocFlightVendor { get; set; }

        public string PickUpLocationCode { get; set; }

        public CarLocationDetails PickUpLocationDetails { get; set; }

        public string PrePayment { get; set; }

        public Money Rate { get; set; }

        private Money _rateQuoted;

        public Money RateQuoted
        {
            get
            {
                // Falls back to Rate until a quote is set; assigning null restores the fallback.
                if (_rateQuoted == null)
                {
                    return Rate;
                }
                else
                {
                    return _rateQuoted;
                }
            }

            set
            {
                _rateQuoted = value;
            }
        }

        public string RateCategoryCode { get; set; }

        public string RateCategoryDescription
        {
            get
            {
                // Looked up once from RateCategoryCode and cached, so a later change of the code
                // does not refresh it; an empty answer means the lookup runs again on every read.
                if (string.IsNullOrEmpty(_rateCategoryDescription))
                {
                    _rateCategoryDescription = ApplicationFramework.Shared.WebApiServices.Decoders.GetCarRateCategoryName(RateCategoryCode);
                }

                return _rateCategoryDescription;
            }
        }

        public string RateCode { get; set; }

        public string RateDuration { get; set; }

        public string RateGuaranteeCode { get; set; }

        public Money RateMandatoryCharges { get; set; }

        public string RateNotes { get; set; }

        public string RateTypeCode { get; set; }

        public string RateTypeDescription
        {
            get
            {
                // Same lazy lookup as the category description, keyed by RateTypeCode.
                if (string.IsNullOrEmpty(_rateTypeDescription))
                {
                    _rateTypeDescription = ApplicationFramework.Shared.WebApiServices.Decoders.GetCarRateTypeName(RateTypeCode);
                }

                return _rateTypeDescription;
            }
        }

        public string RateTypeSingularDescription
        {
            get
            {
                // A separate lookup on the same RateTypeCode, cached in its own field, so reading
                // both type descriptions can make two service calls.
                if (string.IsNullOrEmpty(_rateTypeSingularDescription))
                {
                    _rateTypeSingularDescription = ApplicationFramework.Shared.WebApiServices.Decoders.GetCarRateSingularName(RateTypeCode);
                }

                return _rateTypeSingularDescription;
            }
        }

        public bool ReturnLongVendorName { get; set; }

        public List<AdditionalInfo> ServiceInformation { get; set; }

        public string SpecialEquipment { get; set; }

        public Money SpecialEquipmentAmount { get; set; }

        public string SpecialInformation { get; set; }

        public string TourCode { get; set; }

        public string Tracking { get; set; }

        public string VoucherNumber { get; set;}

        public string VoucherValue { get; set;}

        public Address WrittenConfirmation { get; set; }

        /// <summary>
        /// The object casts make the null tests plain reference checks, so they do not call this
        /// operator again and recurse.
        /// </summary>
        public static bool operator ==(Car firstCar, Car secondCar)
        {
            // If both are null, return true.
            if (((object)firstCar == null) && ((object)secondCar == null))
            {
                return true;
            }

            // If one is null, but not both, return false.
            if (((object)firstCar == null) || ((object)secondCar == null))
            {
                return false;
            }

            // Compares vendor code, exact start and end times, start point code and car type code;
            // the end point and confirmation number are left out. Vendor, StartPointIATA and
            // CarType must be non-null on both cars.
            return firstCar.Vendor.Code == secondCar.Vendor.Code
                && firstCar.StartDateTime == secondCar.StartDateTime
                && firstCar.EndDateTime == secondCar.EndDateTime
                && firstCar.StartPointIATA.Code == secondCar.StartPointIATA.Code
                && firstCar.CarType.Code == secondCar.CarType.Code;
        }

        public static bool operator !=(Car firstCar, Car secondCar)
        {
            return !(firstCar == secondCar);
        }

        public override bool Equals(object compareCar)
        {
            // Anything that is not a Car, null included, is unequal; otherwise the == operator
            // decides.
            if ((compareCar is Car) == false)
            {
                return false;
            }

            return this == (Car)compareCar;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        /// <summary>
        /// Return a boolean as to whether the Car and car confirmation number matches the passed value.
        /// </summary>
        /// <returns>
        /// True if the passed parameter matches the Car and car confirmation number, false otherwise.
        /// </returns>
        public bool MatchesCarAndConfirmationNum(Car segment)
        {
            // Passing null gives false through the operator and short-circuits before the
            // confirmation numbers are read, so it does not throw.
            return (this == segment && ConfirmationNumber == segment.ConfirmationNumber);
        }
    }
}
