/*
 * Data contract for one alarm, written by DataContractSerializer in Order 1 to 6.
 * EmitDefaultValue=false drops Name, Description, Severity and Threshold only when they hold their
 * CLR defaults (null or 0), so an empty string is still written. The DefaultValue attributes do
 * not change what this serializer writes.
 */
using System.ComponentModel;
using System.Runtime.Serialization;

namespace _911Exporter.WpfServiceHost.ApolloType.OpcDa
{
    [DataContract(Namespace = "_911Exporter.WpfServiceHost.ApolloType.OpcDa")]
    [KnownType(typeof(Condition)), KnownType(typeof(Operator))]
    public class Alarm
    {
        [DefaultValue(""), DataMember(Order = 1, EmitDefaultValue = false)]
        public string Name { get; set; }

        [DefaultValue(""), DataMember(Order = 2, EmitDefaultValue = false)]
        public string Description { get; set; }

        [DefaultValue(0), DataMember(Order = 3, EmitDefaultValue = false)]
        public uint Severity { get; set; }

        [DefaultValue(null), DataMember(Order = 4)]
        public Condition Condition { get; set; }

        [DefaultValue(null), DataMember(Order = 5)]
        public Operator Operator { get; set; }

        [DefaultValue(""), DataMember(Order = 6, EmitDefaultValue = false)]
        public string Threshold { get; set; }
    }
}
