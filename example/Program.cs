/*
 * Builds a small world, pipes a SourceMulti's Spark to a PipeMaker and to a platforms research
 * node, and its Biomass to the PipeMaker. It then puts upgrade items into two slots and steps the
 * simulation for a given number of seconds. Each tick advances currentTick, then runs bucket
 * updates, then prop updates. Afterwards the maker's stored items are collected, and every
 * inventory count and research flag is printed.
 */
using System;
using System.Collections.Generic;

// Plays Unity's part: creates the world, places and joins props, then runs the frame loop at 60 ticks a second.
public static unsafe class Program
{
    /// <summary>
    /// Turns a node handle and a point index into a pointer to that connection point, through the
    /// handle the node stores.
    /// </summary>
    static ConnectionPoint* point(World world, NodeHandle node, int index)
    {
        return world.get(world.get(node)->getConnectionPoint(index));
    }

    static Prop* place(World world, PropPrototypeId id)
    {
        Prop* prop = world.get(world.props.allocate());
        // Set before setupProp, so the prop it receives already carries its kind.
        prop->prototypeId = id;
        PropLogic.setupProp(world, prop);
        return prop;
    }

    static NodeHandle addPipe(World world, int points)
    {
        var connections = new List<ConnectionPointPrototype>();
        for (int i = 0; i < points; i++)
        {
            // No fixed fluid is given, so staticItemType stays None, as pipe points need.
            connections.Add(new ConnectionPointPrototype { connectionType = ConnectionPointType.IntermediateConnection });
        }
        return NodeLogic.addNode(world, connections);
    }

    public static void Main(string[] args)
    {
        // Seconds of play, 10 by default; at 60 ticks a second, 10 gives 600 ticks.
        int seconds = args.Length > 0 ? int.Parse(args[0]) : 10;

        World world = new World();
        Prop* source = place(world, PropPrototypeId.SourceMulti);
        Prop* maker = place(world, PropPrototypeId.PipeMaker);
        Prop* research = place(world, PropPrototypeId.ResearchNodeUnlockPlatforms);

        NodeHandle sparkPipe = addPipe(world, 3);
        NodeLogic.connect(world, point(world, source->getNode(0), 0), point(world, sparkPipe, 0));
        NodeLogic.connect(world, point(world, sparkPipe, 1), point(world, maker->getNode(0), 0));
        NodeLogic.connect(world, point(world, sparkPipe, 2), point(world, research->getNode(0), 0));

        NodeHandle biomassPipe = addPipe(world, 2);
        NodeLogic.connect(world, point(world, source->getNode(0), 1), point(world, biomassPipe, 0));
        NodeLogic.connect(world, point(world, biomassPipe, 1), point(world, maker->getNode(0), 1));

        world.data.inventory.adjustCount(InventoryItemPrototypeId.OverrideModule, 1);
        world.data.inventory.adjustCount(InventoryItemPrototypeId.HackSpike, 1);
        // Each slot takes one item from the inventory filled above; source slot 0 opens output 1,
        // Biomass, which biomassPipe needs.
        PropLogic.trySetUpgradeSlot(world, source, 0, true);
        PropLogic.trySetUpgradeSlot(world, research, 0, true);

        for (int i = 0; i < seconds * 60; i++)
        {
            world.data.currentTick++;
            NodeLogic.updateBuckets(world);
            PropLogic.update(world);
        }

        PropLogic.tryCollectItems(world, maker);

        Console.WriteLine($"ticks: {world.data.currentTick}");
        foreach (InventoryItemPrototypeId id in Enum.GetValues<InventoryItemPrototypeId>())
        {
            if (id != InventoryItemPrototypeId.None)
            {
                Console.WriteLine($"{id}: {world.data.inventory.getCount(id)}");
            }
        }
        ResearchData flags = world.data.researchData;
        Console.WriteLine($"research: platforms {flags.platforms}, pipes {flags.pipes}, machineMoving {flags.machineMoving}, disintegrationTool {flags.disintegrationTool}");
    }
}
