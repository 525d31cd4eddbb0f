/*
 * Tests the social, push, analytics, cross-promo and prompt features against the game server of
 * ServerTestBase, pressing pop-up buttons through their signals as a player would. The constructor
 * sets up the Facebook social layer and re-logs the friends and requests managers, so each test
 * starts from fresh manager instances. Helpers post to the server's /play/ endpoints as a second
 * player from otherPlayer, then refresh the signed-in player so the requests reach
 * RequestsManager. Where an effect arrives asynchronously, wait(predicate) is asserted true, and
 * server state is read through serverPlayer(server), often after requestFriends.
 */
namespace Game.Tests;

using System.Collections.Generic;
using System.Linq;
using Sources.Backend.PendingActions;
using Sources.Economics.DailyBonus;
using Sources.Economics.Lives;
using Sources.Platform.CrossPromo.Routes;
using Sources.Platform.Analytics;
using Sources.Platform.Pushes;
using Sources.Platform.Social;
using Sources.Platform.Social.Requests;
using Sources.Platform.Social.Routes;
using Sources.PopUps.MergeProfilesPopUp;
using Sources.World.Map.Viewer;
using Sources.World.Tasks;
using Sources.World.Tasks.Entities;
using UnityEngine;
using Xunit;

/// <summary>
/// An empty scene type, opened by name as the parent of the pop-ups and routes under test.
/// </summary>
public class SocialTestScene : GameScene
{
}

// Friends and requests, pushes, analytics, cross-promotion, the rate and like prompts and the profile, against the game-server stand-in.
public class SocialTests : ServerTestBase
{
    /// <summary>
    /// Runs before each test, since xUnit builds a new instance per test. Social.init comes first
    /// so the re-logged managers see it, and RequestsManager.init is called on the instance present
    /// after relogin.
    /// </summary>
    public SocialTests()
    {
        Social.init(new FacebookSocial(new FacebookParams()));
        FriendsManager.relogin();
        RequestsManager.relogin();
        RequestsManager.Instance.init();
    }

    /// <summary>
    /// Polls until a pop-up of type T exists, failing with the type's name, then runs two more
    /// frames before returning it.
    /// </summary>
    private static T popUp<T>() where T : PopUp
    {
        T found = null;
        // The assignment inside the predicate keeps the instance that ended the wait.
        Assert.True(wait(() => (found = Object.FindObjectOfType<T>()) != null), "no " + typeof(T).Name);
        Engine.Run(2);
        return found;
    }

    // The game's icons (avatars...), from the prefab that the loading loads first.
    private static void loadIcons()
    {
        // Runs only the prefab task of the game's loading, then waits up to 30 frames for the icon
        // storage singleton that avatar rows need.
        LoadingTaskExecutor.execute(LoadGame.getPrefabLoadingTask(), () => { });
        Assert.True(Engine.RunUntil(() => GlobalIconStorage.Instance != null, 30));
    }

    // The requests waiting for the other player on the server.
    private static List<RequestInfo> requestsOf((string playerId, string token) other)
    {
        // Posts as the other player with its own token and an empty data object; the reply's
        // player.requests array holds the requests waiting for that player.
        var body = new JSONObject();
        body.set("token", other.token);
        body.set("playerId", other.playerId);
        body.set("data", new JSONObject());
        return JSONArray.read<RequestInfo>(post("/play/player/", body).getObject("player").getArray("requests"));
    }

    // The signed-in player wins the levels before this one, as a run may.
    private static void reachLevel(int nextLevel)
    {
        // Scores 100 on every level id from 1 to nextLevel - 1; for example, 5 scores levels 1 to
        // 4.
        for (int id = 1; id < nextLevel; id++)
            ApiLevel.Instance.setLevelScore(id, 100, 0);
    }

    // The other player becomes a friend through an accepted friend request.
    private static void befriend((string playerId, string token) other)
    {
        // Befriending goes through a real friend request from the other player accepted by this
        // one, then waits until the friend list contains that player.
        RequestsManager.Instance.acceptRequest(requestFrom(other, RequestType.FriendRequest));
        Assert.True(wait(() => FriendsManager.Instance.gameFriends.Exists(p => p.playerId == other.playerId)));
    }

    private static SocialTestScene openSocialScene()
    {
        SocialTestScene scene = openScene<SocialTestScene>("SocialTestScene");
        // The social SDK is started with its readiness callback ignored, before any login uses it.
        SocialAuthenticate.Instance.initSDK(ready => { });
        return scene;
    }

    /// <summary>
    /// Returns the login result, or null if wait gives up before the callback comes.
    /// </summary>
    private static bool? facebookLogIn(GameScene scene)
    {
        bool? loggedIn = null;
        SocialLoginRoute.logIn(scene, success => loggedIn = success);
        wait(() => loggedIn != null);
        return loggedIn;
    }

    // The other player sends a request to this one, which the next player update brings in.
    private static RequestInfo requestFrom((string playerId, string token) other, RequestType type)
    {
        var body = new JSONObject();
        body.set("token", other.token);
        body.set("playerId", other.playerId);
        // The request data gives the request type as its int value and names the signed-in player
        // as recipient.
        body.set("data", new JSONObject(@"{""type"":" + (int)type + @",""to"":""" + Api.Instance.currentPlayer.playerId + @"""}"));
        Assert.True(post("/play/request/send/", body).getBool("success"));
        bool done = false;
        // A sent request only reaches RequestsManager after the player is refreshed from the
        // backend, so the Find below depends on this update finishing.
        ApiPendingActions.Instance.updatePlayerFromBackend(Api.LONG_TIMEOUT, (success, json, status) => done = true);
        Assert.True(wait(() => done));
        // Returns null if no incoming request of that type from the other player arrived.
        return RequestsManager.Instance.getIncomingRequests().Find(r => r.fromId == other.playerId && r.type == type);
    }

    [Fact]
    public void FacebookSignInLinksTheAccountAndSignOutForgetsIt()
    {
        Assert.True(signIn());
        var scene = openSocialScene();

        // Linking is checked on both ends: the server player's verifiedServiceId is "fb:" plus the
        // Graph user id, and the client player carries the same value.
        Assert.True(facebookLogIn(scene));

        Assert.True(ApiAuth.Instance.isSocialLoggedIn);
        Assert.Equal("fb:" + Facebook.Unity.StandInGraph.UserId, serverPlayer(server).verifiedServiceId);
        Assert.Equal(serverPlayer(server).verifiedServiceId, Api.Instance.currentPlayer.verifiedServiceId);
        bool? signedOut = null;
        SocialLoginRoute.logOut(scene, success => signedOut = success);
        // logOut's result is checked without waiting, so its callback must fire synchronously.
        Assert.True(signedOut);
        Assert.False(ApiAuth.Instance.isSocialLoggedIn);
    }

    [Fact]
    public void ACancelledFacebookSignInLeavesThePlayerUnlinked()
    {
        Assert.True(signIn());
        var scene = openSocialScene();
        // The flag is reset in finally, so a failing assert cannot leave later tests with
        // cancelled logins.
        Facebook.Unity.StandInGraph.CancelLogIn = true;
        try
        {
            Assert.False(facebookLogIn(scene));
        }
        finally
        {
            Facebook.Unity.StandInGraph.CancelLogIn = false;
        }

        Assert.False(ApiAuth.Instance.isSocialLoggedIn);
        Assert.True(string.IsNullOrEmpty(serverPlayer(server).verifiedServiceId));
    }

    [Fact]
    public void ProfileMergeKeepsThePlayerChosenInThePopUp()
    {
        // The other player is created already linked to the same Facebook user id, so the login
        // finds two profiles and opens the merge pop-up.
        var other = otherPlayer("old-phone", Facebook.Unity.StandInGraph.UserId);
        Assert.True(signIn());
        var scene = openSocialScene();
        bool? loggedIn = null;
        SocialLoginRoute.logIn(scene, success => loggedIn = success);
        MergeProfilesPopUp popUp = null;
        Assert.True(wait(() => (popUp = Object.FindObjectOfType<MergeProfilesPopUp>()) != null));

        // Pressing Load on the current player's side keeps this device's profile: the login
        // succeeds, the account is linked, and the player id is not the old one.
        popUp.currentPlayer.buttonLoad.signalOnClick.Invoke();

        Assert.True(wait(() => loggedIn != null));
        Assert.True(loggedIn);
        Assert.Equal("fb:" + Facebook.Unity.StandInGraph.UserId, serverPlayer(server).verifiedServiceId);
        Assert.NotEqual(other.playerId, Api.Instance.currentPlayer.playerId);
    }

    [Fact]
    public void NameChangedInThePopUpReachesThePlayerAndTheServer()
    {
        Assert.True(signIn());
        var scene = openSocialScene();
        ChangePlayerNamePopUp.createPopUp(scene, ChangePlayerNamePopUp.Mode.ChangeFarmName);
        ChangePlayerNamePopUp popUp = null;
        Assert.True(Engine.RunUntil(() => (popUp = Object.FindObjectOfType<ChangePlayerNamePopUp>()) != null, 30));

        // The input value is set directly before OK; the client player's name changes at once, and
        // the server is checked after requestFriends.
        popUp.searchInput.value = "Sunny Farm";
        popUp.okButton.signalOnClick.Invoke();

        Assert.Equal("Sunny Farm", Api.Instance.currentPlayer.farmName);
        requestFriends();
        Assert.Equal("Sunny Farm", serverPlayer(server).farmName);
    }

    [Fact]
    public void InvitePromptComesFromLevel14AndNotAgainInTheSameLaunch()
    {
        Assert.True(signIn());
        var scene = openSocialScene();
        // Twelve level entries are below the invite threshold, so the route ends at once with no
        // pop-up; one more entry makes the route open it.
        Api.Instance.currentPlayer.level = new List<int>(new int[12]);
        bool ended = false;
        InviteFriends.miniRouteInvite(scene, new MiniRouteParams { freshStart = true }, () => ended = true);
        Assert.True(ended);

        Api.Instance.currentPlayer.level.Add(0);
        var args = new MiniRouteParams { freshStart = true };
        ended = false;
        InviteFriends.miniRouteInvite(scene, args, () => ended = true);
        MessagePopUp popUp = null;
        Assert.True(Engine.RunUntil(() => (popUp = Object.FindObjectOfType<MessagePopUp>()) != null, 30));
        // The route records on the shared params that the invite pop-up was just shown.
        Assert.True(args.inviteFriendsPopUpWasJustShown);
        popUp.continueButton.signalOnClick.Invoke();

        Assert.True(ended);
        Engine.Run(60);
        // A third run in the same launch opens no pop-up, even with freshStart set.
        InviteFriends.miniRouteInvite(scene, new MiniRouteParams { freshStart = true }, () => { });
        Engine.Run(5);
        Assert.Null(Object.FindObjectOfType<MessagePopUp>());
    }

    // The invite dialog is the friend picker, where the local user picks their Facebook friends (FB_STANDIN_FRIENDS).
    [Fact]
    public void AnInviteGoesToTheLocalUsersFriendsAndIsMarkedAndWithoutFriendsItIsCancelled()
    {
        Assert.True(signIn());
        var scene = openSocialScene();
        Assert.True(facebookLogIn(scene));
        // Before any friends are configured, the dialog sends nothing and isInvited stays false.
        InviteFriends.showNativeInviteFriends();
        Assert.False(InviteFriendsPopUp.isInvited());

        // The variable lists id:name pairs that the dialog offers; it is cleared in finally so
        // later tests see no friends.
        System.Environment.SetEnvironmentVariable("FB_STANDIN_FRIENDS", "2001:Ann Lee,2002:Bob Stone");
        try
        {
            InviteFriends.showNativeInviteFriends();
        }
        finally
        {
            System.Environment.SetEnvironmentVariable("FB_STANDIN_FRIENDS", null);
        }

        Assert.True(InviteFriendsPopUp.isInvited());
        // The last two Graph requests go to ids 2001 and 2002, read from the id in each request's
        // "to" dictionary.
        Assert.Equal(new[] { "2001", "2002" }, Facebook.Unity.StandInGraph.Requests.TakeLast(2).Select(r => ((Dictionary<string, object>)r["to"])["id"]));
    }

    [Fact]
    public void TermsOfServiceAreAskedUntilAcceptedOnce()
    {
        // Runs without signIn: the terms route opens its pop-up and waits for acceptance.
        openSocialScene();
        bool accepted = false;
        Sources.PopUps.TermsOfServicePopUp.EnsureTermsOfServiceRoute.startRoute(() => accepted = true);
        Sources.PopUps.TermsOfServicePopUp.TermsOfServicePopUp popUp = null;
        Assert.True(Engine.RunUntil(() => (popUp = Object.FindObjectOfType<Sources.PopUps.TermsOfServicePopUp.TermsOfServicePopUp>()) != null, 30));
        Assert.False(accepted);

        popUp.buttonAccept.signalOnClick.Invoke();
        Assert.True(Engine.RunUntil(() => accepted, 120));

        bool again = false;
        Sources.PopUps.TermsOfServicePopUp.EnsureTermsOfServiceRoute.startRoute(() => again = true);
        // Once accepted, the route calls back synchronously, with no frames run and no pop-up.
        Assert.True(again);
    }

    [Fact]
    public void AcceptedFriendRequestMakesBothFriendsAndDeleteUndoesIt()
    {
        var other = otherPlayer("friend-device");
        Assert.True(signIn());
        RequestInfo request = requestFrom(other, RequestType.FriendRequest);

        RequestsManager.Instance.acceptRequest(request);
        Assert.True(wait(() => FriendsManager.Instance.gameFriends.Exists(p => p.playerId == other.playerId)));
        PlayerShort friend = FriendsManager.Instance.gameFriends.Find(p => p.playerId == other.playerId);
        Assert.True(FriendsManager.Instance.canDeleteFriend(friend));
        // A player who is already a friend cannot be added again, so canAddFriendIfHasSlots is
        // false.
        Assert.False(FriendsManager.Instance.canAddFriendIfHasSlots(friend));

        FriendsManager.Instance.deleteFriend(friend);

        // Deletion is checked on the server's friends list; afterwards canDeleteFriend is false
        // for the same PlayerShort.
        Assert.True(wait(() => !serverPlayer(server).friends.Contains(other.playerId)));
        Assert.False(FriendsManager.Instance.canDeleteFriend(friend));
    }

    [Fact]
    public void AskedLifeIsSentBackOnceAndACancelledRequestIsClosed()
    {
        var other = otherPlayer("asking-device");
        Assert.True(signIn());
        // Sending lives needs the player to have reached SendLives_MinNextLevel, so the levels
        // before it are scored first.
        reachLevel(GameStory.SendLives_MinNextLevel);
        RequestInfo ask = requestFrom(other, RequestType.AskLives);
        RequestInfo unwanted = requestFrom(other, RequestType.FriendRequest);

        RequestsManager.Instance.acceptRequest(ask);
        RequestsManager.Instance.cancelRequest(unwanted);
        // After the round trip of requestFriends, both requests are gone from this player's list
        // on the server.
        requestFriends();

        Assert.Empty(serverPlayer(server).requests);
        // Accepting an ask sends a life back, so another SendLives to that player is refused while
        // AskLives is still allowed, and the other player's inbox holds exactly one SendLives.
        Assert.False(RequestsManager.Instance.canSendRequest(RequestType.SendLives, other.playerId));
        Assert.True(RequestsManager.Instance.canSendRequest(RequestType.AskLives, other.playerId));
        Assert.Equal(RequestType.SendLives, Assert.Single(requestsOf(other)).type);
    }

    [Fact]
    public void FriendsAreNotLoadedWithoutTheServer()
    {
        // The server is stopped before signIn; sign-in still reports true, the friends load
        // finishes without loading, and there is no random friend.
        server.Stop();
        Assert.True(signIn());

        bool done = false;
        FriendsManager.Instance.ensureFriendsLoaded(() => done = true);
        Assert.True(wait(() => done));

        Assert.False(FriendsManager.Instance.areFriendsLoaded);
        Assert.Null(FriendsManager.Instance.getRandomFriend());
    }

    // The Launcher's push set-up, which the messaging stand-in answers with the device's token.
    static void launcherInitPushNotifications()
    {
        // initPushNotifications is a private static method of Launcher, reached by reflection.
        typeof(Launcher).GetMethod("initPushNotifications", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).Invoke(null, null);
    }

    [Fact]
    public void LaunchRemindersArePlannedWithTheServerAndDay1IsCancelled()
    {
        Assert.True(signIn());
        launcherInitPushNotifications();
        string me = Api.Instance.currentPlayer.playerId;

        // The launch schedule plans day0 and day1 on the server for this player; cancelling day1
        // removes it from the server's list.
        PushNotificationsManager.scheduleNotificationsOnAppLaunch();
        Assert.True(wait(() => server.getScheduledPushes(me).Contains("day1")));
        Assert.Contains("day0", server.getScheduledPushes(me));

        PushNotificationsManager.cancelNotification("day1");
        Assert.True(wait(() => !server.getScheduledPushes(me).Contains("day1")));
    }

    // A lost life, a daily bonus taken and a started task timer each plan their push with the server; full lives and a speed-up cancel theirs.
    [Fact]
    public void GameEventsPlanAndCancelTheirPushesWithTheServer()
    {
        launcherInitPushNotifications();
        // Pushes that earlier tests planned without a token go out with this one before the session exists, so they reach no server.
        PushNotificationsManager.scheduleConstructionNotification(new Sources.Managers.PushNotifications.PushInfo.PushInfoParams());
        Assert.True(signIn());
        string me = Api.Instance.currentPlayer.playerId;
        reachLevel(GameStory.DailyBonus_MinNextLevel);
        // The lives and daily bonus managers are re-logged and initialised after the levels are
        // scored, so they start from this player's state.
        LifeManager.relogin(); LifeManager.Instance.init(); DailyBonusManager.relogin(); DailyBonusManager.Instance.init();
        bool planned(string id) => wait(() => server.getScheduledPushes(me).Contains(id));
        bool cancelled(string id) => wait(() => !server.getScheduledPushes(me).Contains(id));

        // useLife returns true when a life was taken, which plans the lives push; returnLife
        // cancels it.
        Assert.True(LifeManager.Instance.useLife());
        Assert.True(planned("lives"));
        LifeManager.Instance.returnLife();
        Assert.True(cancelled("lives"));

        // Taking the reward of sector 0 plans the dailyBonus push.
        DailyBonusManager.Instance.getDailyBonusReward(DailyBonusManager.Instance.getSectorGift(0));
        Assert.True(planned("dailyBonus"));

        WorldHolder.Instance.loadWorld();
        TaskManager.Instance.init();
        // Task id 2 is the task named fence here; starting its animation plans buildingX, and
        // speeding it up with its current timer cancels that push.
        SerTask fence = TaskManager.Instance.getTaskById(2);
        TaskManager.Instance.startTaskAnimation(fence, ok => { });
        Assert.True(planned("buildingX"));
        TaskManager.Instance.speedUpTask(fence, TaskManager.Instance.getTaskTimer(fence), ok => { });
        Assert.True(cancelled("buildingX"));
    }

    [Fact]
    public void AnalyticsEventsReachEveryProvider()
    {
        // The player context is set before the providers are initialised, and Firebase is reported
        // ready; the social SDK is started too, since the Graph app events are among those
        // checked.
        Statistics2.setPlayerContext(new Statistics2.UserData { playerId = "me", level = 1 }, null);
        LoadGame.initStatistics();
        Statistics2_Firebase.onSdkReady(true);
        SocialAuthenticate.Instance.initSDK(ready => { });

        AnalyticsManager.Instance.logLevelWin(new MainLevelInfoExtra(null));

        // Each provider names the same win its own way: Firebase keys start with "level", DevToDev
        // and the Graph use "Level Win", and Unity Analytics uses "LevelWin".
        Assert.Contains(Firebase.Analytics.FirebaseAnalytics.Events, e => e.Key.StartsWith("level"));
        Assert.Contains(DevToDev.Analytics.Events, e => e.Key == "Level Win");
        Assert.Contains(UnityEngine.Analytics.Analytics.Events, e => e.Key == "LevelWin");
        Assert.Contains(Facebook.Unity.StandInGraph.AppEvents, e => e.Key == "Level Win");
    }

    [Fact]
    public void RatePromptComesAfterAWinFromLevel11AtLaunchGaps()
    {
        Player player = Api.Instance.currentPlayer;
        // Ten level entries let the prompt show; the last assert shows that nine entries never do.
        player.level = new List<int>(new int[10]);
        var afterWin = new MiniRouteParams { hasJustWonLevel = true };
        bool showsAt(int launch)
        {
            player.launch = launch;
            return RateMiniRoute.isTimeToShow(afterWin);
        }

        // Without hasJustWonLevel, it is never time to show the prompt.
        Assert.False(RateMiniRoute.isTimeToShow(new MiniRouteParams()));
        // Launch gaps as the asserts trace them: after markShown, launch 9 is too early and 10
        // shows; after markRated, 14 and 24 do not show while 15 and 25 do.
        Assert.True(showsAt(5));
        RateGamePopUp.markShown();
        Assert.False(showsAt(9));
        Assert.True(showsAt(10));
        RateGamePopUp.markRated();
        Assert.False(showsAt(14));
        Assert.True(showsAt(15));
        Assert.False(showsAt(24));
        Assert.True(showsAt(25));
        player.level = new List<int>(new int[9]);
        Assert.False(showsAt(40));
    }

    [Fact]
    public void CrossPromoPopUpListsTheGamesOfTheServersDataFile()
    {
        Assert.True(signIn());
        var scene = openSocialScene();
        bool ended = false;
        // The last level is still to play: no promo at the start.
        Api.Instance.currentPlayer.level = new List<int>(new int[GeneratedScore.Scores.Length - 1]);
        CrossPromoRoute.miniRoute(scene, new MiniRouteParams { freshStart = true }, () => ended = true);
        Assert.True(ended);
        ended = false;

        CrossPromoRoute.showPromo(scene, () => ended = true);

        var popUp = popUp<CrossPromoPopUp>();
        // The promos come from the server's data file, two games here, and the pop-up builds one
        // CrossPromoViewer per promo.
        Assert.Equal(new[] { "farm-two", "zoo-rescue" }, Api.Instance.promoGames.getAllPromos().Select(g => g.customId));
        Assert.Equal(2, popUp.itemList.GetComponentsInChildren<CrossPromoViewer>().Length);
        Assert.False(ended);
        // Closing the background ends the route; ended stays false until then.
        popUp.popUpBackground.signalOnClose.Invoke();
        Assert.True(ended);
    }

    [Fact]
    public void ZooPromoOpensFromLevel26OnceAndSavesWhenItWasShown()
    {
        Assert.True(signIn());
        var scene = openSocialScene();
        // With 24 entries the route ends at once; the 25th entry makes it open the zoo promo.
        Api.Instance.currentPlayer.level = new List<int>(new int[24]);
        bool ended = false;
        СustomCrossPromoRoute.miniRoute(scene, new MiniRouteParams { freshStart = true }, () => ended = true);
        Assert.True(ended);

        Api.Instance.currentPlayer.level.Add(0);
        ended = false;
        СustomCrossPromoRoute.miniRoute(scene, new MiniRouteParams { freshStart = true }, () => ended = true);
        var popUp = popUp<Sources.PopUps.ZooCrossPromoPopUp.ZooCrossPromoPopUp>();
        // The shown time is saved under ZooCrossPromoPopUpTimestamp in milliseconds and lies
        // within the last minute.
        Assert.InRange(KeyValue.readLong("ZooCrossPromoPopUpTimestamp"), TimeUtilsMS.Now - 60000, TimeUtilsMS.Now);
        popUp.popUpBackground.signalOnClose.Invoke();
        Assert.True(ended);

        Engine.Run(60);
        // A new fresh-start run after 60 frames opens nothing, since the promo has been shown
        // once.
        СustomCrossPromoRoute.miniRoute(scene, new MiniRouteParams { freshStart = true }, () => { });
        Engine.Run(5);
        Assert.Null(Object.FindObjectOfType<Sources.PopUps.ZooCrossPromoPopUp.ZooCrossPromoPopUp>());
    }

    [Fact]
    public void LikePromptComesOnceBetweenLevelsAndSavesTheLike()
    {
        var scene = openSocialScene();
        // With 15 entries, a fresh start does not show the like prompt, but a run without
        // freshStart does.
        Api.Instance.currentPlayer.level = new List<int>(new int[15]);
        bool ended = false;
        LikeMiniRoute.miniRoute(scene, new MiniRouteParams { freshStart = true }, () => ended = true);
        Assert.True(ended);

        var args = new MiniRouteParams();
        ended = false;
        LikeMiniRoute.miniRoute(scene, args, () => ended = true);
        var popUp = popUp<MessagePopUp>();
        Assert.True(args.likePopUpWasJustShown && LikeGamePopUp.isShown() && !LikeGamePopUp.isLiked());
        popUp.continueButton.signalOnClick.Invoke();

        // Pressing continue saves the like and ends the route; from then on isTimeToShow is false.
        Assert.True(ended && LikeGamePopUp.isLiked());
        Assert.False(LikeMiniRoute.isTimeToShow(new MiniRouteParams()));
    }

    [Fact]
    public void AvatarPickedInThePopUpReachesThePlayerAndTheServer()
    {
        Assert.True(signIn());
        var scene = openSocialScene();
        Sources.PopUps.PlayerAvatarPopUp.PlayerAvatarPopUp.createPopUp(scene);
        var popUp = popUp<Sources.PopUps.PlayerAvatarPopUp.PlayerAvatarPopUp>();

        // Button 3 sets avatar 3 on the client at once, and on the server after requestFriends.
        popUp.allButtons[3].avatar.signalOnClick.Invoke();

        Assert.Equal(3, Api.Instance.currentPlayer.avatar);
        requestFriends();
        Assert.Equal(3, serverPlayer(server).avatar);
    }

    [Fact]
    public void LanguageChosenInThePopUpIsSavedAndApplied()
    {
        Assert.True(signIn());
        // English is saved and reset first, with en and ru supported; the test restores English at
        // the end, since the choice persists in PlayerPrefs under uc_lang.
        Translation.saveLanguage("en");
        Translation.Instance.setSupportedLanguages(new List<string> { "en", "ru" });
        Translation.resetLanguage();
        var scene = openSocialScene();
        Sources.PopUps.LanguageSettingPopUp.LanguageSettingPopUp.createPopUp(scene);
        OneLanguageButton russian = popUp<Sources.PopUps.LanguageSettingPopUp.LanguageSettingPopUp>().defaultLanguage;
        // The pop-up's defaultLanguage button is retargeted to ru before it is clicked.
        russian.languageToSet = OneLanguageButton.Language.ru;

        russian.GetComponent<GGButton>().signalOnClick.Invoke();

        Assert.Equal("ru", PlayerPrefs.GetString("uc_lang"));
        Assert.Equal("ru", Translation.Instance.language);
        Translation.saveLanguage("en");
        Translation.resetLanguage();
    }

    [Fact]
    public void ALifeSentByAFriendIsTakenInTheFriendsPopUp()
    {
        var other = otherPlayer("giving-device");
        Assert.True(signIn());
        // One life is used so the gift has room; the friends and the icons prefab are loaded
        // before the friends pop-up opens.
        LifeManager.Instance.init();
        LifeManager.Instance.useLife();
        requestFrom(other, RequestType.SendLives);
        bool loaded = false;
        FriendsManager.Instance.ensureFriendsLoaded(() => loaded = true);
        Assert.True(wait(() => loaded));
        loadIcons();
        openSocialScene();
        FarmFriendsRoute.startRoute(null, () => { });
        var popUp = popUp<Sources.PopUps.FarmFriendsPopUp.FarmFriendsPopUp>();

        // Exactly one message row is expected, from the SendLives request; accepting it refills
        // lives to MAX_LIVES and clears the request on the server.
        Assert.Single(popUp.messagesGrid.GetComponentsInChildren<Sources.PopUps.FarmFriendsPopUp.OneFarmMessage>()).acceptLifeButton.signalOnClick.Invoke();

        Assert.Equal(LifeManager.MAX_LIVES, LifeManager.Instance.lifeQuantity);
        requestFriends();
        Assert.Empty(serverPlayer(server).requests);
    }

    [Fact]
    public void LifeSentToAFriendFromThePopUpArrivesAndTheFriendIsNotAskedAgainWithinFourHours()
    {
        var other = otherPlayer("friend-device");
        Assert.True(signIn());
        reachLevel(GameStory.SendLives_MinNextLevel);
        befriend(other);
        loadIcons();
        openSocialScene();
        FarmFriendsRoute.startRoute(null, () => { });
        var popUp = popUp<Sources.PopUps.FarmFriendsPopUp.FarmFriendsPopUp>();
        // Single picks this friend's row and fails if there is none or more than one.
        var row = popUp.friendsGrid.GetComponentsInChildren<Sources.PopUps.FarmFriendsPopUp.OneFarmFriend>().Single(r => r.friend.playerId == other.playerId);

        row.buttonSendLife.signalOnClick.Invoke();

        // The sent life shows up in the other player's inbox on the server.
        Assert.True(wait(() => requestsOf(other).Exists(r => r.type == RequestType.SendLives)));
        // init re-reads the sent-request log, so another SendLives to this friend is refused while
        // AskLives is allowed.
        RequestsManager.Instance.init();
        Assert.False(RequestsManager.Instance.canSendRequest(RequestType.SendLives, other.playerId));
        Assert.True(RequestsManager.Instance.canSendRequest(RequestType.AskLives, other.playerId));
        long fiveHoursAgo = TimeUtilsMS.Now - TimeUtilsMS.hoursToMs(5);
        // The log under requests.sent is rewritten as JSON with one pair, the key type::playerId
        // and a send time five hours ago; after init, SendLives to this friend is allowed again.
        KeyValue.writeString("requests.sent", @"{""pairs"":[[""" + (int)RequestType.SendLives + "::" + other.playerId + @"""," + fiveHoursAgo + "]]}");
        RequestsManager.Instance.init();
        Assert.True(RequestsManager.Instance.canSendRequest(RequestType.SendLives, other.playerId));
    }

    [Fact]
    public void AnEmptyNameIsNotOfferedThePopUpFillsTheDefault()
    {
        Assert.True(signIn());
        Api.Instance.currentPlayer.farmName = "Farm";
        var scene = openSocialScene();
        // In pet-name mode the input is prefilled with Dog; OK saves it as petName, while farmName
        // stays Farm on the server.
        ChangePlayerNamePopUp.createPopUp(scene, ChangePlayerNamePopUp.Mode.ChangePetName);
        var popUp = popUp<ChangePlayerNamePopUp>();
        Assert.Equal("Dog", popUp.searchInput.value);

        popUp.okButton.signalOnClick.Invoke();

        requestFriends();
        Assert.Equal("Dog", serverPlayer(server).petName);
        Assert.Equal("Farm", serverPlayer(server).farmName);
    }

    [Fact]
    public void ClosingTheMergePopUpCancelsTheSignInMergeAndKeepsTheDevicePlayer()
    {
        // A second profile linked to the same Facebook user makes the login open the merge pop-up.
        otherPlayer("old-phone", Facebook.Unity.StandInGraph.UserId);
        Assert.True(signIn());
        string me = Api.Instance.currentPlayer.playerId;
        var scene = openSocialScene();
        bool? loggedIn = null;
        SocialLoginRoute.logIn(scene, success => loggedIn = success);
        var popUp = popUp<MergeProfilesPopUp>();

        // Closing instead of choosing keeps the device player current on client and server, with
        // no verifiedServiceId and no merge recorded.
        popUp.popUpBackground.signalOnClose.Invoke();

        Assert.True(wait(() => loggedIn != null));
        Assert.Equal(me, Api.Instance.currentPlayer.playerId);
        Assert.Equal(me, serverPlayer(server).playerId);
        Assert.Null(serverPlayer(server).verifiedServiceId);
        Assert.False(SocialEnsureProfilesMergedRoute.isProfileMerged(ApiAuth.getFbData()));
    }

    [Fact]
    public void TheFacebookAvatarSignsInFirstAndTheChoiceStaysOpen()
    {
        Assert.True(signIn());
        loadIcons();
        var scene = openSocialScene();
        Sources.PopUps.PlayerAvatarPopUp.PlayerAvatarPopUp.createPopUp(scene);
        var popUp = popUp<Sources.PopUps.PlayerAvatarPopUp.PlayerAvatarPopUp>();

        // Avatar 0 starts a Facebook login, which links the server player, and the avatar pop-up
        // does not start hiding.
        popUp.allButtons[0].avatar.signalOnClick.Invoke();

        Assert.True(wait(() => serverPlayer(server).verifiedServiceId == "fb:" + Facebook.Unity.StandInGraph.UserId));
        Assert.True(ApiAuth.Instance.isSocialLoggedIn);
        Assert.False(popUp.hideStarted);
    }

    [Fact]
    public void DecliningTheResetKeepsTheProgress()
    {
        Assert.True(signIn());
        ApiLevel.Instance.setLevelScore(1, 100, 0);
        var scene = openSocialScene();
        bool ended = false;
        ResetProgressRoute.startResetProgressRoute(scene, () => ended = true);

        // noButton declines the reset; the route still ends, and the server keeps the single score
        // of 100.
        popUp<MessagePopUp>().noButton.signalOnClick.Invoke();

        Assert.True(ended);
        requestFriends();
        Assert.Equal(new List<int> { 100 }, serverPlayer(server).level);
    }
}
