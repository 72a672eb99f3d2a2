/*
 * Entity for one parameter value stored under a subgroup; SaveToDB fills it from a spreadsheet
 * row.
 */
namespace CustomerData_DataInterface.EntityFramework
{
using System;
    
    public class SubgroupParameter
    {
        public long Id { get; set; }
        public long SubgroupId { get; set; }
        public Nullable<System.Guid> ParameterId { get; set; }
        public string Name { get; set; }
        /// <summary>
        /// Stored as text whatever the source type; the import always sets ValueType to 0.
        /// </summary>
        public string Value { get; set; }
        public int ValueType { get; set; }
        public int RevitGroupId { get; set; }
        public int InstanceType { get; set; }
    
        public virtual Subgroup Subgroup { get; set; }
    }
}
