/*
 * Holds a city's code, name, coordinates, time zone name, state code and metro code. Every getter
 * calls the private Populate when its value looks unset, and Populate returns at once when
 * HasPopulated is true. The fields receive values only through the setters, so each getter returns
 * what was last assigned, or null or zero by default.
 */
namespace Pelvirio.ApplicationFramework.Models.General
{
    public class City
    {
        private string _code;

        private string _name;

        private decimal _latitude;

        private decimal _longitude;

        private string _tzTimeZoneName;

        private string _stateCode;

        private string _metroCode;

        public string Code
        {
            get
            {
                if (string.IsNullOrEmpty(this._code))
                    this.Populate();
                return this._code;
            }
            set => this._code = value;
        }

        public string Name
        {
            get
            {
                if (string.IsNullOrEmpty(this._name))
                    this.Populate();
                return this._name;
            }
            set => this._name = value;
        }

        public decimal Latitude
        {
            get
            {
                // A coordinate of exactly zero cannot be told apart from an unset one, so the test
                // also requires an empty name. Once Name is set, a zero latitude is returned
                // without calling Populate, and Longitude follows the same rule.
                if (string.IsNullOrEmpty(this._name) && this._latitude == new decimal(0))
                    this.Populate();
                return this._latitude;
            }
            set => this._latitude = value;
        }

        public decimal Longitude
        {
            get
            {
                if (string.IsNullOrEmpty(this._name) && this._longitude == new decimal(0))
                    this.Populate();
                return this._longitude;
            }
            set => this._longitude = value;
        }

        public string TZTimeZoneName
        {
            get
            {
                if (string.IsNullOrEmpty(this._tzTimeZoneName))
                    this.Populate();
                return this._tzTimeZoneName;
            }
            set => this._tzTimeZoneName = value;
        }

        public string StateCode
        {
            get
            {
                if (string.IsNullOrEmpty(this._stateCode))
                    this.Populate();
                return this._stateCode;
            }
            set => this._stateCode = value;
        }

        public string MetroCode
        {
            get
            {
                if (string.IsNullOrEmpty(this._metroCode))
                    this.Populate();
                return this._metroCode;
            }
            set => this._metroCode = value;
        }

        private bool HasPopulated { get; set; }

        private void Populate()
        {
            if (this.HasPopulated)
                return;
        }
    }
}
