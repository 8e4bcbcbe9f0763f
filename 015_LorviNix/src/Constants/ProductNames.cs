namespace LorviNix.Constants
{
    /// <summary>
    /// The name the program shows its user in window titles and message captions.
    /// </summary>
    public static class ProductNames
    {
        public const string DisplayName = "Itinerary to X";
    }
}
