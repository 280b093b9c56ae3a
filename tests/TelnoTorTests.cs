/*
 * Drives the COM control through its coclass interface, with replies checked by substring. Each
 * test gets its own control and reply list, because xUnit builds a new class instance per test.
 * The event tests attach Handler through the provider the runtime would create. They then count
 * what reaches replies after each ProcessTransaction call.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.InteropServices;
using TelnoTor;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Calls the control through the library's types, against the stand-in in stubs/.
    /// </summary>
    public class TelnoTorTests
    {
        const string Command = "<TStream><Transaction><TranCode>Sale</TranCode></Transaction></TStream>";

        /// <summary>
        /// Calling new on the coclass interface builds a DSICLientXClass, as its CoClass attribute
        /// declares.
        /// </summary>
        readonly DSICLientX control = new DSICLientX();
        readonly List<string> replies = new List<string>();

        void Handler(string RStream)
        {
            replies.Add(RStream);
        }

        /// <summary>
        /// Creates the event provider as the runtime does for control.EventResponse.
        /// </summary>
        _DDSICLientXEvents_Event NewEventProvider()
        {
            // Takes the provider type from the ComEventInterface attribute rather than naming it.
            // Its constructor receives the control as its only argument.
            Type provider = typeof(_DDSICLientXEvents_Event).GetCustomAttribute<ComEventInterfaceAttribute>().EventProvider;
            return (_DDSICLientXEvents_Event)Activator.CreateInstance(provider, control);
        }

        [Fact]
        public void TransactionReplyComesBack()
        {
            // The trace string passed in comes back as UserTraceData, which ties each reply to its
            // call.
            string reply = control.ProcessTransaction(Command, 0, "", "trace 1");
            Assert.Contains("<CmdStatus>Declined</CmdStatus>", reply);
            Assert.Contains("<UserTraceData>trace 1</UserTraceData>", reply);
            Assert.Contains("<UserTraceData>trace 2</UserTraceData>", control.ProcessCanadianTransaction(Command, 0, "", "trace 2"));
            control.CancelRequest();
        }

        [Fact]
        public void ServersAreResolvedStoredAndPinged()
        {
            // Port 0 lets the system choose a free port, so the pings reach a listener that
            // accepts connections.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            string port = ((IPEndPoint)listener.LocalEndpoint).Port.ToString();
            try
            {
                // localhost must resolve to 127.0.0.1. The same name is then given to
                // ServerIPConfig before the stored list is pinged on the listener's port.
                Assert.Contains("<TextResponse>127.0.0.1</TextResponse>", control.GetIPAddressFromHostName("localhost", 0));
                Assert.Contains("<CmdStatus>Success</CmdStatus>", control.ServerIPConfig("localhost", 0));
                Assert.Contains("<CmdStatus>Success</CmdStatus>", control.PingStoredServerList(port, 0));
                Assert.Contains("<CmdStatus>Success</CmdStatus>", control.PingServer("127.0.0.1", port, 0));
            }
            finally
            {
                // Stopping in finally frees the port even when an assertion fails.
                listener.Stop();
            }
        }

        [Fact]
        public void TimeoutsAreSet()
        {
            // Each setter returns the value it was given.
            Assert.Equal(7, control.SetConnectTimeout(7));
            Assert.Equal(90, control.SetResponseTimeout(90));
        }

        [Fact]
        public void HandlerReceivesTransactionReply()
        {
            NewEventProvider().EventResponse += Handler;
            string reply = control.ProcessTransaction(Command, 0, "", "event");
            // The handler receives exactly the string the call returned, and only once.
            Assert.Equal(new[] { reply }, replies);
        }

        [Fact]
        public void HandlerAddedTwiceIsRemovedTwiceThenReconnects()
        {
            _DDSICLientXEvents_Event events = NewEventProvider();
            events.EventResponse += Handler;
            events.EventResponse += Handler;
            // Two adds and one remove leave one subscription, so one reply arrives. The second
            // remove leaves none, and a later add attaches again, bringing the count to two.
            events.EventResponse -= Handler;
            control.ProcessTransaction(Command, 0, "", "");
            Assert.Single(replies);
            events.EventResponse -= Handler;
            control.ProcessTransaction(Command, 0, "", "");
            Assert.Single(replies);
            events.EventResponse += Handler;
            control.ProcessTransaction(Command, 0, "", "");
            Assert.Equal(2, replies.Count);
        }

        [Fact]
        public void DisposeLeavesNothingAdvised()
        {
            _DDSICLientXEvents_Event events = NewEventProvider();
            events.EventResponse += Handler;
            events.EventResponse += Handler;
            ((IDisposable)events).Dispose();
            // After Dispose, neither subscription receives this transaction's reply.
            control.ProcessTransaction(Command, 0, "", "");
            Assert.Empty(replies);
        }
    }
}
