/*
 * Builds the block list from the records ReadMdb loaded. For each access entry whose SourceType is
 * "FIX Remote Alarm", the digital records and then the analog records with that access name become
 * blocks. Each block takes its node and tag from the record's ItemName and its alarm states from
 * the record's alarm fields. A record is kept only when its tag's TagDataType matches the value
 * that pass accepts.
 */
using System.Collections.Generic;
using System.Linq;

using _911Exporter.WpfServiceHost.ApolloType.iFIX;
using _911Exporter.WpfServiceHost.WIN911Type;
using Specter.Stingray.Source.iFIX.Business.Enumerations;

namespace _911Exporter.WpfServiceHost.Translators
{
    internal static class TranslateiFIX
    {
        public static List<Block> GetBlocks( ReadMdb readMdb )
        {
            var blocks = new List<Block>();

            if( readMdb._Access.Count > 0 )
            {
                // The blocks of every matching access name are added in source order.
                foreach( var access in readMdb._Access.Where( o => o.SourceType == "FIX Remote Alarm" ) )
                    blocks.AddRange( GetAllBlocks( access.AccessName, readMdb ) );
            }

            return blocks;
        }

        private static List<Block> GetAllBlocks( string accessName, ReadMdb readMdb )
        { 
            var blocks = new List<Block>();
            blocks.AddRange( GetDigitalBlocks( accessName, readMdb ) );
            blocks.AddRange( GetAnalogBlocks( accessName, readMdb ) );
            return blocks;
        }

        private static IEnumerable<Block> GetDigitalBlocks( string accessName, ReadMdb readMdb )
        {
            var blocks = new List<Block>();
            tagType tag;
            string[] source;
            string description;

            var digitals = readMdb._Digitals.Where( a => a.AccessName == accessName );

            foreach( var digital in digitals )
            {
                // The tag is looked up by name with First, which throws if no tag in _Tags has
                // that name. Only TagDataType 35 yields a digital block.
                tag = readMdb._Tags.First( o => o.TagName == digital.TagName );
                if( tag.TagDataType == 35 )
                {
                    description = string.Empty;
                    // ItemName is split on ':' into node and tag: "NODE1:PUMP1" gives NodeName
                    // "NODE1" and TagName "PUMP1", and any further parts are dropped.
                    source = digital.ItemName.Split( ':' );
                    {
                        // TagSound becomes the description only when it is non-empty and the tag's
                        // description differs from both TagSound and TagName; otherwise the
                        // description stays empty. Name "P1", description "Pump" and sound "Pump
                        // one" give "Pump one".
                        if( tag.TagDescription != tag.TagSound & tag.TagDescription != tag.TagName &
                            tag.TagSound.Count() != 0 ) description = tag.TagSound;
                    }
                    var block = new Block {
                        Name = digital.TagName,
                        NodeName = source[0],
                        TagName = source[1],
                        Description = description,
                        States = GetDigitalStates( digital )
                    };
                    blocks.Add( block );
                }
            }
            return blocks;
        }

        private static IEnumerable<Block> GetAnalogBlocks( string accessName, ReadMdb readMdb )
        {
            var blocks = new List<Block>();
            tagType tag;
            string[] source;
            string description;

            var analogs = readMdb._Analogs.Where( a => a.AccessName == accessName );

            foreach( var analog in analogs )
            {
                tag = readMdb._Tags.First( o => o.TagName == analog.TagName );
                // Only TagDataType 0 yields an analog block. Node, tag and description follow the
                // same rules as for digitals.
                if( tag.TagDataType == 0 )
                {
                    description = string.Empty;
                    source = analog.ItemName.Split( ':' );
                    {
                        if( tag.TagDescription != tag.TagSound & tag.TagDescription != tag.TagName &
                            tag.TagSound.Count() != 0 ) description = tag.TagSound;
                    }
                    var block = new Block {
                        Name = analog.TagName,
                        NodeName = source[0],
                        TagName = source[1],
                        Description = description,
                        States = GetAnalogStates( analog )
                    };
                    blocks.Add( block );
                }
            }

            return blocks;
        }

        private static List<State> GetDigitalStates( digitalType digital )
        {
            var states = new List<State>();
            // At most one state is made, and none unless AlarmEnabled is the string "True".
            if( digital.AlarmEnabled == "True" )
            {
                var state = new State();
                // AlarmType "True" takes the On sound, anything else the Off sound. The sound is
                // used only when it is non-empty, is not "CLOSED" or "OPEN" respectively, and
                // differs from the matching On or Off text.
                if( digital.AlarmType == "True" )
                {
                    if( digital.OnSound.Count() > 0 & digital.OnSound != "CLOSED" & 
                        digital.OnSound != digital.OnText )
                    {
                        state.AlarmState = iFIXAlarmStates.ChangeFromNormal;
                        state.Description = digital.OnSound;
                    }
                }
                else
                {
                    if( digital.OffSound.Count() > 0 & digital.OffSound != "OPEN" & 
                        digital.OffSound != digital.OffText )
                    {
                        state.AlarmState = iFIXAlarmStates.ChangeFromNormal;
                        state.Description = digital.OffSound;
                    }
                }
                // The state is added even when the sound test fails. It then has the default
                // AlarmState and a null Description, both omitted when State is serialized as a
                // data contract.
                states.Add( state );
            }
            return states;
        }

        private static List<State> GetAnalogStates( analogType analog )
        {
            var states = new List<State>();

            // Each of the four alarm descriptions adds one state, in HiHi, Hi, Lo, LoLo order,
            // when it is non-empty and not equal to its fixed text. Alarm2Description "Tank
            // overflow" adds a Hi state, while "Above the High limit" adds nothing.
            if( analog.Alarm1Description.Count() > 0 && analog.Alarm1Description != "Above the Hi Hi limit" )
            {
                var state = new State();
                state.AlarmState = iFIXAlarmStates.HiHi;
                state.Description = analog.Alarm1Description;
                states.Add( state );
            }

            if( analog.Alarm2Description.Count() > 0 && analog.Alarm2Description != "Above the High limit" )
            {
                var state = new State();
                state.AlarmState = iFIXAlarmStates.Hi;
                state.Description = analog.Alarm2Description;
                states.Add( state );
            }

            if( analog.Alarm3Description.Count() > 0 && analog.Alarm3Description != "Below the Low limit" )
            {
                var state = new State();
                state.AlarmState = iFIXAlarmStates.Lo;
                state.Description = analog.Alarm3Description;
                states.Add( state );
            }

            if( analog.Alarm4Description.Count() > 0 && analog.Alarm4Description != "Below the Lo Lo limit" )
            {
                var state = new State();
                state.AlarmState = iFIXAlarmStates.LoLo;
                state.Description = analog.Alarm4Description;
                states.Add( state );
            }

            return states;
        }
    }
}
