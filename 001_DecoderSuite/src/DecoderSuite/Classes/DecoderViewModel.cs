using System.Collections.Generic;
using DecoderSuite.Models;
using Pelvirio.ApplicationFramework.Models.GDS.BookingFile;
using Pelvirio.ApplicationFramework.Shared.Templating;

namespace DecoderSuite
{
    /// <summary>
    /// What a decoder run hands to Window1. Either Data with the HTML and text templates, whose
    /// screens are rendered on first read and kept until Clear, or screens set directly (sample
    /// screens, capture failures), whose 24-hour forms fall back to the 12-hour ones. The display
    /// flags are on when the HTML template holds their marker, e.g. &lt;!--$HideTextView--&gt;.
    /// </summary>
    public class DecoderViewModel
    {
        private string _htmlTemplate;
        private string _screenHtml;
        private string _screenText;
        private string _screenHtml24;
        private string _screenText24;

        public Dictionary<string, object> Data { get; set; }
        public List<ErrorMessages> ErrorMessages { get; } = new List<ErrorMessages>();
        public List<BookingHistoryItem> HistoryItems { get; set; }
        public string TextTemplate { get; set; }

        public string HTMLTemplate
        {
            get { return _htmlTemplate; }
            set
            {
                _htmlTemplate = value;
                HideTextView = IsMarked("HideTextView");
                Default24HR = IsMarked("Default24HR");
                TimeFormatSelectorVisible = IsMarked("TimeFormatSelectorVisible");
                MarginEntryVisable = IsMarked("MarginEntryVisable");
                ShowKeepUpdatesOption = IsMarked("ShowKeepUpdatesOption");
                ShowKeepUpdatesAutoChecked = IsMarked("ShowKeepUpdatesAutoChecked");
            }
        }

        public string ScreenHtml
        {
            get { return _screenHtml ?? (_screenHtml = Render(HTMLTemplate, "12")); }
            set { _screenHtml = value; }
        }

        public string ScreenText
        {
            get { return _screenText ?? (_screenText = Render(TextTemplate, "12")); }
            set { _screenText = value; }
        }

        public string ScreenHtml24
        {
            get { return _screenHtml24 ?? (_screenHtml24 = Render(HTMLTemplate, "24") ?? ScreenHtml); }
            set { _screenHtml24 = value; }
        }

        public string ScreenText24
        {
            get { return _screenText24 ?? (_screenText24 = Render(TextTemplate, "24") ?? ScreenText); }
            set { _screenText24 = value; }
        }

        public bool WaterMark { get; set; }
        public string AuthResponse { get; set; }
        public bool HideTextView { get; set; }
        public bool Default24HR { get; set; }
        public bool TimeFormatSelectorVisible { get; set; }
        public bool MarginEntryVisable { get; set; }
        public bool ShowKeepUpdatesOption { get; set; }
        public bool ShowKeepUpdatesAutoChecked { get; set; }

        /// <summary>
        /// Drops the rendered screens, so the next read renders them again from Data.
        /// </summary>
        public void Clear()
        {
            _screenHtml = _screenText = _screenHtml24 = _screenText24 = null;
        }

        private string Render(string template, string timeFormat)
        {
            if (template == null || Data == null) return null;
            Data["TimeFormat"] = timeFormat;
            return TemplateGenerator.Generate(Data, template);
        }

        private bool IsMarked(string flag)
        {
            return _htmlTemplate != null && _htmlTemplate.Contains("<!--$" + flag + "-->");
        }
    }
}
