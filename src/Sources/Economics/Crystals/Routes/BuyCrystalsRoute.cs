/*
 * Runs the crystal purchase flow. It shows the crystals pop-up, starts the scene's payment route
 * for the product the player clicks, and reports the outcome to one caller through a stored
 * callback. Only one flow runs at a time: a second start while a callback is pending gets false at
 * once. A failed payment reopens the pop-up, so the flow ends only when a payment succeeds or the
 * pop-up is closed.
 */
using Sources.Economics.Transactions;
using Sources.Economics.Transactions.Routes;
using Sources.PopUps.CrystalsPopUp;

namespace Sources.Economics.Crystals.Routes
{
    public class BuyCrystalsRoute
    {
        #region Class members

        private readonly GameScene _scene;
        /// <summary>
        /// Callback of the flow in progress; a non-null value means a flow is running.
        /// </summary>
        private CallbackSuccess _last_callback;
        private Params _params;
        
        #endregion
        
        #region Initialization

        public BuyCrystalsRoute(GameScene scene)
        {
            _scene = scene;
        }
        
        #endregion
        
        #region Starting point
        
        public void startBuyCrystalsRoute(Params args, CallbackSuccess callback)
        {
            if (_last_callback != null)
            {
                callback(false);
                return;
            }
            
            _last_callback = callback;
            _params = args;
            
            showChooseCoinsWindow();
        }

        private void showChooseCoinsWindow()
        {
            CrystalsPopUp.createPopUp(_scene, delegate(CrystalsPopUp popup)
            {
                // Handlers are added to each newly created pop-up, so the pop-up reopened after a
                // failed payment gets its own listeners.
                popup.signalOnClose.AddListener(cancel);
                popup.signalCoinsClick.AddListener(makePurchase);
            });
        }
        
        #endregion

        #region Subordinate methods

        private void makePurchase(CoinsPurchase coins_info)
        {
            // Passes the referer of the original request on to the payment route, together with
            // the clicked product.
            var callerArgs = new PaymentRoute.Params(_params.referer, _params.refererId);
            callerArgs.product = coins_info.product;
            
            _scene.paymentRoute.startPaymentRoute(callerArgs, delegate(bool success)
            {
                if (success)
                {
                    this.success();
                }
                else
                {
                    showChooseCoinsWindow();
                }
            });
        }
        
        #endregion
        
        #region Callbacks

        private void cancel()
        {
            callCallback(false);
        }
        
        private void success()
        {
            callCallback(true);
        }

        /// <summary>
        /// Clearing the callback after the call means each flow reports only once, a later close
        /// event does nothing, and a new flow can start.
        /// </summary>
        private void callCallback(bool success)
        {
            if (_last_callback != null)
            {
                _last_callback(success);
            }
            _last_callback = null;
        }
        
        #endregion

        #region Parameters

        public class Params
        {
            public readonly RefererCategory referer;
            public readonly string refererId;

            /// <summary>
            /// refererId defaults to an empty string when the caller gives none.
            /// </summary>
            public Params(RefererCategory referer, string refererId = "")
            {
                this.referer = referer;
                this.refererId = refererId;
            }
        }
        
        #endregion
    }
}
