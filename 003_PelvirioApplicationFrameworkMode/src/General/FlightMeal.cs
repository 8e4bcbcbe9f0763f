/*
 * Holds a meal code and looks up its display name on the first read through Decoders.GetMealName,
 * then keeps it; a name set directly, or an empty code, skips the lookup.
 */
using DalmeVia.EncodeDecode;
using Pelvirio.ApplicationFramework.Shared.WebApiServices;

namespace Pelvirio.ApplicationFramework.Models.General
{
    public class FlightMeal
    {
        public string Code { get; set; }

        private string _name = string.Empty;
        public string Name
        {
            get
            {
                if (!string.IsNullOrEmpty(Code) && string.IsNullOrEmpty(_name))
                {
                    _name = Decoders.GetMealName(Code);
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
