/*
 * Declares the outgoing IDispatch interface through which the control calls back. Its single
 * method, EventResponse with DispId 1, delivers one BSTR stream per call.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace TelnoTor
{
    [Guid("E01EB3B4-F615-11D5-9EC5-0003B3008F24")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    [TypeLibType(TypeLibTypeFlags.FDispatchable)]
    [ComImport]
    public interface _DDSICLientXEvents
    {

        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        [DispId(1)]
        void EventResponse([MarshalAs(UnmanagedType.BStr)] string RStream);
    }
}
