using System;
using System.Text;

namespace DecoderSuite.Classes
{
    /// <summary>
    /// Builds the clipboard's HTML format (CF_HTML) for a copied screen: a header whose offsets
    /// locate the document and its body fragment, then the markup.
    /// </summary>
    public static class ClipboardHtml
    {
        public static string Build(string literalHtml)
        {
            // CF_HTML header for the clipboard. The doubled braces leave literal placeholders
            // such as {StHt}, each six characters long, to be swapped for offsets once the
            // whole string is built.
            var clipboardStringBuilder = new StringBuilder(string.Format("Version:0.9{0}StartHTML:{{StHt}}{0}EndHTML:{{EdHt}}{0}StartFragment:{{StFr}}{0}EndFragment:{{EdFr}}{0}<!DOCTYPE>{0}", Environment.NewLine));
            // Strips newlines and tabs and turns \" into a single quote before the offsets
            // are measured, so the offsets match the final string.
            literalHtml = literalHtml.Replace("\n", "").Replace("\r", "").Replace("\t", "").Replace("\\\"", "'");
            clipboardStringBuilder.Append(literalHtml);
            var clipboardString = clipboardStringBuilder.ToString();

            // The clipboard holds the text as UTF-8, so offsets count UTF-8 bytes, padded to six
            // digits, the length of the placeholders: the swap moves nothing.
            var htmlStart = ByteOffset(clipboardString, clipboardString.IndexOf("<HTML", StringComparison.InvariantCultureIgnoreCase));
            var htmlEnd = ByteOffset(clipboardString, clipboardString.IndexOf("</HTML>", StringComparison.InvariantCultureIgnoreCase));
            var frameStart = ByteOffset(clipboardString, clipboardString.IndexOf("<BODY", StringComparison.InvariantCultureIgnoreCase));
            // LastIndexOf is used so the fragment ends at the final closing body tag.
            var frameEnd = ByteOffset(clipboardString, clipboardString.LastIndexOf("</BODY>", StringComparison.InvariantCultureIgnoreCase));
            clipboardString = clipboardString.Replace("{StHt}", htmlStart);
            clipboardString = clipboardString.Replace("{EdHt}", htmlEnd);
            clipboardString = clipboardString.Replace("{StFr}", frameStart);
            clipboardString = clipboardString.Replace("{EdFr}", frameEnd);
            return clipboardString;
        }

        private static string ByteOffset(string text, int charIndex)
        {
            return Encoding.UTF8.GetByteCount(text.Substring(0, charIndex)).ToString().PadLeft(6, '0');
        }
    }
}
