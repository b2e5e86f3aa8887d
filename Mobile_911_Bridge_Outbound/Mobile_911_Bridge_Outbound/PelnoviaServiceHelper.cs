/*
 * Wraps the outbound operations of the PelnoviaServerClient proxy, one static method per
 * operation. Each method creates a new client, makes one call inside a try, and disposes the
 * client through its using block. On any exception it writes the message to the event log, copies
 * it into errorMsg and returns false. On success errorMsg stays empty and the result is true. No
 * state is kept between calls.
 */
using Mobile_911_Bridge_Outbound.PelnoviaServiceReference;
using System;

namespace Mobile_911_Bridge_Outbound
{
    static internal class PelnoviaServiceHelper
    {
        public static bool SendEventMessage(string address, string id, bool active, bool acked, string body, out string errorMsg)
        {
            // An out parameter must be set on every return path, and an empty value tells the
            // caller there was no error.
            errorMsg = String.Empty;

            using (PelnoviaServiceReference.PelnoviaServerClient client = new PelnoviaServiceReference.PelnoviaServerClient())
            {
                try
                {
                    // Any exception, whether from connecting or from the call itself, is caught
                    // here, so the caller sees only the bool and errorMsg.
                    client.SendEventMessage(address, id, active, acked, body);
                }
                catch (Exception ex)
                {
                    Program.EventLog.WriteEntry("Mobile-911 Outbound WCF failed: " + ex.Message, System.Diagnostics.EventLogEntryType.Error);
                    errorMsg = ex.Message;
                    return false;
                }
            }

            return true;
        }
        public static bool SendErrorResponse(string address, errorType type, string description, string id, out string errorMsg)
        {
            errorMsg = String.Empty;

            using (PelnoviaServiceReference.PelnoviaServerClient client = new PelnoviaServiceReference.PelnoviaServerClient())
            {
                try
                {
                    // A null or empty id picks the overload without an id; for example, id ""
                    // calls SendErrorResponse, while "7" calls SendErrorResponseWithId.
                    if (String.IsNullOrEmpty(id))
                    {
                        client.SendErrorResponse(address, type, description);
                    }
                    else
                    {
                        client.SendErrorResponseWithId(address, id, type, description);
                    }
                }
                catch (Exception ex)
                {
                    Program.EventLog.WriteEntry("Mobile-911 Outbound WCF failed: " + ex.Message, System.Diagnostics.EventLogEntryType.Error);
                    errorMsg = ex.Message;
                    return false;
                }
            }

            return true;
        }

        public static bool SendHealthResponse(string address, healthResponseType type, string status, out string errorMsg)
        {
            errorMsg = String.Empty;

            using (PelnoviaServiceReference.PelnoviaServerClient client = new PelnoviaServiceReference.PelnoviaServerClient())
            {
                try
                {
                    client.SendHealthResponse(address, type, status);
                }
                catch (Exception ex)
                {
                    Program.EventLog.WriteEntry("Mobile-911 Outbound WCF failed: " + ex.Message, System.Diagnostics.EventLogEntryType.Error);
                    errorMsg = ex.Message;
                    return false;
                }
            }

            return true;
        }

        public static bool SendReportResponse(string address, int reportNumber, int itemNumber, int itemCount, string body, out string errorMsg)
        {
            errorMsg = String.Empty;

            using (PelnoviaServiceReference.PelnoviaServerClient client = new PelnoviaServiceReference.PelnoviaServerClient())
            {
                try
                {
                    // reportNumber, itemNumber and itemCount are passed through unchanged; no
                    // range check is made here.
                    client.SendReportResponse(address, reportNumber, itemNumber, itemCount, body);
                }
                catch (Exception ex)
                {
                    Program.EventLog.WriteEntry("Mobile-911 Outbound WCF failed: " + ex.Message, System.Diagnostics.EventLogEntryType.Error);
                    errorMsg = ex.Message;
                    return false;
                }
            }

            return true;
        }

        public static bool SendRefreshRequest(out string errorMsg)
        {
            errorMsg = String.Empty;

            using (PelnoviaServiceReference.PelnoviaServerClient client = new PelnoviaServiceReference.PelnoviaServerClient())
            {
                try
                {
                    client.SendRefreshRequest();
                }
                catch (Exception ex)
                {
                    // Same pattern as the other senders, but the log wording treats any failure as
                    // the server being unreachable.
                    Program.EventLog.WriteEntry("Mobile-911 Server is unreachable: " + ex.Message, System.Diagnostics.EventLogEntryType.Error);
                    errorMsg = ex.Message;
                    return false;
                }
            }

            return true;
        }
        /// <summary>
        /// Opening the channel is the whole test; no service operation is invoked, so true means
        /// only that Open completed.
        /// </summary>
        public static bool TestServer(out string errorMsg)
        {
            errorMsg = String.Empty;

            using (PelnoviaServiceReference.PelnoviaServerClient client = new PelnoviaServiceReference.PelnoviaServerClient())
            {
                try
                {
                    client.Open();
                }
                catch (Exception ex)
                {
                    Program.EventLog.WriteEntry("Mobile-911 Server did not respond: " + ex.Message, System.Diagnostics.EventLogEntryType.Error);
                    errorMsg = ex.Message;
                    return false;
                }
            }

            return true;
        }
    }
}
