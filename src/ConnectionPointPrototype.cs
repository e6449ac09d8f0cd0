/// <summary>
/// Point kind, plus the fixed fluid that Input and Output require.
/// </summary>
public struct ConnectionPointPrototype
{
    public ConnectionPointType connectionType;
    public FluidPrototypeId staticItemType;
}
