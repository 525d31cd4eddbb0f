/*
 * A mini-route for the level-choice scene. If the bonus-collection event is already active, it
 * refreshes the event sticker. Otherwise, when the event may start, it starts it, plays the custom
 * task animation and shows the info popup. On any other scene type, or when the event cannot
 * start, it just continues with the callback. When the popup is shown it receives the callback and
 * runs it on close, so the mini-route chain waits for the player.
 */
using UnityEngine;
using Sources.PopUps.LevelPopUp;
using Sources.World.Tasks;

namespace Sources.GameEvents.BonusCollection.Routes
{
    public class BonusEventStartRoute
    {
        /// <summary>
        /// Name of the custom task whose animation plays when the event starts.
        /// </summary>
        private const string BONUS_TASK_NAME = "special-bonuscollection";

        private BonusEventStartRoute()
        {
        }
        
        // Mini-route
        public static void miniRoute(GameScene scene, MiniRouteParams args, CallbackVoid callback)
        {
            // Only ChooseLevelScene carries the sticker and flag this route updates.
            ChooseLevelScene chooseLevelScene = scene as ChooseLevelScene;
            if (chooseLevelScene == null)
            {
                callback();
            }
            else
            {
                startRoute(chooseLevelScene, callback);
            }
        }
        
        private static void startRoute(ChooseLevelScene scene, CallbackVoid callback)
        {
            bool isEventActive = BonusCollectionManager.Instance.isEventActive();
            if (isEventActive)
            {
                scene.bonusEventSticker.init();
                callback();
            }
            else
            {
                bool canStartEvent = BonusCollectionManager.Instance.canStartEvent();
                if (canStartEvent)
                {
                    // Запустить событие
                    BonusCollectionManager.Instance.startEvent();

                    // Запускаем кастом таск
                    TaskManager.Instance.startCustomTaskAnimation(BONUS_TASK_NAME, (success) =>
                    {
                        // The scene is checked again because the animation finishes later;
                        // noNextTaskPopUp and the sticker are updated only if it still exists.
                        if (scene != null)
                        {
                            scene.noNextTaskPopUp = true;
                            scene.bonusEventSticker.init();
                        }

                        if (success)
                        {
                            showBonusLevelInfoPopUp(scene, callback);
                        }
                        else
                        {
                            // A failed animation skips the popup but still continues the chain,
                            // then logs.
                            callback();
                            Debug.LogError("Custom task wasn't done");
                        }
                    });
                    
                }
                else
                {
                    callback();
                }
            }
        }
        
        private static void showBonusLevelInfoPopUp(ChooseLevelScene scene, CallbackVoid callback)
        {
            BonusLevelInfoPopUp.Params param = new BonusLevelInfoPopUp.Params();
            // Play opens the event scene without a level popup. It does not call the callback
            // itself, which runs only when the popup closes.
            param.onPlayClickAction.AddListener(() => {
                Sources.scenes.BonusCollectionScene.Params args = new Sources.scenes.BonusCollectionScene.Params();
                args.openNextScene = false;
                BonusCollectionManager.Instance.openBonusCollectionScene(args);

            });

            BonusLevelInfoPopUp.createPopUp(scene, param, (popUp) =>
                {
                    // Closing the popup is what resumes the mini-route chain.
                    popUp.signalOnClose.AddListener(() =>
                    {
                        callback();
                    });
                }
            );
        }
        
    }
}
