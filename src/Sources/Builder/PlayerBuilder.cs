/*
 * Gathers a player's farm state (fields, factories, animal houses, order slots, a pending order
 * reward, farm level and barn) and reads and writes it as one JSON object. Each part is handed to
 * its own type's converters. fromJSON replaces the lists, reward and barn only when their keys are
 * present, while farmLevel is always read and raised to 1 if not positive. Index getters for
 * fields, factories and animal houses grow their lists on demand, while orders are read with
 * bounds checks and written through setOrder.
 */
using System;
using System.Collections.Generic;
using Sources.Builder.Entities;
using Sources.Builder.Fields;

namespace Sources.Builder
{
    public class PlayerBuilder : JSONSupport
    {
        public PlayerOrderReward orderReward;

        private List<PlayerField> fields = new List<PlayerField>();
        private List<PlayerFactory> factories = new List<PlayerFactory>();
        private List<PlayerAnimalHouse> animalHouses = new List<PlayerAnimalHouse>();
        private List<PlayerOrder> orders = new List<PlayerOrder>();

        public int farmLevel = 1;
        public PlayerBarn barn = new PlayerBarn();

        public PlayerBuilder()
        {
        }

        /// <summary>
        /// Out-of-range ids pad the list with default instances: getField(3) on an empty list adds
        /// four objects and returns the last one. A negative id returns null. Padded entries become
        /// part of the saved state, since toJSON writes the whole lists.
        /// </summary>
        static T getFromArrayByIndex<T>(int id, List<T> arr) where T : class, new()
        {
            if (id < 0)
            {
                return null;
            }
            while (id >= arr.Count)
            {
                arr.Add(new T());
            }
            return arr[id];
        }

        public PlayerField getField(int id)
        {
            return getFromArrayByIndex(id, fields);
        }

        public PlayerFactory getFactory(int id)
        {
            return getFromArrayByIndex(id, factories);
        }

        public PlayerAnimalHouse getAnimalHouse(int id)
        {
            return getFromArrayByIndex(id, animalHouses);
        }

        public PlayerOrder getOrder(int id)
        {
            // Unlike the other getters, an out-of-range order id returns null without growing the
            // list; a stored null also means an empty slot.
            if (id >= 0 && id < orders.Count)
            {
                return orders[id];
            }
            return null;
        }

        public void setOrder(int id, PlayerOrder order)
        {
            if (id < 0)
            {
                return;
            }
            // Pads with null slots, which saveOrders writes as empty arrays.
            while (id >= orders.Count)
            {
                orders.Add(null);
            }
            orders[id] = order;
        }

        public override void fromJSON(JSONObject obj)
        {
            if (obj.hasKey("fields"))
            {
                fields = PlayerField.fromJSON(obj.getArray("fields"));
            }
            if (obj.hasKey("factories"))
            {
                factories = PlayerFactory.readFactories(obj.getArray("factories"));
            }
            if (obj.hasKey("animalHouses"))
            {
                animalHouses = PlayerAnimalHouse.readAnimalHouses(obj.getArray("animalHouses"));
            }
            if (obj.hasKey("orders"))
            {
                orders = PlayerOrder.readOrders(obj.getArray("orders"));
            }
            if (obj.hasKey("orderReward"))
            {
                orderReward = PlayerOrderReward.readReward(obj.getArray("orderReward"));
            }
            // Read even when the key is absent; a zero or negative value becomes 1.
            farmLevel = obj.getInt("farmLevel");
            if (farmLevel <= 0)
            {
                farmLevel = 1;
            }
            if (obj.hasKey("barn"))
            {
                barn = JSONObject.read<PlayerBarn>(obj.getObject("barn"));
            }
        }

        public void convertToLocalTime(long serverTime, long localTime)
        {
            foreach (var field in fields)
            {
                field.convertToLocalTime(serverTime, localTime);
            }
            foreach (var factory in factories)
            {
                factory.convertToLocalTime(serverTime, localTime);
            }
            foreach (var animalHouse in animalHouses)
            {
                animalHouse.convertToLocalTime(serverTime, localTime);
            }
            // Empty order slots are null and are skipped.
            foreach (var order in orders)
            {
                if (order != null)
                {
                    order.convertToLocalTime(serverTime, localTime);
                }
            }
        }

        public override JSONObject toJSON()
        {
            var result = new JSONObject();
            result.set("fields", PlayerField.toJSON(fields));
            result.set("factories", PlayerFactory.saveFactories(factories));
            result.set("animalHouses", PlayerAnimalHouse.saveAnimalHouses(animalHouses));
            result.set("orders", PlayerOrder.saveOrders(orders));
            // A null reward is written as an empty array, which readReward turns back into null.
            result.set("orderReward", PlayerOrderReward.saveReward(orderReward));
            result.set("farmLevel", farmLevel);
            result.set("barn", barn.toJSON());
            return result;
        }
    }
}
