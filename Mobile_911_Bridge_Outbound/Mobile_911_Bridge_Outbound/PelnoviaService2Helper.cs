/*
 * Wraps each version 2 server operation in a short-lived WCF client. Every send method builds a
 * new client, points it at the caller's discovered address when UseDiscovery is set, makes one
 * call and disposes the client. Failures come back as false with the exception message, and the
 * same message is written to the shared event log instead of being thrown. Discover supplies the
 * address that NamedPipeProtocol stores and passes back to these methods.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Discovery;
using Mobile_911_Bridge_Outbound.PelnoviaServiceReference2;

namespace Mobile_911_Bridge_Outbound
{
    internal static class PelnoviaService2Helper
    {
        /// <summary>
        /// Sends a UDP discovery probe for IPelnoviaServer2 and always waits the full 3 seconds.
        /// The first endpoint that answered is used. Returns null when none answered.
        /// </summary>
        public static EndpointAddress Discover()
        {
            var discovery = new DiscoveryClient(new UdpDiscoveryEndpoint());
            var response = discovery.Find(new FindCriteria(typeof(IPelnoviaServer2)) { Duration = TimeSpan.FromSeconds(3) });
            var metadata = response.Endpoints.FirstOrDefault();
            discovery.Close();
            return metadata == null ? null : metadata.Address;
        }
        /// <summary>
        /// Program.SystemName, the machine name, is passed as the final system argument, as it is
        /// in every data-carrying send here.
        /// </summary>
        public static bool SendEventMessage(string address, string id, bool active, bool acked, string body, out string errorMsg,
            EndpointAddress discoveredAddress)
        {
            errorMsg = string.Empty;
            // The client is constructed outside the try, so an exception while building it from
            // configuration is not caught here and reaches the caller. Disposal closes the client,
            // or aborts it when it is faulted or when Close throws.
            using (var pelnoviaServer = new PelnoviaServer2Client())
            {
                try
                {
                    if (Program.CurrentSettings.UseDiscovery)
                    {
                        // The address is replaced before the call, while the client is still
                        // unopened. With UseDiscovery off, the configured endpoint is kept and
                        // discoveredAddress is ignored.
                        pelnoviaServer.Endpoint.Address = discoveredAddress;
                    }
                    pelnoviaServer.SendEventMessage(address, id, active, acked, body, Program.SystemName);
                }
                catch (Exception e)
                {
                    Program.EventLog.WriteEntry("Mobile-911 Outbound WCF failed: " + e.Message, EventLogEntryType.Error);
                    // errorMsg stays empty on success and holds only the bare exception message on
                    // failure; NamedPipeProtocol adds its own prefix.
                    errorMsg = e.Message;
                    return false;
                }
            }
            return true;
        }

        public static bool SendErrorResponse(string address, errorType type, string description, string id, out string errorMsg,
            EndpointAddress discoveredAddress)
        {
            errorMsg = string.Empty;
            using (var pelnoviaServer = new PelnoviaServer2Client())
            {
                try
                {
                    if (Program.CurrentSettings.UseDiscovery)
                    {
                        pelnoviaServer.Endpoint.Address = discoveredAddress;
                    }
                    // Both a null and an empty id select the operation without an id, so a missing
                    // id and <id></id> behave the same.
                    if (string.IsNullOrEmpty(id))
                    {
                        pelnoviaServer.SendErrorResponse(address, type, description, Program.SystemName);
                    }
                    else
                    {
                        pelnoviaServer.SendErrorResponseWithId(address, id, type, description, Program.SystemName);
                    }
                }
                catch (Exception e)
                {
                    Program.EventLog.WriteEntry("Mobile-911 Outbound WCF failed: " + e.Message, EventLogEntryType.Error);
                    errorMsg = e.Message;
                    return false;
                }
            }
            return true;
        }

        public static bool SendHealthResponse(string address, healthResponseType type, string status, out string errorMsg,
            EndpointAddress discoveredAddress)
        {
            errorMsg = string.Empty;
            using (var pelnoviaServer = new PelnoviaServer2Client())
            {
                try
                {
                    if (Program.CurrentSettings.UseDiscovery)
                    {
                        pelnoviaServer.Endpoint.Address = discoveredAddress;
                    }
                    pelnoviaServer.SendHealthResponse(address, type, status, Program.SystemName);
                }
                catch (Exception e)
                {
                    Program.EventLog.WriteEntry("Mobile-911 Outbound WCF failed: " + e.Message, EventLogEntryType.Error);
                    errorMsg = e.Message;
                    return false;
                }
            }
            return true;
        }

        public static bool SendReportResponse(string address, int reportNumber, int itemNumber, int itemCount, string body, out string errorMsg,
            EndpointAddress discoveredAddress)
        {
            errorMsg = string.Empty;
            using (var pelnoviaServer = new PelnoviaServer2Client())
            {
                try
                {
                    if (Program.CurrentSettings.UseDiscovery)
                    {
                        pelnoviaServer.Endpoint.Address = discoveredAddress;
                    }
                    pelnoviaServer.SendReportResponse(address, reportNumber, itemNumber, itemCount, body, Program.SystemName);
                }
                catch (Exception e)
                {
                    Program.EventLog.WriteEntry("Mobile-911 Outbound WCF failed: " + e.Message, EventLogEntryType.Error);
                    errorMsg = e.Message;
                    return false;
                }
            }
            return true;
        }

        public static bool SendRefreshRequest(out string errorMsg, EndpointAddress discoveredAddress)
        {
            errorMsg = string.Empty;
            using (var pelnoviaServer = new PelnoviaServer2Client())
            {
                try
                {
                    if (Program.CurrentSettings.UseDiscovery)
                    {
                        pelnoviaServer.Endpoint.Address = discoveredAddress;
                    }
                    // This is the only send that passes no system argument.
                    pelnoviaServer.SendRequestRefresh();
                }
                catch (Exception e)
                {
                    Program.EventLog.WriteEntry("Mobile-911 Server is unreachable: " + e.Message, EventLogEntryType.Error);
                    errorMsg = e.Message;
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Opens the channel without calling any operation, so success means only that Open did not
        /// throw. No discovered address is applied, so the endpoint tested is the client's
        /// configured one.
        /// </summary>
        public static bool TestServer(out string errorMsg)
        {
            errorMsg = string.Empty;
            using (var pelnoviaServer = new PelnoviaServer2Client())
            {
                try
                {
                    pelnoviaServer.Open();
                }
                catch (Exception e)
                {
                    Program.EventLog.WriteEntry("Mobile-911 Server did not respond: " + e.Message, EventLogEntryType.Error);
                    errorMsg = e.Message;
                    return false;
                }
            }
            return true;
        }
    }
}
