/*
 * Delivers a builder order. updatePlayer clears the order's slot, takes the listed ingredients
 * from the barn, and leaves a pending reward on the builder, which BuilderOrderCollectReward later
 * grants and clears. The parameters round-trip through JSON, with rewardProduct stored beside the
 * order id, ingredients, experience and crystals.
 */
using System.Collections.Generic;
using Sources.Backend.PendingActions;
using Sources.Builder.Barn.PendingActions;
using Sources.Builder.Entities;

namespace Sources.Builder.Orders.PendingActions
{
    public class BuilderOrderSend : PendingAction
    {
        public int orderId;
        public List<ProductQuantity> ingredients;
        public int experience;
        public int crystals;
        public int rewardProduct;
        
        public BuilderOrderSend() : base(PendingActionType.BuilderOrderSend)
        {
        }

        protected override JSONObject getActionParams()
        {
            var root = new JSONObject();
            root.set("order", orderId);
            root.set("rewardProduct", rewardProduct);
            root.set("ingredients", JSONArray.toArray(ingredients));
            root.set("experience", experience);
            root.set("crystals", crystals);
            return root;
        }

        protected override void readActionParams(JSONObject obj)
        {
            orderId = obj.getInt("order");
            rewardProduct = obj.getInt("rewardProduct");
            ingredients = JSONArray.read<ProductQuantity>(obj.getArray("ingredients"));
            experience = obj.getInt("experience");
            crystals = obj.getInt("crystals");
        }

        public override void updatePlayer(Player player)
        {
            // The slot is cleared whether or not an order was stored there.
            player.builder.setOrder(orderId, null);
            BarnPendingActionsUtils.subtractIngredients(player, ingredients);
            // A rewardProduct of 0 means no product, and the collect action then skips the barn.
            PlayerOrderReward reward = new PlayerOrderReward()
            {
                crystals = crystals,
                experience = experience,
                productId = rewardProduct
            };
            // This replaces any reward that has not been collected yet, so sending twice before
            // collecting keeps only the latest values.
            player.builder.orderReward = reward;
        }
        
        public override bool shouldBeRepeated()
        {
            return true;
        }
    }
}
