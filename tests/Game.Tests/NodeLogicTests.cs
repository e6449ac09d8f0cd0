/*
 * Checks NodeLogic on bare nodes and on placed props. It covers which point lists addNode rejects,
 * and how connect, disconnect and removeNode keep both ends of a link and the slab slots
 * consistent. It also covers how the solve marks points satisfied and orders directed pairs by
 * distance from the producer, and how a bucket fills, drains and restarts. The helpers point,
 * node, place, addNode and tick come from TestWorld.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xunit;
using static TestWorld;

public unsafe class NodeLogicTests
{
    /// <summary>
    /// Builds a point prototype; fluid defaults to None, the value pipe and bucket-output points
    /// need.
    /// </summary>
    static ConnectionPointPrototype cp(ConnectionPointType type, FluidPrototypeId fluid = FluidPrototypeId.None)
    {
        return new ConnectionPointPrototype { connectionType = type, staticItemType = fluid };
    }

    [Fact]
    public void AddNodeRejectsEachBrokenRule()
    {
        var spark = FluidPrototypeId.Spark;
        // Each list breaks one rule: it is empty; it mixes intermediate with Input in either
        // order; it has two bucket inputs; it has a lone bucket output; an intermediate point has
        // a fluid; a bucket output has a fluid; or an Input or Output has none.
        var broken = new List<ConnectionPointPrototype>[]
        {
            new(),
            new() { cp(ConnectionPointType.IntermediateConnection), cp(ConnectionPointType.Input, spark) },
            new() { cp(ConnectionPointType.Input, spark), cp(ConnectionPointType.IntermediateConnection) },
            new() { cp(ConnectionPointType.BucketInput), cp(ConnectionPointType.BucketInput) },
            new() { cp(ConnectionPointType.BucketOutput) },
            new() { cp(ConnectionPointType.IntermediateConnection, spark) },
            new() { cp(ConnectionPointType.BucketInput), cp(ConnectionPointType.BucketOutput, spark) },
            new() { cp(ConnectionPointType.Input) },
            new() { cp(ConnectionPointType.Output) },
        };
        World world = new();
        foreach (var connections in broken)
        {
            Assert.ThrowsAny<Exception>(() => NodeLogic.addNode(world, connections));
        }

        // A BucketInput may carry a fluid while the BucketOutput carries none; this pair is
        // accepted.
        NodeHandle bucket = NodeLogic.addNode(world, new() { cp(ConnectionPointType.BucketInput, spark), cp(ConnectionPointType.BucketOutput) });
        Assert.True(world.get(bucket)->isBucket(world));
        Assert.Equal(bucket, point(world, bucket, 1)->owner);
        Assert.Equal(1, point(world, bucket, 1)->indexInOwner);
    }

    [Fact]
    public void ConnectDisconnectAndRemoveNode()
    {
        World world = new();
        NodeHandle a = addNode(world, ConnectionPointType.IntermediateConnection, ConnectionPointType.IntermediateConnection);
        NodeHandle b = addNode(world, ConnectionPointType.IntermediateConnection);
        NodeHandle c = addNode(world, ConnectionPointType.IntermediateConnection);
        // The colors differ so the test can see which one connect keeps: a takes b's 7.
        point(world, a, 0)->color = 3;
        point(world, b, 0)->color = 7;

        NodeLogic.connect(world, point(world, a, 0), point(world, b, 0));
        Assert.Equal(7, point(world, a, 0)->color);
        Assert.Equal(point(world, b, 0)->getHandleToSelf(), point(world, a, 0)->connectedTo);
        // A point already linked can't take a second link, whether it is passed as the first or
        // the second argument.
        Assert.ThrowsAny<Exception>(() => NodeLogic.connect(world, point(world, a, 0), point(world, c, 0)));
        Assert.ThrowsAny<Exception>(() => NodeLogic.connect(world, point(world, c, 0), point(world, b, 0)));

        // Disconnecting through one end clears connectedTo on both; tryGet returning null shows
        // that each now names no live point.
        NodeLogic.disconnect(world, point(world, b, 0)->getHandleToSelf());
        Assert.True(world.tryGet(point(world, a, 0)->connectedTo) == null);
        Assert.True(world.tryGet(point(world, b, 0)->connectedTo) == null);

        NodeLogic.connect(world, point(world, a, 1), point(world, c, 0));
        // Saved before removeNode, since the node's slot is freed and its point list can't be read
        // afterwards.
        ConnectionPointHandle a1 = world.get(a)->getConnectionPoint(1);
        NodeLogic.removeNode(world, a);
        Assert.True(world.tryGet(a) == null);
        Assert.True(world.tryGet(a1) == null);
        Assert.True(world.tryGet(point(world, c, 0)->connectedTo) == null);

        // freed slots are reused
        Assert.Equal(a, addNode(world, ConnectionPointType.IntermediateConnection));
    }

    [Fact]
    public void SolveFeedsPipeMakerOnlyWithBothRightFluids()
    {
        World world = new();
        Prop* source = place(world, PropPrototypeId.SourceMulti);
        Prop* maker = place(world, PropPrototypeId.PipeMaker);
        NodeHandle sparkPipe = addNode(world, ConnectionPointType.IntermediateConnection, ConnectionPointType.IntermediateConnection);
        NodeHandle otherPipe = addNode(world, ConnectionPointType.IntermediateConnection, ConnectionPointType.IntermediateConnection);
        // Both SourceMulti slots are set directly, skipping the inventory, so all three outputs
        // can be satisfied.
        source->setUpgraded(0, true);
        source->setUpgraded(1, true);

        NodeLogic.connect(world, point(world, source, 0), point(world, sparkPipe, 0));
        NodeLogic.connect(world, point(world, sparkPipe, 1), point(world, maker, 0));
        NodeLogic.updateIfNeeded(world);
        Assert.True(point(world, maker, 0)->satisfied);
        // Input 0 gets Spark, but with input 1 unlinked the node is not satisfied.
        Assert.False(node(world, maker)->satisfied);

        // Nanites into the Biomass input
        NodeLogic.connect(world, point(world, source, 2), point(world, otherPipe, 0));
        NodeLogic.connect(world, point(world, otherPipe, 1), point(world, maker, 1));
        NodeLogic.updateIfNeeded(world);
        // The pipe itself carries Nanites, yet the Biomass input refuses them, so the wrong fluid
        // reaches the pipe but not the machine.
        Assert.True(world.get(otherPipe)->satisfied);
        Assert.False(point(world, maker, 1)->satisfied);
        Assert.False(node(world, maker)->satisfied);

        NodeLogic.disconnect(world, point(world, source, 2));
        NodeLogic.connect(world, point(world, source, 1), point(world, otherPipe, 0));
        NodeLogic.updateIfNeeded(world);
        Assert.True(node(world, maker)->satisfied);
        Assert.False(world.data.dirty);

        // Four links remain (source 0 to sparkPipe, sparkPipe to maker 0, source 1 to otherPipe,
        // otherPipe to maker 1), and each is listed once per direction: 8.
        Assert.Equal(8, world.directedConnections.Count);
        foreach (ConnectionPair pair in world.directedConnections)
        {
            ConnectionPair back = world.directedConnections.Single(p => p.from.Equals(pair.to));
            // Exactly one direction of each link flows, the one leaving the end nearer the
            // producer.
            Assert.NotEqual(pair.flowing, back.flowing);
            Assert.Equal(pair.flowing, world.get(pair.from)->distanceFromProducer < world.get(pair.to)->distanceFromProducer);
        }
        Assert.True(world.directedConnections.Single(p => p.from.Equals(point(world, source, 0)->getHandleToSelf())).flowing);
    }

    [Fact]
    public void BucketFillsDrainsAndRestartsOnNewFluid()
    {
        World world = new();
        Prop* source = place(world, PropPrototypeId.SourceMulti);
        Prop* maker = place(world, PropPrototypeId.PipeMaker);
        NodeHandle bucket = addNode(world, ConnectionPointType.BucketInput, ConnectionPointType.BucketOutput);

        NodeLogic.connect(world, point(world, source, 0), point(world, bucket, 0));
        // Two calls more than BUCKET_MAX, to show the amount stops at the cap.
        for (int i = 0; i < NodeLogic.BUCKET_MAX + 2; i++)
        {
            NodeLogic.updateBuckets(world);
        }
        Assert.Equal(NodeLogic.BUCKET_MAX, world.get(bucket)->bucketAmount);
        Assert.Equal(FluidPrototypeId.Spark, world.get(bucket)->bucketItem);
        // A full bucket stops consuming, and so does the source output feeding it.
        Assert.False(point(world, bucket, 0)->consuming);
        Assert.False(point(world, source, 0)->consuming);

        NodeLogic.disconnect(world, point(world, source, 0));
        NodeLogic.connect(world, point(world, bucket, 1), point(world, maker, 0));
        NodeLogic.updateBuckets(world);
        Assert.Equal(NodeLogic.BUCKET_MAX - 1, world.get(bucket)->bucketAmount);
        Assert.True(point(world, maker, 0)->satisfied);

        source->setUpgraded(0, true);
        // Biomass goes into a bucket still holding Spark: the bucket switches fluid and restarts
        // from 1, dropping the Spark left in it.
        NodeLogic.connect(world, point(world, source, 1), point(world, bucket, 0));
        NodeLogic.updateBuckets(world);
        Assert.Equal(FluidPrototypeId.Biomass, world.get(bucket)->bucketItem);
        Assert.Equal(1, world.get(bucket)->bucketAmount);
    }
}
