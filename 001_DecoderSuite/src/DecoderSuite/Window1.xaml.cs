/*
 * Drives the decoder window. Each Show button picks a module controller, and a background worker
 * runs it against the detected GDS. The completion handler then fills either the history grid or
 * the decoder screens. A second worker renders the 12- or 24-hour screen variant picked by the
 * Format radios, and the copy buttons are enabled only after that render completes. The copy
 * handlers turn the rendered HTML into static content, replacing form controls with their values
 * and removing helper markup, then put it on the clipboard with retries. State passes between
 * these steps through the mc, curGDS, ViewMode and decodedData members, while row height and
 * version numbers persist in application settings.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using DecoderSuite.Classes;
using DecoderSuite.Modules;
using DecoderSuite.Modules.Availability;
using DecoderSuite.Modules.History;
using DecoderSuite.Modules.Itinerary;
using DecoderSuite.Modules.LastResponse;
using DecoderSuite.Modules.Shopping;
using DecoderSuite.Modules.TimeTable;
using DecoderSuite.Properties;
using mshtml;
using Pelvirio.ApplicationFramework.DependancyManager;
using Pelvirio.ApplicationFramework.GDS;
using Pelvirio.ApplicationFramework.Models.General;
using Pelvirio.ApplicationFramework.Shared.Helpers;
using Serilog;
using MessageBox = System.Windows.MessageBox;

namespace DecoderSuite
{
    public partial class Window1
    {
        /// <summary>
        /// Static logger bound to this class; the helper's logger must be initialised before this
        /// context logger is taken from it.
        /// </summary>
        private static ILogger _log;
        /// <summary>
        /// GDS detected by the last worker run; it keeps an earlier run's value when GetGDS throws,
        /// and is read by the completion and view handlers.
        /// </summary>
        private IGDS curGDS { set; get; }
        
        private readonly BackgroundWorker _bgWorker;
        private readonly BackgroundWorker _templateWorker;
        /// <summary>
        /// Controller picked by the last Show handler; null until the first run, which
        /// RadioButton_Checked uses to skip rendering before any decode.
        /// </summary>
        private IModuleController mc { set; get; }
        /// <summary>
        /// One of "Decoder", "History" or "Quote"; decides which grid SwitchScreenMode shows and
        /// which populate method runs after a decode.
        /// </summary>
        private string ViewMode { set; get; }

        /// <summary>
        /// Holds the latest copy confirmation window; each successful copy replaces it with a new
        /// one.
        /// </summary>
        private CopyComplete successMsg;

        /// <summary>
        /// Result of the last controller run, written on the worker thread and read on the UI
        /// thread only after the worker completes.
        /// </summary>
        public DecoderViewModel decodedData { set; get; }

        public Window1()
        {
            SerilogHelper.InitLogger("FabrikamDecoderSuite");
            _log = SerilogHelper.ZENMETRALogger.ForContext<Window1>();
            InitializeComponent();
            ViewMode = "Decoder";
            _log.Information("Starting Decoder Suite");
            _bgWorker = new BackgroundWorker();
            _bgWorker.DoWork += _bgWorker_DoWork;
            _bgWorker.RunWorkerCompleted += _bgWorker_RunWorkerCompleted;

            _templateWorker = new BackgroundWorker();
            _templateWorker.DoWork += _templateWorker_DoWork;
            _templateWorker.RunWorkerCompleted += _templateWorker_RunWorkerCompleted;

            // Copy buttons stay disabled until a screen render completes and enables them.
            CopyHTML.IsEnabled = false;
            CopyHTMLOnly.IsEnabled = false;
            CopyText.IsEnabled = false;

            HeaderVersionNumber.Text = Settings.Default.AppVersion;
        }

        private void ShowItinerary(object sender, RoutedEventArgs e)
        {
            // Ignoring clicks while a run is busy keeps mc and ViewMode from being swapped under
            // the worker that is using them.
            if (_bgWorker.IsBusy) return;
            ViewMode = "Decoder";
            mc = new ItineraryController();
            RunDecoder();
        }

        private void ShowAvailability(object sender, RoutedEventArgs e)
        {
            if (_bgWorker.IsBusy) return;
            ViewMode = "Decoder";
            mc =
                new AvailabilityController{ NumPages = cbNumPages.SelectedIndex + 1, IgnoreWL = chkIgnoreWL.IsChecked.Value, ExcludeCodeShare = chkIgnoreCodeShare.IsChecked.Value};
            RunDecoder();
        }

        private void ShowTimeTable(object sender, RoutedEventArgs e)
        {
            if (_bgWorker.IsBusy) return;
            ViewMode = "Decoder";
            mc = new TimeTableController(){ NumPages = cbNumPages.SelectedIndex + 1, ExcludeCodeShare = chkIgnoreCodeShare.IsChecked.Value};
            RunDecoder();
        }

        private void ShowShopping(object sender, RoutedEventArgs e)
        {
            if (_bgWorker.IsBusy) return;
            ViewMode = "Decoder";
            mc = new ShoppingController{ ExcludeCodeShare = chkIgnoreCodeShare.IsChecked.Value};
            RunDecoder();
        }

        private void ShowHistory(object sender, RoutedEventArgs e)
        {
            if (_bgWorker.IsBusy) return;
            // History runs set their own mode so the completion handler fills the history grid
            // instead of the decoder screens.
            ViewMode = "History";
            mc = new HistoryController();
            RunDecoder();
        }

        private void ShowLastResponse(object sender, RoutedEventArgs e)
        {
            if (_bgWorker.IsBusy) return;
            ViewMode = "Decoder";
            mc = new LastRespController();
            RunDecoder();
        }

        /// <summary>
        /// The Show handlers return while a run is in progress, so the running worker keeps its
        /// controller and view mode.
        /// </summary>
        private void RunDecoder()
        {
            // Copy is disabled again so no copy reads the previous run's screen while a new decode
            // is in progress.
            CopyHTML.IsEnabled = false;
            CopyHTMLOnly.IsEnabled = false;
            CopyText.IsEnabled = false;
            _log.Information("Decoder Suite - Run Start");
            //Set Loading Spinner 
            loadingImage.Visibility = Visibility.Visible;
            // RunWorkerAsync throws if the worker is already busy, so the Show handlers' check is
            // repeated here.
            if (!_bgWorker.IsBusy)
            {
                _bgWorker.RunWorkerAsync();
            }
        }

        private void _bgWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            _log.Information("Getting GDS");
            // Runs on the worker thread: the GDS is detected afresh on every run, and any
            // exception here or in mc.Run reaches the completion handler as e.Error.
            curGDS = GDSSelector.GetGDS();
            _log.Information("GDS detected : {GDSName}",curGDS.GDSName);

            decodedData = mc.Run(curGDS);

            // The two extra entries go into the controller's data only when it returned a data
            // dictionary; a null Data skips them.
            if (decodedData.Data != null)
            {
                decodedData.Data.Add("AppInUse","DECODERSUITE");
                decodedData.Data.Add("EnglishCulture", new System.Globalization.CultureInfo("en-US"));
            }
        }
        
        private void _bgWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Completion runs on the UI thread, so message boxes and controls can be used here
            // directly.
            if (e.Error != null)
            {
                _log.Error(e.Error, "Background Worker Exception");
                string errCont = e.Error.Message;
                // The hub message is used only for AmadeusJALRATO. Every other error shows the stack
                // trace as well.
                if (errCont.StartsWith("Pelvirio Hub communication failed") && (curGDS?.GDSName == "AmadeusJALRATO"))
                {
                    errCont += Environment.NewLine + Environment.NewLine 
                        + "Please ensure the Fabrikam Hub is running and try again." 
                        + Environment.NewLine + Environment.NewLine
                        + "If problem persists, please report to Fabrikam Systems via support@fabrikam.example";
                    MessageBox.Show(errCont, "Error Occured", MessageBoxButton.OK, MessageBoxImage.Error);
                } else { 
                    // curGDS?.GDSName gives an empty name when no GDS was ever detected; if GetGDS
                    // failed after an earlier run, it still names the earlier GDS.
                    errCont += " from " + curGDS?.GDSName + Environment.NewLine + Environment.NewLine 
                        + "Please ensure User is signed into the GDS and try again." 
                        + Environment.NewLine + Environment.NewLine 
                        + "If problem persists please report to Fabrikam Systems via support@fabrikam.example";
                    MessageBox.Show(errCont + Environment.NewLine + Environment.NewLine + "Trace Info:" + e.Error.StackTrace, 
                                    "Error Occured", MessageBoxButton.OK, MessageBoxImage.Error);

                }
                // The error path hides the spinner and skips the version check; the copy buttons
                // stay disabled from RunDecoder.
                loadingImage.Visibility = Visibility.Hidden;
                return;
            }
            // Quote mode fills neither view, but the version check below still runs.
            if (ViewMode != "Quote")
            {
                if (ViewMode == "History") PopulateHistoryView(); else PopulateDecoderView();
            }
            // mc.LatestVersion is checked after each successful run; CheckVersion ignores blank
            // values.
            CheckVersion(mc.LatestVersion);
        }

        private void _templateWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            // The argument is Format12's checked state when the render was queued: true reads the
            // 12-hour properties, false the 24-hour ones. The values are only logged here; the
            // completion handler reads the same properties again on the UI thread for the viewers.
            if ((bool)e.Argument)
            {
                _log.Information("Building HTML 12");
                string htmlData = decodedData.ScreenHtml;
                _log.Information(htmlData);
                _log.Information("Building Text 12");
                string txtData = decodedData.ScreenText;
                _log.Information(txtData);
            }
            else
            {
                _log.Information("Building HTML 24");
                string htmlData = decodedData.ScreenHtml24;
                _log.Information(htmlData);
                _log.Information("Building Text 24");
                string txtData = decodedData.ScreenText24;
                _log.Information(txtData);
            }
        }

        private void _templateWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Format12 is read again here, so a radio change during the render decides which
            // variant is shown.
            if (Format12.IsChecked.Value)
            {
                // HideTextView sends the HTML to the HTML-only viewer and leaves the text viewer
                // alone; otherwise both the HTML viewer and the text viewer are filled.
                if (decodedData.HideTextView)
                {
                    _log.Information("Populating HTML Only 12");
                    HTMLOnlyViewer.NavigateToString(decodedData.ScreenHtml);
                }
                else
                {
                    _log.Information("Populating HTML 12");
                    HTMLViewer.NavigateToString(decodedData.ScreenHtml);
                    _log.Information("Populating Text 12");
                    TextViewer.Text = decodedData.ScreenText;
                }                   
            }
            else
            {
                if (decodedData.HideTextView)
                {
                    _log.Information("Populating HTML Only 24");
                    HTMLOnlyViewer.NavigateToString(decodedData.ScreenHtml24);
                }
                else
                {
                    _log.Information("Populating HTML 24");
                    HTMLViewer.NavigateToString(decodedData.ScreenHtml24);
                    _log.Information("Populating Text 24");
                    TextViewer.Text = decodedData.ScreenText24;
                }
            }
            // Resets any watermark brush left by an earlier watermarked run; a watermarked run
            // keeps the brush set in PopulateDecoderView.
            if (!decodedData.WaterMark) TextViewer.Background = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.White);
            MarginSelector.IsEnabled = decodedData.MarginEntryVisable;
            MarginSelector.Visibility = decodedData.MarginEntryVisable ? Visibility.Visible : Visibility.Hidden;
            TimeFormatSelector.Visibility = decodedData.TimeFormatSelectorVisible ? Visibility.Visible : Visibility.Hidden;
            KeepUpdatesOnCopyCheckBox.Visibility = decodedData.ShowKeepUpdatesOption ? Visibility.Visible : Visibility.Hidden;
            KeepUpdatesOnCopyCheckBoxHTMLOnly.Visibility = decodedData.ShowKeepUpdatesOption ? Visibility.Visible : Visibility.Hidden;
            KeepUpdatesOnCopyCheckBox.IsChecked = decodedData.ShowKeepUpdatesAutoChecked;
            KeepUpdatesOnCopyCheckBoxHTMLOnly.IsChecked = decodedData.ShowKeepUpdatesAutoChecked;
            // The copy buttons are enabled only here, after a screen render, and RunDecoder
            // disables them again.
            CopyHTML.IsEnabled = true;
            CopyHTMLOnly.IsEnabled = true;
            CopyText.IsEnabled = true;
            loadingImage.Visibility = Visibility.Hidden;
            // Errors gathered by the controller are listed in a modal window owned by the main
            // window, after the screens are already filled.
            if (decodedData.ErrorMessages.Count > 0)
            {
                var errWindow = new ErrorsOccured
                {
                    Owner = Application.Current.MainWindow,
                    ErrorLV = { ItemsSource = decodedData.ErrorMessages}
                };
                errWindow.ShowDialog();
            }
            _log.Information("Decoder Suite - Run Finished");
        }

        private void PopulateDecoderView()
        {
            // Grids are switched first so the right viewer is visible before the render that fills
            // it.
            SwitchScreenMode();
            _log.Information("Populating View");

            // Without a GDS or a result, nothing below runs.
            if (curGDS == null) return;
            if (decodedData == null) return;
            // The watermark image is loaded from a remote address into a brush aligned top-left
            // and not stretched, placed behind the text viewer.
            if (decodedData.WaterMark)
            {
                _log.Information("Populating With Watermark");
                var myBrush = new System.Windows.Media.ImageBrush();
                myBrush.ImageSource = new System.Windows.Media.Imaging.BitmapImage(
                    new Uri(@"https://www.fabrikam.example/ClickOnce/Images/SampleData.png", UriKind.Absolute));
                myBrush.AlignmentX = System.Windows.Media.AlignmentX.Left;
                myBrush.AlignmentY = System.Windows.Media.AlignmentY.Top;
                myBrush.Stretch = System.Windows.Media.Stretch.None;
                TextViewer.Background = myBrush;
            }

            // Only an auth response other than empty, "Valid" or "Invalid" (in any case) is shown;
            // for example "valid" is silent, but any other message pops a warning.
            if (!string.IsNullOrEmpty(decodedData.AuthResponse) && !decodedData.AuthResponse.Equals("Valid", StringComparison.OrdinalIgnoreCase) &&
                 !decodedData.AuthResponse.Equals("Invalid", StringComparison.OrdinalIgnoreCase))
            {
                _log.Information("Displaying Authentication Message");
                MessageBox.Show( decodedData.AuthResponse, "Decoder Message - Authentication", MessageBoxButton.OK, MessageBoxImage.Warning);
            }

            // If the wanted radio is already checked, the screen renders directly; otherwise only
            // the radio is checked, and its Checked event, handled by RadioButton_Checked, starts
            // the render, so either way one render is queued.
            if (decodedData.Default24HR)
            {
                if (Format24.IsChecked.GetValueOrDefault())
                {
                    PopulateDecoderScreen();
                }
                else
                {
                    Format24.IsChecked = true;
                }
            }
            else
            {
                if (Format12.IsChecked.GetValueOrDefault())
                {
                    PopulateDecoderScreen();
                }
                else
                {
                    Format12.IsChecked = true;
                }
            }

        }

        /// <summary>
        /// While a render is running no second one starts: its completion shows the screens for
        /// the radio button's state at that time, rendering them then if needed.
        /// </summary>
        private void PopulateDecoderScreen()
        {
            if (!_templateWorker.IsBusy) _templateWorker.RunWorkerAsync(Format12.IsChecked.Value);
        }

        private void PopulateHistoryView()
        {
            SwitchScreenMode();
            // History items are bound, all groups expanded, and then the columns are fitted.
            historyDataGrid1.DataSource = decodedData.HistoryItems;
            historyDataGrid1.ExpandAllGroups();
            // Invoke at Background priority waits until higher-priority queued work such as layout
            // has run, so the columns are fitted to the rows just bound.
            HistoryView.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Background, new Action(HistoryView.BestFitColumns));
            // The history path hides the spinner itself, because the template worker that does
            // this for decoder views is not used here.
            loadingImage.Visibility = Visibility.Hidden;
            _log.Information("Decoder Suite - Run Finished");
        }

        private void SwitchScreenMode()
        {
            // Quote collapses all three grids, History shows only the history grid, and any other
            // mode shows one of the two decoder grids, chosen by HideTextView.
            if (ViewMode == "Quote")
            {
                DecoderViewGrid.Visibility = Visibility.Collapsed;
                DecoderViewHTMLOnlyGrid.Visibility = Visibility.Collapsed;
                HistoryGrid.Visibility = Visibility.Collapsed;
            }
            else if (ViewMode == "History")
            {
                DecoderViewGrid.Visibility = Visibility.Collapsed;
                DecoderViewHTMLOnlyGrid.Visibility = Visibility.Collapsed;
                HistoryGrid.Visibility = Visibility.Visible;
            }
            else
            {
                if (decodedData.HideTextView)
                {
                    DecoderViewHTMLOnlyGrid.Visibility = Visibility.Visible;
                    DecoderViewGrid.Visibility = Visibility.Collapsed;
                }
                else
                {
                    DecoderViewHTMLOnlyGrid.Visibility = Visibility.Collapsed;
                    DecoderViewGrid.Visibility = Visibility.Visible;
                }

                HistoryGrid.Visibility = Visibility.Collapsed;               
            }
        }

        private void CopyHtmlToClipboard(object sender, RoutedEventArgs e)
        {
            try
            {
                _log.Information("HTML Clipboard - Start");
                // Nothing is copied before a render has produced HTML.
                if (decodedData == null || string.IsNullOrEmpty(decodedData.ScreenHtml)) return;

                _log.Information("HTML Clipboard - Build Output");
                var copyUpdatedScreen = false;
                // When keep-updates is offered, the checkbox in the visible grid decides it, and
                // the choice is stored back so the next render checks the box the same way.
                if (decodedData.ShowKeepUpdatesOption)
                {
                    copyUpdatedScreen = decodedData.HideTextView ? KeepUpdatesOnCopyCheckBoxHTMLOnly.IsChecked.Value : KeepUpdatesOnCopyCheckBox.IsChecked.Value;
                    decodedData.ShowKeepUpdatesAutoChecked = copyUpdatedScreen;
                }

                var sourceHtmlDocument = decodedData.HideTextView ? (HTMLDocument)HTMLOnlyViewer.Document : (HTMLDocument)HTMLViewer.Document;

                // With keep-updates, the edits below go to a clone and the on-screen controls keep
                // what the user set; without it they go to the live viewer document, which is
                // re-rendered after the copy to undo them.
                var htmlDocument = copyUpdatedScreen ? CloneDocument(sourceHtmlDocument) : sourceHtmlDocument;

                _log.Information("HTML Clipboard - Get Selectors");


                // Blocks named DecoderAutoHideArea are removed from the copy entirely.
                var autoHideBlocks = htmlDocument.getElementsByName("DecoderAutoHideArea");
                foreach (var autoHideBlock in autoHideBlocks)
                {
                    _log.Information("HTML Clipboard - Hiding AutoHide area");
                    var attNode = (IHTMLDOMNode)autoHideBlock;
                    attNode.parentNode.removeChild(attNode);
                }

                var upIdentifiers = htmlDocument.getElementsByName("FareAllowMarkup");
                var dsOptions = htmlDocument.getElementsByName("DecoderOptions");
                var dsTextBoxes = htmlDocument.getElementsByName("DecoderUserInput");
                var dsHtmlField = htmlDocument.getElementsByName("DecoderUserInputTextArea");
                var dsTickBoxes = htmlDocument.getElementsByName("DecoderSelector");
                var dsHtmlText = htmlDocument.getElementsByName("DecoderHtmlTextArea");

                // The FAMBase and FAMOrig attributes, which Apply_Click reads for markup, are
                // stripped so they do not travel with the copied HTML.
                foreach (IHTMLDOMNode upNode in upIdentifiers)
                {
                    var svalBase = ((IHTMLElement) upNode).getAttribute("FAMBase", 0);
                    var svalOrig = ((IHTMLElement)upNode).getAttribute("FAMOrig", 0);
                    if (svalBase != null) upNode.attributes.removeNamedItem("FAMBase");
                    if (svalOrig != null) upNode.attributes.removeNamedItem("FAMOrig");
                }

                // Each dropdown, input and text area below is replaced by its current value as
                // plain content. An empty value becomes &nbsp; so the cell is not left empty.
                foreach (var htmlobj in dsOptions)
                {
                    _log.Information("HTML Clipboard - Get Options");
                    var elem = (HTMLSelectElement)htmlobj;
                    var value = elem.value;
                    if (string.IsNullOrEmpty(value)) value = "&nbsp;";
                    elem.parentElement.innerHTML = value;
                }

                foreach (var htmlobj in dsTextBoxes)
                {
                    _log.Information("HTML Clipboard - User Inputs");
                    var elem = (HTMLInputElement)htmlobj;
                    var value = elem.value;
                    if (string.IsNullOrEmpty(value)) value = "&nbsp;";
                    elem.parentElement.innerHTML = value;
                }

                foreach (var htmlobj in dsHtmlField)
                {
                    _log.Information("HTML Clipboard - User Input Text Areas");
                    var elem = (HTMLTextAreaElement)htmlobj;
                    // Line breaks become <br>; "\r\n" is replaced first, so "a\r\nb" gives
                    // "a<br>b" rather than leaving a stray "\r". A null value stays null and
                    // becomes &nbsp;.
                    var value = elem.value?.Replace("\r\n", "<br>").Replace("\n", "<br>");
                    if (string.IsNullOrEmpty(value)) value = "&nbsp;";
                    elem.parentElement.innerHTML = value;
                }
                
                // Numbers the checked Shopping line options in document order: three checked Line
                // boxes become Price Option 1, 2 and 3, and unchecked boxes use no number.
                var counter = 1;
                foreach (var htmlobj in dsTickBoxes)
                {
                    _log.Information("HTML Clipboard - Cycle Selectors/Tick Box");
                    var inputEle = (HTMLInputElement)htmlobj;
                    var domNode = (IHTMLDOMNode)htmlobj;
                    var itemName = inputEle.id;
                    var cbArea = inputEle.@checked;
                    // An unchecked box removes every element whose name equals the box's id, which
                    // drops the content that box selects.
                    if (!cbArea)
                    {
                        var elements = htmlDocument.getElementsByName(itemName);
                        foreach (IHTMLDOMNode tickNode in elements)
                        {
                            tickNode.parentNode.removeChild(tickNode);
                        }
                    }
                    else
                    {
                        // A checked box is itself removed, except Shopping Line boxes, whose
                        // parent text is replaced by the numbered label.
                        if (mc is ShoppingController && itemName.StartsWith("Line"))
                        {
                            inputEle.parentElement.innerText = "Price Option " + (counter++);
                        }
                        else domNode.parentNode.removeChild(domNode);
                    }
                }

                // If the screen has DecoderHtmlTextArea blocks, their plain text is copied instead
                // of the HTML document.
                if(dsHtmlText.length > 0)
                {
                    CopyHtmlTextToClipboard(dsHtmlText, copyUpdatedScreen);
                }
                else
                {
                    _log.Information("HTML Clipboard - Get Outer HTML");
                    var literalHtml = htmlDocument.documentElement.outerHTML;
                    _log.Information("HTML Clipboard - Build Outlook Metadata");
                    // ClipboardHtml.Build wraps the outer HTML before it goes on the clipboard in
                    // HTML format.
                    var clipboardString = ClipboardHtml.Build(literalHtml);

                    _log.Information("HTML Clipboard - place on clipboard");
                    PlaceOnClipboard("HTML", clipboardString, 5);
                    _log.Information("HTML Clipboard - Finish");
                    // Re-rendering restores the live document that the steps above edited; with
                    // keep-updates only the clone was edited, so there is no re-render.
                    if(!copyUpdatedScreen) PopulateDecoderScreen();
                }
            }
            catch (Exception exc)
            {
                // Any failure is logged and shown to the user along with its message and stack
                // trace.
                _log.Error(exc, "Copy HTML Fail");
                MessageBox.Show($"Exception while copying HTML to Clipboard, Please report to Fabrikam Systems{Environment.NewLine}{exc.Message}{Environment.NewLine}{exc.StackTrace}", "Copy HTML Fail", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
        
        /// <summary>
        /// Produces a separate copy of the body that keeps the user's current entries; the source
        /// document's default values and selections are also changed to match them.
        /// </summary>
        public HTMLDocument CloneDocument(HTMLDocument sourceDoc)
        {
            // Live values are not part of outerHTML, so the current state is first copied into the
            // defaults, which are written out as attributes.
            foreach (IHTMLElement element in sourceDoc.getElementsByTagName("input"))
            {
                var input = element as HTMLInputElement;
                if (input != null)
                {
                    if (input.type == "checkbox" || input.type == "radio")
                        input.defaultChecked = input.@checked;
                    else
                        input.defaultValue = input.value;
                }
            }

            // A text area writes out its inner content, so the current value is set as inner text
            // as well as a value attribute.
            foreach (IHTMLElement element in sourceDoc.getElementsByTagName("textarea"))
            {
                var textArea = element as HTMLTextAreaElement;
                if (textArea != null && textArea.value != null)
                {
                    textArea.setAttribute("value", textArea.value);
                    textArea.innerText = textArea.value;
                }
            }
            
            // Each option's selected state becomes its default, so the clone keeps the chosen
            // entry.
            foreach (IHTMLElement element in sourceDoc.getElementsByTagName("select"))
            {
                var select = element as HTMLSelectElement;
                if (select != null)
                    foreach (IHTMLElement optionElement in select.options)
                    {
                        var option = optionElement as HTMLOptionElement;
                        if (option != null)
                            option.defaultSelected = option.selected;
                    }
            }

            // A new empty document is created from a COM class id and filled by writing the source
            // body's HTML; close() ends the write so the document is complete.
            HTMLDocument document = (HTMLDocument)Activator.CreateInstance(Marshal.GetTypeFromCLSID(new Guid("25336920-03F9-11CF-8FD0-00AA00686F13")));

            IHTMLDocument2 document2 = (IHTMLDocument2)document;
            // Only the body is written, so anything outside it in the source document is not in
            // the clone.
            document2.write(((IHTMLDocument2)sourceDoc).body.outerHTML);
            document2.close();

            return document;
        }

        private void CopyHtmlTextToClipboard(IHTMLElementCollection dsHtmlText, bool keepUpdates)
        {
            var txtClipboardStringBuilder = new System.Text.StringBuilder();
            // Text from all blocks is joined in document order with no separator between blocks.
            foreach (var htmlobj in dsHtmlText)
            {
                var elem = (HTMLBlockElement)htmlobj;

                // innerText avoids traversing HTML tables; formatting is not kept.
                txtClipboardStringBuilder.Append(elem.innerText);
            }
            // When no text was gathered, nothing is copied and no re-render runs.
            if (txtClipboardStringBuilder.Length > 0)
            {
                _log.Information("HTML Clipboard - place Pre Text on clipboard");
                PlaceOnClipboard("TEXT", txtClipboardStringBuilder.ToString(), 5);
                _log.Information("HTML Clipboard - Finish");
                if (!keepUpdates) PopulateDecoderScreen();
            }
        }

        private void CopyTextToClipboard(object sender, RoutedEventArgs e)
        {
            try
            {
                _log.Information("TEXT Clipboard - Start");
                // The text viewer's content is copied as it stands; an empty viewer copies
                // nothing.
                if (decodedData == null || string.IsNullOrEmpty(TextViewer.Text)) return;

                _log.Information("TEXT Clipboard - place on clipboard");
                PlaceOnClipboard("TEXT", TextViewer.Text, 5);
                _log.Information("TEXT Clipboard - Finish");
            }
            catch (Exception exc)
            {
                _log.Error(exc, "Copy Text Fail");
                MessageBox.Show($"Exception while copying TEXT to Clipboard, Please report to Fabrikam Systems{Environment.NewLine}{exc.Message}{Environment.NewLine}{exc.StackTrace}", "Copy TEXT Fail", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Retries on any clipboard failure, pausing one second on the calling thread each time: a
        /// counter of 5 allows six attempts (5 down to 0), and only the attempt at 0 reports the
        /// failure.
        /// </summary>
        private void PlaceOnClipboard(string outputType, string dataToPaste, int counter)
        {
            try
            {
                _log.Information("Place On Clipboard - Clear Clipboard");
                Clipboard.Clear();
                if (outputType == "HTML")
                {
                    _log.Information("Place on clipboard - Set HTML Output");
                    Clipboard.SetText(dataToPaste, TextDataFormat.Html);
                }
                else
                {
                    _log.Information("Place on clipboard - Set Text Output");
                    Clipboard.SetText(dataToPaste, TextDataFormat.Text);
                }
                // A non-modal confirmation window, owned by the main window, appears for each
                // successful attempt.
                successMsg = new CopyComplete { Owner = Application.Current.MainWindow };
                successMsg.Show();
            }
            catch (Exception exc)
            {
                // Outer calls that recursed only retry; the error message comes from the innermost
                // call, so it is shown once.
                if (counter != 0)
                {
                    System.Threading.Thread.Sleep(1000);
                    PlaceOnClipboard(outputType, dataToPaste, counter - 1);
                }
                if (counter == 0)
                {
                    _log.Error(exc, "Error Placing On Clipboard");
                    MessageBox.Show("Clipboard Not Available, please try again", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
        }

        private void AppWindow_Loaded(object sender, RoutedEventArgs e)
        {

            // A saved row height taller than the grid is clamped to the grid's height less 5: a
            // saved 600 with a 450 grid gives 445.
            if (Settings.Default.HTMLRowHeight > DecoderViewGrid.ActualHeight)
            {
                Settings.Default.HTMLRowHeight = DecoderViewGrid.ActualHeight - 5;
            }
            
            // The saved height is applied in pixels to the row definition.
            BugInWPFWithGridSplitterSoHavingToDoThisInCode.Height = new GridLength(Settings.Default.HTMLRowHeight);
        }
        private void AppWindow_Closing(object sender, CancelEventArgs e)
        {         
            // The row's current height is saved for the next start, and then the logger is closed.
            Settings.Default.HTMLRowHeight = BugInWPFWithGridSplitterSoHavingToDoThisInCode.Height.Value;
            Settings.Default.Save();
            //close log
            SerilogHelper.CloseLogger();
        }

        /// <summary>
        /// Re-renders the screen for the radio just checked, through PopulateDecoderScreen's busy
        /// guard.
        /// </summary>
        private void RadioButton_Checked(object sender, RoutedEventArgs e)
        {
            //Don't try doing anything if screen not loaded yet (collapsable radio group fires the top one after ) ----OR---- if Decoder not yet run
            if (mc != null) PopulateDecoderScreen();
        }

        private void Apply_Click(object sender, RoutedEventArgs e)
        {
            // Shopping results are marked up in the data and re-rendered; results with GeneralInfo
            // are marked up directly in the shown HTML.
            if (decodedData.Data.ContainsKey("ShoppingItems"))
            {
                foreach (FareWithFlights obItem in (List<FareWithFlights>)decodedData.Data["ShoppingItems"])
                {
                    // Empty text means zero markup. Every item parses the same text, so invalid
                    // text fails on the first item and returns before any item changes.
                    if (string.IsNullOrEmpty(MarkUpValue.Text))
                    {
                        obItem.FareMarkupValue = decimal.Zero;
                    }
                    else if (decimal.TryParse(MarkUpValue.Text, out var markupValue))
                    {
                        obItem.FareMarkupValue = markupValue;
                    }
                    else
                    {
                        MessageBox.Show("Markup Value entered is not a valid Amount");
                        return;
                    }
                    obItem.FareMarkUpIsPercentage = MUPct.IsChecked.Value;

                }
                // After the loop the view model is cleared and the screen re-rendered; an empty
                // item list still triggers both.
                decodedData.Clear();
                PopulateDecoderScreen();
            }
            else if (decodedData.Data.ContainsKey("GeneralInfo"))
            {
                // Here empty text leaves the screen unchanged, unlike the shopping path, where it
                // sets zero.
                if (string.IsNullOrEmpty(MarkUpValue.Text)) return;
                try
                {
                    var isPercentage = MUPct.IsChecked.Value;
                    // decimal.Parse throws on invalid text, and the catch turns that into the same
                    // message as the shopping path.
                    var amt = decimal.Parse(MarkUpValue.Text);
                    
                    var activeScreen = decodedData.HideTextView ? (HTMLDocument)HTMLOnlyViewer.Document : (HTMLDocument)HTMLViewer.Document; 

                    foreach (IHTMLDOMNode upNode in activeScreen.getElementsByName("FareAllowMarkup"))
                    {
                        var svalBase = ((IHTMLElement)upNode).getAttribute("FAMBase", 0);
                        var svalOrig = ((IHTMLElement)upNode).getAttribute("FAMOrig", 0);
                        // Only elements carrying both attributes with non-empty values are
                        // updated; a null from FareMarkup.Apply leaves the text as it is.
                        if (!DBNull.Value.Equals(svalBase) && !DBNull.Value.Equals(svalOrig))
                        {
                            var currentMarkupVal = svalBase.ToString();
                            var origVal = svalOrig.ToString();
                            if (!string.IsNullOrEmpty(currentMarkupVal) && !string.IsNullOrEmpty(origVal))
                            {
                                // The original and current values from the attributes are passed
                                // with the amount and the percentage flag; the element's text is
                                // replaced in the live document without re-rendering.
                                var markedUp = FareMarkup.Apply(origVal, currentMarkupVal, amt, isPercentage);
                                if (markedUp != null) ((IHTMLElement)upNode).innerText = markedUp;
                            }
                        }
                    }
                }
                catch (Exception)
                { 
                    MessageBox.Show("Markup Value entered is not a valid Amount");
                    return;
                }
            }
        }


        private void TextBlock_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Opens the release notes page given in the start info.
            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(@"https://help.fabrikam.example/hc/en-us/articles/200544469-Decoder-Suite-Release-Notes"));
        }


        private void CheckVersion(string latestVersion)
        {
            // A blank latest version skips the check; otherwise all three strings must parse as a
            // Version, or the constructor throws.
            if (!string.IsNullOrWhiteSpace(latestVersion))
            {
                var currVersion = new Version(Settings.Default.AppVersion);
                var newVersion = new Version(latestVersion);
                var prevVersion = new Version(Settings.Default.UserVersion);
                // Versions compare part by part as numbers: current 2.4.1 is older than latest
                // 2.10.0, even though the string "2.4.1" sorts after "2.10.0".
                if (currVersion < newVersion)
                {
                    HeaderVersionNumber.ToolTip = $"Version out of date, v{newVersion} is available. Click to view release notes";
                    HeaderVersionNumber.Foreground = System.Windows.Media.Brushes.Red;
                    HeaderVersionNumber.FontSize = 12;
                    HeaderVersionNumber.FontWeight = FontWeights.Bold;
                    HeaderVersionV.Foreground = System.Windows.Media.Brushes.Red;
                    HeaderVersionV.FontSize = 12;
                    HeaderVersionV.FontWeight = FontWeights.Bold;
                    
                }
                else
                {
                    // When up to date, the stored user version is raised to the current one if it
                    // is lower, and saved; this code never lowers it.
                    if (currVersion > prevVersion)
                    {
                        Settings.Default.UserVersion = currVersion.ToString();
                        Settings.Default.Save();
                    }
                }
            }

        }

        private void HistoryPrintPreview_Click(object sender, RoutedEventArgs e)
        {
            // Shows the history grid's print preview, owned by this window.
            HistoryView.ShowPrintPreviewDialog(this);
        }
        
    }
}
