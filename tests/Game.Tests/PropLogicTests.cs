/*
 * Checks PropLogic through placed props: the nodes setupProp builds, and the PipeMaker's timing,
 * storage cap and recipe switch. It checks research flags that track slot and supply each tick,
 * SourceMulti outputs opened by slots, and BioVat pass-through. It also checks upgrade slots
 * moving items to and from the inventory, and collectable and junk props paying out. Collectable
 * and junk props are bare slab allocations with no prototype, their data written straight into
 * PropData.
 */
using Xunit;
using static TestWorld;

public unsafe class PropLogicTests
{
    /// <summary>
    /// Feeds a PipeMaker straight from SourceMulti outputs 0 and 1 with no pipe between; slot 0 is
    /// set directly so the Biomass output opens.
    /// </summary>
    static Prop* fedPipeMaker(World world)
    {
        Prop* source = place(world, PropPrototypeId.SourceMulti);
        Prop* maker = place(world, PropPrototypeId.PipeMaker);
        source->setUpgraded(0, true);
        NodeLogic.connect(world, point(world, source, 0), point(world, maker, 0));
        NodeLogic.connect(world, point(world, source, 1), point(world, maker, 1));
        return maker;
    }

    [Fact]
    public void SetupPropMakesThePrototypesNodes()
    {
        World world = new();
        Prop* maker = place(world, PropPrototypeId.PipeMaker);
        Prop* vat = place(world, PropPrototypeId.BioVat);

        Assert.Equal(maker->getHandleToSelf(), node(world, maker)->owner);
        Assert.Equal(0, node(world, maker)->indexInOwner);
        Assert.Equal(2, node(world, maker)->connectionPointCount);
        Assert.Equal(FluidPrototypeId.Biomass, point(world, maker, 1)->PointPrototype.staticItemType);
        // 35 is the capacity a fresh PipeMaker gets from setupProp.
        Assert.Equal(35, maker->data.itemMaker.maxStored);
        Assert.Equal(vat->getHandleToSelf(), node(world, vat)->owner);
        Assert.Equal(4, node(world, vat)->connectionPointCount);
    }

    [Fact]
    public void PipeMakerMakesItsItemEvery180TicksAndFasterUpgraded()
    {
        World world = new();
        Prop* maker = fedPipeMaker(world);
        // After 180 ticks nothing is stored; one more tick stores the first pipe.
        tick(world, 180);
        Assert.Equal(0, maker->data.itemMaker.storedCount);
        tick(world, 1);
        Assert.Equal(1, maker->data.itemMaker.storedCount);

        maker->setUpgraded(0, true);
        maker->setUpgraded(1, true);
        // Re-selecting recipe 0 collects the stored pipe into the inventory, one count per item
        // rather than stackMod, and restarts the schedule. With both PowerCell slots filled, one
        // more pipe is made within 45 ticks instead of 180.
        PropLogic.trySetNewRecipeIndex(world, maker, 0);
        tick(world, 45);
        Assert.Equal(1, maker->data.itemMaker.storedCount);
        Assert.Equal(1, world.data.inventory.getCount(InventoryItemPrototypeId.Pipe));

        // a PowerCell recipe stores at most one
        PropLogic.trySetNewRecipeIndex(world, maker, 3);
        // Two 1800-tick spans and two ticks more, yet the count stays at 1.
        tick(world, 2 * 1800 + 2);
        Assert.Equal(1, maker->data.itemMaker.storedCount);

        // unfed, it schedules nothing
        NodeLogic.disconnect(world, point(world, maker, 1));
        tick(world, 400);
        Assert.Equal(1, maker->data.itemMaker.storedCount);
    }

    [Fact]
    public void ResearchFlagsFollowSlotAndSupply()
    {
        World world = new();
        Prop* source = place(world, PropPrototypeId.SourceMulti);
        Prop* platforms = place(world, PropPrototypeId.ResearchNodeUnlockPlatforms);
        Prop* pipes = place(world, PropPrototypeId.ResearchNodeUnlockPipes);
        Prop* moving = place(world, PropPrototypeId.ResearchNodeUnlockMachineMoving);
        platforms->setUpgraded(0, true);
        moving->setUpgraded(0, true);
        // There is no supply yet: platforms stays off despite its slot, and pipes stays off
        // because its slot is empty.
        tick(world, 1);
        Assert.False(world.data.researchData.platforms);
        Assert.False(world.data.researchData.pipes);

        NodeLogic.connect(world, point(world, source, 0), point(world, platforms, 0));
        // The Biomass output is closed without source slot 0, so this link carries nothing.
        NodeLogic.connect(world, point(world, source, 1), point(world, moving, 0));
        // ResearchNodeUnlockPipes has no node to feed, so filling its slot alone sets its flag on
        // the next tick.
        pipes->setUpgraded(0, true);
        tick(world, 1);
        Assert.True(world.data.researchData.platforms);
        Assert.True(world.data.researchData.pipes);
        // the Biomass output is still shut
        Assert.False(world.data.researchData.machineMoving);

        // Emptying the slot clears the flag on the next tick, so flags are recomputed each tick,
        // not kept once set.
        platforms->setUpgraded(0, false);
        tick(world, 1);
        Assert.False(world.data.researchData.platforms);
    }

    [Fact]
    public void SpecialOutputsOpenWithSlotsAndSparkPassesThroughBioVat()
    {
        World world = new();
        Prop* source = place(world, PropPrototypeId.SourceMulti);
        Prop* vat = place(world, PropPrototypeId.BioVat);
        NodeLogic.connect(world, point(world, source, 0), point(world, vat, 0));
        NodeLogic.updateIfNeeded(world);
        Assert.True(point(world, source, 0)->satisfied);
        Assert.False(point(world, source, 1)->satisfied);
        Assert.False(point(world, source, 2)->satisfied);

        world.data.inventory.adjustCount(InventoryItemPrototypeId.OverrideModule, 1);
        // Slot 1 takes the OverrideModule and opens output 2, Nanites, not output 1.
        PropLogic.trySetUpgradeSlot(world, source, 1, true);
        NodeLogic.updateIfNeeded(world);
        Assert.False(point(world, source, 1)->satisfied);
        Assert.True(point(world, source, 2)->satisfied);

        // Nanites input unfed: spark passes, biomass is not made
        Assert.True(point(world, vat, 2)->satisfied);
        Assert.False(point(world, vat, 3)->satisfied);

        // Feeding Nanites into the vat's second input lets it make Biomass too.
        NodeLogic.connect(world, point(world, source, 2), point(world, vat, 1));
        NodeLogic.updateIfNeeded(world);
        Assert.True(point(world, vat, 3)->satisfied);
    }

    [Fact]
    public void UpgradeSlotTakesAndGivesBackOneItem()
    {
        World world = new();
        Prop* maker = place(world, PropPrototypeId.PipeMaker);
        // With an empty inventory, the call leaves the slot unfilled.
        PropLogic.trySetUpgradeSlot(world, maker, 0, true);
        Assert.False(maker->getUpgraded(0));

        world.data.inventory.adjustCount(InventoryItemPrototypeId.PowerCell, 2);
        PropLogic.trySetUpgradeSlot(world, maker, 0, true);
        // A second set on a filled slot takes no second cell.
        PropLogic.trySetUpgradeSlot(world, maker, 0, true);
        Assert.True(maker->getUpgraded(0));
        Assert.Equal(1, world.data.inventory.getCount(InventoryItemPrototypeId.PowerCell));

        PropLogic.trySetUpgradeSlot(world, maker, 0, false);
        Assert.False(maker->getUpgraded(0));
        Assert.Equal(2, world.data.inventory.getCount(InventoryItemPrototypeId.PowerCell));
    }

    [Fact]
    public void NewRecipeCollectsWhatTheOldOneMade()
    {
        World world = new();
        Prop* maker = place(world, PropPrototypeId.PipeMaker);
        maker->data.itemMaker.storedCount = 3;
        world.data.currentTick = 10;

        // Switching recipe collects the 3 stored pipes, empties storage and schedules the next
        // make at 10 + 20 * 60 = 1210.
        PropLogic.trySetNewRecipeIndex(world, maker, 1);
        Assert.Equal(3, world.data.inventory.getCount(InventoryItemPrototypeId.Pipe));
        Assert.Equal(0, maker->data.itemMaker.storedCount);
        Assert.Equal(10UL + 20 * 60, maker->data.itemMaker.nextMakeTick);

        maker->data.itemMaker.storedCount = 2;
        PropLogic.tryCollectItems(world, maker);
        Assert.Equal(2, world.data.inventory.getCount(InventoryItemPrototypeId.HackSpike));
    }

    [Fact]
    public void CollectableGivesItsStack()
    {
        World world = new();
        Prop* pickup = world.get(world.props.allocate());
        // Written through the collectable layout of a bare prop; the item id goes in as an int.
        pickup->data.collectable.givenItem = (int)InventoryItemPrototypeId.Pipe;
        // Gives the item's stackMod, 10 for Pipe.
        PropLogic.CollectCollectable(world, pickup);
        Assert.Equal(10, world.data.inventory.getCount(InventoryItemPrototypeId.Pipe));
    }

    [Fact]
    public void JunkUsesUpItsNeededItem()
    {
        World world = new();
        // neededItem stays 0, which is None, so nothing is needed and the junk disintegrates at
        // once.
        Prop* free = world.get(world.props.allocate());
        free->data.junk.givenItem = (int)InventoryItemPrototypeId.PowerCell;
        Assert.True(PropLogic.tryDisintegrateJunk(world, free));
        Assert.Equal(1, world.data.inventory.getCount(InventoryItemPrototypeId.PowerCell));

        Prop* locked = world.get(world.props.allocate());
        locked->data.junk.neededItem = (int)InventoryItemPrototypeId.DisintegratorCharge;
        locked->data.junk.givenItem = (int)InventoryItemPrototypeId.HackSpike;
        Assert.False(PropLogic.tryDisintegrateJunk(world, locked));
        Assert.Equal(0, world.data.inventory.getCount(InventoryItemPrototypeId.HackSpike));

        world.data.inventory.adjustCount(InventoryItemPrototypeId.DisintegratorCharge, 1);
        // With one charge it succeeds and uses the charge up.
        Assert.True(PropLogic.tryDisintegrateJunk(world, locked));
        Assert.Equal(0, world.data.inventory.getCount(InventoryItemPrototypeId.DisintegratorCharge));
        Assert.Equal(1, world.data.inventory.getCount(InventoryItemPrototypeId.HackSpike));
    }
}
