/*
 * Data contract for one OPC DA source. Name, Machine, Class and ItemCount are always written, even
 * when null or 0. Items has no DataMember, so the serializer leaves it out;
 * TranslateOpcDa.GetSources fills it.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.Serialization;

namespace _911Exporter.WpfServiceHost.ApolloType.OpcDa
{
    [DataContract(Namespace = "_911Exporter.WpfServiceHost.ApolloType.OpcDa")]
    [KnownType(typeof(Alarm)), KnownType(typeof(Item))]
    [KnownType(typeof(Operator)), KnownType(typeof(Condition))]
    public class Source
    {
        [DefaultValue(""), DataMember(Order = 1)]
        public string Name { get; set; }

        [DefaultValue(""), DataMember(Order = 2)]
        public string Machine { get; set; }

        [DefaultValue(""), DataMember(Order = 3)]
        public string Class { get; set; }

        [DefaultValue(0), DataMember(Order = 4)]
        public int ItemCount { get; set; }

        public List<Item> Items { get; set; }
    }
}
