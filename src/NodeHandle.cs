// Names a slot of world.nodes; slot 0 is never allocated, so the default value names nothing.
public struct NodeHandle
{
    public int index;
}
