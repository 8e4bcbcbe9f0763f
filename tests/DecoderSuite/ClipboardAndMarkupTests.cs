using System.Text;
using DecoderSuite.Classes;
using Xunit;

namespace Pelvirio.Tests.DecoderSuite
{
    /// <summary>
    /// The copy-to-clipboard HTML and the markup on itinerary fares, as Window1 applies them to the
    /// rendered screen.
    /// </summary>
    public class ClipboardAndMarkupTests
    {
        [Fact]
        public void ClipboardOffsetsCountUtf8BytesSoANonAsciiScreenKeepsItsFragment()
        {
            var text = ClipboardHtml.Build("<html><head><title>Zürich</title></head>\r\n<body>Fare € 120.50</body></html>");
            var bytes = Encoding.UTF8.GetBytes(text);

            string At(string field, int length) => Encoding.UTF8.GetString(bytes, Offset(text, field), length);

            Assert.Equal("<html>", At("StartHTML:", 6));
            Assert.Equal("</html>", At("EndHTML:", 7));
            Assert.Equal("<body>", At("StartFragment:", 6));
            Assert.Equal("</body>", At("EndFragment:", 7));
            Assert.DoesNotContain("\r\n<body>", text);
        }

        private static int Offset(string text, string field)
        {
            return int.Parse(text.Substring(text.IndexOf(field) + field.Length, 6));
        }

        [Fact]
        public void MarkupIsAddedToTheShownFareAsAnAmountOrAPercentageOfItsBase()
        {
            Assert.Equal("USD 130.50", FareMarkup.Apply("USD 120.50", "100.00", 10m, true));
            Assert.Equal("USD 135.50", FareMarkup.Apply("USD 120.50", "100.00", 15m, false));
            Assert.Equal("GBP 1320", FareMarkup.Apply("GBP 1200", "1200", 10m, true));
            // Only the amount is marked up: a figure after it is neither read into it nor rewritten.
            Assert.Equal("GBP 1220 2ADT", FareMarkup.Apply("GBP 1200 2ADT", "1200", 20m, false));
            Assert.Null(FareMarkup.Apply("USD", "100.00", 10m, true));
        }
    }
}
