using System.Runtime.InteropServices;

namespace TelnoTor
{
    /// <summary>
    /// Managed view of the outgoing interface; the runtime routes its event to the event provider.
    /// </summary>
    [ComEventInterface(typeof(_DDSICLientXEvents), typeof(_DDSICLientXEvents_EventProvider))]
    [ComVisible(false)]
    public interface _DDSICLientXEvents_Event
    {
        event _DDSICLientXEvents_EventResponseEventHandler EventResponse;
    }
}
