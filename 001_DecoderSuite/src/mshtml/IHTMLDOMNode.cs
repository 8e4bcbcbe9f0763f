using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace mshtml
{
    /// <summary>
    /// A partial MSHTML node interface, equated by GUID through TypeIdentifier. removeChild must be
    /// called on the node's parent, which parentNode reaches. attributes comes back as a late-bound
    /// IDispatch object. Calls go through IDispatch, so the GUID and DispIds must match COM.
    /// </summary>
    [ComImport, TypeIdentifier, Guid("3050F5DA-98B5-11CF-BB82-00AA00BDCE0B"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IHTMLDOMNode
    {
        //
        // Summary:
        //     Retrieves the parent object in the object hierarchy.
        //
        // Returns:
        //     Retrieves the parent object in the object hierarchy.
        [DispId(-2147417065)]
        IHTMLDOMNode parentNode { [MethodImpl(MethodImplOptions.InternalCall)] [DispId(-2147417065)] [return: MarshalAs(UnmanagedType.Interface)] get; }

        //
        // Summary:
        //     Retrieves collection of all attributes and their values for the object.
        //
        // Returns:
        //     Retrieves collection of all attributes and their values for the object.
        [DispId(-2147417062)]
        dynamic attributes { [MethodImpl(MethodImplOptions.InternalCall)] [DispId(-2147417062)] [return: MarshalAs(UnmanagedType.IDispatch)] get; }

        //
        // Summary:
        //     Removes a child node from the object.
        //
        // Parameters:
        //   oldChild:
        //     The node to remove.
        //
        // Returns:
        //     Specifies the removed child node.
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(-2147417060)]
        [return: MarshalAs(UnmanagedType.Interface)]
        IHTMLDOMNode removeChild([In][MarshalAs(UnmanagedType.Interface)] IHTMLDOMNode oldChild);
    }
}
