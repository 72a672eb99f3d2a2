using System.Windows.Forms;

namespace Landarex
{
    /// <summary>The panel under an items view's tabs; the views only place it.</summary>
    public class LinkPanel : Panel
    {
    }
}
