/*
 * Records buying a quantity of a barn product for crystals, with "product", "crystals" and
 * "quantity" as params. Applying the action subtracts the crystals and then adds the quantity to
 * the barn.
 */
using Sources.Backend.PendingActions;
using Sources.Economics.Crystals.PendingActions;

namespace Sources.Builder.Barn.PendingActions
{
    public class BuilderBarnBuyProduct : PendingAction
    {
        public int productId;
        public int crystals;
        public int quantity;

        public BuilderBarnBuyProduct() : base(PendingActionType.BuilderBarnBuyProduct)
        {
        }

        protected override JSONObject getActionParams()
        {
            var json = new JSONObject();
            json.set("product", productId);
            json.set("crystals", crystals);
            json.set("quantity", quantity);
            return json;
        }

        protected override void readActionParams(JSONObject obj)
        {
            productId = obj.getInt("product");
            crystals = obj.getInt("crystals");
            quantity = obj.getInt("quantity");
        }

        /// <summary>
        /// There is no check of the player's state, so each time the action is applied the crystals
        /// are charged and the product is added again.
        /// </summary>
        public override void updatePlayer(Player player)
        {
            CrystalsPendingActionsUtils.subtractCrystals(player, crystals);
            BarnPendingActionsUtils.addProduct(player, productId, quantity);
        }
    }
}
