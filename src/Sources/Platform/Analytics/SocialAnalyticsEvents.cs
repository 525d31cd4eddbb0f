/*
 * Lists social analytics events: visiting a friend's farm, and sending or accepting friend
 * requests.
 */
namespace Sources.Platform.Analytics
{
    public enum SocialAnalyticsEvents
    {
        VisitFriendFarm,
        SendFriendRequest,
        AcceptFriendRequest
    }
}
