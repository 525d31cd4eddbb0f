/*
 * Holds an order reward of crystals, experience and a product id, stored as a three-element JSON
 * array in that order. readReward returns null for a missing or shorter array. saveReward writes
 * an empty array for a null reward, so an absent reward round-trips as null.
 */
namespace Sources.Builder.Entities
{
    public class PlayerOrderReward
    {
        public int crystals;
        public int experience;
        public int productId;
        
        private const int ID_CRYSTALS = 0;
        private const int ID_EXPERIENCE = 1;
        private const int ID_PRODUCT_ID = 2;

        public PlayerOrderReward()
        {
        }

        public static PlayerOrderReward readReward(JSONArray arr)
        {
            if (arr != null && arr.Count >= 3)
            {
                var result = new PlayerOrderReward {
                    crystals = arr.getInt(ID_CRYSTALS),
                    experience = arr.getInt(ID_EXPERIENCE),
                    productId = arr.getInt(ID_PRODUCT_ID)
                };
                return result;
            }
            return null;
        }

        public static JSONArray saveReward(PlayerOrderReward reward)
        {
            var arr = new JSONArray();
            if (reward != null)
            {
                arr.root.Add(reward.crystals);
                arr.root.Add(reward.experience);
                arr.root.Add(reward.productId);
            }
            return arr;
        }
    }
}
