/// <summary>
/// Looked up by id in InventoryItemPrototypes.instance.
/// </summary>
public class InventoryItemPrototype
{
    // how many of the item one collectable gives
    public int stackMod;
}
