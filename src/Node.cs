/*
 * Groups the connection points of a prop's node, a pipe or a bucket in one slab slot. It holds an
 * owner back-reference for nodes made by a prop, the satisfied and bucket state, and up to 16
 * point indices in a fixed buffer so that Node stays unmanaged.
 */
using System;

public unsafe struct Node
{
    public const int MAX_CONNECTION_POINTS = 16;

    public SlabHeader slabHeader;
    public PropHandle owner;
    public int indexInOwner;

    public bool satisfied;
    public bool bucketFilling;
    public bool bucketDraining;
    public FluidPrototypeId bucketItem;
    public int bucketAmount;

    public int connectionPointCount;
    fixed int connectionPoints[MAX_CONNECTION_POINTS];

    public void addConnectionPoint(ConnectionPointHandle handle)
    {
        if (connectionPointCount == MAX_CONNECTION_POINTS)
        {
            throw new Exception("a node holds at most " + MAX_CONNECTION_POINTS + " connection points");
        }

        // Only the slot index is stored; getConnectionPoint rebuilds the handle from it.
        connectionPoints[connectionPointCount++] = handle.index;
    }

    /// <summary>
    /// Callers keep i below connectionPointCount.
    /// </summary>
    public ConnectionPointHandle getConnectionPoint(int i)
    {
        return new ConnectionPointHandle { index = connectionPoints[i] };
    }

    // addNode allows no mix, so the first point tells the kind of node
    public bool isIntermediateNode(World world)
    {
        return world.get(getConnectionPoint(0))->PointPrototype.connectionType == ConnectionPointType.IntermediateConnection;
    }

    public bool isBucket(World world)
    {
        // addNode rejects an empty list, so point 0 exists here.
        ConnectionPointType type = world.get(getConnectionPoint(0))->PointPrototype.connectionType;
        return type == ConnectionPointType.BucketInput || type == ConnectionPointType.BucketOutput;
    }
}
