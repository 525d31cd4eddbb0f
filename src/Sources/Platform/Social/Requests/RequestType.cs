/*
 * Kinds of social requests. Unknown is explicitly 0, the default value.
 */
namespace Sources.Platform.Social.Requests
{
    public enum RequestType
    {
        Unknown = 0,
        FriendRequest,
        SendLives,
        AskLives
    }
}
