/*
 * Runs the end-of-day sequence when TaskManager reports a new day, and otherwise invokes the
 * callback at once. The sequence is a chain of callbacks on one runner instance. First the
 * END_DAY_START_TASK_ID animation plays, heroes are hidden and the complete-day popup shows the
 * gift. Closing that popup finishes the day in TaskManager and opens the new-day popup. Closing
 * the new-day popup plays the END_DAY_END_TASK_ID animation, shows the heroes and ends the route.
 */
using Sources.Backend;
using Sources.Backend.PendingActions;
using UnityEngine;

namespace Sources.World.Tasks.Routes
{
    public class TasksNewDayRoute
    {
        private const string END_DAY_START_TASK_ID = "special-endday-start";
        private const string END_DAY_END_TASK_ID = "special-endday-end";
        
        private NewDayInfo dayInfo;
        private GameScene _scene;
        private CallbackVoid _callback;
        private ChooseLevelScene _chooseLevelScene;

        /// <summary>
        /// Private, so a runner exists only through route, which sets every field before calling
        /// start.
        /// </summary>
        private TasksNewDayRoute()
        {
        }

        /// <summary>
        /// The null check lets the caller's callback run at most once; the scene references are
        /// cleared only on that first call.
        /// </summary>
        private void onEnd()
        {
            if (_callback != null)
            {
                _callback();
                _callback = null;
                _scene = null;
                _chooseLevelScene = null;
            }
        }

        private void start()
        {
            CompleteDayPopUp.Params popupParams = new CompleteDayPopUp.Params();
            popupParams.gift = dayInfo.finishDayAction.gift;
            TaskManager.Instance.startCustomTaskAnimation(
                END_DAY_START_TASK_ID,
                (success) =>
                {
                    // Heroes are toggled only when the scene is a ChooseLevelScene; for any other
                    // scene the cast in startNewDayRoute leaves this null.
                    if (_chooseLevelScene != null)
                        _chooseLevelScene.worldRenderer.heroesController.hideAllHeroes();

                    showCompleteDayPopUp(popupParams);
                }
            );
        }

        private void showDayStart()
        {
            TaskManager.Instance.startCustomTaskAnimation(
                END_DAY_END_TASK_ID,
                (success) =>
                {
                    if (_chooseLevelScene != null)
                        _chooseLevelScene.worldRenderer.heroesController.showAllHeroes();

                    onEnd();
                }
            );
        }

        private void showCompleteDayPopUp(CompleteDayPopUp.Params args)
        {
            CompleteDayPopUp.create(_scene, args, (popup) =>
            {
                popup.signalOnClose.AddListener(onCompleteDayPopUpReady);
            });
        }

        private void onCompleteDayPopUpReady()
        {
            // finishDay runs only after the complete-day popup has closed, and the new-day popup
            // opens after it.
            TaskManager.Instance.finishDay(dayInfo);

            NewDayPopUp.create(_scene, popup2 =>
            {
                popup2.signalOnClose.AddListener(showDayStart);
            });
        }
 
        public static void route(
            GameScene scene,
            CallbackVoid callback
        )
        {
            NewDayInfo newDayInfo = TaskManager.Instance.getNewDayInfo();
            if (newDayInfo.hasNewDay)
            {
                startNewDayRoute(scene, newDayInfo, callback);
            }
            else
            {
                callback();
            }
        }

        private static void startNewDayRoute(
            GameScene scene,
            NewDayInfo newDayInfo,
            CallbackVoid callback
        )
        {
            TasksNewDayRoute runner = new TasksNewDayRoute();
            runner._scene = scene;
            // as yields null for any GameScene that is not a ChooseLevelScene, which the hero
            // toggles check for.
            runner._chooseLevelScene = scene as ChooseLevelScene;
            runner._callback = callback;
            runner.dayInfo = newDayInfo;
            runner.start();
        }
    }
}
