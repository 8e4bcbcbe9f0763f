/*
 * Describes a country known by a two- or three-letter code and fills in everything else lazily
 * from Decoders.GetCountryInformation. Every getter whose field is empty calls Populate. Populate
 * picks a code and runs one lookup; when a country name comes back, it copies all fifteen values
 * and sets HasPopulated. Values can also be set directly, but a later successful lookup replaces
 * them.
 */
using Pelvirio.ApplicationFramework.Shared.WebApiServices;

namespace Pelvirio.ApplicationFramework.Models.General
{
    public class Country
    {
        private string _twoLetterCode;

        private string _threeLetterCode;

        private string _numericCode;

        private string _name;

        private string _officialName;

        private string _mainRegion;

        private string _subRegion;

        private bool _partOfEU;

        private bool _schengenMember;

        private string _continent;

        private string _currencyCode;

        private string _currencyDecimalPlaces;

        private string _currencyName;

        private string _govUKTravelAdviceLink;

        private string _etaLink;

        public Country()
        {
        }

        /// <summary>
        /// Only input lengths 2 and 3 are kept, and they are sorted into the two fields purely by
        /// length; the characters are not checked. Null, empty, one-character or longer-than-three
        /// input leaves both codes unset, so Populate finds no code and each lazy getter returns
        /// its default.
        /// </summary>
        public Country(string twoOrThreeLetterCode)
        {
            if (string.IsNullOrEmpty(twoOrThreeLetterCode) || twoOrThreeLetterCode.Length <= 1 || twoOrThreeLetterCode.Length >= 4)
                return;
            if (twoOrThreeLetterCode.Length == 2)
                this._twoLetterCode = twoOrThreeLetterCode;
            else
                this._threeLetterCode = twoOrThreeLetterCode;
        }

        public string TwoLetterCode
        {
            get
            {
                if (string.IsNullOrEmpty(this._twoLetterCode))
                    this.Populate();
                return this._twoLetterCode;
            }
            set => this._twoLetterCode = value;
        }

        public string ThreeLetterCode
        {
            get
            {
                if (string.IsNullOrEmpty(this._threeLetterCode))
                    this.Populate();
                return this._threeLetterCode;
            }
            set => this._threeLetterCode = value;
        }

        public string NumericCode
        {
            get
            {
                if (string.IsNullOrEmpty(this._numericCode))
                    this.Populate();
                return this._numericCode;
            }
            set => this._numericCode = value;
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

        public string OfficialName
        {
            get
            {
                if (string.IsNullOrEmpty(this._officialName))
                    this.Populate();
                return this._officialName;
            }
            set => this._officialName = value;
        }

        public string MainRegion
        {
            get
            {
                if (string.IsNullOrEmpty(this._mainRegion))
                    this.Populate();
                return this._mainRegion;
            }
            set => this._mainRegion = value;
        }

        public string SubRegion
        {
            get
            {
                if (string.IsNullOrEmpty(this._subRegion))
                    this.Populate();
                return this._subRegion;
            }
            set => this._subRegion = value;
        }

        public bool PartOfEU
        {
            // A bool has no empty state, and false is also what an unpopulated country would
            // return, so the empty-name test forces Populate first. Once Name is filled, by lookup
            // or by the setter, the stored value is returned without a lookup; ShengenMember works
            // the same way.
            get
            {
                if (string.IsNullOrEmpty(this._name))
                    this.Populate();
                return this._partOfEU;
            }
            set => this._partOfEU = value;
        }

        public bool ShengenMember
        {
            get
            {
                if (string.IsNullOrEmpty(this._name))
                    this.Populate();
                return this._schengenMember;
            }
            set => this._schengenMember = value;
        }

        public string Continent
        {
            get
            {
                if (string.IsNullOrEmpty(this._continent))
                    this.Populate();
                return this._continent;
            }
            set => this._continent = value;
        }

        public string CurrencyCode
        {
            get
            {
                if (string.IsNullOrEmpty(this._currencyCode))
                    this.Populate();
                return this._currencyCode;
            }
            set => this._currencyCode = value;
        }

        public string CurrencyDecimalPlaces
        {
            get
            {
                if (string.IsNullOrEmpty(this._currencyDecimalPlaces))
                    this.Populate();
                return this._currencyDecimalPlaces;
            }
            set => this._currencyDecimalPlaces = value;
        }

        public string CurrencyName
        {
            get
            {
                if (string.IsNullOrEmpty(this._currencyName))
                    this.Populate();
                return this._currencyName;
            }
            set => this._currencyName = value;
        }

        public string GovUKTravelAdviceLink
        {
            get
            {
                if (string.IsNullOrEmpty(this._govUKTravelAdviceLink))
                    this.Populate();
                return this._govUKTravelAdviceLink;
            }
            set => this._govUKTravelAdviceLink = value;
        }

        public string ETALink
        {
            get
            {
                if (string.IsNullOrEmpty(this._etaLink))
                    this.Populate();
                return this._etaLink;
            }
            set => this._etaLink = value;
        }

        private bool HasPopulated { get; set; }

        private void Populate()
        {
            if (this.HasPopulated)
                return;
            // The two-letter code wins when both are present. The literal "U/K" in either field is
            // skipped as if it were empty, and if neither code can be used no lookup is made.
            string countryCodeToUse = string.Empty;
            if (!string.IsNullOrEmpty(this._twoLetterCode) && this._twoLetterCode != "U/K")
            {
                countryCodeToUse = this._twoLetterCode;
            }
            else if (!string.IsNullOrEmpty(this._threeLetterCode) && this._threeLetterCode != "U/K")
            {
                countryCodeToUse = this._threeLetterCode;
            }

            if (!string.IsNullOrEmpty(countryCodeToUse) && countryCodeToUse != "U/K" && !this.HasPopulated)
            {
                DalmeVia.EncodeDecode.CountryInfoRespDto countryInformation = Decoders.GetCountryInformation(countryCodeToUse);
                // A result with an empty CountryName counts as a miss. Nothing is copied and
                // HasPopulated stays false, so the next read of an empty field calls the decoder
                // again.
                if (!string.IsNullOrEmpty(countryInformation.CountryName))
                {
                    // Both code fields are overwritten from the result, so a country built from a
                    // two-letter code gains its three-letter code here. Any values the caller set
                    // on these fields are replaced.
                    this.ThreeLetterCode = countryInformation.ThreeLetterCode;
                    this.TwoLetterCode = countryInformation.TwoLetterCode;
                    this.Name = countryInformation.CountryName;
                    this.OfficialName = countryInformation.CountryOfficialName;
                    // NumericCode and CurrencyDecimalPlaces are kept as strings made from the
                    // decoder's values.
                    this.NumericCode = countryInformation.NumericCode.ToString();
                    this.MainRegion = countryInformation.MainRegion;
                    this.SubRegion = countryInformation.SubRegion;
                    this.Continent = countryInformation.Continent;
                    this.CurrencyCode = countryInformation.CurrencyCode;
                    this.CurrencyDecimalPlaces = countryInformation.NumberOfDecimalPlaces.ToString();
                    this.CurrencyName = countryInformation.CurrencyName;
                    this.PartOfEU = countryInformation.PartOfEU;
                    this.ShengenMember = countryInformation.SchengenMembership;
                    this.GovUKTravelAdviceLink = countryInformation.GovUKTravelAdviceLink;
                    this.ETALink = countryInformation.ETALink;
                    this.HasPopulated = true;
                }
            }
        }
    }
}
