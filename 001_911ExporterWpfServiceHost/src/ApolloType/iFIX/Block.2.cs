using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.Serialization;

namespace _911Exporter.WpfServiceHost.ApolloType.iFIX
{
    /// <summary>
    /// NodeName and TagName come from the two halves of the source item name "node:tag"; States may
    /// be empty but is never null from the translator.
    /// </summary>
    [DataContract( Namespace = "_911Exporter.WpfServiceHost.ApolloType.iFIX" )]
    [KnownType( typeof( State ) )]
    public class Block
    {
        [DataMember( Order = 1 )]
        [DefaultValue( "" )]
        public string Name { get; set; }

        [DataMember( Order = 2 )]
        [DefaultValue( "" )]
        public string NodeName { get; set; }

        [DataMember( Order = 3 )]
        [DefaultValue( "" )]
        public string TagName { get; set; }

        [DataMember( Order = 4 )]
        [DefaultValue( "" )]
        public string Description { get; set; }

        [DataMember( Order = 5 )]
        [DefaultValue( null )]
        public List<State> States { get; set; }
    }
}
