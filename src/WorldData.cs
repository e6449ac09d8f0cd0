/// <summary>
/// Shared game state: tick counter, research flags, inventory, dirty flag.
/// </summary>
public class WorldData
{
    public bool dirty;
    public ulong currentTick;
    public ResearchData researchData;
    public Inventory inventory = new();
}
