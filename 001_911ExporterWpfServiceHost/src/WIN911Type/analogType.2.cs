namespace _911Exporter.WpfServiceHost.WIN911Type
{
    /// <summary>
    /// One Analog table row with up to four alarms. The numbered fields belong together by number,
    /// so Alarm2Limit pairs with Alarm2Priority and Alarm2Description. The Enabled flags keep the
    /// raw column text.
    /// </summary>
    public class analogType
    {
        #region Properties
        public string TagName { get; set; }
        public string AccessName { get; set; }
        public string ItemName { get; set; }
        public string Units { get; set; }
        public string Alarm1Enabled { get; set; }
        public string Alarm2Enabled { get; set; }
        public string Alarm3Enabled { get; set; }
        public string Alarm4Enabled { get; set; }
        public string Alarm1Description { get; set; }
        public string Alarm2Description { get; set; }
        public string Alarm3Description { get; set; }
        public string Alarm4Description { get; set; }
        public float Alarm1Priority { get; set; }
        public float Alarm2Priority { get; set; }
        public float Alarm3Priority { get; set; }
        public float Alarm4Priority { get; set; }
        public float Alarm1Limit { get; set; }
        public float Alarm2Limit { get; set; }
        public float Alarm3Limit { get; set; }
        public float Alarm4Limit { get; set; }

        #endregion
    }
}
