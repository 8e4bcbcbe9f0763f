/*
 * Turns a car type code into descriptions through Decoders. Description decodes the whole code,
 * and the four ordinal descriptions each decode one character, at positions 0 to 3 in turn. Every
 * description is read-only, computed on first read and cached in its private field.
 */
using Pelvirio.ApplicationFramework.Shared.WebApiServices;

namespace Pelvirio.ApplicationFramework.Models.General
{
    public class CarType : BaseModel
    {
        private string _description = string.Empty;

        public string Code { get; set; }

        private string _firstCodeDescription = string.Empty;

        private string _secondCodeDescription = string.Empty;

        private string _thirdCodeDescription = string.Empty;

        private string _fourthCodeDescription = string.Empty;

        public string Description
        {
            get
            {
                // Only a non-empty result is cached; a null or empty decode leaves the field
                // empty, so each later read repeats the lookup. Changing Code after a read does
                // not clear the text already cached.
                if (string.IsNullOrEmpty(this._description) && !string.IsNullOrEmpty(this.Code))
                {
                    this._description = Decoders.GetCarDescriptionFromFullCode(this.Code);
                }
                return this._description;
            }
        }

        public string FirstCodeDescription
        {
            get
            {
                if (string.IsNullOrEmpty(this._firstCodeDescription) && !string.IsNullOrEmpty(this.Code))
                {
                    // Each ordinal getter expects Code to be long enough. SecondCodeDescription
                    // through FourthCodeDescription throw ArgumentOutOfRangeException from
                    // Substring for codes shorter than two, three or four characters.
                    this._firstCodeDescription = Decoders.GetCarDescriptionFromFirstCharacterOfCode(this.Code.Substring(0, 1));
                }
                return this._firstCodeDescription;
            }
        }

        public string SecondCodeDescription
        {
            get
            {
                if (string.IsNullOrEmpty(this._secondCodeDescription) && !string.IsNullOrEmpty(this.Code))
                {
                    this._secondCodeDescription = Decoders.GetCarDescriptionFromSecondCharacterOfCode(this.Code.Substring(1, 1));
                }
                return this._secondCodeDescription;
            }
        }

        public string ThirdCodeDescription
        {
            get
            {
                if (string.IsNullOrEmpty(this._thirdCodeDescription) && !string.IsNullOrEmpty(this.Code))
                {
                    this._thirdCodeDescription = Decoders.GetCarDescriptionFromThirdCharacterOfCode(this.Code.Substring(2, 1));
                }
                return this._thirdCodeDescription;
            }
        }

        public string FourthCodeDescription
        {
            get
            {
                if (string.IsNullOrEmpty(this._fourthCodeDescription) && !string.IsNullOrEmpty(this.Code))
                {
                    this._fourthCodeDescription = Decoders.GetCarDescriptionFromFourthCharacterOfCode(this.Code.Substring(3, 1));
                }
                return this._fourthCodeDescription;
            }
        }
    }
}
