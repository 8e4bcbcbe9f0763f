/*
 * Treats meal and service requests as equal when their Code values match, and hashes each on that
 * same Code, so Distinct or a HashSet keeps one entry per code.
 */
using Pelvirio.ApplicationFramework.Models.General;
using System.Collections.Generic;

namespace Pelvirio.ApplicationFramework.Models.Comparers
{
    public class FlightMealComparer : IEqualityComparer<FlightMeal>
    {
        #region Public Methods
        public bool Equals(FlightMeal x, FlightMeal y)
        {
            return x.Code == y.Code; //for this comparison, it really doesn't matter about anything else...
        }

        public int GetHashCode(FlightMeal obj)
        {
            return obj.Code.GetHashCode();
        }
        #endregion
    }

    /// <summary>
    /// FlightService follows the same code-only rule as FlightMeal, so two services with the same
    /// Code but different other fields collapse into one.
    /// </summary>
    public class FlightServiceComparer : IEqualityComparer<FlightService>
    {
        #region Public Methods
        public bool Equals(FlightService x, FlightService y)
        {
            return x.Code == y.Code;
        }

        public int GetHashCode(FlightService obj)
        {
            return obj.Code.GetHashCode();
        }
        #endregion
    }
}
