/*
 * Holds the input for an authorisation request, which is checked through data annotations.
 */
using System.ComponentModel.DataAnnotations;

namespace DalmeVia.Authorisation
{
    public class AuthorisationReqDto
    {
        /// <summary>
        /// By default, Required rejects null, empty and whitespace-only strings. UserId has no
        /// attribute, so it may be left out.
        /// </summary>
        [Required]
        public string ProductCode { get; set; }
        [Required]
        public string GDSID { get; set; }
        [Required]
        public string HostGDS { get; set; }
        public string UserId { get; set; }
    }
}
