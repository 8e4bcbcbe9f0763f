/*
 * Pairs an office location name with whether it uses a 24-hour clock.
 */
namespace LorviNix.Models.CustomerSpecific
{
    public class TAGOfficeLocation
    {
        public string LocationName { get; set; }

        public bool Use24HourClock { get; set; }
    }
}
