using System;
using System.Runtime.InteropServices;

namespace mshtml
{
    /// <summary>
    /// A text area: the members of its dispatch interface.
    /// </summary>
    [ComImport, Guid("3050F521-98B5-11CF-BB82-00AA00BDCE0B"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface HTMLTextAreaElement : DispHTMLTextAreaElement
    {
    }
}
