/*
 * Holds one production building's saved state: box and shelf content id lists, the active product
 * with its time, and two upgrade counters. It converts from and to a positional JSON array [box,
 * shelf, [activeId, time], [boxUpgrades, shelfUpgrades]]. readFactories and saveFactories map a
 * JSON array to a list of factories and back. convertToLocalTime shifts the stored active product
 * time through Player.convertTime.
 */
using System.Collections.Generic;

namespace Sources.Builder.Entities
{
    public class PlayerFactory
    {
        
        public List<int> boxContent = new List<int>();
        public List<int> shelfContent = new List<int>();
        public int activeProductId;
        public long activeProductTime;
        public int boxUpgrades;
        public int shelfUpgrades;
        
        /// <summary>
        /// Positions of the sub-arrays inside one factory array; the write order in saveToJSON
        /// matches these indexes.
        /// </summary>
        private const int BOX_CONTENT_SUBARRAY = 0;
        private const int SHELF_CONTENT_SUBARRAY = 1;
        private const int ACTIVE_CONTENT_SUBARRAY = 2;
        private const int UPGRADES_SUBARRAY = 3;
        
        public PlayerFactory()
        {
        }
        
        void readFromJSON(JSONArray factoryArray)
        {
            // An array with fewer than four elements leaves every field at its default; active or
            // upgrade pairs shorter than two leave only those fields unchanged.
            if (factoryArray.Count >= 4)
            {
                boxContent = JSONArray.readInt(factoryArray.getArray(BOX_CONTENT_SUBARRAY));
                shelfContent = JSONArray.readInt(factoryArray.getArray(SHELF_CONTENT_SUBARRAY));
                
                var active = factoryArray.getArray(ACTIVE_CONTENT_SUBARRAY);
                if (active != null && active.Count >= 2)
                {
                    activeProductId = active.getInt(0);
                    activeProductTime = active.getLong(1);
                }
                
                var upgrades = factoryArray.getArray(UPGRADES_SUBARRAY);
                if (upgrades != null && upgrades.Count >= 2)
                {
                    boxUpgrades = upgrades.getInt(0);
                    shelfUpgrades = upgrades.getInt(1);
                }
            }
        }
        
        JSONArray saveToJSON()
        {
            var result = new JSONArray();
            result.root.Add(boxContent);
            result.root.Add(shelfContent);
            // The active id is widened to long so the pair fits one list type together with the
            // time.
            result.root.Add(new List<long> {
                (long) activeProductId,
                activeProductTime
            });
            result.root.Add(new List<int> {
                boxUpgrades,
                shelfUpgrades
            });
            return result;
        }
        
        public void convertToLocalTime(long serverTime, long localTime)
        {
            // Zero means there is no active product time, so it stays zero instead of being
            // shifted.
            if (activeProductTime != 0)
            {
                activeProductTime = Player.convertTime(activeProductTime, serverTime, localTime);
            }
        }
        
        public static List<PlayerFactory> readFactories(JSONArray arr)
        {
            var factories = new List<PlayerFactory>();
            if (arr != null)
            {
                for (var i = 0; i < arr.Count; ++i)
                {
                    var factoryArr = arr.getArray(i);
                    var fact = new PlayerFactory();
                    // A missing entry still yields a default factory, so list indexes line up with
                    // array positions.
                    if (factoryArr != null)
                    {
                        fact.readFromJSON(factoryArr);
                    }
                    factories.Add(fact);
                }
            }
            return factories;
        }
        
        public static JSONArray saveFactories(List<PlayerFactory> factories)
        {
            var arr = new JSONArray();
            foreach (var fact in factories)
            {
                arr.root.Add(fact.saveToJSON().root);
            }
            return arr;
        }
    }
}
