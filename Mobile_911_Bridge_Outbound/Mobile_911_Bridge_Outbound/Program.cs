/*
 * Starts the Windows service and holds the process-wide state that the protocol and helpers share:
 * event log, machine name, server type and settings.
 */
using System.Diagnostics;
using System.ServiceProcess;

namespace Mobile_911_Bridge_Outbound
{
    internal static class Program
    {
        #region System Info

        public static EventLog EventLog = new EventLog();
        public static string SystemName = System.Environment.MachineName;
        public enum ServerTypes { Unknown, PelnoviaService, PelnoviaService2 }
        public static ServerTypes ServerType = ServerTypes.Unknown;
        public static Properties.Settings CurrentSettings = Properties.Settings.Default;
        #endregion

        static void Main()
        {
            // Set before the service starts, so every log write made through this shared instance
            // carries this source.
            Program.EventLog.Source = "Mobile-911 Bridge Outbound";

            ServiceBase.Run(new Mobile_911_Bridge.Mobile911BridgePipeService());
        }
    }
}
