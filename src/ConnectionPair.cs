// One directed link between two connected points; recalculateDirectedConnectionList makes one each way.
public struct ConnectionPair
{
    public ConnectionPointHandle from;
    public ConnectionPointHandle to;
    // fluid flows from -> to: from is fed, to takes it, and from is nearer the producer
    public bool flowing;

    public unsafe ConnectionPair(World world, ConnectionPointHandle from, ConnectionPointHandle to)
    {
        this.from = from;
        this.to = to;

        ConnectionPoint* a = world.get(from);
        ConnectionPoint* b = world.get(to);
        // Both directions are built from the same two points, so at most one has the smaller
        // distance; equal distances leave both false.
        flowing = a->satisfied && b->consuming && a->distanceFromProducer < b->distanceFromProducer;
    }
}
