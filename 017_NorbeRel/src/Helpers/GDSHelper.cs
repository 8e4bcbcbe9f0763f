/*
 * Holds one lazily created GDS instance for the whole application. GDSToUse must be set before the
 * first MyGDS access, and a new value only takes effect after CleanUpGDS has reset the instance.
 */
using Pelvirio.ApplicationFramework.DependancyManager;
using Pelvirio.ApplicationFramework.GDS;

namespace NorbeRel.Helpers
{
    internal static class GDSHelper
    {
        static IGDS _myGDS;
        public static string GDSToUse { get; set; } 
        public static IGDS MyGDS { get 
            {
                if (_myGDS == null)
                {
                    _myGDS = GDSSelector.GetGDS(GDSToUse);
                }
                return _myGDS; 
            }                                        
        }
        public static void CleanUpGDS()
        {
            if (_myGDS != null)
            {
                _myGDS.CleanUpGDS();
                _myGDS = null;
            }
        }
    }
}
