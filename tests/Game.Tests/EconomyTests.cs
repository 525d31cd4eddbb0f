/*
 * Holds the shared economy fixture and three sets of tests. EconomyTestBase sets up translations,
 * key-value storage, a local player and every economy manager, and gives the pop-up helpers find,
 * close and queued. EconomyTests calls the managers directly, with a scene where a route needs
 * one. EconomyPaymentTests signs in to the test server, reuses initEconomy and openScene from the
 * base, and buys real-money products through the payment route. TestStore signs receipts with its
 * own RSA key and checks them, and buyPaid hands both of these to the billing and the server.
 */
namespace Game.Tests;

using System.Collections.Generic;
using Sources.Backend.PendingActions;
using Sources.Economics.Boosters;
using Sources.Economics.Boosters.Routes;
using Sources.Economics.Coins;
using Sources.Economics.Coins.UI;
using Sources.Economics.DailyBonus;
using Sources.Economics.GrowUpEvent;
using Sources.Economics.Lives;
using Sources.Economics.Lives.Routes;
using Sources.Economics.PiggyEvent;
using Sources.Economics.Sales;
using Sources.Economics.Sales.Info;
using Sources.Economics.Transactions;
using Sources.Economics.Transactions.Routes;
using Sources.GameEvents.BackendEvents;
using Sources.GameEvents.BonusCollection;
using Sources.Platform.Ads;
using Sources.Platform.Ads.Routes;
using Sources.PopUps.BuyBoosterPopUp;
using Sources.PopUps.CoinsPacksPopUp;
using Sources.PopUps.LivesPopUp;
using UnityEngine;
using Xunit;

// A local player at level 20 (no server) with the economy managers started as the loading tree starts them.
public abstract class EconomyTestBase : GameTestBase
{
    /// <summary>
    /// This player is installed as Api's current player, and every test reads and changes it
    /// directly.
    /// </summary>
    protected Player player;

    /// <summary>
    /// Translation, secured storage, Api and the pending-action queue are reset before the player
    /// is built; the managers start only once the player is current.
    /// </summary>
    protected EconomyTestBase()
    {
        Translation.Instance.setSupportedLanguages(new List<string> { "en" });
        SecuredKeyValue.init("economy-tests");
        Api.relogin();
        ApiPendingActions.Instance.init();
        // Each test starts with 100 coins and an account created now that uses local time.
        player = new Player { coins = 100, level = new List<int>(), created = TimeUtilsMS.Now, isLocalTime = true };
        // Nineteen passed levels with a score of 10 each put the player's next level at 20.
        for (int i = 0; i < 19; i++)
            player.level.Add(10);
        Api.Instance.currentPlayer = player;
        initEconomy();
        // The weekend sale goes by the real day of the week; it is kept out by its pause after a (seeming) last run.
        KeyValue.writeLong("sale.lastEnd." + WeekendSaleInfo.SaleId, TimeUtilsMS.Now);
    }

    /// <summary>
    /// Reloads and then initialises every economy manager, after the backend events are cleared. It
    /// is static so EconomyPaymentTests can run it again after signing in.
    /// </summary>
    internal static void initEconomy()
    {
        PricelistManager.relogin();
        // The product table is set up only when the InApp_Coins5 product cannot yet be found, so
        // it is built once per process.
        if (ProductId.getInAppProduct(ProductId.InApp_Coins5) == null)
            ProductId.init();
        BackendEventsManager.Instance.removeAllActiveEvents();
        LifeManager.relogin(); CoinsManager.relogin(); BoosterManager.relogin(); PaymentsManager.relogin(); SaleManager.relogin();
        PiggyEventManager.relogin(); GrowUpEventManager.relogin(); DailyBonusManager.relogin(); BonusCollectionManager.relogin();
        LifeManager.Instance.init(); CoinsManager.Instance.init(); BoosterManager.Instance.init(); PaymentsManager.Instance.init(); SaleManager.Instance.init();
        PiggyEventManager.Instance.init(); GrowUpEventManager.Instance.init(); DailyBonusManager.Instance.init(); BonusCollectionManager.Instance.init();
    }

    /// <summary>
    /// Runs 5 frames first so a pop-up opened by the previous step exists, then returns the first
    /// object of that type, or null when there is none.
    /// </summary>
    protected static T find<T>() where T : Object
    {
        Engine.Run(5);
        return Object.FindObjectOfType<T>();
    }

    /// <summary>
    /// Clicking the black overlay closes the pop-up, and the 30 frames let its closing run to the
    /// end.
    /// </summary>
    internal static void close(PopUp popUp)
    {
        popUp.blackOverlay.signalOnClick.Invoke();
        Engine.Run(30);
    }

    /// <summary>
    /// Hands over the actions queued for the server, so tests can count them by type.
    /// </summary>
    protected static List<PendingAction> queued()
    {
        return ApiPendingActions.Instance.takePendingActions();
    }
}

// The economy managers through their routes and pop-ups.
public class EconomyTests : EconomyTestBase
{

    [Fact]
    public void CoinsBuyAnInnerProductAndShortCoinsOpenTheShopInstead()
    {
        GameScene scene = openScene();
        InnerProduct pack = ProductId_Inner.getBoosterPurhcases(Booster.Bomb)[1];
        // immediateTransaction makes the route decide at once, without a result window, so bought
        // is already set when the call returns.
        var args = new BuyInnerProductRoute.Params(RefererCategory.LevelScene) { immediateTransaction = true };
        bool? bought = null;

        scene.buyInnerProductRoute.startBuyInnerProductRoute(pack, args, ok => bought = ok);

        Assert.True(bought);
        Assert.Equal(100 - pack.coinsPrice, player.coins);
        // The bought pack holds 3 Bombs.
        Assert.Equal(3, BoosterManager.Instance.getBoosterQuantity(Booster.Bomb));

        player.coins = 5;
        bought = null;
        // The same pack with 5 coins opens the coin shop instead, and closing the shop refuses the
        // purchase.
        scene.buyInnerProductRoute.startBuyInnerProductRoute(pack, args, ok => bought = ok);
        var shop = find<CoinsPacksPopUp>();
        Assert.NotNull(shop);
        close(shop);

        Assert.False(bought);
        Assert.Equal(5, player.coins);
        Assert.Equal(3, BoosterManager.Instance.getBoosterQuantity(Booster.Bomb));
        // Only the first, paid purchase queued a BuyInnerProductAction.
        Assert.Single(queued(), a => a is Sources.Economics.Transactions.PendingActions.BuyInnerProductAction);
    }

    [Fact]
    public void LivesRunOutAndTheRefillTimerGivesThemBack()
    {
        LifeManager lives = LifeManager.Instance;
        for (int i = 0; i < LifeManager.MAX_LIVES; i++)
            Assert.True(lives.useLife());

        // Once the lives are spent, useLife refuses, and the refill timer shows between 1 and
        // REFILL_TIME still to wait.
        Assert.False(lives.useLife());
        Assert.False(lives.canStartLevel());
        Assert.InRange(lives.timeToNext, 1, LifeManager.REFILL_TIME);

        // The game comes back one refill period and a bit later.
        KeyValue.writeLong("lives.refillStart", TimeUtilsMS.Now - LifeManager.REFILL_TIME - 1000);
        // Reloading the manager makes it read the refill start back from storage and count the
        // refill periods that have passed.
        LifeManager.relogin();
        LifeManager.Instance.init();
        // One full period has passed, so one life has come back; returnLife then adds a second.
        Assert.Equal(1, LifeManager.Instance.lifeQuantity);
        LifeManager.Instance.returnLife();
        Assert.Equal(2, LifeManager.Instance.lifeQuantity);
    }

    [Fact]
    public void WithoutLivesTheLivesPopUpRefillsForCoinsAndTheLevelStarts()
    {
        GameScene scene = openScene();
        for (int i = 0; i < LifeManager.MAX_LIVES; i++)
            LifeManager.Instance.useLife();
        bool? started = null;

        scene.livesRoute.startUseLifeRoute(ok => started = ok);
        var popUp = find<LivesPopUp>();
        // The refill is triggered through the pop-up's signal, and hide then ends the route as a
        // close would.
        popUp.signalRefillLivesClick.Invoke();
        popUp.hide();
        Engine.Run(30);

        Assert.True(started);
        // The refill fills the lives and starting the level takes one, which leaves MAX_LIVES - 1.
        // The coins drop by the full-refill price.
        Assert.Equal(LifeManager.MAX_LIVES - 1, LifeManager.Instance.lifeQuantity);
        Assert.Equal(100 - ProductId_Inner.RefillLivesFull.coinsPrice, player.coins);
    }

    // The video plays for its length on the frame loop, then the route goes on.
    [Fact]
    public void WithoutLivesTheLivesPopUpsVideoGivesALifeAndTheLevelStarts()
    {
        // Rewarded ads must be set up before the lives pop-up can offer a video.
        RewardedAds.Instance.init(GameConfig.IronSourceId);
        GameScene scene = openScene();
        for (int i = 0; i < LifeManager.MAX_LIVES; i++)
            LifeManager.Instance.useLife();
        bool? started = null;
        scene.livesRoute.startUseLifeRoute(ok => started = ok);

        find<LivesPopUp>().rewardButton.onClick();
        Engine.Run(60);
        // Sixty frames in, the video is still playing and the route has not decided.
        Assert.Null(started);
        Assert.True(Engine.RunUntil(() => started != null, 1200));

        Assert.True(started);
        Assert.Equal(0, LifeManager.Instance.lifeQuantity); // the life the video gave starts the level
        Assert.Equal(100, player.coins);
    }

    [Fact]
    public void AWatchedVideoGivesCoinsAndShowsThem()
    {
        RewardedAds.Instance.init(GameConfig.IronSourceId);
        GameScene scene = openScene();
        bool ended = false;
        RewardedVideoMiniRoute.startRewardedVideoRoute(scene, () => ended = true);
        Sources.PopUps.RewardedVideoPopUp.RewardedVideoPopUp popUp = null;
        // The condition stores the found pop-up in popUp, so it can be used after the wait.
        Assert.True(Engine.RunUntil(() => (popUp = Object.FindObjectOfType<Sources.PopUps.RewardedVideoPopUp.RewardedVideoPopUp>()) != null, 1200));

        // The reward is credited before the collect button is pressed, and the pop-up shows it as
        // "+" and the amount.
        Assert.Equal(100 + RewardedVideoMiniRoute.RewardCoins, player.coins);
        Assert.Equal("+" + RewardedVideoMiniRoute.RewardCoins, popUp.coinsLabel.text);
        Engine.Run(30);
        popUp.buttonCollect.signalOnClick.Invoke();
        Assert.True(Engine.RunUntil(() => ended, 120));
    }

    [Fact]
    public void FreeUnlimitedLivesComeAfterThreeDaysAwayAndMakeStartingFree()
    {
        // A launch one hour ago gives nothing; 73 hours is more than three days, which qualifies.
        player.previousLaunch = TimeUtilsMS.Now - TimeUtilsMS.hoursToMs(1);
        Assert.False(FreeULivesRoute.isTimeForULives());
        player.previousLaunch = TimeUtilsMS.Now - TimeUtilsMS.hoursToMs(73);
        // The start time of the last unlimited lives is also set 73 hours back, together with the
        // previous launch.
        player.unlimitedLifesStartTime = TimeUtilsMS.Now - TimeUtilsMS.hoursToMs(73);
        Assert.True(FreeULivesRoute.isTimeForULives());

        GameScene scene = openScene();
        bool ended = false;
        FreeULivesRoute.startULivesRoute(scene, () => ended = true);
        close(find<MessagePopUp>());

        Assert.True(ended);
        Assert.True(LifeManager.Instance.isUnlimitedLives());
        // With unlimited lives, starting a level still succeeds but leaves the count at MAX_LIVES.
        Assert.True(LifeManager.Instance.useLife());
        Assert.Equal(LifeManager.MAX_LIVES, LifeManager.Instance.lifeQuantity);
        Assert.False(FreeULivesRoute.isTimeForULives());
    }

    [Fact]
    public void BoughtBoostersAreChargedOnceChosenAndMissingOnesOpenTheShop()
    {
        GameScene scene = openScene();
        bool? bought = null;
        scene.buyBoosterRoute.startBuyBoosterRoute(Booster.Start_Super, new BuyBoosterRoute.Params(RefererCategory.StartLevelPopUp), ok => bought = ok);
        var popUp = find<BuyBoosterPopUp>();
        // The buy pop-up's signal is handed the pack at index 1 of Start_Super's price list, which
        // gives 3 of the booster.
        popUp.signalBoosterClick.Invoke(BoosterManager.Instance.getBoosterPrice(Booster.Start_Super)[1].product);
        popUp.hide();
        Engine.Run(30);
        Assert.True(bought);
        Assert.Equal(3, BoosterManager.Instance.getBoosterQuantity(Booster.Start_Super));

        BoosterManager boosters = BoosterManager.Instance;
        // A request that includes Start_Moves5, which the player does not own, uses nothing at
        // all: the Start_Super count stays at 3.
        Assert.False(boosters.useMultipleBoosters(new List<Booster> { Booster.Start_Super, Booster.Start_Moves5 }));
        Assert.Equal(3, boosters.getBoosterQuantity(Booster.Start_Super));
        Assert.True(boosters.useMultipleBoosters(new List<Booster> { Booster.Start_Super }));
        Assert.Equal(2, boosters.getBoosterQuantity(Booster.Start_Super));

        Booster asked = Booster.Start_Super;
        // The listener records which booster the manager asks to buy; the initial value is a
        // different booster, so the assertion proves the signal fired.
        boosters.signalInitiateBoosterBuyPopUp.AddListener(b => asked = b);
        boosters.onBoosterClick(Booster.Bomb, true, true);
        Assert.Equal(Booster.Bomb, asked);

        // Bomb's next use is made unlimited; the Start_Super decrement after it takes the count
        // from 2 to 1.
        boosters.makeNextBoosterUnlimited(true, Booster.Bomb);
        boosters.decrementBooster(Booster.Bomb);
        boosters.decrementBooster(Booster.Start_Super);
        Assert.Equal(1, boosters.getBoosterQuantity(Booster.Start_Super));
        // The count of 2 is taken over every UseBoosterAction queued since the test began.
        Assert.Equal(2, queued().FindAll(a => a is Sources.Economics.Boosters.PendingActions.UseBoosterAction).Count);
    }

    [Fact]
    public void ANewPlayerGetsTheStarterPackWithItsPopUpEveryThreeHours()
    {
        // Adding empty scores moves the next level up to GameStory's starter-pack pop-up level,
        // which brings up the starter pack as the active sale.
        player.level.AddRange(new int[GameStory.StarterPack_PopUp_MinNextLevel - LevelManager.Instance.playerNextLevel]);
        Sale sale = SaleManager.Instance.getActiveSale();

        Assert.Equal(StarterPackInfo.SaleId, sale.info.getSaleId());
        // The sale ends six hours after it starts; one minute of slack allows for the time the
        // test itself takes.
        Assert.InRange(sale.endTime - TimeUtilsMS.Now, TimeUtilsMS.hoursToMs(6) - 60000, TimeUtilsMS.hoursToMs(6));
        Assert.True(SaleManager.Instance.isTimeToShowPopUp(sale));
        // Recording the pop-up makes the next check refuse until its interval has passed.
        SaleManager.Instance.commitSaleInfoLastPopUp(sale);
        Assert.False(SaleManager.Instance.isTimeToShowPopUp(sale));
    }

    [Fact]
    public void AnEndedSaleWaitsItsPause()
    {
        Assert.NotNull(SaleManager.Instance.getActiveSale());
        // A stored end time in the past makes the reloaded manager find an expired sale.
        KeyValue.writeLong("sale.active.end", TimeUtilsMS.Now - 1);
        SaleManager.relogin();
        SaleManager.Instance.init();
        bool finished = false;
        // The listener is attached only after init, so the ending can be noticed no earlier than
        // the getActiveSale call that follows.
        SaleManager.Instance.saleFinished.AddListener(() => finished = true);

        Assert.Null(SaleManager.Instance.getActiveSale());
        Assert.True(finished);
        // The end time is recorded for the starter pack; this is the pause a new sale of the same
        // id waits out.
        Assert.NotEqual(0, SaleManager.Instance.timeOfTheLastSaleEnd(StarterPackInfo.SaleId));
    }

    [Fact]
    public void PiggyBankFillsFromWonLevelsUpToItsMaximumAndPaysOutWhenBought()
    {
        PiggyEventManager piggy = PiggyEventManager.Instance;
        Assert.True(piggy.canStartPiggyEvent());
        piggy.startPiggyEvent();
        Assert.True(piggy.isPiggyEventActive());

        piggy.onLevelStart();
        // Scoring the next level with the bank's generated coins adds COINS_PER_LEVEL to the bank.
        ApiLevel.Instance.setLevelScore(LevelManager.Instance.playerNextLevel, 10, piggy.getGeneratedPiggyCoinsForLevel());
        Assert.Equal(PiggyEventManager.COINS_PER_LEVEL, piggy.piggyCoins);

        // With only 10 coins of room left, the coins generated for a level are capped at 10.
        player.piggyCoins = PiggyEventManager.MAXIMUM_COINS - 10;
        piggy.onLevelStart();
        Assert.Equal(10, piggy.getGeneratedPiggyCoinsForLevel());
        player.piggyCoins = PiggyEventManager.MAXIMUM_COINS;
        Assert.True(piggy.hasMaximumPiggyCoins());

        int coins = player.coins;
        // Without a bought-out bank (piggyPass 0), finishing pays nothing.
        piggy.finishPiggyEvent();
        Assert.Equal(coins, player.coins);
        player.piggyPass = 1; // the server counts the bought-out bank
        bool finished = false;
        piggy.signalOnPiggyEventFinished.AddListener(() => finished = true);
        piggy.finishPiggyEvent();

        Assert.True(finished);
        // Once the bank is counted as bought out, finishing pays all MAXIMUM_COINS, raises the
        // finished signal and ends the event.
        Assert.Equal(coins + PiggyEventManager.MAXIMUM_COINS, player.coins);
        Assert.False(piggy.isPiggyEventActive());
        Assert.False(piggy.hasValidPendingReward());
    }

    [Fact]
    public void GrowUpEventGivesItsGiftAtTheFourthLevelOnce()
    {
        GrowUpEventManager growUp = GrowUpEventManager.Instance;
        // Reaching GROW_UP_EVENT_MIN_NEXT_LEVEL lets the event start; three more levels are not
        // enough for the gift.
        player.level.AddRange(new int[GameStory.GROW_UP_EVENT_MIN_NEXT_LEVEL - LevelManager.Instance.playerNextLevel]);
        Assert.True(growUp.canStartGrowUpEvent());
        growUp.startGrowUpEvent();
        Assert.True(growUp.isGrowUpEventNow());
        player.level.AddRange(new int[3]);
        Assert.False(growUp.isGiftTime());

        // The fourth level after the start makes it gift time, and gift 4 is the one recorded as
        // received.
        player.level.Add(10);
        Assert.True(growUp.isGiftTime());
        int number = growUp.getGiftNumber();
        growUp.scoreUpGrowUpEventGift(growUp.getGrowUpEventGift(number), growUp.getGiftLevel());

        Assert.True(growUp.hasBeenGiftReceived(4));
        Assert.False(growUp.isGiftTime());
        // The gift turns on unlimited lives, and the event cannot be started again.
        Assert.True(LifeManager.Instance.isUnlimitedLives());
        Assert.False(growUp.canStartGrowUpEvent());
    }

    [Fact]
    public void DailyBonusCreditsTheWheelSectorGiftOncePerDay()
    {
        DailyBonusManager daily = DailyBonusManager.Instance;
        // It is not bonus time until the player's isDailyBonus flag is set.
        Assert.False(daily.isDailyBonusTime());
        player.isDailyBonus = true;
        BonusGift gift = daily.getSectorGift(daily.getDailyBonusSector());

        daily.getDailyBonusReward(gift);
        // The second claim changes nothing: coins and boosters reflect a single credit.
        daily.getDailyBonusReward(gift);

        Assert.Equal(100 + gift.coins, player.coins);
        foreach (var b in gift.boosters)
            Assert.Equal(b.Value, BoosterManager.Instance.getBoosterQuantity(b.Key));
        // Lives are unlimited exactly when the gift carries an unlimited-lives time.
        Assert.Equal(gift.unlimitedLivesTime > 0, LifeManager.Instance.isUnlimitedLives());
        Assert.False(daily.isDailyBonusTime());
        Assert.NotEqual(0, daily.dailyBonusTimeUsage);
    }

    [Fact]
    public void BonusCollectionEventPlaysItsLevelsOpensGiftsAndRefillsLives()
    {
        var data = new BonusCollectionEventData { refillPrice = 30, refillDuration = TimeUtilsMS.hoursToMs(1), prizes = new List<BonusGift> { new BonusGift { coins = 7 } } };
        var e = new BackendEventData { id = 5, type = BackendEventsTypes.BonusCollection, startDate = TimeUtilsMS.Now - 1000, duration = TimeUtilsMS.daysToMs(2), data = data.toJSON() };
        BackendEventsManager.Instance.updateActiveEvents(new List<BackendEventData> { e }, TimeUtilsMS.Now, TimeUtilsMS.Now);
        BonusCollectionManager bonus = BonusCollectionManager.Instance;
        Assert.True(bonus.canStartEvent());
        bonus.startEvent();
        Assert.True(bonus.isEventActive());
        // A new event starts with 3 lives.
        Assert.Equal(3, bonus.getRemainingLives());

        for (int level = 1; level <= 3; level++)
            ApiPendingActions.Instance.addAction(new Sources.GameEvents.BonusCollection.PendingActions.BonusCollectionLevelWin { eventId = 5, scoreData = new ScoreData { level = bonus.getNextLevelId(), score = 1 } });
        // Three wins make gift 1 available, and using it brings the coins to 110.
        Assert.Equal(1, bonus.getNextAvailableGiftId());
        bonus.useGift(1);
        Assert.Equal(100 + 3 + 7, player.coins);
        Assert.Equal(0, bonus.getNextAvailableGiftId());

        for (int i = 0; i < 3; i++)
            ApiPendingActions.Instance.addAction(new Sources.GameEvents.BonusCollection.PendingActions.BonusCollectionLevelLose { eventId = 5 });
        Assert.False(bonus.hasEnoughLives());
        // After three losses the next level id is back at 1.
        Assert.Equal(1, bonus.getNextLevelId());
        // refillIfCan refuses here, so refillForCoins charges the refillPrice of 30 and restores 3
        // lives.
        Assert.False(bonus.refillIfCan());
        bonus.refillForCoins();
        Assert.Equal(3, bonus.getRemainingLives());
        Assert.Equal(100 + 3 + 7 - 30, player.coins);
    }

    // Each offer (and the starter-booster hint) opens at the next level that GameStory names for it, and not one
    // level before; the free +5 moves lesson ends after its GameStory level.
    [Fact]
    public void EachOfferStartsAtTheLevelGameStoryNames()
    {
        // An active bonus collection event with empty data, so its level gate can be tested.
        var e = new BackendEventData { id = 5, type = BackendEventsTypes.BonusCollection, startDate = TimeUtilsMS.Now - 1000, duration = TimeUtilsMS.daysToMs(2), data = new JSONObject() };
        BackendEventsManager.Instance.updateActiveEvents(new List<BackendEventData> { e }, TimeUtilsMS.Now, TimeUtilsMS.Now);
        player.isDailyBonus = true;
        player.boosters = new List<int>(new[] { 1, 1, 1, 1, 1, 1, 1, 1 });
        bool starterPackStartsWhenNoSaleRuns()
        {
            KeyValue.writeString("sale.active.id", string.Empty); // the general sales, open from ALLOW_SALE_NEXT_LEVEL, would hold the one sale slot
            SaleManager.relogin();
            SaleManager.Instance.init();
            return SaleManager.Instance.isSaleActive(StarterPackInfo.SaleId);
        }
        // Each entry pairs an offer with the GameStory level that opens it and the check that
        // tells whether it is open.
        var offers = new (string name, int level, System.Func<bool> open)[]
        {
            ("sales", GameStory.ALLOW_SALE_NEXT_LEVEL, SaleManager.Instance.levelIsAppropriate),
            ("daily bonus", GameStory.DailyBonus_MinNextLevel, DailyBonusManager.Instance.isDailyBonusTime),
            ("starter pack sticker", GameStory.StarterPack_Sticker_MinNextLevel, starterPackStartsWhenNoSaleRuns),
            ("send lives", GameStory.SendLives_MinNextLevel, () => Sources.Platform.Social.RequestsManager.Instance.canSendRequest(Sources.Platform.Social.Requests.RequestType.SendLives, "friend")),
            ("piggy bank", GameStory.PIGGY_EVENT_MIN_NEXT_LEVEL, PiggyEventManager.Instance.canStartPiggyEvent),
            ("bonus collection", GameStory.BONUS_COLLECTION_EVENT_MIN_LEVEL, BonusCollectionManager.Instance.canStartEvent),
            ("starter pack pop-up", GameStory.StarterPack_PopUp_MinNextLevel, () => SaleManager.Instance.isTimeToShowPopUp(SaleManager.Instance.getActiveSale())),
            ("starter booster hint", GameStory.STARTER_BOOSTER_HINT_MIN_LEVEL, BoosterManager.Instance.shouldShowStarterBoosterHint),
            ("grow-up event", GameStory.GROW_UP_EVENT_MIN_NEXT_LEVEL, GrowUpEventManager.Instance.canStartGrowUpEvent),
        };
        foreach (var (name, level, open) in offers)
        {
            // level - 2 passed levels put the next level one short of the named level. For a level
            // of 5 that is 3 entries, so the next level is 4 and the check fails; one more entry
            // makes it 5 and the check passes.
            player.level = new List<int>(new int[level - 2]);
            Assert.False(open(), name + " before level " + level);
            player.level.Add(10);
            Assert.True(open(), name + " at level " + level);
        }
        // MAX_LEVEL_FOR_PLUS5MOVES_TUTORIAL - 1 passed levels make that level the next one, where
        // the lesson still shows; one more passes it and the lesson ends.
        player.level = new List<int>(new int[GameStory.MAX_LEVEL_FOR_PLUS5MOVES_TUTORIAL - 1]);
        Assert.True(PaymentsManager.Instance.canShowPlus5MovesTutorial());
        player.level.Add(10);
        Assert.False(PaymentsManager.Instance.canShowPlus5MovesTutorial());
    }

    [Fact]
    public void CoinsLabelFollowsThePlayersCoins()
    {
        // The widget gets a UILabel on its own object, and two frames let it show the balance for
        // the first time.
        var widget = new GameObject("coins").AddComponent<CoinsQuantityAutoupdate>();
        widget.coinsLabel = widget.gameObject.AddComponent<UILabel>();
        Engine.Run(2);
        Assert.Equal(NumbersFormat.formatLongNumber(100), widget.coinsLabel.text);

        ApiPendingActions.Instance.addAction(new Sources.Economics.Coins.PendingActions.UseCoinsAction { coins = 40 });

        // The label changes as soon as the coins action is added, with no frames run in between.
        Assert.Equal(NumbersFormat.formatLongNumber(60), widget.coinsLabel.text);
    }
}

// Real-money purchases against the game-server stand-in and the billing stand-in.
public class EconomyPaymentTests : ServerTestBase
{
    private int coinsBefore;

    /// <summary>
    /// Signs in and records the server's balance, then restarts the economy for that player and
    /// starts the payment route. onTheWay runs while the route is still pending, to work its
    /// pop-ups, and the method then waits until the route decides.
    /// </summary>
    private bool? buy(string productId, System.Action onTheWay = null)
    {
        Assert.True(signIn());
        coinsBefore = Api.Instance.currentPlayer.coins;
        EconomyTests.initEconomy();
        GameScene scene = EconomyTests.openScene();
        bool? paid = null;
        scene.paymentRoute.startPaymentRoute(new PaymentRoute.Params(RefererCategory.ChooseLevelScene) { product = ProductId.getInAppProduct(productId) }, ok => paid = ok);
        onTheWay?.Invoke();
        wait(() => paid != null);
        return paid;
    }

    // The store pays (TestStore); the server checks the receipt with the store's key unless told not to.
    private bool? buyPaid(string productId, System.Action onTheWay = null, bool serverChecks = true)
    {
        // The billing gets TestStore's receipt maker and the server gets TestStore's check, unless
        // serverChecks is false. The finally block clears the receipt maker even when the buy
        // throws.
        UnityEngine.Purchasing.StandInBilling.ReceiptFromTests = TestStore.receipt;
        server.receiptCheck = serverChecks ? TestStore.check : null;
        try
        {
            return buy(productId, onTheWay);
        }
        finally
        {
            UnityEngine.Purchasing.StandInBilling.ReceiptFromTests = null;
        }
    }

    [Fact]
    public void RealMoneyPurchaseEndsUnpaidAndCreditsNothing()
    {
        // Without a receipt the route ends false, and the server records no payment and no piggy
        // pass.
        Assert.False(buy(ProductId.InApp_PiggyBank));
        Assert.Empty(serverPlayer(server).paymentHistory);
        Assert.Equal(0, serverPlayer(server).piggyPass);
    }

    [Fact]
    public void AReceiptTheServerCannotVerifyIsRefusedAndTheFailedPurchaseIsShown()
    {
        PurchasePopUp popUp = null;
        Assert.False(buyPaid(ProductId.InApp_Coins5, () =>
        {
            // The failure window must show before continue is pressed, or the route does not end.
            Assert.True(wait(() => (popUp = Object.FindObjectOfType<PurchasePopUp>()) != null));
            Assert.Equal("Purchase failed!", popUp.purchaseStatusLabel.text);
            popUp.continueButton.onClick();
        }, false));
        Assert.Empty(serverPlayer(server).paymentHistory);
        Assert.Equal(coinsBefore, serverPlayer(server).coins);
    }

    [Fact]
    public void APaidCoinsPackShowsItsResultWindowWhoseCoinsFlyIntoTheCounter()
    {
        PurchasePopUp popUp = null;
        Assert.True(buyPaid(ProductId.InApp_Coins5, () =>
        {
            wait(() => (popUp = Object.FindObjectOfType<PurchasePopUp>()) != null);
            popUp.continueButton.onClick(); // the coins fly, then the window closes
        }));
        Engine.Run(60);
        Assert.True(popUp == null);
        // The client and the server both end 55 coins above the balance at sign-in, with one
        // recorded payment and nothing still pending.
        Assert.Equal(coinsBefore + 55, Api.Instance.currentPlayer.coins);
        Assert.Equal(coinsBefore + 55, serverPlayer(server).coins);
        Assert.Single(serverPlayer(server).paymentHistory);
        Assert.Empty(serverPlayer(server).pendingPayments);
    }
}

// The store's side of a paid purchase, in test code only: it signs each order it takes with its own key
// (SHA1 with RSA, as a store signs), and its check passes only a receipt of that key for that product.
internal static class TestStore
{
    /// <summary>
    /// One 2048-bit key per process, used both to sign and to verify, so only receipts made by
    /// receipt pass check.
    /// </summary>
    private static readonly System.Security.Cryptography.RSA key = System.Security.Cryptography.RSA.Create(2048);

    /// <summary>
    /// Builds an order with a fresh id, the product's store-specific id and the payload, and signs
    /// its UTF-8 JSON text with SHA1 and PKCS#1 v1.5. It then wraps the order text and its base64
    /// signature, and puts them in an outer receipt whose TransactionID is the same id.
    /// </summary>
    internal static string receipt(UnityEngine.Purchasing.Product product, string payload)
    {
        string id = System.Guid.NewGuid().ToString("N");
        var order = new JSONObject();
        order.set("orderId", id);
        order.set("productId", product.definition.storeSpecificId);
        order.set("developerPayload", payload);
        byte[] signature = key.SignData(System.Text.Encoding.UTF8.GetBytes(order.ToString()), System.Security.Cryptography.HashAlgorithmName.SHA1,
            System.Security.Cryptography.RSASignaturePadding.Pkcs1);
        var signed = new JSONObject();
        signed.set("json", order.ToString());
        signed.set("signature", System.Convert.ToBase64String(signature));
        var receipt = new JSONObject();
        receipt.set("Store", "GooglePlay");
        receipt.set("TransactionID", id);
        receipt.set("Payload", signed.ToString());
        return receipt.ToString();
    }

    // The transaction as the client sends it: "google2::signature::json".
    internal static bool check(string productId, string transactionId)
    {
        // The split stops at three parts, so a "::" inside the JSON stays in the last part. The
        // prefix is checked, then the JSON's productId, then the signature over that exact JSON
        // text; && skips parsing when a part is missing.
        string[] parts = transactionId.Split("::", 3);
        return parts.Length == 3 && parts[0] == "google2" && new JSONObject(parts[2]).getString("productId") == productId
            && key.VerifyData(System.Text.Encoding.UTF8.GetBytes(parts[2]), System.Convert.FromBase64String(parts[1]),
                System.Security.Cryptography.HashAlgorithmName.SHA1, System.Security.Cryptography.RSASignaturePadding.Pkcs1);
    }
}
