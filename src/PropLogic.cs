/*
 * Drives prop behaviour around the node graph. setupProp builds a prop's nodes through
 * NodeLogic.addNode. update advances item makers and rebuilds research unlocks from upgrades and
 * node satisfaction. The flow sweeps call outputPointSatisfied back to decide when a prop's
 * outputs produce. The remaining methods move items between props and world.data.inventory;
 * upgrade changes set world.data.dirty because outputs read them.
 */
using DG.Tweening;

// ReSharper disable InconsistentNaming

public static class PropLogic
{
    /// <summary>
    /// Creates one node per prototype node and records the prop as owner, with the node's index. A
    /// PipeMaker starts with both upgrades off, a capacity taken from its current recipe, and
    /// nextMakeTick at ulong.MaxValue, which update treats as no timer running.
    /// </summary>
    public static unsafe void setupProp(World world, Prop* prop)
    {
        PropPrototype proto = PropPrototypes.instance[prop->prototypeId];
        for (int i = 0; i < proto.nodes.Count; i++)
        {
            NodeHandle nHandle = NodeLogic.addNode(world, proto.nodes[i].connections);
            world.get(nHandle)->owner = prop->getHandleToSelf();
            world.get(nHandle)->indexInOwner = i;

            prop->addNode(nHandle);
        }

        if (prop->prototypeId == PropPrototypeId.PipeMaker)
        {
            prop->setUpgraded(0, false);
            prop->setUpgraded(1, false);
            
            prop->data.itemMaker.maxStored = tryGetRecipe(prop)!.maxStored;
            prop->data.itemMaker.nextMakeTick = ulong.MaxValue;
        }
    }

    /// <summary>
    /// researchData is rebuilt from scratch on each call, so an unlock holds only while its prop
    /// exists and meets its condition now.
    /// </summary>
    public static unsafe void update(World world)
    {
        world.data.researchData = new ResearchData();

        for (int i = 0; i < world.props.slabs.size; i++)
        {
            Prop* prop = world.props.slabs.get(i);
            if (prop->slabHeader.allocated)
            {
                switch (prop->prototypeId)
                {
                    // A PipeMaker starts its timer when node 0 is satisfied and storage has room,
                    // and cancels it otherwise; when the timer expires it stores one item and
                    // restarts. Example: with the Pipe recipe and no upgrades, a timer set at tick
                    // 100 expires at 280.
                    case PropPrototypeId.PipeMaker:
                        if (world.get(prop->getNode(0))->satisfied && prop->data.itemMaker.storedCount < prop->data.itemMaker.maxStored)
                        {
                            if (prop->data.itemMaker.nextMakeTick == ulong.MaxValue)
                            {
                                prop->data.itemMaker.nextMakeTick = world.data.currentTick + getTickCountToMakeRecipe(prop);
                            }
                        }
                        else
                        {
                            prop->data.itemMaker.nextMakeTick = ulong.MaxValue;
                        }

                        if (world.data.currentTick >= prop->data.itemMaker.nextMakeTick && prop->data.itemMaker.storedCount < prop->data.itemMaker.maxStored)
                        {
                            prop->data.itemMaker.storedCount++;
                            prop->data.itemMaker.nextMakeTick = world.data.currentTick + getTickCountToMakeRecipe(prop);
                        }
                        break;
                    
                    case PropPrototypeId.ResearchNodeUnlockPlatforms:
                        world.data.researchData.platforms = prop->getUpgraded(0) && world.get(prop->getNode(0))->satisfied;
                        break;
                    case PropPrototypeId.ResearchNodeUnlockPipes:
                        world.data.researchData.pipes = prop->getUpgraded(0);
                        break;
                    case PropPrototypeId.ResearchNodeUnlockMachineMoving:
                        world.data.researchData.machineMoving = prop->getUpgraded(0) && world.get(prop->getNode(0))->satisfied;
                        break;
                    case PropPrototypeId.ResearchNodeUnlockDisintegratorTool:
                        world.data.researchData.disintegrationTool = prop->getUpgraded(0) && world.get(prop->getNode(0))->satisfied;
                        break;
                }
            }
        }
    }

    /// <summary>
    /// Converts build time to ticks at 60 per second, halving it once for each installed upgrade.
    /// Example: 20 s gives 1200 ticks, 600 with one upgrade and 300 with both. With no recipe it
    /// returns 0.
    /// </summary>
    static unsafe ulong getTickCountToMakeRecipe(Prop* prop)
    {
        Recipe? recipe = tryGetRecipe(prop);
        if (recipe == null)
        {
            return 0;
        }
        
        float seconds = recipe.buildTimeSeconds;
        if (prop->getUpgraded(0))
        {
            seconds /= 2f;
        }
        if (prop->getUpgraded(1))
        {
            seconds /= 2f;
        }

        return (ulong)(60 * seconds);
    }
    
    /// <summary>
    /// The flow sweeps call this for each unsatisfied Output. BioVat and NanitePress spark outputs
    /// produce whenever a spark input in the same node is satisfied, whatever the node's other
    /// inputs. For SourceMulti, output 0 always produces, and output k&gt;0 only with upgrade slot
    /// k-1 installed. Everything else follows node-&gt;satisfied.
    /// </summary>
    public static unsafe bool outputPointSatisfied(World world, Node* node, ConnectionPoint* point)
    {
        Prop* prop = world.tryGet(node->owner);
        PropPrototypeId protoId = prop != null ? prop->prototypeId : PropPrototypeId.None;
        
        switch (protoId)
        {
            case PropPrototypeId.BioVat:
            case PropPrototypeId.NanitePress:
                if (point->PointPrototype.staticItemType == FluidPrototypeId.Spark)
                {
                    return hasConnectedSparkInput(world, node);
                }
                break;
            case PropPrototypeId.SourceMulti:
                if (point->indexInOwner == 0)
                {
                    return true;
                }
                return prop->getUpgraded(point->indexInOwner - 1);
        }

        return node->satisfied;
    }

    static unsafe bool hasConnectedSparkInput(World world, Node* node)
    {
        for (int i = 0; i < node->connectionPointCount; i++)
        {
            ConnectionPointHandle cHandle = node->getConnectionPoint(i);
            ConnectionPoint* cPoint = world.get(cHandle);
            if (cPoint->satisfied && cPoint->PointPrototype.connectionType == ConnectionPointType.Input && cPoint->PointPrototype.staticItemType == FluidPrototypeId.Spark)
            {
                return true;
            }
        }

        return false;
    }
    
    /// <summary>
    /// Installing takes one matching item from inventory and does nothing if none is held; removing
    /// gives the item back. A request that matches the current state changes nothing.
    /// </summary>
    public static unsafe void trySetUpgradeSlot(World world, Prop* prop, int index, bool upgraded)
    {
        InventoryItemPrototypeId itemType = PropPrototypes.instance[prop->prototypeId].upgradeSlots[index].itemType;
        
        if (upgraded && !prop->getUpgraded(index) && world.data.inventory.getCount(itemType) > 0)
        {
            prop->setUpgraded(index, true);
            world.data.inventory.adjustCount(itemType, -1);
            world.data.dirty = true;
            return;
        }
        
        if (!upgraded && prop->getUpgraded(index))
        {
            prop->setUpgraded(index, false);
            world.data.inventory.adjustCount(itemType, 1);
            world.data.dirty = true;
        }
    }

    /// <summary>
    /// The old recipe's stored items go to inventory before the index changes, so they are credited
    /// as the old product. The timer then restarts from the current tick with the new build time.
    /// </summary>
    public static unsafe void trySetNewRecipeIndex(World world, Prop* prop, int recipeIndex)
    {
        tryCollectItems(world, prop);

        prop->data.itemMaker.recipeIndex = recipeIndex;
        prop->data.itemMaker.maxStored = tryGetRecipe(prop)!.maxStored;

        if (prop->data.itemMaker.storedCount > 0)
        {
            tryCollectItems(world, prop);
        }

        prop->data.itemMaker.nextMakeTick = world.data.currentTick + getTickCountToMakeRecipe(prop);
    }
    
    /// <summary>
    /// Credits all stored items to inventory as the recipe's product and empties storage; a prop
    /// without a recipe is left untouched.
    /// </summary>
    public static unsafe void tryCollectItems(World world, Prop* prop)
    {
        Recipe? recipe = tryGetRecipe(prop);
        if (recipe == null)
        {
            return;
        }
        
        world.data.inventory.adjustCount(recipe.product, prop->data.itemMaker.storedCount);
        prop->data.itemMaker.storedCount = 0;
    }

    /// <summary>
    /// Grants one stack, sized by the item's stackMod, of the collectable's given item.
    /// </summary>
    public static unsafe void CollectCollectable(World world, Prop* prop)
    {
        InventoryItemPrototypeId product = (InventoryItemPrototypeId)prop->data.collectable.givenItem;
        world.data.inventory.adjustCount(product, InventoryItemPrototypes.instance[product].stackMod);
    }

    /// <summary>
    /// Returns true when the junk is removed. A neededItem of 0 means no cost; otherwise one needed
    /// item is spent, and if none is held nothing changes and it returns false. A givenItem of 0
    /// grants nothing.
    /// </summary>
    public static unsafe bool tryDisintegrateJunk(World world, Prop* prop)
    {
        if (prop->data.junk.neededItem == 0)
        {
            if (prop->data.junk.givenItem > 0)
            {
                world.data.inventory.adjustCount((InventoryItemPrototypeId)prop->data.junk.givenItem, 1);
            }

            return true;
        }

        if (world.data.inventory.getCount((InventoryItemPrototypeId)prop->data.junk.neededItem) > 0)
        {
            world.data.inventory.adjustCount((InventoryItemPrototypeId)prop->data.junk.neededItem, -1);

            if (prop->data.junk.givenItem > 0)
            {
                world.data.inventory.adjustCount((InventoryItemPrototypeId)prop->data.junk.givenItem, 1);
            }

            return true;
        }

        return false;
    }

    /// <summary>
    /// Only PipeMakers have recipes; recipeIndex selects one from RecipePrototypes.recipes.
    /// </summary>
    public static unsafe Recipe? tryGetRecipe(Prop* prop)
    {
        if (prop->prototypeId == PropPrototypeId.PipeMaker)
        {
            return RecipePrototypes.recipes[prop->data.itemMaker.recipeIndex];
        }

        return null;
    }

    public class Recipe
    {
        public InventoryItemPrototypeId product;
        public float buildTimeSeconds;
        public int maxStored;
    }

    public static class RecipePrototypes
    {
        /// <summary>
        /// recipeIndex values index this array, so entry order decides which product each index
        /// makes. buildTimeSeconds feeds getTickCountToMakeRecipe, and maxStored caps storage.
        /// </summary>
        public static Recipe[] recipes =
        {
            new Recipe
            {
                product = InventoryItemPrototypeId.Pipe,
                buildTimeSeconds = 3,
                maxStored = 35
            },
            new Recipe
            {
                product = InventoryItemPrototypeId.HackSpike,
                buildTimeSeconds = 20,
                maxStored = 5
            },
            new Recipe
            {
                product = InventoryItemPrototypeId.OverrideModule,
                buildTimeSeconds = 20,
                maxStored = 5
            },
            new Recipe
            {
                product = InventoryItemPrototypeId.PowerCell,
                buildTimeSeconds = 120,
                maxStored = 1
            },
            new Recipe
            {
                product = InventoryItemPrototypeId.DisintegratorCharge,
                buildTimeSeconds = 20,
                maxStored = 5
            },
        };
    }
}
