/*
 * Requests between players (friend request, ask for a life, send a life). Incoming ones arrive in
 * the player's data; accepting acts on the request's type and closes it, cancelling only closes it
 * (a CloseRequestPendingAction). A request of one type goes to one player once in a RequestsHistory interval (4 h);
 * lives are sent from GameStory.SendLives_MinNextLevel.
 */
using System.Collections.Generic;
using Sources.Backend.PendingActions;
using Sources.Economics.Lives;
using Sources.Platform.Analytics;
using Sources.Platform.Social.PendingActions;
using Sources.Platform.Social.Requests;

namespace Sources.Platform.Social
{
    /// <summary>
    /// Lazily created singleton. After relogin clears it, the next Instance access builds a new
    /// manager with an empty sent history until init runs again.
    /// </summary>
    public class RequestsManager
    {
        private const string STORAGE_SENT = "requests.sent";

        private static RequestsManager _instance;
        public static RequestsManager Instance
        {
            get { return _instance ??= new RequestsManager(); }
        }

        public static void relogin()
        {
            _instance = null;
        }

        /// <summary>
        /// History of the requests this client has sent, kept under STORAGE_SENT. canSendRequest
        /// checks it for each type and player.
        /// </summary>
        private RequestsHistory _sent = new RequestsHistory();

        public void init()
        {
            // Reads the saved JSON and falls back to an empty JSON object when nothing was stored.
            _sent = JSONObject.read<RequestsHistory>(new JSONObject(KeyValue.readString(STORAGE_SENT, "{}")));
        }

        public List<RequestInfo> getIncomingRequests()
        {
            return Api.Instance.currentPlayer.requests;
        }

        public bool canSendRequest(RequestType type, string playerId)
        {
            // SendLives also needs the player's next level to be at least the configured minimum.
            // Every type, SendLives included, must also pass the sent-history check.
            return (type != RequestType.SendLives || LevelManager.Instance.playerNextLevel >= GameStory.SendLives_MinNextLevel) && _sent.canSendRequest(type, playerId);
        }

        public void sendRequest(RequestType type, string playerId)
        {
            // The history is updated and saved before the server call, and the callback ignores
            // the result, so a send that fails still counts in the history.
            _sent.onRequestSent(type, playerId);
            KeyValue.writeString(STORAGE_SENT, _sent.toJSON().ToString());
            ApiFriends.Instance.sendRequest(type, playerId, success => { });
        }

        public void cancelUnknownRequests()
        {
            // Iterates over a ToArray snapshot, so the loop is not disturbed if cancelling changes
            // the incoming list.
            foreach (RequestInfo r in getIncomingRequests().ToArray())
            {
                if (r.type == RequestType.Unknown)
                    cancelRequest(r);
            }
        }

        /// <summary>
        /// Only FriendRequest, SendLives and AskLives have an effect, but every request is closed
        /// at the end. The friend reload happens only when the server reports the friend as added,
        /// and closing does not wait for it.
        /// </summary>
        public void acceptRequest(RequestInfo request)
        {
            if (request.type == RequestType.FriendRequest)
            {
                AnalyticsManager.Instance.logSocialEvent(SocialAnalyticsEvents.AcceptFriendRequest);
                ApiFriends.Instance.addFriend(request, added =>
                {
                    if (added)
                        FriendsManager.Instance.forceReloadFriends(() => { });
                });
            }
            else if (request.type == RequestType.SendLives)
            {
                LifeManager.Instance.returnLife();
            }
            else if (request.type == RequestType.AskLives)
            {
                // Answers the asker with SendLives through sendRequest, so the reply is recorded
                // in the history without a canSendRequest check.
                sendRequest(RequestType.SendLives, request.fromId);
            }
            cancelRequest(request);
        }

        public void cancelRequest(RequestInfo request)
        {
            // Closing is queued as a pending action that carries only the request id.
            ApiPendingActions.Instance.addAction(new CloseRequestPendingAction { requestId = request.requestId });
        }

        public void acceptAllRequests()
        {
            // Uses a snapshot for the same reason as cancelUnknownRequests, since accepting closes
            // each request.
            foreach (RequestInfo r in getIncomingRequests().ToArray())
                acceptRequest(r);
        }
    }
}
