using System;
using System.Runtime.InteropServices;

namespace mshtml
{
    /// <summary>
    /// A block element such as a div or pre (its dispatch interface). IDispatch-only: members without a DispId are bound by name when called.
    /// </summary>
    [ComImport, Guid("3050F506-98B5-11CF-BB82-00AA00BDCE0B"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface HTMLBlockElement
    {
        string innerText { get; }
    }
}
