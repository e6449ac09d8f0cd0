/*
 * Maps each item id except None to its prototype, whose stackMod is how many one collectable
 * gives: a Pipe collectable gives 10, as CollectableGivesItsStack expects, and every other item
 * gives 1.
 */
using System.Collections.Generic;

public static class InventoryItemPrototypes
{
    public static Dictionary<InventoryItemPrototypeId, InventoryItemPrototype> instance = new()
    {
        { InventoryItemPrototypeId.Pipe, new InventoryItemPrototype { stackMod = 10 } },
        { InventoryItemPrototypeId.HackSpike, new InventoryItemPrototype { stackMod = 1 } },
        { InventoryItemPrototypeId.OverrideModule, new InventoryItemPrototype { stackMod = 1 } },
        { InventoryItemPrototypeId.PowerCell, new InventoryItemPrototype { stackMod = 1 } },
        { InventoryItemPrototypeId.DisintegratorCharge, new InventoryItemPrototype { stackMod = 1 } },
    };
}
