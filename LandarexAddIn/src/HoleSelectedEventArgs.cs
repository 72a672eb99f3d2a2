/*
 * Carries the HoleType of the grid row a user selected to HoleSelected subscribers, read-only
 * through Hole.
 */
using System;

namespace Landarex.AddIn
{
    public class HoleSelectedEventArgs : EventArgs
    {
        private CyveVik.HoleType hole;
        public CyveVik.HoleType Hole
        {
            get
            {
                return hole;
            }
        }
        public HoleSelectedEventArgs(CyveVik.HoleType hole)
        {
            this.hole = hole;
        }
    }
}
