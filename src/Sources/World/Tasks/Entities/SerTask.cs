/*
 * JSON form of a task using short keys. Optional fields are written only when set or non-empty,
 * and read only when their key is present. isVariationTask is not written. fromJSON sets it when
 * any action is ChangeStateChoose, and SerAllTasks uses it to index tasks by group. Helper methods
 * look up prices, states, the timer and the variation action from the loaded lists.
 */
using System.Collections.Generic;
using Sources.World.Dialogs.Entities;

namespace Sources.World.Tasks.Entities
{
    public class SerTask : JSONSupport
    {
        /// <summary>
        /// One link from a state name to a server id, stored under st and se.
        /// </summary>
        public class Pair: JSONSupport
        {
            public string stateId;
            public int serverId;

            public override JSONObject toJSON() {
                JSONObject obj = new JSONObject();
                obj.set("st", stateId);
                obj.set("se", serverId);
                return obj;
            }

            public override void fromJSON(JSONObject obj) {
                stateId = obj.getString("st");
                serverId = obj.getInt("se");
            }
        }

        /// <summary>
        /// Price of one paid decor server id, stored under se and pr.
        /// </summary>
        public class PricePair : JSONSupport
        {
            public int serverId;
            public int price;

            public override JSONObject toJSON()
            {
                var obj = new JSONObject();
                obj.set("se", serverId);
                obj.set("pr", price);
                return obj;
            }

            public override void fromJSON(JSONObject obj)
            {
                serverId = obj.getInt("se");
                price = obj.getInt("pr");
            }
        }

        public int taskId;
        public int stars;
        public string title;
        public string icon;

        public string timerHeroIcon;

        public bool isMultiPart;
        /// <summary>
        /// Stays 2 when "tp" is absent.
        /// </summary>
        public int totalParts = 2;
        public int doneParts;

        public string groupId;

        public bool isVariationTask;

        public List<Pair> serverIds;


        public List<PricePair> paidDecorPrices;
        public List<int> paidDecorOrder;


        public List<int> dependencies;
        public List<SerTaskAction> actions;

        /// <summary>
        /// Returns the price of the first matching entry, or 0 when there is no list or no match.
        /// </summary>
        public int getPriceForServerId(int serverId) {
            if (paidDecorPrices != null) {
                foreach (var pair in paidDecorPrices) {
                    if (pair.serverId == serverId) {
                        return pair.price;
                    }
                }
            }
            return 0;
        }

        /// <summary>
        /// Returns the state of the first pair with the id, or null.
        /// </summary>
        public string getStateByServerId(int server_id) {
            if (serverIds != null) {
                foreach (var pair in serverIds) {
                    if (pair.serverId == server_id) {
                        return pair.stateId;
                    }
                }
            }
            return null;
        }

        public override JSONObject toJSON()
        {
            var obj = new JSONObject();
            obj.set("ti", taskId);
            // The title passes through SerDialogPhrase.removeLines, so a title read back may
            // differ from the one that was set.
            obj.set("t", SerDialogPhrase.removeLines(title));
            obj.set("i", icon);
            obj.set("s", stars);
            if (timerHeroIcon != null)
                obj.set("thi", timerHeroIcon);

            // Part counts are written only for multi-part tasks. On reading, the presence of "tp"
            // is what marks a task as multi-part.
            if (isMultiPart)
            {
                obj.set("tp", totalParts);
                obj.set("dp", doneParts);
            }

            if (groupId != null)
                obj.set("gi", groupId);

            if (serverIds != null && serverIds.Count > 0)
                obj.set("si", serverIds);

            if (paidDecorPrices != null && paidDecorPrices.Count > 0)
                obj.set("pdp", paidDecorPrices);
            
            if (paidDecorOrder != null && paidDecorOrder.Count > 0)
                obj.set("pdo", JSONArray.toArray(paidDecorOrder));

            if (dependencies != null && dependencies.Count > 0)
                obj.set("d", JSONArray.toArray(dependencies));
            
            if (actions != null && actions.Count > 0)
                obj.set("a", actions);
            return obj;
        }
        /// <summary>
        /// Fields whose key is absent keep their current values, so reading into a fresh instance
        /// leaves them at their defaults.
        /// </summary>
        public override void fromJSON(JSONObject obj)
        {
            taskId = obj.getInt("ti");
            title = obj.getString("t");
            icon = obj.getString("i");
            stars = obj.getInt("s");
            if (obj.hasKey("thi"))
                timerHeroIcon = obj.getString("thi");

            if (obj.hasKey("tp"))
            {
                isMultiPart = true;
                doneParts = obj.getInt("dp");
                totalParts = obj.getInt("tp");
            }

            if (obj.hasKey("gi"))
                groupId = obj.getString("gi");

            if (obj.hasKey("si"))
                serverIds = JSONArray.read<Pair>(obj.getArray("si"));

            if (obj.hasKey("pdp"))
                paidDecorPrices = JSONArray.read<PricePair>(obj.getArray("pdp"));
            
            if (obj.hasKey("pdo"))
                paidDecorOrder = JSONArray.readInt(obj.getArray("pdo"));

            if (obj.hasKey("d"))
                dependencies = JSONArray.readInt(obj.getArray("d"));

            if (obj.hasKey("a"))
                actions = JSONArray.read<SerTaskAction>(obj.getArray("a"));

            // Ensures actions is non-null, so the loop below and getVariationTask can iterate it.
            if (actions == null) actions = new List<SerTaskAction>();

            foreach (var action in actions)
            {
                if (action.type == TaskActionType.ChangeStateChoose)
                    isVariationTask = true;
            }
        }

        /// <summary>
        /// Returns the timerTime of the first ChangeStateWithTimer action multiplied by 1000, so 30
        /// gives 30000. It returns 0 when there is no such action.
        /// </summary>
        public long getTimerTime()
        {
            if (actions != null)
            {
                foreach (var action in actions)
                {
                    if (action.type == TaskActionType.ChangeStateWithTimer)
                    {
                        return action.timerTime * 1000;
                    }
                }
            }

            return 0;
        }

        /// <summary>
        /// Returns the first ChangeStateChoose action, or null. It iterates actions without a null
        /// check, relying on fromJSON to have filled it.
        /// </summary>
        public SerTaskAction getVariationTask()
        {
            foreach (var action in actions)
            {
                if (action.type == TaskActionType.ChangeStateChoose)
                {
                    return action;
                }
            }

            return null;
        }
    }
}
