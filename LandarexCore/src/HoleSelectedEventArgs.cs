/*
 * Event data that carries the selected hole to the handlers of a selection event.
 */
using System;
using CyveVik;

namespace Landarex.Core
{
    public class HoleSelectedEventArgs : EventArgs
    {
        private HoleType selectedHole;

        /// <summary>
        /// Has a getter only, so the hole is fixed at construction.
        /// </summary>
        public HoleType Hole { get => selectedHole; }

        public HoleSelectedEventArgs(HoleType hole)
        {
            selectedHole = hole;
        }
    }
}
