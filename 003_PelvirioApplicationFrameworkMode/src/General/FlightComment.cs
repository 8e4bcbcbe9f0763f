/*
 * Pairs a comment identifier with its text, both plain strings.
 */
namespace Pelvirio.ApplicationFramework.Models.General
{
    public class FlightComment
    {
        public string CommentID { get; set; }

        public string CommentText { get; set; }
    }
}
