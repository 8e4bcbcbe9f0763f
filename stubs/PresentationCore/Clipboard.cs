// Stand-in for WPF's PresentationCore under Mono, not WPF: only the clipboard that the program code
// run by the tests calls, holding one text per format in this process.
using System.Collections.Generic;

namespace System.Windows
{
    public enum TextDataFormat { Text = 0, UnicodeText = 1, Rtf = 2, Html = 3, CommaSeparatedValue = 4, Xaml = 5 }

    public static class Clipboard
    {
        private static readonly Dictionary<TextDataFormat, string> _texts = new Dictionary<TextDataFormat, string>();

        public static void Clear() => _texts.Clear();

        public static void SetText(string text, TextDataFormat format) => _texts[format] = text;

        public static string GetText(TextDataFormat format) => _texts.TryGetValue(format, out var text) ? text : string.Empty;
    }
}
