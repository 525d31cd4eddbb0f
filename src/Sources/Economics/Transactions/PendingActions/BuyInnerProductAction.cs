/*
 * Applies a coin-priced in-game product to the player as a queued pending action. The product's
 * fields are serialized as the action's parameters and restored from them. updatePlayer takes the
 * coin price first, then credits each booster count. It also extends unlimited lives when the
 * product grants a positive duration.
 */
using Sources.Backend.PendingActions;
using Sources.Economics.Boosters;
using Sources.Economics.Boosters.PendingActions;
using Sources.Economics.Coins.PendingActions;
using Sources.Economics.Lives.PendingActions;

namespace Sources.Economics.Transactions.PendingActions
{
    public class BuyInnerProductAction : PendingAction
    {
        public InnerProduct product = new InnerProduct();

        public BuyInnerProductAction() : base(PendingActionType.BuyInnerProduct)
        {
        }

        protected override JSONObject getActionParams()
        {
            var json = product.toJSON();

            return json;
        }

        protected override void readActionParams(JSONObject obj)
        {
            product.fromJSON(obj);
        }

        public override void updatePlayer(Player player)
        {
            // Coins are subtracted for every product, before any benefit is credited, whether or
            // not it grants anything.
            CoinsPendingActionUtils.subtractCoins(player, product.coinsPrice);

            // A product without booster benefits has a null map here, so the loop is skipped.
            if (product.boosterBenefits != null)
            {
                foreach (var bb in product.boosterBenefits)
                {
                    var booster = bb.Key;
                    var count = bb.Value;
                    BoostersPendingActionUtils.addBoosterByBoosterId(player, booster, count);
                }
            }

            if (product.unlimitedLivesTime > 0)
            {
                // Passes the action's own timestamp rather than the current time as the starting
                // point.
                LivesPendingActionsUtils.addUnlimitedLives(player, actionTime, product.unlimitedLivesTime);
            }
        }
    }
}
