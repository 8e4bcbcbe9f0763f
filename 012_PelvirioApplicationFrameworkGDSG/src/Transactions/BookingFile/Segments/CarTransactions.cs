/*
 * Turns the car segments in the cached booking file XML (GDSCache.GDSPNR) into car models. Booked
 * cars come from CarSeg elements: GetBasicCarInfo fills the fields shared by both car models, and
 * GetCars adds rates, locations and the optional fields from the CarSegOptFlds sibling.
 * AddContactDetails then fills pickup and drop-off details through GetCarAddressDetails, which
 * sends a car description entry through GDSConnector and reads GDSCache.LastStructuredResponse.
 * Passive cars come from NonAirSeg elements of type CAR, whose free text is matched by a
 * configured regex and mapped onto the same field codes. SetCarOptionalField is the one place
 * where a field code is turned into a Car property, for both paths.
 */
using Pelvirio.ApplicationFramework.GDS.Galileo.Resources;
using Pelvirio.ApplicationFramework.GDS.Transactions.BookingFile.Segments;
using Pelvirio.ApplicationFramework.Models.GDS.BookingFile.ContactData;
using Pelvirio.ApplicationFramework.Models.GDS.BookingFile.Segments;
using Pelvirio.ApplicationFramework.Models.General;
using Pelvirio.ApplicationFramework.Shared.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;

namespace Pelvirio.ApplicationFramework.GDS.Galileo.Transactions.BookingFile.Segments
{
	/// <summary>
	/// Holds no instance state; every read goes through the static GDSCache, and every host request
	/// goes through GDSConnector.
	/// </summary>
	public class CarTransactions : ICarTransactions
	{
		/// <summary>
		/// Retrieves a list of cars held in the Booking File
		/// </summary>
		/// <returns></returns>
		public List<CarBasic> GetCarsBasic()
		{
			List<CarBasic> basicCars = new List<CarBasic>();
			// Descendants walks the whole booking file in document order, so cars come back in
			// segment order, and the list is empty when there is no CarSeg.
			IEnumerable<XElement> cars = GDSCache.GDSPNR.Descendants("CarSeg");
			foreach (XElement bookedCar in cars)
			{
				// The basic path sends no host requests and reads no optional fields, so it is
				// cheaper than GetCars.
				basicCars.Add(this.GetBasicCarInfo<CarBasic>(bookedCar));
			}

			return basicCars;
		}

		/// <summary>
		/// Gets a list of cars held in the booking file.
		/// </summary>
		/// <returns></returns>
		public List<Car> GetCars()
		{
			List<Car> cars = new List<Car>();
			IEnumerable<XElement> xmlCars = GDSCache.GDSPNR.Descendants("CarSeg");
			foreach (XElement bookedCar in xmlCars)
			{
				// Each Money built below for this segment uses the same currency and decimal
				// position values.
				string currency = bookedCar.Element("Currency").Value;
				string decPos = bookedCar.Element("DecPos").Value;
				Car newCar = this.GetBasicCarInfo<Car>(bookedCar);
				newCar.AdditionalDayRateAmount = new Money(bookedCar.Element("ExtraDayRateAmt").Value, currency, decPos);
				newCar.AdditionalHourRateAmount = new Money(bookedCar.Element("ExtraHourRateAmt").Value, currency, decPos);
				newCar.AdditionalMileageRateAmount = new Money(bookedCar.Element("ExtraDayMileRateAmt").Value, currency, decPos);
				newCar.CarType = new CarType { Code = bookedCar.Element("CarType").Value };
				// Leading zeros are stripped, so "0150" becomes "150" and "000" becomes an empty
				// string.
				newCar.MileageAllowanceDaily = bookedCar.Element("MileAllow").Value?.TrimStart('0');
				newCar.MileageOrKilometers = bookedCar.Element("MilesOrKm").Value;
				newCar.PickUpAssocFlightNumber = bookedCar.Element("StartFltNum").Value;
				newCar.PickUpAssocFlightVendor = new Vendor { Code = bookedCar.Element("StartAirV").Value };
				newCar.PickUpLocationDetails = new CarLocationDetails
				{
					LocationMainCode = bookedCar.Element("ActualStartPt").Value,
					LocationCategory = bookedCar.Element("LocnCat").Value,
					LocationNumber = bookedCar.Element("LocnNum").Value,
					LocationExpansionCode = bookedCar.Element("LocnExpansion").Value
				};
				// This takes a copy of the code as built from the parts above; a later PUP field
				// replaces both the details and this code.
				newCar.PickUpLocationCode = newCar.PickUpLocationDetails.FullLocationCode;
				newCar.Rate = new Money(bookedCar.Element("RateAmt").Value, currency, decPos);
				newCar.RateCategoryCode = bookedCar.Element("RateCat").Value;
				newCar.RateCode = bookedCar.Element("RateCode").Value;
				newCar.RateGuaranteeCode = bookedCar.Element("RateGuarInd").Value;
				newCar.RateMandatoryCharges = new Money(bookedCar.Element("ATMandatoryChgs").Value, currency, decPos);
				newCar.RateTypeCode = bookedCar.Element("RateType").Value;
				newCar.ApproximateTotal = new Money(bookedCar.Element("ApproxTot").Value, currency, decPos);

				// ATMileAllow is the only element here that is checked for presence, so a segment
				// without it leaves MileageAllowanceTotal unset.
				if (bookedCar.Element("ATMileAllow") != null)
				{
					newCar.MileageAllowanceTotal = bookedCar.Element("ATMileAllow").Value?.TrimStart('0');
				}

				// The optional fields for a car segment sit in the sibling element right after its
				// CarSeg, so only the next node is checked; a missing or non-element next node is
				// skipped.
				XElement optionalFieldsElement = bookedCar.NextNode as XElement;
				if (optionalFieldsElement != null && optionalFieldsElement.Name == "CarSegOptFlds")
				{
					// A Fld without a Contents element is dropped here and never reaches
					// SetCarOptionalField.
					IEnumerable<XElement> optionalFields =
						from se in optionalFieldsElement.Element("FldAry").Elements("Fld")
						where se.Element("Contents") != null
						select se;
					foreach (XElement optionalField in optionalFields)
					{
						// Fields are applied in document order, so a repeated ID overwrites simple
						// properties, while DEL and COL append address lines to whatever is
						// already there.
						SetCarOptionalField(newCar, optionalField.Element("ID").Value, optionalField.Element("Contents").Value);
					}
				}

				// This must run after the optional fields, because DEL, COL, DO and PUP set the
				// addresses and drop-off code that AddContactDetails checks.
				AddContactDetails(newCar);

				cars.Add(newCar);
			}
			return cars;
		}

		/// <summary>
		/// Fills pickup and drop-off location details from the host, unless an optional field has
		/// already supplied a delivery or collection address.
		/// </summary>
		private static void AddContactDetails(Car car)
		{
			// With no location code from the segment or a PUP field, the code falls back to the
			// StartPoint read from Airp.
			if (string.IsNullOrEmpty(car.PickUpLocationDetails.LocationMainCode))
			{
				car.PickUpLocationDetails.LocationMainCode = car.StartPoint;
			}

			// The host lookup is skipped only for a "Delivery" address set by DE or DEL;
			// GetCarAddressDetails would replace that address with a new Address.
			if
			(
				!car.PickUpLocationDetails.LocationAddressExists ||
				car.PickUpLocationDetails.LocationAddress.Type != "Delivery"
			)
			{
				GetCarAddressDetails(car.Vendor.Code, car.StartDateTime, car.PickUpLocationDetails);
			}

			if
			(
				!car.DropOffLocationDetails.LocationAddressExists ||
				car.DropOffLocationDetails.LocationAddress.Type != "Collection"
			)
			{
				// Without a DO field the drop-off code stays empty, so no lookup is made and the
				// drop-off takes the pickup details.
				if (!string.IsNullOrEmpty(car.DropOffLocationDetails.LocationMainCode))
				{
					GetCarAddressDetails(car.Vendor.Code, car.EndDateTime, car.DropOffLocationDetails);
				}
				else
				{
					car.DropOffLocationDetails = car.PickUpLocationDetails;
				}
			}
		}

		/// <summary>
		/// Gets a list of cars which have been setup as Pasive Segments.
		/// </summary>
		/// <returns></returns>
		public List<Car> GetPassiveCars()
		{
			List<Car> passives = new List<Car>();
			// Only NonAirSeg elements whose Type is exactly "CAR" are treated as passive cars.
			IEnumerable<XElement> nonAirSegments =
				from nas in GDSCache.GDSPNR.Descendants("NonAirSeg")
				where nas.Element("Type").Value == "CAR"
				select nas;
			foreach (XElement nonAir in nonAirSegments)
			{
				XElement endDate = nonAir.Element("EndDt");
				// Passive segments carry no time elements, so string.Empty is passed as the time,
				// and NumPersons is read as the number of cars.
				Car newPassive = new Car
				{
					OrigNumber = Convert.ToInt32(nonAir.Element("SegNum").Value),
					OrigData = nonAir.Element("Text").Value,
					StartDateTime = DateTimeConverter.ConvertLongHostFormat(nonAir.Element("StartDt").Value, string.Empty),
					StartPoint = nonAir.Element("StartPt").Value,
					EndDateTime = endDate == null ? new DateTime() : DateTimeConverter.ConvertLongHostFormat(endDate.Value, string.Empty),
					Status = new Status { Code = nonAir.Element("Status").Value },
					Vendor = new Vendor { Code = nonAir.Element("Vnd").Value, Type = Vendor.VendorType.Car },
					IsPassive = true,
					NumberOfCars = Convert.ToInt32(nonAir.Element("NumPersons").Value)
				};

				// The raw Text is kept in OrigData and is also parsed here into the same fields
				// that booked cars get from CarSegOptFlds.
				AddPassiveCarOptions(nonAir.Element("Text").Value, newPassive);
				// Set after the options, since a drop-off date field can move the end date. With
				// no end date at all, the start date decides.
				newPassive.IsPast = newPassive.EndDateTime != DateTime.MinValue ? DateTime.Now > newPassive.EndDateTime : DateTime.Now > newPassive.StartDateTime;
				passives.Add(newPassive);
			}

			return passives;
		}

		/// <summary>
		/// Maps each named group of the configured regex onto a field code and hands it to
		/// SetCarOptionalField.
		/// </summary>
		private static void AddPassiveCarOptions(string item, Car newCar)
		{
			// Every "**" becomes "/" before matching, so "A**B" is matched as "A/B".
			item = item.Replace("**", "/");
			// The pattern is read from configuration by key; a named group the pattern lacks
			// reports Success as false and is skipped.
			string useRegEx = ZENMETRAConfigHelper.RegExFromSOA("Travelport_CarPassiveOptions");
			foreach (Match carOptionMatch in Regex.Matches(item, useRegEx))
			{
				// One match can fill several groups, and they are applied in this fixed order, so
				// later fields can act on values set by earlier ones.
				if (carOptionMatch.Groups["AcctName"].Success)
				{
					SetCarOptionalField(newCar, "AN", carOptionMatch.Groups["AcctName"].Value);
				}
				if (carOptionMatch.Groups["BillingNumber"].Success)
				{
					SetCarOptionalField(newCar, "BN", carOptionMatch.Groups["BillingNumber"].Value);
				}
				if (carOptionMatch.Groups["BookingSource"].Success)
				{
					SetCarOptionalField(newCar, "BS", carOptionMatch.Groups["BookingSource"].Value);
				}
				if (carOptionMatch.Groups["CarType"].Success)
				{
					SetCarOptionalField(newCar, "NAV-CT", carOptionMatch.Groups["CarType"].Value);
				}
				if (carOptionMatch.Groups["CorporateID"].Success)
				{
					SetCarOptionalField(newCar, "CD", carOptionMatch.Groups["CorporateID"].Value);
				}
				if (carOptionMatch.Groups["ConfirmationNumber"].Success)
				{
					SetCarOptionalField(newCar, "CF", carOptionMatch.Groups["ConfirmationNumber"].Value);
				}
				if (carOptionMatch.Groups["CollectionAddress"].Success)
				{
					SetCarOptionalField(newCar, "COL", carOptionMatch.Groups["CollectionAddress"].Value);
				}
				if (carOptionMatch.Groups["DeliveryAddress"].Success)
				{
					SetCarOptionalField(newCar, "DEL", carOptionMatch.Groups["DeliveryAddress"].Value);
				}
				// DropOffCharge only decides whether the field is present; the amount and currency
				// come from DOAmount and DOCurrency as two values.
				if (carOptionMatch.Groups["DropOffCharge"].Success)
				{
					SetCarOptionalField(newCar, "DC", carOptionMatch.Groups["DOAmount"].Value, carOptionMatch.Groups["DOCurrency"].Value);
				}
				// NAV-DOD sets EndDateTime to the drop-off date at 0000, and the ReturnTime check
				// further down then puts the time on that date.
				if (carOptionMatch.Groups["DropOffDate"].Success)
				{
					SetCarOptionalField(newCar, "NAV-DOD", carOptionMatch.Groups["DropOffDate"].Value);
				}
				if (carOptionMatch.Groups["DropOffLocation"].Success)
				{
					SetCarOptionalField(newCar, "DO", carOptionMatch.Groups["DropOffLocation"].Value);
				}
				if (carOptionMatch.Groups["DriversLicence"].Success)
				{
					SetCarOptionalField(newCar, "DL", carOptionMatch.Groups["DriversLicence"].Value);
				}
				if (carOptionMatch.Groups["FrequentTraveller"].Success)
				{
					SetCarOptionalField(newCar, "FT", carOptionMatch.Groups["FrequentTraveller"].Value);
				}
				if (carOptionMatch.Groups["Guarantee"].Success)
				{
					SetCarOptionalField(newCar, "G", carOptionMatch.Groups["Guarantee"].Value);
				}
				if (carOptionMatch.Groups["CustomerID"].Success)
				{
					SetCarOptionalField(newCar, "ID", carOptionMatch.Groups["CustomerID"].Value);
				}
				if (carOptionMatch.Groups["InclusiveTour"].Success)
				{
					SetCarOptionalField(newCar, "IT", carOptionMatch.Groups["InclusiveTour"].Value);
				}
				if (carOptionMatch.Groups["DriverName"].Success)
				{
					SetCarOptionalField(newCar, "NM", carOptionMatch.Groups["DriverName"].Value);
				}
				if (carOptionMatch.Groups["PrePayment"].Success)
				{
					SetCarOptionalField(newCar, "PR", carOptionMatch.Groups["PrePayment"].Value);
				}
				if (carOptionMatch.Groups["FltNum"].Success)
				{
					SetCarOptionalField(newCar, "NAV-FN", carOptionMatch.Groups["FltNum"].Value);
				}
				if (carOptionMatch.Groups["Airline"].Success)
				{
					SetCarOptionalField(newCar, "NAV-AL", carOptionMatch.Groups["Airline"].Value);
				}
				if (carOptionMatch.Groups["PickUpLocation"].Success)
				{
					SetCarOptionalField(newCar, "PUP", carOptionMatch.Groups["PickUpLocation"].Value);
				}
				if (carOptionMatch.Groups["RateCode"].Success)
				{
					SetCarOptionalField(newCar, "RC", carOptionMatch.Groups["RateCode"].Value);
				}
				// As with the drop-off charge, the amount and currency come from the ROAmount and
				// ROCurrency groups.
				if (carOptionMatch.Groups["RateOverride"].Success)
				{
					SetCarOptionalField(newCar, "RT", carOptionMatch.Groups["ROAmount"].Value, carOptionMatch.Groups["ROCurrency"].Value);
				}
				if (carOptionMatch.Groups["SpecialInformation"].Success)
				{
					SetCarOptionalField(newCar, "SI", carOptionMatch.Groups["SpecialInformation"].Value);
				}
				if (carOptionMatch.Groups["SpecialEquipment"].Success)
				{
					SetCarOptionalField(newCar, "SQ", carOptionMatch.Groups["SpecialEquipment"].Value);
				}
				if (carOptionMatch.Groups["VoucherValue"].Success)
				{
					SetCarOptionalField(newCar, "EW", carOptionMatch.Groups["VoucherValue"].Value);
				}
				if (carOptionMatch.Groups["VoucherNumber"].Success)
				{
					SetCarOptionalField(newCar, "VC", carOptionMatch.Groups["VoucherNumber"].Value);
				}
				if (carOptionMatch.Groups["WrittenConfirmation"].Success)
				{
					SetCarOptionalField(newCar, "W", carOptionMatch.Groups["WrittenConfirmation"].Value);
				}
				if (carOptionMatch.Groups["ArriveTime"].Success)
				{
					// Only a four-character value such as "0930" is used; "930" is ignored.
					if (carOptionMatch.Groups["ArriveTime"].Value.Length.Equals(4))
					{
						SetCarOptionalField(newCar, "ARR", carOptionMatch.Groups["ArriveTime"].Value);
					}
				}
				if (carOptionMatch.Groups["ReturnTime"].Success)
				{
					SetCarOptionalField(newCar, "DT", carOptionMatch.Groups["ReturnTime"].Value);
				}
			}
		}

		/// <summary>
		/// Maps an optional-field code and its values onto the car; unknown codes go to
		/// AdditionalInfo. Any exception is swallowed, so a bad value, such as DC with no currency
		/// (fieldValues[1] out of range), leaves that field unset and the car otherwise as it was.
		/// </summary>
		private static void SetCarOptionalField(Car newCar, string fieldName, params string[] fieldValues)
		{
			try
			{
				switch (fieldName)
				{
					case "AN":
						newCar.AccountName = fieldValues[0];
						break;

					case "ARR":
						// Only the hour and minute are used: a start at 00:00 with "0930" becomes
						// 09:30 on the same day.
						DateTime arriveTime = DateTimeConverter.ConvertTimeOnly(fieldValues[0]);
						newCar.StartDateTime = newCar.StartDateTime.Date.AddHours(arriveTime.Hour).AddMinutes(arriveTime.Minute);
						break;

					case "BN":
						newCar.BillingNumber = fieldValues[0];
						break;

					case "BR":
						newCar.BillingReference = fieldValues[0];
						break;

					case "BS":
						newCar.BookingSource = fieldValues[0];
						break;

					case "CD":
						newCar.CorporateID = fieldValues[0];
						break;

					case "CF":
						newCar.ConfirmationNumber = fieldValues[0];
						break;

					case "COL":
					case "CO":
					{
						// "*SAME" gives the drop-off a new Collection address built from the
						// pickup address data.
						if (fieldValues[0].Equals("*SAME"))
						{
							newCar.DropOffLocationDetails.LocationAddress = new Address
							{
								AddressData = newCar.PickUpLocationDetails.LocationAddress.AddressData,
								Type = "Collection"
							};
						}
						else
						{
							// The value is split on '*' into prefixed parts. A-, C-, S- and Y- are
							// always appended as four lines in that order, with an empty string
							// for any missing part. For example "A-1 MAIN ST*C-TOWN*P-AB1" adds "1
							// MAIN ST", "TOWN", "", "" and sets the postcode "AB1".
							string[] fieldElements = fieldValues[0].Split('*');
							newCar.DropOffLocationDetails.LocationAddress.AddressData.Add(fieldElements.FirstOrDefault(data => data.StartsWith("A-"))?.Replace("A-", string.Empty) ?? string.Empty);
							newCar.DropOffLocationDetails.LocationAddress.AddressData.Add(fieldElements.FirstOrDefault(data => data.StartsWith("C-"))?.Replace("C-", string.Empty) ?? string.Empty);
							newCar.DropOffLocationDetails.LocationAddress.AddressData.Add(fieldElements.FirstOrDefault(data => data.StartsWith("S-"))?.Replace("S-", string.Empty) ?? string.Empty);
							newCar.DropOffLocationDetails.LocationAddress.AddressData.Add(fieldElements.FirstOrDefault(data => data.StartsWith("Y-"))?.Replace("Y-", string.Empty) ?? string.Empty);
							newCar.DropOffLocationDetails.LocationAddress.PostCode = fieldElements.FirstOrDefault(data => data.StartsWith("P-"))?.Replace("P-", string.Empty) ?? string.Empty;
							newCar.DropOffLocationDetails.LocationPhone = fieldElements.FirstOrDefault(data => data.StartsWith("T-"))?.Replace("T-", string.Empty) ?? string.Empty;
							newCar.DropOffLocationDetails.LocationAddress.Type = "Collection";
						}
						break;
					}
					case "DE":
					case "DEL":
						// Same part layout as the collection address, but written to the pickup
						// location; the "Delivery" type makes AddContactDetails skip the pickup
						// lookup.
						string[] deliveryFields = fieldValues[0].Split('*');
						newCar.PickUpLocationDetails.LocationAddress.AddressData.Add(deliveryFields.FirstOrDefault(data => data.StartsWith("A-"))?.Replace("A-", string.Empty) ?? string.Empty);
						newCar.PickUpLocationDetails.LocationAddress.AddressData.Add(deliveryFields.FirstOrDefault(data => data.StartsWith("C-"))?.Replace("C-", string.Empty) ?? string.Empty);
						newCar.PickUpLocationDetails.LocationAddress.AddressData.Add(deliveryFields.FirstOrDefault(data => data.StartsWith("S-"))?.Replace("S-", string.Empty) ?? string.Empty);
						newCar.PickUpLocationDetails.LocationAddress.AddressData.Add(deliveryFields.FirstOrDefault(data => data.StartsWith("Y-"))?.Replace("Y-", string.Empty) ?? string.Empty);
						newCar.PickUpLocationDetails.LocationAddress.PostCode = deliveryFields.FirstOrDefault(data => data.StartsWith("P-"))?.Replace("P-", string.Empty) ?? string.Empty;
						newCar.PickUpLocationDetails.LocationPhone = deliveryFields.FirstOrDefault(data => data.StartsWith("T-"))?.Replace("T-", string.Empty) ?? string.Empty;
						newCar.PickUpLocationDetails.LocationAddress.Type = "Delivery";
						break;

					case "DC":
						newCar.DropOffCharge = new Money
						{
							AmountAsString = fieldValues[0],
							Currency = fieldValues[1]
						};
						break;

					case "DL":
						newCar.DriversLicence = fieldValues[0];
						break;

					case "DO":
						// The details object parses the value itself; EndPoint is set only when
						// the parsed main code is exactly three characters long.
						newCar.DropOffLocationDetails = new CarLocationDetails(fieldValues[0]);
						newCar.DropOffLocationCode = newCar.DropOffLocationDetails.FullLocationCode;
						if (newCar.DropOffLocationDetails.LocationMainCode.Length == 3)
						{
							newCar.EndPoint = newCar.DropOffLocationDetails.LocationMainCode;
						}

						break;

					case "DT":
						DateTime returnTime = DateTimeConverter.ConvertTimeOnly(fieldValues[0]);
						// The date part is kept and the time replaced, so an end at 00:00 with
						// "1730" becomes 17:30; this relies on NAV-DOD having set the date first.
						newCar.EndDateTime = newCar.EndDateTime.Date.AddHours(returnTime.Hour).AddMinutes(returnTime.Minute);
						break;

					case "EW":
						newCar.VoucherValue = fieldValues[0];
						break;

					case "FT":
						newCar.FrequentTraveller = fieldValues[0];
						break;

					case "G":
						newCar.Guarantee = fieldValues[0];
						break;

					case "ID":
						newCar.CustomerID = fieldValues[0];
						break;

					case "IT":
						newCar.InclusiveTour = fieldValues[0];
						break;

					case "NAV-AL":
						newCar.PickUpAssocFlightVendor = new Vendor { Code = fieldValues[0] };
						break;

					case "NAV-CT":
						newCar.CarType = new CarType { Code = fieldValues[0] };
						break;

					case "NAV-DOD":
						// Sets the whole end date and time, with the time fixed at 0000, so any
						// earlier DT time is lost.
						newCar.EndDateTime = DateTimeConverter.ConvertHostFormat(fieldValues[0], "0000");
						break;

					case "NAV-FN":
						newCar.PickUpAssocFlightNumber = fieldValues[0];
						break;

					case "NM":
						newCar.DriverName = fieldValues[0];
						break;

					case "PR":
						newCar.RateQuoted = new Money { AmountAsString = fieldValues[0] };
						break;

					case "PUP":
						// Replaces the pickup details object, so anything set on the old one by
						// earlier fields is no longer on the car.
						newCar.PickUpLocationDetails = new CarLocationDetails(fieldValues[0]);
						// The raw value is stored, whereas DO stores the FullLocationCode computed
						// by the details object.
						newCar.PickUpLocationCode = fieldValues[0];
						break;

					case "RC":
						newCar.RateCode = fieldValues[0];
						break;

					case "RT":
						newCar.Rate = new Money { AmountAsString = fieldValues[0], Currency = fieldValues[1] };
						break;

					case "SI":
						newCar.SpecialInformation = fieldValues[0];
						break;

					case "SQ":
						newCar.SpecialEquipment = fieldValues[0];
						break;

					case "VC":
						newCar.VoucherNumber = fieldValues[0];
						break;

					case "W":
						// Each '*'-separated part becomes one line of the written confirmation
						// address.
						newCar.WrittenConfirmation = new Address
						{
							Type = "Confirmation",
							AddressData = fieldValues[0].Split('*').ToList()
						};
						break;

					default:
						// Only the first value is stored for an unknown code.
						newCar.AdditionalInfo.Add(new AdditionalInfo { Id = fieldName, Data = fieldValues[0] });
						break;
				}
			}
			catch (Exception)
			{
				//Exceptions because mulitple optional fields existing without an ID
			}
		}

		/// <summary>
		/// Builds any CarBasic subtype with a parameterless constructor, so GetCarsBasic and
		/// GetCars share the segment parsing. SegNum feeds both the number and the StarString
		/// association, and IsPast compares the local current time with the end date and time.
		/// </summary>
		private T GetBasicCarInfo<T>(XElement item) where T : CarBasic, new()
		{
			T baseCar = new T
			{
				OrigNumber = Convert.ToInt32(item.Element("SegNum").Value),
				OrigSegmentAssociation = new StarString(GDSCache.AssociationsAndCharacter, item.Element("SegNum").Value),
				StartDateTime = DateTimeConverter.ConvertLongHostFormat(item.Element("StartDt").Value, item.Element("StartTm").Value),
				StartPoint = item.Element("Airp").Value,
				Status = new Status { Code = item.Element("Status").Value },
				Vendor = new Vendor { Code = item.Element("CarV").Value, Type = Vendor.VendorType.Car },
				ConfirmationNumber = item.Element("ConfNum").Value,
				EndDateTime = DateTimeConverter.ConvertLongHostFormat(item.Element("EndDt").Value, item.Element("EndTm").Value),
				NumberOfCars = Convert.ToInt32(item.Element("NumCars").Value)
			};
			baseCar.IsPast = DateTime.Now > baseCar.EndDateTime;
			return baseCar;
		}

		private static void GetCarAddressDetails(string VendorCode, DateTime dateInfo, CarLocationDetails locationDetails)
		{
			// The request is built from the template with the date as yyyyMMdd, the location code,
			// category and number, and the vendor code; the response is read from the cache
			// straight after, so nothing may be sent in between.
			GDSConnector.SendStructuredEntry
			(
				string.Format
				(
					XMLQueriesStandard.CarDescription,
					dateInfo.ToString("yyyyMMdd"),
					locationDetails.LocationMainCode,
					locationDetails.LocationCategory,
					locationDetails.LocationNumber,
					VendorCode
				)
			);

			// If the response holds several CityLocnQual elements, the last one sets the name and
			// city.
			foreach (XElement cityLocation in GDSCache.LastStructuredResponse.RawResponse.Descendants("CarDesc").Descendants("CityLocnQual"))
			{
				locationDetails.LocationName = cityLocation.Element("LocnName").Value;
				locationDetails.LocationCityName = cityLocation.Element("CityName").Value;
			}

			// Any earlier address on these details is replaced, so the lines come from this
			// response only.
			locationDetails.LocationAddress = new Address();
			// Keeps only TextAry blocks whose first KeywordName is "ADDR"; from those, only
			// TextInfo lines marked "T" and not blank are added, trimmed.
			IEnumerable<XElement> cityAddress =
				from cr in GDSCache.LastStructuredResponse.RawResponse.Descendants("CarDescKeyword").Descendants("TextAry")
				where
					cr.Descendants("KeywordQual").Descendants("KeywordName").First().Value == "ADDR"
				select
					cr;
			foreach (XElement addressLine in cityAddress.Descendants("TextInfo"))
			{
				if (addressLine.Element("TextInd").Value == "T" && addressLine.Element("Text").Value.Trim() != string.Empty)
				{
					locationDetails.LocationAddress.AddressData.Add(addressLine.Element("Text").Value.Trim());
				}
			}

			// The check searches all descendants, but the value is read from the first CarDesc
			// through the direct DataQual/CityLocnQual path.
			if (GDSCache.LastStructuredResponse.RawResponse.Descendants("CarDesc").Descendants("DataQual").Descendants("CityLocnQual").Descendants("PhoneNum").Any())
			{
				string telephone = GDSCache.LastStructuredResponse.RawResponse.Descendants("CarDesc").First().Element("DataQual").Element("CityLocnQual").Element("PhoneNum").Value.Trim();
				// Splits a combined value: "0123 456FAX 0789" gives Phone "0123 456" and Fax
				// "0789"; at most one character may sit between "FAX" and the fax digits.
				Match get = Regex.Match(telephone, "(?<Phone>[\\d\\x20\\-]+)FAX.{0,1}(?<Fax>[\\d\\x20\\-]+)");
				if (get.Success)
				{
					locationDetails.LocationPhone = get.Groups["Phone"].Value.Trim();
					locationDetails.LocationFax = get.Groups["Fax"].Value.Trim();
				}
				else
				{
					// Without a FAX part, the whole trimmed value becomes the phone and the fax is
					// left unchanged.
					locationDetails.LocationPhone = telephone;
				}
			}

			if (GDSCache.LastStructuredResponse.RawResponse.Descendants("CarDesc").Descendants("DataQual").Descendants("CityLocnQual").Descendants("BusinessHrs").Any())
			{
				string businessHours = GDSCache.LastStructuredResponse.RawResponse.Descendants("CarDesc").First().Element("DataQual").Element("CityLocnQual").Element("BusinessHrs").Value;
				// Hours text starting with "SEE" in any letter case is stored as an empty string
				// instead of the text.
				locationDetails.BusinessHours = businessHours.StartsWith("SEE", StringComparison.OrdinalIgnoreCase) ? string.Empty : businessHours;
			}
		}
	}
}
