/*
 * Builds OPC DA Source objects from the tables held in a ReadMdb. GetSources picks the access rows
 * whose SourceType is "OPC Data Server". For each one, GetItemsForSource gathers the digital,
 * analog and watchdog rows that share its access name, in that order. Each row is matched to its
 * tag by TagName and kept only when the tag's TagDataType matches its kind. It then gets alarms
 * built from its own fields, with priorities mapped through ConvertPriority.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using _911Exporter.WpfServiceHost.ApolloType.OpcDa;
using _911Exporter.WpfServiceHost.WIN911Type;

namespace _911Exporter.WpfServiceHost.Translators
{
    static class TranslateOpcDa
    {
        public static List<Source> GetSources(ReadMdb readMdb)
        {
            List<Source> sources = new List<Source>();
            // With no access rows the result is an empty list. The SourceType filter below is an
            // exact, case-sensitive match, so a row spelled any other way is skipped.
            if (readMdb._Access.Count > 0)
            {
                foreach (accessType access in readMdb._Access.Where(o=>o.SourceType == "OPC Data Server"))
                {
                    // Machine maps the literal "(Local Machine)" to "localhost" and passes any
                    // other application name unchanged. ItemCount is not set here and stays 0.
                    Source source = new Source()
                    {
                        Name = access.BeautifiedAccessName,
                        Machine = (access.ApplicationName == "(Local Machine)") ? "localhost" : access.ApplicationName,
                        Class = access.TopicName,
                        Items = GetItemsForSource(access.AccessName, access.UpdateRate, readMdb)
                    };
                    sources.Add(source);
                }
            }
            return sources;
        }
        /// <summary>
        /// The result lists all digital items first, then analog, then watchdog, each group in the
        /// order its table yields rows.
        /// </summary>
        private static List<Item> GetItemsForSource(string accessName, int updateRate, ReadMdb readMdb)
        {
            List<Item> items = new List<Item>();
            items.AddRange(GetDigitalItemsForSource(accessName, updateRate, readMdb));
            items.AddRange(GetAnalogItemsForSource(accessName, updateRate, readMdb));
            items.AddRange(GetWatchdogItemsForSource(accessName, updateRate, readMdb));
            return items;
        }
        private static IEnumerable<Item> GetDigitalItemsForSource(string accessName, int updateRate, ReadMdb readMdb)
        {
            List<Item> digitalItems = new List<Item>();
            IEnumerable<digitalType> digitals = readMdb._Digitals.Where(a => a.AccessName == accessName);
            foreach (digitalType digital in digitals)
            { 
                // First throws InvalidOperationException when no tag has this TagName, which
                // aborts the whole GetSources call. With duplicate tag names the first match wins.
                tagType tag = readMdb._Tags.First(o=>o.TagName == digital.TagName);
                // Only digital rows whose tag has TagDataType 2 become items. The analog and
                // watchdog paths use 0 and 100 the same way, so a row whose tag type does not
                // match its table is dropped without notice.
                if (tag.TagDataType == 2)
                {
                    // The description falls back to the sound text when the tag description is
                    // empty or just repeats the item name. A sound that also repeats the item name
                    // becomes empty. Example: description "N7:0", sound "Pump fault" and item
                    // "N7:0" give "Pump fault".
                    string description = (tag.TagDescription == digital.ItemName) ? string.Empty : tag.TagDescription;
                    String sound = (tag.TagSound == digital.ItemName) ? string.Empty : tag.TagSound;
                    // Count() here is the LINQ character count of the string, so it is zero only
                    // for an empty string, and it throws when the description is null.
                    if (description.Count() == 0)
                        description = sound;
                    Item item = new Item()
                    {
                        Name = digital.TagName,
                        Description = description,
                        Area = tag.TagGroup,
                        ItemId = digital.ItemName,
                        Units = string.Empty,
                        UpdateRate = updateRate,
                        Alarms = GetDigitalAlarms(digital)
                    };
                    digitalItems.Add(item);
                }
            }
            return digitalItems;
        }
        /// <summary>
        /// Same steps as the digital path, but units come from the analog row and alarms come from
        /// its four limit slots.
        /// </summary>
        private static IEnumerable<Item> GetAnalogItemsForSource(string accessName, int updateRate, ReadMdb readMdb)
        {
            List<Item> analogItems = new List<Item>();
            IEnumerable<analogType> analogs = readMdb._Analogs.Where(a => a.AccessName == accessName);
            foreach (analogType analog in analogs)
            {
                tagType tag = readMdb._Tags.First(o => o.TagName == analog.TagName);
                if (tag.TagDataType == 0)
                { 
                    string description = (tag.TagDescription == analog.ItemName) ? string.Empty : tag.TagDescription;
                    String sound = (tag.TagSound == analog.ItemName) ? string.Empty : tag.TagSound;
                    if (description.Count() == 0)
                        description = sound;
                    Item item = new Item()
                    {
                        Name = analog.TagName,
                        Description = description,
                        Area = tag.TagGroup,
                        ItemId = analog.ItemName,
                        Units = analog.Units,
                        UpdateRate = updateRate,
                        Alarms = GetAnalogAlarms(analog)
                    };
                    analogItems.Add(item);
                }
            }
            return analogItems;
        }
        private static IEnumerable<Item> GetWatchdogItemsForSource(string accessName, int updateRate, ReadMdb readMdb)
        {
            List<Item> watchdogItems = new List<Item>();
            IEnumerable<watchdogType> watchdogs = readMdb._Watchdogs.Where(a => a.AccessName == accessName);
            foreach (watchdogType watchdog in watchdogs)
            {
                tagType tag = readMdb._Tags.First(o => o.TagName == watchdog.TagName);
                // Watchdog rows need tag type 100, and their units are always empty.
                if (tag.TagDataType == 100)
                {
                    string description = (tag.TagDescription == watchdog.ItemName) ? string.Empty : tag.TagDescription;
                    String sound = (tag.TagSound == watchdog.ItemName) ? string.Empty : tag.TagSound;
                    if (description.Count() == 0)
                        description = sound;
                    Item item = new Item()
                    {
                        Name = watchdog.TagName,
                        Description = description,
                        Area = tag.TagGroup,
                        ItemId = watchdog.ItemName,
                        Units = string.Empty,
                        UpdateRate = updateRate,
                        Alarms = GetWatchdogAlarms(watchdog)
                    };
                    watchdogItems.Add(item);
                }
            }
            return watchdogItems;
        }
        /// <summary>
        /// Yields at most one alarm. AlarmType "True" makes it an "On" alarm with threshold "1";
        /// anything else makes an "Off" alarm with threshold "0". Both use an equal-to value test.
        /// </summary>
        private static List<Alarm> GetDigitalAlarms(digitalType digital)
        {
            List<Alarm> alarms = new List<Alarm>();
            // The flag is a string and the comparison is exact and case-sensitive, so "true" or
            // "1" leaves the alarm list empty.
            if (digital.AlarmEnabled == "True")
            {
                string description;
                // The text is OnText unless that is empty, then OnSound. Off alarms also take
                // their text from these two fields.
                if (digital.OnText.Count() == 0)
                    description = digital.OnSound;
                else
                    description = digital.OnText;
                Alarm alarm = new Alarm()
                {
                    Name = (digital.AlarmType == "True") ? "On" : "Off",
                    Description = description,
                    Severity = ConvertPriority(digital.DigitalPriority),
                    Condition = Condition.Value,
                    Operator = Operator.EqualTo,
                    Threshold = (digital.AlarmType == "True") ? "1" : "0"
                };
                alarms.Add(alarm);
            }
            return alarms;
        }
        /// <summary>
        /// Each enabled slot adds one alarm, in fixed order: slot 1 "HIHI" and slot 2 "HI" trigger
        /// above their limit, slot 3 "LO" and slot 4 "LOLO" below it. Enabling only slots 2 and 3
        /// gives HI, then LO.
        /// </summary>
        private static List<Alarm> GetAnalogAlarms(analogType analog)
        {
            List<Alarm> alarms = new List<Alarm>();
            if (analog.Alarm1Enabled == "True")
            {
                // float.ToString() uses the current culture, so a limit of 1.5 renders as "1,5"
                // where the decimal separator is a comma.
                Alarm alarm = new Alarm()
                {
                    Name = "HIHI",
                    Description = analog.Alarm1Description,
                    Severity = ConvertPriority(analog.Alarm1Priority),
                    Condition = Condition.Value,
                    Operator = Operator.GreaterThan,
                    Threshold = analog.Alarm1Limit.ToString()
                };
                alarms.Add(alarm);
            }
            if (analog.Alarm2Enabled == "True")
            {
                Alarm alarm = new Alarm()
                {
                    Name = "HI",
                    Description = analog.Alarm2Description,
                    Severity = ConvertPriority(analog.Alarm2Priority),
                    Condition = Condition.Value,
                    Operator = Operator.GreaterThan,
                    Threshold = analog.Alarm2Limit.ToString()
                };
                alarms.Add(alarm);
            }
            if (analog.Alarm3Enabled == "True")
            {
                Alarm alarm = new Alarm()
                {
                    Name = "LO",
                    Description = analog.Alarm3Description,
                    Severity = ConvertPriority(analog.Alarm3Priority),
                    Condition = Condition.Value,
                    Operator = Operator.LessThan,
                    Threshold = analog.Alarm3Limit.ToString()
                };
                alarms.Add(alarm);
            }
            if (analog.Alarm4Enabled == "True")
            {
                Alarm alarm = new Alarm()
                {
                    Name = "LOLO",
                    Description = analog.Alarm4Description,
                    Severity = ConvertPriority(analog.Alarm4Priority),
                    Condition = Condition.Value,
                    Operator = Operator.LessThan,
                    Threshold = analog.Alarm4Limit.ToString()
                };
                alarms.Add(alarm);
            }
            return alarms;
        }
        /// <summary>
        /// This builder has no enable check: every watchdog item gets exactly one WATCHDOG alarm
        /// with the Watchdog condition.
        /// </summary>
        private static List<Alarm> GetWatchdogAlarms(watchdogType watchdog)
        {
            List<Alarm> alarms = new List<Alarm>();
            {
                string description;
                // Empty FailureText falls back to FailureSound, the same way digital alarms choose
                // between OnText and OnSound.
                if (watchdog.FailureText.Count() ==0)
                    description = watchdog.FailureSound;
                else
                    description = watchdog.FailureText;
                // The threshold is Timeout times 60, tested with greater-than-or-equal; a Timeout
                // of 5 gives "300".
                Alarm alarm = new Alarm()
                {
                    Name = "WATCHDOG",
                    Description = description,
                    Severity = ConvertPriority(watchdog.WatchdogPriority),
                    Condition = Condition.Watchdog,
                    Operator = Operator.GreaterThanEqualTo,
                    Threshold = (watchdog.Timeout * 60).ToString()
                };
                alarms.Add(alarm);
            }
            return alarms;
        }
        /// <summary>
        /// Only the exact values 0, 100 and 200 are mapped, to 999, 666 and 333 in that order. Any
        /// other value, such as 150, gives 0. Digital priorities arrive as int and widen to float.
        /// </summary>
        private static uint ConvertPriority(float priority)
        {
            uint convertedPriority = 0;
            if (priority == 0)
                convertedPriority = 999;
            else if (priority == 100)
                convertedPriority = 666;
            else if (priority == 200)
                convertedPriority = 333;
            return convertedPriority;
        }
    }
}
