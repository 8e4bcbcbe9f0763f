using System;
using System.Runtime.InteropServices;

namespace mshtml
{
    /// <summary>
    /// An option of a select element (its dispatch interface). IDispatch-only: members without a DispId are bound by name when called.
    /// </summary>
    [ComImport, Guid("3050F52B-98B5-11CF-BB82-00AA00BDCE0B"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface HTMLOptionElement
    {
        bool selected { get; }

        bool defaultSelected { set; }
    }
}
