/*
 * A mini-route for the bonus-collection scene that opens the next available gift. The scene plays
 * the prize opening for it and then shows the gift popup, which receives the chain's callback.
 */
using UnityEngine;

namespace Sources.GameEvents.BonusCollection.Routes
{
    public class BonusSceneOpenGift
    {
        private BonusSceneOpenGift()
        {
        }

        // Mini-route
        public static void miniRoute(GameScene scene, MiniRouteParams args, CallbackVoid callback)
        {
            int id = BonusCollectionManager.Instance.getNextAvailableGiftId();
            
            Sources.scenes.BonusCollectionScene bonusScene = scene as Sources.scenes.BonusCollectionScene;
            // An id of 0 or less means no gift is waiting, so the chain continues at once.
            if (id <= 0 || bonusScene == null)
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
            // Gift ids start at 1 while prize indexes start at 0, so gift id 2 opens prize 1.
            int prizeIndex = BonusCollectionManager.Instance.getNextAvailableGiftId() - 1;
            bonusLevelScene.openPrize(prizeIndex, () => {
                bonusLevelScene.showOpenGiftPopUp(callback);
            });
        }
        
    }
}
