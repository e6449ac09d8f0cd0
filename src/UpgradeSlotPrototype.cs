/// <summary>
/// Names the item that an upgrade slot consumes when trySetUpgradeSlot installs it.
/// </summary>
public class UpgradeSlotPrototype
{
    public InventoryItemPrototypeId itemType;
    public int group;
}
