/*
 * Top of the customer data tree; Subgroups holds only root subgroups, with deeper levels nested
 * inside them.
 */
using System;
using System.Collections.Generic;

namespace ClassDefinitions
{
    public class Group
    {
        public long Id { get; set; }

        public String Name { get; set; }

        public String Description { get; set; }
        
        public int Version { get; set; }

        public List<Param> Parameters { get; set; }

        public List<Subgroup> Subgroups { get; set; }

        /// <summary>
        /// Empty lists let GetFromDB add subgroups without a null check.
        /// </summary>
        public Group()
        {
            this.Parameters = new List<Param>();
            this.Subgroups = new List<Subgroup>();
        }
    }
}
