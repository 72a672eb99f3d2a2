/*
 * Root object of the customer data answer, whose Groups list is empty rather than null when
 * nothing matches.
 */
using System.Collections.Generic;

namespace ClassDefinitions
{
    public class CustomerDataUpdate
    {
        public List<Group> Groups { get; set; }

        public CustomerDataUpdate()
        {
            this.Groups = new List<Group>();
        }
    }
}
