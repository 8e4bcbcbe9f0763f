using System;
using System.Runtime.InteropServices;

namespace mshtml
{
    /// <summary>
    /// The MSHTML document as WebBrowser.Document hands it over (its dispatch interface). IDispatch-only: members without a DispId are bound by name when called.
    /// </summary>
    [ComImport, Guid("3050F55F-98B5-11CF-BB82-00AA00BDCE0B"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface HTMLDocument
    {
        IHTMLElement documentElement { get; }

        IHTMLElementCollection getElementsByName(string v);

        IHTMLElementCollection getElementsByTagName(string v);
    }
}
