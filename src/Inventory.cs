/*
 * Item counts keyed by id; an item never adjusted reads as 0.
 */
using System.Collections.Generic;

public class Inventory
{
    Dictionary<InventoryItemPrototypeId, int> counts = new();

    public int getCount(InventoryItemPrototypeId id)
    {
        return counts.GetValueOrDefault(id);
    }

    public void adjustCount(InventoryItemPrototypeId id, int delta)
    {
        // Adds delta to the current count, starting from 0 if absent.
        counts[id] = getCount(id) + delta;
    }
}
