using System;

namespace Landarex
{
    /// <summary>Carries the catalogue entry an items view selected.</summary>
    public class DbNodeEventArgs : EventArgs
    {
        public DbNodeEventArgs(DbNode node)
        {
            Node = node;
        }

        public DbNode Node { get; }
    }
}
