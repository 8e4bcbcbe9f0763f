/*
 * Turns a travel document code into a readable label the first time Name is read, then keeps that
 * label in _name so later reads skip the switch.
 */
namespace Pelvirio.ApplicationFramework.Models.General
{
    public class TravelDocumentType
    {
        public string Code { get; set; }

        private string _name = string.Empty;
        public string Name
        {
            get
            {
                // An empty cached label, whether never computed or set to null or empty through
                // the setter, makes the next read map Code again; a non-empty label set by the
                // caller is returned unchanged.
                if (string.IsNullOrEmpty(_name))
                {
                    switch (Code)
                    {
                        case "P":
                            _name = "Passport";
                            break;
                        case "A":
                            _name = "Identity Card";
                            break;
                        case "V":
                            _name = "Visa";
                            break;
                        case "M":
                            _name = "Military ID";
                            break;
                        // Codes "A", "C" and "I" all give the same "Identity Card" label.
                        case "C":
                            _name = "Identity Card";
                            break;
                        case "I":
                            _name = "Identity Card";
                            break;
                        case "IP":
                            _name = "Passport Card";
                            break;
                        case "F":
                            _name = "Approved Non-Standard ID Document";
                            break;
                        case "AC":
                            _name = "Crew Member Certificate";
                            break;
                        case "K":
                            _name = "Known Traveller";
                            break;
                        case "R":
                            _name = "Redress Number";
                            break;
                        // Matching is exact and case-sensitive, so a lowercase "p", an unlisted
                        // code or a null Code all fall through to this label.
                        default:
                            _name = "Secure Flight Data";
                            break;
                    }
                }

                return _name;
            }
            set
            {
                _name = value;
            }
        }
    }
}
