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
using UnityEngine;
using Xunit;

// Issue 8: the farm builder through its managers, on a local player whose builder is unlocked (task 9 done).
public class BuilderTests : GameTestBase
{
    private readonly Player player;
    private readonly Rules rules;

    public BuilderTests()
    {
        SecuredKeyValue.init("builder-tests");
        Api.relogin();
        ApiPendingActions.Instance.init();
        player = new Player { crystals = 100, level = new List<int>(), created = TimeUtilsMS.Now, isLocalTime = true };
        foreach (int id in new[] { 9, 19, 114 })
            player.completedTasks.Add(new CompletedTask { taskId = id });
        Api.Instance.currentPlayer = player;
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
        Api.Instance.notifyPlayerUpdated();
    }

    private static GameScene openScene()
    {
        GameScene opened = null;
        bool done = false;
        LoadingTaskExecutor.execute(GameScene.getOpenSceneLoadingTask<GameScene>("GameScene", scene => opened = scene), () => done = true);
        Assert.True(Engine.RunUntil(() => done, 60));
        Engine.Run(2);
        return opened;
    }

    private static T find<T>() where T : Object
    {
        Engine.Run(10);
        return Object.FindObjectOfType<T>();
    }

    [Fact]
    public void TheBuildingsOpenTheirPopUps()
    {
        openScene();
        BarnRoute.showBarnPopUp(() => { });
        Assert.NotNull(find<BarnPopUp>());
        FactoryRoute.showFactoryPopUp(0, () => { });
        Assert.NotNull(find<FactoryPopUp>());
        AnimalHouseRoute.showAnimalHousePopUp(0, () => { });
        Assert.NotNull(find<AnimalHousePopUp>());
        OrdersRoute.showOrdersRoute(() => { });
        Assert.NotNull(find<OrdersPopUp>());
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
        FarmLevelRequiredRoute.ensureLevelReached(1, ok => reached = ok);
        Assert.True(reached);
        reached = null;
        FarmLevelRequiredRoute.ensureLevelReached(3, ok => reached = ok);
        FarmLevelRequiredPopUp gate = find<FarmLevelRequiredPopUp>();
        Assert.Null(reached);
        gate.blackOverlay.signalOnClick.Invoke();
        Engine.Run(30);
        Assert.False(reached);
    }

    // The map config that the game's first prefab holds, with empty sprite and hero dictionaries.
    private static void createMapConfig()
    {
        var holder = new GameObject("MapConfig");
        holder.SetActive(false);
        var heroes = holder.AddComponent<MapConfig_Heroes>();
        heroes.heroes = new PrefabDictionaryGameObject();
        heroes.objectsPrefab = new PrefabDictionaryGameObject();
        var config = holder.AddComponent<MapConfig>();
        foreach (var field in typeof(MapConfig).GetFields())
        {
            object viewer = field.GetValue(config);
            if (viewer == null || !field.FieldType.BaseType.IsGenericType)
                continue;
            var types = field.FieldType.BaseType.GetGenericArguments();
            var builder = new GameObject(field.Name).AddComponent(types[0]);
            types[0].GetField("dictionary").SetValue(builder, System.Activator.CreateInstance(types[1]));
            field.FieldType.GetField("prefab").SetValue(viewer, builder.gameObject);
        }
        var builderConfig = new GameObject("BuilderConfig").AddComponent<BuilderConfig>();
        builderConfig.barnProducts = builderConfig.gameObject.AddComponent<BarnProductConfig>();
        builderConfig.barnProducts.nodes = new List<BarnProductConfig.Node>();
        builderConfig.fieldConfig = builderConfig.gameObject.AddComponent<FieldConfig>();
        typeof(MapConfig).GetField("builderConfigGameObject", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(config, builderConfig.gameObject);
        MapConfig.Instance = null;
        holder.SetActive(true);
    }

    [Fact]
    public void TheFactoryAndCowshedTutorialsEndOnATapOfTheirBuilding()
    {
        createMapConfig();
        WorldHolder.Instance.loadWorld();
        TaskManager.Instance.init();
        bool opened = false;
        LoadingTaskExecutor.execute(ChooseLevelScene.getLoadingTask(new ChooseLevelScene.Params()), () => opened = true);
        Assert.True(Engine.RunUntil(() => opened, 600));
        Engine.Run(30);
        var map = ((ChooseLevelScene)GameScene.activeScene).worldRenderer;

        foreach (int taskId in new[] { 98, 114 })
        {
            Assert.True(BuilderTutorials.startTaskTutorial(TaskManager.Instance.getTaskById(taskId)));
            Engine.Run(120);
            Assert.NotNull(map.input.tutorialAllowClick);
            BuildingBase building = taskId == 98
                ? BuilderTutorialUtilities.getBuildingByType<FactoryBuilding>(map)
                : BuilderTutorialUtilities.getBuildingByType<AnimalHouseBuilding>(map);
            map.input.processClick(map.input._camera.WorldToScreenPoint(building.transform.position + Vector3.up * 0.1f));
            Engine.Run(60);
            Assert.Null(map.input.tutorialAllowClick);
            Assert.Null(FactoryBuilding.hookOnBuildingClick);
            Assert.Null(AnimalHouseBuilding.hookOnBuildingClick);
        }
        Assert.NotNull(Object.FindObjectOfType<FactoryPopUp>());
        Assert.NotNull(Object.FindObjectOfType<AnimalHousePopUp>());
    }

    [Fact]
    public void RulesLoadAndTheFieldsTickEachSecond()
    {
        bool loaded = false;
        LoadingTaskExecutor.execute(RulesManager.Instance.getLoadingTask(), () => loaded = true);
        Assert.True(Engine.RunUntil(() => loaded, 120));
        Assert.Equal(4, rules.config.totalFields);
        Assert.True(FieldsManager.Instance.getFieldState(1).isUnlocked);
        Assert.False(FieldsManager.Instance.getFieldState(2).isUnlocked);

        Assert.Equal(FieldStartGrowResult.Success, FieldsManager.Instance.startGrowing(0, product(1)));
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
        Assert.Equal(99, player.crystals);
        Assert.Equal(FieldStartGrowResult.FieldIsOccupied, FieldsManager.Instance.startGrowing(0, product(1)));
        Assert.Null(FieldsManager.Instance.collectFromField(0));

        player.builder.getField(0).time = TimeUtilsMS.Now - 200000;
        updated();
        Assert.Equal(FieldGrowingPhase.Medium, FieldsManager.Instance.getFieldState(0).growingPhase);
        player.builder.getField(0).time = TimeUtilsMS.Now - 301000;
        updated();
        Assert.Equal(FieldGrowingPhase.Finished, FieldsManager.Instance.getFieldState(0).growingPhase);
        Assert.Equal(2, FieldsManager.Instance.collectFromField(0).id);
        Assert.Equal(1, stock(2));
        Assert.Equal(2, player.experience);
        Assert.Equal(0, player.builder.getField(0).product);

        FieldsManager.Instance.startGrowing(1, product(1));
        Assert.NotNull(FieldsManager.Instance.speedUpField(1, 3));
        Assert.Equal(96, player.crystals);
        Assert.Equal(1, stock(1));
    }

    [Fact]
    public void FieldRulesRefuseLockedCropsShortCrystalsAndAFullBarn()
    {
        var states = FieldsManager.Instance.getAvaliableToGrowProducts();
        Assert.Equal(BarnProductUnlockState.State.Available, states.Find(s => s.product.id == 2).state);
        Assert.Equal(BarnProductUnlockState.State.Locked, states.Find(s => s.product.id == 3).state);

        player.crystals = 0;
        Assert.Equal(FieldStartGrowResult.NotEnoughResources, FieldsManager.Instance.startGrowing(0, product(2)));

        FieldsManager.Instance.startGrowing(0, product(1));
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
        Assert.True(BarnManager.Instance.sellProduct(product(1), 3));
        Assert.Equal(2, stock(1));
        Assert.Equal(103, player.crystals);
        Assert.False(BarnManager.Instance.sellProduct(product(1), 3));

        BarnCapacityInfo upgrade = BarnManager.Instance.getBarnUpgradeInfo();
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
    public void TheFactoryMakesAProductFromBoxToShelfToBarn()
    {
        Assert.Equal(-1, FactoryManager.Instance.addProductToBox(0, product(4)));
        player.builder.barn.addProduct(1, 4);
        Assert.Equal(0, FactoryManager.Instance.addProductToBox(0, product(4)));
        Assert.Equal(2, stock(1));
        Assert.True(FactoryManager.Instance.moveBoxFromQueueToActive(0));
        var active = FactoryManager.Instance.getActiveProductState(0);
        Assert.Equal(4, active.product.id);
        Assert.False(active.isFinished);

        Assert.False(FactoryManager.Instance.moveToShelf(0, 0, 0));
        Assert.True(FactoryManager.Instance.moveToShelf(0, 0, active.speedUpPrice));
        Assert.Equal(100 - active.speedUpPrice, player.crystals);
        Assert.Equal(4, FactoryManager.Instance.getShelfContent(0, 0).productInside.id);

        FactoryManager.Instance.moveToBarnFromShelf(0, 0);
        Assert.Equal(1, stock(4));
        Assert.Equal(4, player.experience);
        Assert.Null(FactoryManager.Instance.getShelfContent(0, 0).productInside);

        Assert.Equal(5, FactoryManager.Instance.getExtensionPrice(0, FactoryExtensionType.ExtendBoxes).purchasePrice);
        FactoryManager.Instance.buyExtension(0, FactoryExtensionType.ExtendBoxes);
        Assert.Equal(1, player.builder.getFactory(0).boxUpgrades);
        Assert.Equal(3, FactoryManager.Instance.getFactoryBoxes(0, 6).FindAll(b => b.isAvailable).Count);
    }

    [Fact]
    public void TheFactoryReplaysProductsFinishedWhileTheGameWasClosed()
    {
        player.builder.barn.addProduct(1, 6);
        FactoryManager.Instance.addProductToBox(0, product(4));
        FactoryManager.Instance.addProductToBox(0, product(4));
        FactoryManager.Instance.moveBoxFromQueueToActive(0);
        player.builder.getFactory(0).activeProductTime = TimeUtilsMS.Now - 3600000;

        FactoryManager.Instance.calculateFinishedProducts();

        PlayerFactory factory = player.builder.getFactory(0);
        Assert.Equal(new List<int> { 4, 4 }, factory.shelfContent);
        Assert.Equal(0, factory.activeProductId);
        Assert.Empty(factory.boxContent);
        Assert.Equal(100, player.crystals);
    }

    [Fact]
    public void AnAnimalIsFedCollectedSpedUpAndASlotBought()
    {
        AnimalHouseInfo cowshed = AnimalHouseManager.Instance.getAnimalHouseInfo(0);
        Assert.True(AnimalHouseManager.Instance.isBuildingUnlocked(0));
        AnimalHouseManager.Instance.startProducing(0, 0);
        Assert.Equal(AnimalHousePieceInfo.State.Free, AnimalHouseManager.Instance.getAnimalStates(0)[0].state);

        player.builder.barn.addProduct(1, 2);
        AnimalHouseManager.Instance.startProducing(0, 0);
        AnimalHouseManager.Instance.startProducing(0, 1);
        Assert.Equal(0, stock(1));
        var states = AnimalHouseManager.Instance.getAnimalStates(0);
        Assert.Equal(AnimalHousePieceInfo.State.Producing, states[0].state);
        Assert.Equal(AnimalHousePieceInfo.State.ForSale, states[2].state);

        Assert.True(AnimalHouseManager.Instance.collectProduct(cowshed, 0, 2));
        Assert.Equal(98, player.crystals);
        player.builder.getAnimalHouse(0).setAnimalTime(1, TimeUtilsMS.Now - cowshed.productionTime);
        Assert.Equal(AnimalHousePieceInfo.State.FinishedProducing, AnimalHouseManager.Instance.getAnimalStates(0)[1].state);
        Assert.True(AnimalHouseManager.Instance.collectProduct(cowshed, 1, 5));
        Assert.Equal(98, player.crystals);
        Assert.Equal(2, stock(9));
        Assert.Equal(6, player.experience);

        AnimalHouseManager.Instance.buyExtension(cowshed);
        Assert.Equal(88, player.crystals);
        Assert.Equal(AnimalHousePieceInfo.State.Free, AnimalHouseManager.Instance.getAnimalStates(0)[2].state);
        Assert.False(AnimalHouseManager.Instance.collectProduct(cowshed, 3, 0));
    }

    [Fact]
    public void OrdersAreGeneratedSentCollectedCancelledAndClosed()
    {
        Assert.True(OrdersManager.Instance.isOrdersUnlocked());
        List<OneOrder> created = OrdersManager.Instance.generateNewOrders();
        Assert.NotEmpty(created);
        OrdersManager.Instance.saveGeneratedOrders(created);
        List<OneOrder> orders = OrdersManager.Instance.getOrdersList();
        Assert.Equal(created.Count, orders.Count);

        OneOrder first = orders[0];
        Assert.Null(OrdersManager.Instance.sendOrder(first.orderId));
        foreach (var item in first.products)
            player.builder.barn.addProduct(item.productId, item.quantity);
        Assert.NotNull(OrdersManager.Instance.sendOrder(first.orderId));
        Assert.Null(player.builder.getOrder(first.orderId));
        Assert.Equal(0, BarnManager.Instance.getBarnTotalProducts());
        int crystals = player.crystals;
        OrdersManager.Instance.collectCarReward();
        Assert.Null(player.builder.orderReward);
        Assert.Equal(crystals + first.crystals, player.crystals);

        OneOrder second = orders[orders.Count - 1];
        OrdersManager.Instance.cancelOrder(second.orderId);
        OneOrder canceled = OrdersManager.Instance.getOrderStateById(second.orderId);
        Assert.Equal(OrderState.CanceledOrder, canceled.state);
        OrdersManager.Instance.closeExpiredOrders();
        Assert.NotNull(player.builder.getOrder(second.orderId));
        player.builder.getOrder(second.orderId).canceledTime -= rules.config.cancelOrderWaitTime;
        OrdersManager.Instance.closeExpiredOrders();
        Assert.Null(player.builder.getOrder(second.orderId));
    }

    [Fact]
    public void ACancelledOrderIsSpedUpForCrystals()
    {
        OrdersManager.Instance.saveGeneratedOrders(OrdersManager.Instance.generateNewOrders());
        OneOrder order = OrdersManager.Instance.getOrdersList()[0];
        OrdersManager.Instance.cancelOrder(order.orderId);
        int price = OrdersManager.Instance.getOrderStateById(order.orderId).speedUpPrice;
        Assert.True(price > 0);
        OrdersManager.Instance.speedUpCanceledOrder(order.orderId, price);
        Assert.Null(player.builder.getOrder(order.orderId));
        Assert.Equal(100 - price, player.crystals);
    }

    [Fact]
    public void TheFarmLevelRisesWithExperienceAndUnlocksProducts()
    {
        Assert.Equal(BarnProductUnlockState.State.Locked, FactoryManager.Instance.getAvailableFactoryProducts(0)[1].state);
        player.experience = 35;
        updated();
        Assert.True(FarmLevelManager.Instance.isTimeToLevelUp());
        Assert.True(FarmLevelManager.Instance.performLevelUp());
        Assert.Equal(3, FarmLevelManager.Instance.farmLevel);
        Assert.Equal(115, player.crystals);
        Assert.False(FarmLevelManager.Instance.isTimeToLevelUp());
        Assert.Equal(BarnProductUnlockState.State.Available, FactoryManager.Instance.getAvailableFactoryProducts(0)[1].state);
        Assert.True(FieldsManager.Instance.getFieldState(3).isUnlocked);
    }
}
