/*
 * ServerStandIn starts PelnoviaServer.exe, waits for the line naming the versions it serves, then
 * prepares the bridge's static state. xUnit builds one such fixture per test class and shares it
 * across that class's tests. Tests call NamedPipeProtocol.ProcessRequest in this process and
 * compare its reply, then wait for the server to print the call it received. Program.ServerType
 * and Program.CurrentSettings are static and shared by every class, so each test sets the server
 * type it needs before it calls. The server-down tests rely on no server being up and check that a
 * failure resets the type to Unknown.
 */
using System;
using System.Linq;
using Mobile_911_Bridge;
using Mobile_911_Bridge_Outbound;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The server stand-in, started as users start it; "1" serves version 1 alone.
    /// </summary>
    public class ServerStandIn : IDisposable
    {
        public readonly RunningProgram Server;

        /// <summary>
        /// xUnit creates the fixture through this parameterless constructor; an empty argument
        /// makes the server offer both versions.
        /// </summary>
        public ServerStandIn() : this("") { }

        protected ServerStandIn(string arguments)
        {
            Server = RunningProgram.Start("PelnoviaServer.exe", arguments);
            // Waiting for the banner ensures the server is listening before any test in the class
            // sends to it.
            Server.WaitForLine(arguments == "1" ? "Serving version 1" : "Serving versions 1 and 2");
            // Prepare runs with each fixture because the bridge's Program state is static in this
            // process and must be set before the first request.
            Bridge.Prepare();
        }

        public void Dispose()
        {
            Server.Dispose();
        }
    }

    public class VersionOneServerStandIn : ServerStandIn
    {
        /// <summary>
        /// This exists so that IClassFixture has a parameterless type that starts the server with
        /// "1".
        /// </summary>
        public VersionOneServerStandIn() : base("1") { }
    }

    static class Bridge
    {
        /// <summary>
        /// Main sets the event log's source before anything is logged. Mono's settings provider
        /// reads the entry program's config, and the test host has no entry program, so UseDiscovery
        /// is given App.config's value here: with discovery on, a failed forward sends a multicast
        /// probe out of the machine.
        /// </summary>
        public static void Prepare()
        {
            Program.EventLog.Source = "Mobile-911 Bridge Outbound";
            // This is set in memory for this process, which is why a test that turns discovery on
            // must turn it back off.
            Program.CurrentSettings["UseDiscovery"] = false;
        }
    }

    static class Requests
    {
        /// <summary>
        /// Each value is chosen so that it appears recognisably in the server's echoed call, for
        /// example id 7 and report numbers 3, 1 and 2, which show up as "SendReportResponse(a@b, 3,
        /// 1, 2, Levels)".
        /// </summary>
        public const string Event = "<eventMessage><address>a@b</address><id>7</id><body>Pump down</body><active>true</active><acked>False</acked></eventMessage>";
        public const string Error = "<errorResponse><address>a@b</address><description>Lost</description><type>Error</type></errorResponse>";
        public const string ErrorWithId = "<errorResponse><address>a@b</address><description>Lost</description><id>7</id><type>Informational</type></errorResponse>";
        public const string Health = "<healthResponse><address>a@b</address><status>Idle</status><type>Standby</type></healthResponse>";
        public const string Report = "<reportResponse><address>a@b</address><body>Levels</body><reportNumber>3</reportNumber><itemNumber>1</itemNumber><itemCount>2</itemCount></reportResponse>";
        /// <summary>
        /// Refresh and Test carry text content because the empty form, as RefusesBadRequests shows
        /// with "&lt;testServer/&gt;", is refused as unparsable.
        /// </summary>
        public const string Refresh = "<requestRefresh>now</requestRefresh>";
        public const string Test = "<testServer>now</testServer>";
    }

    /// <summary>
    /// ProcessRequest in this process, with the bridge's own settings and clients, against the
    /// stand-in serving both versions.
    /// </summary>
    public class OutboundBridgeVersion2Tests : IClassFixture<ServerStandIn>
    {
        readonly RunningProgram _server;

        public OutboundBridgeVersion2Tests(ServerStandIn standIn)
        {
            _server = standIn.Server;
        }

        [Fact]
        public void ServiceStartFindsVersion2()
        {
            using (var service = RunningProgram.Service("Mobile_911_Bridge_Outbound.exe"))
            {
                service.WaitForLog("Mobile-911 Server version 2 found");
                _server.WaitForLine("TestServer()");
            }
        }

        [Theory]
        [InlineData(Requests.Event, "SendEventMessage(a@b, 7, True, False, Pump down, {0})")]
        [InlineData(Requests.Error, "SendErrorResponse(a@b, Error, Lost, {0})")]
        [InlineData(Requests.ErrorWithId, "SendErrorResponseWithId(a@b, 7, Informational, Lost, {0})")]
        [InlineData(Requests.Health, "SendHealthResponse(a@b, Standby, Idle, {0})")]
        [InlineData(Requests.Report, "SendReportResponse(a@b, 3, 1, 2, Levels, {0})")]
        [InlineData(Requests.Refresh, "SendRequestRefresh()")]
        public void ForwardsEachRequest(string request, string call)
        {
            // The type is set on each run because other classes leave it changed;
            // ForwardGivesTheFailure, for example, ends with Unknown.
            Program.ServerType = Program.ServerTypes.PelnoviaService2;

            Assert.Equal("OK", new NamedPipeProtocol().ProcessRequest(request));
            // Version 2 calls carry the system argument last, so {0} becomes the machine name, as
            // in "SendErrorResponse(a@b, Error, Lost, HOST)".
            _server.WaitForLine(string.Format(call, Environment.MachineName));
        }

        /// <summary>
        /// Checking a version 2 server opens a channel and calls nothing.
        /// </summary>
        [Fact]
        public void TestServerOnlyOpensAChannel()
        {
            Program.ServerType = Program.ServerTypes.PelnoviaService2;
            // The count is taken first because the shared server may already have logged
            // TestServer calls, for example from ServiceStartFindsVersion2.
            int calls = _server.Lines.Count(l => l == "TestServer()");

            Assert.Equal("OK", new NamedPipeProtocol().ProcessRequest(Requests.Test));
            Assert.Equal(calls, _server.Lines.Count(l => l == "TestServer()"));
        }

        /// <summary>
        /// A refused request leaves the server type settled; only a failure of the server unsettles it.
        /// </summary>
        [Theory]
        [InlineData("", "The request appears empty")]
        [InlineData(" \t\0\0", "The request appears empty")]
        [InlineData("<eventMessage>", "The request could not be parsed.")]
        [InlineData("<testServer/>", "The request could not be parsed.")]
        [InlineData("<x:testServer xmlns:x='urn:x'>now</x:testServer>", "The request is not recognized")]
        [InlineData("<eventMessage><id>7</id></eventMessage>", "The element address is required")]
        [InlineData("<eventMessage><address/><id/><body/><active>1</active></eventMessage>", "The element active must be a bool")]
        [InlineData("<errorResponse><address/><description/><type>error</type></errorResponse>", "The element errorType must be one of {Error, Informational, Standby}")]
        [InlineData("<healthResponse><address/><status/><type>Fine</type></healthResponse>", "The element healthResponseType must be one of {Error, OK, Standby}")]
        [InlineData("<reportResponse><address/><body/><reportNumber>3.5</reportNumber></reportResponse>", "The element reportNumber must be an int")]
        [InlineData("<reportResponse><address/><body/><reportNumber>3</reportNumber><itemNumber>1</itemNumber></reportResponse>", "The element itemCount is required")]
        public void RefusesBadRequests(string request, string error)
        {
            // The cases show what is refused: whitespace and NUL characters count as empty,
            // "error" does not match Error, so enum names are matched by case, "1" is not a bool
            // and "3.5" is not an int.
            Program.ServerType = Program.ServerTypes.PelnoviaService2;

            Assert.Equal(error, new NamedPipeProtocol().ProcessRequest(request));
            // Each refusal is returned as the reply text, and the server type stays as it was set.
            Assert.Equal(Program.ServerTypes.PelnoviaService2, Program.ServerType);
        }
    }

    public class OutboundBridgeVersion1Tests : IClassFixture<VersionOneServerStandIn>
    {
        readonly RunningProgram _server;

        public OutboundBridgeVersion1Tests(VersionOneServerStandIn standIn)
        {
            _server = standIn.Server;
        }

        [Fact]
        public void ServiceStartFindsVersion1()
        {
            using (var service = RunningProgram.Service("Mobile_911_Bridge_Outbound.exe"))
                service.WaitForLog("Mobile-911 Server version 1 found");
        }

        [Theory]
        [InlineData(Requests.Event, "SendEventMessage(a@b, 7, True, False, Pump down)")]
        [InlineData(Requests.Error, "SendErrorResponse(a@b, Error, Lost)")]
        [InlineData(Requests.ErrorWithId, "SendErrorResponseWithId(a@b, 7, Informational, Lost)")]
        [InlineData(Requests.Health, "SendHealthResponse(a@b, Standby, Idle)")]
        [InlineData(Requests.Report, "SendReportResponse(a@b, 3, 1, 2, Levels)")]
        [InlineData(Requests.Refresh, "SendRefreshRequest()")]
        public void ForwardsEachRequest(string request, string call)
        {
            // The version 1 server has no system argument, so the expected lines carry none, and
            // the refresh call is named SendRefreshRequest.
            Program.ServerType = Program.ServerTypes.PelnoviaService;

            Assert.Equal("OK", new NamedPipeProtocol().ProcessRequest(request));
            _server.WaitForLine(call);
        }

        [Fact]
        public void RefusesDiscoveryOfVersion1()
        {
            Program.ServerType = Program.ServerTypes.PelnoviaService;
            // With discovery on, a version 1 type makes the request fail with the message below;
            // the finally turns discovery off again so that no later test sends a probe.
            Program.CurrentSettings["UseDiscovery"] = true;
            try
            {
                Assert.Equal("Mobile-911 Server version 1 does not support Discovery", new NamedPipeProtocol().ProcessRequest(Requests.Event));
            }
            finally
            {
                Program.CurrentSettings["UseDiscovery"] = false;
            }
        }
    }

    /// <summary>
    /// With no server up. Version 1 only: a failed version 2 forward rediscovers, which sends a
    /// multicast probe out of the machine.
    /// </summary>
    public class OutboundBridgeServerDownTests
    {
        [Theory]
        [InlineData(Requests.Event, "WCF Exception: ")]
        [InlineData(Requests.Refresh, "Mobile-911 Server is unreachable. ")]
        public void ForwardGivesTheFailure(string request, string prefix)
        {
            // This class has no fixture, so it prepares the bridge itself in case it runs before
            // any fixture class.
            Bridge.Prepare();
            Program.ServerType = Program.ServerTypes.PelnoviaService;

            // The two kinds of request fail with different prefixes: an event reports the WCF
            // exception, while a refresh reports the server as unreachable.
            Assert.StartsWith(prefix, new NamedPipeProtocol().ProcessRequest(request));
            // A failed forward unsettles the server type, unlike the refusals in
            // RefusesBadRequests.
            Assert.Equal(Program.ServerTypes.Unknown, Program.ServerType);
        }

        [Fact]
        public void UnsettledServerTypeFailsTheRequest()
        {
            Bridge.Prepare();
            Program.ServerType = Program.ServerTypes.Unknown;

            // An Unknown type gives the same unreachable reply, trailing space included, that a
            // failed refresh begins with.
            Assert.Equal("Mobile-911 Server is unreachable. ", new NamedPipeProtocol().ProcessRequest(Requests.Event));
        }
    }
}
