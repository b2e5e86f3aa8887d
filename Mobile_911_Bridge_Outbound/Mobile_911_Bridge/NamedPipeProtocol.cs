/*
 * Turns one XML request string into at most one call on the server's WCF client and returns a
 * status string, either "OK" or an error text. ProcessRequest trims and parses the input, then
 * dispatches on the root element name to a Forward method, and each Forward method checks its
 * child elements in a fixed order before sending. The shared Program.ServerType decides which
 * client is used. For the version 2 client, a failed send triggers a discovery probe and one retry
 * with the new address, which is kept in a static field shared by all instances. Server-level
 * failures push ServerType back to Unknown, and while it stays Unknown, valid requests report the
 * server as unreachable.
 */
using System;
using System.ServiceModel;
using System.Xml.Linq;
using Mobile_911_Bridge_Outbound;

namespace Mobile_911_Bridge
{
    public class NamedPipeProtocol
    {
        #region Constants

        /// <summary>
        /// ProcessRequest compares results to this string by value. Each Forward method returns
        /// exactly this string on success, so any other result is an error text that goes back to
        /// the requester.
        /// </summary>
        public static string _success = "OK";

        /// <summary>
        /// These are request-level errors and never change ServerType. ProcessRequest resets
        /// ServerType only for results that start with the WCF or unreachable prefix or that equal
        /// the discovery message.
        /// </summary>
        private static string _errorParsing = "The request could not be parsed.";
        private static string _errorEmpty = "The request appears empty";
        private static string _errorUnrecognizedRequest = "The request is not recognized";
        private static string _errorMissingAddress = "The element address is required";
        private static string _errorMissingId = "The element id is required";
        private static string _errorMissingBody = "The element body is required";
        private static string _errorMissingActive = "The element active is required";
        private static string _errorMissingAcked = "The element acked is required";
        private static string _errorMissingDescription = "The element description is required";
        private static string _errorMissingErrorType = "The element errorType is required";
        private static string _errorMissingItemCount = "The element itemCount is required";
        private static string _errorMissingItemNumber = "The element itemNumber is required";
        private static string _errorMissingStatus = "The element status is required";
        private static string _errorMissingHealthResponseType = "The element healthResponseType is required";
        private static string _errorMissingReportNumber = "The element reportNumber is required";
        private static string _errorBadErrorType = "The element errorType must be one of {Error, Informational, Standby}";
        private static string _errorBadHealthResponseType = "The element healthResponseType must be one of {Error, OK, Standby}";
        private static string _errorBadReportNumber = "The element reportNumber must be an int";
        private static string _errorBadItemNumber = "The element itemNumber must be an int";
        private static string _errorBadItemCount = "The element itemCount must be an int";
        private static string _errorBadActive = "The element active must be a bool";
        private static string _errorBadAcked = "The element acked must be a bool";
        /// <summary>
        /// Prefix for failed data sends. The exception message is appended directly after it, and
        /// ProcessRequest recognises these results with StartsWith.
        /// </summary>
        private static string _errorWCFException = "WCF Exception: ";

        /// <summary>
        /// Each Forward method and TestServer return this before any send when the server type is
        /// version 1 and UseDiscovery is set. ProcessRequest treats it as a server failure.
        /// </summary>
        public static string _errorDiscoveryUnsupported = "Mobile-911 Server version 1 does not support Discovery";
        /// <summary>
        /// The trailing space separates the exception message that ForwardRequestRefresh and
        /// TestServer append. ProcessRequest also returns this text bare when ServerType is
        /// Unknown.
        /// </summary>
        public static string _errorServerUnreachable = "Mobile-911 Server is unreachable. ";
        #endregion

        #region Public Methods

        public void Stop() { }

        /// <summary>
        /// Endpoint found by the last Rediscover. Because it is static, every instance shares it.
        /// It stays null until Rediscover runs and is passed to each version 2 send, where the
        /// helper applies it only when UseDiscovery is set.
        /// </summary>
        static EndpointAddress _discoveredAddress;

        /// <summary>
        /// Handles one pipe message end to end and returns the text to send back. Validation errors
        /// return as soon as they are found, so a request with several problems reports only the
        /// first one.
        /// </summary>
        public string ProcessRequest(string request)
        {
            if (string.IsNullOrEmpty(request)) return _errorEmpty;
            request = request.Trim();
            // Trim does not treat '\0' as whitespace, so padding such as
            // "<testServer></testServer>\0\0" survives it and is removed here. Whitespace sitting
            // before the NULs stays, and XElement.Parse accepts whitespace after the root element.
            request = request.TrimEnd(new[] { '\0' });
            string result;
            XElement requestXML;
            // Checked a second time because input made only of whitespace and NULs, such as "
            // \0\0", is non-empty before trimming and empty after.
            if (string.IsNullOrEmpty(request)) return _errorEmpty;
            // IsEmpty is true only for a self-closing root. So "<testServer/>" is rejected with
            // the parsing error while "<testServer></testServer>" is accepted, which means request
            // kinds without children still need an explicit end tag.
            if (!TryParse(request, out requestXML) || requestXML.IsEmpty) return _errorParsing;
            // Name.ToString() includes any namespace as "{uri}local", so a root element in a
            // namespace matches no case and is reported as unrecognized.
            switch (requestXML.Name.ToString())
            {
                case "eventMessage":
                    result = ForwardEventMessage(requestXML);
                    break;
                case "errorResponse":
                    result = ForwardErrorResponse(requestXML);
                    break;
                case "healthResponse":
                    result = ForwardHealthResponse(requestXML);
                    break;
                case "reportResponse":
                    result = ForwardReportResponse(requestXML);
                    break;
                case "requestRefresh":
                    // requestRefresh and testServer ignore any child elements of the request.
                    result = ForwardRequestRefresh();
                    break;
                case "testServer":
                    result = TestServer();
                    break;
                default:
                    result = _errorUnrecognizedRequest;
                    break;
            }
            // With ServerType Unknown a valid request is sent nowhere, so it fails.
            if (result == _success && Program.ServerType == Program.ServerTypes.Unknown)
                result = _errorServerUnreachable;

            // A failed call to the server and a version 1 server with discovery on reset
            // ServerType to Unknown; request-level errors leave it. The event log entry is
            // written only when leaving a known type, so repeated failures log once.
            if(result.StartsWith(_errorWCFException) || result.StartsWith(_errorServerUnreachable) || result == _errorDiscoveryUnsupported)
            {
                if(Program.ServerType != Program.ServerTypes.Unknown)
                    Program.EventLog.WriteEntry("Mobile-911 Server not found", System.Diagnostics.EventLogEntryType.Error);

                Program.ServerType = Program.ServerTypes.Unknown;
            }

            return result;
        }
        /// <summary>
        /// Runs a discovery probe and replaces the stored address with its result, so a probe that
        /// finds nothing clears an address found earlier. Each version 2 retry calls this whether
        /// or not UseDiscovery is set, so a failed send first waits for the probe before it is
        /// retried.
        /// </summary>
        public static bool Rediscover()
        {
            _discoveredAddress = PelnoviaService2Helper.Discover();
            return _discoveredAddress != null;
        }
        static bool NeedsRediscovery()
        {
            return Program.CurrentSettings.UseDiscovery && _discoveredAddress == null;
        }
        
        #endregion

        #region Private Methods

        /// <summary>
        /// Any exception from parsing is logged together with the full request text and turned into
        /// false, so malformed XML does not leave ProcessRequest as an exception.
        /// </summary>
        static bool TryParse(string request, out XElement requestXML)
        {
            try
            {
                requestXML = XElement.Parse(request);
                return true;
            }
            catch (Exception)
            {
                Program.EventLog.WriteEntry("Mobile-911 Bridge Outbound NamedPipeProcessor failed to parse request: " + request, System.Diagnostics.EventLogEntryType.Error);
                requestXML = null;
                return false;
            }
        }

        /// <summary>
        /// Requires the children address, id, body, active and acked, checked in that order; the
        /// first one that is missing, or for the two flags not parseable, decides the error. The
        /// text elements are only checked for presence, so an empty &lt;id&gt;&lt;/id&gt; passes as
        /// an empty string. When a name appears more than once, Element returns the first child
        /// with that name. The flags go through Boolean.TryParse, which accepts "true" or "false"
        /// in any letter case.
        /// </summary>
        static string ForwardEventMessage(XElement requestXML)
        {
            XElement addressElement = requestXML.Element("address");
            if (addressElement == null) return _errorMissingAddress; var address = addressElement.Value;
            XElement idElement = requestXML.Element("id");
            if (idElement == null) return _errorMissingId; var id = idElement.Value;
            XElement bodyElement = requestXML.Element("body");
            if (bodyElement == null) return _errorMissingBody; var body = bodyElement.Value;
            XElement activeElement = requestXML.Element("active");
            if (activeElement == null) return _errorMissingActive;
            bool active;
            if (!Boolean.TryParse(activeElement.Value, out active)) return _errorBadActive;
            XElement ackedElement = requestXML.Element("acked");
            if (ackedElement == null) return _errorMissingAcked;
            bool acked;
            if (!Boolean.TryParse(ackedElement.Value, out acked)) return _errorBadAcked;
            string errorMsg;
            // With ServerType Unknown neither branch runs, nothing is sent, and ProcessRequest
            // answers that the server is unreachable.
            if (Program.ServerType == Program.ServerTypes.PelnoviaService)
            {
                // The version 1 client call takes no discovered address, so with UseDiscovery set
                // the request is refused without any send.
                if (Program.CurrentSettings.UseDiscovery)
                    return _errorDiscoveryUnsupported;
                if (!PelnoviaServiceHelper.SendEventMessage(address, id, active, acked, body, out errorMsg))
                    return _errorWCFException + errorMsg;

            }
            if (Program.ServerType == Program.ServerTypes.PelnoviaService2)
            {
                // Makes one retry after a fresh discovery probe. The retry overwrites errorMsg
                // from the first failure, so only the second failure's message reaches the
                // requester.
                if(!PelnoviaService2Helper.SendEventMessage(address, id, active, acked, body, out errorMsg, _discoveredAddress))
                {
                    Rediscover();
                    if(!PelnoviaService2Helper.SendEventMessage(address, id, active, acked, body, out errorMsg, _discoveredAddress))
                        return _errorWCFException + errorMsg;
                }
            }
            return _success;
        }

        /// <summary>
        /// Requires address, description and type; id is optional, and a missing id becomes null.
        /// The type text is parsed against the version 2 enum before the server type is checked. A
        /// value that this enum lacks is therefore rejected even for a version 1 server, which then
        /// parses the text again against its own enum.
        /// </summary>
        static string ForwardErrorResponse(XElement requestXML)
        {
            XElement addressElement = requestXML.Element("address");
            if (addressElement == null) return _errorMissingAddress; var address = addressElement.Value;
            XElement descriptionElement = requestXML.Element("description");
            if (descriptionElement == null) return _errorMissingDescription; var description = descriptionElement.Value;
            XElement idElement = requestXML.Element("id");
            // An empty <id></id> gives an empty string, which the version 2 helper handles the
            // same way as a missing id.
            string id = idElement == null ? null : idElement.Value;
            XElement errorTypeElement = requestXML.Element("type");
            if (errorTypeElement == null) return _errorMissingErrorType; 
            Mobile_911_Bridge_Outbound.PelnoviaServiceReference2.errorType type2;
            // Enum.TryParse is case-sensitive here, so "error" fails while "Error" passes.
            if (!Enum.TryParse(errorTypeElement.Value, out type2)) return _errorBadErrorType; 
            string errorMsg;
            if (Program.ServerType == Program.ServerTypes.PelnoviaService)
            {
                if (Program.CurrentSettings.UseDiscovery)
                    return _errorDiscoveryUnsupported;
                Mobile_911_Bridge_Outbound.PelnoviaServiceReference.errorType type;
                if (!Enum.TryParse(errorTypeElement.Value, out type))
                    return _errorBadErrorType;
                if (!PelnoviaServiceHelper.SendErrorResponse(address, type, description, id, out errorMsg))
                    return _errorWCFException + errorMsg; 
            }
            if (Program.ServerType == Program.ServerTypes.PelnoviaService2)
            {
                // Uses the same single retry after rediscovery as event messages.
                if (!PelnoviaService2Helper.SendErrorResponse(address, type2, description, id, out errorMsg, _discoveredAddress))
                {
                    Rediscover();
                    if (!PelnoviaService2Helper.SendErrorResponse(address, type2, description, id, out errorMsg, _discoveredAddress))
                        return _errorWCFException + errorMsg;
                }
            }
            return _success;
        }

        /// <summary>
        /// Requires address, status and type, in that order. The type is parsed first against the
        /// version 2 health enum, and parsed again against the version 1 enum only when the server
        /// is version 1.
        /// </summary>
        static string ForwardHealthResponse(XElement requestXML)
        {
            XElement addressElement = requestXML.Element("address");
            if (addressElement == null) return _errorMissingAddress; var address = addressElement.Value;

            XElement statusElement = requestXML.Element("status");
            if (statusElement == null) return _errorMissingStatus; var status = statusElement.Value;

            XElement typeElement = requestXML.Element("type");
            if (typeElement == null) return _errorMissingHealthResponseType;
            Mobile_911_Bridge_Outbound.PelnoviaServiceReference2.healthResponseType type2;
            if (!Enum.TryParse(typeElement.Value, out type2)) return _errorBadHealthResponseType;

            string errorMsg;
            if (Program.ServerType == Program.ServerTypes.PelnoviaService)
            {
                if (Program.CurrentSettings.UseDiscovery)
                    return _errorDiscoveryUnsupported;
                Mobile_911_Bridge_Outbound.PelnoviaServiceReference.healthResponseType type;
                if (!Enum.TryParse(typeElement.Value, out type))
                    return _errorBadHealthResponseType;
                if (!PelnoviaServiceHelper.SendHealthResponse(address, type, status, out errorMsg))
                    return _errorWCFException + errorMsg;
            }
            if (Program.ServerType == Program.ServerTypes.PelnoviaService2)
            {
                if (!PelnoviaService2Helper.SendHealthResponse(address, type2, status, out errorMsg, _discoveredAddress))
                {
                    Rediscover();
                    if (!PelnoviaService2Helper.SendHealthResponse(address, type2, status, out errorMsg, _discoveredAddress))
                        return _errorWCFException + errorMsg;
                }
            }
            return _success;
        }

        /// <summary>
        /// Requires address, body, reportNumber, itemNumber and itemCount. The three numbers go
        /// through Int32.TryParse, so "3" passes while "3.0", "" or "2147483648" (beyond int range)
        /// fail with the matching "must be an int" error. No relation between itemNumber and
        /// itemCount is checked.
        /// </summary>
        static string ForwardReportResponse(XElement requestXML)
        {
            XElement addressElement = requestXML.Element("address");
            if (addressElement == null) return _errorMissingAddress; var address = addressElement.Value;

            XElement bodyElement = requestXML.Element("body");
            if (bodyElement == null) return _errorMissingBody; var body = bodyElement.Value;

            XElement reportNumberElement = requestXML.Element("reportNumber");
            if (reportNumberElement == null) return _errorMissingReportNumber;
            int reportNumber;
            if (!Int32.TryParse(reportNumberElement.Value, out reportNumber)) return _errorBadReportNumber;

            XElement itemNumberElement = requestXML.Element("itemNumber");
            if (itemNumberElement == null) return _errorMissingItemNumber;
            int itemNumber;
            if (!Int32.TryParse(itemNumberElement.Value, out itemNumber)) return _errorBadItemNumber;

            XElement itemCountElement = requestXML.Element("itemCount");
            if (itemCountElement == null) return _errorMissingItemCount;
            int itemCount;
            if (!Int32.TryParse(itemCountElement.Value, out itemCount)) return _errorBadItemCount;

            string errorMsg;
            if (Program.ServerType == Program.ServerTypes.PelnoviaService)
            {
                if (Program.CurrentSettings.UseDiscovery)
                    return _errorDiscoveryUnsupported;
                if (!PelnoviaServiceHelper.SendReportResponse(address, reportNumber, itemNumber, itemCount, body, out errorMsg))
                    return _errorWCFException + errorMsg;
            }
            if (Program.ServerType == Program.ServerTypes.PelnoviaService2)
            {
                if (!PelnoviaService2Helper.SendReportResponse(address, reportNumber, itemNumber, itemCount, body, out errorMsg, _discoveredAddress))
                {
                    Rediscover();
                    if (!PelnoviaService2Helper.SendReportResponse(address, reportNumber, itemNumber, itemCount, body, out errorMsg, _discoveredAddress))
                        return _errorWCFException + errorMsg;
                }
            }
            return _success;
        }

        /// <summary>
        /// Carries no request data. Unlike the data requests, a failed send is reported with the
        /// unreachable prefix, which ProcessRequest still treats as a server failure.
        /// </summary>
        static string ForwardRequestRefresh()
        {
            string errorMsg;
            if (Program.ServerType == Program.ServerTypes.PelnoviaService)
            {
                if (Program.CurrentSettings.UseDiscovery)
                    return _errorDiscoveryUnsupported;
                if (!PelnoviaServiceHelper.SendRefreshRequest(out errorMsg))
                    return _errorServerUnreachable + errorMsg;
            }
            if (Program.ServerType == Program.ServerTypes.PelnoviaService2)
            {
                if (!PelnoviaService2Helper.SendRefreshRequest(out errorMsg, _discoveredAddress))
                {
                    Rediscover();
                    if (!PelnoviaService2Helper.SendRefreshRequest(out errorMsg, _discoveredAddress))
                        return _errorServerUnreachable + errorMsg;
                }
            }
            return _success;
        }

        /// <summary>
        /// Checks reachability only. The version 2 check passes no discovered address; on failure
        /// it rediscovers and tries once more before reporting the server as unreachable.
        /// </summary>
        static string TestServer()
        {
            string errorMsg;
            if (Program.ServerType == Program.ServerTypes.PelnoviaService)
            {
                if (Program.CurrentSettings.UseDiscovery)
                    return _errorDiscoveryUnsupported;
                if (!PelnoviaServiceHelper.TestServer(out errorMsg))
                    return _errorServerUnreachable + errorMsg; 
            }
            if (Program.ServerType == Program.ServerTypes.PelnoviaService2)
            {
                if (!PelnoviaService2Helper.TestServer(out errorMsg))
                {
                    Rediscover();
                    if (!PelnoviaService2Helper.TestServer(out errorMsg))
                        return _errorServerUnreachable + errorMsg;
                }
            }
            return _success;
        }

        #endregion
    }
}
