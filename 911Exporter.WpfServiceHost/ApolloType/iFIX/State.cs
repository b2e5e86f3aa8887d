/*
 * Holds one alarm state of a block: its alarm kind and text. With EmitDefaultValue false, a
 * default AlarmState or a null Description is left out when serialized.
 */
using System.ComponentModel;
using System.Runtime.Serialization;
using Specter.Stingray.Source.iFIX.Business.Enumerations;

namespace _911Exporter.WpfServiceHost.ApolloType.iFIX
{
    [DataContract( Namespace = "_911Exporter.WpfServiceHost.ApolloType.iFIX" )]
    [KnownType( typeof( iFIXAlarmStates ) )]
    public class State
    {
        [DataMember( Order = 1, EmitDefaultValue = false )]
        public iFIXAlarmStates AlarmState { get; set; }

        [DataMember( Order = 2, EmitDefaultValue = false )]
        [DefaultValue( "" )]
        public string Description { get; set; }
    }
}
