namespace Landarex.Core
{
    /// <summary>The kinds of wall layer the program builds: the block and its insulation.</summary>
    public enum LayerItemType
    {
        Structure,
        Insulation,
    }
}
