/*
 * Copies the view model's preview HTML to the Windows clipboard in the HTML clipboard format.
 * Execute strips line breaks and tabs and prepends a header whose four offsets start as
 * six-character placeholders. It fills those in with UTF-8 byte offsets and hands the text to
 * PlaceOnClipboard. PlaceOnClipboard retries a busy clipboard at one-second intervals and reports
 * success or final failure in a message box. Failures in Execute itself are logged and shown with
 * the stack trace.
 */
using LorviNix.Models;
using LorviNix.ViewModels;
using Pelvirio.ApplicationFramework.Shared.Helpers;
using System;
using System.Windows.Input;
using Serilog;
using System.Windows;
using System.Threading;
using System.Text;

namespace LorviNix.Commands
{
    public class CopyToClipboard : ICommand
    {
        private static readonly ILogger _log = SerilogHelper.ZENMETRALogger.ForContext<CopyToClipboard>();
        private readonly ItineraryGenerateViewModel _vmodel;

        public CopyToClipboard(ItineraryGenerateViewModel vmodel)
        {
            _vmodel = vmodel;
        }

        public bool CanExecute(object parameter)
        {
            return true;
        }

        /// <summary>
        /// Declared to satisfy ICommand but never raised here; CanExecute is always true.
        /// </summary>
        public event EventHandler CanExecuteChanged;

        public void Execute(object parameter)
        {
                        
            try
            {
                _log.Information("HTML Clipboard - Start");
                _log.Information("HTML Clipboard - Build Output");

                var sb = new StringBuilder();

                // Each placeholder, such as {StHt}, is six characters wide, the same width as the
                // zero-padded offset that replaces it. Offsets measured on this text therefore
                // stay correct after substitution, as long as each fits in six digits.
                sb.Append($"Version:0.9{Environment.NewLine}StartHTML:{{StHt}}{Environment.NewLine}EndHTML:{{EdHt}}{Environment.NewLine}StartFragment:{{StFr}}{Environment.NewLine}EndFragment:{{EdFr}}{Environment.NewLine}<!DOCTYPE>{Environment.NewLine}");

                _log.Information("HTML Clipboard - Get Outer HTML");

                var outputText = _vmodel.PreviewHTML;

                outputText = outputText.Replace("\n", "").Replace("\r", "").Replace("\t", "").Replace("\\\"", "'");
                sb.Append(outputText);

                var dataTextBefore = sb.ToString();
                _log.Information("HTML Clipboard - Build Outlook Metadata");

                // The clipboard holds the text as UTF-8, so offsets count UTF-8 bytes. The HTML
                // ends after </html>; the fragment runs from the first <body to the last </body>.
                string StHt = ByteOffset(dataTextBefore, dataTextBefore.IndexOf("<html"));
                // A missing <html, <body or </body> makes its index -1, so Substring throws and
                // the catch below reports it. A missing </html> gives -1 + 7 = 6 instead and
                // raises no error.
                string EdHt = ByteOffset(dataTextBefore, dataTextBefore.IndexOf("</html>") + "</html>".Length);
                string StFr = ByteOffset(dataTextBefore, dataTextBefore.IndexOf("<body"));
                string EdFr = ByteOffset(dataTextBefore, dataTextBefore.LastIndexOf("</body>"));

                dataTextBefore = dataTextBefore.Replace("{StHt}", StHt);
                dataTextBefore = dataTextBefore.Replace("{EdHt}", EdHt);
                dataTextBefore = dataTextBefore.Replace("{StFr}", StFr);
                dataTextBefore = dataTextBefore.Replace("{EdFr}", EdFr);


                _log.Information("HTML Clipboard - place on clipboard");

                
                PlaceOnClipboard("HTML", dataTextBefore, 5);


                _log.Information("HTML Clipboard - Finish");

            }
            catch (Exception ex)
            {
                _log.Error(ex, "Copy HTML Fail");
                MessageBox.Show($"Exception while copying HTML to Clipboard, Please report to Pelvirio Solutions{Environment.NewLine}{ex.Message}{Environment.NewLine}{ex.StackTrace}", "Copy HTML Fail", MessageBoxButton.OK, MessageBoxImage.Error);
            }


        }

        /// <summary>
        /// Turns a character index into a byte offset by counting the UTF-8 bytes of the text
        /// before it. For example, "aé&lt;" with index 2 counts a (1 byte) and é (2 bytes) and
        /// returns "000003".
        /// </summary>
        private static string ByteOffset(string text, int charIndex)
        {
            return Encoding.UTF8.GetByteCount(text.Substring(0, charIndex)).ToString().PadLeft(6, '0');
        }

        /// <summary>
        /// Retries by recursion. Called with 5, it makes up to six attempts, with a one-second
        /// Thread.Sleep on the calling thread before each retry, and only a failure at counter 0
        /// shows the unavailable message.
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

                MessageBox.Show("Copied Data To Clipboard", "Success", MessageBoxButton.OK, MessageBoxImage.Information);
            }
            catch (Exception)
            {
                if (counter !=0)
                {
                    Thread.Sleep(1000);
                    PlaceOnClipboard(outputType, dataToPaste, counter - 1);
                }
                if (counter ==0)
                {
                    MessageBox.Show("Clipboard Not Available, please try again", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                }
             
            }
        }
    }
}
