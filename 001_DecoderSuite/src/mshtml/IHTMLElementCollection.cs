/*
 * Declares the MSHTML element collection as an enumerable IDispatch interface, so managed code can
 * loop over elements with foreach, read how many there are and fetch single items. The names here
 * bind to the COM members only through the DispIds.
 */
using System;
using System.Collections;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace mshtml
{
    /// <summary>
    /// Called through IDispatch: the GUID and DispIds must match the COM interface.
    /// </summary>
    [ComImport, DefaultMember("item"), Guid("3050F21F-98B5-11CF-BB82-00AA00BDCE0B"), TypeIdentifier, InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IHTMLElementCollection : IEnumerable
    {
        [DispId(1500)]
        int length { [MethodImpl(MethodImplOptions.InternalCall)] [DispId(1500)] get; [MethodImpl(MethodImplOptions.InternalCall)] [DispId(1500)] [param: In] set; }

        /// <summary>
        /// DispId -4 is the standard COM enumerator slot. The custom marshaler wraps the returned
        /// COM enumerator as a .NET IEnumerator, and "new" hides IEnumerable.GetEnumerator with
        /// this version.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(-4)]
        [return: MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "System.Runtime.InteropServices.CustomMarshalers.EnumeratorToEnumVariantMarshaler, CustomMarshalers, Version=1.0.3300.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
        new IEnumerator GetEnumerator();

        /// <summary>
        /// DefaultMember makes item the collection's default member. Both arguments are optional
        /// VARIANTs, so a caller can look an item up by name, by index or by both.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(0)]
        [return: MarshalAs(UnmanagedType.IDispatch)]
        object item([In][Optional][MarshalAs(UnmanagedType.Struct)] object name, [In][Optional][MarshalAs(UnmanagedType.Struct)] object index);
    }
}
