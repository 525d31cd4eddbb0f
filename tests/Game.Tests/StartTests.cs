/*
 * Drives the game from its real launch through the terms, the loading, the map and the level loop.
 * Player input is given by invoking the handlers that buttons call and by swiping the board's best
 * or worst move. The Launcher can start only once per process, so launch() keeps a static flag and
 * later re-enters through re-authentication, and the assembly attribute here runs StartTests
 * before the other collections. Helpers wait for a scene or pop-up type under frame limits, and
 * firstLaunch, levelOneDone and playFromMap build on one another to reach the state a test needs.
 */
[assembly: Xunit.TestCollectionOrderer("Game.Tests.StartTestsFirst", "Game.Tests")]

namespace Game.Tests;

using System.Collections.Generic;
using System.Linq;
using Sources.PopUps.LevelPopUp;
using Sources.PopUps.TermsOfServicePopUp;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

// The start, from the Launcher through the loading tree to the map and the level loop, on the engine stand-in.
// The player's touches (terms, dialog, buttons) are the handlers the buttons call.
public class StartTests : GameTestBase
{
    /// <summary>
    /// Set on the first launch and never cleared, so it spans every test in the process.
    /// </summary>
    private static bool launched;

    // The game starts once per process (Launcher.Awake); a later start in the same process is the game's own re-login,
    // which runs the whole loading tree again, with the action queue read from the test's fresh storage.
    private static void launch()
    {
        if (launched)
        {
            // On a re-launch the pending-action queue is re-initialised before re-authentication,
            // which then runs the open-first-scene task.
            Sources.Backend.PendingActions.ApiPendingActions.Instance.init();
            ApiAuth.Instance.reAuthenticateUsingData(LoadGame.getOpenFirstSceneTask(), () => { });
        }
        else
        {
            launched = true;
            new GameObject("Launcher").AddComponent<Launcher>();
        }
        Random.InitState(11); // the boards refill the same way from run to run
    }

    private static T find<T>() where T : Object => Object.FindObjectOfType<T>();

    /// <summary>
    /// Waits until the active scene is a T and is active, up to frames (3000 by default), failing
    /// with the scene that is still active.
    /// </summary>
    private static T scene<T>(int frames = 3000) where T : GameScene
    {
        Assert.True(Engine.RunUntil(() => GameScene.activeScene is T && GameScene.activeScene.isActive, frames),
            "no " + typeof(T).Name + ", still " + GameScene.activeScene);
        return (T)GameScene.activeScene;
    }

    /// <summary>
    /// After the pop-up appears, 30 more frames run, and the instance found after them is returned.
    /// </summary>
    private static T popUp<T>(int frames = 600) where T : PopUp
    {
        Assert.True(Engine.RunUntil(() => find<T>() != null, frames), "no " + typeof(T).Name);
        Engine.Run(30);
        return find<T>();
    }

    // The player taps through the welcome dialog on the map, then level 1 opens.
    private static LevelScene welcome(ChooseLevelScene map)
    {
        // Skips at most 100 dialog steps, 30 frames apart, while the map stays active; level 1
        // must open afterwards.
        for (int i = 0; i < 100 && GameScene.activeScene == map; i++)
        {
            map.dialogViewer.buttonSkip.signalOnClick.Invoke();
            Engine.Run(30);
        }
        return scene<LevelScene>();
    }

    // The player accepts the terms and taps through the welcome dialog.
    private static LevelScene firstLaunch()
    {
        launch();
        popUp<TermsOfServicePopUp>().buttonAccept.signalOnClick.Invoke();
        return welcome(scene<ChooseLevelScene>());
    }

    // The player swipes the best move on the board until the level is over.
    private static void play(LevelScene level, bool best = true)
    {
        Engine.Run(300);
        // At most 60 moves, stopping when the level scene is left or the lose pop-up appears; with
        // best false the lowest-scoring move is played so that a test can lose.
        for (int i = 0; i < 60 && GameScene.activeScene == level && find<Sources.PopUps.LoseLevelPopUp.LoseLevelPopUp>() == null; i++)
        {
            var moves = level.manager.findMoves.getAllPossibleMoves();
            GameMove move = best ? moves.OrderByDescending(m => m.score).FirstOrDefault() : moves.OrderBy(m => m.score).FirstOrDefault();
            // With no possible move, only the frames pass.
            if (move != null)
                level.manager.swipe.swipe(move.swipe, move.to);
            Engine.Run(240);
        }
    }

    // First launch, level 1 won: the map, where level 2 is next.
    private static ChooseLevelScene levelOneDone()
    {
        play(firstLaunch());
        var map = scene<ChooseLevelScene>();
        // Winning level 1 makes 2 the next level; 300 more frames run before the map is returned.
        Assert.Equal(2, LevelManager.Instance.playerNextLevel);
        Engine.Run(300);
        return map;
    }

    private static LevelScene playFromMap(ChooseLevelScene map, int levelId)
    {
        // Starting a level from the map must cost exactly one life.
        int lives = Sources.Economics.Lives.LifeManager.Instance.lifeQuantity;
        Assert.True(map.openLevelPopUp(levelId));
        popUp<LevelPopUp>().signalPlayClick.Invoke();
        var level = scene<LevelScene>();
        Assert.Equal(lives - 1, Sources.Economics.Lives.LifeManager.Instance.lifeQuantity);
        return level;
    }

    [Fact]
    public void FirstLaunchWithoutServerWaitsForTheTermsThenOpensLevelOneAfterTheWelcomeDialog()
    {
        launch();
        popUp<TermsOfServicePopUp>();
        // 600 frames later the game is still in the loading scene, waiting for the terms to be
        // accepted.
        Engine.Run(600);
        Assert.IsType<LoadingScene>(GameScene.activeScene);

        find<TermsOfServicePopUp>().buttonAccept.signalOnClick.Invoke();
        var map = scene<ChooseLevelScene>();
        Assert.False(Api.Instance.isOnline);
        Engine.Run(120);
        Assert.IsType<ChooseLevelScene>(GameScene.activeScene);
        Assert.Equal(1, welcome(map).manager.level_info.levelId);
    }

    // The board's aims reach the score panel's counters (one aim panel in the level scene).
    [Fact]
    public void TheLevelsAimCountersGoDownAsItsAimsAreCollected()
    {
        LevelScene level = firstLaunch();
        Engine.Run(300);
        // The first ScoreAim counter under the aims panel, read as an integer.
        CandyLabel counter = level.panel.aims.aimPlace.GetComponentInChildren<ScoreAim>().labelQuantity;
        int before = int.Parse(counter.text);
        // Up to 10 best moves, until the counter drops below its starting value.
        for (int i = 0; i < 10 && int.Parse(counter.text) >= before; i++)
        {
            GameMove move = level.manager.findMoves.getAllPossibleMoves().OrderByDescending(m => m.score).First();
            level.manager.swipe.swipe(move.swipe, move.to);
            Engine.Run(240);
        }
        Assert.True(int.Parse(counter.text) < before);
    }

    [Fact]
    public void AnotherLanguageChosenInTheSettingsIsSavedAppliedAndTheMapOpensAgain()
    {
        launch();
        popUp<TermsOfServicePopUp>().buttonAccept.signalOnClick.Invoke();
        var map = scene<ChooseLevelScene>();
        map.rightPanel.settingsButton.signalOnClick.Invoke();
        map.rightPanel.settingsPanel.languageSettingsButton.signalOnClick.Invoke();
        var buttons = popUp<Sources.PopUps.LanguageSettingPopUp.LanguageSettingPopUp>().GetComponentsInChildren<OneLanguageButton>();
        // One button per Language enum value, compared in enum order.
        Assert.Equal(System.Enum.GetValues<OneLanguageButton.Language>(), buttons.Select(b => b.languageToSet).OrderBy(l => l));

        buttons.Single(b => b.languageToSet == OneLanguageButton.Language.de).GetComponent<GGButton>().signalOnClick.Invoke();
        Assert.Equal("de", PlayerPrefs.GetString("uc_lang"));
        Assert.Equal("de", Translation.Instance.language);
        // The language change reopens the map, so a different ChooseLevelScene instance must
        // become active.
        Assert.True(Engine.RunUntil(() => GameScene.activeScene != map && GameScene.activeScene is ChooseLevelScene && GameScene.activeScene.isActive, 3000));
        Translation.saveLanguage("en"); // the later tests play in English
        Translation.resetLanguage();
    }

    [Fact]
    public void WonLevelShowsTheEndSceneThenTheMapWithTheNextLevel()
    {
        var map = levelOneDone();
        var level = playFromMap(map, 2);
        long coins = Api.Instance.currentPlayer.coins;
        bool counted = false;
        level.panel.girlEndLevel.signalStartAnimationEnded.AddListener(() => counted = true);

        play(level);
        var end = scene<EndLevelScene>();
        Assert.True(counted); // the girl's start clip played to its end, and the coin counter ran
        Assert.True(end.winMode.gameObject.activeSelf);
        // Winning level 2 makes 3 the next level; the end scene's get button returns to the map
        // with more coins than before the level.
        Assert.Equal(3, LevelManager.Instance.playerNextLevel);

        end.winMode.getButton.signalOnClick.Invoke();
        scene<ChooseLevelScene>();
        Assert.True(Api.Instance.currentPlayer.coins > coins);
    }

    [Fact]
    public void LostLevelOffersFiveMoreMovesThenTheLevelPopUpRetries()
    {
        var level = playFromMap(levelOneDone(), 2);
        Engine.Run(300);
        // One move left and the worst moves played, so the level is lost.
        level.manager.game_status.moves = 1;

        play(level, false);
        var lose = popUp<Sources.PopUps.LoseLevelPopUp.LoseLevelPopUp>();
        Assert.Equal(0, level.manager.game_status.moves);
        lose.buttonPlayOnFree.signalOnClick.Invoke(); // the first offer is free, as its tutorial
        Engine.Run(60);
        Assert.Equal(5, level.manager.game_status.moves);

        // Lost again: the offer adds a special fruit, shown as its piece.
        level.manager.game_status.moves = 1;
        play(level, false);
        lose = popUp<Sources.PopUps.LoseLevelPopUp.LoseLevelPopUp>();
        Assert.Contains(lose.bonusSpecialFruits[0].sprite2D, new[] { lose.offerIconSuperFruit, lose.offerIconBomb, lose.offerIconLine });
        // Closing the offer ends the level: the end scene, then the level pop-up, whose retry
        // opens a new level scene for one life.
        lose.closePopUpButton.signalOnClick.Invoke();

        scene<EndLevelScene>();
        int lives = Sources.Economics.Lives.LifeManager.Instance.lifeQuantity;
        popUp<LevelPopUp>().signalRetryClick.Invoke();
        Assert.NotSame(level, scene<LevelScene>());
        Assert.Equal(lives - 1, Sources.Economics.Lives.LifeManager.Instance.lifeQuantity);
    }

    [Fact]
    public void NextLaunchOpensTheMapAndRunsItsLaunchRoutes()
    {
        levelOneDone();
        launch();
        scene<LoadingScene>();
        var map = scene<ChooseLevelScene>();
        Assert.Null(find<TermsOfServicePopUp>());
        // A normal launch opens the map with no custom route.
        Assert.Null(map._params.customRoute);

        // The routes before it pass; the level-2 tutorial route tells its dialog, then points at the tasks button.
        Assert.True(Engine.RunUntil(() => map.dialogViewer.gameObject.activeSelf, 600));
        // Skips dialog steps until a Tutorial object exists, at most 100 times.
        for (int i = 0; i < 100 && find<Tutorial>() == null; i++)
        {
            map.dialogViewer.buttonSkip.signalOnClick.Invoke();
            Engine.Run(30);
        }
        Assert.NotNull(find<Tutorial>());
    }

    // A weekend sale left running at the weekend pop-up's level: the next start's map shows it, priced by the store.
    [Fact]
    public void ARunningWeekendSaleShowsItsStorePricedPopUpAtTheNextStartAndClosedTheStartRoutesGoOn()
    {
        firstLaunch();
        // Scores the levels below WeekendSale_PopUp_MinNextLevel, then stores an active weekend
        // sale that ends in a day, with its pop-up time 0, before relaunching.
        for (int id = 1; id < GameStory.WeekendSale_PopUp_MinNextLevel; id++)
            LevelManager.Instance.setLevelScore(id, 100, 0);
        KeyValue.writeString("sale.active.id", Sources.Economics.Sales.Info.WeekendSaleInfo.SaleId);
        KeyValue.writeLong("sale.active.end", TimeUtilsMS.Now + TimeUtilsMS.daysToMs(1));
        KeyValue.writeLong("sale.popUp." + Sources.Economics.Sales.Info.WeekendSaleInfo.SaleId, 0);
        launch();
        scene<LoadingScene>();
        scene<ChooseLevelScene>();
        popUp<MessagePopUp>().popUpBackground.closeButton.signalOnClick.Invoke(); // the invitation to play with friends

        var sale = popUp<Sources.PopUps.SaleWithBoostersPopUp.SaleWithBoostersPopUp>(3000);
        Assert.Equal("-33%", sale.weekendDiscountLabel.text); // 1.99 for 30 coins, where 1.99 buys 20
        Assert.Contains("1.99", sale.salePrice.newPrice.text);
        sale.popUpBackground.closeButton.signalOnClick.Invoke();
        Assert.True(Engine.RunUntil(() => find<Sources.PopUps.SaleWithBoostersPopUp.SaleWithBoostersPopUp>() == null, 600));
        // Once the sale pop-up is gone, the start routes go on to the piggy event pop-up.
        popUp<Sources.PopUps.PiggyEventPopUp.PiggyEventPopUp>();
    }

    [Fact]
    public void FriendsFarmIsVisitedAndBackLeadsToTheMapWithTheFriendsPopUp()
    {
        levelOneDone();
        LevelManager.Instance.setLevelScore(2, 100, 0);
        var friend = new PlayerShort { playerId = "friend", nickname = "Bob", farmName = "Bob's farm" };
        // The friend exists only on the client; the visit scene still builds a world for it.
        FriendVisitScene.openVisitFriend(new FriendVisitScene.Params { friend = friend });
        var visit = scene<FriendVisitScene>();
        Assert.NotNull(visit.worldRenderer.world);

        visit.backButton.signalOnClick.Invoke();
        scene<ChooseLevelScene>();
        popUp<Sources.PopUps.FarmFriendsPopUp.FarmFriendsPopUp>();
    }

    [Fact]
    public void BonusCollectionSceneOpensOneOfItsLevelsAndComesBackAfterIt()
    {
        firstLaunch();
        for (int id = 1; id < GameStory.BONUS_COLLECTION_EVENT_MIN_LEVEL; id++)
            LevelManager.Instance.setLevelScore(id, 100, 0);
        // A BonusCollection event that began a second ago and lasts two days is made active, then
        // started.
        var data = new Sources.GameEvents.BonusCollection.BonusCollectionEventData { refillPrice = 30, refillDuration = TimeUtilsMS.hoursToMs(1) };
        var e = new Sources.GameEvents.BackendEvents.BackendEventData { id = 5, type = Sources.GameEvents.BackendEvents.BackendEventsTypes.BonusCollection,
            startDate = TimeUtilsMS.Now - 1000, duration = TimeUtilsMS.daysToMs(2), data = data.toJSON() };
        Sources.GameEvents.BackendEvents.BackendEventsManager.Instance.updateActiveEvents(new List<Sources.GameEvents.BackendEvents.BackendEventData> { e }, TimeUtilsMS.Now, TimeUtilsMS.Now);
        var bonus = Sources.GameEvents.BonusCollection.BonusCollectionManager.Instance;
        bonus.startEvent();
        Assert.True(bonus.isEventActive());

        bonus.openBonusCollectionScene(new Sources.scenes.BonusCollectionScene.Params());
        var bonusScene = scene<Sources.scenes.BonusCollectionScene>();
        Engine.Run(300);
        // levelButtons is a private instance field read by reflection; its first button opens
        // bonus level 1.
        var buttons = (List<Sources.GameEvents.BonusCollection.UI.BonusLevelButton>)typeof(Sources.scenes.BonusCollectionScene)
            .GetField("levelButtons", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(bonusScene);
        buttons[0].button.signalOnClick.Invoke();
        popUp<LevelPopUp>().signalPlayClick.Invoke();
        var level = scene<LevelScene>();
        Assert.Equal(bonus.getLevelId(1), level.manager.level_info.levelId);

        play(level);
        scene<Sources.scenes.BonusCollectionScene>();
        // After the win the bonus scene returns, and the next bonus level id is 2.
        Assert.Equal(2, bonus.getNextLevelId());
    }

    [Fact]
    public void WithTheServerTheStartSignsInOnlineDeliversTheWinAndAResetStartsAgainFromLevelOne()
    {
        // A real GameServerHost on the port of GameConfig.ApiUrl, stopped in finally so later
        // tests run without it.
        var server = new GameServer.GameServerHost();
        server.Start(new System.Uri(GameConfig.ApiUrl).Port);
        try
        {
            var level = firstLaunch();
            Assert.True(Api.Instance.isOnline);
            play(level);
            scene<ChooseLevelScene>();
            launch();
            scene<LoadingScene>();
            var map = scene<ChooseLevelScene>();
            // After the relaunch the server holds exactly one level result for this device's
            // player; the reset empties it, and level 1 opens after the welcome.
            Assert.Single(server.getPlayerByDevice(ApiUserId.getUserDeviceId()).level);

            ResetProgressRoute.startResetProgressRoute(map, () => { });
            popUp<MessagePopUp>().yesButton.signalOnClick.Invoke();
            scene<LoadingScene>();
            map = scene<ChooseLevelScene>();
            Assert.Empty(server.getPlayerByDevice(ApiUserId.getUserDeviceId()).level);
            Assert.Equal(1, welcome(map).manager.level_info.levelId);
        }
        finally
        {
            server.Stop();
        }
    }
}

// The game starts once per process and registers its match-3 features then (Launcher), so the start tests run first.
public class StartTestsFirst : ITestCollectionOrderer
{
    /// <summary>
    /// Collections whose display name contains StartTests get key 0 and the rest 1; OrderBy is
    /// stable, so the others keep their given order.
    /// </summary>
    public IEnumerable<ITestCollection> OrderTestCollections(IEnumerable<ITestCollection> collections) =>
        collections.OrderBy(c => c.DisplayName.Contains(nameof(StartTests)) ? 0 : 1);
}
