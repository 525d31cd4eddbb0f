/*
 * A pending action for refilling event lives, optionally paid with coins. It serializes the event
 * id and the price, and applying it restarts the player's event run.
 */
using UnityEngine;
using Sources.Backend.PendingActions;
using Sources.Economics.Coins.PendingActions;
using Sources.GameEvents.BonusCollection.Entities;
using Sources.GameEvents.BonusCollection;

namespace Sources.GameEvents.BonusCollection.PendingActions
{
    public class BonusCollectionLivesRefill : PendingAction
    {
        public int eventId;
        public int coins;

        public BonusCollectionLivesRefill()
            : base(PendingActionType.BonusCollectionLivesRefill)
        {
        }

        protected override JSONObject getActionParams()
        {
            JSONObject result = new JSONObject();
            result.set("eventId", eventId);
            result.set("coins", coins);
            return result;
        }

        protected override void readActionParams(JSONObject obj)
        {
            eventId = obj.getInt("eventId");
            coins = obj.getInt("coins");
        }

        public override void updatePlayer(Player player)
        {
            // A refill restarts the run: levels and gifts go back to 0, lives to 3, and the refill
            // time is stored as the last loss.
            player.bonusCollection.lastLose = this.actionTime;
            player.bonusCollection.levels = 0;
            player.bonusCollection.gifts = 0;
            player.bonusCollection.lives = 3;

            // A price of 0 or less skips the coin subtraction, so a free refill still resets the
            // run.
            if (coins > 0)
            {
                CoinsPendingActionUtils.subtractCoins(player, coins);
            }
        }

        public override bool shouldBeRepeated()
        {
            return true;
        }
    }
}
