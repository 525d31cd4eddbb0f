namespace Game.Tests;

using System.Collections.Generic;
using Sources.Backend.PendingActions;
using Sources.Platform.Analytics;
using Sources.Platform.Pushes;
using Sources.Platform.Social;
using Sources.Platform.Social.Requests;
using Sources.Platform.Social.Routes;
using Sources.PopUps.MergeProfilesPopUp;
using UnityEngine;
using Xunit;

public class SocialTestScene : GameScene
{
}

// Issue 10: friends and requests, pushes, analytics and the rate prompt, against the game-server stand-in.
public class SocialTests : ServerTestBase
{
    public SocialTests()
    {
        Social.init(new FacebookSocial(new FacebookParams()));
        FriendsManager.relogin();
        RequestsManager.relogin();
        RequestsManager.Instance.init();
    }

    private static SocialTestScene openScene()
    {
        SocialTestScene scene = null;
        LoadingTaskExecutor.execute(GameScene.getOpenSceneLoadingTask<SocialTestScene>("SocialTestScene", opened => scene = opened), () => { });
        Assert.True(Engine.RunUntil(() => scene != null, 60));
        Engine.Run(2);
        SocialAuthenticate.Instance.initSDK(ready => { });
        return scene;
    }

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
        body.set("data", new JSONObject(@"{""type"":" + (int)type + @",""to"":""" + Api.Instance.currentPlayer.playerId + @"""}"));
        Assert.True(post("/play/request/send/", body).getBool("success"));
        bool done = false;
        ApiPendingActions.Instance.updatePlayerFromBackend(Api.LONG_TIMEOUT, (success, json, status) => done = true);
        Assert.True(wait(() => done));
        return RequestsManager.Instance.getIncomingRequests().Find(r => r.fromId == other.playerId && r.type == type);
    }

    [Fact]
    public void FacebookSignInLinksTheAccountAndSignOutForgetsIt()
    {
        Assert.True(signIn());
        var scene = openScene();

        Assert.True(facebookLogIn(scene));

        Assert.True(ApiAuth.Instance.isSocialLoggedIn);
        Assert.Equal("fb:" + Facebook.Unity.StandInGraph.UserId, serverPlayer(server).verifiedServiceId);
        Assert.Equal(serverPlayer(server).verifiedServiceId, Api.Instance.currentPlayer.verifiedServiceId);
        bool? signedOut = null;
        SocialLoginRoute.logOut(scene, success => signedOut = success);
        Assert.True(signedOut);
        Assert.False(ApiAuth.Instance.isSocialLoggedIn);
    }

    [Fact]
    public void ProfileMergeKeepsThePlayerChosenInThePopUp()
    {
        var other = otherPlayer("old-phone", Facebook.Unity.StandInGraph.UserId);
        Assert.True(signIn());
        var scene = openScene();
        bool? loggedIn = null;
        SocialLoginRoute.logIn(scene, success => loggedIn = success);
        MergeProfilesPopUp popUp = null;
        Assert.True(wait(() => (popUp = Object.FindObjectOfType<MergeProfilesPopUp>()) != null));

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
        var scene = openScene();
        ChangePlayerNamePopUp.createPopUp(scene, ChangePlayerNamePopUp.Mode.ChangeFarmName);
        ChangePlayerNamePopUp popUp = null;
        Assert.True(Engine.RunUntil(() => (popUp = Object.FindObjectOfType<ChangePlayerNamePopUp>()) != null, 30));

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
        var scene = openScene();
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
        Assert.True(args.inviteFriendsPopUpWasJustShown);
        popUp.continueButton.signalOnClick.Invoke();

        Assert.True(ended);
        Engine.Run(60);
        InviteFriends.miniRouteInvite(scene, new MiniRouteParams { freshStart = true }, () => { });
        Engine.Run(5);
        Assert.Null(Object.FindObjectOfType<MessagePopUp>());
    }

    [Fact]
    public void TermsOfServiceAreAskedUntilAcceptedOnce()
    {
        openScene();
        bool accepted = false;
        Sources.PopUps.TermsOfServicePopUp.EnsureTermsOfServiceRoute.startRoute(() => accepted = true);
        Sources.PopUps.TermsOfServicePopUp.TermsOfServicePopUp popUp = null;
        Assert.True(Engine.RunUntil(() => (popUp = Object.FindObjectOfType<Sources.PopUps.TermsOfServicePopUp.TermsOfServicePopUp>()) != null, 30));
        Assert.False(accepted);

        popUp.buttonAccept.signalOnClick.Invoke();
        Assert.True(Engine.RunUntil(() => accepted, 120));

        bool again = false;
        Sources.PopUps.TermsOfServicePopUp.EnsureTermsOfServiceRoute.startRoute(() => again = true);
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
        Assert.False(FriendsManager.Instance.canAddFriendIfHasSlots(friend));

        FriendsManager.Instance.deleteFriend(friend);

        Assert.True(wait(() => !serverPlayer(server).friends.Contains(other.playerId)));
        Assert.False(FriendsManager.Instance.canDeleteFriend(friend));
    }

    [Fact]
    public void AskedLifeIsSentBackOnceAndACancelledRequestIsClosed()
    {
        var other = otherPlayer("asking-device");
        Assert.True(signIn());
        RequestInfo ask = requestFrom(other, RequestType.AskLives);
        RequestInfo unwanted = requestFrom(other, RequestType.FriendRequest);

        RequestsManager.Instance.acceptRequest(ask);
        RequestsManager.Instance.cancelRequest(unwanted);
        requestFriends();

        Assert.Empty(serverPlayer(server).requests);
        Assert.False(RequestsManager.Instance.canSendRequest(RequestType.SendLives, other.playerId));
        Assert.True(RequestsManager.Instance.canSendRequest(RequestType.AskLives, other.playerId));
        var reply = new JSONObject();
        reply.set("token", other.token);
        reply.set("playerId", other.playerId);
        reply.set("data", new JSONObject());
        List<RequestInfo> received = JSONArray.read<RequestInfo>(post("/play/player/", reply).getObject("player").getArray("requests"));
        Assert.Equal(RequestType.SendLives, Assert.Single(received).type);
    }

    [Fact]
    public void FriendsAreNotLoadedWithoutTheServer()
    {
        server.Stop();
        Assert.True(signIn());

        bool done = false;
        FriendsManager.Instance.ensureFriendsLoaded(() => done = true);
        Assert.True(wait(() => done));

        Assert.False(FriendsManager.Instance.areFriendsLoaded);
        Assert.Null(FriendsManager.Instance.getRandomFriend());
    }

    [Fact]
    public void LaunchRemindersArePlannedWithTheServerAndDay1IsCancelled()
    {
        Assert.True(signIn());
        MireRaNative.Instance.setPushNotificationToken("push-token");
        string me = Api.Instance.currentPlayer.playerId;

        PushNotificationsManager.scheduleNotificationsOnAppLaunch();
        Assert.True(wait(() => server.getScheduledPushes(me).Contains("day1")));
        Assert.Contains("day0", server.getScheduledPushes(me));

        PushNotificationsManager.cancelNotification("day1");
        Assert.True(wait(() => !server.getScheduledPushes(me).Contains("day1")));
    }

    [Fact]
    public void AnalyticsEventsReachEveryProvider()
    {
        Statistics2.setPlayerContext(new Statistics2.UserData { playerId = "me", level = 1 }, null);
        LoadGame.initStatistics();
        Statistics2_Firebase.onSdkReady(true);
        SocialAuthenticate.Instance.initSDK(ready => { });

        AnalyticsManager.Instance.logLevelWin(new MainLevelInfoExtra(null));

        Assert.Contains(Firebase.Analytics.FirebaseAnalytics.Events, e => e.Key.StartsWith("level"));
        Assert.Contains(DevToDev.Analytics.Events, e => e.Key == "Level Win");
        Assert.Contains(UnityEngine.Analytics.Analytics.Events, e => e.Key == "LevelWin");
        Assert.Contains(Facebook.Unity.StandInGraph.AppEvents, e => e.Key == "Level Win");
    }

    [Fact]
    public void RatePromptComesAfterAWinFromLevel11AtLaunchGaps()
    {
        Player player = Api.Instance.currentPlayer;
        player.level = new List<int>(new int[10]);
        var afterWin = new MiniRouteParams { hasJustWonLevel = true };
        bool showsAt(int launch)
        {
            player.launch = launch;
            return RateMiniRoute.isTimeToShow(afterWin);
        }

        Assert.False(RateMiniRoute.isTimeToShow(new MiniRouteParams()));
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
}
