// The first field of every struct kept in Slabs<T>.
public struct SlabHeader
{
    /// <summary>
    /// False for slot 0 and for freed slots; tryGet returns null for those.
    /// </summary>
    public bool allocated;
    public int index;
}
