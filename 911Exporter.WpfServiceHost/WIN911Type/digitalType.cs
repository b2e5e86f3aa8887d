/*
 * Plain record for one digital tag row. TranslateOpcDa compares AlarmEnabled and AlarmType exactly
 * with "True", and DigitalPriority is an int.
 */
namespace _911Exporter.WpfServiceHost.WIN911Type
{
    public class digitalType
    {
        public string TagName { set; get; }
        public string AccessName { set; get; }
        public string ItemName { set; get; }
        public string AlarmEnabled { set; get; }
        public string AlarmType { set; get; }
        public int DigitalPriority { set; get; }
        public string OnSound { set; get; }
        public string OffSound { set; get; }
        public string OnText { set; get; }
        public string OffText { set; get; }
    }
}
