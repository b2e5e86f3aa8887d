/*
 * Plain record for one analog tag row with four alarm slots, each holding an enable flag, a
 * description, a priority and a limit. TranslateOpcDa reads slots 1 to 4 as HIHI, HI, LO and LOLO.
 * A slot counts only when its flag is exactly "True".
 */
namespace _911Exporter.WpfServiceHost.WIN911Type
{
    public class analogType
    {
        public string TagName { set; get; }
        public string AccessName { set; get; }
        public string ItemName { set; get; }
        public string Units { set; get; }
        public string Alarm1Enabled { set; get; }
        public string Alarm2Enabled { set; get; }
        public string Alarm3Enabled { set; get; }
        public string Alarm4Enabled { set; get; }
        public string Alarm1Description { set; get; }
        public string Alarm2Description { set; get; }
        public string Alarm3Description { set; get; }
        public string Alarm4Description { set; get; }
        /// <summary>
        /// Priorities pass through ConvertPriority, which maps only 0, 100 and 200 and turns
        /// anything else into 0.
        /// </summary>
        public float Alarm1Priority { set; get; }
        public float Alarm2Priority { set; get; }
        public float Alarm3Priority { set; get; }
        public float Alarm4Priority { set; get; }
        public float Alarm1Limit { set; get; }
        public float Alarm2Limit { set; get; }
        public float Alarm3Limit { set; get; }
        public float Alarm4Limit { set; get; }
    }
}
