public partial class RevitFamilyModel
{
    /// <summary>
    /// One spreadsheet tree node; SaveToDB keeps idTree as the Subgroup Id.
    /// </summary>
    public class ExcelTree
    {
        public string name;
        public int idTree;
        public int? idParent;
        public int version;
    }
}
