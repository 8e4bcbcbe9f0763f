/*
 * Represents a supplier identified by a code and a VendorType, resolving its display name and, for
 * flight, airline and rail vendors, carrier details on first use. Name picks the lookup by type:
 * hotel and car-like types call their own name decoders with the GetLongName flag, other
 * non-flight types reuse the code, and flight, airline and rail go through Populate. Populate
 * fills every detail field from one carrier or rail lookup and sets HasPopulated, so the detail
 * getters do not call the decoder again.
 */
using System.Threading;
using Pelvirio.ApplicationFramework.Shared.WebApiServices;
using DalmeVia.EncodeDecode;

namespace Pelvirio.ApplicationFramework.Models.General
{
    public class Vendor : BaseModel
    {
        private string _code;
        private string _name;
        private string _hostingVendorCode;
        private string _ticketingCode;
        private string _baggageLink;
        private string _checkinLink;
        private string _airlineCountry;
        private string _logoGuid;
        private string _vendorTypeFromSOA;

        public enum VendorType
        {
            Flight,
            Hotel,
            Car,
            Rail,
            Other,
            Rental,
            Operating,
            None,
            Undefined,
            Tour,
            Supplier,
            Airline
        }

        public Vendor()
        {
            Type = VendorType.Flight;
        }

        /// <summary>
        /// The code is derived from the ticketing code by the decoder and written straight to
        /// _code, skipping the "YES" check in the Code setter; a later Populate replaces
        /// _ticketingCode with the value from the carrier lookup.
        /// </summary>
        public Vendor(string ticketingcode)
        {
            Type = VendorType.Flight;
            _ticketingCode = ticketingcode;
            _code = Decoders.GetFlightVendorCodeFromTicketingCode(ticketingcode);
        }

        public Vendor(string code, VendorType type, bool getLongName = false)
        {
            Code = code;
            Type = type;
            GetLongName = getLongName;
        }

        public string Code
        {
            get { return _code; }
            set
            {
                // A code of "YES" in any letter case presets the name to "Yes", which keeps Name
                // from running a lookup; writing _name directly also skips the title-casing in the
                // Name setter.
                if (value != null &&
                    value.Equals("YES", System.StringComparison.OrdinalIgnoreCase))
                {
                    _name = "Yes";
                }
                _code = value;
            }
        }

        /// <summary>
        /// Passed only to the hotel and car name decoders; flight, airline and rail names come from
        /// Populate and ignore it.
        /// </summary>
        public bool GetLongName { get; set; }

        public string Name
        {
            get
            {
                if (!string.IsNullOrEmpty(Code) && string.IsNullOrEmpty(_name))
                {

                    // If Populate has already run for this instance and left the name empty, the
                    // flight, airline and rail cases return that empty value without a new lookup.
                    switch (Type)
                    {
                        case VendorType.Flight:
                        case VendorType.Airline:
                            Populate();
                            break;
                        case VendorType.Hotel:
                            _name = Decoders.GetHotelVendorName(Code, GetLongName);
                            break;
                        case VendorType.Car:
                        case VendorType.Rental:
                        case VendorType.Supplier:
                            _name = Decoders.GetCarVendorName(Code, GetLongName);
                            break;
                        case VendorType.Rail:
                            Populate();
                            break;
                        // Other vendor types show their code as the name.
                        default:
                            _name = Code;
                            break;
                    }
                }
                return _name;
            }

            set
            {
                // Names are lower-cased and then title-cased with the current thread's culture, so
                // "BLUE SKY AIR" is stored as "Blue Sky Air"; null or empty is kept as given,
                // which lets the getter look the name up again.
                _name = string.IsNullOrEmpty(value) ? value : Thread.CurrentThread.CurrentCulture.TextInfo.ToTitleCase(value.ToLower());
            }
        }

        public string HostingVendorCode
        {
            get
            {
                if (string.IsNullOrEmpty(_hostingVendorCode))
                {
                    Populate();
                }

                return _hostingVendorCode;
            }
        }

        public string TicketingCode
        {
            get
            {
                if (string.IsNullOrEmpty(_ticketingCode))
                {
                    Populate();
                }
                
                return _ticketingCode;
            }
            // A ticketing code set here is replaced if a later read of Name or a detail property
            // triggers Populate.
            set { _ticketingCode = value; }
        }

        public string BaggageLink
        {
            get
            {
                if (string.IsNullOrEmpty(_baggageLink))
                {
                    Populate();
                }

                return _baggageLink;
            }
        }

        public string CheckInLink
        {

            get
            {
                if (string.IsNullOrEmpty(_checkinLink))
                {
                    Populate();
                }

                return _checkinLink;
            }
        }

        public string AirlineCountry
        {
            get
            {
                if (string.IsNullOrEmpty(_airlineCountry))
                {
                    Populate();
                }

                return _airlineCountry;
            }
        }

        public string LogoGuid
        {
            get
            {
                if (string.IsNullOrEmpty(_logoGuid))
                {
                    Populate();
                }

                return _logoGuid;
            }
        }

        public string VendorTypeFromSOA
        {
            get
            {
                if (string.IsNullOrEmpty(_vendorTypeFromSOA))
                {
                    Populate();
                }

                return _vendorTypeFromSOA;
            }
        }

        public VendorType Type { get; set; }

        private bool HasPopulated { get; set; }

        private void Populate()
        {
            // Runs at most once, and only for flight (airline) or rail vendors that have a code. For
            // hotel and car vendors the detail getters stay empty.
            if (HasPopulated || string.IsNullOrEmpty(Code) || (Type != VendorType.Flight && Type != VendorType.Airline && Type != VendorType.Rail))
            {
                return;
            }
            
            if (Type != VendorType.Rail)
            {
                var response = Decoders.GetCarrierInfo(Code);

                // A name already set by the caller is kept; only the detail fields below are
                // overwritten.
                if (string.IsNullOrEmpty(_name))
                {
                    _name = response.CarrierName;
                }

                _hostingVendorCode = response.HostVendorCode;

                _ticketingCode = response.AirlineTicketCode;

                _baggageLink = response.AirlineBaggageLink;
                
                _airlineCountry = response.AirlineCountry;
                
                _checkinLink = response.AirlineCheckinLink;

                _vendorTypeFromSOA = response.CarrierType;

                _logoGuid = response.LogoGuid;
            }
            else
            {
                // The rail lookup has no host vendor code, so HostingVendorCode stays unset for
                // rail vendors and its getter returns that empty value once HasPopulated is true.
                var response = Decoders.GetRailVendorInfo(Code);

                if (string.IsNullOrEmpty(_name))
                {
                    _name = response.VendorName;
                }

                _ticketingCode = response.IATATicketCode;

                _baggageLink = response.RailBaggageLink;

                _checkinLink = response.RailCheckinLink;

                _airlineCountry = response.RailwayCountry;

                _vendorTypeFromSOA = response.VendorType;

                _logoGuid = response.LogoGuid;
            }

            HasPopulated = true;
        }
    }
}
