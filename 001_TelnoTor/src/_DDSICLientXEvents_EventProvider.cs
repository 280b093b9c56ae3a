using System.Runtime.InteropServices;

namespace TelnoTor
{


    /// <summary>
    /// Handler for EventResponse; RStream is marshalled from the component's BSTR.
    /// </summary>
    [ComVisible(false)]
    public delegate void _DDSICLientXEvents_EventResponseEventHandler([MarshalAs(UnmanagedType.BStr)] string RStream);
}
