/*
 * Holds a request for customisation data, which is checked through data annotations.
 */
using System.ComponentModel.DataAnnotations;

namespace DalmeVia.Customisation
{
    public class CustomisationReqDto
    {
        /// <summary>
        /// Under Required, GDSID, HostGDS and CustomisationType must not be blank. The reference,
        /// profile and product fields are optional and may arrive as null.
        /// </summary>
        [Required]
        public string GDSID { get; set; }
        [Required]
        public string HostGDS { get; set; }
        public string AgentAccountReference { get; set; }
        public string ProfileID { get; set; }
        public string ProductCode { get; set; }
        [Required]
        public string CustomisationType { get; set; }
    }
}
