/*
 * Holds the three slab stores, the world data and the directed link list, and turns each typed
 * handle into a pointer into its store.
 */
using System.Collections.Generic;

public unsafe class World
{
    public SlabStorage<Node, NodeHandle> nodes = new(i => new NodeHandle { index = i });
    public SlabStorage<ConnectionPoint, ConnectionPointHandle> connectionPoints = new(i => new ConnectionPointHandle { index = i });
    public SlabStorage<Prop, PropHandle> props = new(i => new PropHandle { index = i });

    public WorldData data = new();
    /// <summary>
    /// Holds one ConnectionPair per direction of each link.
    /// </summary>
    public List<ConnectionPair> directedConnections = new();

    public Node* get(NodeHandle handle)
    {
        return nodes.slabs.get(handle.index);
    }

    public ConnectionPoint* get(ConnectionPointHandle handle)
    {
        return connectionPoints.slabs.get(handle.index);
    }

    public Prop* get(PropHandle handle)
    {
        return props.slabs.get(handle.index);
    }

    /// <summary>
    /// Unlike get, returns null for slot 0, for a freed slot, or for an index not yet allocated.
    /// </summary>
    public Node* tryGet(NodeHandle handle)
    {
        return nodes.slabs.tryGet(handle.index);
    }

    public ConnectionPoint* tryGet(ConnectionPointHandle handle)
    {
        return connectionPoints.slabs.tryGet(handle.index);
    }

    public Prop* tryGet(PropHandle handle)
    {
        return props.slabs.tryGet(handle.index);
    }

    public void free(NodeHandle handle)
    {
        // The freed slot is reused by the next allocate of the same kind.
        nodes.slabs.free(handle.index);
    }

    public void free(ConnectionPointHandle handle)
    {
        connectionPoints.slabs.free(handle.index);
    }
}
