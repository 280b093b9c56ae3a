/*
 * Exposes a creatable COM control, identified by its class GUID, as a .NET class whose members
 * have no managed body. The runtime forwards each extern call to the COM object and dispatches it
 * by its DispId, and strings cross as BSTRs. DispIds 1 to 9 match the members of the same name on
 * _DDSICLientX, so the two declarations must change together. EventResponse belongs to the
 * _DDSICLientXEvents source interface, and the sink and provider types declared alongside work
 * with that interface.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace TelnoTor
{
    /// <summary>
    /// The string is a null-separated list of outgoing interfaces, and the trailing double null
    /// ends it, so _DDSICLientXEvents is the only event source.
    /// </summary>
    [ComSourceInterfaces("TelnoTor._DDSICLientXEvents\0\0")]
    [ClassInterface(ClassInterfaceType.None)]
    [TypeLibType(TypeLibTypeFlags.FCanCreate | TypeLibTypeFlags.FControl)]
    [Guid("E01EB3B5-F615-11D5-9EC5-0003B3008F24")]
    [ComImport()]
    public class DSICLientXClass : _DDSICLientX, DSICLientX, _DDSICLientXEvents_Event
    {
        /// <summary>
        /// The XML command, password and trace text go out as BSTRs, ProcessControl goes out as a
        /// 16-bit short, and the reply comes back as a BSTR.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        [DispId(1)]
        [return: MarshalAs(UnmanagedType.BStr)]
        public virtual extern string ProcessTransaction(
            [MarshalAs(UnmanagedType.BStr)] string XMLCommand, short ProcessControl,
            [MarshalAs(UnmanagedType.BStr)] string ClientServerPassword, [MarshalAs(UnmanagedType.BStr)] string UserTraceData);

        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        [DispId(2)]
        [return: MarshalAs(UnmanagedType.BStr)]
        public virtual extern string ServerIPConfig([MarshalAs(UnmanagedType.BStr)] string HostList, short ProcessControl);

        [DispId(3)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        [return: MarshalAs(UnmanagedType.BStr)]
        public virtual extern string PingStoredServerList([MarshalAs(UnmanagedType.BStr)] string IpPort, short ProcessControl);

        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        [DispId(4)]
        public virtual extern void CancelRequest();
        [DispId(5)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        [return: MarshalAs(UnmanagedType.BStr)]
        public virtual extern string GetIPAddressFromHostName([MarshalAs(UnmanagedType.BStr)] string HostName, short ProcessControl);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        [DispId(6)]
        [return: MarshalAs(UnmanagedType.BStr)]
        public virtual extern string PingServer(
            [MarshalAs(UnmanagedType.BStr)] string IpAddress, [MarshalAs(UnmanagedType.BStr)] string IpPort,
            short ProcessControl);
        /// <summary>
        /// Takes and returns a 16-bit short with no marshalling attribute.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        [DispId(7)]
        public virtual extern short SetConnectTimeout(short Timeout);
        [DispId(8)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        public virtual extern short SetResponseTimeout(short Timeout);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        [DispId(9)]
        [return: MarshalAs(UnmanagedType.BStr)]
        public virtual extern string ProcessCanadianTransaction(
            [MarshalAs(UnmanagedType.BStr)] string XMLCommand, short ProcessControl,
            [MarshalAs(UnmanagedType.BStr)] string ClientServerPassword, [MarshalAs(UnmanagedType.BStr)] string UserTraceData);

        /// <summary>
        /// Handlers take one BSTR stream argument per callback from the control.
        /// </summary>
        public virtual extern event _DDSICLientXEvents_EventResponseEventHandler EventResponse;
    }
}
