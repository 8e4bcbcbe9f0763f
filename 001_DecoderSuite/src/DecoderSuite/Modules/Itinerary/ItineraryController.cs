/*
 * Builds the itinerary decoder view: checks product authorisation, gathers flights, cars, hotels,
 * passengers, phones, fares and remarks from the GDS, then loads HTML and text templates for the
 * account and profile. Marker comments inside the HTML template switch on optional steps (CO2
 * details, carbon emissions, fare rules, offers). Every gathered value goes into one keyed
 * dictionary that the templates read. Most sections fail on their own: the error is logged, a
 * section-named entry is added to ErrorMessages, and later steps continue with an empty list. A
 * hub-communication failure while reading flights, and any failure loading templates, ends the
 * run.
 */
using DecoderSuite.Properties;
using Pelvirio.ApplicationFramework.Models.GDS.BookingFile;
using Pelvirio.ApplicationFramework.Models.GDS.BookingFile.Fares;
using Pelvirio.ApplicationFramework.GDS;
using Pelvirio.ApplicationFramework.Common.GDS.BookingFile.Remarks;
using Pelvirio.ApplicationFramework.Models.GDS.BookingFile.ContactData;
using Pelvirio.ApplicationFramework.Models.GDS.BookingFile.Offers;
using Pelvirio.ApplicationFramework.Models.GDS.BookingFile.Remarks;
using Pelvirio.ApplicationFramework.Models.GDS.BookingFile.Rules;
using Pelvirio.ApplicationFramework.Models.GDS.BookingFile.Segments;
using Pelvirio.ApplicationFramework.Shared.Helpers;
using Serilog;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace DecoderSuite.Modules.Itinerary
{
	public class ItineraryController: IModuleController
	{
		/// <summary>
		/// Used both for the authorisation check and for both template requests.
		/// </summary>
		private const string PRODUCT_CODE = "dsitindecoder1";
		private static readonly Serilog.ILogger _log = SerilogHelper.ZENMETRALogger.ForContext<ItineraryController>();
		public string LatestVersion { get; set; }
		public DecoderViewModel Run(IGDS gds)
		{
			DecoderViewModel result = new DecoderViewModel();

			_log.Information("Itin - Start");
			_log.Information("Retrieve Session Info");
			var sessionInfo = gds.SessionTransactions.GetGDSSessionInfo();
			_log.Information("Check Authorisation using SOAID:{PelvirioSOAId} and GDS:{GDS}", sessionInfo.PelvirioSOAID, sessionInfo.HostGDS);
			var authResponse = Pelvirio.ApplicationFramework.Shared.WebApiServices.ProductAuthorisation.IsPCCAuthorisedWithDetails(PRODUCT_CODE, sessionInfo.PelvirioSOAID, sessionInfo.HostGDS);
			// Set before the check, so the latest version is known even for an unauthorised
			// session.
			this.LatestVersion = authResponse.LatestVersion;
			_log.Information("Authorisation Response - {PelvirioSOAId}, {@AuthResp}", sessionInfo.PelvirioSOAID, authResponse);

			if (!authResponse.IsAuthorised)
			{
				// A fresh watermarked model is returned with the stock not-authorised screens, so
				// no booking data is read and the prepared result is discarded.
				return new DecoderViewModel() { ScreenHtml = Resources.NCBLHtml, ScreenText = Resources.NCBLText, WaterMark = true, AuthResponse = authResponse.Message + Environment.NewLine + sessionInfo.PelvirioSOAID };
			}

			//Flights
			List<Flight> flights = new List<Flight>();
			// Flights come first because fares and remark association below take this list; if
			// retrieval fails it stays empty.
			try
			{
				flights = gds.FlightTransactions.GetFlightsFromBookingFileDetailed();
				_log.Information("Retrieved Flights - {Count} ", flights.Count());
			}
			catch (Exception ex)
			{
				_log.Error(ex, "Error Extracting Flights");
				// Flights is the only section that rethrows on the hub-communication message; the
				// later sections record every failure and carry on.
				if (ex.Message.Contains("Pelvirio Hub communication failed"))
				{
					throw ex;
				}
				else
				{
					result.ErrorMessages.Add(new Models.ErrorMessages() { ErrorSection = "Flights", ErrorException = ex });
				}
			}

			//Cars
			List<Car> cars = new List<Car>();
			try
			{
				cars = gds.CarTransactions.GetCars();
				cars.AddRange(gds.CarTransactions.GetPassiveCars());		//24/09/2019 - Add Passive Cars (UX Codes)
				// Sorting after the merge puts passive and regular cars into one sequence by
				// OrigNumber rather than two separate blocks.
				cars = cars.OrderBy(car => car.OrigNumber).ToList();
				_log.Information("Retrieved Cars - {Count}", cars.Count());
			}
			catch (Exception ex)
			{
				_log.Error(ex, "Error Extracting Cars");
				result.ErrorMessages.Add(new Models.ErrorMessages() { ErrorSection = "Cars", ErrorException = ex });
			}

			//Hotels
			List<Hotel> hotels = new List<Hotel>();
			try
			{
				hotels = gds.HotelTransactions.GetHotels();
				hotels.AddRange(gds.HotelTransactions.GetPassiveHotels());		//24/08/2019 - Add Passive Hotels
				if(hotels.Any())
					hotels.ForEach(htl => gds.HotelTransactions.AddHotelCancellationInformation(htl));
				hotels = hotels.OrderBy(htl => htl.OrigNumber).ToList();
				_log.Information("Retrieved Hotels - {Count}", hotels.Count());
			}
			catch (Exception ex)
			{
				_log.Error(ex, "Error Extracting Hotels");
				result.ErrorMessages.Add(new Models.ErrorMessages() { ErrorSection = "Hotels", ErrorException = ex });
			}

			//Passengers
			List<Passenger> passengers = new List<Passenger>();
			try
			{
				passengers = gds.PassengerTransactions.GetPassengers();
				_log.Information("Retrieved Passengers - {Count}", passengers.Count());
			}
			catch (Exception ex)
			{
				_log.Error(ex, "Error Extracting Passengers");
				result.ErrorMessages.Add(new Models.ErrorMessages() { ErrorSection = "Passengers", ErrorException = ex });
			}

			//Phone
			List<Phone> pnrPhones = new List<Phone>();
			try
			{
				pnrPhones = gds.PhoneTransactions.GetPhones();
				_log.Information("Retrieved Phones - {Count}", pnrPhones.Count());
			}
			catch (Exception ex)
			{
				_log.Error(ex, "Error Extracting Phones");
				result.ErrorMessages.Add(new Models.ErrorMessages() { ErrorSection = "Phones", ErrorException = ex });
			}

			//Fares
			List<StoredFare> fares = new List<StoredFare>();
			try
			{
				fares = gds.FareTransactions.GetStoredFares(flights);
				_log.Information("Retrieved Fares - {Count}", fares.Count());
			}
			catch (Exception ex)
			{
				_log.Error(ex, "Error Extracting Fares");
				result.ErrorMessages.Add(new Models.ErrorMessages() { ErrorSection = "Fares", ErrorException = ex });
			}

			//Itinerary Remarks
			List<ItineraryRmk> itinRmks = new List<ItineraryRmk>();
			try
			{
				itinRmks = gds.RemarkTransactions.GetItineraryRemarks();
				_log.Information("Retrieved Itinerary Remarks - {Count}", itinRmks.Count());
				if (itinRmks.Any())
				{
					// Runs only after flights, hotels and cars are gathered and only when
					// itinerary remarks exist; the two null arguments take no segments of those
					// kinds.
					RemarkFunctions.AddAssociatedRemarks(flights, hotels, cars, null, null, itinRmks);
				}
			}
			catch (Exception ex)
			{
				_log.Error(ex, "Error Extracting Remarks");
				result.ErrorMessages.Add(new Models.ErrorMessages() { ErrorSection = "Remarks", ErrorException = ex });
			}

			//General Remarks
			List<GeneralRmk> genRmks = new List<GeneralRmk>();
			try
			{
				genRmks = gds.RemarkTransactions.GetGeneralRemarks();
				_log.Information("Retrieved General Remarks - {Count}", genRmks.Count());
			}
			catch (Exception ex)
			{
				_log.Error(ex, "Error Extracting General Remarks");
				result.ErrorMessages.Add(new Models.ErrorMessages() { ErrorSection = "General Remarks", ErrorException = ex });
			}

			//Retrieve Templates
			_log.Information("Retrieve Templates with SOAID-{PelvirioSOAId} AcctNum-{AcctNum} ProfileName-{ProfileName}", sessionInfo.PelvirioSOAID, sessionInfo.GenPNRInfo.AccountNumber, sessionInfo.GenPNRInfo.ProfileName);
			// Neither template request is wrapped in a try, so a failure here ends Run with
			// nothing returned.
			var customisationHtml = Pelvirio.ApplicationFramework.Shared.WebApiServices.ProductCustomisation.GetCustomisation(sessionInfo.PelvirioSOAID, sessionInfo.HostGDS, sessionInfo.GenPNRInfo.AccountNumber, sessionInfo.GenPNRInfo.ProfileName, PRODUCT_CODE, "HTML");
			var customisationText = Pelvirio.ApplicationFramework.Shared.WebApiServices.ProductCustomisation.GetCustomisation(sessionInfo.PelvirioSOAID, sessionInfo.HostGDS, sessionInfo.GenPNRInfo.AccountNumber, sessionInfo.GenPNRInfo.ProfileName, PRODUCT_CODE, "TEXT");

			// Only the HTML template is searched for markers; the text template never enables an
			// optional step.
			if (customisationHtml.Contains("<!--$RetrieveFlightsWithCO2-->"))
			{
				_log.Information("Extracting CO2 Information from GDS for {Count} flights", flights.Count());
				gds.FlightTransactions.PopulateWithCO2Details(flights);
			}

			var segments = new List<Segment>();
			segments.AddRange(flights);
			segments.AddRange(hotels);
			segments.AddRange(cars);
			// Earliest StartDateTime across all three kinds; null when all lists are empty, which
			// makes the departure entries below null and the Schengen flag false.
			var firstSegment = segments.OrderBy(s => s.StartDateTime).FirstOrDefault();

			//Thrust Carbon CO2
			var showCO2 = customisationHtml.Contains("<!--$RetrieveCO2FromThrustCarbon-->");
			// When the configured pattern matches the template, its Keyword group overrides the
			// marker. For example, a template with the marker whose keyword appears in no general
			// remark ends up with showCO2 false.
			var possibleTC = Regex.Match(customisationHtml, ZENMETRAConfigHelper.RegExFromSOA("DecoderSuiteThrustCarbonKeyword"));
			if (possibleTC.Success)
			{
				showCO2 = genRmks.Any(g => g.OrigData.Contains(possibleTC.Groups["Keyword"].Value));
			}

			if (showCO2)
			{
				// A failure here is only logged: it adds nothing to ErrorMessages, and ShowTCCO2
				// stays true in the data.
				try
				{
					_log.Information("Extracting CO2 Information from Thrust Carbon for Segments");
					showCO2 = true;
					Pelvirio.ApplicationFramework.Common.ThrustCarbon.ThrustCarbonFunctions TCFunctions = new Pelvirio.ApplicationFramework.Common.ThrustCarbon.ThrustCarbonFunctions(sessionInfo.PelvirioSOAID, sessionInfo.HostGDS, sessionInfo.GenPNRInfo.AccountNumber, sessionInfo.GenPNRInfo.ProfileName);
					TCFunctions.GetCarbonEmissionsForSegments(segments);
				}
				catch (Exception ex)
				{
					_log.Error(ex, "Error occurred obtaining Thrust Carbon CO2");
				}
			}

			//Segment Functions
			Pelvirio.ApplicationFramework.Common.GDS.BookingFile.Segments.SegmentFunctions SegmentFunctions = new Pelvirio.ApplicationFramework.Common.GDS.BookingFile.Segments.SegmentFunctions();
			// Computed from whatever lists survived the sections above, so a failed section
			// contributes an empty list rather than stopping the calculation.
			var calcPNRData = SegmentFunctions.CalculatePNRData(flights, hotels, cars, null, fares, null, passengers);

			//Create Dictionary of all values inc Decoder Info
			_log.Information("Construct Dictionary");
			// The keys are the names the templates use. Keys added later (VisaEaseNPs, Offers,
			// RulesSimple, ETALinks) appear only when they have content, so templates must cope
			// with their absence.
			Dictionary<string, object> data = new Dictionary<string, object>() {
					{"SessionInfo", sessionInfo},
					{"GeneralInfo", sessionInfo.GenPNRInfo},
					{"Passengers", passengers},
					{"FirstPassenger", passengers.FirstOrDefault() != null ? passengers.First() : new Passenger()}, //Require for Air Vision onwar, Fresco Elite does not register first passenger
					{"Flights", flights},
					{"Hotels", hotels},
					{"Cars", cars},
					{"DepartureDate", firstSegment?.StartDateTime},
					{"DepartureCountryCode", firstSegment?.StartPointIATA.CountryTwoLetterCode},
					{"DepartureCountryInSchengenArea", firstSegment != null ? firstSegment.StartPointIATA.SchengenMember : false},
					{"Phones", pnrPhones},
					{"Fares", fares},
					{"Remarks", itinRmks},
					{"GenRemarks", genRmks},
					{"CalculatedPNRData", calcPNRData},
					{"TimeFormat", "12"},
					{"TodaysDate",DateTime.Now},
					{"ShowTCCO2",showCO2}
			};

			//RT Data, can be empty/null:VisaEase
			IEnumerable<GeneralRmk> VisaEaseNPs = genRmks.Where(np => np.QualifierFirst == "V" && np.OrigData.StartsWith("VISAEASE - "));
			Dictionary<string, List<string>> itinVisaEaseNPs = new Dictionary<string, List<string>>();
			if (VisaEaseNPs.Any())
			{
				foreach (var vnp in VisaEaseNPs)
				{
					if (vnp.OrigData.StartsWith("VISAEASE - PAX NATIONALITY - "))
					{
						// A nationality remark opens a new entry keyed by the text after the
						// prefix. If the same key appears again, the earlier entry and its
						// destinations are dropped and replaced by an empty list.
						String GUID = vnp.OrigData.Replace("VISAEASE - PAX NATIONALITY - ", "");
						if (itinVisaEaseNPs.ContainsKey(GUID))
							itinVisaEaseNPs.Remove(GUID);

						itinVisaEaseNPs.Add(GUID, new List<string>());
					}
					else if (vnp.OrigData.StartsWith("VISAEASE - DEST - ") && itinVisaEaseNPs.Any())
						itinVisaEaseNPs.Last().Value.Add(vnp.OrigData.Replace("VISAEASE - DEST - ", ""));
				}

				if (itinVisaEaseNPs.Any())
					data.Add("VisaEaseNPs", itinVisaEaseNPs);
			}

			List<RuleSimple> rulesSimple = new List<RuleSimple>();
			List<Offer> offers = new List<Offer>();

			if (customisationHtml.Contains("<!--$RetrieveRulesSimple-->"))
			{
				try
				{
					_log.Information("Retrieving Rules Simple from PNR");
					// Flight rules and offer rules are collected into the same rulesSimple list. A
					// failure is logged but is not added to ErrorMessages.
					List<RuleSimple> flightRulesSimple = gds.RuleTransactions.GetRulesSimpleFromPNR(String.Empty, String.Empty);
					if (flightRulesSimple.Any())
					{
						rulesSimple.AddRange(flightRulesSimple);
					}
				}
				catch (Exception ex)
				{
					_log.Error(ex, "Error occurred obtaining Fare Rules Simple");
				}
			}

			//Offers
			if (customisationHtml.Contains("<!--$RetrieveOffers-->"))
			{
				try
				{
					_log.Information("Retrieving Offers");
					offers = gds.OfferTransactions.GetOffers();
					if (offers.Any())
					{
						data.Add("Offers", offers);

						// Offer rules are requested with the "OF" argument and only when the
						// offers marker found at least one offer.
						if (customisationHtml.Contains("<!--$RetrieveOffersRules-->"))
						{
							_log.Information("Retrieve Rule Simple From Offers");
							List<RuleSimple> offerRulesSimple = gds.RuleTransactions.GetRulesSimpleFromPNR("OF", String.Empty);
							if (offerRulesSimple.Any())
							{
								rulesSimple.AddRange(offerRulesSimple);
							}
						}
					}
				}
				catch (Exception ex)
				{
					_log.Error(ex, "Error occurred obtaining Offers");
				}
			}

			// Added only when at least one rule was retrieved from either source.
			if (rulesSimple.Any())
			{
				data.Add("RulesSimple", rulesSimple);
			}

			// offers is still the empty list when the offers marker is absent or retrieval failed,
			// so links then come from segments alone.
			var etaLinks = SegmentFunctions.GetETALinks(segments, offers);
			if (etaLinks.Any())
				data.Add("ETALinks", etaLinks);

			SegmentFunctions = null;

			_log.Information("Itin - End");

			result.Data = data;
			result.HTMLTemplate = customisationHtml;
			result.TextTemplate = customisationText;
			// Only authorised runs reach this point, so the final view is never watermarked.
			result.WaterMark = false;
			return result;
		}
	}
}
