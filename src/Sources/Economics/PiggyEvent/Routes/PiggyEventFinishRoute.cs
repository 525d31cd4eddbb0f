/*
 * Shows the piggy popup on the level-choice scene when a valid pending reward exists, and finishes
 * the event once that popup closes, before handing control back through the callback. On any other
 * scene, or with no valid pending reward, the callback runs at once.
 */
using Sources.PopUps.PiggyEventPopUp;

namespace Sources.Economics.PiggyEvent.Routes
{
    public class PiggyEventFinishRoute
    {
        private static void openPopUp(CallbackVoid callback)
        {
            PiggyEventPopUp.createPopUp(GameScene.activeScene, popUp =>
            {
                popUp.signalOnClose.AddListener(() =>
                {
                    // finishPiggyEvent runs before the callback, so whatever continues from the
                    // callback runs after the event has been finished.
                    PiggyEventManager.Instance.finishPiggyEvent();
                    callback();
                });
            });
        }

        private static void startRoute(CallbackVoid callback)
        {
            openPopUp(callback);
        }

        public static void miniRoute(GameScene scene, MiniRouteParams args, CallbackVoid callback)
        {
            var chooseLevelScene = scene as ChooseLevelScene;

            if (chooseLevelScene == null)
            {
                callback();
                return;
            }

            if (PiggyEventManager.Instance.hasValidPendingReward())
            {
                startRoute(callback);
            }
            else
            {
                callback();
            }
        }
    }
}
