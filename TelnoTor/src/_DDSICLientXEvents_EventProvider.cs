/*
 * Declares the managed delegate for EventResponse. It completes the provider by mapping the
 * interface event's add and remove onto add_EventResponse and remove_EventResponse, and adds a
 * teardown step.
 */
using System.Runtime.InteropServices;

namespace TelnoTor
{


    [ComVisible(false)]
    public delegate void _DDSICLientXEvents_EventResponseEventHandler([MarshalAs(UnmanagedType.BStr)] string RStream);

    internal sealed partial class _DDSICLientXEvents_EventProvider
    {
        event _DDSICLientXEvents_EventResponseEventHandler _DDSICLientXEvents_Event.EventResponse
        {
            add { add_EventResponse(value); }
            remove { remove_EventResponse(value); }
        }

        /// <summary>
        /// Called by Dispose: unadvises every sink still connected and releases the connection point.
        /// </summary>
        public void Finalize()
        {
            lock (this)
            {
                // The connection point is null when no handler was ever added or the last one was
                // removed, so there is nothing to unadvise.
                if (m_ConnectionPoint == null) return;

                foreach (_DDSICLientXEvents_SinkHelper eventSinkHelper in m_aEventSinkHelpers)
                    m_ConnectionPoint.Unadvise(eventSinkHelper.m_dwCookie);
                Marshal.ReleaseComObject(m_ConnectionPoint);
                // Clearing both fields lets a later add_EventResponse call Init again.
                m_ConnectionPoint = null;
                m_aEventSinkHelpers = null;
            }
        }
    }
}
