using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.Serialization;

namespace _911Exporter.WpfServiceHost.ApolloType.OpcDa
{
    /// <summary>
    /// ItemCount is set by the service before the source is sent, so it matches the number of items
    /// in Items.
    /// </summary>
    [DataContract( Namespace = "_911Exporter.WpfServiceHost.ApolloType.OpcDa" )]
    [KnownType( typeof( Item ) )]
    public class Source
    {
        [DataMember( Order = 1 )]
        [DefaultValue( "" )]
        public string Name { get; set; }

        [DataMember( Order = 2 )]
        [DefaultValue( 0 )]
        public int ItemCount { get; set; }

        [DataMember( Order = 3 )]
        [DefaultValue( null )]
        public List<Item> Items { get; set; }
    }
}
