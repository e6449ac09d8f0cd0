/*
 * Test helpers that place props from a prototype id, build nodes from connection types, look up
 * connection points through nodes, and advance the world tick by tick.
 */
using System.Linq;

// Places props and pipes the way the host does, and reads their points.
public static unsafe class TestWorld
{
    public static Prop* place(World world, PropPrototypeId id)
    {
        Prop* prop = world.get(world.props.allocate());
        prop->prototypeId = id;
        PropLogic.setupProp(world, prop);
        return prop;
    }

    public static ConnectionPoint* point(World world, Prop* prop, int index)
    {
        // Only the prop's node at index 0 is consulted, so points on any other node are not
        // reached.
        return point(world, prop->getNode(0), index);
    }

    public static Node* node(World world, Prop* prop)
    {
        return world.get(prop->getNode(0));
    }

    public static NodeHandle addNode(World world, params ConnectionPointType[] types)
    {
        // Each type becomes one prototype in order, so a point's index matches its position in
        // types.
        return NodeLogic.addNode(world, types.Select(t => new ConnectionPointPrototype { connectionType = t }).ToList());
    }

    public static ConnectionPoint* point(World world, NodeHandle node, int index)
    {
        return world.get(world.get(node)->getConnectionPoint(index));
    }

    public static void tick(World world, int count)
    {
        for (int i = 0; i < count; i++)
        {
            // Each tick raises the counter, then updates buckets before props; a count of zero or
            // less changes nothing.
            world.data.currentTick++;
            NodeLogic.updateBuckets(world);
            PropLogic.update(world);
        }
    }
}
