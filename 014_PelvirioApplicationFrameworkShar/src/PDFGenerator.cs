/*
 * Turns an HTML string into PDF bytes with the Winnovative HTML-to-PDF converter and returns them
 * as a MemoryStream. The four public Build overloads differ only in whether margins and
 * header/footer markup are supplied. Each one packs the margins into a Margins value and forwards
 * to CreatePDF, which builds a new converter on every call, so calls share no state. Omitted
 * margins default to 15 on every side, and an omitted header or footer is passed as null with
 * height 0.
 */
using Winnovative;
using System.IO;

namespace Pelvirio.ApplicationFramework.Shared.PDFTools.Templating
{
    public class PDFGenerator
    {
        public static Stream Build(string htmlMarkup)
        {
            var margins = new Margins(15, 15, 15, 15);

            // Passing null for both header and footer makes CreatePDF show neither.
            return CreatePDF(htmlMarkup, margins, null, 0, null, 0);
        }

        public static Stream Build(string htmlMarkup, float leftMargin, float rightMargin, float topMargin, float bottomMargin)
        {
            var margins = new Margins(leftMargin, rightMargin, topMargin, bottomMargin);

            return CreatePDF(htmlMarkup, margins, null, 0, null, 0);
        }

        public static Stream Build(string htmlMarkup, string headerHtmlMarkup, int headerHeight, string footerHtmlMarkup,
            int footerHeight)
        {
            var margins = new Margins(15, 15, 15, 15);

            return CreatePDF(htmlMarkup, margins, headerHtmlMarkup, headerHeight, footerHtmlMarkup, footerHeight);
        }

        public static Stream Build(string htmlMarkup, float leftMargin, float rightMargin, float topMargin, float bottomMargin, string headerHtmlMarkup, int headerHeight, string footerHtmlMarkup,
            int footerHeight)
        {
            var margins = new Margins(leftMargin, rightMargin, topMargin, bottomMargin);

            return CreatePDF(htmlMarkup, margins, headerHtmlMarkup, headerHeight, footerHtmlMarkup, footerHeight);
        }

        /// <summary>
        /// A header or footer is shown only when its markup is non-null, so an empty string still
        /// switches one on.
        /// </summary>
        private static Stream CreatePDF(string htmlString, Margins margins, string header, int headerHeight, string footer,
            int footerHeight)
        {
            var converter = new HtmlToPdfConverter
            {
                LicenseKey = "YOUR_LICENSE_KEY"
            };

            converter.PdfDocumentOptions.TopMargin = margins.Top;
            converter.PdfDocumentOptions.BottomMargin = margins.Bottom;
            converter.PdfDocumentOptions.LeftMargin = margins.Left;
            converter.PdfDocumentOptions.RightMargin = margins.Right;
            // With this off, images are embedded without JPEG recompression.
            converter.PdfDocumentOptions.JpegCompressionEnabled = false;
            converter.PdfDocumentInfo.AuthorName = "Pelvirio Solutions Ltd";

            if (header != null)
            {
                converter.PdfDocumentOptions.ShowHeader = true;

                // create a HTML element to be added in header 
                var htmlElement = new HtmlToPdfElement(header, (string)null);
                // A height of 0 or less leaves the element's height unset, so the converter's own
                // sizing applies.
                if (headerHeight > 0)
                {
                    htmlElement.Height = headerHeight;
                }

                converter.PdfHeaderOptions.AddElement(htmlElement);
            }

            if (footer != null)
            {
                converter.PdfDocumentOptions.ShowFooter = true;

                // create a HTML element to be added in footer 
                var htmlElement = new HtmlToPdfElement(footer, (string)null); 
                if (footerHeight > 0)
                {
                    htmlElement.Height = footerHeight;
                }

                converter.PdfFooterOptions.AddElement(htmlElement);
            }

            // Generate the PDF data as MemoryStream
            var pdfStream = new MemoryStream(converter.ConvertHtml(htmlString, null));

            // ConvertHtml yields the whole document as a byte array, and the wrapping stream
            // starts at position 0; the caller owns it and should dispose it.
            return pdfStream; 
        }
    }
}
