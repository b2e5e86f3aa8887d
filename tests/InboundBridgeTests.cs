/*
 * Each test starts the inbound bridge under mono-service, reads the WCF address from the bridge's
 * own config, and polls until the service answers before asking it anything. One test checks the
 * module info and the Started and Stopped event log entries. One holds the service's port to see a
 * failed open logged. One sends a request that the bridge cannot forward and counts the forwarding
 * attempts in the event log.
 */
using System;
using System.Configuration;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.ServiceModel;
using System.ServiceModel.Configuration;
using System.Text.RegularExpressions;
using Mobile_911_Bridge;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The inbound bridge as mono-service runs it, asked over WCF at the address of its App.config.
    /// </summary>
    public class InboundBridgeTests
    {
        const string Exe = "Mobile_911_Bridge_Inbound.exe";

        static string Address
        {
            get
            {
                // The config beside the test assembly is read through the exe's path, and the
                // first service's first base address is used, so the tests follow whatever port
                // that config names.
                var config = ConfigurationManager.OpenExeConfiguration(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, Exe));
                return ServiceModelSectionGroup.GetSectionGroup(config).Services.Services[0].Host.BaseAddresses[0].BaseAddress;
            }
        }

        static IPelnoviaBridge Connect()
        {
            string address = Address;
            var factory = new ChannelFactory<IPelnoviaBridge>(new BasicHttpBinding(), address);
            // The channel is assigned inside the lambda so that the one returned is the channel
            // whose GetModuleInfo call succeeded.
            IPelnoviaBridge bridge = null;
            // The host opens on the service's worker thread, after the start has returned.
            RunningProgram.Until(() =>
            {
                // A new channel is made on each try because a channel faulted by a failed call
                // cannot be used again.
                bridge = factory.CreateChannel();
                try { bridge.GetModuleInfo(); return true; }
                catch (CommunicationException) { return false; }
            }, "answer from " + address);
            return bridge;
        }

        [Fact]
        public void AnswersModuleInfoFromStartUntilStopped()
        {
            using (var service = RunningProgram.Service(Exe))
            {
                var info = Connect().GetModuleInfo();

                Assert.Equal(new[] { "Mobile911", "Default", Environment.MachineName }, new[] { info.Type, info.PeerGroup, info.System });
                // Terminate waits for the process to exit, so the Stopped entry has been written
                // before EventLog is read.
                service.Terminate();
                Assert.Contains("Mobile911BridgeWCFHostService Started", service.EventLog);
                Assert.Contains("Mobile911BridgeWCFHostService Stopped", service.EventLog);
            }
        }

        [Fact]
        public void LogsAHostThatCannotOpen()
        {
            // Listening on the port that the base address names makes the host's open fail, and
            // the finally releases the port even if the wait times out.
            var taken = new TcpListener(IPAddress.Loopback, new Uri(Address).Port);
            taken.Start();
            try
            {
                using (var service = RunningProgram.Service(Exe))
                    service.WaitForLog("Mobile911BridgeWCFHostService failed: ");
            }
            finally
            {
                taken.Stop();
            }
        }

        [Fact]
        public void RequestTriesThePipeTwiceThenDropsTheMessage()
        {
            using (var service = RunningProgram.Service(Exe))
            {
                Connect().RequestEvent("operator@example.org", eventType.ACTIVE_UNACKED);

                // Two matches mean one try and one retry; the line after them shows that the
                // message was then dropped rather than tried a third time.
                Assert.Equal(2, Regex.Matches(service.EventLog, "encountered exception while forwarding message").Count);
                Assert.Contains("Mobile911BridgeWCFService retry failed - dropping message", service.EventLog);
            }
        }
    }
}
