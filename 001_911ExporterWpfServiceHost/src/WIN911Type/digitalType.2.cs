namespace _911Exporter.WpfServiceHost.WIN911Type
{
    /// <summary>
    /// One Digital (Bitpick) row; only DigitalPriority is parsed, the other fields keep the column
    /// text as read.
    /// </summary>
    public class digitalType
    {
        #region Properties
        public string TagName { get; set; }
        public string AccessName { get; set; }
        public string ItemName { get; set; }
        public string AlarmEnabled { get; set; }
        public string AlarmType { get; set; }
        public int DigitalPriority { get; set; }
        public string OnSound { get; set; }
        public string OffSound { get; set; }
        public string OnText { get; set; }
        public string OffText { get; set; }
        #endregion
    }
}
