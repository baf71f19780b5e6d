/*
 * Declares a minimal late-bound view of an HTML element, reading or replacing its inner markup as
 * a string.
 */
using System;
using System.Runtime.InteropServices;

namespace mshtml
{
    [ComImport, Guid("3050F1FF-98B5-11CF-BB82-00AA00BDCE0B"), TypeIdentifier, InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IHTMLElement
    {
        /// <summary>
        /// The getter and setter share one dispatch ID because IDispatch tells a property get from
        /// a put by call flags.
        /// </summary>
        string innerHTML {
            [DispId(-2147417086)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
            [DispId(-2147417086)]
            [param: MarshalAs(UnmanagedType.BStr), In]
            set;
        }        
    }
}
