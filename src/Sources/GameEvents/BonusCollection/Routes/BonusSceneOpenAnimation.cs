/*
 * A mini-route for the bonus-collection scene that plays the open animation for a newly passed
 * level. The last passed level is one below the next level id. When it is greater than the saved
 * value, the scene animates and the new value is saved; otherwise the chain just continues.
 */
using UnityEngine;
using Sources.PopUps.LevelPopUp;
using Sources.World.Tasks;

namespace Sources.GameEvents.BonusCollection.Routes
{
    public class BonusSceneOpenAnimation
    {
        private BonusSceneOpenAnimation()
        {
        }

        // Mini-route
        public static void miniRoute(GameScene scene, MiniRouteParams args, CallbackVoid callback)
        {
            int lastPassedLevelId = BonusCollectionManager.Instance.getNextLevelId()-1;
            Sources.scenes.BonusCollectionScene bonusScene = scene as Sources.scenes.BonusCollectionScene;
            // Example: next level 4 gives last passed 3. With 3 saved there is nothing new and the
            // callback runs; with 2 saved the animation plays.
            if (lastPassedLevelId <= BonusCollectionManager.Instance.getLastPassedLevelId() || bonusScene == null)
            {
                callback();
            }
            else
            {
                startRoute(bonusScene, callback);
            }
        }
        private static void startRoute(Sources.scenes.BonusCollectionScene bonusLevelScene, CallbackVoid callback)
        {
            bonusLevelScene.showOpenAnimation(() =>
                    {
                        afterOpenAnimationFinished(callback);
                    }
            );
        }
        private static void afterOpenAnimationFinished(CallbackVoid callback)
        {
            int lastPassedLevelId = BonusCollectionManager.Instance.getNextLevelId()-1;
            // Saved only after the animation ends, and recomputed from the manager at that point.
            BonusCollectionManager.Instance.saveLastPassedLevelId(lastPassedLevelId);
            callback();
        }
    }
}
