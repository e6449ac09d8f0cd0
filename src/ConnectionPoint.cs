/// <summary>
/// One end of a node, held in a slab slot: its prototype, its owner and its index there, its linked
/// partner, its color, and the fluid state the solve fills in.
/// </summary>
public struct ConnectionPoint
{
    public SlabHeader slabHeader;
    public ConnectionPointPrototype PointPrototype;
    public NodeHandle owner;
    public int indexInOwner;
    public ConnectionPointHandle connectedTo;
    public int color;

    public FluidPrototypeId currentItemType;
    public short distanceFromProducer;
    public bool satisfied;
    public bool consuming;

    public ConnectionPointHandle getHandleToSelf()
    {
        return new ConnectionPointHandle { index = slabHeader.index };
    }
}
