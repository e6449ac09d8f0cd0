/*
 * Describes a prop kind: setupProp builds its nodes, and trySetUpgradeSlot reads its upgradeSlots.
 */
using System.Collections.Generic;

public class PropPrototype
{
    public PropPrototypeId id;
    public string name;
    public InventoryItemPrototypeId itemId;

    public List<NodePrototype> nodes = new();
    public List<UpgradeSlotPrototype> upgradeSlots = new();
    public PropBehaviour prefab;
}
