/// <summary>
/// Junk prop: the item consumed to disintegrate it, and the item given.
/// </summary>
public struct JunkData
{
    public int neededItem;
    public int givenItem;
}
