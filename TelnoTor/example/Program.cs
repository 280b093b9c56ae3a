/*
 * Calls each control method once in a fixed order and prints each reply: timeouts first, then
 * lookups and pings, then both transaction calls, then a cancel.
 */
using System;
using TelnoTor;

namespace Example
{
    /// <summary>
    /// Creates the control, calls each of its methods once and prints each reply.
    /// </summary>
    class Program
    {
        static void Main(string[] args)
        {
            // The interface's CoClass attribute lets new create the COM class behind it.
            DSICLientX control = new DSICLientX();
            Console.WriteLine("SetConnectTimeout: " + control.SetConnectTimeout(5));
            Console.WriteLine("SetResponseTimeout: " + control.SetResponseTimeout(30));
            Console.WriteLine("GetIPAddressFromHostName: " + control.GetIPAddressFromHostName("localhost", 0));
            Console.WriteLine("ServerIPConfig: " + control.ServerIPConfig("localhost", 0));
            Console.WriteLine("PingStoredServerList: " + control.PingStoredServerList("9000", 0));
            Console.WriteLine("PingServer: " + control.PingServer("127.0.0.1", "9000", 0));
            // Both transaction calls get this same command; only their last argument differs.
            string command = "<TStream><Transaction><TranCode>Sale</TranCode><Purchase>1.00</Purchase></Transaction></TStream>";
            Console.WriteLine("ProcessTransaction: " + control.ProcessTransaction(command, 0, "", "example 1"));
            Console.WriteLine("ProcessCanadianTransaction: " + control.ProcessCanadianTransaction(command, 0, "", "example 2"));
            // CancelRequest returns nothing, so a fixed line is printed in its place.
            control.CancelRequest();
            Console.WriteLine("CancelRequest: done");
        }
    }
}
