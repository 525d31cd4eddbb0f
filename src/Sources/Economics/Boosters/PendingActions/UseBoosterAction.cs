/*
 * Collects the server ids of used boosters and stores them as an int array under "booster" in the
 * pending action's parameters. When replayed, it takes one of each listed booster from the player.
 */
using System.Collections.Generic;
using Sources.Backend.PendingActions;

namespace Sources.Economics.Boosters.PendingActions
{
    public class UseBoosterAction : PendingAction
    {
        private List<int> booster_server_ids = new List<int>();

        public UseBoosterAction() : base(PendingActionType.UseBooster)
        {
        }

        public void useBooster(int server_id)
        {
            // Repeated ids are kept, so using a booster twice subtracts two.
            booster_server_ids.Add(server_id);
        }

        protected override JSONObject getActionParams()
        {
            var obj = new JSONObject();
            obj.set("booster", JSONArray.toArray(booster_server_ids));
            return obj;
        }

        protected override void readActionParams(JSONObject obj)
        {
            // Replaces the list rather than appending to it.
            booster_server_ids = JSONArray.readInt(obj.getArray("booster"));
        }

        public override void updatePlayer(Player player)
        {
            foreach (var server_id in booster_server_ids)
            {
                BoostersPendingActionUtils.subtractBoosterByServerId(player, server_id, 1);
            }
        }
    }
}
