/*
 * One zoom-list entry, either a fixed percentage or a fit mode, together with the text it shows,
 * which ToString returns.
 */
namespace DevExpress.Wpf.Printing.Native {
    using System;

    public class ZoomMode {
        public string DisplayedText { get; private set; }


        public double ZoomValue { get; private set; }
        public ZoomFitMode ZoomFitMode { get; private set; }
        public bool IsFitMode { get; private set; }

        public ZoomMode(double zoomValue) {
            ZoomValue = zoomValue;
            // For example, 150 gives "150%". The current culture formats the number, so 87.5 may
            // show as "87,5%".
            DisplayedText = string.Format("{0}%", zoomValue);
            IsFitMode = false;
        }
        public ZoomMode(ZoomFitMode zoomMode) {
            ZoomFitMode = zoomMode;
            // Needs a PrintPreviewStringId named "ZoomTo" plus the mode name, or Enum.Parse
            // throws.
            PrintPreviewStringId PsringId = (PrintPreviewStringId)Enum.Parse(typeof(PrintPreviewStringId), "ZoomTo" + ZoomFitMode.ToString());
            DisplayedText = PrintPreviewLocalizer.GetString(PsringId);
            IsFitMode = true;
        }
        public override string ToString() {
            return DisplayedText;
        }
    }
}
