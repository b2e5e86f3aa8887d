/*
 * Process entry point: names the event-log source behind Program.EventLog, which the host and WCF
 * service write to, then runs the host under the service controller.
 */
using System.ServiceProcess;
using System.Diagnostics;
using System.Configuration.Install;

namespace Mobile_911_Bridge_Inbound
{
    static class Program
    {
        public static EventLog EventLog = new EventLog();
        /// <summary>
        /// The main entry point for the service.
        /// </summary>
        static void Main()
        {
            EventLog.Source = "Mobile-911 Bridge Inbound";
            ServiceBase.Run(new Mobile_911_Bridge.Mobile911BridgeWCFHostService());
        }
    }
}
