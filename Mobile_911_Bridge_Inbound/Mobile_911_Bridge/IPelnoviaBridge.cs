/*
 * WCF contract for the inbound bridge: five request operations take a target address plus request
 * details and return nothing, while GetModuleInfo returns an identity record. The eventType enum
 * is registered as a known type so it can cross the wire as an operation argument.
 */
using System.ServiceModel;
using System.Xml.Serialization;
using System.Runtime.Serialization;
using System.Net.NetworkInformation;
using Specter.Stingray.BusinessCore.MessageData;

namespace Mobile_911_Bridge
{
    /// <summary>
    /// NOTE: If you change the interface name "IPelnoviaBridge" here, you must also update the reference to "IPelnoviaBridge" in App.config.
    /// </summary>
    [ServiceContract(Namespace = "http://Mobile911.ServiceModel.Server")]
    [ServiceKnownType(typeof(eventType))]
    public interface IPelnoviaBridge
    {
        [OperationContract]
        void RequestEvent(string address, eventType type);

        [OperationContract]
        void RequestAck(string address, string id, string ackCode);

        [OperationContract]
        void RequestHealth(string address);

        [OperationContract]
        void RequestReport(string address, int reportNumber);

        /// <summary>
        /// Like RequestReport, but also names one item within that report.
        /// </summary>
        [OperationContract]
        void RequestReportItem(string address, int reportNumber, int itemNumber);

        [OperationContract]
        ModuleInfo GetModuleInfo();
    }

    /// <summary>
    /// Members serialize by name, and the service also writes the name, not the number, into
    /// forwarded XML.
    /// </summary>
    [DataContract]
    public enum eventType {
        [EnumMember] ALL = 0,
        [EnumMember] ACTIVE = 1,
        [EnumMember] UNACKED = 2,
        [EnumMember] ACTIVE_UNACKED = 3,
        [EnumMember] INACTIVE_UNACKED = 4,
        [EnumMember] ACTIVE_ACKED = 5
    }
}
