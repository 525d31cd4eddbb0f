/*
 * Holds three friend lists read from JSON, plus a combined allFriends list of social and game
 * friends. fromJSON filters each incoming list through removeDuplicates, whose knownFriends
 * dictionary is shared across the lists in one read. The read order social, game, random therefore
 * decides which list keeps a player who appears in several. Random friends are shuffled and left
 * out of allFriends, so isFriend does not match them.
 */
using System.Collections.Generic;

namespace Sources.Platform.Social
{
    public class FriendsList : JSONSupport
    {
        public List<PlayerShort> socialFriends = new();
        public List<PlayerShort> gameFriends = new();
        public List<PlayerShort> randomFriends = new();
        public readonly List<PlayerShort> allFriends = new();

        private readonly Dictionary<string, PlayerShort> knownFriends = new();

        public FriendsList() {}

        /// <summary>
        /// Drops entries with an empty id, ids already seen and the current player's own id; for
        /// example, social [A, B] followed by game [B, C] yields game [C].
        /// </summary>
        private List<PlayerShort> removeDuplicates(List<PlayerShort> list)
        {
            List<PlayerShort> result = new();
            string currentId = Api.Instance.currentPlayer.playerId;
            foreach (PlayerShort player in list)
            {
                if (!string.IsNullOrEmpty(player.playerId) && !knownFriends.ContainsKey(player.playerId) && player.playerId != currentId)
                {
                    knownFriends[player.playerId] = player;
                    result.Add(player);
                }
            }

            return result;
        }

        public bool isGameFriend(string playerId)
        {
            return containsFriend(gameFriends, playerId);
        }

        public bool isFriend(string playerId)
        {
            return containsFriend(allFriends, playerId);
        }

        private bool containsFriend(List<PlayerShort> list, string playerId)
        {
            foreach (PlayerShort player in list)
            {
                if (player.playerId == playerId)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// randomFriends and knownFriends are left unchanged.
        /// </summary>
        public void removeFriend(string playerId)
        {
            removeFriendFromList(playerId, socialFriends);
            removeFriendFromList(playerId, gameFriends);
            removeFriendFromList(playerId, allFriends);
        }

        private void removeFriendFromList(string playerId, List<PlayerShort> list)
        {
            list.RemoveAll(p => p.playerId == playerId);
        }

        public override void fromJSON(JSONObject obj)
        {
            // When a key is absent, that list keeps its previous contents but is no longer part of
            // the freshly cleared allFriends.
            allFriends.Clear();
            knownFriends.Clear();
            if (obj.hasKey("social"))
            {
                socialFriends = removeDuplicates(JSONArray.read<PlayerShort>(obj.getArray("social")));
                allFriends.AddRange(socialFriends);
            }

            if (obj.hasKey("game"))
            {
                gameFriends = removeDuplicates(JSONArray.read<PlayerShort>(obj.getArray("game")));
                allFriends.AddRange(gameFriends);
            }

            if (obj.hasKey("random"))
            {
                randomFriends = removeDuplicates(JSONArray.read<PlayerShort>(obj.getArray("random")));
                URandom.shuffleArray(randomFriends);
            }
        }
    }
}
