using System;
using System.Runtime.InteropServices;

namespace mshtml
{
    /// <summary>
    /// An input element (its dispatch interface). IDispatch-only: members without a DispId are bound by name when called.
    /// </summary>
    [ComImport, Guid("3050F57D-98B5-11CF-BB82-00AA00BDCE0B"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface HTMLInputElement
    {
        string id { get; }

        string type { get; }

        string value { get; }

        bool @checked { get; }

        string defaultValue { set; }

        bool defaultChecked { set; }

        IHTMLElement parentElement { get; }
    }
}
