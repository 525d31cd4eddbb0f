/*
 * Exercises the farm builder's managers (fields, barn, factory, animal house, orders and farm
 * level) and their pop-ups and tutorials on a local player, with no server. The constructor builds
 * a player with 100 crystals and tasks 9, 19 and 114 done, makes it the current player and
 * re-initialises the crystal, experience and builder managers, so each test starts from the same
 * state. Manager tests edit the player's builder data directly, such as backdated timestamps or
 * barn stock, and call updated() so the managers re-read it. UI tests open the map or a scene,
 * find pop-ups after some frames and press their buttons or simulate drags through UICamera, then
 * check stock, crystals and experience.
 */
namespace Game.Tests;

using System.Collections.Generic;
using Sources.Backend.PendingActions;
using Sources.Builder;
using Sources.Builder.AnimalHouse;
using Sources.Builder.Barn;
using Sources.Builder.Entities;
using Sources.Builder.Factory;
using Sources.Builder.FarmLevel;
using Sources.Builder.FarmLevel.Routes;
using Sources.Builder.Fields;
using Sources.Builder.Fields.Routes;
using Sources.Builder.Orders;
using Sources.Economics.Crystals;
using Sources.Economics.Experience;
using Sources.Builder.AnimalHouse.Routes;
using Sources.Builder.Barn.Routes;
using Sources.Builder.Factory.Routes;
using Sources.Builder.Orders.Routes;
using Sources.PopUps.AnimalHousePopUp;
using Sources.PopUps.BarnPopUp;
using Sources.PopUps.CrystalsPopUp;
using Sources.PopUps.FarmLevelUpPopUp;
using Sources.PopUps.FactoryPopUp;
using Sources.PopUps.OrdersPopUp;
using System.Reflection;
using MireRa.DeveloperTools.CustomDictionaries;
using Sources.Builder.AnimalHouse.Rendering;
using Sources.Builder.Config;
using Sources.Builder.Config.DeveloperTools;
using Sources.Builder.Factory.Rendering;
using Sources.Builder.Tutorials;
using Sources.World.Map.Buildings;
using Sources.World.Map.Config;
using Sources.World.Map.Viewer;
using Sources.World.Tasks;
using Sources.Builder.Barn.Rendering;
using Sources.Builder.Fields.Rendering;
using Sources.Builder.Orders.Rendering;
using Sources.World.Map.Buildings.UI.DraggableScrollView;
using Sources.World.Map.Buildings.UI.FieldGather;
using Sources.World.Map.Buildings.UI.FieldSpeedUp;
using Sources.World.Map.Buildings.UI.FieldStartGrowing;
using Sources.World.Map.Heroes.MapObjects;
using Sources.World.Map.Isometry;
using Sources.World.Map.Walking;
using System.Linq;
using UnityEngine;
using Xunit;

// The farm builder through its managers, on a local player whose builder is unlocked (task 9 done).
public class BuilderTests : GameTestBase
{
    private readonly Player player;
    private readonly Rules rules;

    public BuilderTests()
    {
        SecuredKeyValue.init("builder-tests");
        Api.relogin();
        ApiPendingActions.Instance.init();
        // 100 crystals is the base from which the tests' crystal asserts are counted.
        player = new Player { crystals = 100, level = new List<int>(), created = TimeUtilsMS.Now, isLocalTime = true };
        foreach (int id in new[] { 9, 19, 114 })
            player.completedTasks.Add(new CompletedTask { taskId = id });
        Api.Instance.currentPlayer = player;
        // Each manager's relogin drops the previous player's state before init reads the new one;
        // the builder manager is initialised last, after the rules are read.
        CrystalsManager.relogin();
        ExperienceManager.relogin();
        CrystalsManager.Instance.init();
        ExperienceManager.Instance.init();
        rules = RulesManager.Instance.rules;
        BuilderManager.Instance.init();
    }


    private BarnProduct product(int id)
    {
        return rules.getProductInfo(id);
    }

    private static int stock(int id)
    {
        return BarnManager.Instance.getProductQuantity(id);
    }

    private static void updated()
    {
        // The managers re-read the player after this notification, so tests that edit
        // player.builder directly call it before asserting.
        Api.Instance.notifyPlayerUpdated();
    }

    private static T find<T>() where T : Object
    {
        // Ten frames let a route's pop-up be created before the search, which gives null if none
        // exists.
        Engine.Run(10);
        return Object.FindObjectOfType<T>();
    }

    [Fact]
    public void TheBuildingsOpenTheirPopUps()
    {
        openMap();
        BarnRoute.showBarnPopUp(() => { });
        Assert.NotNull(find<BarnPopUp>());
        FactoryRoute.showFactoryPopUp(0, () => { });
        Assert.NotNull(find<FactoryPopUp>());
        AnimalHouseRoute.showAnimalHousePopUp(0, () => { });
        Assert.NotNull(find<AnimalHousePopUp>());
        OrdersRoute.showOrdersRoute(() => { });
        Assert.NotNull(find<OrdersPopUp>());
        // After 300 frames with the orders pop-up open, the order list is no longer empty.
        Engine.Run(300);
        Assert.NotEmpty(OrdersManager.Instance.getOrdersList());
    }

    [Fact]
    public void ShortCrystalsAFullBarnAndTheLevelGateOpenTheirPopUps()
    {
        openScene();
        NotEnoughCrystalsToGrowRoute.showRoute(ok => { });
        Assert.NotNull(find<NotEnoughCrystalsMPopUp>());

        BarnIsFullRoute.startFullBarnRoute(ok => { });
        BarnIsFullMPopUp full = find<BarnIsFullMPopUp>();
        full.signalOnUpgradeClick.Invoke();
        Assert.NotNull(find<BarnIncreaseMPopUp>());

        bool? reached = null;
        // Level 1 is already reached, so the callback runs at once with true.
        FarmLevelRequiredRoute.ensureLevelReached(1, ok => reached = ok);
        Assert.True(reached);
        reached = null;
        // Level 3 is not reached: the gate pop-up opens and the callback waits until the overlay
        // dismisses it, then gets false.
        FarmLevelRequiredRoute.ensureLevelReached(3, ok => reached = ok);
        FarmLevelRequiredPopUp gate = find<FarmLevelRequiredPopUp>();
        Assert.Null(reached);
        gate.blackOverlay.signalOnClick.Invoke();
        Engine.Run(30);
        Assert.False(reached);
    }

    [Fact]
    public void TheBarnUpgradePopUpBuysItsTwoMissingToolsThenUpgradesTheBarn()
    {
        loadPrefabs(); // the product icons
        openScene();
        bool? upgraded = null;
        UpgradeBarnRoute.startUpgradeBarnRoute(ok => upgraded = ok);
        // Each of the two rows buys one missing tool through its own confirm pop-up, and both
        // pop-ups are found again on each pass.
        for (int i = 0; i < 2; i++)
        {
            find<BarnIncreaseMPopUp>().rows[i].buyButton.onClick();
            find<BuySomethingMPopUp>().buyButton.onClick();
        }
        Assert.Empty(BarnManager.Instance.getMissingIngredients(BarnManager.Instance.getBarnUpgradeInfo().tools));
        find<BarnIncreaseMPopUp>().upgrateButton.onClick();
        Engine.Run(30);

        Assert.True(upgraded);
        // 100 → 90 after the two tool purchases and the upgrade; barn level 1 gives a capacity of
        // 75.
        Assert.Equal(90, player.crystals);
        Assert.Equal(1, player.builder.barn.level);
        Assert.Equal(75, BarnManager.Instance.getBarnCapacity());
    }

    // The prefabs that the game loads before its first scene (the map configs among them).
    private static void loadPrefabs()
    {
        bool loaded = false;
        LoadingTaskExecutor.execute(LoadGame.getPrefabLoadingTask(), () => loaded = true);
        Assert.True(Engine.RunUntil(() => loaded, 300));
    }

    // The farm map (ChooseLevelScene) as the game opens it, with the world and tasks loaded.
    private static WorldRenderer openMap()
    {
        // Prefabs, the world and the tasks must be ready before the scene's loading task runs; the
        // extra 30 frames let the scene settle.
        loadPrefabs();
        WorldHolder.Instance.loadWorld();
        TaskManager.Instance.init();
        bool opened = false;
        LoadingTaskExecutor.execute(ChooseLevelScene.getLoadingTask(new ChooseLevelScene.Params()), () => opened = true);
        Assert.True(Engine.RunUntil(() => opened, 600));
        Engine.Run(30);
        var map = ((ChooseLevelScene)GameScene.activeScene).worldRenderer;
        return map;
    }

    private static void tap(WorldRenderer map, BuildingBase building)
    {
        // The click goes to the screen point, through the map's own camera, of a spot 0.1 units
        // above the building's origin; 60 frames then let the UI it opens appear.
        map.input.processClick(map.input._camera.WorldToScreenPoint(building.transform.position + Vector3.up * 0.1f));
        Engine.Run(60);
    }

    [Fact]
    public void TheFactoryAndCowshedTutorialsEndOnATapOfTheirBuilding()
    {
        var map = openMap();

        // Task 98 is the factory tutorial and 114 the cowshed one; each limits clicks to its
        // building until that building is tapped.
        foreach (int taskId in new[] { 98, 114 })
        {
            Assert.True(BuilderTutorials.startTaskTutorial(TaskManager.Instance.getTaskById(taskId)));
            Engine.Run(120);
            Assert.NotNull(map.input.tutorialAllowClick);
            BuildingBase building = taskId == 98
                ? BuilderTutorialUtilities.getBuildingByType<FactoryBuilding>(map)
                : BuilderTutorialUtilities.getBuildingByType<AnimalHouseBuilding>(map);
            tap(map, building);
            // The tap clears the tutorial's click filter and both buildings' click hooks.
            Assert.Null(map.input.tutorialAllowClick);
            Assert.Null(FactoryBuilding.hookOnBuildingClick);
            Assert.Null(AnimalHouseBuilding.hookOnBuildingClick);
        }
        // Each tap opened its building's pop-up, and both are still present at the end.
        Assert.NotNull(Object.FindObjectOfType<FactoryPopUp>());
        Assert.NotNull(Object.FindObjectOfType<AnimalHousePopUp>());
    }

    [Fact]
    public void RulesLoadAndTheFieldsTickEachSecond()
    {
        bool loaded = false;
        LoadingTaskExecutor.execute(RulesManager.Instance.getLoadingTask(), () => loaded = true);
        Assert.True(Engine.RunUntil(() => loaded, 120));
        // The rules hold four fields; field 1 starts unlocked and field 2 locked.
        Assert.Equal(4, rules.config.totalFields);
        Assert.True(FieldsManager.Instance.getFieldState(1).isUnlocked);
        Assert.False(FieldsManager.Instance.getFieldState(2).isUnlocked);

        Assert.Equal(FieldStartGrowResult.Success, FieldsManager.Instance.startGrowing(0, product(1)));
        // Backdated by 59.8 s, product 1 is still Tiny. The 1 s sleep takes it past 60.8 s, and 65
        // frames let the per-second tick move it to Medium, so its phase boundary lies between
        // those two times.
        player.builder.getField(0).time = TimeUtilsMS.Now - 59800;
        updated();
        Assert.Equal(FieldGrowingPhase.Tiny, FieldsManager.Instance.getFieldState(0).growingPhase);
        System.Threading.Thread.Sleep(1000);
        Engine.Run(65);
        Assert.Equal(FieldGrowingPhase.Medium, FieldsManager.Instance.getFieldState(0).growingPhase);
    }

    [Fact]
    public void AFieldIsPlantedGrownGatheredAndSpedUp()
    {
        Assert.Equal(FieldStartGrowResult.Success, FieldsManager.Instance.startGrowing(0, product(2)));
        // Planting product 2 costs one crystal (100 → 99).
        Assert.Equal(99, player.crystals);
        Assert.Equal(FieldStartGrowResult.FieldIsOccupied, FieldsManager.Instance.startGrowing(0, product(1)));
        Assert.Null(FieldsManager.Instance.collectFromField(0));

        // Product 2 is Medium at 200 s and Finished at 301 s.
        player.builder.getField(0).time = TimeUtilsMS.Now - 200000;
        updated();
        Assert.Equal(FieldGrowingPhase.Medium, FieldsManager.Instance.getFieldState(0).growingPhase);
        player.builder.getField(0).time = TimeUtilsMS.Now - 301000;
        updated();
        Assert.Equal(FieldGrowingPhase.Finished, FieldsManager.Instance.getFieldState(0).growingPhase);
        // Gathering returns the product, puts one in the barn, gives 2 experience and empties the
        // field (product 0).
        Assert.Equal(2, FieldsManager.Instance.collectFromField(0).id);
        Assert.Equal(1, stock(2));
        Assert.Equal(2, player.experience);
        Assert.Equal(0, player.builder.getField(0).product);

        FieldsManager.Instance.startGrowing(1, product(1));
        // Product 1 is planted free of charge; the speed-up with the 3 passed charges 99 → 96 and
        // sends the crop straight to the barn.
        Assert.NotNull(FieldsManager.Instance.speedUpField(1, 3));
        Assert.Equal(96, player.crystals);
        Assert.Equal(1, stock(1));
    }

    [Fact]
    public void FieldRulesRefuseLockedCropsShortCrystalsAndAFullBarn()
    {
        // At the starting farm level product 2 is available and product 3 is locked.
        var states = FieldsManager.Instance.getAvaliableToGrowProducts();
        Assert.Equal(BarnProductUnlockState.State.Available, states.Find(s => s.product.id == 2).state);
        Assert.Equal(BarnProductUnlockState.State.Locked, states.Find(s => s.product.id == 3).state);

        player.crystals = 0;
        // With no crystals product 2 is refused, while product 1, being free, can still be
        // planted.
        Assert.Equal(FieldStartGrowResult.NotEnoughResources, FieldsManager.Instance.startGrowing(0, product(2)));

        FieldsManager.Instance.startGrowing(0, product(1));
        // 50 of product 7 leave no room for the crop, so gathering gives null and the field keeps
        // product 1.
        player.builder.barn.addProduct(7, 50);
        player.builder.getField(0).time = TimeUtilsMS.Now - 200000;
        updated();
        Assert.False(FieldsManager.Instance.isEnoughPlaceToCollect(0));
        Assert.Null(FieldsManager.Instance.collectFromField(0));
        Assert.Equal(1, player.builder.getField(0).product);
    }

    [Fact]
    public void TheBarnSellsBuysMissingToolsAndIsUpgraded()
    {
        player.builder.barn.addProduct(1, 5);
        // Selling 3 of 5 gives 3 crystals (100 → 103); a second sale of 3 fails with only 2 left.
        Assert.True(BarnManager.Instance.sellProduct(product(1), 3));
        Assert.Equal(2, stock(1));
        Assert.Equal(103, player.crystals);
        Assert.False(BarnManager.Instance.sellProduct(product(1), 3));

        BarnCapacityInfo upgrade = BarnManager.Instance.getBarnUpgradeInfo();
        // Without its tools the upgrade is refused; the first required purchase is product 7.
        Assert.False(BarnManager.Instance.upgradeBarn(upgrade));
        BarnProductPurchase missing = BarnManager.Instance.getUpgradeCapacityRequiredPurchase(upgrade);
        Assert.Equal(7, missing.productId);
        foreach (var purchase in BarnManager.Instance.getPurchasesFromMissingIngredients(BarnManager.Instance.getMissingIngredients(upgrade.tools)))
            Assert.True(BarnManager.Instance.buyBarnProduct(purchase));
        Assert.Equal(93, player.crystals);
        Assert.True(BarnManager.Instance.upgradeBarn(upgrade));
        Assert.Equal(1, player.builder.barn.level);
        Assert.Equal(0, stock(7) + stock(8));
        Assert.Equal(75, BarnManager.Instance.getBarnCapacity());
    }

    [Fact]
    public void TheFactoryReplaysProductsFinishedWhileTheGameWasClosed()
    {
        player.builder.barn.addProduct(1, 4);
        player.builder.barn.addProduct(2, 2);
        // Bread (4) is made active, then popcorn (5) and a second bread are queued in box 0; the
        // active bread is backdated 10 min.
        FactoryManager.Instance.addProductToBox(0, product(4));
        FactoryManager.Instance.moveBoxFromQueueToActive(0);
        FactoryManager.Instance.addProductToBox(0, product(5));
        FactoryManager.Instance.addProductToBox(0, product(4));
        PlayerFactory factory = player.builder.getFactory(0);
        long start = TimeUtilsMS.Now - 600000;
        factory.activeProductTime = start;

        // Bread ends at 3 min, popcorn starts 10 s later and ends at 9 min 10 s, then bread again: not done yet.
        FactoryManager.Instance.calculateFinishedProducts();
        Assert.Equal(new List<int> { 4, 5 }, factory.shelfContent);
        Assert.Equal(4, factory.activeProductId);
        // From the start: bread ends at 180 s, popcorn runs from 190 s to 550 s, and the second
        // bread starts 10 s later, at 560 s.
        Assert.Equal(start + 560000, factory.activeProductTime);
        Assert.Empty(factory.boxContent);

        // Both shelves taken: a finished product stays active.
        factory.activeProductTime = start - 3600000;
        FactoryManager.Instance.calculateFinishedProducts();
        Assert.Equal(4, factory.activeProductId);
        Assert.Equal(2, factory.shelfContent.Count);
        Assert.Equal(100, player.crystals);
    }

    // The bakery's pop-up as a player first meets it: its create, speed-up and gather tutorials lead each step.
    [Fact]
    public void InTheBakeryPopUpBreadGoesFromABoxToTheShelfAndTheBarnAndABoxIsBought()
    {
        openMap();
        // -1 means the box was refused because the barn holds no product 1.
        Assert.Equal(-1, FactoryManager.Instance.addProductToBox(0, product(4))); // no flour
        player.builder.barn.addProduct(1, 2);
        FactoryRoute.showFactoryPopUp(0, () => { });
        var bakery = find<FactoryPopUp>();
        Engine.Run(60);
        Assert.NotNull(FactoryPopUp.hookOnActiveBoxSet);

        var icon = bakery.chooseProductPanel.scrollView.grid.transform.GetChild(0).GetComponentInChildren<FactoryDraggableIcon>();
        Camera ui = NGUITools.FindCameraForLayer(icon.gameObject.layer);
        // Dragging bread onto the drop zone uses both units of flour (2 → 0); after 120 frames the
        // bread is active and the create tutorial's hook is gone.
        dragTo(icon, new[] { ui.WorldToScreenPoint(bakery.chooseProductPanel.productDropZone.transform.position) });
        Assert.Equal(0, stock(1));
        Engine.Run(120);
        Assert.Equal(4, FactoryManager.Instance.getActiveProductState(0).product.id);
        Assert.Null(FactoryPopUp.hookOnActiveBoxSet);
        // A product that is still baking cannot go to shelf 0.
        Assert.False(FactoryManager.Instance.moveToShelf(0, 0, 0));

        bakery.speedUpButton.onClick();
        Engine.Run(120);
        Assert.Equal(4, FactoryManager.Instance.getShelfContent(0, 0).productInside.id);
        Assert.True(player.crystals < 100);

        // Tapping the shelf sends the bread to the barn and gives 4 experience.
        bakery.shelves[0].meButton.onClick();
        Engine.Run(120);
        Assert.Equal(1, stock(4));
        Assert.Equal(4, player.experience);
        Assert.Null(FactoryShelfItem.hookOnMoveToBarn);

        int crystals = player.crystals;
        // One box upgrade costs 5 crystals; afterwards 3 of the first 6 boxes are available.
        bakery.buyBoxButton.buyButton.onClick();
        Engine.Run(60);
        Assert.Equal(1, player.builder.getFactory(0).boxUpgrades);
        Assert.Equal(3, FactoryManager.Instance.getFactoryBoxes(0, 6).FindAll(b => b.isAvailable).Count);
        Assert.Equal(crystals - 5, player.crystals);
    }

    // The cowshed's pop-up as a player first meets it: its feed, speed-up and gather tutorials lead each step.
    [Fact]
    public void InTheCowshedPopUpAnAnimalIsFedSpedUpAndCollectedAndASlotBought()
    {
        openMap();
        // Without food nothing starts, so slot 0 stays Free.
        AnimalHouseManager.Instance.startProducing(0, 0); // no food
        Assert.Equal(AnimalHousePieceInfo.State.Free, AnimalHouseManager.Instance.getAnimalStates(0)[0].state);
        player.builder.barn.addProduct(1, 2);
        AnimalHouseRoute.showAnimalHousePopUp(0, () => { });
        var house = find<AnimalHousePopUp>();
        Engine.Run(60);
        Assert.NotNull(AnimalHousePopUp.hookOnAnimalStartEating);

        AnimalItem cow = house.animalsList[0];
        // Press on the feed icon and drag 60 up over the cow, with two frames before the release;
        // one flour is eaten (2 → 1).
        UICamera.Press(house.ingredientIcon.gameObject, house.ingredientIcon.transform.position);
        UICamera.Drag(Vector2.up * 60, cow.transform.position, cow.gameObject);
        Engine.Step();
        Engine.Step();
        UICamera.Release();
        Engine.Run(60);
        Assert.Equal(AnimalHousePieceInfo.State.Producing, AnimalHouseManager.Instance.getAnimalStates(0)[0].state);
        Assert.Equal(1, stock(1));
        Assert.Null(AnimalHousePopUp.hookOnAnimalStartEating);

        // Tapping the producing cow shows the speed-up widget; paying finishes it, so one product
        // 9 is in the barn.
        cow.meButton.onClick();
        Engine.Run(5);
        Assert.True(house.speedUpWidget.gameObject.activeSelf);
        house.speedUpWidget.upgrateButton.onClick();
        Engine.Run(60);
        Assert.Equal(1, stock(9));
        Assert.True(player.crystals < 100);
        Assert.Null(AnimalSpeedUpPopUp.hookOnSpeedUp);

        // A finished animal is collected for nothing.
        AnimalHouseInfo cowshed = AnimalHouseManager.Instance.getAnimalHouseInfo(0);
        // Slot 1 is fed and backdated by the full productionTime, so it is already finished and
        // collecting it at price 5 charges nothing.
        AnimalHouseManager.Instance.startProducing(0, 1);
        player.builder.getAnimalHouse(0).setAnimalTime(1, TimeUtilsMS.Now - cowshed.productionTime);
        int crystalsBefore = player.crystals;
        Assert.True(AnimalHouseManager.Instance.collectProduct(cowshed, 1, 5));
        Assert.Equal(crystalsBefore, player.crystals);
        Assert.Equal(2, stock(9));
        Assert.Equal(6, player.experience);

        int crystals = player.crystals;
        // Slot 2 is not yet bought: tapping it charges 10 crystals and makes it Free, while slot 3
        // has nothing to collect.
        house.animalsList[2].meButton.onClick();
        Engine.Run(60);
        Assert.Equal(AnimalHousePieceInfo.State.Free, AnimalHouseManager.Instance.getAnimalStates(0)[2].state);
        Assert.Equal(crystals - 10, player.crystals);
        Assert.False(AnimalHouseManager.Instance.collectProduct(cowshed, 3, 0));
    }

    [Fact]
    public void OrdersAreGeneratedRefusedWhenShortAndClosedWhenTheirCancelExpires()
    {
        Assert.True(OrdersManager.Instance.isOrdersUnlocked());
        List<OneOrder> created = OrdersManager.Instance.generateNewOrders();
        Assert.NotEmpty(created);
        OrdersManager.Instance.saveGeneratedOrders(created);
        List<OneOrder> orders = OrdersManager.Instance.getOrdersList();
        Assert.Equal(created.Count, orders.Count);

        OneOrder order = orders[0];
        // With no stock the order cannot be sent, and it stays on the builder.
        Assert.Null(OrdersManager.Instance.sendOrder(order.orderId));
        Assert.NotNull(player.builder.getOrder(order.orderId));

        OrdersManager.Instance.cancelOrder(order.orderId);
        Assert.Equal(OrderState.CanceledOrder, OrdersManager.Instance.getOrderStateById(order.orderId).state);
        // Right after the cancel the wait has not passed, so closing keeps the order.
        OrdersManager.Instance.closeExpiredOrders();
        Assert.NotNull(player.builder.getOrder(order.orderId));
        // Moving canceledTime back by cancelOrderWaitTime makes the cancel expire, and the next
        // close removes the order.
        player.builder.getOrder(order.orderId).canceledTime -= rules.config.cancelOrderWaitTime;
        OrdersManager.Instance.closeExpiredOrders();
        Assert.Null(player.builder.getOrder(order.orderId));
    }

    [Fact]
    public void OnTheBoardACancelledOrderIsSpedUpAndANewOneTakesItsPlace()
    {
        loadPrefabs();
        openScene();
        OrdersRoute.showOrdersRoute(() => { });
        OrdersPopUp board = find<OrdersPopUp>();
        Engine.Run(120);
        int count = OrdersManager.Instance.getOrdersList().Count;
        OneOrder order = OrdersManager.Instance.getOrdersList()[0];

        // Selecting the order's pointer and then deleting it cancels it and gives it a speed-up
        // price.
        board.pointers[order.orderId].button.onClick();
        board.deleteOrderButton.onClick();
        OneOrder canceled = OrdersManager.Instance.getOrderStateById(order.orderId);
        Assert.Equal(OrderState.CanceledOrder, canceled.state);
        Assert.True(canceled.speedUpPrice > 0);
        board.speedUpButton.onClick();
        Engine.Run(120);
        // Speeding up charges that price and a new order fills its place: the count is unchanged
        // and none is cancelled.
        Assert.Equal(100 - canceled.speedUpPrice, player.crystals);
        Assert.Equal(count, OrdersManager.Instance.getOrdersList().Count);
        Assert.DoesNotContain(OrdersManager.Instance.getOrdersList(), o => o.state == OrderState.CanceledOrder);
    }

    [Fact]
    public void TheFarmLevelRisesWithExperienceAndUnlocksProducts()
    {
        Assert.Equal(BarnProductUnlockState.State.Locked, FactoryManager.Instance.getAvailableFactoryProducts(0)[1].state);
        player.experience = 35;
        updated();
        Assert.True(FarmLevelManager.Instance.isTimeToLevelUp());
        // 35 experience brings a level-up to level 3 worth 15 crystals (100 → 115), after which
        // none is due; it unlocks factory product index 1 and field 3.
        Assert.True(FarmLevelManager.Instance.performLevelUp());
        Assert.Equal(3, FarmLevelManager.Instance.farmLevel);
        Assert.Equal(115, player.crystals);
        Assert.False(FarmLevelManager.Instance.isTimeToLevelUp());
        Assert.Equal(BarnProductUnlockState.State.Available, FactoryManager.Instance.getAvailableFactoryProducts(0)[1].state);
        Assert.True(FieldsManager.Instance.getFieldState(3).isUnlocked);
    }

    // A finger on the icon: pressed, pulled up out of its scroll, moved over each field in turn (a frame each), then lifted.
    private static void dragOver(Component icon, WorldRenderer map, IEnumerable<FieldBuilding> fields)
    {
        // Field positions are turned into screen points through the map's camera, not the UI
        // camera.
        dragTo(icon, fields.Select(field => map.input._camera.WorldToScreenPoint(field.transform.position)));
    }

    // A finger on the icon: pressed, pulled up out of its scroll, moved to each screen point in turn (a frame each), then lifted.
    private static void dragTo(Component icon, IEnumerable<Vector3> points)
    {
        Camera ui = NGUITools.FindCameraForLayer(icon.gameObject.layer);
        UICamera.Press(icon.gameObject, icon.transform.position);
        // The first 60-unit drag pulls the icon out of its scroll; the second measures how far the
        // icon moves on screen for each drag unit.
        UICamera.Drag(Vector2.up * 60, icon.transform.position);
        Engine.Step();
        float from = ui.WorldToScreenPoint(icon.transform.position).y;
        UICamera.Drag(Vector2.up * 60, icon.transform.position);
        Engine.Step();
        // scale is screen pixels per drag unit: if 60 units moved the icon 120 pixels, scale is 2,
        // and a 200-pixel offset to a target is sent as a drag of 100.
        float scale = (ui.WorldToScreenPoint(icon.transform.position).y - from) / 60;
        foreach (Vector3 point in points)
        {
            // Each step aims from where the icon is now, so errors from earlier steps do not add
            // up.
            Vector3 delta = point - ui.WorldToScreenPoint(icon.transform.position);
            UICamera.Drag(delta / scale, icon.transform.position);
            Engine.Step();
        }
        UICamera.Release();
        Engine.Run(60);
    }

    [Fact]
    public void TheTask9TutorialsPlantSpeedUpGatherAndSellAndALaterSpeedUpIsPaid()
    {
        var map = openMap();
        Assert.True(BuilderTutorials.startTaskTutorial(TaskManager.Instance.getTaskById(9)));
        Engine.Run(120);
        var fields = BuilderTutorialUtilities.getVisibleFields(map);
        // The task 9 tutorial shows two fields.
        Assert.Equal(2, fields.Count);

        tap(map, fields[0]);
        var grow = (FieldStartGrowingWidget)map.activeBuildingUI;
        // Dragging the first seed icon over both fields plants product 1 in each.
        dragOver(grow.scrollView.grid.transform.GetChild(0).GetComponentInChildren<FieldStartGrowDraggableIcon>(), map, fields);
        Assert.Equal(1, player.builder.getField(0).product);
        Assert.Equal(1, player.builder.getField(1).product);
        Engine.Run(120);

        // A growing field opens its speed-up widget, and the tutorial's speed-up finishes the
        // crop, fields[1] included.
        tap(map, fields[0]);
        ((FieldSpeedUpWidget)map.activeBuildingUI).popupRendering.upgrateButton.onClick();
        Engine.Run(120);
        Assert.Equal(FieldGrowingPhase.Finished, fields[1].state.growingPhase);

        tap(map, fields[0]);
        var gather = (FieldGatherWidget)map.activeBuildingUI;
        // Dragging the gather icon over both fields yields 2 of product 1 and empties them.
        dragOver(gather.scrollView.grid.transform.GetChild(0).GetComponentInChildren<FieldGatherDraggableIcon>(), map, fields);
        Assert.Equal(2, stock(1));
        Assert.Equal(0, player.builder.getField(1).product);
        Engine.Run(120);

        tap(map, BuilderTutorialUtilities.getBuildingByType<BarnBuilding>(map));
        // The barn's first row is product 1; selling one unit gives 1 crystal (100 → 101).
        find<BarnPopUp>().barnTable.transform.GetChild(0).GetComponentInChildren<GGButton>().onClick();
        find<BarnSellItemMPopUp>().sellButton.onClick();
        Engine.Run(120);
        Assert.Equal(1, stock(1));
        Assert.Equal(101, player.crystals);
        // The tutorial's click filter, drag hook, free speed-up mode and barn hook are all
        // cleared, and the barn pop-up is closed.
        Assert.Null(map.input.tutorialAllowClick);
        Assert.Null(FieldDraggableIcon.hookDragStart);
        Assert.False(FieldSpeedUpWidget.tutorialMode);
        Assert.Null(BarnPopUp.hookOnPopUpCreated);
        Assert.Null(Object.FindObjectOfType<BarnPopUp>());

        // After the tutorial's free speed-up, the next field's speed-up widget (a new clone) charges its crystals.
        Assert.Equal(FieldStartGrowResult.Success, FieldsManager.Instance.startGrowing(fields[0].id, product(1)));
        updated();
        Engine.Run(60);
        tap(map, fields[0]);
        Assert.IsType<FieldSpeedUpWidget>(map.activeBuildingUI);
        ((FieldSpeedUpWidget)map.activeBuildingUI).popupRendering.upgrateButton.onClick();
        Engine.Run(120);
        Assert.Equal(2, stock(1));
        Assert.True(player.crystals < 101);
    }

    [Fact]
    public void TheTask19TutorialSendsItsOrderAndTheCarsRewardRaisesTheFarmLevel()
    {
        // The two units of product 1 are what the tutorial's order 2 needs, which makes it
        // ReadyForShipping.
        player.builder.barn.addProduct(1, 2);
        var map = openMap();
        Assert.True(BuilderTutorials.startTaskTutorial(TaskManager.Instance.getTaskById(19)));
        Engine.Run(120);
        OneOrder order = OrdersManager.Instance.getOrderStateById(2);
        Assert.Equal(OrderState.ReadyForShipping, order.state);

        var board = BuilderTutorialUtilities.getBuildingByType<OrdersBuilding>(map);
        tap(map, board);
        OrdersPopUp popUp = find<OrdersPopUp>();
        popUp.pointers[2].button.onClick();
        // Sending removes order 2, takes both units of product 1 and leaves a delivery reward on
        // the builder.
        popUp.sendOrderButton.onClick();
        Engine.Run(120);
        Assert.Null(player.builder.getOrder(2));
        Assert.Equal(0, stock(1));
        Assert.NotNull(player.builder.orderReward);
        Assert.Null(map.input.tutorialAllowClick);
        Assert.Null(OrdersPopUp.hookOnOrderSelected);
        Assert.False(OrdersPopUp.tutorialNoNewOrders);
        Assert.Null(Object.FindObjectOfType<OrdersPopUp>());

        // A second tap on the board opens the delivery pop-up, and collecting pays the order's
        // crystals and experience.
        tap(map, board);
        find<OrdersDeliveryPopUp>().collectButton.onClick();
        Engine.Run(300);
        Assert.Null(player.builder.orderReward);
        Assert.Equal(100 + order.crystals, player.crystals);
        Assert.Equal(order.experience, player.experience);

        // The order's experience reaches farm level 2: its pop-up follows, and closing it credits the level's crystals.
        find<FarmLevelUpPopUp>().okButton.onClick();
        // Level 2 adds 5 crystals, so the total goes from 100 + order to 105 + order.
        Engine.Run(60);
        Assert.Equal(2, FarmLevelManager.Instance.farmLevel);
        Assert.Equal(105 + order.crystals, player.crystals);
    }
}
