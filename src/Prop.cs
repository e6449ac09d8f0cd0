/*
 * A placed machine held in a slab slot: its kind, a PropData whose layout depends on the kind, and
 * up to 4 node indices and 4 upgrade flags in fixed buffers, which keep Prop unmanaged as Slabs
 * requires.
 */
using System;

public unsafe struct Prop
{
    public const int MAX_NODES = 4;
    public const int MAX_UPGRADE_SLOTS = 4;

    public SlabHeader slabHeader;
    public PropPrototypeId prototypeId;
    public PropData data;

    public int nodeCount;
    fixed int nodes[MAX_NODES];
    fixed bool upgraded[MAX_UPGRADE_SLOTS];

    public void addNode(NodeHandle handle)
    {
        if (nodeCount == MAX_NODES)
        {
            throw new Exception("a prop holds at most " + MAX_NODES + " nodes");
        }

        nodes[nodeCount++] = handle.index;
    }

    public NodeHandle getNode(int i)
    {
        return new NodeHandle { index = nodes[i] };
    }

    public void setUpgraded(int i, bool value)
    {
        // Sets the flag only; trySetUpgradeSlot also moves the item through the inventory.
        upgraded[i] = value;
    }

    public bool getUpgraded(int i)
    {
        return upgraded[i];
    }

    public PropHandle getHandleToSelf()
    {
        return new PropHandle { index = slabHeader.index };
    }
}
