/*
 * Holds ThrustCarbon settings. The constructor loads an XML customisation for the given GDS, host,
 * agent account and profile, and uses it to override the defaults. If the XML is blank or has no
 * ThrustCarbonConfiguration root, the defaults stay. XDocument.Parse throws on malformed XML.
 */
using System.Xml.Linq;

namespace Pelvirio.ApplicationFramework.Models.ThrustCarbon
{
    public class ThrustCarbonConfig
    {
        public string BearerToken { get; set; } = "<THRUST_CARBON_API_KEY>";
        public string Methodology { get; set; } = "icao_plus";

        public ThrustCarbonConfig(string gdsId, string hostGDS, string agentAccountReference, string profileId)
        {
            string configXml = Pelvirio.ApplicationFramework.Shared.WebApiServices.ProductCustomisation.GetCustomisation(gdsId, hostGDS, agentAccountReference, profileId, "thrustcarbonconfig", "ThrustCarbonConfiguration");

            if (!string.IsNullOrWhiteSpace(configXml))
            {
                XDocument docTCConfig = XDocument.Parse(configXml);
                var thrustCarbonConfig = docTCConfig.Element("ThrustCarbonConfiguration");
                if (thrustCarbonConfig != null)
                {
                    // A missing APIKey element sets the token to an empty string, replacing the
                    // default.
                    this.BearerToken = thrustCarbonConfig.Element("APIKey")?.Value ?? string.Empty;
                    // A missing or blank Methodology falls back to "icao_plus".
                    this.Methodology = string.IsNullOrWhiteSpace(thrustCarbonConfig.Element("Methodology")?.Value) ? "icao_plus" : thrustCarbonConfig.Element("Methodology")?.Value;
                    // Kept as raw text and not parsed into a number. A missing element gives an
                    // empty string.
                    this.RadiativeForcingFactor = thrustCarbonConfig.Element("RadiativeForcingFactor")?.Value ?? string.Empty;
                    this.WellToTankMethodology = thrustCarbonConfig.Element("WellToTankMethodology")?.Value;

                    // The booleans have three states. A missing or blank element gives null,
                    // exactly "true" gives true, and any other text, including "True", gives
                    // false.
                    if (string.IsNullOrWhiteSpace(thrustCarbonConfig.Element("AirlineMealsIncluded")?.Value))
                    {
                        this.AirlineMealsIncluded = null;
                    }
                    else
                    {
                        this.AirlineMealsIncluded = thrustCarbonConfig.Element("AirlineMealsIncluded")?.Value == "true";
                    }

                    if (string.IsNullOrWhiteSpace(thrustCarbonConfig.Element("WellToTankIncluded")?.Value))
                    {
                        this.WellToTankIncluded = null;
                    }
                    else
                    {
                        this.WellToTankIncluded = thrustCarbonConfig.Element("WellToTankIncluded")?.Value == "true";
                    }
                }
            }

        }
        public bool? AirlineMealsIncluded { get; set; }
        public string RadiativeForcingFactor { get; set; }
        public bool? WellToTankIncluded { get; set; }
        public string WellToTankMethodology { get; set; }
    }
}
