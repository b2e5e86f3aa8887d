/*
 * Data contract for one iFIX block and its list of State entries, written in Order 1 to 5. Every
 * member uses EmitDefaultValue=false, so null strings and a null States list are left out, while
 * empty strings and an empty list are still written.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.Serialization;

namespace _911Exporter.WpfServiceHost.ApolloType.iFIX
{
    [DataContract(Namespace = "_911Exporter.WpfServiceHost.ApolloType.iFIX")]
    [KnownType(typeof(State))]
    public class Block
    {
        [DefaultValue(""), DataMember(Order = 1, EmitDefaultValue = false)]
        public string Name { get; set; }

        [DefaultValue(""), DataMember(Order = 2, EmitDefaultValue = false)]
        public string NodeName { get; set; }

        [DefaultValue(""), DataMember(Order = 3, EmitDefaultValue = false)]
        public string TagName { get; set; }

        [DefaultValue(""), DataMember(Order = 4, EmitDefaultValue = false)]
        public string Description { get; set; }

        [DataMember(Order = 5, EmitDefaultValue = false)]
        public List<State> States { get; set; }
    }
}
