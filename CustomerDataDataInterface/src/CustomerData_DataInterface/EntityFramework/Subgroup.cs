/*
 * Entity for a subgroup row in a tree. GroupId links the row to its Group, and ParentId, when set,
 * links it to another Subgroup. Subgroup1 and Subgroup2 are the collection side and the
 * single-reference side of that self-reference. Both collections start empty so children can be
 * added at once.
 */
namespace CustomerData_DataInterface.EntityFramework
{
using System;
using System.Collections.Generic;
    
    public class Subgroup
    {
        public Subgroup()
        {
            this.Subgroup1 = new HashSet<Subgroup>();
            this.SubgroupParameter = new HashSet<SubgroupParameter>();
        }

        public long Id { get; set; }
        public long GroupId { get; set; }
        /// <summary>
        /// Null for a top-level subgroup; SaveToDB copies the spreadsheet idParent here.
        /// </summary>
        public Nullable<long> ParentId { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public int Version { get; set; }
    
        public virtual Group Group { get; set; }
        public virtual ICollection<Subgroup> Subgroup1 { get; set; }
        public virtual Subgroup Subgroup2 { get; set; }
        public virtual ICollection<SubgroupParameter> SubgroupParameter { get; set; }
    }
}
