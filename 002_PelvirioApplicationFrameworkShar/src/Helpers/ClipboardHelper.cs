/*
 * Wraps the WPF Clipboard so each call runs on a new background thread set to a single-threaded
 * apartment, which the clipboard API needs. Data passes through static fields because the thread
 * entry points take no arguments. The read and clear calls block the caller with Join until their
 * worker ends. The read workers retry failed reads with a growing delay and leave an error that
 * the public method rethrows. The place calls start their worker and return at once, so the caller
 * never learns whether the text reached the clipboard.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows;

namespace Pelvirio.ApplicationFramework.Shared.Helpers
{
    /// <summary>
    /// Helper class that encapsulates methods to interact with the Windows Clipboard
    /// </summary>
    public class ClipboardHelper
    {
        /// <summary>
        /// Input for the place workers. The public method sets it just before its thread starts,
        /// and the worker reads it when it runs.
        /// </summary>
        private static string dataToPaste { get; set; }

        /// <summary>
        /// Result slot that the read workers fill and the public read methods return after Join.
        /// The clear worker also empties it.
        /// </summary>
        private static string dataCopied { get; set; }

        /// <summary>
        /// Error handed from a read worker back to the calling thread. Null means the read
        /// succeeded or found no text.
        /// </summary>
        private static Exception clipboardException;

        /// <summary>
        /// Clears the clipboard.
        /// </summary>
        public static void ClearClipboard()
        {
            // The apartment state must be set before Start. IsBackground stops this thread from
            // keeping the process alive, while Join still makes this method wait for it.
            Thread staThread = new Thread(T_ClearClipboard);
            staThread.IsBackground = true;
            staThread.SetApartmentState(ApartmentState.STA);
            staThread.Start();
            staThread.Join();
        }


        /// <summary>
        /// Reads the text from clipboard.
        /// </summary>
        /// <returns>Text as string</returns>
        public static string ReadTextFromClipboard()
        {
            // Reset first so that an error left by an earlier read is not rethrown for this one.
            clipboardException = null;
            Thread staThread = new Thread(T_ReadTextFromClipboard);
            staThread.IsBackground = true;
            staThread.SetApartmentState(ApartmentState.STA);
            staThread.Start();
            staThread.Join();
            // Only the joined message text crosses back to the caller, not the original exception
            // objects or their stack traces.
            if (clipboardException != null)
            {
                throw new Exception(clipboardException.Message);
            }
            return dataCopied;
        }

        /// <summary>
        /// Reads the HTML from clipboard.
        /// </summary>
        /// <returns>HTML as string</returns>
        public static string ReadHTMLFromClipboard()
        {
            clipboardException = null;
            Thread staThread = new Thread(T_ReadHTMLFromClipboard);
            staThread.IsBackground = true;
            staThread.SetApartmentState(ApartmentState.STA);
            staThread.Start();
            staThread.Join();
            if (clipboardException != null)
            {
                throw new Exception(clipboardException.Message);
            }
            return dataCopied;
        }

        /// <summary>
        /// Places a text on clipboard.
        /// </summary>
        /// <param name="textToPaste">The text to paste.</param>
        public static void PlaceTextOnClipboard(string textToPaste)
        {
            dataToPaste = textToPaste;
            Thread staThread = new Thread(T_PlaceTextOnClipboard);
            staThread.IsBackground = true;
            staThread.SetApartmentState(ApartmentState.STA);
            // There is no Join here, so this method returns before the clipboard is written, and
            // any failure inside the worker is swallowed there.
            staThread.Start();
        }

        /// <summary>
        /// Places a text on clipboard.
        /// </summary>
        /// <param name="htmlToPaste">The HTML to paste.</param>
        public static void PlaceHTMLOnClipboard(string htmlToPaste)
        {
            dataToPaste = htmlToPaste;
            Thread staThread = new Thread(T_PlaceHTMLOnClipboard);
            staThread.IsBackground = true;
            staThread.SetApartmentState(ApartmentState.STA);
            staThread.Start();
        }

        #region Threaded methods

        private static void T_ClearClipboard()
        {
            try
            {
                Clipboard.Clear();
            }
            catch (Exception)
            {
                // The clipboard may be held by another process; leave it as it is.
            }
            // Runs whether or not Clear succeeded, so the cached strings are emptied even when the
            // clipboard itself is left as it was.
            dataCopied = string.Empty;
            dataToPaste = string.Empty;
        }

        private static void T_ReadTextFromClipboard()
        {
            const int max_atempts = 5;
            var counter = 0;
            List<string> allInnerExceptionMessages = new List<string>();
            dataCopied = string.Empty;

            // The break after any read that completes ends the loop, so the emptiness test only
            // matters after a caught failure. An empty clipboard still ends the loop after one
            // attempt.
            while (counter < max_atempts && string.IsNullOrEmpty(dataCopied))
            {
                try
                {
                    dataCopied = Clipboard.ContainsText() ? Clipboard.GetText() : string.Empty;
                    break;
                }
                catch (Exception ex)
                {
                    allInnerExceptionMessages.Add(ExceptionParser.GetInnerException(ex));
                    counter++;
                    // The delay grows with each failure: 1, 2, 3, 4, then 5 seconds. Five failures
                    // therefore block the caller for about 15 seconds before the error is
                    // reported.
                    Thread.Sleep(1000 * counter);
                    dataCopied = string.Empty;
                }
            }
            // Counter reaches 5 only when all five attempts threw. Each line of the stored message
            // holds the exception chain text of one attempt.
            if (counter == max_atempts && string.IsNullOrEmpty(dataCopied))
            {
                clipboardException = new Exception(string.Join(Environment.NewLine, allInnerExceptionMessages.ToArray()));
            }
        }

        private static void T_ReadHTMLFromClipboard()
        {
            const int max_atempts = 5;
            var counter = 0;
            List<string> allInnerExceptionMessages = new List<string>();
            dataCopied = string.Empty;
            while (counter < max_atempts && string.IsNullOrEmpty(dataCopied))
            {
                try
                {
                    // Reads the HTML format only after ContainsText reports text. Otherwise the
                    // result is an empty string rather than an error.
                    dataCopied = Clipboard.ContainsText() ? Clipboard.GetText(TextDataFormat.Html) : string.Empty;
                    break;
                }
                catch (Exception ex)
                {
                    allInnerExceptionMessages.Add(ExceptionParser.GetInnerException(ex));
                    counter++;
                    Thread.Sleep(1000 * counter);
                    dataCopied = string.Empty;
                }
            }
            if (counter == max_atempts && string.IsNullOrEmpty(dataCopied))
            {
                clipboardException = new Exception(string.Join(Environment.NewLine, allInnerExceptionMessages.ToArray()));
            }
        }

        private static void T_PlaceTextOnClipboard()
        {
            try
            {
                // Clear runs first, so anything already on the clipboard is dropped before the
                // single text format is set.
                Clipboard.Clear();
                Clipboard.SetText(dataToPaste, TextDataFormat.Text);
            }
            catch (Exception)
            {
                // The clipboard may be held by another process; leave it as it is.
            }
        }

        private static void T_PlaceHTMLOnClipboard()
        {
            try
            {
                Clipboard.Clear();
                Clipboard.SetText(dataToPaste, TextDataFormat.Html);
            }
            catch (Exception)
            {
                // The clipboard may be held by another process; leave it as it is.
            }
        }

        #endregion
    }
}
