// The barn's pending actions (buying a product for crystals, raising the barn level with tools)
// and the stock helpers that the other builder actions apply to a player.
using System.Collections.Generic;
using Sources.Backend.PendingActions;
using Sources.Builder.Entities;
using Sources.Economics.Crystals.PendingActions;

namespace Sources.Builder.Barn.PendingActions
{
    public static class BarnPendingActionsUtils
    {
        public static void addProduct(Player player, int productId, int quantity)
        {
            player.builder.barn.addProduct(productId, quantity);
        }

        public static void subtractProduct(Player player, int productId, int quantity)
        {
            player.builder.barn.subtractProduct(productId, quantity);
        }

        public static void subtractIngredients(Player player, List<ProductQuantity> ingredients)
        {
            if (ingredients == null)
                return;
            foreach (var item in ingredients)
                subtractProduct(player, item.productId, item.quantity);
        }
    }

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

        public override void updatePlayer(Player player)
        {
            CrystalsPendingActionsUtils.subtractCrystals(player, crystals);
            BarnPendingActionsUtils.addProduct(player, productId, quantity);
        }

        public override bool shouldBeRepeated()
        {
            return true;
        }
    }

    public class BuilderBarnIncreaseCapacity : PendingAction
    {
        public int barnLevel;
        public List<ProductQuantity> tools = new List<ProductQuantity>();

        public BuilderBarnIncreaseCapacity() : base(PendingActionType.BuilderBarnIncreaseCapacity)
        {
        }

        protected override JSONObject getActionParams()
        {
            var json = new JSONObject();
            json.set("level", barnLevel);
            json.set("tools", tools);
            return json;
        }

        protected override void readActionParams(JSONObject obj)
        {
            barnLevel = obj.getInt("level");
            tools = JSONArray.read<ProductQuantity>(obj.getArray("tools"));
        }

        // Applied once: only the step to the next level takes the tools.
        public override void updatePlayer(Player player)
        {
            PlayerBarn barn = player.builder.barn;
            if (barn.level + 1 == barnLevel)
            {
                BarnPendingActionsUtils.subtractIngredients(player, tools);
                barn.level = barnLevel;
            }
        }

        public override bool shouldBeRepeated()
        {
            return true;
        }
    }
}
