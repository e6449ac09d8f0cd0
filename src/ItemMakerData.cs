/// <summary>
/// Pipe maker state: recipe, stored output, capacity and next make tick.
/// </summary>
public struct ItemMakerData
{
    public int recipeIndex;
    public int storedCount;
    public int maxStored;
    public ulong nextMakeTick;
}
