/*
 * Describes one OPC DA item as a WCF data contract: name, description, area, item ID, update rate,
 * units and its alarm list, serialized in the Order shown. KnownType lets Alarm, Condition and
 * Operator instances be recognized while serializing.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.Serialization;

namespace _911Exporter.WpfServiceHost.ApolloType.OpcDa
{
    [DataContract( Namespace = "_911Exporter.WpfServiceHost.ApolloType.OpcDa" )]
    [KnownType( typeof( Alarm ) )]
    [KnownType( typeof( Condition ) )]
    [KnownType( typeof( Operator ) )]
    public class Item
    {
        [DataMember( Order = 1 )]
        [DefaultValue( "" )]
        public string Name { get; set; }

        [DataMember( Order = 2 )]
        [DefaultValue( "" )]
        public string Description { get; set; }

        [DataMember( Order = 3 )]
        [DefaultValue( "" )]
        public string Area { get; set; }

        [DataMember( Order = 4 )]
        [DefaultValue( "" )]
        public string ItemId { get; set; }

        [DataMember( Order = 5 )]
        [DefaultValue( 0 )]
        public int UpdateRate { get; set; }

        [DataMember( Order = 6 )]
        [DefaultValue( "" )]
        public string Units { get; set; }

        [DataMember( Order = 7 )]
        [DefaultValue( null )]
        public List<Alarm> Alarms { get; set; }

        /// <summary>
        /// Not a DataMember, so the data contract serializer leaves it out. XmlSerializer ignores
        /// those attributes and still writes it.
        /// </summary>
        public int DataType { get; set; }
    }
}
