/*
 * Runs the game's backend code against an in-process game server on a loopback port. A module
 * initializer picks the port and sets the API URLs before any test reads them. Each ServerTestBase
 * constructor starts a server and resets the API client and its pending-action queue, and Dispose
 * stops the server. Tests call the client's API and step engine frames with wait until callbacks
 * run, then compare the client's player with the server's record for the same device.
 */
namespace Game.Tests;

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net.Http;
using System.Reflection;
using System.Threading;
using GameServer;
using Sources.Backend.PendingActions;
using Sources.GameEvents.BonusCollection;
using Sources.GameEvents.BonusCollection.Routes;
using Sources.scenes;
using UnityEngine;
using Xunit;

// Points the game at a free loopback port of this test process before GameConfig is first read.
internal static class TestServerPort
{
    [System.Runtime.CompilerServices.ModuleInitializer]
    internal static void Pick()
    {
        // Port 0 lets the OS choose a free loopback port; the probe stops at once so
        // GameServerHost can later bind the same number.
        var probe = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
        probe.Start();
        int port = ((System.Net.IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        // Both URLs name the same port, so the one in-process server answers both.
        Environment.SetEnvironmentVariable("GAME_API_URL", "http://127.0.0.1:" + port);
        Environment.SetEnvironmentVariable("GAME_NOTIFICATION_API_URL", "http://127.0.0.1:" + port);
    }
}

// Tests that talk to the game-server stand-in, run in-process on the port GameConfig.ApiUrl names.
public abstract class ServerTestBase : GameTestBase, IDisposable
{
    /// <summary>
    /// Read once and shared by all subclasses; the module initializer has already run, so this is
    /// the probed port.
    /// </summary>
    protected static readonly int Port = new Uri(GameConfig.ApiUrl).Port;
    /// <summary>
    /// xUnit builds a new test-class instance for each test, so each test gets a fresh server.
    /// </summary>
    protected GameServerHost server = new GameServerHost();

    protected ServerTestBase()
    {
        Translation.Instance.setSupportedLanguages(new List<string> { "en" });
        server.Start(Port);
        SecuredKeyValue.init(ApiUserId.getUserDeviceId());
        ApiAuth.setFbData(null);
        Api.relogin();
        ApiPendingActions.Instance.init();
    }

    // The game sets ApiOnline's online mode for the rest of its process and has no way back (a failed ping or
    // request leaves it set); a test process runs many launches, so the next one starts offline as a new process does.
    public new void Dispose()
    {
        // The class lists IDisposable itself, so xUnit's call through the interface reaches this
        // method even though it hides the base one with new.
        server.Stop();
        base.Dispose();
    }

    protected static Player serverPlayer(GameServerHost host)
    {
        return host.getPlayerByDevice(ApiUserId.getUserDeviceId());
    }

    // Real HTTP finishes in wall-clock time, so frames are stepped until done (at most 10 s).
    protected static bool wait(Func<bool> done)
    {
        // Each pass steps one engine frame so queued callbacks run, then sleeps 1 ms so the HTTP
        // work can progress.
        var clock = Stopwatch.StartNew();
        while (!done() && clock.Elapsed.TotalSeconds < 10)
        {
            Engine.Step();
            Thread.Sleep(1);
        }
        // done() is checked once more, so a completion on the last pass still counts.
        return done();
    }

    protected static bool signIn()
    {
        bool done = false;
        // True once the auth callback has run, even when the server is down (see
        // OfflineStartKeepsActionsQueuedUntilTheNextSignIn).
        new ApiLoading().performApiAuth(() => done = true);
        return wait(() => done);
    }

    protected static void requestFriends()
    {
        bool done = false;
        ApiFriends.Instance.getFriendsInfoByServiceIds(new List<string>(), (success, list) => done = true);
        Assert.True(wait(() => done));
    }

    // Another device signs in by plain HTTP, as a second copy of the game would; returns its player id and session.
    protected static (string playerId, string token) otherPlayer(string device, string facebookUser = null)
    {
        // DeviceIdKey is a const, so GetRawConstantValue can read it; the device token is
        // Crypto.hash64 of the device id followed by this key.
        string salt = (string)typeof(ApiLoading).GetField("DeviceIdKey", BindingFlags.NonPublic | BindingFlags.Static).GetRawConstantValue();
        // With no Facebook user this is empty and auth holds only idDevice.
        string service = facebookUser == null ? "" : @",""idService"":{""id"":""fb"",""user"":""" + facebookUser + @""",""token"":""t""}";
        var auth = new JSONObject();
        auth.set("auth", new JSONObject(@"{""idDevice"":{""id"":""dv"",""user"":""" + device + @""",""token"":""" + Crypto.hash64(device + salt) + @"""}" + service + "}"));
        JSONObject reply = post("/auth/", auth);
        return (reply.getObject("player").getString("playerId"), reply.getObject("data").getString("token"));
    }

    protected static JSONObject post(string url, JSONObject body)
    {
        using var client = new HttpClient();
        // .Result blocks until the request ends; the body is parsed as JSON whatever the status
        // code.
        var response = client.PostAsync(GameConfig.ApiUrl + url, new StringContent(body.ToString())).Result;
        return new JSONObject(response.Content.ReadAsStringAsync().Result);
    }
}

// Pending actions, the API client and the server stand-in.
public class BackendTests : ServerTestBase
{
    private class ActionUnknownToServer : PendingAction
    {
        /// <summary>
        /// 999 is no declared PendingActionType; updatePlayer does nothing, so the local player is
        /// left as it was.
        /// </summary>
        public ActionUnknownToServer() : base((PendingActionType)999) { }
        public override void updatePlayer(Player player) { }
    }

    [Fact]
    public void SignInTakesTheServerPlayerAndDeliversTheQueuedActions()
    {
        ApiPendingActions.Instance.addAction(new ChangeNicknameAction { nickname = "Ann", farmName = "Farm", petName = "Rex" });

        Assert.True(signIn());

        Assert.True(Api.Instance.isOnline);
        Assert.Equal(serverPlayer(server).playerId, Api.Instance.currentPlayer.playerId);
        Assert.Equal("Ann", serverPlayer(server).nickname);
        // Reloading the saved queue and finding it empty shows that the delivered action was also
        // removed from storage.
        ApiPendingActions.Instance.init();
        Assert.Empty(ApiPendingActions.Instance.takePendingActions());
    }

    [Fact]
    public void TheServersDataGivesTheMapItsPromoGamesAndItsBonusEventWhoseSceneOpens()
    {
        Assert.True(signIn());
        // Scores on levels 1 to BONUS_COLLECTION_EVENT_MIN_LEVEL − 1 take the player up to the
        // level the bonus event needs.
        for (int id = 1; id < GameStory.BONUS_COLLECTION_EVENT_MIN_LEVEL; id++)
            LevelManager.Instance.setLevelScore(id, 100, 0);
        bool done = false;
        LoadingTaskExecutor.execute(LoadGame.getPrefabLoadingTask(), () => { });
        LoadingTaskExecutor.execute(Sources.World.Map.Viewer.WorldHolder.Instance.getLoadingTask(), () => done = true);
        Assert.True(Engine.RunUntil(() => done, 300));
        Sources.World.Tasks.TaskManager.Instance.init();
        Sources.Builder.BuilderManager.Instance.init();
        ChooseLevelScene map = null;
        LoadingTaskExecutor.execute(ChooseLevelScene.getLoadingTask(new ChooseLevelScene.Params { customRoute = s => { } }, s => map = s), () => { });
        Assert.True(Engine.RunUntil(() => map != null, 300));

        map.rightPanel.promoButton.signalOnClick.Invoke();
        // One CrossPromoViewer for each of the server's two promo games; the second click toggles
        // the panel again.
        Assert.Equal(2, map.rightPanel.promoPanel.itemList.GetComponentsInChildren<CrossPromoViewer>().Length);
        map.rightPanel.promoButton.signalOnClick.Invoke();

        BonusEventStartRoute.miniRoute(map, new MiniRouteParams(), () => { });
        BonusLevelInfoPopUp popUp = null;
        for (int i = 0; i < 100 && (popUp = UnityEngine.Object.FindObjectOfType<BonusLevelInfoPopUp>()) == null; i++)
        {
            map.dialogViewer.buttonSkip.signalOnClick.Invoke(); // the event's intro dialog
            Engine.Run(30);
        }
        popUp.playButton.signalOnClick.Invoke();

        Assert.True(Engine.RunUntil(() => GameScene.activeScene is BonusCollectionScene && GameScene.activeScene.isActive, 3000));
        // This round trip sends the queued event start, after which the server's player holds
        // event 1.
        requestFriends();
        Assert.Equal(1, serverPlayer(server).bonusCollection.eventId);
    }

    [Fact]
    public void OfflineStartKeepsActionsQueuedUntilTheNextSignIn()
    {
        server.Stop();
        Assert.True(signIn());
        Assert.False(Api.Instance.isOnline);
        // Offline, the score is applied locally (90 coins for 90 points) and its action stays
        // queued.
        ApiLevel.Instance.setLevelScore(1, 90, 0);
        Assert.Equal(90, Api.Instance.currentPlayer.coins);

        // A restarted server, relogin and a reloaded queue stand in for a new launch of the game.
        server.Start(Port);
        Api.relogin();
        ApiPendingActions.Instance.init();
        Assert.True(signIn());

        Assert.Equal(new List<int> { 90 }, serverPlayer(server).level);
        Assert.Equal(90, Api.Instance.currentPlayer.coins);
    }

    [Fact]
    public void LevelScoreReachesTheServerCappedOnceAndComesBackOnNextSignIn()
    {
        Assert.True(signIn());
        // 400 is stored as 150; the later 100 is lower and changes nothing, and coins stay at 150.
        ApiLevel.Instance.setLevelScore(1, 400, 0);
        ApiLevel.Instance.setLevelScore(1, 100, 0);
        Assert.Equal(new List<int> { 150 }, Api.Instance.currentPlayer.level);
        requestFriends();

        Api.relogin();
        Assert.True(signIn());

        Assert.Equal(new List<int> { 150 }, Api.Instance.currentPlayer.level);
        Assert.Equal(150, Api.Instance.currentPlayer.coins);
    }

    [Fact]
    public void ActionsTheServerRefusesGoBackToTheQueue()
    {
        Assert.True(signIn());
        ApiPendingActions.Instance.addAction(new ActionUnknownToServer());

        requestFriends();

        Assert.IsType<ActionUnknownToServer>(Assert.Single(ApiPendingActions.Instance.takePendingActions()));
    }

    [Fact]
    public void AReplyWithoutPendingActionResultReturnsThem()
    {
        Assert.True(signIn());
        // The new host has no record of this session, so its reply carries no pending-action
        // result.
        server.Stop();
        server = new GameServerHost();
        server.Start(Port);
        ApiLevel.Instance.setLevelScore(1, 50, 0);

        bool? reset = null;
        Api.Instance.resetProgress(success => reset = success);
        Assert.True(wait(() => reset != null));

        // The reset fails, and the unanswered LevelPassedAction returns to the queue.
        Assert.False(reset);
        Assert.IsType<LevelPassedAction>(Assert.Single(ApiPendingActions.Instance.takePendingActions()));
    }

    [Fact]
    public void SavedQueueSurvivesARestartWithEachActionType()
    {
        ApiPendingActions.Instance.addAction(new LevelPassedAction { scoreData = new ScoreData { level = 0, score = 70, piggyCoins = 3 } });
        ApiPendingActions.Instance.addAction(new ChangeAvatarAction { avatar = 4 });

        ApiPendingActions.Instance.init();

        List<PendingAction> queue = ApiPendingActions.Instance.takePendingActions();
        Assert.Equal(2, queue.Count);
        Assert.Equal(70, Assert.IsType<LevelPassedAction>(queue[0]).scoreData.score);
        Assert.Equal(4, Assert.IsType<ChangeAvatarAction>(queue[1]).avatar);
    }

    [Fact]
    public void ResetProgressClearsThePlayerOnTheServer()
    {
        Assert.True(signIn());
        ApiLevel.Instance.setLevelScore(1, 100, 0);

        bool reset = false;
        Api.Instance.resetProgress(success => reset = success);
        Assert.True(wait(() => reset));

        Assert.Empty(serverPlayer(server).level);
        Assert.Equal(0, serverPlayer(server).coins);
    }
}
