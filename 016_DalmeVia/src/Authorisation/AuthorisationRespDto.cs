/*
 * Base response that the account-specific authorisation responses inherit.
 */
namespace DalmeVia.Authorisation
{
    public class AuthorisationRespDto
    {
        /// <summary>
        /// The defaults describe a refusal: IsAuthorised is false, and Message and
        /// GDSIDUsedForAuthentication are empty rather than null. LatestVersion and
        /// CustInteractionConfig stay null.
        /// </summary>
        public bool IsAuthorised { get; set; } = false;
        public string Message { get; set; } = string.Empty;
        public string GDSIDUsedForAuthentication { get; set; } = string.Empty;
        public string LatestVersion { get; set; } = null;
        public bool CustInteractionActive { get; set; } = false;
        public string CustInteractionConfig { get; set; } = null;

    }
}
