/*
 * Implements the event sink and the connection-point bookkeeping behind EventResponse. Each add
 * creates a new sink, advises it on a connection point found lazily by Init, and keeps it with its
 * cookie and delegate. The COM object then calls the sink's EventResponse, which forwards to that
 * delegate. Removal unadvises the first sink whose delegate matches, and it releases the
 * connection point with the last sink. All changes run under lock(this).
 */
using System;
using System.Runtime.InteropServices;

namespace TelnoTor
{


    [TypeLibType(TypeLibTypeFlags.FHidden)]
    [ClassInterface(ClassInterfaceType.None)]
    public sealed class _DDSICLientXEvents_SinkHelper : _DDSICLientXEvents
    {
        // This class contains the event sink implementation.

        // Holds the cookie generated from the IConnectionPoint.Advise function call.
        public int m_dwCookie;
        public _DDSICLientXEvents_EventResponseEventHandler m_EventResponseDelegate;

        public void EventResponse(string RStream)
        {
            // Drops a callback that arrives while no delegate is set, as between Advise and the
            // assignment in add_EventResponse.
            if (m_EventResponseDelegate != null)
            {
                m_EventResponseDelegate(RStream);
            }
        }

        internal _DDSICLientXEvents_SinkHelper()
        {
            m_dwCookie = 0;
            m_EventResponseDelegate = null;
        }
    }


    internal sealed partial class _DDSICLientXEvents_EventProvider : _DDSICLientXEvents_Event, IDisposable
    {
        /// <summary>
        /// Set only in the constructor.
        /// </summary>
        private System.Runtime.InteropServices.ComTypes.IConnectionPointContainer m_ConnectionPointContainer;
        /// <summary>
        /// Holds advised sinks in add order; it is null before the first add and after the last
        /// removal.
        /// </summary>
        private System.Collections.ArrayList m_aEventSinkHelpers;
        /// <summary>
        /// When this is null, no sink is advised.
        /// </summary>
        private System.Runtime.InteropServices.ComTypes.IConnectionPoint m_ConnectionPoint;

        private void Init()
        {
            Guid g;

            // The imported event interface's GUID selects the matching connection point.
            g = typeof(_DDSICLientXEvents).GUID;
            m_ConnectionPointContainer.FindConnectionPoint(ref g, out m_ConnectionPoint);
            m_aEventSinkHelpers = new System.Collections.ArrayList();
        }

        public void add_EventResponse(_DDSICLientXEvents_EventResponseEventHandler handler)
        {
            lock (this)
            {
                if (m_ConnectionPoint == null) Init();

                _DDSICLientXEvents_SinkHelper eventSinkHelper = new _DDSICLientXEvents_SinkHelper();
                int cookie = 0;
                // Unadvise needs the returned cookie later.
                m_ConnectionPoint.Advise(eventSinkHelper, out cookie);

                eventSinkHelper.m_dwCookie = cookie;
                eventSinkHelper.m_EventResponseDelegate = handler;
                m_aEventSinkHelpers.Add(eventSinkHelper);
            }
        }

        public void remove_EventResponse(_DDSICLientXEvents_EventResponseEventHandler handler)
        {
            lock (this)
            {
                if (m_aEventSinkHelpers == null) return;

                // Reading the count once is enough, because the loop breaks right after its single
                // RemoveAt.
                int count = m_aEventSinkHelpers.Count;
                for (int index = 0; index < count; index++)
                {
                    _DDSICLientXEvents_SinkHelper eventSinkHelper = (_DDSICLientXEvents_SinkHelper)m_aEventSinkHelpers[index];
                    // Delegate equality compares target and method, so adding one handler twice
                    // creates two sinks, and each remove drops only the first match.
                    if (eventSinkHelper.m_EventResponseDelegate == null ||
                      !eventSinkHelper.m_EventResponseDelegate.Equals(handler)) continue;

                    m_aEventSinkHelpers.RemoveAt(index);
                    m_ConnectionPoint.Unadvise(eventSinkHelper.m_dwCookie);
                    // The count is the size before removal, so a count of 1 means the list is now
                    // empty and the connection point is released.
                    if (count <= 1)
                    {
                        System.Runtime.InteropServices.Marshal.ReleaseComObject(m_ConnectionPoint);
                        m_ConnectionPoint = null;
                        m_aEventSinkHelpers = null;
                    }
                    break;
                }
            }
        }

        public _DDSICLientXEvents_EventProvider(Object bindingRef)
        {
            m_ConnectionPointContainer = (System.Runtime.InteropServices.ComTypes.IConnectionPointContainer)bindingRef;
        }

        public void Dispose()
        {
            // Does the full teardown, then skips finalization for this object.
            Finalize();
            GC.SuppressFinalize(this);
        }
    }

}
