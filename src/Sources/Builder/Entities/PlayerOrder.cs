/*
 * Describes one order slot: the required products with their quantities, a cancel time, a hero id,
 * and crystal and experience amounts. It is stored as the positional JSON array [ids, quantities,
 * [canceledTime, heroId, crystals, experience]]. readOrders turns a JSON array into a list where
 * empty or missing slots become null, and saveOrders writes null back as an empty array, so slot
 * positions survive a round trip. convertToLocalTime shifts a nonzero cancel time via
 * Player.convertTime.
 */
using System;
using System.Collections.Generic;

namespace Sources.Builder.Entities
{
    public class PlayerOrder
    {
        public List<ProductQuantity> products;
        public long canceledTime;
        public int experience;
        public int crystals;
        public int heroId;
        
        private const int PRODUCT_IDS_SUBARRAY = 0;
        private const int PRODUCT_QUANTITIES_SUBARRAY = 1;
        private const int VALUES_SUBARRAY = 2;
        
        /// <summary>
        /// Positions inside the values sub-array; saveToJSON writes them in this same order.
        /// </summary>
        private const int VALUES_CANCELED_TIME = 0;
        private const int VALUES_HERO_ID = 1;
        private const int VALUES_CRYSTALS = 2;
        private const int VALUES_EXPERIENCE = 3;

        public PlayerOrder()
        {
        }

        void readProducts(List<int> productIds, List<int> productQuantities)
        {
            // Ids and quantities pair by position and the longer list's extra entries are dropped:
            // ids [4,7,9] with quantities [2,1] give two products.
            var sz = Math.Min(productIds.Count, productQuantities.Count);
            products = new List<ProductQuantity>(sz);
            for (var i = 0; i < sz; ++i)
            {
                products.Add(new ProductQuantity {
                    productId = productIds[i],
                    quantity = productQuantities[i]
                });
            }
        }

        void readFromJSON(JSONArray orderArray)
        {
            // An array with fewer than three elements leaves every field at its default, including
            // a null products list.
            if (orderArray.Count >= 3)
            {
                var productIds = JSONArray.readInt(orderArray.getArray(PRODUCT_IDS_SUBARRAY));
                var productQuantities = JSONArray.readInt(orderArray.getArray(PRODUCT_QUANTITIES_SUBARRAY));
                readProducts(productIds, productQuantities);
                
                var values = orderArray.getArray(VALUES_SUBARRAY);
                // All four values must be present; otherwise the cancel time, hero id, crystals
                // and experience stay zero.
                if (values != null && values.Count >= 4)
                {
                    canceledTime = values.getLong(VALUES_CANCELED_TIME);
                    heroId = values.getInt(VALUES_HERO_ID);
                    crystals = values.getInt(VALUES_CRYSTALS);
                    experience = values.getInt(VALUES_EXPERIENCE);
                }
            }
        }
        
        JSONArray saveToJSON()
        {
            var result = new JSONArray();
            
            var productIds = new List<int>();
            var productQuantities = new List<int>();
            
            foreach (var product in products)
            {
                productIds.Add(product.productId);
                productQuantities.Add(product.quantity);
            }
            
            result.root.Add(productIds);
            result.root.Add(productQuantities);
            
            // Written as longs so the four values share one list; the ints are read back with
            // getInt.
            result.root.Add(new List<long> {
                canceledTime,
                (long) heroId,
                (long) crystals,
                (long) experience
            });
            
            return result;
        }
        
        public void convertToLocalTime(long serverTime, long localTime)
        {
            if (canceledTime != 0)
            {
                canceledTime = Player.convertTime(canceledTime, serverTime, localTime);
            }
        }
        
        public static List<PlayerOrder> readOrders(JSONArray arr)
        {
            var orders = new List<PlayerOrder>();
            if (arr != null)
            {
                for (var i = 0; i < arr.Count; ++i)
                {
                    var orderArray = arr.getArray(i);
                    // An empty array marks an empty slot and maps to null, matching what
                    // saveOrders writes for null.
                    if (orderArray != null && orderArray.Count > 0)
                    {
                        var order = new PlayerOrder();
                        order.readFromJSON(orderArray);
                        orders.Add(order);
                    }
                    else
                    {
                        orders.Add(null);
                    }
                }
            }
            return orders;
        }
        
        public static JSONArray saveOrders(List<PlayerOrder> orders)
        {
            var arr = new JSONArray();
            foreach (var order in orders)
            {
                if (order != null)
                {
                    arr.root.Add(order.saveToJSON().root);
                }
                else
                {
                    // The empty list holds the slot's position so later orders keep their indexes.
                    arr.root.Add(new List<object>());
                }
            }
            return arr;
        }
    }
}
