/*
 * Drives one visit to a factory pop-up. showFactoryPopUp creates a route holding the id and
 * callback. start recalculates finished products, looks up the factory info and checks the
 * required farm level. Missing info or an unreached level ends the route at once; otherwise the
 * pop-up opens. On close, the farm level-up route runs first, and then onEnd hides the pop-up and
 * invokes the callback.
 */
using System;
using Sources.Builder.Entities;
using Sources.Builder.FarmLevel.Routes;
using Sources.PopUps.FactoryPopUp;
using UnityEngine;

namespace Sources.Builder.Factory.Routes
{
    public class FactoryRoute
    {
        /// <summary>
        /// Stays -1 until showFactoryPopUp sets the real id, which happens before start.
        /// </summary>
        private int factoryId = -1;
        private CallbackVoid _callback;
        private FactoryPopUp lastPopUp;
        private FactoryInfo factoryInfo;

        private FactoryRoute()
        {
        }

        /// <summary>
        /// Each field is cleared after use, so a second onEnd call neither hides the pop-up again
        /// nor invokes the callback twice.
        /// </summary>
        private void onEnd()
        {
            if (lastPopUp != null)
            {
                lastPopUp.hide();
                lastPopUp = null;
            }

            if (_callback != null)
            {
                _callback.Invoke();
                _callback = null;
            }
        }

        private void start()
        {
            FactoryManager.Instance.calculateFinishedProducts();

            factoryInfo = FactoryManager.Instance.getFactoryInfo(factoryId);

            if (factoryInfo == null)
            {
                Debug.LogException(new Exception("No factory info for id=" + factoryId));
                onEnd();
            }
            else
            {
                int requiredLevel = FactoryManager.Instance.getRequiredLevel(factoryInfo);
                FarmLevelRequiredRoute.ensureLevelReached(requiredLevel,
                    delegate(bool isReached)
                    {
                        if (isReached)
                        {
                            openPopUp();
                        }
                        else
                        {
                            onEnd();
                        }
                    }
                );
            }
        }

        private void onPopUpClosed()
        {
            FarmLevel.Routes.FarmLevelUpRoute.route(GameScene.activeScene, onEnd);
        }

        private void onPopUpOpened(FactoryPopUp popup)
        {
            lastPopUp = popup;
            // The route object has no other owner; this listener and the level callback are what
            // keep it reachable until it ends.
            popup.signalOnClose.AddListener(onPopUpClosed);
        }

        private void openPopUp()
        {
            FactoryPopUp.Params @params = new FactoryPopUp.Params
            {
                factoryInfo = factoryInfo
            };
            FactoryPopUp.createPopUp(GameScene.activeScene, @params, onPopUpOpened);
        }

        public static void showFactoryPopUp(int id, CallbackVoid callback)
        {
            FactoryRoute factoryRoute = new FactoryRoute();
            factoryRoute.factoryId = id;
            factoryRoute._callback = callback;

            factoryRoute.start();
        }
    }
}
