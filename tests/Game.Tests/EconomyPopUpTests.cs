/*
 * Drives the economy's pop-ups end to end on the running engine. Each test builds a game scene
 * with openScene or the map with openMap, starts a route or presses a button, then pumps frames
 * and finds and closes pop-ups with find and close from the base class. The outcome callbacks are
 * read as three states: null while the route still waits on a pop-up, and true or false once it
 * has decided. Every test starts from the base fixture's player with 100 coins and freshly
 * initialised singleton managers. With no server, payment routes end in a message pop-up and
 * credit nothing.
 */
namespace Game.Tests;

using System.Collections.Generic;
using Sources.Economics.Boosters;
using Sources.Economics.Boosters.Routes;
using Sources.Economics.Crystals.Routes;
using Sources.Economics.DailyBonus;
using Sources.Economics.Lives;
using Sources.Economics.PiggyEvent;
using Sources.Economics.PiggyEvent.Routes;
using Sources.Economics.Sales;
using Sources.Economics.Sales.Routes;
using Sources.Economics.Transactions;
using Sources.Economics.Transactions.Routes;
using Sources.GameEvents.BackendEvents;
using Sources.GameEvents.BonusCollection;
using Sources.PopUps.BuyBoosterPopUp;
using Sources.PopUps.CoinsPacksPopUp;
using Sources.PopUps.CrystalsPopUp;
using Sources.PopUps.DailyBonusPopUp;
using Sources.PopUps.LevelPopUp;
using Sources.PopUps.LivesPopUp;
using Sources.PopUps.PiggyEventPopUp;
using Sources.PopUps.SaleWithBoostersPopUp;
using Sources.PopUps.SaleWithCoinsPopUp;
using UnityEngine;
using Xunit;

// The economy's pop-ups as the map and the routes open them, and the refusals of the rules.
public class EconomyPopUpTests : EconomyTestBase
{
    /// <summary>
    /// Runs one loading task and pumps the engine until the executor's completion callback sets the
    /// flag. The test fails if RunUntil gives up after its limit of 300.
    /// </summary>
    private static void run(LoadingTask task)
    {
        bool done = false;
        LoadingTaskExecutor.execute(task, () => done = true);
        Assert.True(Engine.RunUntil(() => done, 300));
    }

    // The map as the loading tree leaves it; its launch routes are run by each test, one by one.
    private ChooseLevelScene openMap()
    {
        player.playerId = "economy-player";
        // The prefab task, the world holder, the task and builder managers and the scene load in
        // this order, one after the other, each finished before the next starts.
        run(LoadGame.getPrefabLoadingTask());
        run(Sources.World.Map.Viewer.WorldHolder.Instance.getLoadingTask());
        Sources.World.Tasks.TaskManager.Instance.init();
        Sources.Builder.BuilderManager.Instance.init();
        ChooseLevelScene map = null;
        // The empty customRoute takes the place of the route the scene would start once loaded,
        // and the second callback captures the loaded scene.
        run(ChooseLevelScene.getLoadingTask(new ChooseLevelScene.Params { customRoute = s => { } }, s => map = s));
        Engine.Run(2);
        return map;
    }

    [Fact]
    public void ShortOfCoinsTheLivesAndBoosterPopUpsOpenTheShopAndChargeNothing()
    {
        GameScene scene = openScene();
        // Five coins are less than either the refill or the booster price, so both purchases below
        // have to go through the coin shop.
        player.coins = 5;
        for (int i = 0; i < LifeManager.MAX_LIVES; i++)
            LifeManager.Instance.useLife();
        bool? started = null;
        scene.livesRoute.startUseLifeRoute(ok => started = ok);
        // The refill cannot be paid, so the coin shop opens on top of the lives pop-up instead of
        // charging anything.
        find<LivesPopUp>().refillButton.onClick();
        close(find<CoinsPacksPopUp>());

        Assert.NotNull(find<LivesPopUp>()); // back to the lives pop-up
        // Closing the shop does not end the lives route; the callback is decided only when the
        // lives pop-up itself closes.
        Assert.Null(started);
        Assert.Equal(0, LifeManager.Instance.lifeQuantity);
        close(find<LivesPopUp>());
        Assert.False(started);

        bool? bought = null;
        scene.buyBoosterRoute.startBuyBoosterRoute(Booster.Bomb, new BuyBoosterRoute.Params(RefererCategory.StartLevelPopUp), ok => bought = ok);
        // The booster's price button takes the same detour through the coin shop as the refill
        // did.
        find<BuyBoosterPopUp>().priceButton.onClick();
        close(find<CoinsPacksPopUp>());
        close(find<BuyBoosterPopUp>());

        Assert.False(bought);
        Assert.Equal(0, BoosterManager.Instance.getBoosterQuantity(Booster.Bomb));
        Assert.Equal(5, player.coins);
        // No coin use or booster action reached the server queue, so neither refused purchase left
        // a trace.
        Assert.Empty(queued());
    }

    [Fact]
    public void TheLevelPopUpBuysAMissingStartingBoosterSelectsItAndUsesItOnPlay()
    {
        ChooseLevelScene map = openMap();
        // A null stateId is read as the match-3 setup not having run yet in this process, so it is
        // initialised only once.
        if (CoreShuffleMatch3.stateId == null)
            Match3Config.init(); // the level's aims are read with the match-3 task types, registered at launch
        Assert.True(map.openLevelPopUp(10)); // a passed level (the data holds levels 1-10)
        var popUp = find<LevelPopUp>();
        // The first starting booster has no stock for this player, so clicking its button opens
        // the buy pop-up.
        Booster first = BoosterManager.Instance.getStartingBoosters()[0];

        popUp.startingBoosterPanel.boosterButtons[0].signalOnClick.Invoke(first);
        var buy = find<BuyBoosterPopUp>();
        buy.priceButton.onClick();
        Engine.Run(30);
        // The price button bought the pack at index 1 of the booster's price list. With 100 coins
        // and a pack costing, say, 30, the balance becomes 70.
        InnerProduct pack = BoosterManager.Instance.getBoosterPrice(first)[1].product;
        Assert.Equal(100 - pack.coinsPrice, player.coins);
        // The bought booster is selected in the panel automatically.
        Assert.Equal(new List<Booster> { first }, popUp.startingBoosterPanel.getSelectedBoosters());

        // Play takes one of the selected booster and one life.
        popUp.playButton.onClick();

        Assert.Equal(new List<Booster> { first }, popUp.selectedBoosters);
        Assert.Equal(new List<Booster> { first }, BoosterManager.Instance.getActiveBoosters());
        // The stock is the pack's amount less the one used on play: a pack of 3 leaves 2.
        Assert.Equal(pack.boosterBenefits[first] - 1, BoosterManager.Instance.getBoosterQuantity(first));
        Assert.Equal(LifeManager.MAX_LIVES - 1, LifeManager.Instance.lifeQuantity);
    }

    [Fact]
    public void AfterTheStarterPacksDaysTheMapOffersTheCoinsSaleOncePerItsInterval()
    {
        // The account is dated 11 days back so the starter pack no longer applies and the coins
        // sale can be offered instead.
        player.created = TimeUtilsMS.Now - TimeUtilsMS.daysToMs(11);
        ChooseLevelScene map = openMap();
        bool routed = false;

        // The first run shows the coins sale pop-up; the route's callback fires only after the
        // pop-up is closed.
        SalesRoute.miniRoute(map, new MiniRouteParams(), () => routed = true);
        var popUp = find<SaleWithCoinsPopUp>();
        Assert.Equal("110", popUp.coinsLabel.text);
        close(popUp);
        Assert.True(routed);

        routed = false;
        // A second run inside the sale's interval shows nothing, yet it still calls back, so the
        // map's launch sequence goes on.
        SalesRoute.miniRoute(map, new MiniRouteParams(), () => routed = true);
        Assert.True(routed);
        Assert.Null(find<SaleWithCoinsPopUp>());
    }

    [Fact]
    public void TheMapsSaleIconOpensTheSalePopUpAnOfflineBuyCreditsNothingAndTheIconGoesWhenTheSaleEnds()
    {
        ChooseLevelScene map = openMap();
        Assert.NotNull(map.saleIcon);

        map.saleIcon.GetComponent<GGButton>().onClick();
        // The common price button starts a real-money payment, which fails with no connection.
        find<SaleWithBoostersPopUp>().commonPriceButton.signalOnClick.Invoke();
        close(find<MessagePopUp>()); // offline: the payment route reports no internet
        Assert.Null(find<SaleWithBoostersPopUp>());
        // The balance is still the starting 100, so the failed payment credited nothing.
        Assert.Equal(100, player.coins);

        // Moving the end time to now makes getActiveSale return null on the very next call.
        SaleManager.Instance.getActiveSale().endTime = TimeUtilsMS.Now; // its hours pass
        Assert.Null(SaleManager.Instance.getActiveSale());
        // Two frames give the map time to remove its sale icon.
        Engine.Run(2);
        // Unity's == operator treats a destroyed object as null, which Assert.Null would not, so
        // the check uses the operator.
        Assert.True(map.saleIcon == null);
    }

    // The pop-up comes at the start, when the bank can be bought, when it is full, and not again within 5 minutes otherwise.
    [Fact]
    public void ThePiggyBankPopUpComesAtItsThresholdsAndARefusedBuyOutOffersItAgain()
    {
        ChooseLevelScene map = openMap();
        bool routed = false;
        // routed is reset before each run, so every assertion reads only the latest run's
        // callback.
        void route() { routed = false; PiggyEventRoute.miniRoute(map, new MiniRouteParams(), () => routed = true); }
        // The first run starts the piggy event and shows its pop-up.
        route();
        close(find<PiggyEventPopUp>());
        Assert.True(routed);
        Assert.True(PiggyEventManager.Instance.isPiggyEventActive());

        // Reaching ENOUGH_COINS shows the pop-up again; the run that follows straight away falls
        // within the 5-minute interval and shows nothing.
        player.piggyCoins = PiggyEventManager.ENOUGH_COINS;
        route();
        close(find<PiggyEventPopUp>());
        route();
        Assert.True(routed);
        Assert.Null(find<PiggyEventPopUp>());

        // A full bank shows the pop-up again, even though the interval has not passed since the
        // last one.
        player.piggyCoins = PiggyEventManager.MAXIMUM_COINS;
        route();
        var popUp = find<PiggyEventPopUp>();
        Assert.Equal(NumbersFormat.formatLongNumber(PiggyEventManager.MAXIMUM_COINS), popUp.coinsLabel.text);
        popUp.purchaseButton.onClick();
        close(find<MessagePopUp>()); // offline: the payment route reports no internet
        close(find<PiggyEventPopUp>());

        Assert.True(routed);
        Assert.Equal(100, player.coins);
        // The offline buy-out left no pending reward and did not change the coins.
        Assert.False(PiggyEventManager.Instance.hasValidPendingReward());
    }

    [Fact]
    public void ABoughtOutPiggyBankShowsItsCoinsFlyingThenPaysThemAndEnds()
    {
        // The event is started and marked as bought out before the map opens, so the finish route
        // finds it ready to pay.
        PiggyEventManager.Instance.startPiggyEvent();
        player.piggyCoins = PiggyEventManager.ENOUGH_COINS;
        player.piggyPass = 1; // the server counts the bought-out bank
        ChooseLevelScene map = openMap();
        bool routed = false;

        PiggyEventFinishRoute.miniRoute(map, new MiniRouteParams(), () => routed = true);

        // The limit of 1200 leaves room for the flying-coins animation to finish before the route
        // calls back.
        Assert.True(Engine.RunUntil(() => routed, 1200));
        // The payout equals the coins held in the bank, ENOUGH_COINS on top of the starting 100.
        Assert.Equal(100 + PiggyEventManager.ENOUGH_COINS, player.coins);
        Assert.False(PiggyEventManager.Instance.isPiggyEventActive());
        Assert.False(PiggyEventManager.Instance.hasValidPendingReward());
    }

    // The scene's gift opens with its (blank) open animation, then the gift pop-up gives the prize.
    [Fact]
    public void ThreeBonusLevelsWonTheBonusSceneOpensItsGiftAndGivesItsPrize()
    {
        openMap();
        // The event data carries a refill price, a refill duration and a single prize of 7 coins.
        var data = new BonusCollectionEventData { refillPrice = 30, refillDuration = TimeUtilsMS.hoursToMs(1), prizes = new List<BonusGift> { new BonusGift { coins = 7 } } };
        // The event started one second ago and lasts two days, so it is active when the managers
        // are updated with the current time.
        var e = new BackendEventData { id = 5, type = BackendEventsTypes.BonusCollection, startDate = TimeUtilsMS.Now - 1000, duration = TimeUtilsMS.daysToMs(2), data = data.toJSON() };
        BackendEventsManager.Instance.updateActiveEvents(new List<BackendEventData> { e }, TimeUtilsMS.Now, TimeUtilsMS.Now);
        BonusCollectionManager bonus = BonusCollectionManager.Instance;
        bonus.startEvent();
        // Each win is queued against the event's next level id at the moment it is added, so the
        // three wins move through successive levels.
        for (int level = 1; level <= 3; level++)
            Sources.Backend.PendingActions.ApiPendingActions.Instance.addAction(new Sources.GameEvents.BonusCollection.PendingActions.BonusCollectionLevelWin { eventId = 5, scoreData = new ScoreData { level = bonus.getNextLevelId(), score = 1 } });

        bonus.openBonusCollectionScene(new Sources.scenes.BonusCollectionScene.Params());
        Assert.True(Engine.RunUntil(() => Object.FindObjectOfType<Sources.PopUps.OpenGiftPopUp.OpenGiftPopUp>() != null, 1200));

        // The expected 110 is the starting 100, plus 3, plus the 7-coin prize. The same sum is
        // checked without the scene in EconomyTests.
        Assert.Equal(100 + 3 + 7, player.coins);
        // An id of 0 means no gift is left to open.
        Assert.Equal(0, bonus.getNextAvailableGiftId());
    }

    [Fact]
    public void TheMapsSettingsButtonOpensItsPanelWhoseButtonsAreWired()
    {
        ChooseLevelScene map = openMap();
        map.rightPanel.settingsButton.signalOnClick.Invoke();
        // Thirty frames give the panel time to open before its background node is checked.
        Engine.Run(30);
        Assert.True(map.rightPanel.backgroundNode.gameObject.activeSelf);

        map.rightPanel.settingsPanel.changeNameButton.signalOnClick.Invoke();
        Assert.NotNull(find<ChangePlayerNamePopUp>());
    }

    [Fact]
    public void TheBonusCollectionLivesPopUpRefillsTheEventsLivesForCoins()
    {
        var data = new BonusCollectionEventData { refillPrice = 30, refillDuration = TimeUtilsMS.hoursToMs(1) };
        var e = new BackendEventData { id = 5, type = BackendEventsTypes.BonusCollection, startDate = TimeUtilsMS.Now - 1000, duration = TimeUtilsMS.daysToMs(2), data = data.toJSON() };
        BackendEventsManager.Instance.updateActiveEvents(new List<BackendEventData> { e }, TimeUtilsMS.Now, TimeUtilsMS.Now);
        BonusCollectionManager.Instance.startEvent();
        // Three queued losses use up the event's own lives; the player's ordinary lives are not
        // involved.
        for (int i = 0; i < 3; i++)
            Sources.Backend.PendingActions.ApiPendingActions.Instance.addAction(new Sources.GameEvents.BonusCollection.PendingActions.BonusCollectionLevelLose { eventId = 5 });
        Assert.False(BonusCollectionManager.Instance.hasEnoughLives());
        GameScene scene = openScene();
        bool ended = false;

        Sources.GameEvents.BonusCollection.Routes.BonusCollectionLivesRoute.startBonusCollectionLivesRoute(scene, new Sources.scenes.BonusCollectionScene.Params(), () => ended = true);
        var popUp = find<Sources.PopUps.BonusCollectionLivesPopUp.BonusCollectionLivesPopUp>();
        // The refill is charged at the event's refillPrice of 30 and closes both the pop-up and
        // the route.
        popUp.refillButton.onClick();
        Engine.Run(30);

        Assert.True(ended);
        Assert.True(popUp == null);
        // The lives go back to 3, and 30 of the 100 coins are spent.
        Assert.Equal(3, BonusCollectionManager.Instance.getRemainingLives());
        Assert.Equal(100 - 30, player.coins);
    }

    [Fact]
    public void ShortOfCrystalsTheCrystalsShopOpensAndAnUnpaidPackLeavesThemShort()
    {
        GameScene scene = openScene();
        // Asking for exactly the three crystals the player holds succeeds at once, without any
        // shop.
        player.crystals = 3;
        bool? enough = null;
        EnsureEnoughCrystalsRoute.ensureEnough(3, new PurchaseReferer(RefererCategory.BuilderFactory), ok => enough = ok);
        Assert.True(enough);

        enough = null;
        // Asking for 10 crystals opens the crystals shop, because 3 are not enough.
        EnsureEnoughCrystalsRoute.ensureEnough(10, new PurchaseReferer(RefererCategory.BuilderFactory), ok => enough = ok);
        var shop = find<CrystalsPopUp>();
        shop.rows[0].priceButton.onClick();
        close(find<MessagePopUp>()); // offline: the payment route reports no internet
        // The route is still waiting while the shop is open; it decides false only when the shop
        // closes.
        Assert.Null(enough);
        close(find<CrystalsPopUp>()); // the shop again

        Assert.False(enough);
        Assert.Equal(3, player.crystals);
    }

    [Fact]
    public void TheCoinsShopListsItsOffersAndMoreOnDemandAndAnUnpaidRowLeavesTheCoins()
    {
        GameScene scene = openScene();
        bool? bought = null;
        scene.buyCoinsRoute.startBuyCoinsRoute(new Sources.Economics.Coins.Routes.BuyCoinsRoute.Params(RefererCategory.LevelScene), ok => bought = ok);
        var shop = find<CoinsPacksPopUp>();
        // These two helpers format the managers' offer quantities and read the matching row
        // labels, so the two can be compared as strings.
        string[] quantities(List<CoinsPurchase> offers) => offers.ConvertAll(o => NumbersFormat.formatLongNumber(o.quantity)).ToArray();
        string[] shown(List<CoinsPopUpOneRow> rows, int n) => rows.GetRange(0, n).ConvertAll(r => r.coinsQuantity.text).ToArray();

        // The front view shows the 3 selected coin offers and the 2 selected packs. More offers
        // switches to the scroll views, which hold 7 and 6 rows.
        Assert.Equal(quantities(PaymentsManager.Instance.getSelectedCoinsList()), shown(shop.coinsRowsNoScrollView, 3));
        Assert.Equal(quantities(PaymentsManager.Instance.getSelectedCoinsPacksList()), shown(shop.coinspacksRowsNoScrollView, 2));
        shop.moreOffersButton.onClick();
        Assert.Equal(quantities(PaymentsManager.Instance.getCoinsList(true)), shown(shop.coinsRowsScrollView, 7));
        Assert.Equal(quantities(PaymentsManager.Instance.getCoinsPacksList()), shown(shop.coinspacksRowsScrollView, 6));

        // The last coins row is at index 6; its unpaid purchase changes neither the route's result
        // nor the balance.
        shop.coinsRowsScrollView[6].priceButton.onClick();
        close(find<MessagePopUp>()); // offline: the payment route reports no internet
        Assert.Null(bought);
        close(find<CoinsPacksPopUp>()); // the shop again
        Assert.False(bought);
        Assert.Equal(100, player.coins);
    }

    [Fact]
    public void AConfirmedBoosterPurchaseShowsItsResultWindowAndARefusedOneItsFailure()
    {
        GameScene scene = openScene();
        // Index 1 of the Stripes purchases is the same pack position the other booster tests use.
        InnerProduct pack = ProductId_Inner.getBoosterPurhcases(Booster.Stripes)[1];
        bool? bought = null;
        // Without immediateTransaction the route shows a result window and waits: the callback
        // stays null until continue is pressed.
        scene.buyInnerProductRoute.startBuyInnerProductRoute(pack, new BuyInnerProductRoute.Params(RefererCategory.LevelScene), ok => bought = ok);
        var popUp = find<PurchasePopUp>();
        Assert.Null(bought);
        Assert.Equal(Translation._("Purchase successfully complited!"), popUp.purchaseStatusLabel.text);
        popUp.continueButton.onClick();
        Engine.Run(30);
        Assert.True(bought);
        Assert.True(popUp == null);
        Assert.Equal(3, BoosterManager.Instance.getBoosterQuantity(Booster.Stripes));

        // With only 5 coins the route goes through the coin shop, and closing the shop leads to
        // the failure window.
        int coins = player.coins = 5;
        bought = null;
        scene.buyInnerProductRoute.startBuyInnerProductRoute(pack, new BuyInnerProductRoute.Params(RefererCategory.LevelScene), ok => bought = ok);
        close(find<CoinsPacksPopUp>());
        popUp = find<PurchasePopUp>();
        Assert.Equal(Translation._("Purchase failed!"), popUp.purchaseStatusLabel.text);
        popUp.continueButton.onClick();
        Engine.Run(30);
        Assert.False(bought);
        Assert.Equal(coins, player.coins);
        Assert.Equal(3, BoosterManager.Instance.getBoosterQuantity(Booster.Stripes));
    }

    [Fact]
    public void TheDailyBonusWheelLandsOnTheManagersSectorAndCreditsItsGift()
    {
        // Setting isDailyBonus makes the map's wheel button usable.
        player.isDailyBonus = true;
        ChooseLevelScene map = openMap();
        map.wheelButton.onClick();
        var popUp = find<DailyBonusPopUp>();

        popUp.startButton.onClick();
        // The wheel button is hidden as soon as the spin starts.
        Assert.False(map.wheelButton.gameObject.activeSelf);
        Engine.Run(700); // the spin takes up to 9 s
        // The wheel background field is private, so reflection reads it to check the angle the
        // wheel stopped at.
        var background = (UTweenable)typeof(Wheel).GetField("wheelBackground", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(popUp.wheel);
        int sector = popUp.wheel.category;
        // The angle is brought into 0 to 360 even when it is negative, then divided into eight
        // 45-degree sectors. For example, -30 becomes 330, which is sector 7.
        Assert.Equal(sector, (int)(((background.getRotation() % 360) + 360) % 360 / 45));
        BonusGift gift = DailyBonusManager.Instance.getSectorGift(sector);

        // A second press of start collects the gift of the sector the wheel landed on and closes
        // the pop-up.
        popUp.startButton.onClick();
        Engine.Run(120);

        Assert.True(popUp == null);
        Assert.Equal(100 + gift.coins, player.coins);
        foreach (var b in gift.boosters)
            Assert.Equal(b.Value, BoosterManager.Instance.getBoosterQuantity(b.Key));
        Assert.False(DailyBonusManager.Instance.isDailyBonusTime());
    }
}
