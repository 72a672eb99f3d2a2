/*
 * Entity for a parameter group row. Subgroup starts as an empty HashSet, so a new group can take
 * subgroups without a null check.
 */
namespace CustomerData_DataInterface.EntityFramework
{
using System;
using System.Collections.Generic;
    
    public class Group
    {
        public Group()
        {
            this.Subgroup = new HashSet<Subgroup>();
        }

        public long Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        /// <summary>
        /// SaveToDB overwrites this with the imported spreadsheet version.
        /// </summary>
        public int Version { get; set; }
    
        public virtual ICollection<Subgroup> Subgroup { get; set; }
    }
}
