namespace _911Exporter.WpfServiceHost.WIN911Type
{
    /// <summary>
    /// One Watchdog Timer row; priority is a float, Timeout an int, and the rest is column text.
    /// </summary>
    public class watchdogType
    {
        #region Properties
        public string TagName { get; set; }
        public string AccessName { get; set; }
        public string ItemName { get; set; }
        public float WatchdogPriority { get; set; }
        public string FailureText { get; set; }
        public string OKText { get; set; }
        public string FailureSound { get; set; }
        public string OKSound { get; set; }
        public int Timeout { get; set; }

        #endregion
    }
}
