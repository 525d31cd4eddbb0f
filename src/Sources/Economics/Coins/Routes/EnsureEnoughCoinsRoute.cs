/*
 * Checks the coin balance against a required amount and, if it is short, opens the buy-coins flow
 * of the active scene. The callback then reports whether the player now holds enough coins.
 */
using Sources.Economics.Transactions;

namespace Sources.Economics.Coins.Routes
{
    public class EnsureEnoughCoinsRoute
    {
        public EnsureEnoughCoinsRoute()
        {
        }

        private static bool isEnoughCoins(int quantity)
        {
            return CoinsManager.Instance.coinsQuantity >= quantity;
        }

        public static void ensureEnough(int quantity, PurchaseReferer referer, CallbackSuccess callback)
        {
            if (isEnoughCoins(quantity))
            {
                callback(true);
                return;
            }
            
            var args = new BuyCoinsRoute.Params(referer.referer, referer.refererId);
            GameScene.activeScene.buyCoinsRoute.startBuyCoinsRoute(args, delegate(bool isTransactionSuccessful)
            {
                if (!isTransactionSuccessful)
                {
                    callback(false);
                    return;
                }
                
                // A successful purchase can still leave the balance below the amount, so the
                // balance is checked again instead of passing the purchase result on.
                var isNowEnoughCoins = isEnoughCoins(quantity);
                callback(isNowEnoughCoins);
            });
        }
    }
}
