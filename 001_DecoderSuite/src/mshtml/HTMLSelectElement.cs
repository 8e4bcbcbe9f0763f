using System;
using System.Runtime.InteropServices;

namespace mshtml
{
    /// <summary>
    /// A select element (its dispatch interface). IDispatch-only: members without a DispId are bound by name when called.
    /// </summary>
    [ComImport, Guid("3050F531-98B5-11CF-BB82-00AA00BDCE0B"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface HTMLSelectElement
    {
        string value { get; }

        /// <summary>
        /// The option elements, enumerated late-bound.
        /// </summary>
        dynamic options { get; }

        IHTMLElement parentElement { get; }
    }
}
