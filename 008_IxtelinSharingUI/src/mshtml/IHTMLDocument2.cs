/*
 * Exposes an HTML document's body element through late-bound IDispatch calls, so callers can reach
 * page markup through IHTMLElement.
 */
using System;
using System.Runtime.InteropServices;

namespace mshtml
{
    [ComImport, Guid("332C4425-26CB-11D0-B483-00C04FD90119"), TypeIdentifier, InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IHTMLDocument2 : IHTMLDocument
    {
        IHTMLElement body {
            [DispId(0x3ec)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }
    }
}
