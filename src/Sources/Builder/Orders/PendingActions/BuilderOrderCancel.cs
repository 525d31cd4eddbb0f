/*
 * Records cancelling a builder order as a pending action. Its parameters are written to and read
 * from JSON under the keys "order", "mode" and "crystals". updatePlayer applies them to the
 * player's builder state and does nothing when no order exists under orderId.
 */
using Sources.Backend.PendingActions;
using Sources.Builder.Entities;
using Sources.Economics.Crystals.PendingActions;

namespace Sources.Builder.Orders.PendingActions
{
    public class BuilderOrderCancel : PendingAction
    {
        /// <summary>
        /// The numeric values are what gets stored in JSON, so renumbering them changes the meaning
        /// of actions that were already saved.
        /// </summary>
        public enum Mode
        {
            MarkAsCanceled = 1,
            RemoveFromMap = 2
        }

        public int orderId;
        public Mode mode;
        public int crystals;

        public BuilderOrderCancel() : base(PendingActionType.BuilderOrderCancel)
        {
        }

        protected override JSONObject getActionParams()
        {
            var root = new JSONObject();
            root.set("order", orderId);
            root.set("mode", (int)mode);
            root.set("crystals", crystals);
            return root;
        }

        protected override void readActionParams(JSONObject obj)
        {
            orderId = obj.getInt("order");
            // Any integer casts to Mode, and updatePlayer ignores a value that matches neither
            // branch.
            mode = (Mode)obj.getInt("mode");
            crystals = obj.getInt("crystals");
        }

        public override void updatePlayer(Player player)
        {
            var order = player.builder.getOrder(orderId);
            if (order == null)
            {
                return;
            }

            if (mode == Mode.RemoveFromMap)
            {
                player.builder.setOrder(orderId, null);
                // Crystals are charged only when the amount is positive, so zero leaves the
                // balance untouched.
                if (crystals > 0)
                {
                    CrystalsPendingActionsUtils.subtractCrystals(player, crystals);
                }
            }
            else if (mode == Mode.MarkAsCanceled)
            {
                // Instead of removing the order, this mode leaves it on the map and stamps it with
                // the action's time.
                order.canceledTime = actionTime;
            }
        }
        
        public override bool shouldBeRepeated()
        {
            return true;
        }
    }
}
