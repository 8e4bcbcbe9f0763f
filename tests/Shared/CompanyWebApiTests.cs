/*
 * Checks the company web API calls made through the product's static helpers (decoders, licence
 * checks, customisations and named regular expressions) against the shared web API server. The
 * constructor runs before each test and makes sure the server is up with WebApiComms pointed at
 * it. Unknown codes are expected to give empty answers, and an unknown expression name is expected
 * to give an exception.
 */
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Pelvirio.ApplicationFramework.Shared.Helpers;
using Pelvirio.ApplicationFramework.Shared.WebApiServices;
using Pelvirio.Tests.Support;
using Xunit;

namespace Pelvirio.Tests.Shared
{
    /// <summary>
    /// The company web API jobs, through the product's client and the stand-in in stubs/WebApi.
    /// </summary>
    public class CompanyWebApiTests
    {
        /// <summary>
        /// EnsureStarted sets WebApiComms.BaseAddress again on every call, so each test sees the
        /// shared server even if the address was changed earlier.
        /// </summary>
        public CompanyWebApiTests()
        {
            CompanyWebApi.EnsureStarted();
        }

        [Fact]
        public void DecodesKnownCodesAndAnswersEmptyForUnknownOnes()
        {
            Assert.Equal("Lufthansa", Decoders.GetCarrierInfo("LH").CarrierName);
            Assert.Equal("AF", Decoders.GetFlightVendorCodeFromTicketingCode("057"));
            Assert.Equal(3, Decoders.GetDecimalPlacesFromCurrencyCode("KWD"));

            // An unknown carrier still returns an object, with a null name, and an unknown meal
            // returns an empty string rather than throwing.
            Assert.Null(Decoders.GetCarrierInfo("Q9").CarrierName);
            Assert.Equal(string.Empty, Decoders.GetMealName("Q"));

            // Several threads that miss the cache for the same code together all get the answer.
            var together = Enumerable.Range(0, 8).AsParallel().WithDegreeOfParallelism(8).Select(_ => Decoders.GetCarrierInfo("Q7")).ToList();
            Assert.All(together, carrier => Assert.Null(carrier.CarrierName));
        }

        [Fact]
        public void CountryAliasOfACachedCountryIsDecoded()
        {
            Assert.Equal("GBR", Decoders.GetCountryInformation("GB").ThreeLetterCode);
            // "UK" resolves to the same country as "GB", which was decoded just before.
            Assert.Equal("United Kingdom", Decoders.GetCountryInformation("UK").CountryName);
        }

        [Fact]
        public void LicenceCheckIsRefused()
        {
            // The refused answer's message names the PCC that was checked.
            var answer = ProductAuthorisation.IsPCCAuthorisedWithDetails("dsitindecoder1", "ABC1", "1S");

            Assert.False(answer.IsAuthorised);
            Assert.Contains("ABC1", answer.Message);
        }

        [Fact]
        public void FetchesACustomisationByType()
        {
            string xml = ProductCustomisation.GetCustomisation("ABC1", "1S", "", "", "thrustcarbonconfig", "ThrustCarbonConfiguration");

            Assert.Equal("icao_plus", XDocument.Parse(xml).Root.Element("Methodology").Value);
        }

        [Fact]
        public void FetchesANamedRegularExpressionAndFailsOnAnUnknownName()
        {
            // The returned pattern has a named group "Keyword" that captures the text after the
            // colon.
            var match = Regex.Match("<!--$RetrieveCO2FromThrustCarbonWithRemark:CO2REPORT-->", ZENMETRAConfigHelper.RegExFromSOA("DecoderSuiteThrustCarbonKeyword"));

            Assert.Equal("CO2REPORT", match.Groups["Keyword"].Value);
            Assert.Throws<WebException>(() => ZENMETRAConfigHelper.RegExFromSOA("NoSuchExpression"));
        }
    }
}
