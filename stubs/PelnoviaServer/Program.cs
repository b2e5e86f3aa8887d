// Stand-in for the Mobile-911 server, another program that can't be had here. It hosts the
// outbound bridge's two service contracts at the addresses of the bridge's App.config and prints
// each call it receives with its arguments. Started with "1" it serves version 1 alone.
using System;
using System.ServiceModel;
using System.Threading;
using Mobile_911_Bridge_Outbound.PelnoviaServiceReference;
using Mobile_911_Bridge_Outbound.PelnoviaServiceReference2;

namespace PelnoviaServer
{
    /// <summary>
    /// Any first argument other than "1", or no argument, serves both versions. The hosts are never
    /// closed, so the process serves until it is ended. Each call prints its operation name with
    /// its arguments joined by commas, so a call without arguments prints as "TestServer()".
    /// </summary>
    static class Program
    {
        static void Main(string[] args)
        {
            bool version2 = args.Length == 0 || args[0] != "1";
            new ServiceHost(typeof(PelnoviaServer)).Open();
            if (version2)
                new ServiceHost(typeof(PelnoviaServer2)).Open();
            Console.WriteLine(version2 ? "Serving versions 1 and 2" : "Serving version 1");
            Thread.Sleep(Timeout.Infinite);
        }

        internal static void Print(string operation, params object[] arguments)
        {
            Console.WriteLine("{0}({1})", operation, string.Join(", ", arguments));
        }
    }

    class PelnoviaServer : IPelnoviaServer
    {
        public void SendEventMessage(string address, string id, bool active, bool acked, string body) { Program.Print("SendEventMessage", address, id, active, acked, body); }
        public void SendErrorResponse(string address, Mobile_911_Bridge_Outbound.PelnoviaServiceReference.errorType type, string description) { Program.Print("SendErrorResponse", address, type, description); }
        public void SendErrorResponseWithId(string address, string id, Mobile_911_Bridge_Outbound.PelnoviaServiceReference.errorType type, string description) { Program.Print("SendErrorResponseWithId", address, id, type, description); }
        public void SendHealthResponse(string address, Mobile_911_Bridge_Outbound.PelnoviaServiceReference.healthResponseType type, string status) { Program.Print("SendHealthResponse", address, type, status); }
        public void SendReportResponse(string address, int reportNumber, int itemNumber, int itemCount, string body) { Program.Print("SendReportResponse", address, reportNumber, itemNumber, itemCount, body); }
        public void SendRefreshRequest() { Program.Print("SendRefreshRequest"); }
    }

    class PelnoviaServer2 : IPelnoviaServer2
    {
        public void SendEventMessage(string address, string id, bool active, bool acked, string body, string system) { Program.Print("SendEventMessage", address, id, active, acked, body, system); }
        public void SendErrorResponse(string address, Mobile_911_Bridge_Outbound.PelnoviaServiceReference2.errorType type, string description, string system) { Program.Print("SendErrorResponse", address, type, description, system); }
        public void SendErrorResponseWithId(string address, string id, Mobile_911_Bridge_Outbound.PelnoviaServiceReference2.errorType type, string description, string system) { Program.Print("SendErrorResponseWithId", address, id, type, description, system); }
        public void SendHealthResponse(string address, Mobile_911_Bridge_Outbound.PelnoviaServiceReference2.healthResponseType type, string status, string system) { Program.Print("SendHealthResponse", address, type, status, system); }
        public void SendReportResponse(string address, int reportNumber, int itemNumber, int itemCount, string body, string system) { Program.Print("SendReportResponse", address, reportNumber, itemNumber, itemCount, body, system); }
        public void SendRequestRefresh() { Program.Print("SendRequestRefresh"); }
        public void TestServer() { Program.Print("TestServer"); }
    }
}
