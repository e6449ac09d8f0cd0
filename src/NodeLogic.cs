/*
 * Maintains a graph of nodes whose connection points link in pairs, and works out from it which
 * points carry which fluid and which are drawing flow. addNode, removeNode, connect and disconnect
 * edit the graph held in World and set world.data.dirty. updateIfNeeded then resets all flow
 * state, repeats sweeps until nothing changes, and rebuilds world.directedConnections.
 * updateBuckets steps bucket levels and sets dirty again only when a bucket becomes or stops being
 * empty or full, since those are the only bucket levels the sweeps read.
 */
using System;
using System.Collections.Generic;
using System.Linq;

public static class NodeLogic
{
    /// <summary>
    /// Capacity of a bucket node: updateBuckets clamps bucketAmount to 0..BUCKET_MAX, and a bucket
    /// input stops drawing at this level unless the bucket is draining.
    /// </summary>
    public static int BUCKET_MAX = 6;

    /// <summary>
    /// Allocates a node and one connection point per prototype, in list order, with indexInOwner
    /// equal to the list index. The checks enforce these rules: intermediate and other point types
    /// never mix (each is compared against the first prototype); a bucket node has exactly two
    /// points, one bucket input and one bucket output in either order; intermediate points and
    /// bucket outputs carry no static fluid type; plain inputs and outputs must carry one. A bucket
    /// input may have a static type or none.
    /// </summary>
    public static unsafe NodeHandle addNode(World world, List<ConnectionPointPrototype> connections)
    {
        if (connections.Count == 0)
        {
            throw new Exception("empty node is not allowed");
        }
        
        NodeHandle handle = world.nodes.allocate();
        Node* node = world.get(handle);

        for (int i = 0; i < connections.Count; i++)
        {
            ConnectionPointPrototype connection = connections[i];

            ConnectionPointHandle cHandle = world.connectionPoints.allocate();
            ConnectionPoint* cPoint = world.get(cHandle);
            cPoint->PointPrototype = connection;
            cPoint->owner = handle;
            cPoint->indexInOwner = i;
            node->addConnectionPoint(cHandle);

            if (connections[0].connectionType == ConnectionPointType.IntermediateConnection && connection.connectionType != ConnectionPointType.IntermediateConnection)
            {
                throw new Exception("intermediate + non intermediate connections can't be mixed");
            }
            if (connections[0].connectionType != ConnectionPointType.IntermediateConnection && connection.connectionType == ConnectionPointType.IntermediateConnection)
            {
                throw new Exception("intermediate + non intermediate connections can't be mixed");
            }
            // Example: [BucketInput, BucketOutput] passes, while [BucketInput, BucketOutput,
            // Output] fails on the Count test.
            if (connections[0].connectionType == ConnectionPointType.BucketInput && (connections.Count != 2 || connections[1].connectionType != ConnectionPointType.BucketOutput))
            {
                throw new Exception("buckets must have only one bucket input and one bucket output");
            }
            if (connections[0].connectionType == ConnectionPointType.BucketOutput && (connections.Count != 2 || connections[1].connectionType != ConnectionPointType.BucketInput))
            {
                throw new Exception("buckets must have only one bucket input and one bucket output");
            }

            if (connection.connectionType == ConnectionPointType.IntermediateConnection && connection.staticItemType != FluidPrototypeId.None)
            {
                throw new Exception("intermediate connections are not allowed to have static types");
            }
            if (connection.connectionType == ConnectionPointType.BucketOutput && connection.staticItemType != FluidPrototypeId.None)
            {
                throw new Exception("bucket outputs are not allowed to have static types");
            }
            if (connection.connectionType == ConnectionPointType.Input && connection.staticItemType == FluidPrototypeId.None)
            {
                throw new Exception("input and output connections must have a static type");
            }
            if (connection.connectionType == ConnectionPointType.Output && connection.staticItemType == FluidPrototypeId.None)
            {
                throw new Exception("input and output connections must have a static type");
            }
        }

        // Any edit to the graph leaves the flow state stale until the next updateIfNeeded
        // recomputes it.
        world.data.dirty = true;
        return handle;
    }

    /// <summary>
    /// Breaks each point's link before freeing it, so the partner point is left with a Null
    /// connection rather than a handle to a freed point.
    /// </summary>
    public static unsafe void removeNode(World world, NodeHandle nodeHandle)
    {
        Node* node = world.get(nodeHandle);
        for (int i = 0; i < node->connectionPointCount; i++)
        {
            ConnectionPointHandle cHandle = node->getConnectionPoint(i);
            disconnect(world, cHandle);
            world.free(cHandle);
        }
        world.free(nodeHandle);

        world.data.dirty = true;
    }

    /// <summary>
    /// Links two free points at both ends. It throws if either already has a live connection, so a
    /// point never has more than one partner. Both points take the larger colour, e.g. colours 2
    /// and 5 both become 5; only these two points change.
    /// </summary>
    public static unsafe void connect(World world, ConnectionPointHandle aHandle, ConnectionPointHandle bHandle)
    {
        ConnectionPoint* a = world.get(aHandle);
        ConnectionPoint* b = world.get(bHandle);

        if (world.tryGet(a->connectedTo) != null)
        {
            throw new Exception("a is already connected");
        }
        if (world.tryGet(b->connectedTo) != null)
        {
            throw new Exception("b is already connected");
        }

        a->connectedTo = bHandle;
        b->connectedTo = aHandle;

        int biggerColor = Math.Max(a->color, b->color);
        a->color = biggerColor;
        b->color = biggerColor;

        world.data.dirty = true;
    }

    /// <summary>
    /// Pointer form of connect: resolves each point's own handle and defers to the handle overload.
    /// </summary>
    public static unsafe void connect(World world, ConnectionPoint* a, ConnectionPoint* b)
    {
        connect(world, a->getHandleToSelf(), b->getHandleToSelf());
    }

    public static unsafe void disconnect(World world, ConnectionPointHandle a)
    {
        disconnect(world, world.tryGet(a));
    }

    /// <summary>
    /// Clears the link at both ends: first the partner's connectedTo, while a still names that
    /// partner, then a's own.
    /// </summary>
    public static unsafe void disconnect(World world, ConnectionPoint* a)
    {
        if (world.tryGet(a->connectedTo) != null)
        {
            world.tryGet(a->connectedTo)->connectedTo = ConnectionPointHandle.Null;
        }
        a->connectedTo = ConnectionPointHandle.Null;

        world.data.dirty = true;
    }

    /// <summary>
    /// Recomputes flow state only when dirty. The first pass resets every node and point flag but
    /// keeps bucketAmount and bucketItem, which persist between steps. Sweeps then repeat until a
    /// full sweep changes nothing. Inside the loop flags only turn from false to true, apart from
    /// one reset when a bucket switches fluid, so the loop ends. Each sweep pushes satisfaction
    /// forward from producers, pushes consumption back from consumers, then updates bucket and node
    /// flags, which later points read in the same sweep or the next one.
    /// </summary>
    public static unsafe void updateIfNeeded(World world)
    {
        if (!world.data.dirty)
        {
            return;
        }

        for (int slabIndex = 0; slabIndex < world.nodes.slabs.size; slabIndex++)
        {
            Node* node = world.nodes.slabs.get(slabIndex);
            if (node->slabHeader.allocated)
            {
                node->satisfied = false;
                node->bucketFilling = false;
                node->bucketDraining = false;

                for (int cInd = 0; cInd < node->connectionPointCount; cInd++)
                {
                    ConnectionPointHandle cHandle = node->getConnectionPoint(cInd);
                    ConnectionPoint* cPoint = world.get(cHandle);
                    
                    cPoint->currentItemType = FluidPrototypeId.None;
                    // short.MaxValue marks a point that no producer has reached yet; producers set
                    // 0, and each hop adds 1.
                    cPoint->distanceFromProducer = short.MaxValue;
                    cPoint->satisfied = false;
                    cPoint->consuming = false;
                }
            }
        }

        bool somethingChanged = true;
        while (somethingChanged)
        {
            somethingChanged = false;

            for (int slabIndex = 0; slabIndex < world.nodes.slabs.size; slabIndex++)
            {
                Node* node = world.nodes.slabs.get(slabIndex);
                if (node->slabHeader.allocated)
                {
                    for (int cInd = 0; cInd < node->connectionPointCount; cInd++)
                    {
                        ConnectionPointHandle cHandle = node->getConnectionPoint(cInd);
                        ConnectionPoint* cPoint = world.get(cHandle);

                        // Satisfaction: a point takes its fluid from a neighbour once and is not
                        // revisited in this update. Its distance therefore comes from the first
                        // satisfied neighbour found, not necessarily the nearest one.
                        if (!cPoint->satisfied)
                        {
                            switch (cPoint->PointPrototype.connectionType)
                            {
                                // Whether an output produces is decided by
                                // PropLogic.outputPointSatisfied, which by default follows the
                                // node's satisfied flag; that flag is computed further down from
                                // the node's inputs.
                                case ConnectionPointType.Output:
                                    if (PropLogic.outputPointSatisfied(world, node, cPoint))
                                    {
                                        cPoint->currentItemType = cPoint->PointPrototype.staticItemType;
                                        cPoint->satisfied = true;
                                        cPoint->distanceFromProducer = 0;
                                        somethingChanged = true;
                                    }

                                    break;

                                // A bucket output produces the stored fluid once the bucket node
                                // is satisfied, which requires bucketAmount > 0.
                                case ConnectionPointType.BucketOutput:
                                    if (node->satisfied)
                                    {
                                        cPoint->currentItemType = node->bucketItem;
                                        cPoint->satisfied = true;
                                        cPoint->distanceFromProducer = 0;
                                        somethingChanged = true;
                                    }
                                    break;

                                // An intermediate point takes the fluid of its linked partner, or
                                // failing that, of any satisfied point in its own node. Example:
                                // an output at distance 0 links to point A, which becomes 1; point
                                // B in A's node becomes 2; the point linked to B becomes 3.
                                case ConnectionPointType.IntermediateConnection:
                                    if (world.tryGet(cPoint->connectedTo) != null && world.get(cPoint->connectedTo)->satisfied)
                                    {
                                        cPoint->currentItemType = world.get(cPoint->connectedTo)->currentItemType;
                                        cPoint->satisfied = true;
                                        cPoint->distanceFromProducer = (short)(world.get(cPoint->connectedTo)->distanceFromProducer + 1);
                                        somethingChanged = true;
                                    }

                                    if (cPoint->satisfied)
                                    {
                                        break;
                                    }

                                    for (int otherCInd = 0; otherCInd < node->connectionPointCount; otherCInd++)
                                    {
                                        ConnectionPointHandle otherCHandle = node->getConnectionPoint(otherCInd);
                                        ConnectionPoint* otherCPoint = world.get(otherCHandle);
                                        if (otherCPoint->satisfied)
                                        {
                                            cPoint->currentItemType = otherCPoint->currentItemType;
                                            cPoint->satisfied = true;
                                            cPoint->distanceFromProducer = (short)(otherCPoint->distanceFromProducer + 1);
                                            somethingChanged = true;
                                            break;
                                        }
                                    }

                                    break;
                                // With a static type of None a bucket input accepts whatever fluid
                                // its partner carries; otherwise it accepts only that type.
                                case ConnectionPointType.BucketInput:
                                    if (world.tryGet(cPoint->connectedTo) != null && (cPoint->PointPrototype.staticItemType == world.get(cPoint->connectedTo)->currentItemType || cPoint->PointPrototype.staticItemType == FluidPrototypeId.None) && world.get(cPoint->connectedTo)->satisfied)
                                    {
                                        cPoint->currentItemType = world.get(cPoint->connectedTo)->currentItemType;
                                        cPoint->satisfied = true;
                                        cPoint->distanceFromProducer = (short)(world.get(cPoint->connectedTo)->distanceFromProducer + 1);
                                        somethingChanged = true;
                                    }

                                    break;
                                // A plain input is satisfied only by a satisfied partner carrying
                                // exactly its static type; a partner carrying another fluid leaves
                                // it unsatisfied.
                                case ConnectionPointType.Input:
                                    if (world.tryGet(cPoint->connectedTo) != null && world.get(cPoint->connectedTo)->currentItemType == cPoint->PointPrototype.staticItemType && world.get(cPoint->connectedTo)->satisfied)
                                    {
                                        cPoint->currentItemType = cPoint->PointPrototype.staticItemType;
                                        cPoint->satisfied = true;
                                        cPoint->distanceFromProducer = (short)(world.get(cPoint->connectedTo)->distanceFromProducer + 1);
                                        somethingChanged = true;
                                    }

                                    break;
                            }
                        }

                        // Consumption runs the other way: sinks mark themselves consuming, and the
                        // flag spreads back through links and intermediate nodes to the producing
                        // outputs.
                        if (!cPoint->consuming)
                        {
                            switch (cPoint->PointPrototype.connectionType)
                            {
                                // An output consumes only when it produces and its partner draws.
                                case ConnectionPointType.Output:
                                    if (cPoint->satisfied && world.tryGet(cPoint->connectedTo) != null && world.get(cPoint->connectedTo)->consuming)
                                    {
                                        cPoint->consuming = true;
                                        somethingChanged = true;
                                    }

                                    break;
                                // An input draws only when every Output in its node is already
                                // consuming, so one non-consuming output stops the node pulling. A
                                // node with no outputs draws as soon as its input is satisfied.
                                case ConnectionPointType.Input:
                                    if (!cPoint->satisfied)
                                    {
                                        break;
                                    }

                                    bool anyEmptyOutputInNode = false;
                                    for (int cInd2 = 0; cInd2 < node->connectionPointCount; cInd2++)
                                    {
                                        ConnectionPointHandle cHandle2 = node->getConnectionPoint(cInd2);
                                        ConnectionPoint* cPoint2 = world.get(cHandle2);
                                        if (cPoint2->PointPrototype.connectionType == ConnectionPointType.Output && !cPoint2->consuming)
                                        {
                                            anyEmptyOutputInNode = true;
                                            break;
                                        }
                                    }

                                    if (anyEmptyOutputInNode)
                                    {
                                        break;
                                    }
                                    
                                    cPoint->consuming = true;
                                    somethingChanged = true;
                                    break;
                                // Consumption spreads through an intermediate node either from the
                                // point's partner or from any point of the same node.
                                case ConnectionPointType.IntermediateConnection:
                                    if (world.tryGet(cPoint->connectedTo) != null && world.get(cPoint->connectedTo)->consuming)
                                    {
                                        cPoint->consuming = true;
                                        somethingChanged = true;
                                    }

                                    if (cPoint->consuming)
                                    {
                                        break;
                                    }

                                    for (int cInd2 = 0; cInd2 < node->connectionPointCount; cInd2++)
                                    {
                                        ConnectionPointHandle otherCHandle = node->getConnectionPoint(cInd2);
                                        if (world.get(otherCHandle)->consuming)
                                        {
                                            cPoint->consuming = true;
                                            somethingChanged = true;
                                            break;
                                        }
                                    }

                                    break;
                                // A bucket input draws while its partner supplies fluid and the
                                // bucket has room. At BUCKET_MAX it draws only while the bucket is
                                // also draining; updateBuckets then applies +1 and -1, so the
                                // level holds. Example: at amount 6 with no draining, nothing is
                                // drawn.
                                case ConnectionPointType.BucketInput:
                                    if (world.tryGet(cPoint->connectedTo) != null && world.get(cPoint->connectedTo)->satisfied && (node->bucketAmount < BUCKET_MAX || node->bucketDraining))
                                    {
                                        cPoint->consuming = true;
                                        somethingChanged = true;
                                    }

                                    break;
                                // A bucket output draws when the point it feeds draws.
                                case ConnectionPointType.BucketOutput:
                                    if (world.tryGet(cPoint->connectedTo) != null && world.get(cPoint->connectedTo)->consuming)
                                    {
                                        cPoint->consuming = true;
                                        somethingChanged = true;
                                    }

                                    break;
                            }
                        }
                    }

                    // Bucket flags: filling once the bucket input is satisfied, draining once the
                    // bucket output consumes. A different fluid at the input empties the bucket
                    // (amount 0, node unsatisfied). This can happen only when filling is first set
                    // in this update, which keeps the loop finite.
                    if (node->isBucket(world))
                    {
                        for (int otherCInd = 0; otherCInd < node->connectionPointCount; otherCInd++)
                        {
                            ConnectionPointHandle otherCHandle = node->getConnectionPoint(otherCInd);
                            ConnectionPoint* otherCPoint = world.get(otherCHandle);
                            if (!node->bucketFilling && otherCPoint->PointPrototype.connectionType == ConnectionPointType.BucketInput && otherCPoint->satisfied)
                            {
                                node->bucketFilling = true;

                                if (node->bucketItem != otherCPoint->currentItemType)
                                {
                                    node->bucketItem = otherCPoint->currentItemType;
                                    node->bucketAmount = 0;
                                    node->satisfied = false;
                                }

                                somethingChanged = true;
                            }

                            if (!node->bucketDraining && otherCPoint->PointPrototype.connectionType == ConnectionPointType.BucketOutput && otherCPoint->consuming)
                            {
                                node->bucketDraining = true;
                                somethingChanged = true;
                            }
                        }
                    }

                    // Node satisfaction: an intermediate node is satisfied once any of its points
                    // carries fluid, and a bucket while it holds anything. Any other node is
                    // satisfied once all its Input points are, which is true from the start for a
                    // node with no inputs, so its outputs become producers on the next check.
                    if (!node->satisfied)
                    {
                        if (node->isIntermediateNode(world))
                        {
                            for (int cInd2 = 0; cInd2 < node->connectionPointCount; cInd2++)
                            {
                                ConnectionPointHandle cHandle2 = node->getConnectionPoint(cInd2);
                                ConnectionPoint* cPoint2 = world.get(cHandle2);

                                if (cPoint2->satisfied)
                                {
                                    node->satisfied = true;
                                    somethingChanged = true;
                                    break;
                                }
                            }
                        }
                        else if (node->isBucket(world))
                        {
                            if (node->bucketAmount > 0)
                            {
                                node->satisfied = true;
                                somethingChanged = true;
                            }
                        }
                        else
                        {
                            bool allSatIn = true;
                            for (int cInd2 = 0; cInd2 < node->connectionPointCount; cInd2++)
                            {
                                ConnectionPointHandle cHandle2 = node->getConnectionPoint(cInd2);
                                ConnectionPoint* cPoint2 = world.get(cHandle2);
                                if (cPoint2->PointPrototype.connectionType == ConnectionPointType.Input)
                                {
                                    if (!cPoint2->satisfied)
                                    {
                                        allSatIn = false;
                                        break;
                                    }
                                }
                            }
                            if (allSatIn)
                            {
                                node->satisfied = true;
                                somethingChanged = true;
                            }
                        }
                    }
                }
            }
        }

        // Rebuilt after the flow state settles, so the list matches the links present at this
        // recompute.
        recalculateDirectedConnectionList(world);

        world.data.dirty = false;
    }

    /// <summary>
    /// Lists each live link as a ConnectionPair that starts from a point with a partner. Since
    /// connect sets both ends, each link appears twice, once from each end.
    /// </summary>
    public static unsafe void recalculateDirectedConnectionList(World world)
    {
        world.directedConnections.Clear();

        for (int slabIndex = 0; slabIndex < world.nodes.slabs.size; slabIndex++)
        {
            Node* node = world.nodes.slabs.get(slabIndex);
            if (node->slabHeader.allocated)
            {
                for (int cInd = 0; cInd < node->connectionPointCount; cInd++)
                {
                    ConnectionPointHandle cHandle = node->getConnectionPoint(cInd);
                    ConnectionPoint* cPoint = world.get(cHandle);
                    if (world.tryGet(cPoint->connectedTo) != null)
                    {
                        world.directedConnections.Add(new ConnectionPair(world, cHandle, cPoint->connectedTo));
                    }
                }
            }
        }
    }

    /// <summary>
    /// Advances every bucket by one step, refreshing flow flags first so filling and draining
    /// reflect the current graph. Filling adds 1, and draining removes 1 only while the bucket is
    /// satisfied; the result is then clamped to 0..BUCKET_MAX. Example: at amount 6, filling alone
    /// gives 7, which clamps back to 6 with no change. At amount 0 with filling and draining, the
    /// drain is skipped because the node is unsatisfied, so the amount goes to 1 and, having left
    /// empty, sets dirty.
    /// </summary>
    public static unsafe void updateBuckets(World world)
    {
        updateIfNeeded(world);

        for (int i = 0; i < world.nodes.slabs.size; i++)
        {
            Node* node = world.nodes.slabs.get(i);
            if (node->slabHeader.allocated && node->isBucket(world))
            {
                bool wasEmpty = node->bucketAmount == 0;
                bool wasFull = node->bucketAmount == BUCKET_MAX;

                if (node->bucketFilling)
                {
                    node->bucketAmount++;
                }
                if (node->bucketDraining && node->satisfied)
                {
                    node->bucketAmount--;
                }

                node->bucketAmount = Math.Clamp(node->bucketAmount, 0, BUCKET_MAX);

                bool isEmpty = node->bucketAmount == 0;
                bool isFull = node->bucketAmount == BUCKET_MAX;
                // Only crossing the empty or full threshold changes what the sweeps decide, so
                // only that triggers a recompute.
                if (wasEmpty != isEmpty || wasFull != isFull)
                {
                    world.data.dirty = true;
                }
            }
        }
    }
}
