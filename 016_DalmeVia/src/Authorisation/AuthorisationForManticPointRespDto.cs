/*
 * Extends the base authorisation response with connection and branding strings, so a consumer gets
 * IsAuthorised, Message and the other inherited defaults with them. None of the added properties
 * has an initializer, so each one is null until it is set.
 */
namespace DalmeVia.Authorisation
{
    public class AuthorisationForManticPointRespDto : AuthorisationRespDto
    {
        public string Username { get; set; }
        public string Password { get; set; }
        public string Brand { get; set; }
        public string SubBrand { get; set; }
        public string Code { get; set; }
        public string CustomisationTrigger { get; set; }
        public string EndpointURL { get; set; }
        public string AgencyIATA { get; set; }
        public string FeedbackURL { get; set; }
        public string FeedbackEmail { get; set; }
    }
}
