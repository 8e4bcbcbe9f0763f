namespace Pelvirio.ApplicationFramework.Models.GDS.BookingFile.Segments
{
    /// <summary>
    /// This class is used to create a object to store ARNK Segments.
    /// </summary>
    public class ARNK : Segment
    {
        // No properties are expected if the ARNK line is simply a logical divider between segments
        public override string ThrustCarbonMatchKey
        {
            // Every ARNK segment returns this same constant key.
            get
            {
                return "ARNK";
            }
        }
    }
}
