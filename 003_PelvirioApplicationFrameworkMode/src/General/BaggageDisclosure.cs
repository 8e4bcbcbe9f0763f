/*
 * Pairs a disclosure type with its text, both plain strings.
 */
namespace Pelvirio.ApplicationFramework.Models.General
{
    public class BaggageDisclosure
    {
        public string DisclosureType { get; set; }

        public string DisclosureText { get; set; }
    }
}
