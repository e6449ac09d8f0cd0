/// <summary>
/// Pickup prop state: the item id, as an int, it gives.
/// </summary>
public struct CollectableData
{
    public int givenItem;
}
