/*
 * Turns travel codes into descriptive data by calling an encode/decode web service through
 * WebApiComms.WebAPI_Get and keeping each answer in a static cache for that lookup. The cases are
 * airline, class and cabin, equipment, IATA, country, hotel, car, rail, status, meal, seat, SSR,
 * OTA, currency, passenger title and time zone. A few lookups reuse another lookup's cache: the
 * ticketing-code lookup scans and feeds the carrier cache, the city-name lookup scans the IATA
 * cache and falls back to the IATA lookup, and the country lookup files answers under the returned
 * two-letter code. Lookups that take no code hold a whole list in a plain static property, where
 * null means "not loaded yet". DisableCache only stops new entries from being stored; entries that
 * are already cached are still returned while it is set.
 */
using DalmeVia.EncodeDecode;

using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Pelvirio.ApplicationFramework.Shared.WebApiServices
{
    /// <summary>
    /// Each lookup follows the same order: blank input returns an empty result without a call, the
    /// cache is created on first use, a hit is returned, otherwise the service is called and the
    /// answer cached unless DisableCache is set. The dictionaries are static and concurrent, so they
    /// are shared by every caller and thread in the process, and entries are never removed.
    /// </summary>
    public class Decoders
    {
        // used sparingly for situations where cache actually gets in the way (such as carrier name and code cache)
        public static bool DisableCache { get; set; }

        /// <summary>
        /// Maps an airline ticketing code to the carrier code only, not the full carrier record. A
        /// null CarrierCode from the service is stored too, so later hits return null without a
        /// call.
        /// </summary>
        private static ConcurrentDictionary<string, string> FlightVendorCodeCache { get; set; }

        /// <summary>
        /// Resolves in three stages: this method's own cache, then a scan of the carrier records
        /// held by CarrierInfoCache, then the GetCarrierInfo endpoint. Returns an empty string for
        /// null or empty input, and null if the service answer has no CarrierCode.
        /// </summary>
        public static string GetFlightVendorCodeFromTicketingCode(string ticketingCode)
        {
            if (string.IsNullOrEmpty(ticketingCode))
            {
                return string.Empty;
            }
            if (FlightVendorCodeCache == null)
            {
                FlightVendorCodeCache = new ConcurrentDictionary<string, string>();
            }

            // It must exist here as well, because the scan below reads it even if GetCarrierInfo
            // has never run in this process.
            if (CarrierInfoCache == null)            // this cache implements better use of the cache (save repeated calls to get carrier codes, when the code is already present.
            {
                CarrierInfoCache = new ConcurrentDictionary<string, CarrierInfoRespDto>();
            }

            // Keys compare ordinally, so ticketing codes that differ only in case are separate
            // entries and cause separate calls.
            if (FlightVendorCodeCache.ContainsKey(ticketingCode))
            {
                return FlightVendorCodeCache[ticketingCode];
            }

            // Linear scan with ordinal equality on AirlineTicketCode, so the cost grows with the
            // number of cached carriers. For example, if GetCarrierInfo("XX") cached a record
            // whose AirlineTicketCode is "123", a lookup of "123" returns "XX" here with no call.
            // A hit is not copied into FlightVendorCodeCache, so the scan runs again on the next
            // call for the same code. If several records share the ticket code, FirstOrDefault
            // takes whichever the dictionary enumerates first.
            var findCarrier = CarrierInfoCache.Values.Where(c => c.AirlineTicketCode == ticketingCode).FirstOrDefault();      // saves repeated calls to find carrier info for the same carrier code
            if (findCarrier != null)
            {
                return findCarrier.CarrierCode;
            }

            string path = "v1/EncodeDecode/Flight/GetCarrierInfo";
            var qryParams = new { code = ticketingCode };
            // Same endpoint and parameter name that GetCarrierInfo uses, but the ticketing code is
            // sent as `code`.
            CarrierInfoRespDto ret = Pelvirio.ApplicationFramework.Shared.WebApiServices.WebApiComms.WebAPI_Get<CarrierInfoRespDto>(path, qryParams);
            if (!DisableCache)
            {
                // TryAdd keeps the first value when two threads miss at the same time; each thread
                // still returns its own answer.
                FlightVendorCodeCache.TryAdd(ticketingCode, ret.CarrierCode);
            }
            // CarrierInfoCache is keyed by carrier code, so a null carrier code cannot be added;
            // an entry GetCarrierInfo already cached for the same carrier code is replaced.
            if ((ret.CarrierCode != null) && !DisableCache)
            {
                CarrierInfoCache[ret.CarrierCode] = ret;
            }
            // The ticketing code itself is never a key in CarrierInfoCache; only the returned
            // carrier code is.
            return ret.CarrierCode;

        }
        /// <summary>
        /// Keyed by carrier code. GetCarrierInfo fills it, and the ticketing-code lookup both reads
        /// it by scanning values and writes to it.
        /// </summary>
        private static ConcurrentDictionary<string, CarrierInfoRespDto> CarrierInfoCache { get; set; }

        /// <summary>
        /// Unlike most lookups here, this one treats whitespace-only input as blank. It returns a
        /// new record that echoes the input in CarrierCode, so callers get a non-null object even
        /// for null. That record is not cached.
        /// </summary>
        public static CarrierInfoRespDto GetCarrierInfo(string carrierCode)
        {
            if (string.IsNullOrWhiteSpace(carrierCode))
            {
                return new CarrierInfoRespDto() { CarrierCode = carrierCode };
            }
            if (CarrierInfoCache == null)
            {
                CarrierInfoCache = new ConcurrentDictionary<string, CarrierInfoRespDto>();
            }
            // Case-sensitive keys: "xx" and "XX" are separate entries.
            if (CarrierInfoCache.ContainsKey(carrierCode))
            {
                return CarrierInfoCache[carrierCode];
            }
            string path = "v1/EncodeDecode/Flight/GetCarrierInfo";
            var qryParams = new { code = carrierCode };
            // The DTO type suggests the call may also return an AirlineTicketCode, which the
            // ticketing-code scan later matches against.
            CarrierInfoRespDto ret = Pelvirio.ApplicationFramework.Shared.WebApiServices.WebApiComms.WebAPI_Get<CarrierInfoRespDto>(path, qryParams);
            if (!DisableCache)
            {
                // If the ticketing-code lookup already stored a record under this carrier code,
                // TryAdd keeps that record and this call returns its own fresh object instead.
                CarrierInfoCache.TryAdd(carrierCode, ret);
            }

            return ret;

        }

        /// <summary>
        /// Each value is the whole list returned for one carrier code.
        /// </summary>
        private static ConcurrentDictionary<string, List<CarrierInfoRespDto>> FlightVendorInSameAllianceCache { get; set; }

        /// <summary>
        /// Returns a new empty list for null or empty input. A cache hit returns the cached list
        /// instance itself, so a caller that changes it changes what later callers receive.
        /// </summary>
        public static List<CarrierInfoRespDto> GetFlightVendorsInSameAlliance(string carrierCode)
        {
            if (string.IsNullOrEmpty(carrierCode))
            {
                return new List<CarrierInfoRespDto>();
            }
            if (FlightVendorInSameAllianceCache == null)
            {
                FlightVendorInSameAllianceCache = new ConcurrentDictionary<string, List<CarrierInfoRespDto>>();
            }
            if (FlightVendorInSameAllianceCache.ContainsKey(carrierCode))
            {
                return FlightVendorInSameAllianceCache[carrierCode];
            }

            string path = "v1/EncodeDecode/Flight/GetAllCarriersInAlliance";
            var qryParams = new { code = carrierCode };
            // The carrier code is sent as `code`, the same parameter name the carrier-info
            // endpoint uses.
            List<CarrierInfoRespDto> ret = Pelvirio.ApplicationFramework.Shared.WebApiServices.WebApiComms.WebAPI_Get<List<CarrierInfoRespDto>>(path, qryParams);
            if (!DisableCache)
            {
                FlightVendorInSameAllianceCache.TryAdd(carrierCode, ret);
            }

            return ret;
        }

        /// <summary>
        /// Holds the simple class and cabin answers, keyed by carrier and class only. It is
        /// separate from the two extended caches, so answers here never mix with route-specific
        /// ones.
        /// </summary>
        private static ConcurrentDictionary<string, ClassAndCabinInfoRespDto> ClassAndCabinInfoSimpleCache { get; set; }

        /// <summary>
        /// Returns its results through the ref parameters. If either code is null or empty it
        /// returns at once and leaves className and cabinName as the caller set them.
        /// </summary>
        public static void GetFlightClassAndCabinName(string carrierCode, string classCode, ref string className, ref string cabinName)
        {
            if (string.IsNullOrEmpty(carrierCode) || string.IsNullOrEmpty(classCode))
            {
                return;
            }
            if (ClassAndCabinInfoSimpleCache == null)
            {
                ClassAndCabinInfoSimpleCache = new ConcurrentDictionary<string, ClassAndCabinInfoRespDto>();
            }
            // Joins the codes with ';', so carrier "XX" and class "Y" give the key "XX;Y".
            string key = carrierCode + ';' + classCode;
            ClassAndCabinInfoRespDto ret;
            if (ClassAndCabinInfoSimpleCache.ContainsKey(key))
            {
                ret = ClassAndCabinInfoSimpleCache[key];
                className = ret.ClassName;
                cabinName = ret.CabinName;
                // A hit assigns both outputs from the cached record and skips the call.
                return;
            }
            string path = "v1/EncodeDecode/Flight/GetClassAndCabinInfoSimple";
            // The parameter names differ from the cache key layout: the service gets `carrier` and
            // `flightClass`.
            var qryParams = new { carrier = carrierCode, flightClass = classCode };
            ret = Pelvirio.ApplicationFramework.Shared.WebApiServices.WebApiComms.WebAPI_Get<ClassAndCabinInfoRespDto>(path, qryParams);
            if (!DisableCache)
            {
                // The record is cached as a whole, so the values copied into the ref parameters
                // below match what a later hit copies.
                ClassAndCabinInfoSimpleCache.TryAdd(key, ret);
            }
            className = ret.ClassName;
            cabinName = ret.CabinName;
        }

        /// <summary>
        /// Cache for the extended lookup; keys include the flight number.
        /// </summary>
        private static ConcurrentDictionary<string, ClassAndCabinInfoRespDto> ClassAndCabinInfoCache { get; set; }

        /// <summary>
        /// Returns a new, uncached, empty record when vendor or class is null or empty. Otherwise
        /// it makes sure its cache exists and hands everything to the shared routine with
        /// storeFlightNumber true.
        /// </summary>
        public static ClassAndCabinInfoRespDto GetFlightClassAndCabinNameExtended(string vendorCode, string classCode, string flightNumber, string codeShareCarrier, string equipmentCode, string startPointCode,
            string startCountryCode, string startContinentName, string endPointCode, string endCountryCode, string endContinentName, DateTime flightDepartureDate)
        {
            if (string.IsNullOrEmpty(vendorCode) || string.IsNullOrEmpty(classCode))
            {
                return new ClassAndCabinInfoRespDto();
            }
            if (ClassAndCabinInfoCache == null)
            {
                ClassAndCabinInfoCache = new ConcurrentDictionary<string, ClassAndCabinInfoRespDto>();
            }

            return GetFlightClassAndCabinNameExtendedCommon(vendorCode, classCode, flightNumber, codeShareCarrier, equipmentCode, startPointCode,
            startCountryCode, startContinentName, endPointCode, endCountryCode, endContinentName, flightDepartureDate, ClassAndCabinInfoCache, true);
        }

        /// <summary>
        /// Separate cache for the availability variant. Its keys leave out the flight number, so
        /// its entries never share keys with ClassAndCabinInfoCache.
        /// </summary>
        private static ConcurrentDictionary<string, ClassAndCabinInfoRespDto> FlightClassAndCabinNameExtendedForAvailabilityCache { get; set; }

        /// <summary>
        /// Same guards as the extended lookup, but it passes storeFlightNumber false. Different
        /// flight numbers with the same carrier, class, code share, equipment, route and day
        /// therefore share one cached answer, and that answer comes from whichever flight number
        /// was asked first.
        /// </summary>
        public static ClassAndCabinInfoRespDto GetFlightClassAndCabinNameExtendedForAvailabilityDecoder(string vendorCode, string classCode, string flightNumber, string codeShareCarrier, string equipmentCode, string startPointCode,
            string startCountryCode, string startContinentName, string endPointCode, string endCountryCode, string endContinentName, DateTime flightDepartureDate)
        {
            if (string.IsNullOrEmpty(vendorCode) || string.IsNullOrEmpty(classCode))
            {
                return new ClassAndCabinInfoRespDto();
            }
            if (FlightClassAndCabinNameExtendedForAvailabilityCache == null)
            {
                FlightClassAndCabinNameExtendedForAvailabilityCache = new ConcurrentDictionary<string, ClassAndCabinInfoRespDto>();
            }

            return GetFlightClassAndCabinNameExtendedCommon(vendorCode, classCode, flightNumber, codeShareCarrier, equipmentCode, startPointCode,
            startCountryCode, startContinentName, endPointCode, endCountryCode, endContinentName, flightDepartureDate, FlightClassAndCabinNameExtendedForAvailabilityCache, false);
        }

        /// <summary>
        /// Builds a key from the request fields, returns a cached answer from the cache the caller
        /// passed in, and otherwise sends all fields to the service. The caller must pass a cache
        /// that is already created; this routine does not create one.
        /// </summary>
        private static ClassAndCabinInfoRespDto GetFlightClassAndCabinNameExtendedCommon(string carrier, string flightClass, string flightNumber, string codeShareCarrier, string equipmentCode, string startPointCode,
            string startCountryCode, string startContinentName, string endPointCode, string endCountryCode, string endContinentName, DateTime flightStartDate,
            ConcurrentDictionary<string, ClassAndCabinInfoRespDto> cacheToUse, bool storeFlightNumber)
        {
            // Fields are joined with ';', and null strings add nothing, so a missing field leaves
            // two separators side by side. The date uses the format ddMMyyyy (day, month,
            // four-digit year, no separators), so the time of day is dropped and two departures on
            // the same day share a key. A fixed en-US culture keeps the digits and calendar the
            // same whatever the thread culture is. The only difference between the two branches is
            // whether flightNumber appears after flightClass.
            string key = storeFlightNumber ? carrier + ';' + flightClass + ';' + flightNumber + ';' + codeShareCarrier + ';' +
                equipmentCode + ';' + startPointCode + ';' + startCountryCode + ';' + startContinentName + ';' + endPointCode + ';' + endCountryCode + ';' + endContinentName + ';' +
                flightStartDate.ToString("ddMMyyyy", new CultureInfo("en-US")) :
                carrier + ';' + flightClass + ';' + codeShareCarrier + ';' + equipmentCode + ';' + startPointCode + ';' + startCountryCode + ';' + startContinentName + ';' + endPointCode +
                    ';' + endCountryCode + ';' + endContinentName + ';' + flightStartDate.ToString("ddMMyyyy", new CultureInfo("en-US"));

            // A hit returns the shared cached record, not a copy.
            if (cacheToUse.ContainsKey(key))
            {
                return cacheToUse[key];
            }

            string path = "v1/EncodeDecode/Flight/GetClassAndCabinInfo";
            // Sends every field, flight number included, even for the availability variant whose
            // key leaves it out. The full DateTime is sent, not just the day used in the key.
            ClassAndCabinInfoReqDto qryParams = new ClassAndCabinInfoReqDto()
            {
                Carrier = carrier,
                FlightClass = flightClass,
                FlightStartDate = flightStartDate,
                FlightNumber = flightNumber,
                CodeShareCarrier = codeShareCarrier,
                EquipmentCode = equipmentCode,
                StartPointCode = startPointCode,
                StartCountryCode = startCountryCode,
                StartContinentName = startContinentName,
                EndPointCode = endPointCode,
                EndCountryCode = endCountryCode,
                EndContinentName = endContinentName
            };

            ClassAndCabinInfoRespDto ret = Pelvirio.ApplicationFramework.Shared.WebApiServices.WebApiComms.WebAPI_Get<ClassAndCabinInfoRespDto>(path, qryParams);
            if (!DisableCache)
            {
                // TryAdd on the cache passed in, so each public variant fills only its own
                // dictionary.
                cacheToUse.TryAdd(key, ret);
            }

            return ret;
        }

        /// <summary>
        /// Keyed by equipment code as given; lookups are case-sensitive.
        /// </summary>
        private static ConcurrentDictionary<string, EquipmentInfoRespDto> EquipmentInfoCache { get; set; }

        /// <summary>
        /// Returns a new, uncached, empty record for null or empty input.
        /// </summary>
        public static EquipmentInfoRespDto GetFlightEquipmentDecode(string equipmentCode)
        {
            if (string.IsNullOrEmpty(equipmentCode))
            {
                return new EquipmentInfoRespDto();
            }
            if (EquipmentInfoCache == null)
            {
                EquipmentInfoCache = new ConcurrentDictionary<string, EquipmentInfoRespDto>();
            }
            if (EquipmentInfoCache.ContainsKey(equipmentCode))
            {
                return EquipmentInfoCache[equipmentCode];
            }
            string path = "v1/EncodeDecode/Flight/GetEquipmentInfo";
            var qryParams = new { code = equipmentCode };
            EquipmentInfoRespDto ret = Pelvirio.ApplicationFramework.Shared.WebApiServices.WebApiComms.WebAPI_Get<EquipmentInfoRespDto>(path, qryParams);
            if (!DisableCache)
            {
                EquipmentInfoCache.TryAdd(equipmentCode, ret);
            }
            return ret;
        }

        /// <summary>
        /// Caches the decoded service name as a plain string, including a null answer.
        /// </summary>
        private static ConcurrentDictionary<string, string> FlightServiceDecodeCache { get; set; }

        /// <summary>
        /// Returns an empty string for null or empty input without calling the service.
        /// </summary>
        public static string GetFlightServiceDecode(string serviceCode)
        {
            if (string.IsNullOrEmpty(serviceCode))
            {
                return string.Empty;
            }
            if (FlightServiceDecodeCache == null)
            {
                FlightServiceDecodeCache = new ConcurrentDictionary<string, string>();
            }
            if (FlightServiceDecodeCache.ContainsKey(serviceCode))
            {
                return FlightServiceDecodeCache[serviceCode];
            }
            string path = "v1/EncodeDecode/Flight/GetFlightServiceName";
            var qryParams = new { code = serviceCode };
            string ret = WebApiComms.WebAPI_Get<string>(path, qryParams);
            if (!DisableCache)
            {
                FlightServiceDecodeCache.TryAdd(serviceCode, ret);
            }

            return ret;

        }
        /// <summary>
        /// Keyed by the code that was asked for. GetCityNameFromCityCode also scans its values by
        /// CityCode and creates it if needed.
        /// </summary>
        private static ConcurrentDictionary<string, IATAInfoRespDto> IATAInfoCache { get; set; }

        /// <summary>
        /// Returns a new, uncached, empty record for null or empty input. A city code passed in by
        /// GetCityNameFromCityCode is stored here under that code just like any IATA code.
        /// </summary>
        public static IATAInfoRespDto GetIATAInfoFromIATACode(string iataCode)
        {
            if (string.IsNullOrEmpty(iataCode))
            {
                return new IATAInfoRespDto();
            }
            if (IATAInfoCache == null)
            {
                IATAInfoCache = new ConcurrentDictionary<string, IATAInfoRespDto>();
            }
            // Checked before the service call, so a code that GetCityNameFromCityCode routed here
            // earlier is found even when the value scan misses it.
            if (IATAInfoCache.ContainsKey(iataCode))
            {
                return IATAInfoCache[iataCode];
            }

            string path = "v1/EncodeDecode/Iata/GetIATAInfo";
            var qryParams = new { code = iataCode };
            IATAInfoRespDto ret = Pelvirio.ApplicationFramework.Shared.WebApiServices.WebApiComms.WebAPI_Get<IATAInfoRespDto>(path, qryParams);
            if (!DisableCache)
            {
                IATAInfoCache.TryAdd(iataCode, ret);
            }
            return ret;
        }

        /// <summary>
        /// Finds a city name first by scanning cached IATA records whose CityCode matches. Only if
        /// none match does it ask GetIATAInfoFromIATACode with the city code itself and return that
        /// record's CityName.
        /// </summary>
        public static string GetCityNameFromCityCode(string cityCode)
        {
            if (string.IsNullOrEmpty(cityCode))
            {
                return string.Empty;
            }
            // It must exist before the scan below, which runs ahead of GetIATAInfoFromIATACode's
            // own check.
            if (IATAInfoCache == null)            // this cache implements better use of the cache (save repeated calls to get iata/city codes, when the code is already present.
            {
                IATAInfoCache = new ConcurrentDictionary<string, IATAInfoRespDto>();
            }

            // Ordinal, case-sensitive match. For example, if airport "AAA" is cached with CityCode
            // "CCC", asking for "CCC" returns that record's CityName without a call. If several
            // records share the city, FirstOrDefault takes whichever is enumerated first.
            var findCity = IATAInfoCache.Values.Where(ic => ic.CityCode == cityCode).FirstOrDefault();      // saves repeated calls to find city info for the same city code
            if (findCity != null)
            {
                return findCity.CityName;
            }

            // Can return null if the service answer has no CityName. The input is non-empty here,
            // so the blank guard in the called method is not hit.
            return GetIATAInfoFromIATACode(cityCode).CityName;              
        }

        /// <summary>
        /// Holds names only and is kept apart from IATAInfoCache, so a code decoded by
        /// GetIATAInfoFromIATACode still costs one call here.
        /// </summary>
        private static ConcurrentDictionary<string, string> IATANamefromIATACodeCache { get; set; }

        /// <summary>
        /// Returns an empty string for null or empty input; otherwise it caches whatever string the
        /// GetIATAName endpoint returns.
        /// </summary>
        public static string GetIATANamefromIATACode(string iataCode)
        {
            if (string.IsNullOrEmpty(iataCode))
            {
                return string.Empty;
            }
            if (IATANamefromIATACodeCache == null)
            {
                IATANamefromIATACodeCache = new ConcurrentDictionary<string, string>();
            }
            if (IATANamefromIATACodeCache.ContainsKey(iataCode))
            {
                return IATANamefromIATACodeCache[iataCode];
            }

            string path = "v1/EncodeDecode/Iata/GetIATAName";
            var qryParams = new { code = iataCode };
            string ret = WebApiComms.WebAPI_Get<string>(path, qryParams);
            if (!DisableCache)
            {
                IATANamefromIATACodeCache.TryAdd(iataCode, ret);
            }
            return ret;

        }

        /// <summary>
        /// Keys are two-letter codes from service answers, or the input itself when an answer has
        /// no TwoLetterCode.
        /// </summary>
        private static ConcurrentDictionary<string, CountryInfoRespDto> CountryInfoCache { get; set; }

        /// <summary>
        /// Takes a two- or three-letter code. It tries a case-insensitive key lookup, then a scan
        /// of cached values by ThreeLetterCode, then the service. Returns a new, uncached, empty
        /// record for null or empty input.
        /// </summary>
        public static CountryInfoRespDto GetCountryInformation(string countryTwoOrThreeLetterCode)
        {
            if (string.IsNullOrEmpty(countryTwoOrThreeLetterCode))
            {
                return new CountryInfoRespDto();
            }
            if (CountryInfoCache == null)
            {
                // The comparer is set only when the dictionary is created, and makes "gb" and "GB"
                // the same key.
                CountryInfoCache = new ConcurrentDictionary<string, CountryInfoRespDto>(StringComparer.OrdinalIgnoreCase);
            }
            // A three-letter input usually misses here, because answers that carry a TwoLetterCode
            // are stored under that code rather than under the input.
            if (CountryInfoCache.ContainsKey(countryTwoOrThreeLetterCode))
            {
                return CountryInfoCache[countryTwoOrThreeLetterCode];
            }

            // Inputs of length one or two skip the scan, because a two-letter code can only be
            // found as a key.
            if (countryTwoOrThreeLetterCode.Length > 2)                    // this cache implements better use of the cache (save repeated calls to get country codes, when the code is already present.
            {
                // Unlike the key lookup, this comparison is ordinal and case-sensitive, so a
                // three-letter input that differs in case from the cached ThreeLetterCode misses
                // and goes to the service.
                var findCountry = CountryInfoCache.Values.Where(c => c.ThreeLetterCode == countryTwoOrThreeLetterCode).FirstOrDefault();      // saves repeated calls to find country info for the same country code
                if (findCountry != null)
                {
                    return findCountry;
                }
            }

            // The query string is built into the path, not passed as a parameter object. Only a
            // length of exactly 2 picks the two-letter parameter; lengths of 1, 3 or more all go
            // as the three-letter code.
            CountryInfoRespDto ret = WebApiComms.WebAPI_Get<CountryInfoRespDto>(((countryTwoOrThreeLetterCode.Length == 2)
                ? "v1/EncodeDecode/Iata/GetCountryInfo?countryTwoLetterCode="
                : "v1/EncodeDecode/Iata/GetCountryInfo?countryThreeLetterCode=")
                + countryTwoOrThreeLetterCode);
            if (!DisableCache)
            {
                // When the answer has no TwoLetterCode, the input becomes the key and repeats hit
                // it. Otherwise the input is not stored as a key at all.
                if (string.IsNullOrEmpty(ret.TwoLetterCode))
                {
                    CountryInfoCache.TryAdd(countryTwoOrThreeLetterCode, ret);
                }
                else
                {
                    // An alias that resolves to an already cached country (e.g. "UK" to "GB")
                    // replaces that entry.
                    CountryInfoCache[ret.TwoLetterCode] = ret;
                }
            }
            // The caller gets this fresh answer even when the indexer just stored it over an older
            // entry.
            return ret;
        }

        /// <summary>
        /// Stores the whole chain record once, so short-name and long-name requests share one entry
        /// and one call.
        /// </summary>
        private static ConcurrentDictionary<string, HotelChainInfoRespDto> HotelChainInfoCache { get; set; }

        /// <summary>
        /// Returns ShortName when returnLongName is false and LongName when it is true. Returns an
        /// empty string for null or empty input.
        /// </summary>
        public static string GetHotelVendorName(string chainCode, bool returnLongName)
        {
            if (string.IsNullOrEmpty(chainCode))
            {
                return string.Empty;
            }
            if (HotelChainInfoCache == null)
            {
                HotelChainInfoCache = new ConcurrentDictionary<string, HotelChainInfoRespDto>();
            }
            // The cached record is read again by the indexer in the branch below.
            if (HotelChainInfoCache.ContainsKey(chainCode))
            {
                if (!returnLongName)
                {
                    return HotelChainInfoCache[chainCode].ShortName;
                }
                else
                {
                    return HotelChainInfoCache[chainCode].LongName;
                }
            }

            // On a miss, one call fetches the record that serves both name forms.
            string path = "v1/EncodeDecode/Hotel/GetHotelChainInfo";
            var qryParams = new { code = chainCode };
            HotelChainInfoRespDto respDto = Pelvirio.ApplicationFramework.Shared.WebApiServices.WebApiComms.WebAPI_Get<HotelChainInfoRespDto>(path, qryParams);
            if (!DisableCache)
            {
                HotelChainInfoCache.TryAdd(chainCode, respDto);
            }

            if (!returnLongName)
            {
                return respDto.ShortName;
            }
            else
            {
                return respDto.LongName;
            }
        }

        /// <summary>
        /// Keyed by code type and code, so the same code under two types gives two entries.
        /// </summary>
        private static ConcurrentDictionary<string, string> HotelCodeNameCache { get; set; }

        /// <summary>
        /// Both codeType and code must be non-empty, otherwise it returns an empty string. The key
        /// puts the type first: type "A" and code "1" give "A;1".
        /// </summary>
        public static string GetHotelCodeName(string codeType, string code)
        {
            if (string.IsNullOrEmpty(codeType) || string.IsNullOrEmpty(code))
            {
                return string.Empty;
            }

            if (HotelCodeNameCache == null)
            {
                HotelCodeNameCache = new ConcurrentDictionary<string, string>();
            }

            string key = codeType + ';' + code;
            if (HotelCodeNameCache.ContainsKey(key))
            {
                return HotelCodeNameCache[key];
            }
            string path = "v1/EncodeDecode/Hotel/GetHotelCodeName";
            // Parameter order in the anonymous object does not change the cache key, which is
            // fixed above.
            var qryParams = new { code = code, codeType = codeType };
            string ret = Pelvirio.ApplicationFramework.Shared.WebApiServices.WebApiComms.WebAPI_Get<string>(path, qryParams);
            if (!DisableCache)
            {
                HotelCodeNameCache.TryAdd(key, ret);
            }

            return ret;
        }
        /// <summary>
        /// Like the hotel chain cache, one record per vendor code serves both name lengths.
        /// </summary>
        private static ConcurrentDictionary<string, CarVendorInfoRespDto> CarVendorInfoCache { get; set; }

        /// <summary>
        /// Returns an empty string for null or empty input; otherwise it picks LongName or
        /// ShortName from the cached or fetched record.
        /// </summary>
        public static string GetCarVendorName(string vendorCode, bool returnLongName)
        {
            if (string.IsNullOrEmpty(vendorCode))
            {
                return string.Empty;
            }
            if (CarVendorInfoCache == null)
            {
                CarVendorInfoCache = new ConcurrentDictionary<string, CarVendorInfoRespDto>();
            }
            if (CarVendorInfoCache.ContainsKey(vendorCode))
            {
                return returnLongName ? CarVendorInfoCache[vendorCode].LongName : CarVendorInfoCache[vendorCode].ShortName;
            }

            string path = "v1/EncodeDecode/Car/GetCarVendorInfo";
            var qryParams = new { code = vendorCode };
            CarVendorInfoRespDto respDto = Pelvirio.ApplicationFramework.Shared.WebApiServices.WebApiComms.WebAPI_Get<CarVendorInfoRespDto>(path, qryParams);
            if (!DisableCache)
            {
                CarVendorInfoCache.TryAdd(vendorCode, respDto);
            }
            return returnLongName ? respDto.LongName : respDto.ShortName;

        }
        /// <summary>
        /// Get decoded car description from a 4 character code
        /// </summary>
        /// <param name="code">4 character ACRISS type code</param>
        /// <returns>string - decoded description</returns>
        public static string GetCarDescriptionFromFullCode(string code)
        {
            return GetCarCodeName(code, "CarFullCode");
        }
        /// <summary>
        /// Get decoded car description from the first character of a 4 character code
        /// </summary>
        /// <param name="code">First character of 4 character ACRISS type code</param>
        /// <returns>string - decoded description</returns>
        public static string GetCarDescriptionFromFirstCharacterOfCode(string code)
        {
            return GetCarCodeName(code, "CarFirstCode");
        }
        /// <summary>
        /// Get decoded car description from the second character of a 4 character code
        /// </summary>
        /// <param name="code">Second character of 4 character ACRISS type code</param>
        /// <returns>string - decoded description</returns>
        public static string GetCarDescriptionFromSecondCharacterOfCode(string code)
        {
            return GetCarCodeName(code, "CarSecondCode");
        }
        /// <summary>
        /// Get decoded car description from the third character of a 4 character code
        /// </summary>
        /// <param name="code">Third character of 4 character ACRISS type code</param>
        /// <returns>string - decoded description</returns>
        public static string GetCarDescriptionFromThirdCharacterOfCode(string code)
        {
            return GetCarCodeName(code, "CarThirdCode");
        }
        /// <summary>
        /// Get decoded car description from the fourth character of a 4 character code
        /// </summary>
        /// <param name="code">Fourth character of 4 character ACRISS type code</param>
        /// <returns>string - decoded description</returns>
        public static string GetCarDescriptionFromFourthCharacterOfCode(string code)
        {
            return GetCarCodeName(code, "CarFourthCode");
        }
        /// <summary>
        /// Get meaning of a car equipment code
        /// </summary>
        /// <param name="code">Equipment code</param>
        /// <returns>string - decoded equipment type name</returns>
        public static string GetCarEquipmentName(string code)
        {
            return GetCarCodeName(code, "CarEquipment");
        }
        /// <summary>
        /// Get meaning of a car location code
        /// </summary>
        /// <param name="code">Location code</param>
        /// <returns>string - decoded location type name</returns>
        public static string GetCarLocationName(string code)
        {
           return GetCarCodeName(code, "CarLocation");
        }
        /// <summary>
        /// Get the decosding of a singlur rate code (DAY, WEEK, HOUR etc)
        /// </summary>
        /// <param name="code">Rate code</param>
        /// <returns>string - decoded rate type name</returns>
        public static string GetCarRateSingularName(string code)
        {
            return GetCarCodeName(code, "CarRateName");
        }
        /// <summary>
        /// Get a decoding of a car rate category code
        /// </summary>
        /// <param name="code">Rate category code</param>
        /// <returns>string - decoded rate category name</returns>
        public static string GetCarRateCategoryName(string code)
        {
            return GetCarCodeName(code, "CarRateCategory");
        }
        /// <summary>
        /// Get a decoding of a car rate type code
        /// </summary>
        /// <param name="code">Car rate type code</param>
        /// <returns>string - decoded rate type name</returns>
        public static string GetCarRateTypeName(string code)
        {
            return GetCarCodeName(code, "CarRateType");
        }

        /// <summary>
        /// Shared by all car code wrappers above; keys carry the code type, so equal codes of
        /// different types do not collide.
        /// </summary>
        private static ConcurrentDictionary<string, string> CarDescriptionCache { get; set; }
        /// <summary>
        /// Get a decoding of a car code
        /// </summary>
        /// <param name="code">Code to decode</param>
        /// <param name="codeType">Type of code sent (see comments for possible types)</param>
        /// <returns>string - decoded description</returns>
        public static string GetCarCodeName(string code, string codeType)
        {
            if (string.IsNullOrEmpty(code))
            {
                return string.Empty;
            }

            // The key is built before the cache exists, which is fine because it is only a string.
            string key = codeType + ';' + code;
            if (CarDescriptionCache == null)
            {
                CarDescriptionCache = new ConcurrentDictionary<string, string>();
            }
            if (CarDescriptionCache.ContainsKey(key))
            {
                return CarDescriptionCache[key];
            }

            string path = "v1/EncodeDecode/Car/GetCarTypeName";
            var qryParams = new { code = code, codeType = codeType };
            // Every wrapper calls this one endpoint, and the code type tells the service which
            // table to use.
            string ret = Pelvirio.ApplicationFramework.Shared.WebApiServices.WebApiComms.WebAPI_Get<string>(path, qryParams);
            if (!DisableCache)
            {
                CarDescriptionCache.TryAdd(key, ret);
            }
            return ret;
        }
        /// <summary>
        /// Keyed by rail vendor code, case-sensitive.
        /// </summary>
        private static ConcurrentDictionary<string, RailVendorInfoRespDto> RailVendorInfoCache { get; set; }
        /// <summary>
        /// Decode rail vendor name
        /// </summary>
        /// <param name="vendorCode">Vendor code</param>
        /// <returns>RailVendorInfoRespDto - decoded rail vendor info</returns>
        public static RailVendorInfoRespDto GetRailVendorInfo(string vendorCode)
        {
            // Like GetCarrierInfo, a blank input returns a new record that echoes the input, here
            // in VendorCode, but the check is IsNullOrEmpty, so whitespace-only codes still go to
            // the service.
            if (string.IsNullOrEmpty(vendorCode))
            {
                return new RailVendorInfoRespDto() { VendorCode = vendorCode };
            }
            if (RailVendorInfoCache == null)
            {
                RailVendorInfoCache = new ConcurrentDictionary<string, RailVendorInfoRespDto>();
            }
            if (RailVendorInfoCache.ContainsKey(vendorCode))
            {
                return RailVendorInfoCache[vendorCode];
            }
            string path = "v1/EncodeDecode/Rail/GetRailVendorInfo";
            var qryParams = new { code = vendorCode };
            RailVendorInfoRespDto ret = Pelvirio.ApplicationFramework.Shared.WebApiServices.WebApiComms.WebAPI_Get<RailVendorInfoRespDto>(path, qryParams);
            if (!DisableCache)
            {
                RailVendorInfoCache.TryAdd(vendorCode, ret);
            }
            return ret;

        }

        /// <summary>
        /// Keyed by the station code as given.
        /// </summary>
        private static ConcurrentDictionary<string, AmtrakStationInfoRespDto> AmtrakStationInfoCache { get; set; }
        /// <summary>
        /// Decode rail station info
        /// </summary>
        /// <param name="amtrakCode">Amtrak code</param>
        /// <returns>AmtrakStationInfoRespDto - decoded amtrak code info</returns>
        public static AmtrakStationInfoRespDto GetAmtrakStationInfo(string amtrakCode)
        {
            // Returns a new, uncached record that echoes the null or empty input in AmtrakCode.
            if (string.IsNullOrEmpty(amtrakCode))
            {
                return new AmtrakStationInfoRespDto() { AmtrakCode = amtrakCode };
            }
            if (AmtrakStationInfoCache == null)
            {
                AmtrakStationInfoCache = new ConcurrentDictionary<string, AmtrakStationInfoRespDto>();
            }
            if (AmtrakStationInfoCache.ContainsKey(amtrakCode))
            {
                return AmtrakStationInfoCache[amtrakCode];
            }
            string path = "v1/EncodeDecode/Rail/GetAmtrakStationInfo";
            var qryParams = new { code = amtrakCode };
            AmtrakStationInfoRespDto ret = Pelvirio.ApplicationFramework.Shared.WebApiServices.WebApiComms.WebAPI_Get<AmtrakStationInfoRespDto>(path, qryParams);
            if (!DisableCache)
            {
                AmtrakStationInfoCache.TryAdd(amtrakCode, ret);
            }
            return ret;

        }
        /// <summary>
        /// Keys put the status code first and then the code type.
        /// </summary>
        private static ConcurrentDictionary<string, StatusInfoRespDto> StatusInfoCache { get; set; }

        /// <summary>
        /// Only statusCode is checked, so a null codeType gives a key ending in ';' and is still
        /// sent to the service. Returns a new, uncached, empty record for blank status codes.
        /// </summary>
        public static StatusInfoRespDto GetStatusInfo(string statusCode, string codeType)
        {
            if (string.IsNullOrEmpty(statusCode))
            {
                return new StatusInfoRespDto();
            }

            if (StatusInfoCache == null)
            {
                StatusInfoCache = new ConcurrentDictionary<string, StatusInfoRespDto>();
            }
            string key = statusCode + ';' + codeType;
            if (StatusInfoCache.ContainsKey(key))
            {
                return StatusInfoCache[key];
            }
            string path = "v1/EncodeDecode/Codes/GetStatusInfo";
            var qryParams = new { statusCode = statusCode, codeType = codeType };
            StatusInfoRespDto ret = Pelvirio.ApplicationFramework.Shared.WebApiServices.WebApiComms.WebAPI_Get<StatusInfoRespDto>(path, qryParams);
            if (!DisableCache)
            {
                StatusInfoCache.TryAdd(key, ret);
            }
            return ret;
        }

        /// <summary>
        /// Holds plain meal names. It is separate from the SSR records that GetSSRName_Meal caches
        /// under "code;MEAL".
        /// </summary>
        private static ConcurrentDictionary<string, string> MealNameCache { get; set; }
        /// <summary>
        /// Returns an empty string for null or empty input; otherwise it caches the name the
        /// GetMealName endpoint returns.
        /// </summary>
        public static string GetMealName(string mealCode)
        {
            if (string.IsNullOrEmpty(mealCode))
            {
                return string.Empty;
            }
            if (MealNameCache == null)
            {
                MealNameCache = new ConcurrentDictionary<string, string>();
            }
            if (MealNameCache.ContainsKey(mealCode))
            {
                return MealNameCache[mealCode];
            }
            string path = "v1/EncodeDecode/Codes/GetMealName";
            var qryParams = new { code = mealCode };
            string ret = WebApiComms.WebAPI_Get<string>(path, qryParams);
            if (!DisableCache)
            {
                MealNameCache.TryAdd(mealCode, ret);
            }
            return ret;
        }

        /// <summary>
        /// Keys combine the seat code and the GDS filter.
        /// </summary>
        private static ConcurrentDictionary<string, string> SeatAttributeNameCache { get; set; }

        /// <summary>
        /// The default "ALL" becomes part of the key, so leaving the argument out and passing "ALL"
        /// share one entry. For example, seat code "W" with the default gives the key "W;ALL".
        /// </summary>
        public static string GetSeatAttributeCharacteristicName(string seatCode, string specificGDS = "ALL")
        {
            if (string.IsNullOrEmpty(seatCode))
            {
                return string.Empty;
            }
            if (SeatAttributeNameCache == null)
            {
                SeatAttributeNameCache = new ConcurrentDictionary<string, string>();
            }
            string key = seatCode + ';' + specificGDS;
            if (SeatAttributeNameCache.ContainsKey(key))
            {
                return SeatAttributeNameCache[key];
            }
            string path = "v1/EncodeDecode/Codes/GetSeatAttributeName";
            // The GDS value goes to the service as `gds`.
            var qryParams = new { code = seatCode, gds = specificGDS };
            string ret = Pelvirio.ApplicationFramework.Shared.WebApiServices.WebApiComms.WebAPI_Get<string>(path, qryParams);
            if (!DisableCache)
            {
                SeatAttributeNameCache.TryAdd(key, ret);
            }
            return ret;
        }

        /// <summary>
        /// Keys combine the SSR code and the code type.
        /// </summary>
        private static ConcurrentDictionary<string, SSRInfoRespDto> SSRInfoCache { get; set; }

        /// <summary>
        /// Only ssrCode is checked for blank; a null codeType is sent and keyed as an empty
        /// segment. Returns a new, uncached, empty record for a blank code.
        /// </summary>
        public static SSRInfoRespDto GetSSRName(string ssrCode, string codeType)
        {
            if (string.IsNullOrEmpty(ssrCode))
            {
                return new SSRInfoRespDto();
            }

            if (SSRInfoCache == null)
            {
                SSRInfoCache = new ConcurrentDictionary<string, SSRInfoRespDto>();
            }
            string key = ssrCode + ';' + codeType;
            if (SSRInfoCache.ContainsKey(key))
            {
                return SSRInfoCache[key];
            }
            string path = "v1/EncodeDecode/Codes/GetSSRInfo";
            var qryParams = new { code = ssrCode, codeType = codeType };
            SSRInfoRespDto ret = Pelvirio.ApplicationFramework.Shared.WebApiServices.WebApiComms.WebAPI_Get<SSRInfoRespDto>(path, qryParams);
            if (!DisableCache)
            {
                SSRInfoCache.TryAdd(key, ret);
            }
            return ret;
        }

        /// <summary>
        /// This method is used to save the number of parameters passed, when the purpose is to locate meals.
        /// </summary>
        /// <param name="code">The Meal code to lookup.</param>
        /// <returns>SSRInfoRespDto describing the meal.</returns>
        public static SSRInfoRespDto GetSSRName_Meal(string code)
        {
            // Goes through the same cache as every other GetSSRName call, so the key is the code
            // followed by ";MEAL".
            return GetSSRName(code, "MEAL");
        }

        /// <summary>
        /// Null means the non-meal list has not been loaded.
        /// </summary>
        private static List<SSRInfoRespDto> AllSSRInfoCache_NotMeals { get; set; }

        /// <summary>
        /// Loads the list once. Returns the cached list instance to every caller, so changes a
        /// caller makes are seen by later callers. A null answer leaves the property null, so the
        /// next call asks the service again. With DisableCache set, every call fetches unless an
        /// earlier call already stored the list.
        /// </summary>
        public static List<SSRInfoRespDto> GetAllSSRCodes()
        {
            if (AllSSRInfoCache_NotMeals == null)
            {
                string path = "v1/EncodeDecode/Codes/GetAllSSRInfo";
                // The meal lookup below calls the same endpoint and differs only in the filter
                // name: notCodeType here, codeType there.
                var qryParams = new { notCodeType = "MEAL" };
                List<SSRInfoRespDto> ret = Pelvirio.ApplicationFramework.Shared.WebApiServices.WebApiComms.WebAPI_Get<List<SSRInfoRespDto>>(path, qryParams);
                if (!DisableCache)
                {
                    // Assigned before returning, so this caller gets the same instance later
                    // callers will get.
                    AllSSRInfoCache_NotMeals = ret;
                    return AllSSRInfoCache_NotMeals;
                }
                else
                {
                    return ret;
                }
            }
            else
            {
                return AllSSRInfoCache_NotMeals;
            }
        }

        /// <summary>
        /// Null means the meal list has not been loaded; it is kept apart from the non-meal list.
        /// </summary>
        private static List<SSRInfoRespDto> AllSSRInfoCache_Meals { get; set; }

        /// <summary>
        /// Loads and shares the meal SSR list the same way GetAllSSRCodes handles the non-meal
        /// list.
        /// </summary>
        public static List<SSRInfoRespDto> GetAllSSRCodes_Meals()
        {
            if (AllSSRInfoCache_Meals == null)
            {
                string path = "v1/EncodeDecode/Codes/GetAllSSRInfo";
                var qryParams = new { codeType = "MEAL" };
                List<SSRInfoRespDto> ret = Pelvirio.ApplicationFramework.Shared.WebApiServices.WebApiComms.WebAPI_Get<List<SSRInfoRespDto>>(path, qryParams);
                if (!DisableCache)
                {
                    AllSSRInfoCache_Meals = ret;
                    return AllSSRInfoCache_Meals;
                }
                else
                {
                    return ret;
                }
            }
            else
            {
                return AllSSRInfoCache_Meals;
            }
        }

        /// <summary>
        /// Keys combine the OTA code and the code type.
        /// </summary>
        private static ConcurrentDictionary<string, OTAInfoRespDto> OTACodeCache { get; set; }

        /// <summary>
        /// Returns a new, uncached, empty record for a blank code; codeType is not checked and may
        /// be null.
        /// </summary>
        public static OTAInfoRespDto GetOTACodeDecode(string otaCode, string codeType)
        {
            if (string.IsNullOrEmpty(otaCode))
            {
                return new OTAInfoRespDto();
            }

            if (OTACodeCache == null)
            {
                OTACodeCache = new ConcurrentDictionary<string, OTAInfoRespDto>();
            }
            string key = otaCode + ';' + codeType;
            if (OTACodeCache.ContainsKey(key))
            {
                return OTACodeCache[key];
            }
            string path = "v1/EncodeDecode/Codes/GetOTAInfo";
            var qryParams = new { code = otaCode, codeType = codeType };
            OTAInfoRespDto ret = Pelvirio.ApplicationFramework.Shared.WebApiServices.WebApiComms.WebAPI_Get<OTAInfoRespDto>(path, qryParams);
            if (!DisableCache)
            {
                OTACodeCache.TryAdd(key, ret);
            }
            return ret;
        }

        /// <summary>
        /// Holds int values, so a cached entry can never be null.
        /// </summary>
        private static ConcurrentDictionary<string, int> CurrencyDecimalPlacesCache { get; set; }

        /// <summary>
        /// Returns 2 for a null or empty code without calling the service or caching anything. Any
        /// other code returns whatever int the service gives and caches it, zero included.
        /// </summary>
        public static int GetDecimalPlacesFromCurrencyCode(string currencyCode)
        {
            if (string.IsNullOrEmpty(currencyCode))
            {
                return 2;
            }

            if (CurrencyDecimalPlacesCache == null)
            {
                CurrencyDecimalPlacesCache = new ConcurrentDictionary<string, int>();
            }

            if (CurrencyDecimalPlacesCache.ContainsKey(currencyCode))
            {
                return CurrencyDecimalPlacesCache[currencyCode];
            }

            string path = "v1/EncodeDecode/Misc/GetCurrencyDecimalPlaces";
            var qryParams = new { code = currencyCode };
            // The result is taken as a value type, so the cache stores whatever int comes back.
            int ret = Pelvirio.ApplicationFramework.Shared.WebApiServices.WebApiComms.WebAPI_Get<int>(path, qryParams);
            if (!DisableCache)
            {
                CurrencyDecimalPlacesCache.TryAdd(currencyCode, ret);
            }
            return ret;

        }

        /// <summary>
        /// Null means the title list has not been loaded yet.
        /// </summary>
        private static List<string> PassengerTitlesCache { get; set; }

        /// <summary>
        /// Loads the list once through the overload that takes no query parameters and returns the
        /// same shared instance afterwards. A null answer is retried on the next call.
        /// </summary>
        public static List<string> GetPassengerTitles()
        {
            if (PassengerTitlesCache == null)
            {
                string path = "v1/EncodeDecode/Misc/GetPassengerTitles";
                List<string> ret = Pelvirio.ApplicationFramework.Shared.WebApiServices.WebApiComms.WebAPI_Get<List<string>>(path);
                if (!DisableCache)
                {
                    PassengerTitlesCache = ret;
                    return PassengerTitlesCache;
                }
                else
                {
                    return ret;
                }
            }
            else
            {
                return PassengerTitlesCache;
            }
        }

        /// <summary>
        /// Null means the time zone list has not been loaded yet.
        /// </summary>
        private static List<TimeZoneInfoRespDto> TimeZoneInfoCache { get; set; }

        /// <summary>
        /// Loads the list once like GetPassengerTitles and returns the shared instance. With
        /// DisableCache set and nothing cached yet, every call fetches again.
        /// </summary>
        public static List<TimeZoneInfoRespDto> GetAllTimeZones()
        {
            if (TimeZoneInfoCache == null)
            {
                string path = "v1/EncodeDecode/Misc/GetAllTimeZones";
                List<TimeZoneInfoRespDto> ret = Pelvirio.ApplicationFramework.Shared.WebApiServices.WebApiComms.WebAPI_Get<List<TimeZoneInfoRespDto>>(path);
                if (!DisableCache)
                {
                    TimeZoneInfoCache = ret;
                    return TimeZoneInfoCache;
                }
                else
                {
                    return ret;
                }
            }
            else
            {
                return TimeZoneInfoCache;
            }
        }

    }
}
