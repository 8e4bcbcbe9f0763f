using System.Text.RegularExpressions;

namespace DecoderSuite.Classes
{
    /// <summary>
    /// The markup that Apply puts on an itinerary fare shown with FAMOrig (the fare as shown) and
    /// FAMBase (the amount a percentage is taken of).
    /// </summary>
    public static class FareMarkup
    {
        private static readonly Regex CleanRegex = new Regex(@"\d{1,}(?<Decimal>(\.|,)\d{1,3})?");

        /// <summary>
        /// Returns origVal with its amount marked up, or null when either value holds no amount.
        /// </summary>
        public static string Apply(string origVal, string currentMarkupVal, decimal amt, bool isPercentage)
        {
            var currentMarkupValMatch = CleanRegex.Match(currentMarkupVal);
            var origValMatch = CleanRegex.Match(origVal);
            if (!currentMarkupValMatch.Success || !origValMatch.Success) return null;

            var origAmount = decimal.Parse(origValMatch.Value);
            var currAmount = decimal.Parse(currentMarkupValMatch.Value);
            // Each apply starts from FAMOrig, so repeated applies do not
            // compound. With FAMOrig "USD 120.50", FAMBase "100.00" and 10
            // percent, the result is 120.50 + 100 × 10 / 100 = 130.50,
            // shown as "USD 130.50". With an amount of 10 it would be
            // 130.50 as well.
            var newAmount = isPercentage ? origAmount + ((currAmount * amt)) / 100 : origAmount + amt;
            var dpGroup = origValMatch.Groups["Decimal"];
            var dpCount = dpGroup.Success ? dpGroup.Length-1 : 0; // The Decimal group includes the separator.
            // Only the amount that was read is replaced, not every number in the text.
            return CleanRegex.Replace(origVal, newAmount.ToString(GetFormatString(dpCount)), 1);
        }

        /// <summary>
        /// Builds a fixed-decimals format string: 0 gives "0", and 2 gives "0.00".
        /// </summary>
        private static string GetFormatString(int numDecPlaces)
        {
            var retString = "0";
            if (numDecPlaces > 0) retString += ".";
            return retString.PadRight(numDecPlaces + retString.Length, '0');
        }
    }
}
