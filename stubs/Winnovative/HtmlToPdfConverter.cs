// Stand-in for the Winnovative HTML-to-PDF library, not the real library: only the members that
// 014 PDFGenerator calls. The HTML is handed to Debian's wkhtmltopdf, which renders the real PDF.
// That build of wkhtmltopdf cannot repeat HTML headers and footers on each page, so the header is
// placed above the body and the footer below it, once each.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

namespace Winnovative
{
    public class Margins
    {
        public Margins(float left, float right, float top, float bottom)
        {
            Left = left;
            Right = right;
            Top = top;
            Bottom = bottom;
        }

        public float Left { get; set; }
        public float Right { get; set; }
        public float Top { get; set; }
        public float Bottom { get; set; }
    }

    /// <summary>Margins are in points.</summary>
    public class PdfDocumentOptions
    {
        public float TopMargin { get; set; }
        public float BottomMargin { get; set; }
        public float LeftMargin { get; set; }
        public float RightMargin { get; set; }
        public bool JpegCompressionEnabled { get; set; } = true;
        public bool ShowHeader { get; set; }
        public bool ShowFooter { get; set; }
    }

    public class PdfDocumentInfo
    {
        /// <summary>
        /// AuthorName is never read here, so the PDF carries no author in its document information,
        /// unlike Winnovative, which writes this value there.
        /// </summary>
        public string AuthorName { get; set; }
    }

    public class PdfHeaderOptions
    {
        internal readonly List<HtmlToPdfElement> Elements = new List<HtmlToPdfElement>();

        public void AddElement(HtmlToPdfElement element)
        {
            Elements.Add(element);
        }
    }

    public class PdfFooterOptions : PdfHeaderOptions
    {
    }

    /// <summary>An HTML fragment for a header or footer; Height in points, 0 for its natural height.</summary>
    public class HtmlToPdfElement
    {
        public HtmlToPdfElement(string htmlString, string baseUrl)
        {
            Html = htmlString;
            BaseUrl = baseUrl;
        }

        public string Html { get; }
        public string BaseUrl { get; }
        public float Height { get; set; }

        internal string ToBlock()
        {
            string height = Height > 0 ? "height:" + Height.ToString(CultureInfo.InvariantCulture) + "pt;overflow:hidden" : string.Empty;
            return "<div style=\"" + height + "\">" + Html + "</div>";
        }
    }

    public class HtmlToPdfConverter
    {
        /// <summary>The converter program run for each conversion.</summary>
        public static string ConverterPath { get; set; } = "wkhtmltopdf";

        public string LicenseKey { get; set; }
        public PdfDocumentOptions PdfDocumentOptions { get; } = new PdfDocumentOptions();
        public PdfDocumentInfo PdfDocumentInfo { get; } = new PdfDocumentInfo();
        public PdfHeaderOptions PdfHeaderOptions { get; } = new PdfHeaderOptions();
        public PdfFooterOptions PdfFooterOptions { get; } = new PdfFooterOptions();

        public byte[] ConvertHtml(string htmlString, string baseUrl)
        {
            string html = htmlString ?? string.Empty;
            if (!string.IsNullOrEmpty(baseUrl))
                html = "<base href=\"" + baseUrl + "\">" + html;
            if (PdfDocumentOptions.ShowHeader)
                html = InsertAfterBodyStart(html, string.Concat(PdfHeaderOptions.Elements.Select(e => e.ToBlock())));
            if (PdfDocumentOptions.ShowFooter)
                html = InsertBeforeBodyEnd(html, string.Concat(PdfFooterOptions.Elements.Select(e => e.ToBlock())));

            var options = PdfDocumentOptions;
            string arguments = "-q --encoding utf-8"
                + Margin("-T", options.TopMargin) + Margin("-B", options.BottomMargin)
                + Margin("-L", options.LeftMargin) + Margin("-R", options.RightMargin)
                + (options.JpegCompressionEnabled ? string.Empty : " --image-quality 100")
                + " - -";
            var start = new ProcessStartInfo(ConverterPath, arguments)
            {
                UseShellExecute = false,
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true
            };
            using (var process = Process.Start(start))
            using (var pdf = new MemoryStream())
            {
                Task<string> errors = process.StandardError.ReadToEndAsync();
                Task copy = process.StandardOutput.BaseStream.CopyToAsync(pdf);
                byte[] input = new UTF8Encoding(false).GetBytes(html);
                process.StandardInput.BaseStream.Write(input, 0, input.Length);
                process.StandardInput.Close();
                copy.Wait();
                process.WaitForExit();
                if (process.ExitCode != 0 || pdf.Length == 0)
                    throw new InvalidOperationException("HTML to PDF conversion failed: " + errors.Result);
                return pdf.ToArray();
            }
        }

        private static string Margin(string option, float points)
        {
            return " " + option + " " + (points * 25.4 / 72).ToString("0.##", CultureInfo.InvariantCulture) + "mm";
        }

        private static string InsertAfterBodyStart(string html, string block)
        {
            Match body = Regex.Match(html, "<body[^>]*>", RegexOptions.IgnoreCase);
            return body.Success ? html.Insert(body.Index + body.Length, block) : block + html;
        }

        private static string InsertBeforeBodyEnd(string html, string block)
        {
            int end = html.LastIndexOf("</body>", StringComparison.OrdinalIgnoreCase);
            return end >= 0 ? html.Insert(end, block) : html + block;
        }
    }
}
