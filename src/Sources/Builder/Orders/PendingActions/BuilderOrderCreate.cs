/*
 * Creates or overwrites a builder order from its parameters. The fields round-trip through JSON
 * under the keys "order", "hero", "products", "experience" and "crystals", and updatePlayer writes
 * them into the order stored under orderId.
 */
using System.Collections.Generic;
using Sources.Backend.PendingActions;
using Sources.Builder.Entities;

namespace Sources.Builder.Orders.PendingActions
{
    public class BuilderOrderCreate : PendingAction
    {
        public int orderId;
        public int heroId;
        public List<ProductQuantity> products;
        public int experience;
        public int crystals;

        public BuilderOrderCreate() : base(PendingActionType.BuilderOrderCreate)
        {
        }

        protected override JSONObject getActionParams()
        {
            var root = new JSONObject();
            root.set("order", orderId);
            root.set("hero", heroId);
            root.set("products", JSONArray.toArray(products));
            root.set("experience", experience);
            root.set("crystals", crystals);
            return root;
        }

        protected override void readActionParams(JSONObject obj)
        {
            orderId = obj.getInt("order");
            heroId = obj.getInt("hero");
            products = JSONArray.read<ProductQuantity>(obj.getArray("products"));
            experience = obj.getInt("experience");
            crystals = obj.getInt("crystals");
        }

        public override void updatePlayer(Player player)
        {
            var order = player.builder.getOrder(orderId);
            // An existing order with the same id is reused and fully overwritten, so applying the
            // action twice ends in the same state.
            if (order == null)
            {
                order = new PlayerOrder();
            }
            order.crystals = crystals;
            order.experience = experience;
            // Resetting canceledTime clears a mark left by BuilderOrderCancel in MarkAsCanceled
            // mode for this id.
            order.canceledTime = 0;
            order.heroId = heroId;
            // The list is assigned by reference, so the order and this action share one List
            // instance.
            order.products = products;
            player.builder.setOrder(orderId, order);
        }

        public override bool shouldBeRepeated()
        {
            return true;
        }
    }
}
