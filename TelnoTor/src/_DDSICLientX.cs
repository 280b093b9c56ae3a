/*
 * Declares the dispatch-only interface that DSICLientXClass implements. Calls made through it are
 * late-bound by DispId, so each number must match the class member of the same name and the COM
 * server's own dispatch table. The interface is flagged hidden in the type library and is
 * imported, not implemented in managed code.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace TelnoTor
{


    /// <summary>
    /// This GUID sits next to the class GUID and the event interface GUID, and differs from each of
    /// them only in its first group.
    /// </summary>
    [Guid("E01EB3B3-F615-11D5-9EC5-0003B3008F24")]
    [TypeLibType(TypeLibTypeFlags.FDispatchable | TypeLibTypeFlags.FHidden)]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    [ComImport]
    public interface _DDSICLientX
    {
        /// <summary>
        /// Strings cross as BSTRs and ProcessControl crosses as a short, and the reply string is
        /// returned as a BSTR.
        /// </summary>
        [return: MarshalAs(UnmanagedType.BStr)]
        [DispId(1)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        string ProcessTransaction([MarshalAs(UnmanagedType.BStr)] string XMLCommand, short ProcessControl,
                                [MarshalAs(UnmanagedType.BStr)] string ClientServerPassword,
                                [MarshalAs(UnmanagedType.BStr)] string UserTraceData);

        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        [DispId(2)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string ServerIPConfig([MarshalAs(UnmanagedType.BStr)] string HostList, short ProcessControl);

        [DispId(3)]
        [return: MarshalAs(UnmanagedType.BStr)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        string PingStoredServerList([MarshalAs(UnmanagedType.BStr)] string IpPort, short ProcessControl);

        /// <summary>
        /// Takes no arguments and returns nothing, so any outcome of the cancel is not visible from
        /// this call.
        /// </summary>
        [DispId(4)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        void CancelRequest();

        [DispId(5)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string GetIPAddressFromHostName([MarshalAs(UnmanagedType.BStr)] string HostName, short ProcessControl);

        [DispId(6)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string PingServer(
            [MarshalAs(UnmanagedType.BStr)] string IpAddress, [MarshalAs(UnmanagedType.BStr)] string IpPort,
            short ProcessControl);

        /// <summary>
        /// Both timeout setters pass a short in and get a short back.
        /// </summary>
        [DispId(7)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        short SetConnectTimeout(short Timeout);

        [DispId(8)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        short SetResponseTimeout(short Timeout);

        /// <summary>
        /// Has the same parameter list and return type as ProcessTransaction, and only its DispId
        /// (9) and name differ.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        [DispId(9)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string ProcessCanadianTransaction(
            [MarshalAs(UnmanagedType.BStr)] string XMLCommand, short ProcessControl,
            [MarshalAs(UnmanagedType.BStr)] string ClientServerPassword, [MarshalAs(UnmanagedType.BStr)] string UserTraceData);
    }
}
