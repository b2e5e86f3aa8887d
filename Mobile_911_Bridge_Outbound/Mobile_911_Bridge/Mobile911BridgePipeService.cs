/*
 * Runs a Windows service that answers local clients over a message-mode named pipe, passes each
 * request to a shared NamedPipeProtocol and writes its reply back. OnStart starts a worker thread
 * running MainLoop. MainLoop first settles the server type through SetServerType. It then creates
 * one pipe instance per iteration, waits for a connection, and reads and replies through
 * ProcessRequest and ReadFromPipe. The worker and the service control thread share the
 * StopRequested flag and the _signal event.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.ServiceProcess;
using System.Text;
using System.Threading;
using System.IO.Pipes;
using System.Security.Principal;
using System.IO;
using System.Security.AccessControl;
using Mobile_911_Bridge_Outbound;
 
namespace Mobile_911_Bridge
{
    public class Mobile911BridgePipeService : ServiceBase
    {
        private IContainer components;
        private static NamedPipeProtocol _namedPipeProcessor = new NamedPipeProtocol();

        /// <summary>
        /// Written by OnStop on the service control thread and read by the worker, so it is only
        /// touched through StopRequested under stopLock.
        /// </summary>
        private bool _stopRequested;
        private object stopLock = new Object();
        /// <summary>
        /// Auto-reset, so each Set releases one WaitOne; both the connection callback and OnStop
        /// set it, and MainLoop tells them apart by checking StopRequested.
        /// </summary>
        private AutoResetEvent _signal = new AutoResetEvent(false);

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.ServiceName = "Mobile911BridgePipeService";
        }

        public bool StopRequested
        {
            get
            {
                // This Enter overload sets lockTaken only once the lock is held, so Exit runs only
                // when there is a lock to release.
                bool lockTaken = false;
                try
                {
                    Monitor.Enter(stopLock, ref lockTaken);
                    return _stopRequested;
                }
                finally
                {
                    if (lockTaken)
                    {
                        Monitor.Exit(stopLock);
                    }
                }
            }
            set
            {
                bool lockTaken = false;
                try
                {
                    Monitor.Enter(stopLock, ref lockTaken);
                    _stopRequested = value;
                }
                finally
                {
                    if (lockTaken)
                    {
                        Monitor.Exit(stopLock);
                    }
                }
            }
        }

        public Mobile911BridgePipeService()
        {
            InitializeComponent();
        }
 
        protected override void OnStart(string[] args)
        {
            base.OnStart(args);
 
            // The worker is a foreground thread, so the process stays alive until MainLoop
            // returns.
            Thread serviceThread = new Thread(new ThreadStart(MainLoop));
            serviceThread.Start();
        }
 
        protected override void OnStop()
        {
            // The flag is set before the event, so when MainLoop wakes it already reads true and
            // breaks.
            StopRequested = true;
            _signal.Set();

            _namedPipeProcessor.Stop();

            Program.EventLog.WriteEntry(ServiceName + " Stopped", EventLogEntryType.Information);
            base.OnStop();
        }
 
        private void MainLoop()
        {
            Program.EventLog.WriteEntry(ServiceName + " Started", EventLogEntryType.Information);

            // A failure is only logged; ProcessRequest retries SetServerType on every request
            // because an Unknown type is not cached.
            if (!SetServerType())
            {
                Program.EventLog.WriteEntry("Mobile-911 Server not found", EventLogEntryType.Error);
            }
            
            while (!StopRequested)
            {
                // The access list is rebuilt for each pipe: network logons are denied all rights,
                // Everyone may read and write, and the service's own account gets full control.
                var everyoneSID = new SecurityIdentifier(WellKnownSidType.WorldSid, null);
                var everyoneUserAccessRule = new PipeAccessRule(everyoneSID, PipeAccessRights.ReadWrite, AccessControlType.Allow);
                var networkSID = new SecurityIdentifier(WellKnownSidType.NetworkSid, null);
                var networkDenyRule = new PipeAccessRule(networkSID, PipeAccessRights.FullControl, AccessControlType.Deny);
                var pipeSecurity = new PipeSecurity();
                pipeSecurity.AddAccessRule(networkDenyRule);
                pipeSecurity.AddAccessRule(everyoneUserAccessRule);
                using (var serviceIdentity = WindowsIdentity.GetCurrent())
                {
                    pipeSecurity.AddAccessRule(new PipeAccessRule(serviceIdentity.User, PipeAccessRights.FullControl, AccessControlType.Allow));
                }

                // A fresh server instance per iteration, allowing up to 99 instances. Message mode
                // makes each client write arrive as one message, and the Asynchronous option is
                // what lets BeginWaitForConnection be used.
                using (var pipeServer = new NamedPipeServerStream("WIN911SmartphoneBridge", PipeDirection.InOut, 99, PipeTransmissionMode.Message, PipeOptions.Asynchronous, 1, 1, pipeSecurity))
                {
                    try
                    {
                        // The callback only sets _signal, so a client connection or OnStop can
                        // each release the same wait.
                        var asyncResult = pipeServer.BeginWaitForConnection(r => { _signal.Set(); }, null);
                        _signal.WaitOne();
                        // After a stop no client may ever connect, so the wait is not ended.
                        if (StopRequested) break;

                        // This completes the connection and rethrows any error from the wait,
                        // which the catch logs before the loop builds a new instance.
                        pipeServer.EndWaitForConnection(asyncResult);

                        if (asyncResult.IsCompleted)
                        {
                            ProcessRequest(pipeServer);
                            
                            // handle pipe closing
                            if (pipeServer.IsConnected)
                            {
                                // Blocks until the client has read everything written, so
                                // Disconnect does not discard an unread reply.
                                pipeServer.WaitForPipeDrain();
                                pipeServer.Disconnect();
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // A failed connection is logged and the loop continues with a new pipe
                        // instance unless a stop was requested.
                        Program.EventLog.WriteEntry(ServiceName + " failed: " + ex.Message, EventLogEntryType.Error);
                    }
                }
            }

            Program.EventLog.WriteEntry(ServiceName + " Exiting", EventLogEntryType.Information);
        }

        /// <summary>
        /// Settles the server version once and caches it in Program.ServerType. A false return
        /// leaves it Unknown, so the next call tries again.
        /// </summary>
        private bool SetServerType()
        {
            // Any value other than Unknown is taken as settled, and no call is made.
            if (Program.ServerType == Program.ServerTypes.Unknown)
            {
                if (Program.CurrentSettings.UseDiscovery)
                {
                    // With discovery on, success is taken to mean version 2 without probing a
                    // client here.
                    if(!NamedPipeProtocol.Rediscover())
                    {
                        Program.EventLog.WriteEntry("Mobile-911 Server could not be discovered", EventLogEntryType.Error);
                        return false;
                    }
                    else
                    {
                        Program.EventLog.WriteEntry("Mobile-911 Server version 2 discovered", EventLogEntryType.Information);
                        Program.ServerType = Program.ServerTypes.PelnoviaService2;
                        return true;
                    }
                }
                else
                {
                    using (Mobile_911_Bridge_Outbound.PelnoviaServiceReference2.PelnoviaServer2Client client = new Mobile_911_Bridge_Outbound.PelnoviaServiceReference2.PelnoviaServer2Client())
                    {
                        try
                        {
                            client.Open();
                        }
                        catch (Exception ex)
                        {
                            // A client that failed to open is faulted, and only Abort lets the
                            // using end without throwing.
                            client.Abort();
                            Program.EventLog.WriteEntry("Mobile-911 Server unavailable: " + ex.Message, EventLogEntryType.Error);
                            return false;
                        }

                        try
                        {
                            client.TestServer();
                            Program.ServerType = Program.ServerTypes.PelnoviaService2;
                            Program.EventLog.WriteEntry("Mobile-911 Server version 2 found", EventLogEntryType.Information);
                            return true;
                        }
                        catch (Exception)
                        {
                            // A server that opens but fails TestServer is treated as version 1.
                            // The failed call may have faulted the client, so it is aborted.
                            client.Abort();
                            Program.ServerType = Program.ServerTypes.PelnoviaService;
                            Program.EventLog.WriteEntry("Mobile-911 Server version 1 found", EventLogEntryType.Information);
                            return true;
                        }
                    }
                }
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// Asks NamedPipeProtocol for a reply only when the server type is known, the pipe is
        /// readable and writable, and no stop is pending. If SetServerType fails, the reply is the
        /// server-unreachable error. The result is the reply, or an empty string when none was
        /// produced.
        /// </summary>
        private string ProcessRequest(NamedPipeServerStream pipe)
        {
            string response = "";

            if (SetServerType())
            {
                if (pipe.IsConnected && pipe.CanRead && pipe.CanWrite && !StopRequested)
                {
                    string request = ReadFromPipe(pipe);
                    if (!StopRequested)
                    {
                        response = _namedPipeProcessor.ProcessRequest(request);
                    }
                }
            }
            else
            {
                response = NamedPipeProtocol._errorServerUnreachable;
            }

            if (pipe.IsConnected && pipe.CanWrite)
            {
                // An empty reply, or a stop that arrives in the meantime, means nothing is
                // written.
                if (!string.IsNullOrEmpty(response) && !StopRequested)
                {
                    // The writer leaves the pipe open, so the caller can wait for the client to
                    // read the reply before it disconnects.
                    using (StreamWriter writer = new StreamWriter(pipe, new UTF8Encoding(false), 1024, true))
                    {
                        writer.AutoFlush = true;
                        // The reply is UTF-8 without a byte order mark, followed by a line
                        // terminator, and AutoFlush sends it before the writer is disposed.
                        writer.WriteLine(response);
                    }
                }
            }

            return response;
        }

        /// <summary>
        /// Reads one whole message in 8-byte chunks. A 20-byte request is read as 8, 8 and 4 bytes,
        /// and IsMessageComplete turns true only after the last chunk. Each chunk is decoded as
        /// ASCII on its own, and a stop request returns what was read so far.
        /// </summary>
        private string ReadFromPipe(NamedPipeServerStream pipe)
        {
            // Read request from the pipe
            StringBuilder request = new StringBuilder();
            int bufferSize = 8;
            byte[] buffer = new byte[bufferSize];
            int bytesRead;
            do
            {
                bytesRead = pipe.Read(buffer, 0, bufferSize);
                request.Append(Encoding.ASCII.GetString(buffer, 0, bytesRead));
            }
            while (!pipe.IsMessageComplete && !StopRequested);

            return request.ToString();
        }

    }
}
