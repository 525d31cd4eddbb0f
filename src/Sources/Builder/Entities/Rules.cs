/*
 * Holds the game rules loaded from JSON: config, per-level farm benefits, barn products,
 * factories, animal houses, barn capacity levels, crystal prices and per-farm-level order rules.
 * fromJSON keeps each catalog as a list in JSON order, returned by the getAll methods, and as a
 * dictionary by id for lookups that return null on unknown ids. Farm and barn capacity lookups are
 * 1-based, while order rules are indexed directly by farm level starting at 0. The getters expect
 * fromJSON to have run, since the dictionaries and most lists are null before then.
 */
using System;
using System.Collections.Generic;

namespace Sources.Builder.Entities
{
    public class Rules : JSONSupport
    {
        public RulesConfig config;
        public List<FarmLevelBenefit> farmLevels;
        /// <summary>
        /// One entry per farm level from 0 to the highest farm level, filled by readOrdersRules.
        /// </summary>
        public readonly List<OrdersLevelRule> ordersLevelRules = new List<OrdersLevelRule>();

        List<BarnProduct> barnProductsOrder;
        List<FactoryInfo> factoriesOrder;
        List<AnimalHouseInfo> animalHousesOrder;
        
        Dictionary<int, BarnProduct> barnProducts;
        Dictionary<int, FactoryInfo> factories;
        Dictionary<int, AnimalHouseInfo> animalHouses;
        
        List<BarnCapacityInfo> barnCapacityLevels;
        
        public CrystalsPricelist crystalsPrices;
        
        public List<int> ordersProducts = new List<int>();
        public List<int> ordersRewards = new List<int>();
        
        public Rules()
        {
        }
        
        public OrdersLevelRule getOrderLevelRule(int level)
        {
            // Negative levels and levels above the highest farm level return null.
            if (level < 0)
            {
                return null;
            }
            if (level < ordersLevelRules.Count)
            {
                return ordersLevelRules[level];
            }
            return null;
        }
        
        public FarmLevelBenefit getFarmLevelInfo(int level)
        {
            if (level < 1)
            {
                return null;
            }
            // Level 1 maps to index 0, so farmLevels[0] describes level 1; level 0 or below
            // returns null.
            level--;
            if (level < farmLevels.Count)
            {
                return farmLevels[level];
            }
            return null;
        }
        
        public BarnCapacityInfo getBarnCapacityInfo(int level)
        {
            if (level < 1)
            {
                return null;
            }
            // Same 1-based mapping as getFarmLevelInfo: level 1 reads barnCapacityLevels[0].
            level--;
            if (level < barnCapacityLevels.Count)
            {
                return barnCapacityLevels[level];
            }
            return null;
        }
        
        public BarnProduct getProductInfo(int id)
        {
            BarnProduct result = null;
            barnProducts.TryGetValue(id, out result);
            return result;
        }
        
        public FactoryInfo getFactoryInfo(int id)
        {
            FactoryInfo result = null;
            factories.TryGetValue(id, out result);
            return result;
        }
        
        public AnimalHouseInfo getAnimalHouseInfo(int id)
        {
            AnimalHouseInfo result = null;
            animalHouses.TryGetValue(id, out result);
            return result;
        }
        
        public IEnumerable<BarnProduct> getAllProducts()
        {
            return barnProductsOrder;
        }
        
        public List<FactoryInfo> getAllFactories()
        {
            return factoriesOrder;
        }
        
        public List<AnimalHouseInfo> getAllAnimalHouses()
        {
            return animalHousesOrder;
        }
        
        void readOrdersRules(JSONObject obj, int maxFarmLevel)
        {
            ordersLevelRules.Clear();
            var rulesJSON = JSONArray.read<OrdersLevelRule>(obj.getArray("orders"));
            
            if (rulesJSON.Count > 0)
            {
                var curr = rulesJSON[0];
                // curr is the rule in force and i points to the next candidate; each level moves
                // on by at most one rule. With minLevels [0,3,5] and a highest level of 6, levels
                // 0-2 get rule 0, levels 3-4 get rule 1 and levels 5-6 get rule 2. The first rule
                // applies from level 0 whatever its minLevel, and an empty orders array leaves the
                // list empty.
                var i = 1;
                for (var level = 0; level <= maxFarmLevel; ++level)
                {
                    OrdersLevelRule newLevel = null;
                    if (i < rulesJSON.Count)
                    {
                        newLevel = rulesJSON[i];
                    }
                    if (newLevel != null && newLevel.minLevel <= level)
                    {
                        curr = newLevel;
                        i++;
                    }
                    ordersLevelRules.Add(curr);
                }
            }
        }
        
        public override void fromJSON(JSONObject obj)
        {
            config = JSONObject.read<RulesConfig>(obj.getObject("config"));
            farmLevels = JSONArray.read<FarmLevelBenefit>(obj.getArray("farmLevel"));
            barnProducts = new Dictionary<int, BarnProduct>();
            barnProductsOrder = JSONArray.read<BarnProduct>(obj.getArray("barnProducts"));
            foreach (var prod in barnProductsOrder)
            {
                // With duplicate ids the later entry wins in the dictionary, but both stay in the
                // ordered list.
                barnProducts[prod.id] = prod;
            }
            factories = new Dictionary<int, FactoryInfo>();
            factoriesOrder = JSONArray.read<FactoryInfo>(obj.getArray("factories"));
            foreach (var fact in factoriesOrder)
            {
                factories[fact.id] = fact;
            }
            animalHouses = new Dictionary<int, AnimalHouseInfo>();
            animalHousesOrder = JSONArray.read<AnimalHouseInfo>(obj.getArray("animalHouses"));
            foreach (var ah in animalHousesOrder)
            {
                animalHouses[ah.id] = ah;
            }
            barnCapacityLevels = JSONArray.read<BarnCapacityInfo>(obj.getArray("barnCapacity"));
            crystalsPrices = JSONObject.read<CrystalsPricelist>(obj.getObject("crystalsPrices"));
            ordersProducts = JSONArray.readInt(obj.getArray("ordersProducts"));
            ordersRewards = JSONArray.readInt(obj.getArray("ordersRewards"));
            // The highest farm level is taken from the last farmLevel entry; with no entries the
            // index is -1 and the lookup throws ArgumentOutOfRangeException.
            var maxFarmLevel = farmLevels[farmLevels.Count - 1].level;
            // Order rules are read last because they need the highest farm level.
            readOrdersRules(obj, maxFarmLevel);
        }
    }
}
