/*
 * The player's friends: the social friends' ids are sent to the server, which answers with the
 * social, game and random players. Game friends are added through a friend request and can be
 * deleted; social friends stay. Loading needs the server; offline nothing is loaded.
 */
using System.Collections.Generic;
using Sources.Platform.Analytics;
using Sources.Platform.Social.Requests;

namespace Sources.Platform.Social
{
    /// <summary>
    /// One shared instance is reached through Instance; relogin drops it, so the next access starts
    /// with an empty list, no pending requests and areFriendsLoaded false.
    /// </summary>
    public class FriendsManager
    {
        /// <summary>
        /// Checked only by canAddFriend, against the count of game friends; canAddFriendIfHasSlots
        /// ignores it.
        /// </summary>
        public const int MaxGameFriends = 50;

        private static FriendsManager _instance;
        public static FriendsManager Instance
        {
            get { return _instance ??= new FriendsManager(); }
        }

        public static void relogin()
        {
            _instance = null;
        }

        private FriendsList _friends = new FriendsList();
        /// <summary>
        /// Ids this instance has sent a request to. An id leaves only when its send fails, so a
        /// pending or sent request blocks another one.
        /// </summary>
        private readonly HashSet<string> _requested = new HashSet<string>();

        /// <summary>
        /// Set only after a successful server load and never cleared within an instance;
        /// forceReloadFriends leaves it true.
        /// </summary>
        public bool areFriendsLoaded { get; private set; }

        public List<PlayerShort> gameFriends
        {
            get { return _friends.allFriends; }
        }

        public PlayerShort getRandomFriend()
        {
            // Returns the first random player who is not already a friend, or null when all are
            // friends or the list is empty.
            foreach (PlayerShort p in _friends.randomFriends)
            {
                if (!_friends.isFriend(p.playerId))
                    return p;
            }
            return null;
        }

        public bool canDeleteFriend(PlayerShort friend)
        {
            return _friends.isGameFriend(friend.playerId);
        }

        public bool canAddFriendIfHasSlots(PlayerShort friend)
        {
            return ApiOnline.isOnline && !_friends.isFriend(friend.playerId) && !_requested.Contains(friend.playerId);
        }

        public bool canAddFriend(PlayerShort friend)
        {
            return canAddFriendIfHasSlots(friend) && _friends.gameFriends.Count < MaxGameFriends;
        }

        public void sendFriendRequest(PlayerShort friend)
        {
            // The id is added before sending, so a repeated tap is refused while the request is in
            // flight.
            _requested.Add(friend.playerId);
            AnalyticsManager.Instance.logSocialEvent(SocialAnalyticsEvents.SendFriendRequest);
            ApiFriends.Instance.sendRequest(RequestType.FriendRequest, friend.playerId, success =>
            {
                if (!success)
                    _requested.Remove(friend.playerId);
            });
        }

        public void deleteFriend(PlayerShort friend)
        {
            // The friend is removed locally and from the current player's friend ids before the
            // server answers. The delete's result is ignored, so a failure leaves them removed.
            _friends.removeFriend(friend.playerId);
            Api.Instance.currentPlayer.friends.Remove(friend.playerId);
            ApiFriends.Instance.deleteFriend(friend.playerId, success => { });
        }

        public void ensureFriendsLoaded(CallbackVoid callback)
        {
            if (areFriendsLoaded)
                callback();
            else
                loadFriends(callback);
        }

        public void forceReloadFriends(CallbackVoid callback)
        {
            loadFriends(callback);
        }

        // Starts the load and lets the loading go on without waiting for it.
        public LoadingTask getLoadFriendsInBackgroundTask()
        {
            return LoadingTaskSimple.create(callback =>
            {
                // The load's own callback does nothing and the task completes at once, while
                // loadFriends goes on.
                loadFriends(() => { });
                callback();
            });
        }

        private void loadFriends(CallbackVoid callback)
        {
            // Offline, the callback runs at once and areFriendsLoaded stays false, so a later
            // ensureFriendsLoaded tries again.
            if (!ApiOnline.isOnline)
            {
                callback();
                return;
            }
            SocialFriends.Instance.initFriends(socialReady =>
            {
                List<string> ids = new List<string>();
                // If the social side is not ready, an empty id list is still sent to the server.
                if (socialReady)
                {
                    foreach (SocialFriend f in SocialFriends.Instance.gameFriends)
                        ids.Add(f.externalId);
                }
                ApiFriends.Instance.getFriendsInfoByServiceIds(ids, (success, list) =>
                {
                    // On failure the previous list and flag are kept, and the callback still runs.
                    if (success)
                    {
                        _friends = list;
                        areFriendsLoaded = true;
                        if (socialReady)
                            attachSocialAccounts();
                    }
                    callback();
                });
            });
        }

        private void attachSocialAccounts()
        {
            foreach (SocialFriend f in SocialFriends.Instance.gameFriends)
            {
                foreach (PlayerShort p in _friends.socialFriends)
                {
                    // Links a player to a social friend when verifiedServiceId equals externalId;
                    // social friends with no match keep whatever socialAccount they had.
                    if (p.verifiedServiceId == f.externalId)
                        p.socialAccount = f;
                }
            }
        }
    }
}
