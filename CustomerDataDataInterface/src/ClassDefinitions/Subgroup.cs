/*
 * A node of the customer data tree, linked to its group by GroupId and to its parent by ParentId,
 * which is null at top level.
 */
using System;
using System.Collections.Generic;

namespace ClassDefinitions
{
    public class Subgroup
    {
        public long GroupId { get; set; }

        public long Id { get; set; }

        public Int64? ParentId { get; set; }

        public String Name { get; set; }

        public String Description { get; set; }

        public int Version { get; set; }

        public List<Param> Parameters { get; set; }

        public List<Subgroup> Subgroups { get; set; }

        /// <summary>
        /// Lists start empty so callers can Add at once and the JSON shows empty arrays, not null.
        /// </summary>
        public Subgroup()
        {
            this.Parameters = new List<Param>();
            this.Subgroups = new List<Subgroup>();
        }
    }
}
