using System.Linq;
using BeltaTra;
using JaldaNor;
using Pelvirio.Tests.Support;
using Xunit;

namespace Pelvirio.Tests.Visa
{
    public class VisaCheckTests
    {
        [Fact]
        public void VisaCheckIsRefusedForAnUnlicensedAgency()
        {
            CompanyWebApi.EnsureStarted();
            var request = new VisaAPIModel { GDS = "1A", GDSID = "LONAB21AA", Nationality = "GB", Destination = "US", TravelReason = "B", Residency = "GB" };

            var answer = new PelvirioVisa().IsVisaRequiredRENNETIA(request);

            Assert.StartsWith("Your agency is not authorised to use this product.", answer.errorLog);
            Assert.Null(answer.result);
            Assert.Same(request, answer.RequestDetails);
        }

        [Fact]
        public void VisaLookUpAnswersFromTheServiceAndReportsItsErrors()
        {
            using (var server = new StandInServer("Rennetia"))
            {
                CIBTAPI.BaseURL = server.BaseAddress + "api/v1/";

                var found = CIBTAPI.GetVisaCheck("US", "GB", "B", "GB", "AC100", "LON");
                Assert.Equal("SUCCESS", found.Result);
                Assert.Equal("true", found.Root.visarequired);
                Assert.True(found.Root.isElectronic);
                Assert.Contains("\"purposeName\":\"Business\"", found.FullJsonResponse);

                var refused = CIBTAPI.GetVisaCheck("ZZ", "GB", "B", "GB", "AC100", "LON");
                Assert.Equal("ERROR", refused.Result);
                Assert.Equal("destination", refused.RENNETIAErrors.Single().name);
            }
        }
    }
}
