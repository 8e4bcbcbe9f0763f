using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace mshtml
{
    /// <summary>
    /// A partial MSHTML element interface, equated by GUID through TypeIdentifier. The GUID,
    /// DispIds must match the COM interface, which is called through IDispatch.
    /// </summary>
    [ComImport, TypeIdentifier, Guid("3050F1FF-98B5-11CF-BB82-00AA00BDCE0B"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IHTMLElement
    {
        //
        // Summary:
        //     Retrieves the specified attribute of the element.
        //
        // Returns:
        //     The type of this property is oleAut.Variant if lFlags is set to 1. If lFlags
        //     is not used or is set to 0, the return value type is String.
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(-2147417610)]
        [return: MarshalAs(UnmanagedType.Struct)]
        object getAttribute([In][MarshalAs(UnmanagedType.BStr)] string strAttributeName, [In] int lFlags = 0);

        /// <summary>
        /// Getting returns the element's content as markup. Setting replaces that content, parsed
        /// as HTML.
        /// </summary>
        [DispId(-2147417086)]
        string innerHTML { [MethodImpl(MethodImplOptions.InternalCall)] [DispId(-2147417086)] [return: MarshalAs(UnmanagedType.BStr)] get; [MethodImpl(MethodImplOptions.InternalCall)] [DispId(-2147417086)] [param: In][param: MarshalAs(UnmanagedType.BStr)] set; }

        //
        // Summary:
        //     Gets or sets the text that is displayed between the begin and end tags of the
        //     object.
        //
        // Returns:
        //     A null-terminated string that specifies rendered text.
        [DispId(-2147417085)]
        string innerText { [MethodImpl(MethodImplOptions.InternalCall)] [DispId(-2147417085)] [return: MarshalAs(UnmanagedType.BStr)] get; [MethodImpl(MethodImplOptions.InternalCall)] [DispId(-2147417085)] [param: In][param: MarshalAs(UnmanagedType.BStr)] set; }

        /// <summary>
        /// Unlike innerHTML, this includes the element's own tags, and setting it replaces the
        /// element itself.
        /// </summary>
        [DispId(-2147417084)]
        string outerHTML { [MethodImpl(MethodImplOptions.InternalCall)] [DispId(-2147417084)] [return: MarshalAs(UnmanagedType.BStr)] get; [MethodImpl(MethodImplOptions.InternalCall)] [DispId(-2147417084)] [param: In][param: MarshalAs(UnmanagedType.BStr)] set; }
    }
}
