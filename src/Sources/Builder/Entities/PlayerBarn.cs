/*
 * Keeps a stock count per product id for the player's barn, plus a barn level, and converts both
 * to and from JSON. Additions accumulate, subtractions clamp at zero, and lookups of ids not
 * present read as zero. toJSON writes "content" as an array of [productId, quantity] pairs and
 * skips zero counts, and fromJSON reads the same pair shape back, so zero entries do not survive a
 * round trip.
 */
using System.Collections.Generic;

namespace Sources.Builder.Entities
{
    public class PlayerBarn : JSONSupport
    {
        /// <summary>
        /// Entries can hold zero after a subtraction; getAllProducts and toJSON skip those.
        /// </summary>
        private readonly Dictionary<int, int> barnProducts = new Dictionary<int, int>();
        public int level;
        
        public PlayerBarn()
        {
        }

        public void addProduct(int productId, int quantity)
        {
            int prevCount = 0;
            // TryGetValue leaves prevCount at 0 for an id not yet stored, so the first add of 5
            // stores 5.
            barnProducts.TryGetValue(productId, out prevCount);
            prevCount += quantity;
            barnProducts[productId] = prevCount;
        }

        public void subtractProduct(int productId, int quantity)
        {
            int prevCount = 0;
            barnProducts.TryGetValue(productId, out prevCount);
            prevCount -= quantity;
            // Clamp: a stock of 3 minus 5 gives -2, which is stored as 0.
            if (prevCount < 0)
            {
                prevCount = 0;
            }
            barnProducts[productId] = prevCount;
        }

        public int getProductQuantity(int productId)
        {
            int prevCount = 0;
            barnProducts.TryGetValue(productId, out prevCount);
            return prevCount;
        }

        public List<ProductQuantity> getAllProducts()
        {
            var result = new List<ProductQuantity>();
            foreach (var entry in barnProducts)
            {
                var productId = entry.Key;
                var quantity = entry.Value;
                if (quantity != 0)
                {
                    result.Add(new ProductQuantity {
                        productId = productId,
                        quantity = quantity
                    });
                }
            }
            return result;
        }

        public int getBarnTotalQuantity()
        {
            var quantity = 0;
            // Sums every stored count; zero entries add nothing.
            foreach (var value in barnProducts.Values)
            {
                quantity += value;
            }
            return quantity;
        }

        public override void fromJSON(JSONObject obj)
        {
            var content = obj.getArray("content");
            if (content != null)
            {
                // The dictionary is not cleared first, so ids absent from content keep their
                // previous counts; items that are not arrays or have fewer than two elements are
                // skipped.
                for (var i = 0; i < content.Count; ++i)
                {
                    var item = content.getArray(i);
                    if (item != null && item.Count >= 2)
                    {
                        var productId = item.getInt(0);
                        var quantity = item.getInt(1);
                        barnProducts[productId] = quantity;
                    }
                }
            }
            level = obj.getInt("level");
        }

        public override JSONObject toJSON()
        {
            var result = new JSONObject();
            result.set("level", level);
            var content = new JSONArray();
            foreach (var entry in barnProducts)
            {
                var productId = entry.Key;
                var quantity = entry.Value;
                if (quantity != 0)
                {
                    var item = new JSONArray();
                    item.root.Add(productId);
                    item.root.Add(quantity);
                    content.root.Add(item.root);
                }
            }
            result.set("content", content);
            return result;
        }
    }
}
