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

            // The host is opened on a worker thread so OnStart returns quickly. An open error
            // raised there is logged when the worker completes, and stops the service.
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
            _worker.RunWorkerCompleted += ((object o, RunWorkerCompletedEventArgs e) =>
                {
                    if (e.Error == null)
                        return;
                    Program.EventLog.WriteEntry("Mobile911BridgeWCFHostService failed: " + e.Error.Message, EventLogEntryType.Error);
                    // A host that failed to open is faulted, and only Abort releases it.
                    if (serviceHost != null)
                        serviceHost.Abort();
                    serviceHost = null;
                    Stop();
                });
            _worker.RunWorkerAsync();
        }

        protected override void OnStop()
        {
            // Stop only closes the host, once the worker has finished opening it.
            while (_worker != null && _worker.IsBusy)
                System.Threading.Thread.Sleep(100);
            if (serviceHost != null)
            {
                serviceHost.Close();
                serviceHost = null;
                Program.EventLog.WriteEntry("Mobile911BridgeWCFHostService Stopped", EventLogEntryType.Information);
            }
        }
    }
}
