using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace mshtml
{
    /// <summary>
    /// A partial declaration of the MSHTML document interface. TypeIdentifier makes it equivalent
    /// to other definitions sharing this GUID. The interface is called through IDispatch, so the GUID and DispIds must stay as the
    /// COM interface defines them.
    /// </summary>
    [ComImport, Guid("332C4425-26CB-11D0-B483-00C04FD90119"), TypeIdentifier, InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IHTMLDocument2 : IHTMLDocument
    {
        //
        // Summary:
        //     Gets the body of the document.
        //
        // Returns:
        //     The body of the document / null if no body element exists (as when, for example,
       //      the document is in the frameset
        [DispId(1004)]
        IHTMLElement body { [MethodImpl(MethodImplOptions.InternalCall)] [DispId(1004)] [return: MarshalAs(UnmanagedType.Interface)] get; }

        //
        // Summary:
        //     Writes one or more HTML expressions to a document
        //
        // Parameters:
        //   psarray:
        //     An array of strings that contain the HTML to be written to the document
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(1054)]
        void write([In] params object[] psarray);

        //
        // Summary:
        //     Closes the output stream and forces the data to be displayed
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(1057)]
        void close();
    }
}
