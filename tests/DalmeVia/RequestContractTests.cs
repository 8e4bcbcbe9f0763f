/*
 * Validates an authorisation request through DataAnnotations. A request with product code, office
 * and host passes, while one with an empty product code and no office yields two failures; a
 * missing user id is allowed.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using DalmeVia.Authorisation;
using Xunit;

namespace Pelvirio.Tests.DalmeVia
{
    public class RequestContractTests
    {
        private static List<ValidationResult> Validate(object dto)
        {
            var results = new List<ValidationResult>();
            // Passing true checks every validation attribute rather than only Required ones, and
            // failures are collected into the list instead of being thrown.
            Validator.TryValidateObject(dto, new ValidationContext(dto), results, true);
            return results;
        }

        [Fact]
        public void AuthorisationRequestNeedsProductOfficeAndHostButNotUser()
        {
            Assert.Empty(Validate(new AuthorisationReqDto { ProductCode = "dsitindecoder1", GDSID = "ABC1", HostGDS = "1S" }));

            var missing = Validate(new AuthorisationReqDto { ProductCode = "", GDSID = null, HostGDS = "1S", UserId = null });
            Assert.Equal(2, missing.Count);
        }
    }
}
