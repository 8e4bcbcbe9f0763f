/*
 * Outcome of a tracking call: a success flag, false by default, and a message.
 */
namespace DalmeVia.Tracking
{
    public class TrackProductRespDto
    {
        public bool Success { get; set; }
        public string Message { get; set; }

    }
}
