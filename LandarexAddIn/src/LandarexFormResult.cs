namespace Landarex.AddIn
{
    /// <summary>What the browser form asks the command to do once it closes with OK.</summary>
    public enum LandarexFormResult
    {
        Cancelled,
        InsertWall,
        InsertBeams,
        LoadMaterial,
    }
}
