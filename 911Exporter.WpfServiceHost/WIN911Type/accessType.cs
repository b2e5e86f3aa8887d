namespace _911Exporter.WpfServiceHost.WIN911Type
{
    /// <summary>
    /// One data source row from the DDE table joined to its source type.
    /// </summary>
    public class accessType
    {
        public string AccessName { get; set; }

        public string BeautifiedAccessName
        {
            get
            {
                // For OPC Data Server sources the first 9 characters are dropped; other source
                // types show the name unchanged.
                return SourceType == "OPC Data Server"
                           ? AccessName.Substring(9)
                           : AccessName;
            }
        }

        public int UpdateRate
        {
            get
            {
                // Characters 1 to 8 are parsed only for OPC Data Server sources; a non-numeric
                // slice gives 0, as does any other source type.
                return SourceType == "OPC Data Server" && int.TryParse(AccessName.Substring(1, 8), out var updateRate)
                    ? updateRate 
                    : 0;
            }
        }

        public string ApplicationName { get; set; }
        public string TopicName { get; set; }
        public string SourceType { get; set; }
    }
}
