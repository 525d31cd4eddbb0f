/*
 * Handles a failed crystal check when starting to grow. showRoute builds a route that holds the
 * callback and opens the not-enough-crystals popup. The popup's OK button starts the buy-crystals
 * route with onEnd as its completion, while closing the popup reports false.
 */
using UnityEngine;
using Sources.Economics.Crystals.Routes;
using Sources.PopUps.CrystalsPopUp;
using Sources.Economics.Transactions;

namespace Sources.Builder.Fields.Routes {
    public class NotEnoughCrystalsToGrowRoute {
        private CallbackSuccess _callback;

        /// <summary>
        /// Invokes the callback at most once and then clears it, so a later close or purchase
        /// result is ignored.
        /// </summary>
        void onEnd(bool isSuccess) {
            if (_callback != null) {
                _callback(isSuccess);
                _callback = null;
            }
        }

        void onCancel() {
            onEnd(false);
        }

        public static void showRoute(CallbackSuccess callback) {
            NotEnoughCrystalsToGrowRoute route = new NotEnoughCrystalsToGrowRoute();
            route._callback = callback;
            route.start();
        }

        void buyCrystals() {
            // Tags the purchase as coming from the builder field start-growing flow.
            PurchaseReferer referer = new PurchaseReferer(RefererCategory.BuilderField, "BuilderField_StartGrowing");
            BuyCrystalsRoute.Params routeParams = new BuyCrystalsRoute.Params(referer.referer, referer.refererId);
            GameScene.activeScene.buyCrystalsRoute.startBuyCrystalsRoute(routeParams, new CallbackSuccess(onEnd));
        }

        void onPopUpOpened(NotEnoughCrystalsMPopUp popup) {
            popup.signalOnOktClick.AddListener(buyCrystals);
            popup.signalOnClose.AddListener(onCancel);
        }

        void start() {
            NotEnoughCrystalsMPopUp.createPopUp(GameScene.activeScene, onPopUpOpened);
        }
    }
}
