namespace Game.Tests;

using System.Collections.Generic;
using Sources.Backend.PendingActions;
using Sources.Platform.Analytics;
using Sources.Platform.Pushes;
using Sources.Platform.Social;
using Sources.Platform.Social.Requests;
using Xunit;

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
        LoadGame.initStatistics();
        Statistics2_Firebase.onSdkReady(true);

        AnalyticsManager.Instance.logSocialEvent(SocialAnalyticsEvents.VisitFriendFarm);

        Assert.Contains(Firebase.Analytics.FirebaseAnalytics.Events, e => e.Key == "social");
        Assert.Contains(DevToDev.Analytics.Events, e => e.Key == "Social");
        Assert.Contains(UnityEngine.Analytics.Analytics.Events, e => e.Key == "Social");
        Assert.Contains(Facebook.Unity.StandInGraph.AppEvents, e => e.Key == "Social");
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
