/*
 * Builds a PDF from HTML with a header and a footer, then checks it by extracting its text with
 * the pdftotext command-line tool. The header text must come before the body and the footer text
 * after it.
 */
using System.Diagnostics;
using System.IO;
using System.Text;
using Pelvirio.ApplicationFramework.Shared.PDFTools.Templating;
using Xunit;

namespace Pelvirio.Tests.PDFTools
{
    public class PDFGeneratorTests
    {
        private static string TextOf(Stream pdf)
        {
            // The "- -" arguments make pdftotext read the PDF from standard input and write the
            // text to standard output.
            var start = new ProcessStartInfo("pdftotext", "- -")
            {
                UseShellExecute = false,
                RedirectStandardInput = true,
                RedirectStandardOutput = true
            };
            using (var process = Process.Start(start))
            {
                pdf.CopyTo(process.StandardInput.BaseStream);
                // Closing standard input marks the end of the PDF; without it pdftotext keeps
                // waiting for input and ReadToEnd never returns.
                process.StandardInput.Close();
                string text = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                return text;
            }
        }

        [Fact]
        public void HtmlWithHeaderAndFooterBecomesAPdfHoldingAllThreeTexts()
        {
            using (Stream pdf = PDFGenerator.Build("<html><body><h1>Itinerary ABC123</h1><p>BA 117 LHR to JFK</p></body></html>",
                10, 10, 20, 20, "<b>Pelvirio Travel</b>", 30, "<i>Page footer</i>", 20))
            {
                var magic = new byte[4];
                // Every PDF file starts with the four bytes "%PDF".
                pdf.Read(magic, 0, 4);
                Assert.Equal("%PDF", Encoding.ASCII.GetString(magic));

                // The stream is rewound after the header read, because TextOf copies from the
                // current position.
                pdf.Position = 0;
                string text = TextOf(pdf);
                Assert.Contains("Itinerary ABC123", text);
                Assert.Contains("BA 117 LHR to JFK", text);
                Assert.True(text.IndexOf("Pelvirio Travel") < text.IndexOf("Itinerary ABC123"));
                Assert.True(text.IndexOf("Page footer") > text.IndexOf("BA 117"));
            }
        }
    }
}
