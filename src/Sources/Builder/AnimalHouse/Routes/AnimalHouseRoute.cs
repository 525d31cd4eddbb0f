// Opens an animal house's pop-up after its level gate, and runs the farm level-up when it closes.
using System;
using Sources.Builder.Entities;
using Sources.Builder.FarmLevel.Routes;
using Sources.PopUps.AnimalHousePopUp;
using UnityEngine;

namespace Sources.Builder.AnimalHouse.Routes
{
    /// <summary>
    /// Each opening gets its own instance, which holds the house info and the caller's callback
    /// until onEnd runs it.
    /// </summary>
    public class AnimalHouseRoute
    {
        private AnimalHouseInfo info;
        private CallbackVoid _callback;

        private AnimalHouseRoute()
        {
        }

        public static void showAnimalHousePopUp(int id, CallbackVoid callback)
        {
            new AnimalHouseRoute { _callback = callback }.start(id);
        }

        private void start(int id)
        {
            info = AnimalHouseManager.Instance.getAnimalHouseInfo(id);
            // An unknown id is logged as an exception, and the callback still runs, so the caller
            // is not left waiting.
            if (info == null)
            {
                Debug.LogException(new Exception("No animal house info for id=" + id));
                onEnd();
                return;
            }
            // The pop-up opens only when the required level is reported as reached. When it
            // closes, FarmLevelUpRoute runs first and onEnd after it.
            FarmLevelRequiredRoute.ensureLevelReached(AnimalHouseManager.Instance.getRequiredLevel(info), isReached =>
            {
                if (isReached)
                    AnimalHousePopUp.createPopUp(GameScene.activeScene, new AnimalHousePopUp.Params { animalHouseInfo = info },
                        popup => popup.signalOnClose.AddListener(() => FarmLevelUpRoute.route(GameScene.activeScene, onEnd)));
                else
                    onEnd();
            });
        }

        private void onEnd()
        {
            if (_callback != null)
            {
                // The callback is cleared before it is called, so it runs at most once even if
                // onEnd is reached again.
                CallbackVoid callback = _callback;
                _callback = null;
                callback();
            }
        }
    }
}
