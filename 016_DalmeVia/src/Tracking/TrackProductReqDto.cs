/*
 * Holds a request that names a product to track. Required rejects a null Arguments array, but an
 * empty one passes.
 */
using System.ComponentModel.DataAnnotations;

namespace DalmeVia.Tracking
{
    public class TrackProductReqDto
    {
        [Required]
        public string ProductName { get; set; }
        [Required]
        public object[] Arguments { get; set; }

    }
}
