using System;
using System.ServiceModel;

namespace _911Exporter.WpfServiceHost.Service
{
    /// <summary>
    /// Hosts the window's single ClientService. Endpoints, discovery and behaviors come from the
    /// config file that MainWindow.GenerateConfig writes; disposing closes the host.
    /// </summary>
    public class ClientServiceHost : IDisposable
    {
        private readonly ServiceHost _serviceHost;

        public ClientServiceHost( MainWindow window )
        {
            _serviceHost = new ServiceHost( new ClientService( window ) );
            _serviceHost.Open();
        }

        public void Dispose()
        {
            _serviceHost.Close();
        }
    }
}
