// The story's tasks and days: stars (one a passed level, spent on tasks), the day's active tasks,
// starting a task (stars paid through ApproveTaskAction, then its animation on the map), timed
// tasks with their timers (each plans its construction push; a speed-up cancels it) and coin
// speed-up, paid decor, custom task animations and the end of a day with its gift.
using System.Collections.Generic;
using Sources.Backend.PendingActions;
using Sources.Economics.Boosters;
using Sources.Economics.Coins.PendingActions;
using Sources.Economics.Coins.Routes;
using Sources.Economics.Transactions;
using Sources.Managers.PushNotifications;
using Sources.Platform.Pushes;
using Sources.World.Map.Entities;
using Sources.World.Map.Viewer;
using Sources.World.Tasks.Entities;
using Sources.World.Tasks.PendingActions;
using Sources.World.Tasks.Viewer;

namespace Sources.World.Tasks
{
    public class TaskManager
    {
        /// <summary>
        /// The speed-up price per started minute still left on a timer; createTimer rounds the time
        /// left up to whole minutes.
        /// </summary>
        private const int COINS_PER_MINUTE = 10;
        private const int DAY_GIFT_COINS = 100;

        /// <summary>
        /// Made on first use by Instance; init must still be called to reset session state and
        /// start the per-second timer checks.
        /// </summary>
        private static TaskManager instance;

        public int overrideDayId;
        public readonly SignalInt signalOnNewDay = new SignalInt();
        public readonly SignalInt signalStarsChanged = new SignalInt();

        private ShownTasksState shownState = new ShownTasksState();
        /// <summary>
        /// Ids of timed tasks started or sped up in this session whose part after the timer has not
        /// been played yet; checkTimers polls it each second and continueTaskAnimation removes ids
        /// from it.
        /// </summary>
        private readonly HashSet<int> runningTimers = new HashSet<int>();
        private bool listening;

        public static TaskManager Instance
        {
            get { return instance ?? (instance = new TaskManager()); }
        }

        private static Player player
        {
            get { return Api.Instance.currentPlayer; }
        }

        private static SerAllTasks tasks
        {
            get { return WorldHolder.Instance.tasks; }
        }

        /// <summary>
        /// Clears the shown-tasks state and the running timers. The per-second listener is added
        /// only on the first call, so repeated calls do not register checkTimers twice.
        /// </summary>
        public void init()
        {
            shownState = new ShownTasksState();
            runningTimers.Clear();
            if (!listening)
            {
                listening = true;
                EachSecond.Instance.signalEachSecond.AddListener(checkTimers);
            }
        }

        public CompletedTask getCompletedTaskById(int id)
        {
            return player.getCompletedTaskById(id);
        }

        // A timed task is done once its timer has run out.
        public bool isTaskDone(int taskId)
        {
            CompletedTask task = getCompletedTaskById(taskId);
            return task != null && task.endTime <= TimeUtilsMS.Now;
        }

        public int getStarsQuantity()
        {
            // Stars earned are the count of level entries, or 0 with no level list, and each
            // completed task subtracts its cost even while its timer runs. For example, 12 levels
            // with tasks costing 3 and 4 completed leaves 5. Completed ids missing from the task
            // list cost nothing.
            int stars = player.level != null ? player.level.Count : 0;
            foreach (var done in player.completedTasks)
            {
                SerTask task = tasks.getTaskById(done.taskId);
                if (task != null)
                    stars -= task.stars;
            }
            return stars;
        }

        public SerTaskDay getCurrentDay()
        {
            // An override above zero wins. Otherwise the target is the day after the last finished
            // one, and the first day in list order whose id is at least that target is returned.
            // With finishedDay 3 and days 1, 2, 5, this gives day 5. It returns null once no day
            // reaches the target.
            int dayId = overrideDayId > 0 ? overrideDayId : player.finishedDay + 1;
            foreach (var day in tasks.days)
            {
                if (day.dayId >= dayId)
                    return day;
            }
            return null;
        }

        public int getCurrentDayId()
        {
            SerTaskDay day = getCurrentDay();
            // With no day left, this falls back to finishedDay + 1 even when an override is set.
            return day != null ? day.dayId : player.finishedDay + 1;
        }

        public SerTask getTaskById(int id)
        {
            return tasks.getTaskById(id);
        }

        private bool areDependenciesDone(SerTask task)
        {
            // A null dependency list means no dependencies. A dependency counts only once its
            // timer has run out.
            if (task.dependencies != null)
            {
                foreach (int id in task.dependencies)
                {
                    if (!isTaskDone(id))
                        return false;
                }
            }
            return true;
        }

        public List<SerTask> getActiveTasks()
        {
            var result = new List<SerTask>();
            SerTaskDay day = getCurrentDay();
            if (day != null)
            {
                foreach (var task in day.tasks)
                {
                    // A task that is started but still on its timer is not done, so it stays in
                    // the active list until the timer ends.
                    if (!isTaskDone(task.taskId) && areDependenciesDone(task))
                        result.Add(task);
                }
            }
            return result;
        }

        public List<SerTask> getDoneTasks(List<SerTask> list)
        {
            return list.FindAll(task => isTaskDone(task.taskId));
        }

        public bool canFinishTask(SerTask task)
        {
            // A task can be started only once, since any completed record blocks it, and only if
            // the free stars cover its cost.
            return getCompletedTaskById(task.taskId) == null && getStarsQuantity() >= task.stars;
        }

        public ShownTasksState getShownTasksState()
        {
            return shownState;
        }

        public void saveShownTasksState(ShownTasksState state)
        {
            shownState = state;
        }

        public bool hasNewTasks()
        {
            foreach (var task in getActiveTasks())
            {
                // A task is new when it is active but not in the saved visible set, which
                // saveShownTasksState replaces as a whole.
                if (!shownState.visibleTasks.Contains(task.taskId))
                    return true;
            }
            return false;
        }

        public static TimerInfo createTimer(SerTask task, CompletedTask done)
        {
            var info = new TimerInfo
            {
                task = task,
                finishedAtTime = done.endTime,
                duration = task.getTimerTime()
            };
            long left = info.getTimeTillEnd();
            info.finished = left <= 0;
            // The time left is rounded up to whole minutes, then priced per minute. For example,
            // 61,000 ms gives (61,000 + 59,999) / 60,000 = 2, which costs 20 coins, and exactly
            // 60,000 ms gives 1 minute, which costs 10 coins.
            info.coinsToFinish = info.finished ? 0 : (int)((left + 59999) / 60000) * COINS_PER_MINUTE;
            return info;
        }

        public TimerInfo getTaskTimer(SerTask task)
        {
            CompletedTask done = getCompletedTaskById(task.taskId);
            // Returns null for a task that is not started or has no timer.
            if (done == null || task.getTimerTime() <= 0)
                return null;
            return createTimer(task, done);
        }

        internal void approve(SerTask task, int serverId, long timerDuration)
        {
            // Only queues a pending action. serverId is the chosen decor variant, and
            // timerDuration is the time still to run, which speedUpTask sends as 0.
            ApiPendingActions.Instance.addAction(new ApproveTaskAction
            {
                taskId = task.taskId,
                serverId = serverId,
                timerDuration = timerDuration
            });
        }

        // Stars are paid at the start (the task is approved with its timer), then the map plays it.
        public void startTaskAnimation(SerTask task, CallbackSuccess callback)
        {
            if (!canFinishTask(task))
            {
                callback(false);
                return;
            }
            SerTaskAction variants = task.getVariationTask();
            // Without a variation action, variant 0 is sent; otherwise it is the action's first
            // variant.
            approve(task, variants != null ? variants.serverId1 : 0, task.getTimerTime());
            signalStarsChanged.Invoke(getStarsQuantity());
            if (task.getTimerTime() > 0)
            {
                runningTimers.Add(task.taskId);
                // The construction push is planned for the timer length plus a fixed wait after
                // the task is ready, and speedUpTask cancels it by task id.
                PushNotificationsManager.scheduleConstructionNotification(new PushInfo.PushInfoParams { taskId = task.taskId, interval = task.getTimerTime() + NotificationsInfoHolder.WAIT_AFTER_READY_DEFAULT_TIME });
            }
            // Plays only the actions up to the timer step; the rest comes through
            // continueTaskAnimation.
            runTask(task, false, callback);
        }

        // The part of a timed task after its timer.
        public void continueTaskAnimation(SerTask task, CallbackSuccess callback)
        {
            // Removing the id first keeps checkTimers from playing the same part again.
            runningTimers.Remove(task.taskId);
            runTask(task, true, callback);
        }

        private void runTask(SerTask task, bool afterTimer, CallbackSuccess callback)
        {
            TasksActionViewer viewer = TasksActionViewer.Instance;
            // With no viewer, the task still reports success at once, so progress does not depend
            // on the map being shown.
            if (viewer == null)
                callback(true);
            else
                viewer.showTask(task, afterTimer, callback);
        }

        public void speedUpTask(SerTask task, TimerInfo timerInfo, CallbackSuccess callback)
        {
            CompletedTask done = getCompletedTaskById(task.taskId);
            if (done == null)
            {
                callback(false);
                return;
            }
            // The price is taken from a fresh timer at the moment of the call, so it matches the
            // time left right now.
            int coins = createTimer(task, done).coinsToFinish;
            var referer = new PurchaseReferer(RefererCategory.MapTasks, "SpeedUp.Task" + task.taskId);
            EnsureEnoughCoinsRoute.ensureEnough(coins, referer, success =>
            {
                if (!success)
                {
                    callback(false);
                    return;
                }
                // A timer that has already run out costs 0, and no coin action is queued.
                if (coins > 0)
                    ApiPendingActions.Instance.addMultipleActions(new UseCoinsAction { coins = coins });
                // The approval is queued again with the already chosen variant and a duration of
                // 0.
                approve(task, done.serverId, 0);
                PushNotificationsManager.cancelConstructionPushNotification(task.taskId);
                continueTaskAnimation(task, result => { });
                // Success is reported without waiting for the rest of the animation to finish.
                callback(true);
            });
        }

        public void startCustomTaskAnimation(string id, CallbackSuccess callback)
        {
            SerCustomTask task = tasks.getCustomTaskById(id);
            TasksActionViewer viewer = TasksActionViewer.Instance;
            // Unlike runTask, a missing viewer here reports failure.
            if (task == null || viewer == null)
                callback(false);
            else
                viewer.showActions(task, task.actions, callback);
        }

        public SerTask getChangeVariationTask(SerObject obj)
        {
            // Walks up the parent groups and stops at the first one that has a states-group id,
            // even when that group has no variation task.
            for (SerGroup group = obj.parent; group != null; group = group.parent)
            {
                if (group.statesGroupId != null)
                {
                    SerTask task = tasks.getVariationTaskForGroup(group.statesGroupId);
                    // The variation can be changed only after the task's timer has run out.
                    return task != null && isTaskDone(task.taskId) ? task : null;
                }
            }
            return null;
        }

        public bool isPaidDecor(int taskId, int serverId)
        {
            SerTask task = getTaskById(taskId);
            // Decor is paid when the variant is listed in the task's paid order or has a positive
            // price.
            return task != null && ((task.paidDecorOrder != null && task.paidDecorOrder.Contains(serverId))
                || task.getPriceForServerId(serverId) > 0);
        }

        public bool isPaidDecorBought(int taskId, int serverId)
        {
            // The decor counts as bought when this variant was paid for, or when the whole task is
            // in the player's paid-decor list.
            return PaidDecorActionUtils.hasPlayerPaidDecor(player, taskId, serverId) || player.paidDecor.Contains(taskId);
        }

        // A new day comes when every task of the current day is done.
        public NewDayInfo getNewDayInfo()
        {
            var info = new NewDayInfo();
            SerTaskDay day = getCurrentDay();
            // A day with even one task still on its timer returns an info with hasNewDay false.
            if (day == null || getDoneTasks(day.tasks).Count < day.tasks.Count)
                return info;
            info.hasNewDay = true;
            int index = tasks.days.IndexOf(day);
            // newDay stays null after the last day in the list.
            info.newDay = index + 1 < tasks.days.Count ? tasks.days[index + 1] : null;
            var gift = new BonusGift { coins = DAY_GIFT_COINS };
            // The gift holds the fixed coin amount plus one Bomb and one Stripes booster.
            gift.boosters[Booster.Bomb] = 1;
            gift.boosters[Booster.Stripes] = 1;
            info.finishDayAction = new FinishDayAction { dayId = day.dayId, gift = gift };
            return info;
        }

        public void finishDay(NewDayInfo info)
        {
            ApiPendingActions.Instance.addAction(info.finishDayAction);
            // Listeners get the current day id read after the finish action is queued.
            signalOnNewDay.Invoke(getCurrentDayId());
        }

        // A timer that ran out while the map is shown plays the rest of its task once.
        private void checkTimers()
        {
            // Iterates over a copy, because continueTaskAnimation removes ids from the set during
            // the loop.
            foreach (int id in new List<int>(runningTimers))
            {
                SerTask task = getTaskById(id);
                if (task != null && isTaskDone(id))
                    continueTaskAnimation(task, result => { });
            }
        }
    }
}
