// Plays a task on the map: its actions one after another (heroes walking and acting, bubble and
// big dialogs, group state changes, decor choice, camera, timer, prize, "some time later"
// overlay), and the change of a done task's decor variation.
using System;
using System.Collections.Generic;
using Sources.Backend.PendingActions;
using Sources.PopUps.ChooseDecorPopUp;
using Sources.World.Dialogs.Viewer;
using Sources.World.Map.Entities;
using Sources.World.Map.Isometry;
using Sources.World.Map.MainCharacters;
using Sources.World.Map.MainCharacters.Actions;
using Sources.World.Map.Viewer;
using Sources.World.Map.Walking;
using Sources.World.Tasks.Entities;
using Sources.World.Tasks.PendingActions;
using UnityEngine;

namespace Sources.World.Tasks.Viewer
{
    public class TasksActionViewer : MonoBehaviour
    {
        private static TasksActionViewer last;

        public MainDialogViewer mainDialogViewer;
        public FloatingDialogViewer floatingDialogViewer;
        public SomeTimeLaterViewer someTimeLaterViewer;
        public WorldRenderer worldRenderer;

        [NonSerialized] public readonly SignalVoid signalOnTaskStarted = new SignalVoid();
        [NonSerialized] public readonly SignalVoid signalOnTaskFinished = new SignalVoid();
        [NonSerialized] public Action<SerTask> hookOnTaskFinished;

        /// <summary>
        /// Keeps the panel and the floating dialogs at the same depth.
        /// </summary>
        public int depth
        {
            set
            {
                GetComponent<UIPanel>().depth = value;
                floatingDialogViewer.depth = value;
            }
        }

        // The viewer of the map scene shown, else the last one made.
        public static TasksActionViewer Instance
        {
            get
            {
                var scene = GameScene.activeScene as ChooseLevelScene;
                return scene != null && scene.actionViewer != null ? scene.actionViewer : last;
            }
        }

        private void Awake()
        {
            // The newest viewer becomes the fallback for Instance.
            last = this;
        }

        private void OnDestroy()
        {
            // Clears the fallback only if it still points here, so destroying an older viewer
            // leaves a newer one in place.
            if (last == this)
                last = null;
        }

        public void showTask(SerTask task, bool afterTimer, CallbackSuccess callback)
        {
            var actions = new List<SerTaskAction>();
            bool timerPassed = false;
            foreach (var action in task.actions)
            {
                // Before the timer, every action is taken, and runFrom stops at the timer step.
                // After the timer, only actions following the first ChangeStateWithTimer are
                // taken, and that step itself is skipped. For example, with MoveTo,
                // ChangeStateWithTimer and BigDialog, the first run plays MoveTo and shows the
                // timer, and the second plays BigDialog.
                if (!afterTimer || timerPassed)
                    actions.Add(action);
                if (action.type == TaskActionType.ChangeStateWithTimer)
                    timerPassed = true;
            }
            if (afterTimer)
            {
                SerGroup group = getGroup(task);
                if (group != null)
                    group.hideTimer();
            }
            signalOnTaskStarted.Invoke();
            showActions(task, actions, success =>
            {
                signalOnTaskFinished.Invoke();
                // The hook fires only when the task counts as done, so the first part of a timed
                // task whose timer is still running does not trigger it; both signals fire for
                // either part.
                if (hookOnTaskFinished != null && TaskManager.Instance.isTaskDone(task.taskId))
                    hookOnTaskFinished(task);
                callback(success);
            });
        }

        public void showActions(SerTask task, List<SerTaskAction> actions, CallbackSuccess callback)
        {
            runFrom(task, actions, 0, callback);
        }

        private void runFrom(SerTask task, List<SerTaskAction> actions, int index, CallbackSuccess callback)
        {
            if (index >= actions.Count)
            {
                callback(true);
                return;
            }
            SerTaskAction action = actions[index];
            // The timer step shows the task's timer on its group when both exist, then ends the
            // sequence with success. The following actions are left for the call made after the
            // timer.
            if (action.type == TaskActionType.ChangeStateWithTimer)
            {
                SerGroup group = getGroup(task);
                TimerInfo timer = TaskManager.Instance.getTaskTimer(task);
                if (group != null && timer != null)
                    group.showTimer(timer);
                callback(true);
                return;
            }
            // Steps run one at a time, and each step's completion starts the next one through this
            // recursion.
            runAction(task, action, () => runFrom(task, actions, index + 1, callback));
        }

        private SerGroup getGroup(SerTask task)
        {
            // Returns null when the task names no group or the world is not loaded yet.
            return task.groupId != null && worldRenderer.world != null ? worldRenderer.getStateGroup(task.groupId) : null;
        }

        private Hero3D getHero(string heroId)
        {
            return worldRenderer.heroesController.getVisibleHero(heroId);
        }

        /// <summary>
        /// Each case either calls next itself or passes it on as the completion of the call it
        /// makes. A missing hero, vertex, dialog or object skips the step instead of halting the
        /// chain.
        /// </summary>
        private void runAction(SerTask task, SerTaskAction action, CallbackVoid next)
        {
            Hero3D hero = getHero(action.heroId);
            SerGroup group = getGroup(task);
            switch (action.type)
            {
                case TaskActionType.MoveTo:
                {
                    GraphVertex vertex = worldRenderer.world.graph.getVertexByTrackId(action.trackId);
                    if (hero == null || vertex == null)
                        next();
                    else
                        hero.walkContorller.walkToGraphVertex(vertex, action.walkTargetAction, success => next());
                    break;
                }
                case TaskActionType.SmallDialog:
                    if (hero == null)
                        next();
                    else
                        hero.showOneDialogNearMe(WorldHolder.Instance.dialogs.getDialog(action.dialogId), success => next());
                    break;
                case TaskActionType.HeroAction:
                    heroAction(worldRenderer, action, next);
                    break;
                case TaskActionType.Delay:
                    EachSecond.waitSeconds(action.time, next);
                    break;
                case TaskActionType.SomeTimeLaterStart:
                    if (action.someTimeLaterMode == (int)SomeTimeLaterMode.NightMode)
                        someTimeLaterViewer.showNightMode(next);
                    else
                        someTimeLaterViewer.show(next);
                    break;
                case TaskActionType.SomeTimeLaterHide:
                    someTimeLaterViewer.hide(next);
                    break;
                case TaskActionType.ChangeState:
                case TaskActionType.ChangeStateTemporary:
                    if (group != null)
                        group.transitToState(action.stateId, true, IsoTransform.AnimationType.FullAnimation);
                    // The state change starts with full animation, but the chain moves on without
                    // waiting for it to finish.
                    next();
                    break;
                case TaskActionType.BigDialog:
                {
                    var dialog = WorldHolder.Instance.dialogs.getDialog(action.dialogId);
                    if (dialog == null)
                        next();
                    else
                        mainDialogViewer.startDialog(dialog, success => next());
                    break;
                }
                case TaskActionType.ChangeStateChoose:
                    chooseVariation(task, action, group, true, next);
                    break;
                case TaskActionType.CameraFollowHero:
                    // Without a visible hero, null is passed to followTransform.
                    worldRenderer.input.followTransform(hero != null ? hero.walkContorller.isoTr : null);
                    next();
                    break;
                case TaskActionType.HideHero:
                    if (hero != null)
                        hero.hideTemporary();
                    next();
                    break;
                case TaskActionType.CameraFocusOn:
                {
                    SerObject obj = worldRenderer.getIsoById(action.isoId);
                    if (obj == null)
                        next();
                    else
                        worldRenderer.input.setCameraPosition(obj.screenPosition, true, next);
                    break;
                }
                case TaskActionType.GivePrize:
                    // Queues the prize with the action's coin amount; the chain does not wait for
                    // it.
                    ApiPendingActions.Instance.addAction(new PrizeForTaskAction { taskId = task.taskId, coins = action.prizeCoins });
                    next();
                    break;
                case TaskActionType.RotateTo:
                    rotateTo(worldRenderer, action, next);
                    break;
                default:
                    next();
                    break;
            }
        }

        private void chooseVariation(SerTask task, SerTaskAction variants, SerGroup group, bool newMode, CallbackVoid callback)
        {
            if (group == null)
            {
                callback();
                return;
            }
            // newMode is true while a task plays and false when showChangeVariationForTask opens
            // the same choice later.
            var args = new ChooseDecorPopUp.Params
            {
                group = group,
                task = task,
                variants = variants,
                newMode = newMode,
                saveStateCallback = serverId =>
                {
                    CompletedTask done = TaskManager.Instance.getCompletedTaskById(task.taskId);
                    // The approval keeps the time still left on the task's timer, clamped at zero.
                    // A task ending 90 s from now sends 90,000, and one already past sends 0, as
                    // does a task with no completed record.
                    long left = done != null ? Math.Max(0L, done.endTime - TimeUtilsMS.Now) : 0;
                    TaskManager.Instance.approve(task, serverId, left);
                }
            };
            // The callback passed in is handed to the decor route.
            ChooseDecorRoute.startChooseDecore(GameScene.activeScene, args, callback);
        }

        public void showChangeVariationForTask(SerTask task, CallbackVoid callback)
        {
            chooseVariation(task, task.getVariationTask(), getGroup(task), false, callback);
        }

        // Turns a hero to a map object, or else to another hero, both named by the action.
        public static void rotateTo(WorldRenderer worldRenderer, SerTaskAction action, CallbackVoid callback)
        {
            Hero3D hero = worldRenderer.heroesController.getVisibleHero(action.heroId);
            if (hero != null)
            {
                SerObject obj = worldRenderer.getIsoById(action.isoId);
                // The action's iso id is looked up first as a map object, then as a hero id.
                Hero3D other = worldRenderer.heroesController.getVisibleHero(action.isoId);
                if (obj != null)
                    hero.walkContorller.rotateTo(obj.position);
                else if (other != null)
                    hero.walkContorller.rotateTo(other.walkContorller.isoTr);
            }
            // Always continues at once, whether or not a turn was found, without waiting for the
            // turn.
            callback();
        }

        public static void heroAction(WorldRenderer worldRenderer, SerTaskAction action, CallbackVoid callback)
        {
            Hero3D hero = worldRenderer.heroesController.getVisibleHero(action.heroId);
            if (hero == null)
            {
                callback();
                return;
            }
            // interactionWith is null when the iso id names no map object.
            var parameter = new HeroActionParameter { interactionWith = worldRenderer.getIsoById(action.isoId) };
            hero.runHeroActionByName(action.actionId, parameter, result => callback());
        }
    }
}
