/*
 * Plain data holder for one watchdog record: tag, access and item names, a priority, failure and
 * OK texts and sounds, and a timeout.
 */
namespace _911Exporter.WpfServiceHost.WIN911Type
{
    public class watchdogType
    {
        public string TagName { get; set; }
        public string AccessName { get; set; }
        public string ItemName { get; set; }
        public float WatchdogPriority { get; set; }
        public string FailureText { get; set; }
        public string OKText { get; set; }
        public string FailureSound { get; set; }
        public string OKSound { get; set; }
        public int Timeout { get; set; }
    }
}
