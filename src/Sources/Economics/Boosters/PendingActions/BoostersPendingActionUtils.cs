/*
 * Keeps a player's booster counts in a list indexed by server id, padding the list as needed, and
 * applies additions and subtractions to it; the by-booster variant first maps a Booster to its
 * server id.
 */
namespace Sources.Economics.Boosters.PendingActions
{
    public static class BoostersPendingActionUtils
    {
        public static void subtractBoosterByServerId(Player player, int booster_server_id, int quantity)
        {
            // Pads with zeros so the index exists; e.g. with 3 entries and id 5, three zeros are
            // appended.
            while (player.boosters.Count <= booster_server_id)
                player.boosters.Add(0);

            // Taking more than is held leaves zero, never a negative count.
            if (player.boosters[booster_server_id] >= quantity)
                player.boosters[booster_server_id] -= quantity;
            else
                player.boosters[booster_server_id] = 0;
        }

        public static void addBoosterByServerId(Player player, int server_id, int quantity)
        {
            while (player.boosters.Count <= server_id)
                player.boosters.Add(0);

            player.boosters[server_id] += quantity;
        }

        public static void addBoosterByBoosterId(Player player, Booster booster, int quantity)
        {
            var server_id = BoosterManager.Instance.getServerIdByBooster(booster);

            addBoosterByServerId(player, server_id, quantity);
        }
    }
}
