/*
 * Holds one Tagname row as ReadMdb maps it: columns 0 to 3 as text, and column 7 parsed as an int.
 */
namespace _911Exporter.WpfServiceHost.WIN911Type
{
    public class tagType
    {
        #region Properties
        public string TagName { get; set; }
        public string TagDescription { get; set; }
        public string TagGroup { get; set; }
        public string TagSound { get; set; }
        public int TagDataType { get; set; }
        #endregion

    }
}
