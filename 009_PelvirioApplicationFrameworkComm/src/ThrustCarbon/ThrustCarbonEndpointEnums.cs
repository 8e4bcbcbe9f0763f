/*
 * Names the three Thrust Carbon calls; ThrustCarbonComms maps each value to its endpoint path.
 */
namespace Pelvirio.ApplicationFramework.Common.ThrustCarbon
{
    internal class ThrustCarbonEndpointEnums
    {
        internal enum EndpointEnum
        {
            CalculateSegmentEmission,
            CalculateBatchSegmentEmission,
            CalculateSuggestion,
        }
    }
}
