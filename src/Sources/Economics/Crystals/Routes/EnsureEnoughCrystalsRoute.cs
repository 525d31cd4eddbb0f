/*
 * Checks the crystal balance against a required amount and, if it is short, opens the active
 * scene's buy-crystals flow. The callback reports whether the balance now covers the amount.
 */
using Sources.Economics.Transactions;

namespace Sources.Economics.Crystals.Routes
{
    public static class EnsureEnoughCrystalsRoute
    {
        private static bool isEnoughCrystals(int quantity)
        {
            return CrystalsManager.Instance.crystalsQuantity >= quantity;
        }

        public static void ensureEnough(int quantity, PurchaseReferer referer, CallbackSuccess callback)
        {
            if (isEnoughCrystals(quantity))
            {
                callback(true);
                return;
            }
            
            var args = new BuyCrystalsRoute.Params(referer.referer, referer.refererId);
            GameScene.activeScene.buyCrystalsRoute.startBuyCrystalsRoute(args, delegate(bool isTransactionSuccessful)
            {
                if (!isTransactionSuccessful)
                {
                    callback(false);
                    return;
                }
                
                // A successful purchase may still not cover the amount, so the balance is checked
                // again.
                var isNowEnoughCrystals = isEnoughCrystals(quantity);
                callback(isNowEnoughCrystals);
            });
        }
    }
}
