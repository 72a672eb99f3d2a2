using System;
using System.Windows.Forms;

namespace Landarex
{
    /// <summary>
    /// A view of one catalogue group's entries, as the browser form uses it: it loads a group node,
    /// and tells which entry is selected.
    /// </summary>
    public interface IItemsView
    {
        DbNode SelectedItem { get; }

        event EventHandler<DbNodeEventArgs> SelectedItemChanged;

        void LoadData(DbNode groupNode);

        void SetImageList(ImageList list);
    }
}
