/*
 * Holds one parameter row read from a spreadsheet; SaveToDB copies its fields into a
 * SubgroupParameter.
 */
using System;

public  partial class RevitFamilyModel
{
    public class ExcelParameter
    {
        public int group;
        public string datatype;
        public int instance;
        public Guid Guid;
        public string name;
        public object val;
        public int dbType;
        public int idTree;
    }
}
