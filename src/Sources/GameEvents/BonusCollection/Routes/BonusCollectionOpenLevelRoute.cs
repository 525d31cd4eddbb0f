/*
 * Decides what happens when the player tries to enter a bonus level. With enough lives it either
 * just finishes or, when params ask to open the next scene, shows the level popup for the next
 * bonus level and then finishes. Without enough lives it first runs the lives route and checks
 * lives again afterwards. The level popup's play button opens the level scene with the boosters
 * chosen in the popup. The caller's callback runs at most once through onEnd.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Sources.GameEvents.BonusCollection.Routes
{
    public class BonusCollectionOpenLevelRoute
    {
        public CallbackVoid _callback;
        public GameScene _scene;
        
        private Sources.scenes.BonusCollectionScene.Params _params;

        private BonusCollectionOpenLevelRoute()
        {
        }

        public static void startBonusCollectionOpenLevelRoute(GameScene scene, Sources.scenes.BonusCollectionScene.Params args, CallbackVoid callback)
        {
            BonusCollectionOpenLevelRoute bonusCollectionOpenLevelRoute= new BonusCollectionOpenLevelRoute();
            bonusCollectionOpenLevelRoute._scene = scene;
            bonusCollectionOpenLevelRoute._callback = callback;
            bonusCollectionOpenLevelRoute._params = args;
            bonusCollectionOpenLevelRoute.start();
        }
        /// <summary>
        /// Runs the callback at most once and drops references, so later calls do nothing.
        /// </summary>
        private void onEnd()
        {
            if ( _callback != null)
            {
                _callback();
                _callback = null;
                _scene = null;
                _params = null;
            }
        }
        
        private void start()
        {
            bool hasEnoughLives = BonusCollectionManager.Instance.hasEnoughLives();
            // With openNextScene false the caller only needs lives ensured, so no level popup is
            // shown even when lives are available.
            if (!_params.openNextScene)
            {
                if (hasEnoughLives)
                {
                    onEnd();
                }
                else
                {
                    BonusCollectionLivesRoute.startBonusCollectionLivesRoute(_scene, _params, new CallbackVoid(onLivesRouteFinished));
                }
            }
            else
            {
                if(hasEnoughLives)
                {
                    // The popup is created and onEnd runs right away; finishing does not wait for
                    // the player to press play or close the popup.
                    openBonusCollectionLevelPopUp();
                    onEnd();
                }
                else
                {
                    BonusCollectionLivesRoute.startBonusCollectionLivesRoute(_scene, _params, new CallbackVoid(onLivesRouteFinished));
                }
            }
        }
        
        /// <summary>
        /// Lives are checked again because the lives route may have refilled them. On success the
        /// level popup opens here whatever openNextScene was.
        /// </summary>
        private void onLivesRouteFinished()
        {
            bool hasEnoughLives = BonusCollectionManager.Instance.hasEnoughLives();
            if(hasEnoughLives)
            {
                openBonusCollectionLevelPopUp();
                onEnd();
            }
            else
            {
                onEnd();
            }
            
        }
        
        private void openBonusCollectionLevelPopUp(PopUp.Callback<PopUps.LevelPopUp.LevelPopUp> callback = null)
        {
            // The next bonus level number is mapped to a main-game level id, whose LevelInfo
            // supplies the content. The bonus number is carried in BonusCollectionLevelInfoExtra.
            int bonusLevelId = BonusCollectionManager.Instance.getNextLevelId();
            int mainLevelId = BonusCollectionManager.Instance.getLevelId(bonusLevelId);

            PopUps.LevelPopUp.LevelPopUp.Params param = new PopUps.LevelPopUp.LevelPopUp.Params();

            LevelInfo levelInfo = LevelManager.Instance.getLevelById(mainLevelId);
            // An unknown main level logs an error and shows nothing; in that case the optional
            // callback is not called.
            if (levelInfo != null)
            {
                param.level = new BonusCollectionLevelInfoExtra(bonusLevelId, levelInfo);
                
                
                PopUps.LevelPopUp.LevelPopUp.createPopUp(_scene, param, (popup) => {
                    popup.signalPlayClick.AddListener(() =>
                        {
                            // Boosters are read from the popup when play is pressed, so the
                            // player's selection at that moment is used.
                            onLevelPopUpPlayClick(bonusLevelId, levelInfo, popup.selectedBoosters);
                        }
                    );

                    if (callback != null)
                    {
                        callback(popup);
                    }
                });
            }
            else
            {
                Debug.LogError("No level");
            }
        }
        private void onLevelPopUpPlayClick(int bonusLevelId, LevelInfo levelInfo, List<Sources.Economics.Boosters.Booster> boosters)
        {
            LevelScene.Params args = new LevelScene.Params();
            // A new BonusCollectionLevelInfoExtra is built for the scene instead of reusing the
            // popup's one.
            args.level = new BonusCollectionLevelInfoExtra(bonusLevelId, levelInfo);
            args.startingBoosters = boosters;

            LevelScene.openScene(args);
        }
    }
}
