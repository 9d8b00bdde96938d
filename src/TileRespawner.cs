/// <summary>
/// Keeps a list of tiles waiting to spawn; tiles returns that same list for callers to edit, and
/// TilesToSpawn reports its live count.
/// </summary>
public class TileRespawner
{
    public int waitFrameCount;

    public bool enabled = true;

    // contains tiles that shoould be spawned
    System.Collections.Generic.List<sc_Tile> tilesToSpawn_ = new System.Collections.Generic.List<sc_Tile>();

    public System.Collections.Generic.List<sc_Tile> tiles
    {
        get
        {
            return tilesToSpawn_;
        }
    }

    public int TilesToSpawn
    {
        get
        {
            return tilesToSpawn_.Count;
        }
    }
}
