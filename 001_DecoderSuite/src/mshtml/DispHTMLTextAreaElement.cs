/*
 * Declares part of the MSHTML text-area element interface, enough to read and set its value and
 * inner text, set an attribute and reach the parent element. Calls go through IDispatch by DispId.
 * Because of TypeIdentifier, it counts as equivalent to other definitions that share its GUID, so
 * the GUID and DispIds must match the COM interface.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace mshtml
{
    [ComImport, TypeIdentifier, Guid("3050F521-98B5-11CF-BB82-00AA00BDCE0B"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface DispHTMLTextAreaElement
    {
        /// <summary>
        /// lFlags defaults to 1 when the caller leaves it out, and the value is marshalled as a
        /// VARIANT so any attribute type can be passed.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        [DispId(-2147417611)]
        void setAttribute([In][MarshalAs(UnmanagedType.BStr)] string strAttributeName, [In][MarshalAs(UnmanagedType.Struct)] object AttributeValue, [In] int lFlags = 1);

        /// <summary>
        /// Read-only. It returns the enclosing element through the IHTMLElement declaration.
        /// </summary>
        [DispId(-2147418104)]
        IHTMLElement parentElement { [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)] [DispId(-2147418104)] [return: MarshalAs(UnmanagedType.Interface)] get; }
        //
        // Summary:
        //     Gets or sets the text that is displayed between the begin and end tags of the
        //     object.
        //
        // Returns:
        //     Text is text; HTML is interpreted as HTML tags.
        [DispId(-2147417085)]
        string innerText { [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)] [DispId(-2147417085)] [return: MarshalAs(UnmanagedType.BStr)] get; [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)] [DispId(-2147417085)] [param: MarshalAs(UnmanagedType.BStr)] set; }

        /// <summary>
        /// The text area's current contents, marshalled as a BSTR in both directions. Setting it
        /// replaces the text the control shows.
        /// </summary>
        [DispId(-2147413011)]
        string value { [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)] [DispId(-2147413011)] [return: MarshalAs(UnmanagedType.BStr)] get; [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)] [DispId(-2147413011)] [param: MarshalAs(UnmanagedType.BStr)] set; }
    }
}
