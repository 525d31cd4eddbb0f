/*
 * Runs the booster purchase flow: starting it stores the caller's callback and shows the buy
 * popup, and a booster click hands the product to the scene's inner-product purchase route.
 * Success or closing the popup resolves the callback once. A failed purchase reopens the popup
 * instead of resolving. While a callback is pending, further starts are answered with false at
 * once.
 */
using Sources.Economics.Transactions;
using Sources.Economics.Transactions.Routes;
using Sources.PopUps.BuyBoosterPopUp;

namespace Sources.Economics.Boosters.Routes
{
    public class BuyBoosterRoute
    {
        public class Params
        {
            public readonly RefererCategory referer;
            public readonly string refererId;

            public Params(RefererCategory referer, string refererId = "")
            {
                this.referer = referer;
                this.refererId = refererId;
            }
        }

        private readonly GameScene _scene;

        /// <summary>
        /// Non-null while a route is in progress, so it also serves as the busy flag checked by
        /// startBuyBoosterRoute.
        /// </summary>
        private CallbackSuccess _last_callback;

        private Booster _boosterToBuy;
        private Params _params;

        public BuyBoosterRoute(GameScene scene)
        {
            _scene = scene;
        }

        public void startBuyBoosterRoute(Booster booster, Params args, CallbackSuccess callback)
        {
            if (_last_callback != null)
            {
                callback(false);
                return;
            }

            _last_callback = callback;
            _boosterToBuy = booster;
            _params = args;

            showBoosterPopUp();
        }

        private void showBoosterPopUp()
        {
            BuyBoosterPopUp.createPopUp(_scene, _boosterToBuy, (popup) =>
            {
                popup.signalOnClose.AddListener(cancel);
                popup.signalBoosterClick.AddListener(startTransaction);
            });
        }

        private void startTransaction(InnerProduct product)
        {
            // Referer data from the start call is passed on to the inner purchase.
            var buyProductParams = new BuyInnerProductRoute.Params(_params.referer, _params.refererId);
            buyProductParams.immediateTransaction = true;

            _scene.buyInnerProductRoute.startBuyInnerProductRoute(product, buyProductParams,
                (success) =>
                {
                    // On failure the popup is shown again so the player can retry or close it, and
                    // the route stays open.
                    if (success)
                        this.success();
                    else
                        showBoosterPopUp();
                });
        }

        private void cancel()
        {
            callCallback(false);
        }

        private void success()
        {
            callCallback(true);
        }

        private void callCallback(bool success)
        {
            // The callback is cleared only after it returns, so a route started from inside it is
            // refused with false.
            if (_last_callback != null)
                _last_callback(success);

            _last_callback = null;
        }
    }
}
