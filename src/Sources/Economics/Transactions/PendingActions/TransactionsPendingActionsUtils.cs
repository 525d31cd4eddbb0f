/*
 * Credits a bonus gift to a player. Coins and crystals are added straight to the balances. Each
 * booster entry goes through the booster utility. Unlimited lives are extended from the caller's
 * transaction time, and the class holds no state.
 */
using Sources.Backend.PendingActions;
using Sources.Economics.Boosters.PendingActions;
using Sources.Economics.Lives.PendingActions;

namespace Sources.Economics.Transactions.PendingActions
{
    public class TransactionsPendingActionsUtils
    {
        public TransactionsPendingActionsUtils()
        {
        }
        
        public static void addGift(Player player, BonusGift gift, long transaction_time)
        {
            // Zero or negative amounts are skipped, so a gift never lowers coins or crystals.
            if (gift.coins > 0)
            {
                player.coins += gift.coins;
            }

            if (gift.crystals > 0)
            {
                player.crystals += gift.crystals;
            }

            foreach (var bb in gift.boosters)
            {
                var booster = bb.Key;
                var count = bb.Value;
                BoostersPendingActionUtils.addBoosterByBoosterId(player, booster, count);
            }

            // A duration of zero means the gift grants no unlimited lives.
            if (gift.unlimitedLivesTime > 0)
            {
                LivesPendingActionsUtils.addUnlimitedLives(player, transaction_time, gift.unlimitedLivesTime);
            }
        }
    }
}
