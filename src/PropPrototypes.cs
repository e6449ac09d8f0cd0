/*
 * Defines, for each PropPrototypeId, the nodes a prop gets and the upgrade slots it offers, built
 * through four small helpers. Every prototype here has at most one node. Its points carry a fixed
 * type and fluid, and each slot names the inventory item that fills it. ResearchNodeUnlockPipes
 * has no node at all, so its slot alone governs its flag, as ResearchFlagsFollowSlotAndSupply
 * expects.
 */
using System.Collections.Generic;

public static class PropPrototypes
{
    /// <summary>
    /// The nodes = { } and upgradeSlots = { } forms are collection initializers: they call Add on
    /// lists the new PropPrototype already holds rather than assigning new ones. Point order
    /// matters, because point k of a node here is the k that Program and the tests use, so
    /// SourceMulti point 1 is its Biomass output and PipeMaker point 1 is its Biomass input.
    /// </summary>
    public static Dictionary<PropPrototypeId, PropPrototype> instance = new()
    {
        {
            PropPrototypeId.SourceMulti, new PropPrototype
            {
                id = PropPrototypeId.SourceMulti,
                name = "Source Multi",
                nodes = { node(output(FluidPrototypeId.Spark), output(FluidPrototypeId.Biomass), output(FluidPrototypeId.Nanites)) },
                // slot k opens output k + 1 (PropLogic.outputPointSatisfied)
                upgradeSlots = { slot(InventoryItemPrototypeId.OverrideModule), slot(InventoryItemPrototypeId.OverrideModule) },
            }
        },
        {
            PropPrototypeId.BioVat, new PropPrototype
            {
                id = PropPrototypeId.BioVat,
                name = "Bio Vat",
                nodes = { node(input(FluidPrototypeId.Spark), input(FluidPrototypeId.Nanites), output(FluidPrototypeId.Spark), output(FluidPrototypeId.Biomass)) },
            }
        },
        {
            PropPrototypeId.NanitePress, new PropPrototype
            {
                id = PropPrototypeId.NanitePress,
                name = "Nanite Press",
                nodes = { node(input(FluidPrototypeId.Spark), input(FluidPrototypeId.Biomass), output(FluidPrototypeId.Spark), output(FluidPrototypeId.Nanites)) },
            }
        },
        {
            PropPrototypeId.PipeMaker, new PropPrototype
            {
                id = PropPrototypeId.PipeMaker,
                name = "Pipe Maker",
                nodes = { node(input(FluidPrototypeId.Spark), input(FluidPrototypeId.Biomass)) },
                upgradeSlots = { slot(InventoryItemPrototypeId.PowerCell), slot(InventoryItemPrototypeId.PowerCell) },
            }
        },
        {
            PropPrototypeId.ResearchNodeUnlockPipes, new PropPrototype
            {
                id = PropPrototypeId.ResearchNodeUnlockPipes,
                name = "Research Node: Pipes",
                upgradeSlots = { slot(InventoryItemPrototypeId.HackSpike) },
            }
        },
        {
            PropPrototypeId.ResearchNodeUnlockPlatforms, new PropPrototype
            {
                id = PropPrototypeId.ResearchNodeUnlockPlatforms,
                name = "Research Node: Platforms",
                nodes = { node(input(FluidPrototypeId.Spark)) },
                upgradeSlots = { slot(InventoryItemPrototypeId.HackSpike) },
            }
        },
        {
            PropPrototypeId.ResearchNodeUnlockMachineMoving, new PropPrototype
            {
                id = PropPrototypeId.ResearchNodeUnlockMachineMoving,
                name = "Research Node: Machine Moving",
                nodes = { node(input(FluidPrototypeId.Biomass)) },
                upgradeSlots = { slot(InventoryItemPrototypeId.HackSpike) },
            }
        },
        {
            PropPrototypeId.ResearchNodeUnlockDisintegratorTool, new PropPrototype
            {
                id = PropPrototypeId.ResearchNodeUnlockDisintegratorTool,
                name = "Research Node: Disintegrator Tool",
                nodes = { node(input(FluidPrototypeId.Nanites)) },
                upgradeSlots = { slot(InventoryItemPrototypeId.HackSpike) },
            }
        },
    };

    /// <summary>
    /// Copies the params array into a new list, one entry per connection point, in call order.
    /// </summary>
    static NodePrototype node(params ConnectionPointPrototype[] connections)
    {
        return new NodePrototype { connections = new List<ConnectionPointPrototype>(connections) };
    }

    /// <summary>
    /// A machine input fixed to one fluid; addNode rejects an Input with None.
    /// </summary>
    static ConnectionPointPrototype input(FluidPrototypeId fluid)
    {
        return new ConnectionPointPrototype { connectionType = ConnectionPointType.Input, staticItemType = fluid };
    }

    /// <summary>
    /// The same for outputs; an Output with None is rejected too.
    /// </summary>
    static ConnectionPointPrototype output(FluidPrototypeId fluid)
    {
        return new ConnectionPointPrototype { connectionType = ConnectionPointType.Output, staticItemType = fluid };
    }

    /// <summary>
    /// A slot filled by one unit of itemType, taken from the inventory by trySetUpgradeSlot.
    /// </summary>
    static UpgradeSlotPrototype slot(InventoryItemPrototypeId itemType)
    {
        return new UpgradeSlotPrototype { itemType = itemType };
    }
}
