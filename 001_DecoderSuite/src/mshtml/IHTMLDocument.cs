using System;
using System.Runtime.InteropServices;

namespace mshtml
{
    /// <summary>
    /// The base document interface that IHTMLDocument2 extends; nothing is called on it.
    /// </summary>
    [ComImport, Guid("626FC520-A41E-11CF-A731-00A0C9082637"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IHTMLDocument
    {
    }
}
