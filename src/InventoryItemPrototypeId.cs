/// <summary>
/// Inventory items; Program skips None when it prints the counts.
/// </summary>
public enum InventoryItemPrototypeId
{
    None = 0,
    Pipe,
    HackSpike,
    OverrideModule,
    PowerCell,
    DisintegratorCharge
}
