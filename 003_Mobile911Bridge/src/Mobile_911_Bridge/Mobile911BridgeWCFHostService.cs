using System;
using System.ServiceModel;
using System.Security.Cryptography;
using System.Diagnostics;
using System.ComponentModel;
using System.ServiceProcess;
using Mobile_911_Bridge_Inbound;

namespace Mobile_911_Bridge
{
    class Mobile911BridgeWCFHostService : ServiceBase
    {
        private ServiceHost serviceHost;
        BackgroundWorker _worker;

        public Mobile911BridgeWCFHostService()
        {
            ServiceName = "Mobile911BridgeWCFHostService";
        }

        protected override void OnStart(string[] args)
        {
            if (_worker != null)
                _worker = null;

            // The host is opened on a worker thread so OnStart returns quickly. Open errors raised
            // there are not seen by the service controller.
            _worker = new BackgroundWorker();
            _worker.DoWork += ((object o, DoWorkEventArgs e) =>
                {
                    Program.EventLog.WriteEntry("Mobile911BridgeWCFHostService Started", EventLogEntryType.Information);
                    // Closes any host left from an earlier start before replacing it.
                    if (serviceHost != null)
                        serviceHost.Close();
                    // No base addresses are given here, so endpoints must come from configuration.
                    serviceHost = new ServiceHost(typeof(Mobile911BridgeWCFService), new Uri[0]);
                    serviceHost.Open();
                });
            _worker.RunWorkerAsync();
        }

        protected override void OnStop()
        {
            // Stop only closes the host. If the worker has not opened it yet, this check skips the
            // close.
            if (serviceHost != null)
            {
                serviceHost.Close();
                serviceHost = null;
                Program.EventLog.WriteEntry("Mobile911BridgeWCFHostService Stopped", EventLogEntryType.Information);
            }
        }
    }
}
