/*
 * Implements the bridge contract by turning each call into a small XML document and passing it to
 * a named pipe on the local machine. Every request method builds its element and hands it to
 * ForwardMessageWithRetries, which makes up to two attempts through ForwardMessage with a pause
 * between them. ForwardMessage connects, writes the XML as one line and reads the reply with
 * ReadFromPipe; a reply containing OK counts as success. Failures are written to the shared
 * Program.EventLog and are never thrown back to the WCF caller.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.ServiceModel;
using System.ServiceProcess;
using System.Text;
using System.IO;
using System.IO.Pipes;
using System.Threading;
using System.Data;
using System.Xml.Linq;
using Specter.Stingray.BusinessCore.MessageData;
using Mobile_911_Bridge_Inbound;


namespace Mobile_911_Bridge
{
    public class Mobile911BridgeWCFService : IPelnoviaBridge
    {
        /// <summary>
        /// Milliseconds; serves both as the pipe connect timeout and as the pause before the retry.
        /// </summary>
        static int _timeout = 1000;

        public void RequestEvent(string address, eventType type)
        {
            // For example, address A1 and type UNACKED give
            // <eventRequest><address>A1</address><type>UNACKED</type></eventRequest>.
            XElement eventRequestXml = new XElement(
                "eventRequest",
                new XElement("address", address),
                new XElement("type", type.ToString()));

            ForwardMessageWithRetries(eventRequestXml);
        }

        public void RequestAck(string address, string id, string ackCode)
        {
            XElement ackRequestXml = new XElement(
                "ackRequest",
                new XElement("address", address),
                new XElement("id", id),
                new XElement("ackCode", ackCode));

            ForwardMessageWithRetries(ackRequestXml);
        }

        public void RequestHealth(string address)
        {
            XElement healthRequestXml = new XElement(
                "healthRequest",
                new XElement("address", address));

            ForwardMessageWithRetries(healthRequestXml);
        }

        public void RequestReport(string address, int reportNumber)
        {
            XElement reportRequestXml = new XElement(
                "reportRequest",
                new XElement("address", address),
                new XElement("reportNumber", reportNumber));

            ForwardMessageWithRetries(reportRequestXml);
        }
        public void RequestReportItem(string address, int reportNumber, int itemNumber)
        {
            // Reuses the reportRequest root name, so only the extra itemNumber element sets it
            // apart from RequestReport's message.
            XElement reportRequestXml = new XElement(
                "reportRequest",
                new XElement("address", address),
                new XElement("reportNumber", reportNumber),
                new XElement("itemNumber", itemNumber));

            ForwardMessageWithRetries(reportRequestXml);
        }

        private static void ForwardMessageWithRetries(XElement message)
        {
            if (message == null)
                return;

            string messageString = message.ToString();
            if (string.IsNullOrEmpty(messageString))
                return;

            // A failed attempt returns false rather than throwing; if both connects time out, the
            // call takes about three seconds (two 1000 ms waits plus the 1000 ms sleep) before the
            // message is dropped with only a log entry.
            bool success = ForwardMessage(messageString);

            if (!success)
            {
                Thread.Sleep(_timeout);
                success = ForwardMessage(messageString);

                if (!success)
                {
                    Program.EventLog.WriteEntry("Mobile911BridgeWCFService retry failed - dropping message", EventLogEntryType.Error);
                }
            }
        }

        /// <summary>
        /// Forward translated message downstream towards Pelnovia (Stingray proper)
        /// The real guts of the show
        /// </summary>
        /// <param name="message"></param>
        /// <returns>Return true if success, false otherwise (server is down, etc)</returns>
        private static bool ForwardMessage(string message)
        {
            bool success = true;
            // A fresh connection is opened for each attempt and disposed afterwards; "." names the
            // local machine.
            using (NamedPipeClientStream clientStream = new NamedPipeClientStream(".", "WIN911SmartphoneNotifier", PipeDirection.InOut, PipeOptions.Asynchronous))
            {
                try
                {
                    clientStream.Connect(_timeout);
                    // Read mode can only be set once the pipe is connected, and ReadFromPipe's
                    // IsMessageComplete check depends on message mode.
                    clientStream.ReadMode = PipeTransmissionMode.Message;

                    using (StreamWriter writer = new StreamWriter(clientStream))
                    {
                        // AutoFlush pushes the line into the pipe before the blocking read below
                        // waits for the reply.
                        writer.AutoFlush = true;
                        writer.WriteLine(message);

                        string response = ReadFromPipe(clientStream);

                        // A substring test, so any reply containing OK anywhere is taken as
                        // success.
                        if (!response.Contains("OK"))
                        {
                            Program.EventLog.WriteEntry("Mobile911BridgeWCFService received error response: " + response, EventLogEntryType.Error);
                            success = false;
                        }
                    }

                }
                catch (Exception e)
                {
                    Program.EventLog.WriteEntry("Mobile911BridgeWCFService encountered exception while forwarding message: " + e.Message, EventLogEntryType.Error);
                    success = false;
                }
            }

            return success;
        }

        /// <summary>
        /// Read a message stream from an open client-side pipe
        /// </summary>
        /// <param name="pipe"></param>
        /// <returns>String read of the stream</returns>
        private static string ReadFromPipe(NamedPipeClientStream pipe)
        {
            StringBuilder response = new StringBuilder();
            const int bufferSize = 8;
            byte[] responseBytes = new byte[bufferSize];

            do
            {
                // Reads at most 8 bytes per call: a 20-byte reply arrives as 8, 8 and 4 bytes, and
                // the loop ends once the pipe reports the message complete. ASCII decoding turns
                // any byte above 127 into a question mark.
                int byteCount = pipe.Read(responseBytes, 0, bufferSize);
                response.Append(System.Text.Encoding.ASCII.GetString(responseBytes, 0, byteCount));
            }
            while (!pipe.IsMessageComplete);

            return response.ToString();
        }

        public ModuleInfo GetModuleInfo()
        {
            // PeerGroup is fixed at Default and System is this host's machine name.
            return new ModuleInfo("Mobile911", "Default", Environment.MachineName);
        }
    }
}
