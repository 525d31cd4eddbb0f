/*
 * A one-shot flow shown when the player lacks event lives. It opens the lives popup and ends when
 * the player closes it, pays to refill, or presses play. Play hands over to the open-level route
 * with onEnd as its callback, so this route finishes only after that one does. Instances are
 * created only by the static start method and are held only through the popup's signal listeners.
 */
using UnityEngine;

namespace Sources.GameEvents.BonusCollection.Routes
{
    public class BonusCollectionLivesRoute
    {
        public CallbackVoid _callback;
        public GameScene _scene;
        
        private PopUps.BonusCollectionLivesPopUp.BonusCollectionLivesPopUp _popup;
        private Sources.scenes.BonusCollectionScene.Params _params;

        private BonusCollectionLivesRoute()
        {
        }

        public static void startBonusCollectionLivesRoute(GameScene scene, Sources.scenes.BonusCollectionScene.Params args, CallbackVoid callback)
        {
            BonusCollectionLivesRoute bonusCollectionLivesRoute= new BonusCollectionLivesRoute();
            bonusCollectionLivesRoute._scene = scene;
            bonusCollectionLivesRoute._callback = callback;
            bonusCollectionLivesRoute._params = args;
            bonusCollectionLivesRoute.start();
        }

        /// <summary>
        /// Hides the popup on every exit path. The caller's callback runs at most once, and the
        /// references are then cleared so a repeated signal does nothing more.
        /// </summary>
        private void onEnd()
        {
            if (_popup != null)
            {
                _popup.hide();
            }

            if ( _callback != null)
            {
                _callback();
                _callback = null;
                _scene = null;
                _popup = null;
            }
            
        }
        /// <summary>
        /// The refill price is read when the button is pressed. EnsureEnoughCoinsRoute reports
        /// whether coins suffice; the route ends either way but refills only when they do.
        /// </summary>
        private void onRefill()
        {
            Economics.Transactions.PurchaseReferer referer = new Economics.Transactions.PurchaseReferer(Economics.Transactions.RefererCategory.BonusCollectionScene, "BonusCollection_RefillLives");

            int refillPrice = BonusCollectionManager.Instance.getRefillPrice();

            Economics.Coins.Routes.EnsureEnoughCoinsRoute.ensureEnough(refillPrice, referer, (bool isEnough) =>
                {
                    if (isEnough)
                    {
                        BonusCollectionManager.Instance.refillForCoins();

                        onEnd();
                    }
                    else
                    {
                        onEnd();
                    }
                }
            );
        }

        /// <summary>
        /// Passes the same scene and params on, so the nested route still applies the caller's
        /// openNextScene choice.
        /// </summary>
        private void startBonusCollectionOpenLevelRoute()
        {
            BonusCollectionOpenLevelRoute.startBonusCollectionOpenLevelRoute(_scene, _params, new CallbackVoid(onEnd));
        }
        
        private void start()
        {
            // _popup is set only inside the creation callback, so an onEnd before then skips
            // hiding.
            PopUps.BonusCollectionLivesPopUp.BonusCollectionLivesPopUp.createPopUp(_scene, (popup) =>
                {
                    _popup = popup;
                    _popup.signalOnClose.AddListener(onEnd);
                    _popup.signalOnRefill.AddListener(onRefill);
                    _popup.signalOnPlay.AddListener(startBonusCollectionOpenLevelRoute);
                }
            );
        }
        
    }
}
