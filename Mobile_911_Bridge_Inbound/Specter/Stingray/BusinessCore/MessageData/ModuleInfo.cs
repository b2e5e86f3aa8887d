/*
 * Serializable identity record, returned by GetModuleInfo, holding a type, peer group and system
 * name.
 */
using System.Runtime.Serialization;

namespace Specter.Stingray.BusinessCore.MessageData {
    [DataContract(Namespace = "Specter.Stingray.BusinessCore.MessageData")]
    public class ModuleInfo {
        /// <summary>
        /// With EmitDefaultValue false, a null string is left out of the serialized message.
        /// </summary>
        [DataMember(Order = 1, EmitDefaultValue = false)]
        public string Type { get; set; }
        [DataMember(Order = 2, EmitDefaultValue = false)]
        public string PeerGroup { get; set; }
        [DataMember(Order = 3, EmitDefaultValue = false)]
        public string System { get; set; }

        public ModuleInfo(string type, string peerGroup = "Default", string system = "Default") {
            this.Type = type;
            this.PeerGroup = peerGroup;
            this.System = system;
        }
    }
}
