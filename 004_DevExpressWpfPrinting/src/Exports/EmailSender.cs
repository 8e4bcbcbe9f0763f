/*
 * Sends exported files by email through the inherited MAPI routine, passing a zero window handle.
 */
using System;
using DevExpress.XtraPrinting;
using DevExpress.XtraPrinting.Export;
using System.Windows.Interop;

namespace DevExpress.Wpf.Printing.Exports {
    class EmailSender : EmailSenderBase { 
        protected override void SendCore(string[] files, EmailOptions options) {
            SendViaMAPI(files, options, IntPtr.Zero);
        }
    }
}
