/*
 * Grants the reward stored on the builder, such as the one BuilderOrderSend leaves there, and then
 * clears it. The reward adds crystals and experience, plus one unit of a product when productId is
 * non-zero. The action carries no parameters of its own.
 */
using Sources.Backend.PendingActions;
using Sources.Builder.Barn.PendingActions;
using Sources.Economics.Crystals.PendingActions;
using Sources.Economics.Experience.PendingActions;

namespace Sources.Builder.Orders.PendingActions
{
    public class BuilderOrderCollectReward : PendingAction
    {
        public BuilderOrderCollectReward() : base(PendingActionType.BuilderOrderCollectReward)
        {
        }

        protected override JSONObject getActionParams()
        {
            var root = new JSONObject();
            return root;
        }

        protected override void readActionParams(JSONObject obj)
        {
        }

        public override void updatePlayer(Player player)
        {
            var reward = player.builder.orderReward;
            if (reward != null)
            {
                CrystalsPendingActionsUtils.addCrystals(player, reward.crystals);
                ExperiencePendingActionUtils.addExperience(player, reward.experience);
                if (reward.productId != 0)
                {
                    BarnPendingActionsUtils.addProduct(player, reward.productId, 1);
                }
            }

            // The reward is cleared even when it was already null, so applying the action again
            // grants nothing.
            player.builder.orderReward = null;
        }
        
        public override bool shouldBeRepeated()
        {
            return true;
        }
    }
}
