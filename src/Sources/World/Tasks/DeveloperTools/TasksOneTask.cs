/*
 * Inspector component that holds one task's editable data, plus a serializable paid decor entry.
 * serverIds maps state names to server ids, and the lookups go from an id back to its state or
 * from a state to its ids. A paid decor item is looked up first in paidDecorItems, then in the
 * first ChangeStateChoose action that has a nonzero serverId4. If neither matches, a bare item is
 * built.
 */
using System.Collections.Generic;
using Sources.World.Dialogs.Entities;
using Sources.World.Tasks.Entities;
using MireRa.DeveloperTools.CustomDictionaries;
using UnityEngine;

namespace Sources.World.Tasks.DeveloperTools
{
    [DisallowMultipleComponent]
    public class TasksOneTask : MonoBehaviour
    {
        public int taskId;
        [TextArea(2, 10)]
        public string title;
        public Sprite icon;
        public Sprite timerHeroIcon;
        public int stars = 1;
        public bool isMultiPart = false;
        /// <summary>
        /// Default of 2 parts, which applies when isMultiPart is set.
        /// </summary>
        public int totalParts = 2;
        public int doneParts = 0;

        public string groupId;

        public DictionaryStringInt serverIds = new DictionaryStringInt();

        //paid decor
        public const int INITIAL_SERVER_ID_PAID_DECOR_OLD = 14;
        public const int INITIAL_SERVER_ID_PAID_DECOR = 15;
        public const int MAX_PAID_DECOR = 15;

        public int paidDecorCount;
        public List<PaidDecorItem> paidDecorItems = new List<PaidDecorItem>();
        public List<int> paidDecorOrder = new List<int>();

        /// <summary>
        /// Linear reverse lookup. If several states share an id, the first one enumerated wins. It
        /// returns null if no state has the id.
        /// </summary>
        public string getStateByServerId(int id) {
            foreach (var pair in serverIds.dictionary) {
                if (pair.Value == id) {
                    return pair.Key;
                }
            }
            return null;
        }

        /// <summary>
        /// A null or empty state gives an empty list. Otherwise it collects each of the four server
        /// ids of every ChangeStateChoose action that maps to the state, then the ids of paid decor
        /// items with that mapState. The same id can appear more than once. Example: with serverIds
        /// {"open": 3} and an action whose serverId1 is 3, "open" gives [3].
        /// </summary>
        public List<int> getServerIdsByState(string state) {
            var result = new List<int>();
            if (string.IsNullOrEmpty(state))
                return result;
            foreach (var action in actions) {
                if (action.type == TaskActionType.ChangeStateChoose) {
                    if (state == getStateByServerId(action.serverId1))
                        result.Add(action.serverId1);
                    if (state == getStateByServerId(action.serverId2))
                        result.Add(action.serverId2);
                    if (state == getStateByServerId(action.serverId3))
                        result.Add(action.serverId3);
                    if (state == getStateByServerId(action.serverId4))
                        result.Add(action.serverId4);
                }
            }
            var paidDecorItems = this.paidDecorItems.FindAll(obj => obj.mapState == state);
            foreach (var item in paidDecorItems) {
                result.Add(item.serverId);
            }
            return result;
        }

        public List<TasksOneTask> dependencies = new List<TasksOneTask>();

        public List<SerTaskAction> actions = new List<SerTaskAction>();

        /// <summary>
        /// Returns the first ChangeStateChoose action with a nonzero serverId4, or null.
        /// </summary>
        public SerTaskAction getOldPaidStateChangeAction() {
            foreach (var action in actions) {
                if (action.type == TaskActionType.ChangeStateChoose && action.serverId4 != 0) {
                    return action;
                }
            }
            return null;
        }

        /// <summary>
        /// Builds a new item on each call. mapState is null when serverId4 has no state in
        /// serverIds.
        /// </summary>
        public PaidDecorItem getOldPaidDecorItem() {
            var action = getOldPaidStateChangeAction();
            if (action == null)
                return null;
            var serverId = action.serverId4;
            var item = new PaidDecorItem() {
                serverId = serverId,
                mapState = getStateByServerId(serverId),
                price = action.price
            };
            return item;
        }

        /// <summary>
        /// Returns null only for ids of 0 or less. An unknown id gets a new item with an empty
        /// mapState, so its hasValidState is false.
        /// </summary>
        public PaidDecorItem getPaidDecorItem(int serverId) {
            if (serverId <= 0) {
                return null;
            }
            foreach (var item in paidDecorItems) {
                if (item.serverId == serverId) {
                    return item;
                }
            }
            var oldItem = getOldPaidDecorItem();
            if (oldItem != null && oldItem.serverId == serverId) {
                return oldItem;
            }
            var defaultItem = new PaidDecorItem() {
                serverId = serverId
            };
            return defaultItem;
        }
    }

    [System.Serializable]
    public class PaidDecorItem : JSONSupport
    {
        [SerializeField] public int serverId;
        [SerializeField] public string mapState = string.Empty;
        [SerializeField] public int price;

        /// <summary>
        /// Valid only with a positive server id and a non-empty map state.
        /// </summary>
        public bool hasValidState() {
            if (serverId <= 0)
                return false;
            var hasValidState = !string.IsNullOrEmpty(mapState);
            return hasValidState;
        }

        /// <summary>
        /// Uses the keys se, st and pr, which fromJSON reads back.
        /// </summary>
        public override JSONObject toJSON()
        {
            var obj = new JSONObject();
            obj.set("se", serverId);
            obj.set("st", mapState);
            obj.set("pr", price);
            return obj;
        }

        public override void fromJSON(JSONObject obj)
        {
            serverId = obj.getInt("se");
            mapState = obj.getString("st");
            price = obj.getInt("pr");
        }

    }
}
